using System;

namespace CalvoMex.MeasurementHeader.ViewModel
{
    /// <summary>
    /// Measurement header field: any string.
    /// </summary>
    public class StringFieldViewModel : FieldViewModel
    {
        /// <summary>
        /// The string value of the field.
        /// </summary>
        private string _string;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringFieldViewModel"/> class.
        /// </summary>
        /// <param name="index">The index of the field.</param>
        /// <param name="label">The label of the field.</param>
        /// <param name="string">The string to use.</param>
        public StringFieldViewModel(int index, string label, string @string) : base(index, label)
        {
            // Any text is accepted, including empty. Template fields with no saved value arrive
            // here as an empty string.
            String = @string;
        }

        /// <summary>
        /// The string to use. Can be anything.
        /// </summary>
        public string String
        {
            get => _string;
            set => SetValue(ref _string, value);
        }
    }
}
