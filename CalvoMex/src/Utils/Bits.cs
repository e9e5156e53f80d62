/*
 * Splits 64-bit integers into high and low 32-bit halves and joins halves back together; the
 * signed overloads reinterpret the bits through the unsigned ones.
 */
using System;

namespace CalvoMex.Utils
{
	public static class Bits
	{
		#region 64-bit to 32-bit primitives.
		public static UInt32 Hi(UInt64 value) => (UInt32)(value >> 32);
		public static Int32 Hi(Int64 value) => (Int32)(Hi((UInt64)value));
		public static UInt32 Lo(UInt64 value) => (UInt32)(value & 0XFFffFFff);
		public static Int32 Lo(Int64 value) => (Int32)(Lo((UInt64)value));

		/// <summary>
		/// Example: 0x0000000100000002 splits into Hi 1 and Lo 2.
		/// </summary>
		public static (UInt32 Hi, UInt32 Lo) Split(UInt64 value) => (Hi(value), Lo(value));
		public static (Int32 Hi, Int32 Lo) Split(Int64 value) => (Hi(value), Lo(value));

		public static void Split(Int64 value, out Int32 hi, out Int32 lo) => (hi, lo) = Split(value);
		public static void Split(UInt64 value, out UInt32 hi, out UInt32 lo) => (hi, lo) = Split(value);
		#endregion

		#region 32-bit to 64-bit primitives.
		/// <summary>
		/// The OR zero-extends the low half, so Join(1, 2) gives 4294967298.
		/// </summary>
		public static UInt64 Join(UInt32 hi, UInt32 lo) => ((UInt64)hi << 32) | lo;
		public static Int64 Join(Int32 hi, Int32 lo ) => (Int64)Join((UInt32)hi, (UInt32)lo);
		#endregion
	}
}
