/*
 * Hosts the canvas summary area and opens a settings window from its button.
 */
namespace PLS.Controls.Summary
{
    /// <summary>
    ///     Interaction logic for CanvasControl.xaml
    /// </summary>
    public partial class CanvasControl
    {
        public CanvasControl()
        {
            this.InitializeComponent();
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Each click creates a new non-modal SettingsWindow, so repeated clicks open several
            // windows.
            var settingsWindow = new SettingsWindow();
            settingsWindow.Show();
        }

        public void ExtraDataHandler(string data)
        {
        }
    }
}
