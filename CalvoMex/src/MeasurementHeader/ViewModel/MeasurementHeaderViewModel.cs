/*
 * Builds the editable field list for a measurement header by matching saved header values against
 * a template, and turns the edits back into a Header. The constructor pairs each template
 * definition with a saved value of the same label and removes that value from its pool. Values
 * left over become deletable unknown fields, and all fields are sorted by index. Save and Cancel
 * both first rebuild Header from the current field view models through CreateHeader. Save then
 * writes it to HeaderStream, while Cancel rereads the stream and asks before discarding edits that
 * differ. CloseRequested tells the view to close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using CalvoMex.MVVM;
using CalvoMex.MeasurementHeader.Model;
using GalaSoft.MvvmLight.CommandWpf;
using CalvoMex.Properties;
using CalvoMex.UI.Windows;

namespace CalvoMex.MeasurementHeader.ViewModel
{
    /// <summary>
    /// GUI VM for the measurement header.
    /// </summary>
    public class MeasurementHeaderViewModel : BindableBase
    {
        #region Fields

        /// <summary>
        /// Stream for the saving of the header to associated .csv
        /// </summary>
        public Stream HeaderStream;

        /// <summary>
        /// The header model.
        /// </summary>
        public Header Header;

        /// <summary>
        /// Backing collection for <see cref="Fields"/>.
        /// </summary>
        private ObservableCollection<FieldViewModel> _fields;

        #endregion Fields

        #region Properties

        /// <summary>
        /// View model for the fields contained in the header.
        /// </summary>
        public ReadOnlyObservableCollection<FieldViewModel> Fields { get; }

        /// <summary>
        /// Command to save the Header to file.
        /// </summary>
        public RelayCommand SaveCommand => new RelayCommand(Save);

        /// <summary>
        /// Command to ignore the changes to the Header.
        /// </summary>
        public RelayCommand CancelCommand => new RelayCommand(Cancel);

        #endregion Properties

        #region Events

        /// <summary>
        /// Event raised when closing the window is requested.
        /// </summary>
        public event EventHandler CloseRequested;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementHeaderViewModel"/> class.
        /// </summary>
        /// <param name="template">The template to instantiate.</param>
        /// <param name="header">The existing header with which to fill the view model.</param>
        /// <param name="headerStream">The stream to which the header is saved.</param>
        public MeasurementHeaderViewModel(Template template = null, Header header = null, System.IO.Stream headerStream = null)
        {
            // Save and Cancel use this stream as given. WriteToStream sets Position and SetLength,
            // and Cancel calls Seek, so it has to be writable and seekable.
            HeaderStream = headerStream;
            var fields = new List<FieldViewModel>();
            // These are mutable copies so that matched values can be removed. With no header, both
            // start empty.
            var stringValues = header?.StringValues.ToList() ?? new List<StringFieldValue>();
            var dateTimeValues = header?.DateTimeValues.ToList() ?? new List<DateTimeFieldValue>();

            // Without a template, every saved value falls through to the unknown-field loops
            // below.
            if (template != null)
            {
                foreach (var definition in template.StringDefinition)
                {
                    var value = string.Empty;
                    // Matching uses the label only, never the saved index, and the first match
                    // wins. A second saved value with the same label stays in the pool and becomes
                    // an unknown field.
                    foreach (var val in stringValues)
                    {
                        if (val.Header.Label == definition.Header.Label)
                        {
                            value = val.String;
                            // Removing from the list while enumerating it only works because the
                            // loop breaks right after. Continuing to enumerate would throw
                            // InvalidOperationException.
                            stringValues.Remove(val);
                            break;
                        }
                    }
                    fields.Add(new StringFieldViewModel(definition.Header.Index, definition.Header.Label, value));
                }

                // Choice fields draw from the same string pool after plain string fields, so a
                // string definition with the same label takes the value first.
                foreach (var definition in template.ChoiceOfStringDefinition)
                {
                    var value = string.Empty;
                    foreach (var val in stringValues)
                    {
                        if (val.Header.Label == definition.Header.Label)
                        {
                            value = val.String;
                            stringValues.Remove(val);
                            break;
                        }
                    }
                    // The saved value is passed on without checking that it appears in Choices.
                    fields.Add(new ChoiceOfStringViewModel(definition.Header.Index, definition.Header.Label, definition.Choices, value));
                }

                foreach (var definition in template.DateTimeDefinition)
                {
                    // A date field with no saved value defaults to the current time.
                    var value = DateTime.Now;
                    foreach (var val in dateTimeValues)
                    {
                        if (val.Header.Label == definition.Header.Label)
                        {
                            value = val.DateTime;
                            dateTimeValues.Remove(val);
                            break;
                        }
                    }
                    // The index, label and format come from the template, not from the saved
                    // header.
                    fields.Add(new DateTimeViewModel(definition.Header.Index, definition.Header.Label, definition.DateTimeFormat, value));
                }
            }

            foreach (var val in stringValues)
            {
                var unknown = new UnknownViewModel(val.Header.Index, val.Header.Label, val.String);
                // Only unknown fields can be deleted, and the handler removes them from _fields.
                unknown.DeleteRequested += UnknownViewModel_DeleteRequested;
                fields.Add(unknown);
            }

            // Saved values that the header reader parsed as dates but that match no date
            // definition end up here. They are shown as text through DateTime.ToString().
            foreach (var val in dateTimeValues)
            {
                var unknown = new UnknownViewModel(val.Header.Index, val.Header.Label, val.DateTime.ToString());
                unknown.DeleteRequested += UnknownViewModel_DeleteRequested;
                fields.Add(unknown);
            }

            // Template indices and saved indices are numbered separately, so ties are possible.
            // List.Sort does not keep tied items in a fixed order.
            fields.Sort((FieldViewModel lhs, FieldViewModel rhs) => { return lhs.Index.CompareTo(rhs.Index); });

            // Fields is a read-only view over _fields, so removals from _fields show up in bound
            // views.
            _fields = new ObservableCollection<FieldViewModel>(fields);
            Fields = new ReadOnlyObservableCollection<FieldViewModel>(_fields);
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Create a header.
        /// </summary>
        private void CreateHeader()
        {
            // The index, label and value of every entry come from the view models as they are now.
            var dateTimeFields = new List<DateTimeFieldValue>();
            var stringFields = new List<StringFieldValue>();

            foreach (var field in _fields)
            {
                switch (field)
                {
                    // UnknownViewModel derives from StringFieldViewModel, so this case also
                    // catches unknown fields and saves them as strings, including those that came
                    // from dates.
                    case StringFieldViewModel string_field:
                        {
                            stringFields.Add(new StringFieldValue(
                                new FieldHeader(string_field.Index, string_field.Label),
                                string_field.String));
                            break;
                        }
                    case ChoiceOfStringViewModel choices_field:
                        {
                            stringFields.Add(new StringFieldValue(
                                new FieldHeader(choices_field.Index, choices_field.Label),
                                choices_field.Choice));
                            break;
                        }
                    case DateTimeViewModel datetime_field:
                        {
                            dateTimeFields.Add(new DateTimeFieldValue(
                                new FieldHeader(datetime_field.Index, datetime_field.Label),
                                datetime_field.DateTimeFormat,
                                datetime_field.DateTime));
                            break;
                        }
                }
            }

            // This replaces the public Header. Save writes this object, and Cancel compares it
            // with the stream.
            Header = Header.CreateFrom(dateTimeFields, stringFields);
        }

        /// <summary>
        /// Remove the unknown field whose deletion is requested.
        /// </summary>
        /// <param name="sender">The unknown field view model.</param>
        /// <param name="e">The event arguments.</param>
        /// <exception cref="ArgumentException"></exception>
        private void UnknownViewModel_DeleteRequested(object sender, EventArgs e)
        {
            // Only UnknownViewModel subscribes to this handler, so any other sender is rejected.
            var unknown = sender as UnknownViewModel ?? throw new ArgumentException(strings.A_UnexpectedSender_255);
            _fields.Remove(unknown);
        }

        /// <summary>
        /// Save the header.
        /// </summary>
        private void Save()
        {
            // Rebuilding first makes the written header reflect the latest edits.
            CreateHeader();
            try
            {
                // The window closes only if the write succeeds. On IOException the dialog is shown
                // and the editor stays open.
                Header.WriteToStream(HeaderStream);
                OnCloseRequested();
            }
            catch (IOException)
            {
                EZMDialogView.Show(strings.A_CloseFilePath_255, strings.A_Warning_255);
            }
        }

        /// <summary>
        /// Ignore the changes to the header, after confirmation when data would be lost.
        /// </summary>
        private void Cancel()
        {
            // This builds Header from the current edits so they can be compared with what the
            // stream holds.
            CreateHeader();
            HeaderStream.Seek(0, SeekOrigin.Begin);
            var displayHeader = Header.ReadFromStream(HeaderStream);
            // The reader returns null when there are fewer than two lines or the label and value
            // counts differ, and in the latter case it has already shown an error. With nothing to
            // compare, the window closes.
            if (displayHeader == null)
            {
                OnCloseRequested();
                return;
            }
            // Only labels present in both headers are compared, so adding or deleting a field
            // alone never prompts. The first difference prompts once, and both answers return: No
            // keeps the window open and Yes closes it.
            foreach (var dateTimeValue in Header.DateTimeValues)
            {
                foreach (var DisplayDateTimeValue in displayHeader.DateTimeValues)
                {
                    if (dateTimeValue.Header.Label == DisplayDateTimeValue.Header.Label)
                    {
                        // The comparison is exact and made against the value parsed back from the
                        // formatted text, so any part the format leaves out counts as a
                        // difference.
                        if (dateTimeValue.DateTime != DisplayDateTimeValue.DateTime)
                        {
                            if (EZMDialogView.Show(strings.A_DataLossAlert_255, strings.A_Warning_255, MessageBoxButton.YesNo) == MessageBoxResult.No)
                            {
                                return;
                            }
                            else
                            {
                                OnCloseRequested();
                                return;
                            }

                        }
                    }
                }
            }
            foreach (var stringField in Header.StringValues)
            {
                foreach (var stringFieldDisplay in displayHeader.StringValues)
                {
                    if (stringField.Header.Label == stringFieldDisplay.Header.Label)
                    {
                        // Saved strings are read back with quote marks removed and surrounding
                        // spaces trimmed, so an edit containing either always compares as
                        // different.
                        if (stringField.String != stringFieldDisplay.String)
                        {
                            if (EZMDialogView.Show(strings.A_DataLossAlert_255, strings.A_Warning_255, MessageBoxButton.YesNo) == MessageBoxResult.No)
                            {
                                return;
                            }
                            else
                            {
                                OnCloseRequested();
                                return;
                            }
                        }
                    }
                }
            }
            // When no shared label differs, the window closes without a prompt and the stream is
            // left unchanged.
            OnCloseRequested();
        }

        /// <summary>
        /// Request to close the view.
        /// </summary>
        private void OnCloseRequested()
        {
            // When there are no subscribers, nothing is raised.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion Methods
    }
}
