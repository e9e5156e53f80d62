/*
 * Type codes held in one signed byte: scalar types are positive, their arrays negative, and 0 is
 * Unknown. Each array code is the scalar code plus IsArray (-128), so Int32 (9) gives -119 and
 * UEnum8 (91) gives -37.
 */
namespace CalvoMex.Enums
{
    public enum DataType : sbyte
    {
        IsArray = -128,
        Array_Boolean = -125,
        Array_CharUTF16 = -124,
        Array_Int8 = -123,
        Array_UInt8 = -122,
        Array_Int16 = -121,
        Array_UInt16 = -120,
        Array_Int32 = -119,
        Array_UInt32 = -118,
        Array_Int64 = -117,
        Array_UInt64 = -116,
        Array_Float32 = -115,
        Array_Float64 = -114,
        Array_Decimal128 = -113,
        Array_DotNET_DateTime = -112,
        Array_StringUTF16 = -110,
        Array_UEnum8 = -37,
        Unknown = 0,

        Boolean = 3,
        CharUTF16 = 4,
        Int8 = 5,
        UInt8 = 6,
        Int16 = 7,
        UInt16 = 8,
        Int32 = 9,
        UInt32 = 10,
        Int64 = 11,
        UInt64 = 12,
        Float32 = 13,
        Float64 = 14,
        Decimal128 = 15,
        DotNET_DateTime = 16,
        StringUTF16 = 18,
        CharASCII = 40,
        StringASCII_NullTerm = 51,
        UnixTime32 = 61,
        Enum8 = 90,
        UEnum8 = 91,
        Enum16 = 92,
        UEnum16 = 93,
        Enum32 = 94,
        UEnum32 = 95,
        Enum64 = 96,
        UEnum64 = 97,

        /// <summary>
        /// These aliases share values with the entries above, so ToString on such a value may yield
        /// either name.
        /// </summary>
        Bool = Boolean,
        Char = CharUTF16,
        Byte = UInt8,
        SByte = Int8,
        Short = Int16,
        UShort = UInt16,
        Int = Int32,
        UInt = UInt32,
        Long = Int64,
        ULong = UInt64,
        Float = Float32,
        Double = Float64,
        Decimal = Decimal128,
        DateTime = DotNET_DateTime,
        String = StringUTF16,

        C_Char = CharASCII,
        /// <summary>
        /// -128 OR 40 is -88, the same as -128 plus 40, because IsArray sets only the sign bit.
        /// </summary>
        C_CharArray = IsArray | CharASCII,
        C_String = StringASCII_NullTerm,
        C_Time = UnixTime32
    }
}
