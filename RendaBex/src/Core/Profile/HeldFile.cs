/*
 * Holds a file's name, path and extension plus a Copy flag that starts as true, and raises
 * PropertyChanged with the property's name on every assignment, even when the value does not
 * change.
 */
using System.ComponentModel;

namespace RendaBex.Core.Profile
{
    public class HeldFile : INotifyPropertyChanged
    {
        private string filename = "";
        private string extension = "";
        private string filepath = "";
        private bool copy =true ;

        /// <summary>
        /// Assigns through the properties, so each assignment raises PropertyChanged, but no
        /// handler can be attached yet; values are stored as given, with no null or format checks.
        /// </summary>
        public HeldFile(string name, string path, string extension)
        {
            FileName = name;
            FilePath = path;
            Extension = extension;
        }
        public string Extension
        {
            get => extension;
            set
            {
                extension = value;
                this.OnPropertyChanged("Extension");
            }
        }
        public string FilePath
        {
            get => filepath;
            set
            {
                filepath = value;
                this.OnPropertyChanged("FilePath");
            }
        }
        public string FileName
        {
            get => filename;
            set
            {
                filename = value;
                this.OnPropertyChanged("FileName");
            }
        }
        public bool Copy
        {
            get => copy;
            set
            {
                copy = value;
                this.OnPropertyChanged("Copy");
            }
        }

        /// <summary>
        /// Copies the delegate to a local before the null check, so an unsubscribe on another
        /// thread between the check and the call cannot leave a null to invoke.
        /// </summary>
        protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, e);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
