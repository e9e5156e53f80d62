/*
 * A startup dialog in which both OK and Cancel simply close the window, with no result set and
 * nothing else done.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace PLS
{
    /// <summary>
    /// Interaction logic for StartupWindow.xaml
    /// </summary>
    public partial class StartupWindow : DXWindow
    {
        public StartupWindow()
        {
            InitializeComponent();
        }

        private void OK_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
