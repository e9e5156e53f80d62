/*
 * Dialog that names a profile and imports the files ticked in a list. Submit copies the selection
 * through the view model's SelectedImport. Only if the copy succeeds does it store the profile
 * name and flags, mark the profile modified, write the modified text file and close the hosting
 * window. Cancel records a cancelled close instead. Submit stays disabled until a name is typed.
 */
using System.Windows;

namespace RendaBex.Core.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for FileSelector.xaml
    /// </summary>
    public partial class FileSelector
    {
        private ViewModel.ViewModel TheViewModel;


        public FileSelector()
        {
            InitializeComponent();

            TheViewModel = this.DataContext as ViewModel.ViewModel;
            txtProfileName.Focus();
            // Profilename_Changed turns the button on once the name box holds text.
            btnsubmit.IsEnabled = false;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Together these flags tell the caller whether the dialog ended by cancel or by a
            // successful submit.
            TheViewModel.ProfMan.ImportSuccess = false;
            TheViewModel.ProfMan.SelectedImport.ClosedBySubmit = false;
            TheViewModel.ProfMan.SelectedImport.ClosedByCancel = true;
            // The control lives inside a window, so the window that contains it is closed.
            Window.GetWindow(this).Close();
        }

        private void BtnSubmit_Click(object sender, RoutedEventArgs e)
        {
            bool copied;
            copied = TheViewModel.ProfMan.SelectedImport.CopySelectedFiles();
            // A failed copy leaves the dialog open and shows a message. No flags or name are
            // changed in that case.
            if (copied == true)
            {
                TheViewModel.ProfMan.SelectedImport.ProfileName = txtProfileName.Text;
                TheViewModel.ProfMan.ImportSuccess = true;
                TheViewModel.ProfMan.SelectedImport.ClosedBySubmit = true;
                TheViewModel.ProfMan.SelectedImport.ClosedByCancel = false;
                TheViewModel.ProfileIsModified = true;
                TheViewModel.ProfMan.WriteModifiedTextFile();
                Window.GetWindow(this).Close();
            }
            else
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("There was a problem loading your files");
            }
        }

        private void chkAll_Checked(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) state matches neither branch and changes nothing.
            if (chkAll.IsChecked == false)
            {
                if (TheViewModel != null)
                {
                    TheViewModel.ProfMan.SelectedImport.UncheckAll();
                    // The list is refreshed so its rows redraw after every entry is unchecked or
                    // checked.
                    lsbfiles.Items.Refresh();
                    chkAll.Content = "Select All";
                }
            }

            if (this.chkAll.IsChecked == true)
            {
                if (TheViewModel != null)
                {
                    TheViewModel.ProfMan.SelectedImport.CheckAll();
                    lsbfiles.Items.Refresh();
                    chkAll.Content = "Deselect All";
                }
            }
        }

        private void Profilename_Changed(object sender, RoutedEventArgs e)
        {
            // Only an empty name disables submit, so a name made of spaces is accepted.
            if (txtProfileName.Text == "")
            {
                btnsubmit.IsEnabled = false;
            }
            else
            {
                btnsubmit.IsEnabled = true;
            }
        }
    }
}
