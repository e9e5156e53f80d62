/*
 * Spreads the items of value tuples into delegate arguments and maps each item with its own
 * converter. Let calls an action or function with the items in order, and Convert builds on Let
 * through Func.Split. TryConvert runs Try converters, each of which reports success and writes
 * into the result tuple. The tuples are taken as in parameters, so they are passed by reference
 * instead of being copied into each call.
 */
using CalvoMex.Delegates;
using System;

namespace CalvoMex.Extensions
{
	public static class ValueTupleExtensions
	{
		#region Let methods.

		public static void Let<T1, T2> (in this ValueTuple<T1, T2> args, Action<T1, T2> action)
		{
			action(args.Item1, args.Item2);
		}

		public static void Let<T1, T2, T3> (in this ValueTuple<T1, T2, T3> args, Action<T1, T2, T3> action)
		{
			action(args.Item1, args.Item2, args.Item3);
		}

		public static void Let<T1, T2, T3, T4> (in this ValueTuple<T1, T2, T3, T4> args, Action<T1, T2, T3, T4> action)
		{
			action(args.Item1, args.Item2, args.Item3, args.Item4);
		}

		/// <summary>
		/// The Func forms return the function's result, so a tuple can be fed straight to a method
		/// that takes its items as separate parameters.
		/// </summary>
		public static TResult Let<T1, T2, TResult> (in this ValueTuple<T1, T2> args, Func<T1, T2, TResult> func)
		{
			return func(args.Item1, args.Item2);
		}

		public static TResult Let<T1, T2, T3, TResult> (in this ValueTuple<T1, T2, T3> args, Func<T1, T2, T3, TResult> func)
		{
			return func(args.Item1, args.Item2, args.Item3);
		}

		public static TResult Let<T1, T2, T3, T4, TResult> (in this ValueTuple<T1, T2, T3, T4> args, Func<T1, T2, T3, T4, TResult> func)
		{
			return func(args.Item1, args.Item2, args.Item3, args.Item4);
		}

		public static TResult Let<T1, T2, T3, T4, T5, TResult> (in this ValueTuple<T1, T2, T3, T4, T5> args, Func<T1, T2, T3, T4, T5, TResult> func)
		{
			return func(args.Item1, args.Item2, args.Item3, args.Item4, args.Item5);
		}

		#endregion // Let methods.

		#region Reverse method.

		/// <summary>
		/// Reverses the item order: (1, "a", true, 2.5) becomes (2.5, true, "a", 1).
		/// </summary>
		public static ValueTuple<T4, T3, T2, T1> Reverse<T1, T2, T3, T4> (in this ValueTuple<T1, T2, T3, T4> tuple)
		{
			return new ValueTuple<T4, T3, T2, T1> (tuple.Item4, tuple.Item3, tuple.Item2, tuple.Item1);
		}

		#endregion // Reverse method.

		#region Convert methods.

		public static ValueTuple<U1, U2> Convert<T1, U1, T2, U2> (in this ValueTuple<T1, T2> tuple, Func<T1, U1> converter1, Func<T2, U2> converter2)
		{
			// For Let to accept it here, Func.Split must yield a function of the two items that
			// returns the converted pair; Let then calls it with this tuple's items.
			return tuple.Let(Func.Split(converter1, converter2));
		}

		public static ValueTuple<U1, U2, U3> Convert<T1, U1, T2, U2, T3, U3> (in this ValueTuple<T1, T2, T3> tuple, Func<T1, U1> converter1, Func<T2, U2> converter2, Func<T3, U3> converter3)
		{
			return tuple.Let(Func.Split(converter1, converter2, converter3));
		}

		public static ValueTuple<U1, U2, U3, U4> Convert<T1, U1, T2, U2, T3, U3, T4, U4> (in this ValueTuple<T1, T2, T3, T4> tuple, Func<T1, U1> converter1, Func<T2, U2> converter2, Func<T3, U3> converter3, Func<T4, U4> converter4)
		{
			return tuple.Let(Func.Split(converter1, converter2, converter3, converter4));
		}

		public static ValueTuple<U1, U2, U3, U4, U5> Convert<T1, U1, T2, U2, T3, U3, T4, U4, T5, U5> (in this ValueTuple<T1, T2, T3, T4, T5> tuple, Func<T1, U1> converter1, Func<T2, U2> converter2, Func<T3, U3> converter3, Func<T4, U4> converter4, Func<T5, U5> converter5)
		{
			return tuple.Let(Func.Split(converter1, converter2, converter3, converter4, converter5));
		}

		#endregion // Convert methods.

		#region TryConvert methods.

		/// <summary>
		/// Converters run left to right and stop at the first false, so later converters are not
		/// called. For ("1", "x") with int-parsing converters, the first writes 1, the second fails
		/// and null is returned. On success the out arguments have already written into converted's
		/// fields.
		/// </summary>
		public static ValueTuple<U1, U2>? TryConvert<T1, U1, T2, U2> (in this ValueTuple<T1, T2> tuple, Try<T1, U1> converter1, Try<T2, U2> converter2)
		{
			var converted = new ValueTuple<U1, U2>();

			if (converter1(tuple.Item1, out converted.Item1) &&
				converter2(tuple.Item2, out converted.Item2))
			{
				return converted;
			}

			return null;
		}

		/// <summary>
		/// The same short-circuit rule applies with three converters; the result is null on the
		/// first failure.
		/// </summary>
		public static ValueTuple<U1, U2, U3>? TryConvert<T1, U1, T2, U2, T3, U3> (in this ValueTuple<T1, T2, T3> tuple, Try<T1, U1> converter1, Try<T2, U2> converter2, Try<T3, U3> converter3)
		{
			var converted = new ValueTuple<U1, U2, U3>();

			if (converter1(tuple.Item1, out converted.Item1) &&
				converter2(tuple.Item2, out converted.Item2) &&
				converter3(tuple.Item3, out converted.Item3))
			{
				return converted;
			}

			return null;
		}

		public static ValueTuple<U1, U2, U3, U4>? TryConvert<T1, U1, T2, U2, T3, U3, T4, U4> (in this ValueTuple<T1, T2, T3, T4> tuple, Try<T1, U1> converter1, Try<T2, U2> converter2, Try<T3, U3> converter3, Try<T4, U4> converter4)
		{
			var converted = new ValueTuple<U1, U2, U3, U4>();

			if (converter1(tuple.Item1, out converted.Item1) &&
				converter2(tuple.Item2, out converted.Item2) &&
				converter3(tuple.Item3, out converted.Item3) &&
				converter4(tuple.Item4, out converted.Item4))
			{
				return converted;
			}

			return null;
		}

		/// <summary>
		/// The five-item form follows the same rule, so a partly filled tuple is never returned.
		/// </summary>
		public static ValueTuple<U1, U2, U3, U4, U5>? TryConvert<T1, U1, T2, U2, T3, U3, T4, U4, T5, U5> (in this ValueTuple<T1, T2, T3, T4, T5> tuple, Try<T1, U1> converter1, Try<T2, U2> converter2, Try<T3, U3> converter3, Try<T4, U4> converter4, Try<T5, U5> converter5)
		{
			var converted = new ValueTuple<U1, U2, U3, U4, U5>();

			if (converter1(tuple.Item1, out converted.Item1) &&
				converter2(tuple.Item2, out converted.Item2) &&
				converter3(tuple.Item3, out converted.Item3) &&
				converter4(tuple.Item4, out converted.Item4) &&
				converter5(tuple.Item5, out converted.Item5))
			{
				return converted;
			}

			return null;
		}

		#endregion // TryConvert methods.
	}
}
