using System.Linq;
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
            return CheckNames(illegalChars, "Please enter a tab name and a model name", txtTabName.Text, txtCarModel.Text);
        }

        /// <summary>
        /// Each name must be given (else the message <paramref name="missing"/>) and hold none of
        /// <paramref name="illegalChars"/>; a message says what is wrong. The new-model dialogs and
        /// the rename dialog check their names here.
        /// </summary>
        internal static bool CheckNames(string illegalChars, string missing, params string[] names)
        {
            if (names.Any(string.IsNullOrWhiteSpace))
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(missing);
                return false;
            }
            if (string.Concat(names).IndexOfAny(illegalChars.ToCharArray()) >= 0)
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
