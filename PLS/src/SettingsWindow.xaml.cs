/*
 * Drives the settings dialog where devices are listed, connected over Wi-Fi or COM port, and
 * deleted, and where the help manuals are opened. A one-second timer keeps the device list on
 * screen in step with the view model's device collection, and it is stopped when the window
 * closes. The constructor that takes a view model also enables the connect buttons that fit the
 * saved connection type. It copies the manuals into the application folder on a background task,
 * and Help stays disabled until that task finds the index page. UI changes from timer and task
 * threads go through the application dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using CalvoMex.Data;
using CalvoMex.DRM;
using CalvoMex.UI.Windows;
using PLS.Controls.CustomDialogs;
using PLS.Data;
using PLS.ViewModels;


namespace PLS
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : DXWindow
    {
        /// <summary>
        /// Source folder for the manuals; file paths under it are rewritten to the application
        /// folder by text replacement during the copy.
        /// </summary>
        private const string PATH_PROGFILES = @"C:\Program Files\Contoso\PLS";
        private const string PATH_MANUALDIR = @"Manuals";
        private const string PATH_PLS_INDEX = @"Manuals\PLS\index.html";
        private const string PATH_BOX_INDEX = @"Manuals\Speedbox\index.html";
        /// <summary>
        /// Set by the background copy whenever any file or folder fails, and read later by
        /// Help_Click to warn that some pages may be missing.
        /// </summary>
        private bool helpCopyError = false;

        /// <summary>
        /// Index page of the PLS manual inside the application folder, both the target of the copy
        /// and what Help opens.
        /// </summary>
        string helpPath = Path.Combine(Settings.AppFullPath, PATH_PLS_INDEX);

        [DllImport("Shell32.dll")]
        public static extern int ShellExecuteA(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirecotry, int nShowCmd);

        private MainViewModel MainViewModel;

        private PLS.Controls.CustomDialogs.ComportWindow window;

        /// <summary>
        /// Holds the button's ShowOnDisabled value from before the help check forces it to true, so
        /// the "please wait" tooltip shows on the disabled button.
        /// </summary>
        private bool? lastHelpToolTipShowOnDisabled;

        /// <summary>
        /// The refresh tick of the device list (deviceListRefresh) while the window is open.
        /// </summary>
        private readonly System.Timers.Timer deviceListTimer = new System.Timers.Timer(1000);

        /// <summary>
        /// Takes the view model from the XAML DataContext and starts the refresh timer, but runs
        /// neither the device type check nor the help copy.
        /// </summary>
        public SettingsWindow()
        {
            InitializeComponent();
            Console.WriteLine("User SettingsWindow InitializeComponent()");
            // The window's DataContext is the one MainViewModel (the Locator binding in XAML).
            MainViewModel = (MainViewModel)DataContext;
            // ItemsSource is bound to the view model's devices only while the list holds no items
            // yet.
            if (EZDeviceList.Items.Count == 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { EZDeviceList.ItemsSource = MainViewModel.PLSConnect.Devices; }));
            }
            deviceListTimer.Elapsed += deviceListRefresh;
            deviceListTimer.Start();
        }

        public SettingsWindow(MainViewModel main)
        {
            InitializeComponent();
            Console.WriteLine("User SettingsWindow InitializeComponent()");

            MainViewModel = main;

            if (EZDeviceList.Items.Count == 0)
            {
                Application.Current.Dispatcher.Invoke(new Action(() => { EZDeviceList.ItemsSource = MainViewModel.PLSConnect.Devices; }));
            }
            deviceListTimer.Elapsed += deviceListRefresh;
            deviceListTimer.Start();

            // Before the manuals are checked, Help is disabled and given a waiting tooltip.
            CheckExpectedDeviceType();
            Help.IsEnabled = false;
            Help.ToolTip = "Checking system for help files... Please wait.";
            lastHelpToolTipShowOnDisabled = ToolTipService.GetShowOnDisabled(Help);
            ToolTipService.SetShowOnDisabled(Help, true);
            Task.Run(() =>
            {
                // The copy runs only when the index page is missing.
                if (!File.Exists(helpPath))
                {
                    try
                    {
                        string appFullDir = Path.Combine(Settings.AppFullPath);
                        string progFilesManualDir = Path.Combine(PATH_PROGFILES);
                        Queue<DirectoryInfo> directories = new Queue<DirectoryInfo>();
                        directories.Enqueue(new DirectoryInfo(Path.Combine(progFilesManualDir, PATH_MANUALDIR)));
                        // An existing Manuals folder is deleted first because CopyTo is called
                        // without overwrite and would throw on files already present.
                        if (Directory.Exists(Path.Combine(appFullDir, PATH_MANUALDIR))) Directory.Delete(Path.Combine(appFullDir, PATH_MANUALDIR), true);
                        // Breadth-first walk: each folder is created at its mapped path, its files
                        // are copied, and its subfolders are queued.
                        while (directories.Any())
                        {
                            DirectoryInfo currDir = directories.Dequeue();
                            try
                            {

                                // For example, PATH_PROGFILES\Manuals\PLS becomes
                                // AppFullPath\Manuals\PLS, because the source root in the path
                                // text is replaced by the application root.
                                Directory.CreateDirectory(currDir.FullName.Replace(progFilesManualDir, appFullDir));
                                foreach (FileInfo file in currDir.GetFiles())
                                {
                                    try
                                    {
                                        string newPath = file.FullName.Replace(progFilesManualDir, appFullDir);
                                        file.CopyTo(newPath);
                                    }
                                    catch (Exception exf)
                                    {
                                        Console.WriteLine($"{nameof(SettingsWindow)}(): Program Files Manuals File, {currDir.Name}\\{file.Name}, failed to copy!\n{exf}");
                                        // A failed file only sets the flag; the remaining files
                                        // and folders are still copied.
                                        helpCopyError = true;
                                    }

                                }
                                foreach (DirectoryInfo subDir in currDir.GetDirectories())
                                    directories.Enqueue(subDir);
                            }
                            catch (Exception exd)
                            {
                                Console.WriteLine($"{nameof(SettingsWindow)}(): Program Files Manuals Directory, {currDir.Name}, failed to copy!\n{exd}");
                                helpCopyError = true;
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"{nameof(SettingsWindow)}(): Program Files Manuals Directory failed to copy!\n{ex}");
                        helpCopyError = true;
                    }

                }
                // Back on the UI thread, Help is enabled only if the index page now exists,
                // whatever errors the copy met.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Help.IsEnabled = File.Exists(helpPath);
                    if (Help.IsEnabled)
                    {
                        ToolTipService.SetToolTip(Help, lastHelpToolTipShowOnDisabled.GetValueOrDefault());
                        Help.ToolTip = null;
                    }
                    else Help.ToolTip = "Disabled: Couldn't find help files!";
                });
            });

        }

        /// <summary>
        /// The saved setting is lowercased before matching; a missing setting defaults to
        /// "BlueTooth", and any unrecognised value falls into the Bluetooth branch.
        /// </summary>
        private void CheckExpectedDeviceType() //disables buttons depending on device type choice
        {
            string connectionType = MainViewModel.PLSSettings.GetSetting<string>(@"DeviceConnectionType", "BlueTooth");
            switch (connectionType.ToLower())
            {
                case "comport":
                    SearchForDevices.IsEnabled = false;
                    ConnectWifiButton.IsEnabled = false;
                    ConnectComport.IsEnabled = true;
                    break;
                case "wi-fi":
                case "wifi":
                    SearchForDevices.IsEnabled = false;
                    ConnectWifiButton.IsEnabled = true;
                    ConnectComport.IsEnabled = false;
                    break;
                case "bluetooth":
                default:
                    SearchForDevices.IsEnabled = true;
                    ConnectWifiButton.IsEnabled = false;
                    ConnectComport.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread by the timer, so all work on the list and the collection
        /// is marshalled to the dispatcher.
        /// </summary>
        private void deviceListRefresh(object sender, ElapsedEventArgs e)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    // Indices of entries whose serial number is "00" are collected first, because
                    // the collection cannot be changed while it is being enumerated.
                    List<int> devicesToRemove = new List<int>();
                    int i = 0;
                    foreach (var item in MainViewModel.PLSConnect.Devices)
                    {
                        if (item.SerialNumber == "00")
                        {
                            devicesToRemove.Add(i);
                        }
                        i++;
                    }
                    // Removing from the highest index down keeps the lower indices valid; for
                    // indices 1 and 3, item 3 is removed before item 1.
                    devicesToRemove.Reverse();
                    foreach (int index in devicesToRemove)
                    {
                        MainViewModel.PLSConnect.Devices.RemoveAt(index);
                    }
                    EZDeviceList.Items.Refresh();
                    // A rebind requested by updatelist_Search happens on the first tick after the
                    // search ends, and the flag is then cleared so it happens only once.
                    if (updatelist)
                    {
                        EZDeviceList.ItemsSource = MainViewModel.PLSConnect.Devices;
                        updatelist = false;
                    }
                }));
            }

            catch (Exception r)
            {
                r.ToString();
            }
        }

        /// <summary>
        /// Waits in the background for the device search to finish, then rebinds the list and asks
        /// the next timer tick to rebind it again.
        /// </summary>
        private void updatelist_Search(object sender, RoutedEventArgs e)
        {
            {
                Task.Run(() =>
                {
                    // The first 100 ms pause gives the search time to set DeviceLoading before the
                    // loop polls it every 100 ms.
                    Thread.Sleep(100);
                    while (MainViewModel.DeviceLoading)
                    {
                        Thread.Sleep(100);
                    }
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        EZDeviceList.ItemsSource = MainViewModel.PLSConnect.Devices;
                        updatelist = true;
                    }));
                });
            }

        }

        private void ModelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("User SettingsWindow OK_OnClick");
            new ModelWindow().ShowDialog();
        }

        /// <summary>
        /// Needs a valid license key. Each address entered in the dialog is connected in turn, with
        /// a 1.5 second pause before the list is refreshed and rebound.
        /// </summary>
        private async void ConnectWifiButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.KeyStatus != EzKey.EzKeyStatus.OK)
            {
                Console.WriteLine("User tried to connect a new device without a license");
                DXMessageBox.Show("License is invalid, cannot connect to new devices.");
                return;
            }
            Console.WriteLine("User SettingsWindow WifiConnectWindow().ShowDialog()");

            var input = new InputDialog("Wi-Fi Connection", "Enter IP address of the device:", "");
            input.ShowDialog();

            try
            {
                int i;
                for (i = 0; i < input.DeviceIP.Count(); i++)
                {
                    MainViewModel.PLSConnect.CreateAndConnectToUnknownDevice(input.DeviceIP[i], CalvoMex.EZAnything.Data.ConnectionType.WiFi, false);
                    await Task.Delay(1500);
                    EZDeviceList.Items.Refresh();
                    EZDeviceList.ItemsSource = MainViewModel.PLSConnect.Devices;

                }
            }
            catch
            {
                DXMessageBox.Show("Not all devices were able to connect", "Device Connection Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Needs a valid license key. The COM port dialog is modal, so the list is rebound and
        /// refreshed only after it closes.
        /// </summary>
        private void ConnectComportButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.KeyStatus != EzKey.EzKeyStatus.OK)
            {
                Console.WriteLine("User tried to connect a new device without a license");
                DXMessageBox.Show("License is invalid, cannot connect to new devices.");
                return;
            }

            window = new Controls.CustomDialogs.ComportWindow();
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowDialog();

            EZDeviceList.ItemsSource = MainViewModel.PLSConnect.Devices;
            EZDeviceList.Items.Refresh();
        }

        private void OK_OnClick(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("User SettingsWindow OK_OnClick");
            Close();
        }

        private void SoftwareAdminClick(object sender, RoutedEventArgs e)
        {
            new SoftwareAdminWindow(CheckForUpdates, ((App)Application.Current).AppProductChecker, null).ShowDialog();
        }

        private void btnLaunchWizard_Click(object sender, RoutedEventArgs e)
        {

            UserPasswordPrompt userPasswordPrompt = new UserPasswordPrompt
            {
                Height = 450,
                Width = 450
            };
            userPasswordPrompt.ShowDialog();
            return;
        }

        private void CheckForUpdates()
        {
        }

        private void DeleteDeviceClick(object sender, RoutedEventArgs e)
        {
            // msgbox: are you sure you wnat to delete device <xx>? Yes/No
            // delete device or do nothing 
            if (!(EZDeviceList.SelectedValue is CalvoMex.EZAnything.EZSimpleDevice device)) return;
            var messageBoxText = string.Format(PLS.Properties.strings.DeleteDeviceMessageBoxText, device.Name);
            var caption = PLS.Properties.strings.DeleteDeviceText;
            if (DXMessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                ((MainViewModel)DataContext).PLSConnect.Select(device).SavedDevicesRemove();
                EZDeviceList.ItemsSource = ((MainViewModel)DataContext).PLSConnect.Devices;
            }
        }

        public void UpdateList()
        {
            EZDeviceList.ItemsSource = ((MainViewModel)DataContext).PLSConnect.Devices;
            EZDeviceList.Items.Refresh();
        }

        /// <summary>
        /// Set by updatelist_Search and cleared by deviceListRefresh once it has rebound the list.
        /// </summary>
        private bool updatelist;

        /// <summary>
        /// Alerts are shown one at a time. The background task spins until no alert is being shown,
        /// marks one as showing, and builds an auto-closing box owned by this window, with 4000 as
        /// its closing time, on the UI thread.
        /// </summary>
        public void FireUserAlert(CalvoMex.EZAnything.ErrorEventArgs e)
        {
            Task.Run(() =>
            {
                while (ShowingMessage) { }
                ShowingMessage = true;
             
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var notifier = new AutoClosingMessageBox(e.ErrorTitle, e.ErrorMessage, 4000);
                    ThemeManager.SetThemeName(notifier, "EZ3D");
                    notifier.Owner = this;
                    notifier.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    notifier.Show();
                    // Show does not block, so the flag is cleared as soon as the box appears and
                    // not when it closes.
                    ShowingMessage = false;
                }));
            });
        }

        /// <summary>
        /// Shared by the FireUserAlert tasks to keep alert creation in order; it is read and
        /// written without locking.
        /// </summary>
        private bool ShowingMessage = false;

        private void CloseSettings_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DXWindow_Closed(object sender, EventArgs e)
        {
            // Stopping the timer ends the refresh ticks that would otherwise keep changing the
            // list after the window is gone.
            deviceListTimer.Stop();
            Close();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // If the copy reported failures, a warning naming both manual folders is shown before
            // the manual is opened anyway.
            if (helpCopyError) DXMessageBox.Show($"There was an error copying the help files to the {Path.Combine(Settings.AppFullPath, PATH_MANUALDIR)} folder. Some pages may be missing!\n\nOriginal files can be found in the {Path.Combine(PATH_PROGFILES, PATH_MANUALDIR)} folder. If not, re-installing PLS will restore them.", "Help File - Pages May Be Missing!", MessageBoxButton.OK, MessageBoxImage.Warning);

            try
            {
                // Opens helpPath through a shell AppsFolder application ID; if that call throws,
                // the next step opens the path with Process.Start, and a message with the path is
                // shown only if both fail.
                ShellExecuteA(IntPtr.Zero, "open", "shell:Appsfolder\\Microsoft.MicrosoftEdge_8wekyb3d8bbwe!MicrosoftEdge", helpPath, null, 10);
            }
            catch
            {
                try
                {
                    Process.Start(helpPath);
                }
                catch
                {
                    DXMessageBox.Show("Help files are present but were unable to start. \n\n Manually open them at " + helpPath, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

    }
}
