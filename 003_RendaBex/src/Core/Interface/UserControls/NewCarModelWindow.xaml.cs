using System.Windows;
using System.Windows.Controls;

namespace RendaBex.Core.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for NewCarModelWindow.xaml
    /// </summary>
    public partial class NewCarModelWindow : DevExpress.Xpf.Core.DXWindow
    {
        private ViewModel.ViewModel TheViewModel;
        string illegalChars = "\\|!#$%&/()=?»«@£§€{}.-;'<>_,";
        string tabname = "";
        string carname = "";
        /// <summary>
        /// Adds a car model tab to the selected tolerance workbook.
        /// </summary>
        public NewCarModelWindow()
        {
            InitializeComponent();
            TheViewModel = this.DataContext as ViewModel.ViewModel;
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // CheckFieldNames must pass before anything is written to the workbook.
            if (!CheckFieldNames())
            {
                return;
            }
            else
            {
                tabname = txtTabName.Text;
                carname = txtCarModel.Text;
                // The new car takes the speed-mode flag of the currently selected car model, so a
                // model must already be selected.
                bool IsSpeedMode = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.IsSpeedMode;
                TheViewModel.TolManager.AddnewCarToWorkBook(IsSpeedMode, tabname, carname);

                Window.GetWindow(this).Close();
            }
        }


        /// <summary>
        /// Both names must be given and hold none of illegalChars (the tab name becomes a
        /// worksheet name); a message says what is wrong.
        /// </summary>
        private bool CheckFieldNames()
        {
            if (string.IsNullOrWhiteSpace(txtTabName.Text) || string.IsNullOrWhiteSpace(txtCarModel.Text))
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("Please enter a tab name and a model name");
                return false;
            }
            if ((txtTabName.Text + txtCarModel.Text).IndexOfAny(illegalChars.ToCharArray()) >= 0)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("Names cannot hold any of these characters: " + illegalChars);
                return false;
            }
            return true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
    }
}
