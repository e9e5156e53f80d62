using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    /// <summary>
    /// interface for creating or selecting a control to use in the visual layout of the UI
    /// </summary>
    public class PlsControls : INotifyPropertyChanged
    {
        /// <summary>
        /// Base for every catalogue entry. Each setter stores the value and raises PropertyChanged
        /// under a property name, even when the value has not changed.
        /// </summary>
        private bool isused;
        private bool hasadditional1;
        private bool hasadditional2;
        private string description;
        private string adddes1;
        private string adddes2;
        private string additional1;
        private string additional2;
        /// <summary>
        /// Default preview for subclasses that never assign Image. Each instance loads its own copy
        /// before a subclass constructor can replace it.
        /// </summary>
        private BitmapImage image = new BitmapImage(new Uri("pack://application:,,,/Resources/warning.bmp"));
        /// <summary>
        /// This is a public field, not a property, so replacing the collection raises no
        /// notification. Subclasses add entries to it in their constructors.
        /// </summary>
        public ObservableCollection<ControllerAttributes> Attributes = new ObservableCollection<ControllerAttributes>();
        private string _name;
        private string _displayname;
        /// <summary>
        /// Grid position and spans are kept as strings and start null. Nothing here checks that
        /// they parse as numbers.
        /// </summary>
        private string row;
        private string column;

        private string rowspan;

        private string columnspan;
        /// <summary>
        /// base constructor for the PLS_Control class, creates a blank control
        /// </summary>
        public PlsControls()
        {
        }

        public bool IsUsed
        {
            get { return isused; }
            set { isused = value; OnPropertyChanged("IsUsed"); }
        }
        /// <summary>
        /// bool of if the control has the first additional attribute
        /// </summary>
        public bool HasAdditional1
        {
            get { return hasadditional1; }
            set { hasadditional1 = value; OnPropertyChanged("HasAdditional1"); }
        }
        /// <summary>
        /// bool of if the control has the second additional attribute
        /// </summary>
        public bool HasAdditional2
        {
            get { return hasadditional2; }
            set { hasadditional2 = value; OnPropertyChanged("HasAdditional2"); }
        }
        /// <summary>
        /// public variable for the description of the element
        /// </summary>
        public string Description { get => description; set { description = value; OnPropertyChanged("Description"); } }
        /// <summary>
        /// public variable for the first additional attributes description
        /// </summary>
        public string AddDes1
        {
            get { return adddes1; }
            set { adddes1 = value;
                OnPropertyChanged("AddDes1");
            }
        }
        /// <summary>
        /// public variable for the second additional attributes description
        /// </summary>
        public string Adddes2
        {
            get { return adddes2; }
            set { adddes2 = value; OnPropertyChanged("Adddes2"); }
        }
        /// <summary>
        /// the field for the adding or changing of the first additional attribute
        /// </summary>
        public string Additional1
        {
            get { return additional1; }
            set { additional1 = value; OnPropertyChanged("Additional1"); }
        }
        /// <summary>
        /// the field for adding or changing of the second additional atrribute
        /// </summary>
        public string Additional2
        {
            get { return additional2; }
            set { additional2 = value; OnPropertyChanged("Additional2"); }
        }
        /// <summary>
        /// public variable for the icon to be shown in the listbox
        /// </summary>
        public BitmapImage Image
        {
            get => image;
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }
        /// <summary>
        /// public variable for the name of the control
        /// </summary>
        public string Name { 
            get
            {
                // Falls back to ToString() when no name is set, so assigning null or an empty
                // string reverts to the subclass's fixed text.
                if (string.IsNullOrEmpty(_name)) return ToString(); else return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// gets or sets the displayname
        /// </summary>
        public string DisplayName
        {
            get { return _displayname; }
            set { _displayname = value; OnPropertyChanged("DisplayName"); }
        }
        /// <summary>
        /// public string for the grid row position
        /// </summary>
        public string Row
        {
            get { return row; }
            set { row = value; OnPropertyChanged("Row"); }
        }
        /// <summary>
        /// public string for the grid column position
        /// </summary>
        public string Column
        {
            get { return column; }
            set { column = value; OnPropertyChanged("Column"); }
        }
        /// <summary>
        /// public string for the row span
        /// </summary>
        public string RowSpan
        {
            get { return rowspan; }
            set { rowspan = value; OnPropertyChanged("RowSpan"); }
        }
        /// <summary>
        /// public string for the column span
        /// </summary>
        public string ColumnSpan
        {
            get { return columnspan; }
            set { columnspan = value; OnPropertyChanged("ColumnSpan"); }
        }

        /// <summary>
        /// Raises the RowSpan notification without changing the value, so bound views re-read it.
        /// </summary>
        public void RowSpanChanged()
        {
            OnPropertyChanged("RowSpan");
        }

        /// <summary>
        /// Raises the notification under the name "ColumnSpan" without changing the value.
        /// </summary>
        public void ColSpanChanged()
        {
            OnPropertyChanged("ColumnSpan");
        }
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// event that tells when something has changed
        /// </summary>
        /// <param name="e">property changed</param>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a NullReferenceException. With no subscribers nothing is raised.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, e);
        }
        /// <summary>
        /// event that tells when something has changed
        /// </summary>
        /// <param name="propertyName">property changed</param>
        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged
    }
    public class ControllerAttributes
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string ValueMax { get; set; }
        public string ValueMin { get; set; }

        /// <summary>
        /// Arguments go name, value, then maximum before minimum. For example ("Number Of Cars",
        /// "0", "10000", "0") gives Value 0, ValueMax 10000, ValueMin 0.
        /// </summary>
        public ControllerAttributes(string name, string value, string valuemax, string valuemin)
        {
            Name = name;
            Value = value;
            ValueMax = valuemax;
            ValueMin = valuemin;
        }

    }
}
