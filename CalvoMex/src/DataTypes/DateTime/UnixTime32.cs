/*
 * Represents an instant as a signed 32-bit count of seconds since the Unix epoch (UTC) and
 * converts it to and from raw bytes, int, DateTimeOffset, DateTime, strings and XML dateTime text.
 * Conversions to calendar values go through DateTimeOffset.FromUnixTimeSeconds, which yields a
 * zero offset. Conversions from them go through OffsetToSecondsSinceEpoch, so both directions work
 * in UTC. UnixTime32Converter, attached by the TypeConverter attribute, builds instances from its
 * supported source types and sends conversions out through the struct's IConvertible.ToType.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace CalvoMex.DataTypes.DateTime
{
  [TypeConverter(typeof(UnixTime32Converter))]
  public struct UnixTime32 : IConvertible, IXmlSerializable
  {
    int _seconds;
    public const int SIZE_OF = sizeof(int);

    public UnixTime32(int secondsSinceEpoch)
    {
      _seconds = secondsSinceEpoch;
    }

    public static byte[] GetBytes(UnixTime32 value)
    {
      // BitConverter uses the machine's byte order (BitConverter.IsLittleEndian), and Parse reads
      // with the same convention, so bytes round-trip only between machines of the same order.
      return BitConverter.GetBytes(value._seconds);
    }
    public static UnixTime32 Parse(byte[] bytes, int startIndex)
    {
      // Only the start is checked here; BitConverter.ToInt32 itself throws ArgumentException when
      // fewer than four bytes remain after startIndex.
      if (startIndex >= bytes.Length)
      {
        throw new ArgumentOutOfRangeException("startIndex is outside bounds of bytes.");
      }
      return new UnixTime32(BitConverter.ToInt32(bytes, startIndex));
    }
    static int OffsetToSecondsSinceEpoch(DateTimeOffset offset)
    {
      // ToUnixTimeSeconds returns a long and drops fractions of a second. Only instants whose
      // second count fits in int are representable; for others, the cast keeps the low 32 bits in
      // the default unchecked context.
      return (int)offset.ToUnixTimeSeconds();
    }

    public override string ToString()
    {
      // Formats the UTC wall-clock time as an Unspecified-kind DateTime in the current culture, so
      // the text carries no offset. IConvertible.ToString formats the DateTimeOffset instead and
      // includes +00:00.
      return DateTimeOffset.FromUnixTimeSeconds(_seconds).DateTime.ToString();
    }

    /// <summary>
    /// Every int lies within the range FromUnixTimeSeconds accepts, so this conversion can't throw.
    /// </summary>
    public static implicit operator DateTimeOffset(UnixTime32 unixTime)
    {
      return DateTimeOffset.FromUnixTimeSeconds(unixTime._seconds);
    }
    public static implicit operator int(UnixTime32 unixTime)
    {
      return unixTime._seconds;
    }
    public static implicit operator UnixTime32(int integer)
    {
      return new UnixTime32(integer);
    }
    public static explicit operator UnixTime32(DateTimeOffset offset)
    {
      return new UnixTime32(OffsetToSecondsSinceEpoch(offset));
    }

    TypeCode IConvertible.GetTypeCode()
    {
      return TypeCode.Object;
    }
    decimal IConvertible.ToDecimal(IFormatProvider provider)
    {
      return _seconds;
    }
    double IConvertible.ToDouble(IFormatProvider provider)
    {
      return _seconds;
    }
    int IConvertible.ToInt32(IFormatProvider provider)
    {
      return _seconds;
    }
    long IConvertible.ToInt64(IFormatProvider provider)
    {
      return _seconds;
    }
    /// <summary>
    /// float keeps 24 significant bits, so large counts round; for example, 16777217 comes back as
    /// 16777216.
    /// </summary>
    float IConvertible.ToSingle(IFormatProvider provider)
    {
      return _seconds;
    }
    System.DateTime IConvertible.ToDateTime(IFormatProvider provider)
    {
      // Returns a Utc-kind DateTime, unlike ToString above, which formats an Unspecified-kind one.
      return DateTimeOffset.FromUnixTimeSeconds(_seconds).UtcDateTime;
    }
    string IConvertible.ToString(IFormatProvider provider)
    {
      return DateTimeOffset.FromUnixTimeSeconds(_seconds).ToString(provider);
    }
    byte IConvertible.ToByte(IFormatProvider provider)
    {
      // The narrowing checks cast and compare. For example, 300 casts to 44 and -1 to 255; both
      // differ from the original and throw OverflowException, so only 0..255 passes.
      if ((byte)_seconds != _seconds)
      {
        throw new OverflowException(string.Format("Can't fit {0} into {1}.", _seconds, typeof(byte)));
      }
      return (byte)_seconds;
    }
    sbyte IConvertible.ToSByte(IFormatProvider provider)
    {
      if ((sbyte)_seconds != _seconds)
      {
        throw new OverflowException(string.Format("Can't fit {0} into {1}.", _seconds, typeof(sbyte)));
      }
      return (sbyte)_seconds;
    }
    short IConvertible.ToInt16(IFormatProvider provider)
    {
      if ((short)_seconds != _seconds)
      {
        throw new OverflowException(string.Format("Can't fit {0} into {1}", _seconds, typeof(short)));
      }
      return (short)_seconds;
    }
    ushort IConvertible.ToUInt16(IFormatProvider provider)
    {
      if ((ushort)_seconds != _seconds)
      {
        throw new OverflowException(string.Format("Can't fit {0} into {1}", _seconds, typeof(ushort)));
      }
      return (ushort)_seconds;
    }
    uint IConvertible.ToUInt32(IFormatProvider provider)
    {
      // The comparison widens both sides to long, so a negative count such as -1 (cast to
      // 4294967295) is caught.
      if ((uint)_seconds != _seconds)
      {
        throw new OverflowException(string.Format("Can't fit {0} into {1}", _seconds, typeof(uint)));
      }
      return (uint)_seconds;
    }
    ulong IConvertible.ToUInt64(IFormatProvider provider)
    {
      if (_seconds < 0)
      {
        throw new OverflowException(string.Format("Can't fit {0} into {1}", _seconds, typeof(ulong)));
      }
      return (ulong)_seconds;
    }
    bool IConvertible.ToBoolean(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}", typeof(UnixTime32), typeof(bool)));
    }
    char IConvertible.ToChar(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}", typeof(UnixTime32), typeof(char)));
    }
    object IConvertible.ToType(Type conversionType, IFormatProvider provider)
    {
      if (conversionType == typeof(UnixTime32)) { return this; }
      var typeCode = Type.GetTypeCode(conversionType);
      // Convert.ChangeType's two-argument overload passes the current culture, not the provider
      // given here, to the methods above. For example, typeof(DateTime) ends in ToDateTime, and
      // typeof(bool) throws InvalidCastException.
      if (typeCode != TypeCode.Object) { return Convert.ChangeType(this, typeCode); }

      // DateTimeOffset has type code Object, so it needs its own test after the type-code
      // dispatch.
      if (conversionType == typeof(DateTimeOffset))
      {
        return DateTimeOffset.FromUnixTimeSeconds(_seconds);
      }

      throw new InvalidCastException(string.Format(
        "Can't cast {0} to {1}",
        typeof(UnixTime32),
        conversionType));
    }

    System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }
    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      // XmlWriter.WriteValue emits the DateTimeOffset as xsd:dateTime text including its zero
      // offset.
      writer.WriteValue((DateTimeOffset)this);
    }
    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      // ReadElementContentAsDateTime returns a DateTime. Its implicit conversion to DateTimeOffset
      // treats the Local and Unspecified kinds as local time before the value is reduced to
      // seconds.
      _seconds = OffsetToSecondsSinceEpoch(reader.ReadElementContentAsDateTime());
    }
  }

  public class UnixTime32Converter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(UnixTime32)) { return true; }
      if (sourceType == typeof(DateTimeOffset)) { return true; }
      switch (Type.GetTypeCode(sourceType))
      {
      case TypeCode.Int32:
      case TypeCode.DateTime:
      case TypeCode.String:
        return true;
      }
      return base.CanConvertFrom(context, sourceType);
    }
    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
    {
      var type = value.GetType();
      if (type == typeof(UnixTime32)) { return value; }
      if (type == typeof(DateTimeOffset)) { return (UnixTime32)(DateTimeOffset)value; }
      switch (Type.GetTypeCode(type))
      {
      case TypeCode.Int32:    return (UnixTime32)(int)value;
      // The DateTime passes through the implicit DateTimeOffset conversion, so Local and
      // Unspecified kinds are read as local time and Utc as UTC.
      case TypeCode.DateTime: return (UnixTime32)(DateTimeOffset)(System.DateTime)value;
      // Parsing uses the given culture; any fraction of a second in the text is dropped when
      // reducing to seconds.
      case TypeCode.String:   return (UnixTime32)DateTimeOffset.Parse((string)value, culture);
      }
      return base.ConvertFrom(context, culture, value);
    }
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(UnixTime32)) { return true; }
      if (destinationType == typeof(DateTimeOffset)) { return true; }
      switch (Type.GetTypeCode(destinationType))
      {
      case TypeCode.Int32:
      case TypeCode.String:
        return true;
      }
      return base.CanConvertTo(context, destinationType);
    }
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
    {
      // A destination of typeof(int) returns the raw count via ToInt32, and typeof(string) returns
      // the offset-formatted text from IConvertible.ToString.
      return ((IConvertible)value).ToType(destinationType, culture);
    }
  }
}
