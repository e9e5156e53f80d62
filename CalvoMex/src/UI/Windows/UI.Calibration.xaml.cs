/*
 * Holds organisation name, user name, email and an instance-count text for data binding; the first
 * three setters store the value and then raise a change notification through BindableBase.
 */
using System.Windows;
using System.Windows.Controls;
using CalvoMex.MVVM;

namespace CalvoMex.UI.Windows
{
    class SoftwareAdminViewModel : BindableBase
    {
        private string _CompanyName;
        public string OrgName
        {
            get { return _CompanyName; }
            set
            {
                _CompanyName = value;
                OnPropertyChanged("OrgName");
            }
        }
       
        private string _UserName;
        public string UserName
        {
            get { return _UserName; }
            set
            {
                _UserName = value;
                OnPropertyChanged("UserName");
            }
        }
        
        private string _Email;
        public string Email
        {
            get { return _Email; }
            set
            {
                _Email = value;
                OnPropertyChanged("Email");
            }
        }
        /// <summary>
        /// This auto-property raises no change notification, so a binding will not refresh when it
        /// changes; the internal setter limits writes to this assembly.
        /// </summary>
        public string InstancesNumberValue { get; internal set; }
    }
}
