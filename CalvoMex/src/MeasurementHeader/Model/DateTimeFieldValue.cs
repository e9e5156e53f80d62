using System;

namespace CalvoMex.MeasurementHeader.Model
{
    /// <summary>
    /// Definition of a data/time value.
    /// 
    /// This is a value type, as defined <see href="https://msdn.microsoft.com/en-us/library/aa664473.aspx">here</see>
    /// </summary>
    public struct DateTimeFieldValue
    {
        /// <summary>
        /// The header for this field.
        /// </summary>
        public readonly FieldHeader Header;

        /// <summary>
        /// The format in which a <see cref="DateTime"/> is formatted, according to MSDN:
        /// "https://msdn.microsoft.com/en-us/library/az4se3k1(v=vs.110).aspx"/>
        /// <para/>
        /// The format used by EZM Template files is inspired from the format used by Microsoft Word date fields.
        /// </summary>
        public readonly string DateTimeFormat;

        /// <summary>
        /// The date/time value.
        /// </summary>
         public readonly DateTime DateTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeFieldValue"/> struct.
        /// </summary>
        /// <param name="header">This field's header.</param>
        /// <param name="dateTimeFormat">The format in which the dateTime is represented.</param>
        /// <param name="dateTime">The date/time value.</param>
        public DateTimeFieldValue(FieldHeader header, string dateTimeFormat, DateTime dateTime)
        {
            Header = header;
            // Null when the value was read back from a saved header, because the CSV keeps only
            // the formatted text. Writing such a value then uses the culture's general format.
            DateTimeFormat = dateTimeFormat;
            // Compared elsewhere with == , which compares ticks and ignores DateTimeKind.
            DateTime = dateTime;
        }
    }
}
