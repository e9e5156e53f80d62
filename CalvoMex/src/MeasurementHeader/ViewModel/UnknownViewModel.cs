using System;
using GalaSoft.MvvmLight.CommandWpf;

namespace CalvoMex.MeasurementHeader.ViewModel
{
    /// <summary>
    /// View model for an unknown field.
    /// </summary>
    public class UnknownViewModel : StringFieldViewModel
    {
        #region Properties

        /// <summary>
        /// Command to delete this field.
        /// </summary>
        public RelayCommand DeleteCommand => new RelayCommand(Delete);

        #endregion Properties

        #region Events

        /// <summary>
        /// Event raised when deleting this field is requested.
        /// </summary>
        public event EventHandler DeleteRequested;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownViewModel"/> class.
        /// </summary>
        /// <param name="index">The index of the field.</param>
        /// <param name="label">The label of the field.</param>
        /// <param name="string">The string to use.</param>
        public UnknownViewModel(int index, string label, string @string) : base(index, label, @string)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Delete this field from the header.
        /// </summary>
        private void Delete()
        {
            // The field cannot remove itself. The view model that owns the collection subscribes
            // to DeleteRequested and removes it; with no subscriber the command has no effect.
            OnDeleteRequested();
        }

        /// <summary>
        /// Request the deletion of this field from the header.
        /// </summary>
        private void OnDeleteRequested()
        {
            // The sender is this instance, and the handler uses it to find which field to remove.
            DeleteRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion Methods
    }
}
