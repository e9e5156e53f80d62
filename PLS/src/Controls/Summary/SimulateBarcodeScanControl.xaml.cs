/*
 * Lets a user type a barcode and submit it with a button or with Enter. A non-blank value is
 * passed to the MainViewModel as a simulated scan, and the box is then cleared.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PLS.ViewModels;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for SimulateBarcodeScanControl.xaml
    /// </summary>
    public partial class SimulateBarcodeScanControl : System.Windows.Controls.UserControl
    {
        public SimulateBarcodeScanControl()
        {
            InitializeComponent();
        }

        private void SubmitButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Any whitespace-only entry is ignored and left in the box.
            string barcode = BarcodeTextBox.Text;

            // Ignore an empty barcode
            if (string.IsNullOrWhiteSpace(barcode))
            {
                return;
            }

            // Pass the barcode on to the ViewModel
            ((MainViewModel)DataContext).SimulateBarcodeScan(barcode);

            
            // Cleared only after a successful hand-off, ready for the next code.
            BarcodeTextBox.Text = "";
        }
        /// <summary>
        /// Enter submits in the same way as the button.
        /// </summary>
        private void KeyDownEvent(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SubmitButton_Click(sender, new RoutedEventArgs());
            }
        }
    }
}
