/*
 * Shows an About and license administration dialog for the running application. The constructor
 * fills the title and version labels from the entry assembly and its arguments. It then snapshots
 * the ProductChecker's key into LocalKeyData, seeds the view model with the key's organization,
 * user and email, and calls UpdateUI. UpdateUI picks one of three layouts: editable registration
 * fields when no license exists, read-only key details with a colored status for a regular key, or
 * a reduced panel for a LicGen key. Importing a .v2c file replaces the key through the
 * ProductChecker and repeats the snapshot, seed and UpdateUI sequence; the request button copies
 * the view model's fields into LocalKeyData and passes it to ChangeLicenseWindow.
 */
using DevExpress.Xpf.Core;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Diagnostics;
using DevExpress.Xpf.Editors;
using System.Text.RegularExpressions;
using Microsoft.Win32;

using strings = CalvoMex.Properties.strings;
using CalvoMex.UI.Controls;
using CalvoMex.DRM;
using CalvoMex.Data;
using CalvoMex.Manager;

namespace CalvoMex.UI.Windows
{
    /// <summary>
    /// Interaction logic for SoftwareAdminWindow.xaml
    /// </summary>
    public partial class SoftwareAdminWindow : ThemedWindow
    {
        /// <summary>
        /// Callback supplied by the constructor's caller; updateButton_ItemClick runs it after this
        /// window has closed.
        /// </summary>
        private Action UpdateButtonAction;
        /// <summary>
        /// Snapshot of the ProductChecker's key built by CreateLocalKeyData. It is rebuilt after
        /// each successful import, and the request button overwrites its identity fields before
        /// handing it to ChangeLicenseWindow.
        /// </summary>
        private EzKeyData _localKeyData;
        public EzKeyData LocalKeyData
        {
            get { return _localKeyData; }
            set
            {
                _localKeyData = value;
            }
        }
        /// <summary>
        /// Source of every license value this window shows; UpdateUI reads from it and
        /// ImportLicense_Click writes a new key into it.
        /// </summary>
        private ProductChecker appProductChecker;
        /// <summary>
        /// Taken from the XAML resources in the constructor; holds the organization, user and email
        /// that UpdateUI displays and the request button sends.
        /// </summary>
        private SoftwareAdminViewModel viewModel;
        /// <summary>
        /// Placeholder shown in the organization box; CheckInputFields treats this exact text the
        /// same as an empty box.
        /// </summary>
        private string orgName_default { get { return strings.A_CompanyNameEmpty_255; } }
        private string AssemblyCopyright {get {object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);if (attributes.Length == 0) {return "";}return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;}}
        /// <summary>
        /// Same lookup as AssemblyCopyright, but for the company attribute.
        /// </summary>
        private string AssemblyCompany {get {object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);if (attributes.Length == 0) {return "";}return ((AssemblyCompanyAttribute)attributes[0]).Company;}}
        /// <summary>
        /// Four-part version of the entry assembly; the constructor splits it into slots and joins
        /// them again for display.
        /// </summary>
        private string AssemblyVersion {get {return Assembly.GetEntryAssembly().GetName().Version.ToString();}}
        private string AssemblyName {get {return Assembly.GetEntryAssembly().GetName().Name;}}

        private IntPtr HWND;

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        // Information required for activating the app.
        private string userName_default = strings.A_UserNameEmpty_255;
        /// <summary>
        /// Placeholders for the user and email boxes; TextBox_LostFocus restores them and
        /// CheckInputFields rejects them, exactly as with orgName_default.
        /// </summary>
        private string email_default = strings.A_EmailEmpty_255;

        /// <summary>
        /// engineVersion is optional; when it is null the engine line is collapsed instead of
        /// showing an empty value.
        /// </summary>
        public SoftwareAdminWindow(Action _updateButtonAction, ProductChecker _productChecker, string engineVersion = null)
        {
            InitializeComponent();

            string myApp = AssemblyName;
            // The as cast yields null if the resource is missing or of another type, and the view
            // model assignments below would then throw.
            viewModel = Resources["theViewModel"] as SoftwareAdminViewModel;

            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Title
            if (_productChecker.MyProduct != DRM.Product.EZAnything)
            {
                // Titles use the product enum name, except for EZAnything, where the entry
                // assembly name is used instead.
                Title = strings.A_About_255 + " " + _productChecker.MyProduct.ToString();
            }
            else
            {
                Title = strings.A_About_255 + " " + AssemblyName;
            }

            // Copyright
            copyrightText.Text = "Copyright © " + "2025 ";
            companyText.Text = "CalvoMex. All Rights Reserved.";

            // UI Version
            int versionPos_1 = AssemblyVersion.IndexOf(".")+1;                      // Position of first dot
            int versionPos_2 = AssemblyVersion.IndexOf(".", versionPos_1+1)+1;      // Position of second dot
            int versionPos_3 = AssemblyVersion.IndexOf(".", versionPos_2+1)+1;      // Position of third dot
            string SlotOne = AssemblyVersion.Substring(0, versionPos_1-1);              //Version Slot 1
            string SlotTwo = AssemblyVersion.Substring(versionPos_1, versionPos_2-versionPos_1-1);  //Version Slot 2
            string SlotThree = AssemblyVersion.Substring(versionPos_2, versionPos_3-versionPos_2-1);//Version slot 3
            string SlotFour = AssemblyVersion.Substring(versionPos_3, AssemblyVersion.Length - versionPos_3);//Version slot 4
            uiVersionText.Text = "Version: " + SlotOne + "." + SlotTwo + "." + SlotThree + "." + SlotFour;
            
            //Version info, assign engine information if any
            if (!(engineVersion == null))
            {
                engineVersionText.Text = "Engine Version: " + engineVersion;
            }
            else
            {
                // Collapsed rather than hidden, so the missing engine line takes no space in the
                // layout.
                engineVersionText.Visibility = Visibility.Collapsed;
            }
            
            // Update button
            UpdateButtonAction = _updateButtonAction;
            // The update button is enabled and shown whatever the license state.
            updateButton.ButtonEnabled = true;
            updateButton.Visibility = Visibility.Visible;

            // Product checker
            appProductChecker = _productChecker;
            deviceIdValue.Text = appProductChecker.DeviceId_string;
            // The snapshot is taken before UpdateUI so the request button always has key data to
            // edit.
            LocalKeyData = CreateLocalKeyData(appProductChecker);

            // Company, User, Email
            viewModel.OrgName = appProductChecker.Key_OrgName;
            // The view model must be seeded before UpdateUI, which reads OrgName, UserName and
            // Email to fill the read-only value labels.
            viewModel.UserName = appProductChecker.Key_UserName;
            viewModel.Email = appProductChecker.Key_Email;

            UpdateUI();
        }

        /// <summary>
        /// Copies the checker's key fields into a V2CData record, and its current usage count and
        /// last known time into TracingInformation. Both are wrapped in a new EzKeyData, so later
        /// edits to the snapshot do not go through the checker.
        /// </summary>
        private EzKeyData CreateLocalKeyData(ProductChecker _productChecker)
        {
            V2CData newData = new V2CData(_productChecker.KeyType, _productChecker.DeviceId, _productChecker.Key_OrgName, _productChecker.Key_UserName, _productChecker.Key_Email, _productChecker.Key_CustomerId, _productChecker.Key_LicType, _productChecker.Key_ExpirationDate, _productChecker.Key_AppUsages, _productChecker.Key_InstancesNumber, _productChecker.Key_DevicesNumber, _productChecker.Key_FactorySettingsDeviceCode, _productChecker.Key_Licenses);
            TracingInformation newTrace = new TracingInformation(_productChecker.Key_CurrentAppUsages, _productChecker.Key_LastKnownTime);
            return new EzKeyData(newData, newTrace);
        }

        /// <summary>
        /// Chooses the layout from the checker's state and redraws it. It first resets opacity and
        /// a white foreground on four value fields, so red marks from an earlier call do not
        /// survive a redraw after an import.
        /// </summary>
        private void UpdateUI()
        {
            // Invalid License will be Grey text but should be Red, exceptions below
            deviceIdValue.Opacity = licenseInfoValue.Opacity = InstancesNumberValue.Opacity = expirationValue.Opacity = 0.75;

            // Invalid License will be Grey text but should be Red, exceptions below
            expirationValue.Foreground = InstancesNumberValue.Foreground = deviceIdValue.Foreground = licenseInfoValue.Foreground = Brushes.White;

            // Unlicensed thingy
            if (appProductChecker.EnabledFeatures.Count == 0 && appProductChecker.Key_CustomerId == 0)
            {
                // Unregistered layout, chosen when no feature is enabled and the customer id is 0.
                // It hides the key details and turns the three identity fields into editable boxes
                // that start with placeholder text.
                licenceStateValue.Content = strings.A_UnregisterdLicense_255;
                licenceStateGrayIcon.Visibility = Visibility.Visible;
                licenceStateYellowIcon.Visibility = licenceStateGreenIcon.Visibility = licenceStateRedIcon.Visibility = Visibility.Collapsed;

                deviceIdValue.Text = appProductChecker.DeviceId_string;
                customerIdLabel.Visibility = customerIdValue.Visibility = InstancesNumberLabel.Visibility = InstancesNumberValue.Visibility = expirationTypeLabel.Visibility = expirationTypeValue.Visibility = expirationLabel.Visibility = expirationValue.Visibility = Visibility.Collapsed;

                // Triggers on focus events to remove default text when window is up.
                orgNameBox.Text = orgName_default;
                // GotFocus clears the placeholder and detaches itself. LostFocus puts the
                // placeholder back and reattaches GotFocus when the box is left blank.
                orgNameBox.GotFocus += new RoutedEventHandler(TextBox_GotFocus);
                orgNameBox.LostFocus += new RoutedEventHandler(TextBox_LostFocus);
                orgNameBox.IsReadOnly = false;
                orgNameValue.Visibility = Visibility.Collapsed;
                orgNameBox.Visibility = Visibility.Visible;
                orgNameBox.IsReadOnly = false;

                userNameBox.Text = userName_default;
                userNameBox.GotFocus += new RoutedEventHandler(TextBox_GotFocus);
                userNameBox.LostFocus += new RoutedEventHandler(TextBox_LostFocus);
                userNameBox.IsReadOnly = false;
                userNameValue.Visibility = Visibility.Collapsed;
                userNameBox.Visibility = Visibility.Visible;
                userNameBox.IsReadOnly = false;

                emailBox.Text = email_default;
                emailBox.GotFocus += new RoutedEventHandler(TextBox_GotFocus);
                emailBox.LostFocus += new RoutedEventHandler(TextBox_LostFocus);
                emailBox.IsReadOnly = false;
                emailValue.Visibility = Visibility.Collapsed;
                emailBox.Visibility = Visibility.Visible;
                emailBox.IsReadOnly = false;

                licenseInfoValue.Text = strings.A_LicenseInvOrExpText_255;
                orgNameIcon.Visibility = userNameIcon.Visibility = emailIcon.Visibility = Visibility.Visible;
                requestButton.ButtonEnabled = true;
                // Runs validation at once so the borders and icons reflect the placeholders. With
                // all three placeholders present, this disables the request button that was just
                // enabled.
                CheckInputFields();
            }
            else if (appProductChecker.KeyType != EzKey.EzKeyType.LicGen)
            {
                // Regular key layout, for any non-LicGen key with a customer id or enabled
                // features. It starts as green and valid, and the status check further down may
                // replace the icons and text.
                licenceStateGrayIcon.Visibility = licenceStateYellowIcon.Visibility = licenceStateRedIcon.Visibility = Visibility.Collapsed;
                licenceStateGreenIcon.Visibility = Visibility.Visible;
                licenceStateValue.Content = strings.A_ValidLicense_255;

                deviceIdValue.Text = appProductChecker.DeviceId_string;
                customerIdValue.Text = appProductChecker.Key_CustomerId.ToString();
                // The instance count goes both to the view model and directly to the text block.
                viewModel.InstancesNumberValue = appProductChecker.Key_InstancesNumber.ToString();
                InstancesNumberValue.Text = appProductChecker.Key_InstancesNumber.ToString();

                customerIdLabel.Visibility = customerIdValue.Visibility = InstancesNumberLabel.Visibility = InstancesNumberValue.Visibility = Visibility.Visible;
                // For each identity field, the read-only label replaces the edit box and shows the
                // value seeded into the view model from the key.
                orgNameValue.Visibility = Visibility.Visible;
                orgNameBox.Visibility = Visibility.Collapsed;
                orgNameBox.IsReadOnly = true;
                if (viewModel.OrgName != null || viewModel.OrgName != "")
                {
                    orgNameValue.Text = viewModel.OrgName;
                    orgNameIcon.Visibility = Visibility.Collapsed;
                }
                else
                {
                    orgNameIcon.Visibility = Visibility.Visible;
                }
                userNameValue.Visibility = Visibility.Visible;
                userNameBox.Visibility = Visibility.Collapsed;
                userNameBox.IsReadOnly = true;
                if (viewModel.UserName != null || viewModel.UserName != "")
                {
                    userNameValue.Text = viewModel.UserName;
                    userNameIcon.Visibility = Visibility.Collapsed;
                }
                else
                {
                    userNameIcon.Visibility = Visibility.Visible;
                }
                emailValue.Visibility = Visibility.Visible;
                emailBox.Visibility = Visibility.Collapsed;
                emailBox.IsReadOnly = true;
                if (viewModel.Email != null || viewModel.Email != "")
                {
                    emailValue.Text = viewModel.Email;
                    emailIcon.Visibility = Visibility.Collapsed;
                }
                else
                {
                    emailIcon.Visibility = Visibility.Visible;
                }
                // License types choose the expiration row. Use shows the remaining usages, Time
                // shows the expiration date, Permanent hides the row, and other types leave it as
                // it was.
                expirationTypeValue.Text = appProductChecker.Key_LicType_string;
                expirationTypeLabel.Visibility = expirationTypeValue.Visibility = Visibility.Visible;
                if (appProductChecker.Key_LicType == LicenseType.Use)
                {
                    expirationLabel.Visibility = expirationValue.Visibility = Visibility.Visible;
                    expirationLabel.Content = strings.A_UsesLeft_255;
                    expirationValue.Text = appProductChecker.Key_RemainingUsages_string;
                }
                else if (appProductChecker.Key_LicType == LicenseType.Time)
                {
                    expirationLabel.Visibility = expirationValue.Visibility = Visibility.Visible;
                    expirationLabel.Content = strings.A_ExpirationDate_255;
                    expirationValue.Text = appProductChecker.Key_ExpirationDate_string;
                }
                else if (appProductChecker.Key_LicType == LicenseType.Permanent)
                {
                    expirationLabel.Visibility = expirationValue.Visibility = Visibility.Collapsed;
                }
                // Full license list text from the checker, shown for every status of a regular
                // key.
                licenseInfoValue.Text = appProductChecker.Key_Licenses_string;

                // Determine the status of the License
                EzKey.EzKeyStatus pcStatus = appProductChecker.CheckProductLicense();

                // A status of Ok while the instance count is still NotChecked shows the yellow
                // checking state with the change-request label.
                if (pcStatus == EzKey.EzKeyStatus.Ok && appProductChecker.InstancesNumberStatus == EzKey.InstancesNumberVerificationStatus.NotChecked)
                {
                    licenceStateGrayIcon.Visibility = licenceStateRedIcon.Visibility = Visibility.Collapsed;
                    licenceStateYellowIcon.Visibility = Visibility.Visible;
                    licenceStateGreenIcon.Visibility = Visibility.Collapsed;
                    licenceStateValue.Content = strings.A_LicenseChecking_255;
                    requestButton.ButtonText = strings.A_RequestChanges_255;
                }
                else if (pcStatus == EzKey.EzKeyStatus.Ok || (pcStatus == EzKey.EzKeyStatus.TooManyInstances && appProductChecker.InstancesNumberStatus == EzKey.InstancesNumberVerificationStatus.Checked))
                {
                    // Green when the status is Ok with the count no longer NotChecked, or
                    // TooManyInstances once the count is Checked. TooManyInstances with any other
                    // count status skips this branch and lands in the red branch.
                    licenceStateGrayIcon.Visibility = licenceStateYellowIcon.Visibility = licenceStateRedIcon.Visibility = Visibility.Collapsed;
                    licenceStateGreenIcon.Visibility = Visibility.Visible;
                    licenceStateValue.Content = strings.A_ValidLicense_255;
                    requestButton.ButtonText = strings.A_RequestChanges_255;
                }
                else if (pcStatus == EzKey.EzKeyStatus.TimeNearExpire || pcStatus == EzKey.EzKeyStatus.UseNearExpired)
                {
                    // Near-expiry statuses for time and usage licenses show a yellow warning and
                    // switch the button to a renewal request.
                    licenceStateGrayIcon.Visibility = licenceStateRedIcon.Visibility = Visibility.Collapsed;
                    licenceStateYellowIcon.Visibility = Visibility.Visible;
                    licenceStateGreenIcon.Visibility = Visibility.Collapsed;
                    licenceStateValue.Content = strings.A_ExpireWarning_255;
                    licenceStateValue.Foreground = Brushes.Yellow;
                    requestButton.ButtonText = strings.A_RenewRequest_255;
                }
                else
                {
                    // Every other status starts as a generic red invalid state with the renewal
                    // label. The checks below only refine the message or color the field linked to
                    // the cause.
                    licenceStateGrayIcon.Visibility = Visibility.Collapsed;
                    licenceStateRedIcon.Visibility = Visibility.Visible;
                    licenceStateYellowIcon.Visibility = licenceStateGreenIcon.Visibility = Visibility.Collapsed;
                    licenceStateValue.Content = strings.A_InvalidLicense_255;
                    licenceStateValue.Foreground = Brushes.Red;
                    requestButton.ButtonText = strings.A_RenewRequest_255;

                    // TooManyInstances gets here only when the instance count is not Checked, and
                    // then shows the instance-limit message.
                    if (pcStatus == EzKey.EzKeyStatus.TooManyInstances && appProductChecker.InstancesNumberStatus != EzKey.InstancesNumberVerificationStatus.Checked)
                    {
                        licenceStateGrayIcon.Visibility = Visibility.Collapsed;
                        licenceStateRedIcon.Visibility = Visibility.Visible;
                        licenceStateYellowIcon.Visibility = licenceStateGreenIcon.Visibility = Visibility.Collapsed;
                        licenceStateValue.Content = strings.A_InstanceLimitReached_255;
                        licenceStateValue.Foreground = Brushes.Red;
                    }
                    // Expired time or usage licenses also color the expiration value red.
                    if (pcStatus == EzKey.EzKeyStatus.TimeExpired || pcStatus == EzKey.EzKeyStatus.UseExpired)
                    {
                        licenceStateGrayIcon.Visibility = Visibility.Collapsed;
                        licenceStateRedIcon.Visibility = Visibility.Visible;
                        licenceStateYellowIcon.Visibility = licenceStateGreenIcon.Visibility = Visibility.Collapsed;
                        expirationValue.Foreground = Brushes.Red;
                        licenceStateValue.Content = strings.A_ExpiredLicense_255;
                        licenceStateValue.Foreground = Brushes.Red;
                    }
                    // A locked license colors the device id red.
                    if (pcStatus == EzKey.EzKeyStatus.Locked)
                    {
                        licenceStateGrayIcon.Visibility = Visibility.Collapsed;
                        licenceStateRedIcon.Visibility = Visibility.Visible;
                        licenceStateYellowIcon.Visibility = licenceStateGreenIcon.Visibility = Visibility.Collapsed;
                        deviceIdValue.Foreground = Brushes.Red;
                        licenceStateValue.Content = strings.A_LockedLicense_255;
                        licenceStateValue.Foreground = Brushes.Red;
                    }
                    // An invalid license keeps the generic invalid message and colors the license
                    // list red.
                    if (pcStatus == EzKey.EzKeyStatus.InvalidLicense)
                    {
                        licenceStateGrayIcon.Visibility = Visibility.Collapsed;
                        licenceStateRedIcon.Visibility = Visibility.Visible;
                        licenceStateYellowIcon.Visibility = licenceStateGreenIcon.Visibility = Visibility.Collapsed;
                        licenseInfoValue.Foreground = Brushes.Red;
                    }
                    // Unregistered replaces the message and colors both the status and the license
                    // list red.
                    if (pcStatus == EzKey.EzKeyStatus.Unregistered)
                    {
                        licenceStateRedIcon.Visibility = Visibility.Visible;
                        licenceStateGrayIcon.Visibility = licenceStateYellowIcon.Visibility = licenceStateGreenIcon.Visibility = Visibility.Collapsed;
                        licenceStateValue.Content = strings.A_Unregisted_255;
                        licenceStateValue.Foreground = Brushes.Red;
                        licenseInfoValue.Foreground = Brushes.Red;
                    }
                }
                // For a regular key the warning icons beside the identity fields are always
                // hidden, and the request button stays enabled because no typed input is required.
                orgNameIcon.Visibility = userNameIcon.Visibility = emailIcon.Visibility = Visibility.Collapsed;
                requestButton.ButtonEnabled = true;
            }
            else //LicGen
            {
                // LicGen layout: every customer, identity and expiration row is collapsed, leaving
                // the device id, a gray status icon and a red not-found text.
                deviceIdValue.Text = appProductChecker.DeviceId_string;

                customerIdLabel.Visibility = customerIdValue.Visibility = InstancesNumberLabel.Visibility = InstancesNumberValue.Visibility = orgNameLabel.Visibility = orgNameIcon.Visibility = orgNameBox.Visibility = orgNameValue.Visibility = userNameLabel.Visibility = userNameIcon.Visibility = userNameBox.Visibility = userNameValue.Visibility = emailLabel.Visibility = emailIcon.Visibility = emailBox.Visibility = emailValue.Visibility = expirationTypeLabel.Visibility = expirationTypeValue.Visibility = expirationLabel.Visibility = expirationIcon.Visibility = expirationValue.Visibility = Visibility.Collapsed;

                licenseInfoValue.Text = strings.A_IDNotFound_255;

                licenceStateGrayIcon.Visibility = Visibility.Visible;
                licenceStateRedIcon.Visibility = licenceStateYellowIcon.Visibility = licenceStateGreenIcon.Visibility = Visibility.Collapsed;

                licenseInfoValue.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Lets the user pick a .v2c file and imports it into the checker, then refreshes this
        /// window from the new key.
        /// </summary>
        private void ImportLicense_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofdialg = new OpenFileDialog();
            ofdialg.InitialDirectory = Settings.CalvoMexC2VPath;
            ofdialg.DefaultExt = ".v2c";
            ofdialg.Filter = "License Update Files (.v2c)|*.v2c";
            // The window is blurred only while the modal file dialog is open.
            Effect = new BlurEffect();
            bool? opendialog = ofdialg.ShowDialog();
            Effect = null;
            // Cancel returns false and a null result counts as false too, so nothing changes in
            // either case.
            if (opendialog.GetValueOrDefault() == false)
            {
                return;
            }
            try
            {
                string _modificationString = File.ReadAllText(ofdialg.FileName);
                // File read and conversion errors both land in the catch below, which shows the
                // exception message.
                EzKeyData olkd = EzKeyConverter.EncryptedString2KeyData(_modificationString);
                EzKey.UpdateStatus status;

                status = appProductChecker.ImportKeyData(olkd);

                // A rejected import shows the status name as its error code and returns before any
                // refresh, so the display stays as it was.
                if (status != EzKey.UpdateStatus.Ok)
                {
                    EZMDialogView.Show(strings.A_ImportError_255 + " " + strings.A_ErrorCode_255 + ": " + status.ToString(), strings.A_LicError_255, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // After a successful import, the constructor's sequence runs again: recheck the
                // key, rebuild the snapshot, reseed the view model, redraw.
                appProductChecker.CheckKeyAtStart();
                LocalKeyData = CreateLocalKeyData(appProductChecker);
                viewModel.OrgName = appProductChecker.Key_OrgName;
                viewModel.UserName = appProductChecker.Key_UserName;
                viewModel.Email = appProductChecker.Key_Email;
                UpdateUI();

                EZMDialogView.Show(strings.A_RestartRequest_255, strings.A_ImportHeader_255, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                EZMDialogView.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.None); return;
            }
        }

        /// <summary>
        /// Copies the view model's organization, user and email into the snapshot's license data,
        /// then opens ChangeLicenseWindow modally with the checker and that snapshot.
        /// </summary>
        private void ExportRequestButton_Clicked(object sender, RoutedEventArgs e)
        {
            // Writes the key type to the console output.
            Console.WriteLine(appProductChecker.KeyType);
            LocalKeyData.LicenseData.OrgName = viewModel.OrgName;
            LocalKeyData.LicenseData.UserName = viewModel.UserName;
            LocalKeyData.LicenseData.Email = viewModel.Email;

            var changeLicenseWindow = new ChangeLicenseWindow(appProductChecker, LocalKeyData);
            Effect = new BlurEffect();
            changeLicenseWindow.ShowDialog();
            Effect = null;
        }

        /// <summary>
        /// Closes this window first and then runs the caller's update callback, if one was given.
        /// </summary>
        private void updateButton_ItemClick(object sender, RoutedEventArgs e)
        {
            Close();
            UpdateButtonAction?.Invoke();
        }

        private void noUpdateButton_ItemClick(object sender, RoutedEventArgs e)
        {
            // A non-empty result is used as the Download Center location for launching; null or
            // empty means it is not installed.
            string dlc = DownloadCenterManagement.IsDLCInstalled();
            if (!String.IsNullOrEmpty(dlc))
            {
                if (DownloadCenterManagement.DownloadCenterIsRunning())
                {
                    // A running instance is brought forward instead of starting a second one; a
                    // failed launch shows a warning.
                    DownloadCenterManagement.BringDLCForward();
                }
                else if (!DownloadCenterManagement.LaunchDownloadCenter(dlc, Process.GetCurrentProcess()))
                {
                    EZMDialogView.Show(strings.A_DLCWarning_255, strings.A_DLCWarningHeader_255, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                // Owned by this window and centered on it, so the download prompt stays on top
                // until closed.
                Window downloadCenterDownloadWindow = new DownloadCenterDownloadWindow() { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                downloadCenterDownloadWindow.ShowDialog();
            }
        }

        private void close_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            this.Close();
        }

        /// <summary>
        /// Clears the box on focus and detaches itself, so later focus events keep what the user
        /// typed. UpdateUI and TextBox_LostFocus attach it after putting a placeholder in.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextEdit txtBox = (TextEdit)sender;
            txtBox.Text = "";
            txtBox.GotFocus -= new RoutedEventHandler(TextBox_GotFocus);
        }

        /// <summary>
        /// Whitespace-only text counts as blank. The box's name picks which placeholder to restore,
        /// and validation runs on every focus loss, blank or not.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextEdit txtBox = (TextEdit)sender;
            if (txtBox.Text.Trim().Equals(""))
            {
                switch (txtBox.Name)
                {
                    case "orgNameBox":
                        txtBox.Text = orgName_default;
                        break;
                    case "userNameBox":
                        txtBox.Text = userName_default;
                        break;
                    case "emailBox":
                        txtBox.Text = email_default;
                        break;
                    default:
                        break;
                }
                txtBox.GotFocus += new RoutedEventHandler(TextBox_GotFocus);
            }
            CheckInputFields();
        }

        /// <summary>
        /// Enables the request button only when none of the three boxes is empty or still shows its
        /// placeholder, and the email passes IsValidEmail. It then marks each failing box with a
        /// red border and its icon.
        /// </summary>
        private void CheckInputFields()
        {
            if (orgNameBox.Text.Equals("") || orgNameBox.Text.Equals(orgName_default) || userNameBox.Text.Equals("") || userNameBox.Text.Equals(userName_default) || emailBox.Text.Equals("") || emailBox.Text.Equals(email_default) || !IsValidEmail(emailBox.Text))
            {
                requestButton.ButtonEnabled = false;
            }
            else
                requestButton.ButtonEnabled = true;
            // Valid fields use Hidden rather than Collapsed, so the icon keeps its space and the
            // layout does not shift while typing.
            if (orgNameBox.Text.Equals("") || orgNameBox.Text.Equals(orgName_default))
            {
                orgNameIcon.Visibility = Visibility.Visible;
                orgNameBox.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                orgNameIcon.Visibility = Visibility.Hidden;
                orgNameBox.BorderBrush = new SolidColorBrush(Colors.DarkGray);
            }
            if (userNameBox.Text.Equals("") || userNameBox.Text.Equals(userName_default))
            {
                userNameIcon.Visibility = Visibility.Visible;
                userNameBox.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                userNameIcon.Visibility = Visibility.Hidden;
                userNameBox.BorderBrush = new SolidColorBrush(Colors.DarkGray);
            }
            if (emailBox.Text.Equals("") || emailBox.Text.Equals(email_default) || !IsValidEmail(emailBox.Text))
            {
                emailIcon.Visibility = Visibility.Visible;
                emailBox.BorderBrush = new SolidColorBrush(Colors.Red);
            }
            else
            {
                emailIcon.Visibility = Visibility.Hidden;
                emailBox.BorderBrush = new SolidColorBrush(Colors.DarkGray);
            }
        }

        /// <summary>
        /// Returns true only for text that matches the whole pattern. Regex.IsMatch throws on a
        /// null input, so callers pass the box text.
        /// </summary>
        public static bool IsValidEmail(string strIn)
        {
            // Local part is either a quoted string or an alphanumeric-bounded run without
            // consecutive dots. The domain is either a bracketed four-group dotted number or
            // dotted labels ending in 2 to 6 letters.
            return Regex.IsMatch(strIn,@"^(?("")(""[^""]+?""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$");
        }

        /// <summary>
        /// Revalidates on every keystroke so the button and borders follow the text as it changes.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckInputFields();
        }

        private void MetrologyLogo_Clicked(object sender, MouseButtonEventArgs e)
        {
            // Opens a modal window showing key content, given the checker's application start
            // time.
            var keyContent = new KeyContentWindow(appProductChecker.AppStartTime);
            keyContent.ShowDialog();
        }
        /// <summary>
        /// Both EditValueChanged overloads only rerun validation; they differ in the event argument
        /// type they accept.
        /// </summary>
        private void orgNameBox_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            CheckInputFields();
        }
        private void orgNameBox_EditValueChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CheckInputFields();
        }
    }
}
