/*
 * Code-behind whose add and remove buttons forward to the WindowTolHolderVM set as this view's
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using RendaBex.ViewModel;

namespace RendaBex.Views
{
	/// <summary>
	/// Interaction logic for WindowToleranceAgeView.xaml
	/// </summary>
	public partial class WindowToleranceAgeView : UserControl
    {
        public WindowToleranceAgeView()
        {
            this.InitializeComponent();
        }

        private void addTolSet_Click(object sender, RoutedEventArgs e)
        {
            // Any other DataContext type makes this cast throw.
            WindowTolHolderVM dc = (WindowTolHolderVM)this.DataContext;
            // A new tolerance set starts as the pair "0", "0".
            dc.AddTol("0", "0");
        }

        private void removeTolSet_Click(object sender, RoutedEventArgs e)
        {
            WindowTolHolderVM dc = (WindowTolHolderVM)this.DataContext;
            dc.RemoveSelectedTolItem();
        }

    }
}
