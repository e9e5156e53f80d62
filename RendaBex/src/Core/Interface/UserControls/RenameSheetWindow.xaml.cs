using System.Windows;
using System.Windows.Input;

namespace RendaBex.Core.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for RenameSheetWindow.xaml: asks for the new tab name of a car model.
    /// </summary>
    public partial class RenameSheetWindow : DevExpress.Xpf.Core.DXWindow
    {
        string illegalChars = "\\|!#$%&/()=?»«@£§€{}.-;'<>_,";
        private bool renameaccepted = false;

        public RenameSheetWindow(string currentName)
        {
            InitializeComponent();
            txtNewName.Text = currentName;
            txtNewName.SelectAll();
            txtNewName.Focus();
        }

        /// <summary>
        /// The name given, once the rename is accepted.
        /// </summary>
        public string NewName { get; private set; }

        /// <summary>
        /// True when the window closed with a name to rename to; false when cancelled.
        /// </summary>
        public bool RenameAccepted()
        {
            return renameaccepted;
        }

        /// <summary>
        /// The name becomes a worksheet name, so it follows the rules of the new-model dialog.
        /// </summary>
        private void btnRename_Click(object sender, RoutedEventArgs e)
        {
            if (!NewCarModelWindow.CheckNames(illegalChars, "Please enter a tab name", txtNewName.Text))
            {
                return;
            }
            NewName = txtNewName.Text;
            renameaccepted = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void txtNewName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btnRename_Click(this, new RoutedEventArgs());
            }
        }
    }
}
