/*
 * Collects organisation name, user name and email for a license request and writes the exported
 * key data to a .c2v file that the user picks. The three boxes start from the supplied key data
 * and fall back to placeholder text when left blank. Every edit or focus change reruns
 * CheckInputFields, which enables the request button only when all three fields are valid and
 * outlines invalid ones in red. On a successful save the edited details are copied into the shared
 * key data object before export.
 */
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using System.Windows.Controls;
using System;
using System.ComponentModel;
using CalvoMex.MVVM;
using Microsoft.Win32;
using System.IO;
using System.Text.RegularExpressions;
using CalvoMex.Properties;
using CalvoMex.UI.Controls;
using DevExpress.Xpf.Editors;
using System.Windows.Media.Effects;

namespace CalvoMex.UI.Windows
{
    /// <summary>
    /// This window collects the license holder details and exports them as a license request file
    /// </summary>
    public partial class ChangeLicenseWindow : ThemedWindow
    {
        #region Class Instance

        /// <summary>
        /// Supplies the device id that goes into the suggested file name.
        /// </summary>
        private DRM.ProductChecker AppProductChecker;

        /// <summary>
        /// This object is received from the caller and changed in place when a request is exported.
        /// </summary>
        private DRM.EzKeyData _localKeyData;

        /// <summary>
        /// The body is empty; CheckInputFields calls it each time the request button is disabled.
        /// </summary>
        public void OnUpdate() { }
        public DRM.EzKeyData LocalKeyData
        {
            get
            {
                return _localKeyData;
            }
            set
            {
                _localKeyData = value;
            }
        }

        /// <summary>
        /// Placeholder text that CheckInputFields treats as "no value entered"; the user and email
        /// defaults below are used the same way.
        /// </summary>
        private string orgName_default
        {
            get
            {
                return strings.A_CompanyNameEmpty_255;
            }
        }
        public string CopanyName = "";
        private string userName_default = strings.A_UserNameEmpty_255;
        private string email_default = strings.A_EmailEmpty_255;

        #endregion

        #region Constructors

        /// <summary>
        /// The boxes are filled before UpdateUI runs, so the first validation already sees the
        /// stored license details.
        /// </summary>
        public ChangeLicenseWindow(DRM.ProductChecker _appProductChecker, DRM.EzKeyData _keyData)
        {
            InitializeComponent();
            AppProductChecker = _appProductChecker;
            LocalKeyData = _keyData;

            orgNameBox.Text = LocalKeyData.LicenseData.OrgName;
            userNameBox.Text = LocalKeyData.LicenseData.UserName;
            emailBox.Text = LocalKeyData.LicenseData.Email;

            UpdateUI();
        }

        /// <summary>
        /// The button is disabled first, and CheckInputFields re-enables it only if every field
        /// passes.
        /// </summary>
        private void UpdateUI()
        {
            requestButton.IsEnabled = false;

            CheckInputFields();
        }

        #endregion

        #region Event Handlers


        // Checks the inputs only when it the text changes
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckInputFields();
        }

