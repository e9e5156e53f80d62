/*
 * A Wi-Fi connection window whose Connect button only closes the window, with no other action
 * taken.
 */
using System.Windows;
using DevExpress.Xpf.Core;


namespace PLS
{
    /// <summary>
    /// Interaction logic for WifiConnectWindow.xaml
    /// </summary>
    public partial class WifiConnectWindow : DXWindow
    {
        public WifiConnectWindow()
        {
            InitializeComponent();
        }

        private void ButtonConnect_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
