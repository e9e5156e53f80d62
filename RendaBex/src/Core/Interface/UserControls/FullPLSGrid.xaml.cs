/*
 * Loads its XAML layout and keeps its DataContext as the view model, or null when it is not one.
 */
using System.Windows.Controls;

namespace RendaBex.Core.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for FullPLSGrid.xaml
    /// </summary>
    public partial class FullPLSGrid : UserControl
    {
        private ViewModel.ViewModel TheViewModel;

        public FullPLSGrid()
        {
            InitializeComponent();
            TheViewModel = this.DataContext as ViewModel.ViewModel;
        }
    }
}