        // Called when export request button is pressed
        // Asks for a file name and then exports
        private void ExportRequestButton(object sender, RoutedEventArgs e)
        {
            Effect = new BlurEffect();

            // Builds a UTC stamp in the form yyyyMMdd_HHmm, with month, day, hour and minute
            // padded to two digits.
            string dateVar = DateTime.UtcNow.Year.ToString() + DateTime.UtcNow.Month.ToString("00") + DateTime.UtcNow.Day.ToString("00") + "_" + DateTime.UtcNow.Hour.ToString("00") + DateTime.UtcNow.Minute.ToString("00");

            // The suggested name is EZLID_<device id>_<stamp>_Request, saved with the .c2v
            // extension in the configured C2V folder.
            SaveFileDialog saveDialog = new SaveFileDialog
            {
                FileName = "EZLID_" + AppProductChecker.DeviceId_string + "_" + dateVar + "_" + "Request",
                DefaultExt = @".c2v",
                InitialDirectory = Data.Settings.CalvoMexC2VPath,
                Filter = "License Information File (.c2v)|*.c2v"
            };

            bool? result = saveDialog.ShowDialog();

            Effect = null;

            // ShowDialog returns true only when the user confirms, so cancelling leaves the key
            // data untouched.
            if (result == true)
            {
                // The box values are written into the shared key data before the file write, so
                // they stay changed even if saving fails.
                LocalKeyData.LicenseData.OrgName = orgNameBox.Text;
                LocalKeyData.LicenseData.UserName = userNameBox.Text;
                LocalKeyData.LicenseData.Email = emailBox.Text;

                string data = DRM.EzKey.ExportKeyData(LocalKeyData);

                try
                {
                    // The window closes before the success message appears. On a write failure the
                    // catch keeps the window open so the user can try again.
                    File.WriteAllText(saveDialog.FileName, data);
                    Close();
                    EZMDialogView.Show(strings.A_SaveGood_255, strings.A_SaveGoodHeader_255, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch
                {
                    EZMDialogView.Show(strings.A_SaveBad_255, strings.A_SaveBadHeader_255, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        // Defines what happens when the user clicks on the textbox as it is still blank
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextEdit textBox = (TextEdit)sender;

            // Any text containing "Enter" is treated as placeholder text and cleared.
            if (textBox.Text.Contains("Enter"))
            {
                textBox.Text = "";
            }

            // Selects all text as the user clicks on textbox
            textBox.SelectAll();
            // The handler unsubscribes itself, so only the first focus after a placeholder clears
            // the box; LostFocus subscribes it again when it restores a placeholder.
            textBox.GotFocus -= TextBox_GotFocus;
        }

        // Defines what happens when the user moves off of the textbox while it is still blank
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextEdit textBox = (TextEdit)sender;

            // Whitespace-only input counts as blank and is replaced by the matching placeholder.
            if (textBox.Text.Trim().Equals(""))
            {
                // The box is identified by its XAML name; any other name gets no placeholder, but
                // the GotFocus handler is still reattached.
                switch (textBox.Name)
                {
                    case "orgNameBox":
                        textBox.Text = orgName_default;
                        break;
                    case "userNameBox":
                        textBox.Text = userName_default;
                        break;
                    case "emailBox":
                        textBox.Text = email_default;
                        break;
                }
                textBox.GotFocus += new RoutedEventHandler(TextBox_GotFocus);
            }
            CheckInputFields();
        }

        /// <summary>
        /// Revalidates whenever a property of the bound data changes.
        /// </summary>
        private void OnC2VDataChanged(object sender, PropertyChangedEventArgs _eventArgs)
        {
            CheckInputFields();
        }

        // Checks to see if fields contain the proper data
        // Color highlights invalid fields
        private void CheckInputFields()
        {
            // The request button is enabled only when no field is empty or still shows its
            // placeholder and the email also matches IsValidEmail.
            if (orgNameBox.Text.Equals("") ||
                orgNameBox.Text.Equals(orgName_default) ||
                userNameBox.Text.Equals("") ||
                userNameBox.Text.Equals(userName_default) ||
                emailBox.Text.Equals("") ||
                emailBox.Text.Equals(email_default) ||
                !IsValidEmail(emailBox.Text))
            {
                requestButton.IsEnabled = false;
                OnUpdate();
            }
            else
            {
                requestButton.IsEnabled = true;
            }

            #region Changes label colors based on data content
            // Each field gets its own warning icon and red border, so the user can see exactly
            // which input blocks the request.
            if (orgNameBox.Text.Equals("") ||
                orgNameBox.Text.Equals(orgName_default))
            {
                orgNameIcon.Visibility = Visibility.Visible;
                orgNameBox.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                orgNameIcon.Visibility = Visibility.Hidden;
                orgNameBox.BorderBrush = new SolidColorBrush(Colors.DarkGray);
            }

            if (userNameBox.Text.Equals("") ||
                userNameBox.Text.Equals(userName_default))
            {
                userNameIcon.Visibility = Visibility.Visible;
                userNameBox.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                userNameIcon.Visibility = Visibility.Hidden;
                userNameBox.BorderBrush = new SolidColorBrush(Colors.DarkGray);
            }

            if (emailBox.Text.Equals("") ||
                emailBox.Text.Equals(email_default) ||
                !IsValidEmail(emailBox.Text))
            {
                emailIcon.Visibility = Visibility.Visible;
                emailBox.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                emailIcon.Visibility = Visibility.Hidden;
                emailBox.BorderBrush = new SolidColorBrush(Colors.DarkGray);
            }
            #endregion
        }

        // Checks to see if a given email is valid
        public static bool IsValidEmail(string strIn)
        {
            // Return true if strIn is in valid e-mail format.
            return Regex.IsMatch(strIn, @"^(?("")(""[^""]+?""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$");
        }

        /// <summary>
        /// Editor value changes also trigger validation, alongside the text and focus events.
        /// </summary>
        private void TextEdit_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            CheckInputFields();
        }

        /// <summary>
        /// Closes the window without exporting and without changing the key data.
        /// </summary>
        private void EZMDefaultButtonV2_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }

    internal class ChangeLicenseEventArgs
    {
        public ChangeLicenseEventArgs()
        {
        }
    }
}
