/*
 * Translates between the DataType enum, TypeCode and CLR Type values. Conversions from TypeCode
 * rely on DataType using TypeCode's numbers, so a plain cast is checked with Enum.IsDefined
 * instead of being looked up. Types without a useful TypeCode (enums, arrays and the library's
 * wrapper types) are handled by explicit checks. Arrays are marked by OR-ing the IsArray flag onto
 * the element's DataType. The Try methods wrap the throwing ones, and GetAllTypes runs every
 * DataType through ToType.
 */
using CalvoMex.DataTypes.Char;
using CalvoMex.DataTypes.DateTime;
using CalvoMex.DataTypes.Enum;
using CalvoMex.DataTypes.String;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvoMex.Enums
{
	public static class DataTypeEnum
	{
		#region Conversions.

		public static DataType ToDataType (this TypeCode typeCode)
		{
			// A TypeCode number with no DataType member throws here rather than yielding an
			// undefined DataType.
			if (!Enum.IsDefined (typeof (DataType), (DataType) typeCode))
			{
				throw new ArgumentException (
					"No DataType exists for this TypeCode.", nameof (typeCode));
			}

			return (DataType) typeCode;
		}

		public static DataType ToDataType (this Type type)
		{
			// Enums are checked before GetTypeCode, which would report an enum's underlying
			// integer type. An enum over int therefore gives Enum32, not the DataType for int.
			if (type.IsEnum)
			{
				var underlyingT = Enum.GetUnderlyingType (type);

				if (underlyingT == typeof (sbyte     )) return DataType.Enum8;
				if (underlyingT == typeof (   byte   )) return DataType.UEnum8;
				if (underlyingT == typeof (short     )) return DataType.Enum16;
				if (underlyingT == typeof (   ushort )) return DataType.UEnum16;
				if (underlyingT == typeof (int       )) return DataType.Enum32;
				if (underlyingT == typeof (   uint   )) return DataType.UEnum32;
				if (underlyingT == typeof (long      )) return DataType.Enum64;
				if (underlyingT == typeof (   ulong  )) return DataType.UEnum64;
			}

			var typeCode = Type.GetTypeCode (type);

			if (typeCode != TypeCode.Object &&
				typeCode != TypeCode.DBNull)
			{
				return typeCode.ToDataType();
			}

			if (type.IsArray)
			{
				// Recurses on the element type: int[] yields the DataType for int with the IsArray
				// flag set.
				return type.GetElementType().ToDataType() |
					DataType.IsArray;
			}

			if (type == typeof (UnixTime32)) return DataType.UnixTime32;

			if (type == typeof (CharASCII)) return DataType.CharASCII;
			if (type == typeof (NullTerminatedStringASCII)) return DataType.StringASCII_NullTerm;

			throw new NotImplementedException ($"{type} not implemented yet.");
		}

		public static TypeCode ToTypeCode (this DataType dataType)
		{
			if (!dataType.TryToTypeCode (out var typeCode))
			{
				throw new ArgumentException (
					"No TypeCode exists for this DataType.", nameof (dataType));
			}

			return typeCode;
		}

		/// <summary>
		/// Returns null only for Unknown. Enum DataTypes map to wrapper types such as Enum32, not
		/// to the enum a value came from, so a round trip from an enum Type does not give that enum
		/// back.
		/// </summary>
		public static Type ToType (this DataType dataType)
		{
			if (dataType == DataType.Unknown)
			{
				return null;
			}

			if (dataType.TryToTypeCode (out var typeCode))
			{
				switch (typeCode)
				{
					case TypeCode.Boolean:  return typeof (bool);
					case TypeCode.Char:     return typeof (char);
					case TypeCode.SByte:    return typeof (sbyte);
					case TypeCode.Byte:     return typeof (byte);
					case TypeCode.Int16:    return typeof (short);
					case TypeCode.UInt16:   return typeof (ushort);
					case TypeCode.Int32:    return typeof (int);
					case TypeCode.UInt32:   return typeof (uint);
					case TypeCode.Int64:    return typeof (long);
					case TypeCode.UInt64:   return typeof (ulong);
					case TypeCode.Single:   return typeof (float);
					case TypeCode.Double:   return typeof (double);
					case TypeCode.Decimal:  return typeof (decimal);
					case TypeCode.String:   return typeof (string);
					case TypeCode.DateTime: return typeof (DateTime);
				}
			}

			if (dataType.IsArray())
			{
				// Reached when no TypeCode matches. The flag is cleared and the element type is
				// turned back into a one-dimensional array type.
				return dataType.GetArrayElementDataType()
					.ToType().MakeArrayType();
			}

			switch (dataType)
			{
				case DataType.UnixTime32:
				{
					return typeof (UnixTime32);
				}
				case DataType.Enum8:
				{
					return typeof (Enum8);
				}
				case DataType.UEnum8:
				{
					return typeof (UEnum8);
				}
				case DataType.Enum16:
				{
					return typeof (Enum16);
				}
				case DataType.UEnum16:
				{
					return typeof (UEnum16);
				}
				case DataType.Enum32:
				{
					return typeof (Enum32);
				}
				case DataType.UEnum32:
				{
					return typeof (UEnum32);
				}
				case DataType.Enum64:
				{
					return typeof (Enum64);
				}
				case DataType.UEnum64:
				{
					return typeof (UEnum64);
				}
				case DataType.CharASCII:
				{
					return typeof (CharASCII);
				}
				case DataType.StringASCII_NullTerm:
				{
					return typeof (NullTerminatedStringASCII);
				}
			}

			throw new NotImplementedException ($"{dataType} not implemented yet.");
		}

		public static bool TryToDataType (this TypeCode typeCode, out DataType dataType)
		{
			dataType = (DataType) typeCode;

			return Enum.IsDefined (typeof (DataType), dataType);
		}

		/// <summary>
		/// NotImplementedException is rethrown, so a type with no mapping still throws. Any other
		/// exception from ToDataType is caught and gives false with Unknown.
		/// </summary>
		public static bool TryToDataType (this Type type, out DataType dataType)
		{
			dataType = DataType.Unknown;

			try
			{
				dataType = type.ToDataType();
				return true;
			}
			catch (NotImplementedException ex)
			{
				throw ex;
			}
			catch { }

			return false;
		}

		public static bool TryToTypeCode (this DataType dataType, out TypeCode typeCode)
		{
			typeCode = (TypeCode) dataType;

			// The cast is checked against both enums, so a defined DataType with no matching
			// TypeCode, such as UnixTime32, returns false.
			return Enum.IsDefined (typeof (DataType), dataType) &&
				Enum.IsDefined (typeof (TypeCode), typeCode);
		}

		#endregion // Conversions.

		#region Misc.

		public static sbyte ToUnderlyingSByte (this DataType dataType)
		{
			// Throws unless DataType is stored as sbyte, so the cast below returns the raw stored
			// value.
			if (Enum.GetUnderlyingType (typeof (DataType)) != typeof (sbyte))
			{
				throw new ArgumentOutOfRangeException (
					nameof (dataType),
					$"Underlying type of {nameof (DataType)} is not {typeof (sbyte)}! Callers of this method need to be updated to reflect this!");
			}

			return (sbyte) dataType;
		}

		public static bool IsArray (this DataType dataType)
		{
			return (dataType & DataType.IsArray).HasFlag (DataType.IsArray);
		}

		public static DataType GetArrayElementDataType (this DataType dataType)
		{
			if (!dataType.IsArray())
			{
				throw new ArgumentException (
					$"{nameof (DataType)} does not represent an Array!");
			}

			return dataType & ~DataType.IsArray;
		}

		/// <summary>
		/// For each distinct DataType that is neither Unknown nor an array, it adds the type, its
		/// T[] form and array types of rank 1 to 32, making 34 entries each. MakeArrayType(1) is a
		/// rank-1 array type distinct from T[]. Distinct drops values that GetValues lists twice
		/// under alias names.
		/// </summary>
		public static IEnumerable<Type> GetAllTypes()
		{
			var allDataTypes = Enum.GetValues (typeof (DataType))
				.Cast<DataType>().Distinct()
				.Where (dt => !dt.IsArray() && dt != DataType.Unknown)
				.ToArray();

			var allTypes = new List<Type>();

			foreach (var dataType in allDataTypes)
			{
				var type = dataType.ToType();

				allTypes.Add (type);
				allTypes.Add (type.MakeArrayType());

				for (var i = 1; i <= 32; i++)
				{
					allTypes.Add (type.MakeArrayType (i));
				}
			}

			return allTypes;
		}

		#endregion // Misc.
	}
}
