namespace CalvoMex.MeasurementHeader.Model
{
    /// <summary>
    /// Definition of a data/time field.
    /// 
    /// This is a value type, as defined <see href="https://msdn.microsoft.com/en-us/library/aa664473.aspx">here</see>
    /// </summary>
    public struct DateTimeFieldDefinition
    {
        /// <summary>
        /// The header for this field.
        /// </summary>
        public readonly FieldHeader Header;

        /// <summary>
        /// The format in which a <see cref="System.DateTime"/> should be formatted, according to MSDN:
        /// "https://msdn.microsoft.com/en-us/library/az4se3k1(v=vs.110).aspx"/>
        /// <para/>
        /// The format used by EZM Template files is inspired from the format used by Microsoft Word date fields.
        /// </summary>
        public readonly string DateTimeFormat;

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeFieldDefinition"/> struct.
        /// </summary>
        /// <param name="header">This field's header.</param>
        /// <param name="dateTimeFormat">The format to output the date.</param>
        public DateTimeFieldDefinition(FieldHeader header, string dateTimeFormat)
        {
            Header = header;
            // Stored unchecked. A null or empty format makes DateTime.ToString fall back to the
            // general "G" format. Template parsing passes the text inside "%D{...}".
            DateTimeFormat = dateTimeFormat;
        }
    }
}
