/*
 * Code-behind for a grid control that takes the shared view model from its DataContext and exposes
 * public handlers for the grid's column and row buttons and a text box double-click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RendaBex.Core.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for PLSGridControls.xaml
    /// </summary>
    public partial class PLSGridControls : UserControl
    {
        private RendaBex.ViewModel.ViewModel TheViewModel;

        public PLSGridControls()
        {
            InitializeComponent();
            // The as-cast leaves TheViewModel null when the DataContext is not a ViewModel, so any
            // code using it must expect null.
            TheViewModel = this.DataContext as RendaBex.ViewModel.ViewModel;
        }

        public void btnAddColumnToGrid_Click(object sender, RoutedEventArgs e)
        {

        }

        public void btnDeleteColumnFromGrid_Click(object sender, RoutedEventArgs e)
        {

        }

        public void btnAddRowToGrid_Click(object sender, RoutedEventArgs e)
        {

        }

        public void btnDeleteRowFromGrid_Click(object sender, RoutedEventArgs e)
        {

        }

        public void TextBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            
        }
    }
}
