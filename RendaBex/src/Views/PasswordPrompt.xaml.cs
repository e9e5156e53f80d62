using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;

namespace RendaBex.Views
{
    /// <summary>
    /// Interaction logic for PasswordPrompt.xaml: the password asked when the wizard opens. The
    /// administrator's password opens every tab; the low-level password opens the tolerances
    /// alone (LowLevelAdmin). Closing the prompt without a password ends the wizard.
    /// </summary>
    public partial class PasswordPrompt : DXWindow
    {
        /// <summary>
        /// True when the low-level password was given.
        /// </summary>
        public bool LowLevelAdmin = false;

        private bool passwordaccepted = false;

        public PasswordPrompt()
        {
            InitializeComponent();
            bxpass.Focus();
        }

        /// <summary>
        /// The passwords are hidden values; the placeholders stand in for them.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            if (bxpass.Password == "PASSWORD_PLACEHOLDER")
            {
                passwordaccepted = true;
                Close();
            }
            else if (bxpass.Password == "LOW_LEVEL_PASSWORD_PLACEHOLDER")
            {
                LowLevelAdmin = true;
                passwordaccepted = true;
                Close();
            }
            else
            {
                DXMessageBox.Show("Incorrect Password", "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                bxpass.Clear();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DXWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!passwordaccepted)
            {
                Environment.Exit(0);
            }
        }

        private void EnterPress(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                btnSubmit_Click(sender, new RoutedEventArgs());
        }
    }
}
