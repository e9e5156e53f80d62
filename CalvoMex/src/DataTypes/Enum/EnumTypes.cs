namespace CalvoMex.DataTypes.Enum
{
  // The enum data types by size and sign: the type a value of DataType.Enum8 ... UEnum64 takes
  // when its own enum type is not known.
  public enum Enum8 : sbyte { }
  public enum UEnum8 : byte { }
  public enum Enum16 : short { }
  public enum UEnum16 : ushort { }
  public enum Enum32 : int { }
  public enum UEnum32 : uint { }
  public enum Enum64 : long { }
  public enum UEnum64 : ulong { }
}
