/*
 * Wraps a single 7-bit ASCII code (0 to 127) in a value type and converts it to and from bytes,
 * UTF-16 chars, strings, XML element text and the IConvertible and TypeConverter conversion
 * protocols. Values enter the struct in three ways: through the constructor's range check, through
 * CharToASCIICode (whose output lies in 0..127), or as the zero default, which is the NUL
 * character. As a result, _code is never negative. CharASCIIConverter, attached through the
 * TypeConverter attribute, builds instances from chars and one-character strings itself. It sends
 * conversions to other types through the struct's IConvertible.ToType.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace CalvoMex.DataTypes.Char
{
  [TypeConverter(typeof(CharASCIIConverter))]
  public struct CharASCII : IConvertible, IXmlSerializable
  {
    /// <summary>
    /// The only stored state; equality, hashing and every conversion read just this field.
    /// </summary>
    sbyte _code;
    /// <summary>
    /// Size in bytes of the serialized form, matching the one-element array returned by GetBytes.
    /// </summary>
    public const int SIZE_OF = sizeof(sbyte);

    public CharASCII(sbyte code)
    {
      // sbyte tops out at 127, so rejecting negatives is the whole test for the ASCII range.
      if (code < 0)
      {
        throw new ArgumentOutOfRangeException(
          string.Format("Code must be within range of {0} to {1}.", 0, sbyte.MaxValue),
          "code");
      }
      _code = code;
    }

    public byte GetByte()
    {
      // The cast is lossless because _code stays in 0..127.
      return (byte)_code;
    }
    public byte[] GetBytes()
    {
      return new byte[] { GetByte() };
    }
    public static CharASCII ParseBytes(byte[] bytes, int startIndex)
    {
      // Only the upper bound is checked here. A byte above 127, such as 200, becomes the sbyte
      // -56, and the constructor throws ArgumentOutOfRangeException rather than mapping it to '?'.
      if (startIndex >= bytes.Length)
      {
        throw new ArgumentOutOfRangeException("startIndex is outside bounds of bytes.");
      }
      return new CharASCII((sbyte)bytes[startIndex]);
    }

    static sbyte CharToASCIICode(char utf16)
    {
      // Encoding.ASCII's default replacement fallback turns any char above 127 into '?' (63), so
      // 'é' yields 63 instead of throwing. The explicit char conversion and ReadXml therefore
      // accept non-ASCII input.
      return (sbyte)Encoding.ASCII.GetBytes(new char[] { utf16 })[0];
    }

    public override bool Equals(object obj)
    {
      // Only a boxed CharASCII can compare equal; a boxed char or sbyte with the same code gives
      // false.
      return (obj is CharASCII) ? _code == ((CharASCII)obj)._code : false;
    }
    public override int GetHashCode()
    {
      // Depends on _code alone, so it stays consistent with Equals and the operators.
      return -1848057237 + _code.GetHashCode();
    }
    public static bool operator==(CharASCII lhs, CharASCII rhs)
    {
      return lhs._code == rhs._code;
    }
    public static bool operator!=(CharASCII lhs, CharASCII rhs)
    {
      return !(lhs._code == rhs._code);
    }
    public override string ToString()
    {
      // Decodes the one byte back to a one-character string; code 0 gives a string holding a
      // single NUL.
      return Encoding.ASCII.GetString(new byte[] { (byte)_code });
    }
    public static implicit operator string(CharASCII ascii)
    {
      return ascii.ToString();
    }
    public static implicit operator char(CharASCII ascii)
    {
      return Encoding.ASCII.GetChars(new byte[] { (byte)ascii._code })[0];
    }
    /// <summary>
    /// Lossy for chars above 127, which come back as '?'; this conversion does not throw.
    /// </summary>
    public static explicit operator CharASCII(char utf16)
    {
      return new CharASCII(CharToASCIICode(utf16));
    }

    TypeCode IConvertible.GetTypeCode()
    {
      return TypeCode.Object;
    }
    /// <summary>
    /// The integral conversions widen _code directly; the unsigned casts can't wrap because _code
    /// is never negative.
    /// </summary>
    byte IConvertible.ToByte(IFormatProvider provider) { return GetByte(); }
    short IConvertible.ToInt16(IFormatProvider provider) { return _code; }
    int IConvertible.ToInt32(IFormatProvider provider) { return _code; }
    long IConvertible.ToInt64(IFormatProvider provider) { return _code; }
    sbyte IConvertible.ToSByte(IFormatProvider provider) { return _code; }
    ushort IConvertible.ToUInt16(IFormatProvider provider) { return (ushort)_code; }
    uint IConvertible.ToUInt32(IFormatProvider provider) { return (uint)_code; }
    ulong IConvertible.ToUInt64(IFormatProvider provider) { return (ulong)_code; }
    char IConvertible.ToChar(IFormatProvider provider)
    {
      // Goes through the implicit char operator.
      return this;
    }
    string IConvertible.ToString(IFormatProvider provider)
    {
      return ToString();
    }
    bool IConvertible.ToBoolean(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(CharASCII), typeof(bool)));
    }
    System.DateTime IConvertible.ToDateTime(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(CharASCII), typeof(System.DateTime)));
    }
    decimal IConvertible.ToDecimal(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(CharASCII), typeof(decimal)));
    }
    double IConvertible.ToDouble(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(CharASCII), typeof(double)));
    }
    float IConvertible.ToSingle(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(CharASCII), typeof(float)));
    }
    object IConvertible.ToType(Type conversionType, IFormatProvider provider)
    {
      if (conversionType == typeof(CharASCII)) { return this; }
      var typeCode = Type.GetTypeCode(conversionType);
      if (typeCode != TypeCode.Object) { return Convert.ChangeType(this, typeCode); }

      throw new InvalidCastException(string.Format(
        "Can't cast {0} to {1}",
        typeof(CharASCII),
        conversionType));
    }

    System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }
    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      // Writes the single character through the implicit string operator.
      writer.WriteString(this);
    }
    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      string value = reader.ReadElementContentAsString();
      // Empty or multi-character content is rejected; a single non-ASCII char is accepted and
      // stored as '?'.
      if (value.Length != 1) { throw new InvalidCastException("CharASCII content not composed of one (1) character."); }
      _code = CharToASCIICode(value[0]);
    }
  }

  /// <summary>
  /// Lets TypeDescriptor-based code convert between CharASCII, char and string; conversions out of
  /// CharASCII use its IConvertible.ToType.
  /// </summary>
  public class CharASCIIConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(CharASCII)) { return true; }
      switch (Type.GetTypeCode(sourceType))
      {
      case TypeCode.Char:
      case TypeCode.String:
        return true;
      }
      return base.CanConvertFrom(context, sourceType);
    }
    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
    {
      if (value.GetType() == typeof(CharASCII)) { return value; }
      switch (Type.GetTypeCode(value.GetType()))
      {
      // A non-ASCII char becomes '?' through the explicit operator.
      case TypeCode.Char: return (CharASCII)(char)value;
      case TypeCode.String:
        // Like ReadXml, only a text of exactly one character is a CharASCII.
        if (((string)value).Length != 1) { throw new InvalidCastException("CharASCII content not composed of one (1) character."); }
        return (CharASCII)((string)value)[0];
      }
      return base.ConvertFrom(context, culture, value);
    }
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(CharASCII)) { return true; }
      switch (Type.GetTypeCode(destinationType))
      {
      case TypeCode.Char:
      case TypeCode.String:
        return true;
      }
      return base.CanConvertTo(context, destinationType);
    }
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
    {
      // Requires value to be IConvertible. A string destination goes through ToType, then
      // Convert.ChangeType, then IConvertible.ToString, and yields a one-character string.
      // Unsupported targets throw InvalidCastException rather than the base converter's
      // NotSupportedException.
      return ((IConvertible)value).ToType(destinationType, culture);
    }
  }
}
