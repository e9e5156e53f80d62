using System;

namespace CalvoMex.MeasurementHeader.Model
{
    /// <summary>
    /// Represents the header of the field (its name).
    /// 
    /// This is a value type, as defined <see href="https://msdn.microsoft.com/en-us/library/aa664473.aspx">here</see>
    /// </summary>
    public struct FieldHeader
    {
        /// <summary>
        /// Index of the field. The index the user set for the field.
        /// </summary>
        public readonly int Index;

        /// <summary>
        /// The name of the field as shown to the user at the moment the template was generated.
        /// </summary>
        public readonly string Label;
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldHeader"/> struct.
        /// </summary>
        /// <param name="index">The index the user set for the field.</param>
        /// <param name="label">The name of the field.</param>
        public FieldHeader(int index, string label)
        {
            // Used only for ordering. It is not range-checked and not required to be unique.
            // Templates number field lines from 0, and read headers use the column position.
            Index = index;
            // Labels are the key for matching saved values to template fields, so null is
            // rejected; an empty label is allowed.
            Label = label ?? throw new ArgumentNullException(nameof(label));
        }
    }
}
