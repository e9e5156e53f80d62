namespace CalvoMex.MeasurementHeader.Model
{
    /// <summary>
    /// Definition of a string field.
    /// 
    /// This is a value type, as defined <see href="https://msdn.microsoft.com/en-us/library/aa664473.aspx">here</see>
    /// </summary>
    public struct StringFieldDefinition
    {
        /// <summary>
        /// This field's header.
        /// </summary>
        public readonly FieldHeader Header;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringFieldDefinition"/> struct.
        /// </summary>
        /// <param name="header">This field's header.</param>
        public StringFieldDefinition(FieldHeader header)
        {
            Header = header;
        }
    }
}
