using RendaBex.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace RendaBex.Core.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for Newtolcarmodel.xaml
    /// </summary>
    public partial class NewTolCarModel : UserControl
    {
        private RendaBex.ViewModel.ViewModel TheViewModel;
        /// <summary>
        /// Characters that CheckFieldNames may use to reject tab or model names.
        /// </summary>
        private string illegalChars = @"\|!#$%&/()=?»«@£§€{}.-;'<>_,";
        private string tabname = "";
        private string carname = "";

        public NewTolCarModel()
        {
            InitializeComponent();
            TheViewModel = this.DataContext as RendaBex.ViewModel.ViewModel;
        }

        /// <summary>
        /// Nothing is added unless CheckFieldNames passes. Both text boxes are read only after that
        /// check.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckFieldNames())
                return;
            tabname = txtTabName.Text;
            carname = txtCarModel.Text;
            // determine which tabwork book to look for.. speed or non
            bool isSpeedMode = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.IsSpeedMode;
            TheViewModel.TolManager.AddnewCarToWorkBook(isSpeedMode, tabname, carname);

                // Closes the hosting window only after the car has been added.
                Window.GetWindow(this).Close();
        }

        /// <summary>
        /// Both names must be given and hold none of illegalChars (the tab name becomes a
        /// worksheet name); a message says what is wrong.
        /// </summary>
        private bool CheckFieldNames()
        {
            return NewCarModelWindow.CheckNames(illegalChars, "Please enter a tab name and a model name", txtTabName.Text, txtCarModel.Text);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
    }
}
