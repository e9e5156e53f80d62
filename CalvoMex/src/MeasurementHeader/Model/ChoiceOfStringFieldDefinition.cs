using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvoMex.MeasurementHeader.Model
{
    /// <summary>
    /// Definition of a one-of-many string field.
    /// 
    /// This is a value type, as defined <see href="https://msdn.microsoft.com/en-us/library/aa664473.aspx">here</see>
    /// </summary>
    public struct ChoiceOfStringFieldDefinition
    {
        /// <summary>
        /// The header for this field.
        /// </summary>
        public readonly FieldHeader Header;

        /// <summary>
        /// The list of choices allowed for this field.
        /// </summary>
        public readonly IReadOnlyList<string> Choices;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChoiceOfStringFieldDefinition"/> struct.
        /// </summary>
        /// <param name="header">This field's header.</param>
        /// <param name="choices">The list of choices allowed for this field.</param>
        /// <exception cref="ArgumentNullException" />
        public ChoiceOfStringFieldDefinition(FieldHeader header, IEnumerable<string> choices)
        {
            Header = header;
            // Header is assigned before this check. A default instance of the struct still has
            // null Choices.
            if (choices == null)
            {
                throw new ArgumentNullException(nameof(choices));
            }
            // The choices are copied into a new array, so later changes to the caller's sequence
            // do not reach the definition. An empty sequence gives an empty list.
            Choices = Array.AsReadOnly(choices.ToArray());
        }
    }
}
