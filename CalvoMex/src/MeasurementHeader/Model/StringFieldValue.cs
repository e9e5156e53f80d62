namespace CalvoMex.MeasurementHeader.Model
{
    /// <summary>
    /// Definition of a string value.
    /// 
    /// This is a value type, as defined <see href="https://msdn.microsoft.com/en-us/library/aa664473.aspx">here</see>
    /// </summary>
    public struct StringFieldValue
    {
        /// <summary>
        /// The header for this field.
        /// </summary>
        public readonly FieldHeader Header;

        /// <summary>
        /// The string value.
        /// </summary>
        public readonly string String;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringFieldValue"/> struct.
        /// </summary>
        /// <param name="header">This field's header.</param>
        /// <param name="string">The string value to use.</param>
        public StringFieldValue(FieldHeader header, string @string)
        {
            Header = header;
            String = @string;
        }
    }
}
