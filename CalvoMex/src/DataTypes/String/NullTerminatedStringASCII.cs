/*
 * Holds an ASCII string as a CharASCII array that always ends in exactly one NUL and has no
 * earlier NUL, converting it to and from bytes, .NET strings, CharASCII arrays and XML text.
 * GetNullTerminatedCopy enforces that shape for the array constructor and ReadXml. GetBytes and
 * ToCharASCIIArray keep the terminator, while ToString and WriteXml drop it, and ParseBytes reads
 * the same shape back from a buffer. Conversions out go through IConvertible.ToType, which, beyond
 * the type itself, handles only strings and CharASCII arrays; the converter falls back to the base
 * TypeConverter when that fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using CalvoMex.DataTypes.Char;

namespace CalvoMex.DataTypes.String
{
  [TypeConverter(typeof(NullTerminatedStringASCIIConverter))]
  public class NullTerminatedStringASCII : IConvertible, ICloneable, IXmlSerializable
  {
    /// <summary>
    /// Counts the terminator, so "abc" has Length 4 and Empty has Length 1.
    /// </summary>
    public int Length { get { return _charString.Length; } }

    const char     NULL_TERM = '\0';
    /// <summary>
    /// Every constructor copies its input and ToCharASCIIArray returns a clone, so no outside code
    /// holds a reference to this array.
    /// </summary>
    CharASCII[]    _charString;

    public NullTerminatedStringASCII(CharASCII[] charString)
    {
      if (charString == null) { throw new ArgumentNullException("charString"); }
      _charString = GetNullTerminatedCopy(charString);
    }
    static CharASCII[] GetNullTerminatedCopy(CharASCII[] original)
    {
      if (original == null) { throw new ArgumentNullException("original"); }

      // NULL_TERM is compared through CharASCII's implicit char conversion, and the array is
      // truncated at the first NUL. For example, a, b, NUL, c gives index 2 and length 3,
      // producing a, b, NUL. The input a, b gives -1, so length is 2 + 1 and a terminator is
      // appended.
      int indexOfNullTerm = Array.FindIndex(original, @char => @char == NULL_TERM);
      int length = (indexOfNullTerm < 0 ? original.Length : indexOfNullTerm) + 1;

      var newArr = new CharASCII[length];
      // The terminator is written first; Array.Copy fills only the first length - 1 slots, so it
      // isn't overwritten.
      newArr[length - 1] = (CharASCII)NULL_TERM;
      Array.Copy(original, newArr, length - 1);
      return newArr;
    }
    public NullTerminatedStringASCII() : this(new CharASCII[0]) { }
    public NullTerminatedStringASCII(NullTerminatedStringASCII other)
    {
      // Cloning the other instance's array carries over its terminator invariant without
      // rescanning.
      _charString = (CharASCII[])other._charString.Clone();
    }

    public NullTerminatedStringASCII Clone()
    {
      return new NullTerminatedStringASCII(this);
    }
    public CharASCII[] ToCharASCIIArray()
    {
      return (CharASCII[])_charString.Clone();
    }

    public byte[] GetBytes()
    {
      // Includes the trailing 0 byte, so the output can be read back by ParseBytes.
      return Array.ConvertAll(_charString, c => c.GetByte());
    }
    /// <summary>
    /// Reads from index up to and including the first 0 byte and returns the number of bytes
    /// consumed, terminator included. If the buffer ends before a 0, it returns -1 and leaves
    /// parsedString null. For example, {0x41,0x42,0x00,0x43} at index 0 yields "AB" and 3,
    /// {0x41,0x42} yields -1, and a 0 at index yields an empty string and 1.
    /// </summary>
    public static int ParseBytes(byte[] bytes, int index, out NullTerminatedStringASCII parsedString)
    {
      if (index >= bytes.Length)
      {
        throw new ArgumentOutOfRangeException("index is outside bounds of bytes.");
      }

      int startIndex = index;
      var list = new List<CharASCII>();
      parsedString = null;

      while (bytes[index] != 0)
      {
        // A byte above 127 makes the CharASCII constructor throw ArgumentOutOfRangeException.
        list.Add(new CharASCII((sbyte)bytes[index]));
        ++index;
        // Checked right after advancing, so the next loop test never reads past the end.
        if (index >= bytes.Length) { return -1; }
      }
      parsedString = new NullTerminatedStringASCII(list.ToArray());
      return ++index - startIndex;
    }

    public override bool Equals(object obj)
    {
      var other = obj as NullTerminatedStringASCII;
      // StructuralEqualityComparer compares the arrays element by element with CharASCII.Equals,
      // matching GetHashCode below; the terminators always match, since each instance has exactly
      // one at the end.
      return !ReferenceEquals(other, null) && StructuralComparisons.StructuralEqualityComparer.Equals(_charString, other._charString);
    }
    public override int GetHashCode()
    {
      return 741430867 + StructuralComparisons.StructuralEqualityComparer.GetHashCode(_charString);
    }
    public static bool operator ==(NullTerminatedStringASCII lhs, NullTerminatedStringASCII rhs)
    {
      // Two nulls are equal; a null and a non-null instance are not.
      if (ReferenceEquals(lhs, rhs)) { return true; }
      if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null)) { return false; }
      // SequenceEqual's default comparer falls back to CharASCII's Equals override, so this agrees
      // with Equals(object).
      return lhs._charString.SequenceEqual(rhs._charString);
    }
    public static bool operator !=(NullTerminatedStringASCII lhs, NullTerminatedStringASCII rhs)
    {
      return !(lhs == rhs);
    }
    public override string ToString()
    {
      // Take(Length - 1) drops the terminator, and each element goes through CharASCII's implicit
      // char conversion.
      return new string(Array.ConvertAll(_charString.Take(Length - 1).ToArray(), c => (char)c));
    }
    public static implicit operator string(NullTerminatedStringASCII ascii)
    {
      return ascii.ToString();
    }
    public static explicit operator NullTerminatedStringASCII(string utf16)
    {
      // Each char passes through CharASCII's explicit conversion, so chars above 127 become '?'.
      // The constructor then cuts at any embedded NUL, so a, NUL, b becomes "a".
      return new NullTerminatedStringASCII(Array.ConvertAll(utf16.ToCharArray(), c => (CharASCII)c));
    }

    public static readonly NullTerminatedStringASCII Empty = new NullTerminatedStringASCII(new CharASCII[0]);

    object ICloneable.Clone()
    {
      return Clone();
    }
    TypeCode IConvertible.GetTypeCode()
    {
      return TypeCode.Object;
    }
    string IConvertible.ToString(IFormatProvider provider)
    {
      return ToString();
    }
    bool IConvertible.ToBoolean(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(bool)));
    }
    byte IConvertible.ToByte(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(byte)));
    }
    char IConvertible.ToChar(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(char)));
    }
    System.DateTime IConvertible.ToDateTime(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(System.DateTime)));
    }
    decimal IConvertible.ToDecimal(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(decimal)));
    }
    double IConvertible.ToDouble(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(double)));
    }
    short IConvertible.ToInt16(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(short)));
    }
    int IConvertible.ToInt32(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(int)));
    }
    long IConvertible.ToInt64(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(long)));
    }
    sbyte IConvertible.ToSByte(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(sbyte)));
    }
    float IConvertible.ToSingle(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(float)));
    }
    ushort IConvertible.ToUInt16(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(ushort)));
    }
    uint IConvertible.ToUInt32(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(uint)));
    }
    ulong IConvertible.ToUInt64(IFormatProvider provider)
    {
      throw new InvalidCastException(string.Format("Can't cast {0} to {1}.", typeof(NullTerminatedStringASCII), typeof(ulong)));
    }
    object IConvertible.ToType(Type conversionType, IFormatProvider provider)
    {
      if (conversionType == typeof(NullTerminatedStringASCII)) { return this; }
      var typeCode = Type.GetTypeCode(conversionType);
      // Convert.ChangeType calls back into the methods above, so a string target yields
      // ToString(); every other non-Object code throws InvalidCastException.
      if (typeCode != TypeCode.Object) { return Convert.ChangeType(this, typeCode); }

      // CharASCII[] has type code Object, so it is tested after the dispatch; the returned copy
      // includes the terminator.
      if (conversionType == typeof(CharASCII[]))
      {
        return this.ToCharASCIIArray();
      }

      throw new InvalidCastException(string.Format(
        "Can't cast {0} to {1}",
        typeof(NullTerminatedStringASCII),
        conversionType));
    }

    XmlSchema IXmlSerializable.GetSchema()
    {
      return null;
    }
    void IXmlSerializable.WriteXml(XmlWriter writer)
    {
      // Writes the text without its terminator through the implicit string operator.
      writer.WriteString(this);
    }
    void IXmlSerializable.ReadXml(XmlReader reader)
    {
      string value = reader.ReadElementContentAsString();
      // Uses the same normalisation as the array constructor: chars above 127 become '?', the text
      // is cut at the first NUL and a terminator is appended. Empty content yields an instance
      // equal to Empty.
      _charString = GetNullTerminatedCopy(value.Select(c => (CharASCII)c).ToArray());
    }
  }

  public class NullTerminatedStringASCIIConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(NullTerminatedStringASCII)) { return true; }
      switch (Type.GetTypeCode(sourceType))
      {
      case TypeCode.Char:
      case TypeCode.String:
        return true;
      }
      // CharASCII and its array report type code Object, so the switch can't match them and they
      // are tested separately.
      if (sourceType == typeof(CharASCII)) { return true; }
      if (sourceType == typeof(CharASCII[])) { return true; }

      return base.CanConvertFrom(context, sourceType);
    }
    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
    {
      if (value.GetType() == typeof(NullTerminatedStringASCII)) { return value; }
      var type = value.GetType();
      switch (Type.GetTypeCode(type))
      {
      // A NUL char is cut by the constructor, yielding an empty string.
      case TypeCode.Char:   return new NullTerminatedStringASCII(new CharASCII[] { (CharASCII)(char)value });
      case TypeCode.String: return (NullTerminatedStringASCII)(string)value;
      }

      if (type == typeof(CharASCII)) { return new NullTerminatedStringASCII(new CharASCII[] { (CharASCII)value }); }
      // The constructor copies the array, so later changes to value don't reach the result.
      if (type == typeof(CharASCII[])) { return new NullTerminatedStringASCII((CharASCII[])value); }

      return base.ConvertFrom(context, culture, value);
    }
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(NullTerminatedStringASCII)) { return true; }
      if (Type.GetTypeCode(destinationType) == TypeCode.String) { return true; }

      if (destinationType == typeof(CharASCII[])) { return true; }

      return base.CanConvertTo(context, destinationType);
    }
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
    {
      // The cast sits outside the try, so a value that isn't IConvertible throws
      // InvalidCastException without reaching the fallback.
      IConvertible convertable = (IConvertible)value;
      try
      {
        return convertable.ToType(destinationType, culture);
      }
      catch (Exception outerException)
      {
        // Any failure of ToType falls back to the base converter, not only InvalidCastException.
        // The base converter throws NotSupportedException for targets it can't handle, and that
        // exception is rethrown with the ToType failure attached as InnerException.
        try
        {
          return base.ConvertTo(context, culture, value, destinationType);
        }
        catch (NotSupportedException innerException)
        {
          throw new NotSupportedException(innerException.Message, outerException);
        }
      }
    }
  }
}
