/*
 * Hosts the main window, which builds a grid of dashboard controls from a plain-text
 * VisualSettings file, keeps the view model's licence state in step with the key checker, and
 * shuts down in a set order. Once the window has loaded, it starts the licence checks and calls
 * RefreshUI. RefreshUI tears down the current grid and popup windows, then has LoadVisualSettings
 * parse the file on a background task, sending every grid change back to the UI thread through the
 * dispatcher. Each settings entry becomes a control through AddControl, and controls that
 * implement IExtensibleUI are kept in MyUi and given HandleCommand, so a command from one of them
 * reaches all of them. Mode words in the file set flags that RefreshUI applies afterwards, and
 * when devices are connected, Window_Closing holds the close for a fixed wait before closing the
 * window again.
 */
#region

using System;
using System.CodeDom.Compiler;
#pragma warning disable CS0105
using System.Collections.Generic;
#pragma warning restore CS0105
#pragma warning disable CS0105
using System.ComponentModel;
#pragma warning restore CS0105
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Markup;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using Cursors = System.Windows.Input.Cursors;
using FileSystemEventArgs = System.IO.FileSystemEventArgs;
using FileSystemEventHandler = System.IO.FileSystemEventHandler;
using FileSystemWatcher = System.IO.FileSystemWatcher;
using FocusManager = System.Windows.Input.FocusManager;
using MenuItem = System.Windows.Controls.MenuItem;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using Point = System.Windows.Point;
using ProgressBar = System.Windows.Controls.ProgressBar;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using Timer = System.Windows.Forms.Timer;
using EventArgs = System.EventArgs;
using DevExpress.Xpf.Core;
using GalaSoft.MvvmLight.Command;
using PLS.ViewModels;
using PLS.Controls;
using PLS.Controls.Summary;
using CalvoMex.DRM;
using CalvoMex.Utils;
using CalvoMex.Data;
using CalvoMex.Extensions;
using CalvoMex.EZAnything.Data;
using PLS.Data;
using PLS.Data.Events;
using CalvoMex.EZAnything.Data.Interfaces;
using static CalvoMex.DRM.EzKey;

#endregion

namespace PLS
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {


/// <summary>
/// Runs the first-start setup once, sets the title and subscribes to view model events. SetUpMain
/// is called before the null checks further down, so DataContext must already hold a MainViewModel
/// when InitializeComponent returns.
/// </summary>
public MainWindow()
        {
            InitializeComponent();
                        
            MainViewModel mvm = DataContext as MainViewModel;
            mvm.SetUpMain();
            // With this mode, closing the main window ends the application even while dialogs, the
            // control panel or DynamicWindow popups are still open.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

            // A false InitialStartup marks the first run for these user settings. The block closes
            // the splash screen, backs up the database, applies the custom theme, and then saves
            // the flag so the block does not run again.
            if (PLS.Properties.Settings.Default.InitialStartup == false)
            {
                if (DXSplashScreen.IsActive)
                {
                    DXSplashScreen.Close();
                }

                BackUpOriginalMDF();

                Theme customTheme = new Theme("CalvoMex2022", "DevExpress.Xpf.Themes.CalvoMex2022.v22.1", "Custom Themes");
                ThemeManager.SetTheme(this, customTheme);
                PLS.Properties.Settings.Default.InitialStartup = true;
                PLS.Properties.Settings.Default.Save();
            }

            if (mvm != null)
            {
                // The licensed feature starts out disabled. MainWindow_OnLoaded and OnKeyChanged
                // switch it on only when the key checker lists it among the enabled features.
                mvm.pLS = Pl5Feature.Disabled;
            }

            MyUi = new List<IExtensibleUI>();

            var version = Assembly.GetExecutingAssembly().GetName().Version;
            string versionString = version.ToString();
            Title = @"" + Assembly.GetExecutingAssembly().GetName().Name + " " + versionString.Substring(0, versionString.LastIndexOf('.'));

            // If the view model reports that the spec file was replaced, the user is told about it
            // here.
            if ((DataContext as MainViewModel).ReplaceSpec)
            {
                DXMessageBox.Show("Your Spec file was corrupted and replaced with a default spec file",
                    "Corrupt Spec", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
			

				// ExitMain closes this window, UpdateUI rebuilds the grid, and import progress
				// messages go to the import label.
				if (mvm != null)
				{
					mvm.ExitMain += ExitWindow;
					mvm.UpdateUI += OnUpdateUI;
					mvm.ImportProgressChanged += OnUpdateImport;
				}
        }

        public void ExitWindow(object sender, EventArgs e)
        {
            Close();
        }
        public void settingsButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The settings window shares this window's view model, and ShowDialog blocks until the
            // user closes it.
            SettingsWindow sw = new SettingsWindow((MainViewModel)this.DataContext);
            sw.ShowDialog();
        }

        /// <summary>
        ///     Opens the barcode input window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void barcodeInput_OnClick(object sender, RoutedEventArgs e)
        {
            new BarcodeInputWindow().Show();
        }



		/// <summary>
		/// The licence is checked once at start before OnKeyChanged is attached and continuous
		/// checking begins, so later changes arrive only through that handler. The device
		/// connection is created before the feature flag is set and before the first RefreshUI
		/// builds the grid.
		/// </summary>
		private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
		{
			
			
				MainViewModel mvm = DataContext as MainViewModel;
				if (DXSplashScreen.IsActive)
				{
					DXSplashScreen.Close();
				}
				
				((App)Application.Current).AppProductChecker.CheckKeyAtStart();
				((App)Application.Current).AppProductChecker.OnKeyChanged += OnKeyChanged;
				((App)Application.Current).AppProductChecker.StartContinuousCheck();

				mvm.CreatePLSConnect();
				
				// Turns the feature on only if the start-up check listed it; otherwise it stays
				// disabled from the constructor.
				if (((App)Application.Current).AppProductChecker.EnabledFeatures.Contains((int)Pl5Feature.Enabled))
				{
					Application.Current.Dispatcher.Invoke(() => mvm.pLS = Pl5Feature.Enabled);
				}
				
				// startup is cleared before the first rebuild, so RefreshUI and the controls it
				// creates see the view model as past start-up.
				Application.Current.Dispatcher.Invoke(()=> mvm.startup = false);

				Application.Current.Dispatcher.Invoke(() =>
				{
					RefreshUI();
				});
				mvm.CheckErrorsForZebraScanner();
				mvm.InitiateUserFeedBack();
        }


        /// <summary>
        /// Mouse Down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button drags the window. DragMove throws an InvalidOperationException
            // if the left button is already released, and the catch writes that to the console so
            // it does not escape the handler.
            if (e.ChangedButton == MouseButton.Left)
            {
                try
                {
                    OnMouseLeftButtonDown(e);
                    DragMove();
                    e.Handled = true;
                }
                catch (Exception exc)
                {
                    Console.WriteLine(exc.ToString());
                }
            }
        }


        /// <summary>
        /// Lock object that makes licence change events run one at a time, so their re-check and
        /// queued view model updates do not interleave.
        /// </summary>
        readonly object listOfLicenses_locker = new object();
        /// <summary>
        /// Re-reads the licence status, sets the feature flag from the new feature list, and passes
        /// both the features and the status to the view model. Each update goes through
        /// InvokeAsync, which queues the work without waiting for it. Work queued at the same
        /// priority runs in order, so a later update in this handler overrides an earlier one.
        /// </summary>
        void OnKeyChanged(object sender, LicenseChangedEventArgs e)
        {
            lock (listOfLicenses_locker)
            {
                EzKeyStatus EzKeyState = EzKeyStatus.Unknown;
                EzKeyState = ((App)Application.Current).AppProductChecker.CheckProductLicense();

                if (e.NewFeatures.Contains((int)Pl5Feature.Enabled))
                {
                    Application.Current.Dispatcher.InvokeAsync(() => ((MainViewModel)DataContext).pLS = Pl5Feature.Enabled);
                }
                else
                {
                    Application.Current.Dispatcher.InvokeAsync(() => ((MainViewModel)DataContext).pLS = Pl5Feature.Disabled);
                }
                
                Console.WriteLine("KEY STATUS ON KEY CHANGED ------------------------------------------------ " + EzKeyState);

                Application.Current.Dispatcher.InvokeAsync(() => ((MainViewModel)DataContext).UpdateLicense(e.NewFeatures));

                // Ok, TrustedTime and GraceMode count as valid. For example, if the new features
                // include Enabled but the status is ToManyInstances, Enabled is queued first and
                // Disabled is queued after it, so the view model ends in viewer mode.
                if (EzKeyState == EzKeyStatus.Ok || EzKeyState == EzKeyStatus.TrustedTime || EzKeyState == EzKeyStatus.GraceMode)
                {
                    Console.WriteLine("Valid License detected, License has a state of " + EzKeyState);
                    Application.Current.Dispatcher.InvokeAsync(() => ((MainViewModel)DataContext).UpdateLicense(EzKeyState));
                }
                else if(EzKeyState == EzKeyStatus.ToManyInstances)
                {
                    Console.WriteLine("To Many Instances, This Instance is going into Viewer mode");
                    Application.Current.Dispatcher.InvokeAsync(() => ((MainViewModel)DataContext).pLS = Pl5Feature.Disabled);
                    Application.Current.Dispatcher.InvokeAsync(() => ((MainViewModel)DataContext).UpdateLicense(EzKeyState));
                }
                else
                {
                    Console.WriteLine("Invalid License detected, License has a state of " + EzKeyState);
                    Application.Current.Dispatcher.InvokeAsync(() => ((MainViewModel)DataContext).UpdateLicense(EzKeyState));
                }
            }
        }

        /// <summary>
        /// Checks the licence synchronously. Only a valid status reaches ForceCheckFinished; any
        /// other status leaves the view model as it is. Invoke blocks until the view model has been
        /// updated.
        /// </summary>
        public void ForceCheckStatus()
        {
            EzKeyStatus EzKeyState = EzKeyStatus.Unknown;
            EzKeyState = ((App)Application.Current).AppProductChecker.CheckProductLicense();
            if (EzKeyState == EzKeyStatus.Ok || EzKeyState == EzKeyStatus.TrustedTime || EzKeyState == EzKeyStatus.GraceMode)
            {
                Application.Current.Dispatcher.Invoke(() => ((MainViewModel)DataContext).ForceCheckFinished(EzKeyState));
            }
        }

        /// <summary>
        /// Makes sure the licence-limit notice is shown at most once per process.
        /// </summary>
        bool ShutDownNoticeGiven = false;
        /// <summary>
        /// Holds the device shutdown wait once a close with connected devices has begun. Null means
        /// no such close is in progress.
        /// </summary>
        Task closeWait = null;
        /// <summary>
        /// rebuildLoading is true while LoadVisualSettings runs in the background. rebuildPending
        /// records that RefreshUI was called again during that time.
        /// </summary>
        bool rebuildLoading = false;
        bool rebuildPending = false;
        void ShutDownInstance()
        {
            if (ShutDownNoticeGiven == false)
            {
                ShutDownNoticeGiven = true;
                if (DXMessageBox.Show("You have exceeded your license limit, this instance will close", "Closing Instance", MessageBoxButton.OK, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                {
                    // Environment.Exit ends the process directly, so Window_Closing and its device
                    // shutdown do not run on this path.
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// Fires FireOnClearUI only when the grid actually had children, so listeners hear only
        /// about a real teardown. It then removes every child and every row and column definition,
        /// so the next load starts from an empty grid.
        /// </summary>
        async void ClearGrid()
        {
            if (DynamicGrid.Children.Count > 0)
            {
                if (DataContext is MainViewModel vm)
                {
                    vm.FireOnClearUI();
                }
            }
            DynamicGrid.Children.Clear();
            DynamicGrid.ColumnDefinitions.Clear();
            DynamicGrid.RowDefinitions.Clear();

        }

        /// <summary>
        /// Rebuilds the whole window from the settings files. If a load is already running, the
        /// call is only noted, and exactly one more rebuild runs once that load finishes, however
        /// many calls came in.
        /// </summary>
        async void RefreshUI()
        {
            if (rebuildLoading)
            {
                rebuildPending = true;
                return;
            }
            MainViewModel mvm = (MainViewModel)DataContext;
            // The current model and location are cleared because the controls that show them are
            // about to be replaced.
            mvm.CurrentModel = null;
            mvm.CurrentLocation = null;

            bool graphwindowopen = false;
            double graphwindowleft = 0;
            double graphwindowtop = 0;
            double graphwindowheight = 0;
            double graphwindowwidth = 0;
            bool graphwindowisfullscreen = false;

            bool initiatedHere = false;
            // Only the call that raised the wait screen lowers it again, so a nested or repeated
            // RefreshUI does not drop a wait screen raised by its caller.
            if (!mvm.WaitScreenShown)
            {
                initiatedHere = true;
                mvm.WaitScreenShown = true;
            }

            List<string> allTheErrors = new List<string>();
            // MyUi is emptied together with the grid so that HandleCommand no longer reaches
            // controls that have been removed.
            ClearGrid();
            ContextMenu.Items.Clear();
            DynamicGrid.ShowGridLines = false;
            MyUi.Clear();

            // Unhooks the old watcher. LoadVisualSettings creates a new one only when the mode
            // still contains "auto".
            if (FileWatcher != null)
            {
                FileWatcher.Changed -= VisualFileChanged;
                FileWatcher = null;
            }

            // Every popup is closed before the rebuild. The control panel's position, size and
            // maximised state are recorded so the rebuilt popup button can restore it.
            foreach (object openWindow in Application.Current.Windows)
            {
                if (openWindow is DynamicWindow dynamicWindow)
                {
                    dynamicWindow.Close();
                }

                if (openWindow is DemoControls graphWindow && graphWindow.Title == PLS.Properties.strings.ControlPanelText)
                {
                    graphwindowopen = true;
                    graphwindowleft = graphWindow.Left;
                    graphwindowtop = graphWindow.Top;
                    graphwindowheight = graphWindow.Height;
                    graphwindowwidth = graphWindow.Width;
                    if (graphWindow.WindowState == WindowState.Maximized)
                    {
                        graphwindowisfullscreen = true;
                    }
                    graphWindow.Close();
                }
            }

            // Writes a default control panel layout of four controls on a 2 x 2 grid, but only
            // when the file is missing. Write errors are ignored.
            string controlPanelFile = System.IO.Path.Combine(PLSInstancebasepath, "Settings\\Control Panel.data");
            try
            {
                if (!File.Exists(controlPanelFile))
                {
                    List<string> defaultControlPanel = new List<string>
                    {
                        "Columns=1;1;",
                        "Rows=1;1;",
                        "NumberOfControls=4",
                        "Control1=GlobalPieControl,0,0,1,1",
                        "Control2=HistogramControl,1,0,1,1",
                        "Control3=ShiftBarControl,0,1,1,1",
                        "Control4=TrendLineControl,1,1,1,1"
                    };
                    File.AppendAllLines(controlPanelFile, defaultControlPanel);
                }
            }
            catch
            {
            }

            // When VisualSettings.data is missing, default content is written and RefreshUI is
            // called again, which then finds the file and loads it. If the write fails, no retry
            // is made, because with the file still missing the call would repeat without end.
            if (!File.Exists(System.IO.Path.Combine(PLSInstancebasepath, "Settings\\VisualSettings.data")))
            {
                List<string> defaultVisualSettings = new List<string>
                {
                    "Columns=1;1;1;1;1;1;",
                    "Rows=1;1;1;1;1;1;",
                    "NumberOfControls=11",
                    "Control1=ActiveModelControl,1,0,2,1",
                    "Control2=ActiveVinControl,0,0,1,1",
                    "Control3=CurrentDateTimeControl,3,0,1,1",
                    "Control4=CustomerIconControl,4,0,1,1",
                    "Control5=DeviceConnectionIconControl,4,5,1,1",
                    "Control6=DemoControls,0,0,1,1,Show,DemoControls",
                    "Control7=ManualVinControl,1,5,2,1",
                    "Control8=PopupChartsButtonControl,5,0,1,1,Control Panel",
                    "Control9=RecentVehiclesControl,0,1,1,5",
                    "Control10=ServerConnectionIconControl, 5, 5, 1, 1",
                    "Control11=VehicleViewControl,3,1,1,3"
                };

                bool settingsWritten = true;
                try
                {
                    File.AppendAllLines(PLSInstancebasepath + "//Settings//VisualSettings.data", defaultVisualSettings);
                }
                catch
                {
                    settingsWritten = false;
                }

                if (settingsWritten)
                {
                    RefreshUI();
                }
            }
            else
            {
                // Five values joined by spaces, formatted in the current culture. For example,
                // left 100, top 50, height 600, width 800 and not maximised give "100 50 600 800
                // False". Null means no control panel was open.
                string graphWindowCommand = graphwindowopen
                    ? string.Format("{0} {1} {2} {3} {4}", graphwindowleft, graphwindowtop, graphwindowheight, graphwindowwidth, graphwindowisfullscreen)
                    : null;
                rebuildLoading = true;
                // Parsing runs off the UI thread, and the await resumes on the UI thread. A
                // rebuild requested during the load is carried out here, once.
                await Task.Run(() => LoadVisualSettings(allTheErrors, graphWindowCommand));
                rebuildLoading = false;
                if (rebuildPending)
                {
                    rebuildPending = false;
                    RefreshUI();
                }
            }

            // Parse errors gathered during the load are shown together in one box, separated by a
            // comma and a new line.
            if (allTheErrors.Any())
            {
                System.Windows.MessageBox.Show(string.Join(",\r\n", allTheErrors), "Unable to parse the following:");
            }

            mvm.DisableUselessButtons();

            if (initiatedHere)
            {
                // Keeps the wait screen up for half a second after the rebuild before lowering it.
                await Task.Delay(500);
                mvm.WaitScreenShown = false;
            }

            // Keeps prompting until NewLoadSpec manages to read the spec. entered then causes one
            // more full RefreshUI, so the grid is rebuilt after the spec has been reloaded.
            while (mvm.NOTREADIN)
            {
                entered = true;
                if (DXMessageBox.Show("Please close your spec file and then click ok", "Close Spec File", MessageBoxButton.OK, MessageBoxImage.Hand) == MessageBoxResult.OK)
                {
                    mvm.NewLoadSpec();
                }
            }

            if (entered)
            {
                RefreshUI();
                entered = false;
            }

            // These flags come from the last LoadVisualSettings. Each has a branch that undoes its
            // effect, so removing a mode word from the file also reverses it on the next rebuild.
            if (DisableWin)
            {
                Disable.DisableTaskSwitching();
            }
            else
            {
                Disable.EnableTaskSwitching();
            }

            if (HideTask)
            {
                Disable.HideTaskBarAndStartButton();
            }
            else
            {
                Disable.ShowTaskBarAndStartButton();
            }

            if (Borderless)
            {
                WindowStyle = WindowStyle.None;
            }
            else
            {
                WindowStyle = WindowStyle.SingleBorderWindow;
            }

            // Both branches end with the window maximised; the "max" mode word adds a minimise
            // step first.
            if (Max)
            {
                Application.Current.Dispatcher.Invoke(() => WindowState = WindowState.Minimized);
                Application.Current.Dispatcher.Invoke(() => WindowState = WindowState.Maximized);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => WindowState = WindowState.Maximized);
            }

            EzKeyStatus keyStatus = mvm.KeyStatus;
            // Any status outside the valid set triggers a fresh synchronous check through
            // ForceCheckStatus.
            if (keyStatus == EzKeyStatus.Unknown || keyStatus == EzKeyStatus.NoConnection || keyStatus == EzKeyStatus.Invalid
                || keyStatus == EzKeyStatus.NotFound || keyStatus == EzKeyStatus.Expired || keyStatus == EzKeyStatus.ToManyInstances)
            {
                ForceCheckStatus();
            }

            // Each stored database message is shown in its own box. The list is then cleared so
            // the messages are not shown again on the next rebuild.
            if (mvm.dataContext.ExceptionStrings.Any())
            {
                foreach (string exceptionString in mvm.dataContext.ExceptionStrings)
                {
                    DXMessageBox.Show(exceptionString, "Database issue", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            mvm.dataContext.ExceptionStrings.Clear();

            // In two-window mode, an open control panel found by its title is refreshed; otherwise
            // a new one is created from the PopupWindowChartsSettings file.
            if (mvm.TwoWindowMode)
            {
                string settingsName = "PopupWindowChartsSettings";
                string controlPanelTitle = PLS.Properties.strings.ControlPanelText;
                Uri iconUri = new Uri("pack://application:,,,/Resources/defaultClientLogo.png", UriKind.RelativeOrAbsolute);

                DemoControls controlPanel = Application.Current.Windows.OfType<DemoControls>().FirstOrDefault(w => w.Title == controlPanelTitle);

                if (controlPanel != null)
                {
                    controlPanel.RefreshUI();
                }
                else
                {
                    mvm.CurrentDynamicWindow = controlPanelTitle;
                    controlPanel = new DemoControls(settingsName, false)
                    {
                        Title = controlPanelTitle,
                        Icon = BitmapFrame.Create(iconUri),
                        WindowState = WindowState.Normal
                    };
                    controlPanel.Show();
                }
            }
        }

        /// <summary>
        /// Reads the VisualSettings file and builds the grid and its controls.
        /// </summary>
        /// <param name="allTheErrors">Collects entries that could not be parsed</param>
        /// <param name="graphWindowCommand">Position of the closed graph window, or null</param>
        private void LoadVisualSettings(List<string> allTheErrors, string graphWindowCommand)
        {
            // Runs on a background task. Every change to the grid, menu or view model collection
            // goes through the dispatcher, and MeasurementQueryables is emptied because AddControl
            // adds the new controls back into it.
            Application.Current.Dispatcher.Invoke(() => ((MainViewModel)DataContext).MeasurementQueryables.Clear());

            CalvoMex.Data.Settings visualSettings = new CalvoMex.Data.Settings(new List<string> { SettingsBaseFilePath }, "VisualSettings");
            // Mode defaults to "Production". Its words are matched as case-insensitive substrings,
            // so a value such as "Test Auto Grid" adds the refresh menu item, watches the file and
            // shows grid lines.
            string mode = visualSettings.GetSetting<string>("Mode", "Production");

            if (mode.ToLower().Contains("test"))
            {
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    MenuItem refreshItem = new MenuItem { Header = "Refresh UI", Command = RefreshUICommand };
                    ContextMenu.Items.Add(refreshItem);
                });
            }

            if (mode.ToLower().Contains("auto"))
            {
                // Watches files starting with "Visual" for last-write changes. A single save can
                // raise Changed more than once, and any rebuild requested while a load is running
                // is folded into one further rebuild.
                FileWatcher = new FileSystemWatcher(SettingsBaseFilePath, "Visual*");
                FileWatcher.BeginInit();
                FileWatcher.EnableRaisingEvents = true;
                FileWatcher.NotifyFilter = NotifyFilters.LastWrite;
                FileWatcher.Changed += VisualFileChanged;
                FileWatcher.EndInit();
            }

            if (mode.ToLower().Contains("grid") || mode.ToLower().Contains("lines"))
            {
                Application.Current?.Dispatcher.Invoke(() => DynamicGrid.ShowGridLines = true);
                // Grid modes also put a coordinate tooltip on every cell, as created by
                // GiveCellsToolTips.
                ShowCellNumbers = true;
            }
            else
            {
                ShowCellNumbers = false;
            }

            DisableWin = mode.ToLower().Contains("wincut");
            Borderless = mode.ToLower().Contains("borderless");
            HideTask = mode.ToLower().Contains("hidetask");
            Max = mode.ToLower().Contains("max");

            // Sizes are separated by semicolons, and the trailing one is trimmed before splitting.
            // For example, "2;1;" gives two columns, the first twice as wide as the second.
            string columns = visualSettings.GetSetting<string>("Columns", "1;1;1;1;");
            string rows = visualSettings.GetSetting<string>("Rows", "1;1;1;1;");
            // Entries are numbered from 1 up to this count. A missing entry reads as an empty
            // string, splits into a single empty option and is skipped.
            int numberOfControls = visualSettings.GetSetting<int>("NumberOfControls", 0);

            columns.Trim(';').Split(';').ForEach((column, index) => AddColumn(column, index, allTheErrors));
            rows.Trim(';').Split(';').ForEach((row, index) => AddRow(row, index, allTheErrors));

            if (ShowCellNumbers)
            {
                Application.Current?.Dispatcher.Invoke(() => GiveCellsToolTips());
            }

            for (int controlNumber = 1; controlNumber <= numberOfControls; controlNumber++)
            {
                // Entries are split on commas in this order: type name, column, row, column span,
                // row span, then any extra data.
                string[] optionArray = visualSettings.GetSetting<string>(string.Format("Control{0}", controlNumber), "").Split(',');
                string option0 = GetOption(optionArray, 0);
                string option3 = GetOption(optionArray, 3);
                string option6 = GetOption(optionArray, 6);

                // Window entries need index 3 to be "show" or "1" and more than six values. In the
                // default entry "DemoControls,0,0,1,1,Show,DemoControls", index 3 is "1", so the
                // window opens with settings named "DemoControls".
                if (option0 == "DynamicWindow" || option0 == "DemoControls")
                {
                    if (optionArray.Length >= 4 && (option3.ToLower() == "show" || option3 == "1") && optionArray.Length > 6)
                    {
                        new CalvoMex.Data.Settings(new List<string> { SettingsBaseFilePath }, option6);
                        Application.Current?.Dispatcher.Invoke(() => ShowDynamicWindow(option6, optionArray.Length));
                    }
                }
                else if (optionArray.Length > 4)
                {
                    // Looks for the name first under PLS.Controls.Summary, then as given. If both
                    // fail and the name contains a dot, it loads the assembly named by the text
                    // before the first dot and searches it by full name; for example,
                    // "Ext.Gauges.Dial" loads assembly "Ext". Load failures are ignored.
                    Type requestedType = Type.GetType("PLS.Controls.Summary." + option0) ?? Type.GetType(option0);
                    if (requestedType == null)
                    {
                        int dotIndex = option0.IndexOf('.');
                        if (dotIndex > 0)
                        {
                            try
                            {
                                requestedType = Assembly.Load(option0.Substring(0, dotIndex)).GetTypes().FirstOrDefault(t => t.FullName == option0);
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Names that are not found, or that are not UIElement types, are reported as
                    // "UI Element: name". Non-window entries with four or fewer values are skipped
                    // without any report.
                    if (requestedType?.IsSubclassOf(typeof(UIElement)) ?? false)
                    {
                        Application.Current?.Dispatcher.Invoke(() => AddControl(requestedType, optionArray, graphWindowCommand));
                    }
                    else
                    {
                        allTheErrors.Add("UI Element: " + option0);
                    }
                }
            }

            // The message overlay is added after all the controls, so it covers the grid.
            Application.Current.Dispatcher.Invoke(() => ShowMessageDisplay());
        }

        /// <summary>
        /// Returns an empty string for an index past the end, so callers can compare options
        /// without checking the length first.
        /// </summary>
        private static string GetOption(string[] optionArray, int index)
        {
            return optionArray.Length > index ? optionArray[index] : "";
        }

        /// <summary>
        /// A number becomes a star width parsed in the current culture, and "auto" becomes an Auto
        /// width. Anything else is reported as "Column n", where n is the zero-based position.
        /// </summary>
        private void AddColumn(string column, int index, List<string> allTheErrors)
        {
            if (double.TryParse(column, out double columnWidth))
            {
                Application.Current?.Dispatcher.Invoke(() =>
                    DynamicGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(columnWidth, GridUnitType.Star) }));
            }
            else if (column.ToLower() == "auto")
            {
                Application.Current?.Dispatcher.Invoke(() =>
                    DynamicGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) }));
            }
            else
            {
                allTheErrors.Add(string.Format("Column {0}", index));
            }
        }

        /// <summary>
        /// Uses the same rules as AddColumn for heights and reports failures as "Row n".
        /// </summary>
        private void AddRow(string row, int index, List<string> allTheErrors)
        {
            if (double.TryParse(row, out double rowHeight))
            {
                Application.Current?.Dispatcher.Invoke(() =>
                    DynamicGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeight, GridUnitType.Star) }));
            }
            else if (row.ToLower() == "auto")
            {
                Application.Current?.Dispatcher.Invoke(() =>
                    DynamicGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) }));
            }
            else
            {
                allTheErrors.Add(string.Format("Row {0}", index));
            }
        }

        /// <summary>
        /// The window stays on top when the task bar is hidden. Fewer than six options maximise it;
        /// otherwise it opens centred at 900 by 750.
        /// </summary>
        private void ShowDynamicWindow(string settingsName, int optionCount)
        {
            DynamicWindow dynamicWindow = new DynamicWindow(settingsName)
            {
                Title = "DemoControls",
                Topmost = HideTask
            };

            if (optionCount < 6)
            {
                dynamicWindow.WindowState = WindowState.Maximized;
            }
            else
            {
                dynamicWindow.Width = 900;
                dynamicWindow.Height = 750;
                dynamicWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            dynamicWindow.Show();
        }

        /// <summary>
        /// Builds a new Settings object over the GraphSettings file on each call and returns the
        /// named value, or the default if it is absent.
        /// </summary>
        private string GetGraphSetting(string name, string defaultValue)
        {
            CalvoMex.Data.Settings graphSettings = new CalvoMex.Data.Settings(new List<string> { SettingsBaseFilePath }, "GraphSettings");
            return graphSettings.GetSetting<string>(name, defaultValue);
        }

        /// <summary>
        /// Creates one control from a VisualSettings entry and places it in the grid.
        /// </summary>
        private void AddControl(Type requestedType, string[] optionArray, string graphWindowCommand)
        {
            MainViewModel mvm = (MainViewModel)DataContext;
            string option1 = GetOption(optionArray, 1);
            string option2 = GetOption(optionArray, 2);
            string option3 = GetOption(optionArray, 3);
            string option4 = GetOption(optionArray, 4);
            string option5 = GetOption(optionArray, 5);
            string option6 = GetOption(optionArray, 6);

            // Checks whether any option equals the name, not only the first, and records that a
            // recent-vehicles list is shown.
            if (optionArray.Contains("RecentVehiclesControl"))
            {
                mvm.RecentVehControlPresent = true;
            }

            // Activator.CreateInstance needs a public parameterless constructor on the type.
            UIElement control = (UIElement)Activator.CreateInstance(requestedType);

            // int.TryParse allows surrounding spaces, so "ServerConnectionIconControl, 5, 5, 1, 1"
            // places the control at column 5, row 5. A value that does not parse leaves the grid
            // default of 0, or 1 for spans.
            if (optionArray.Length > 2 && int.TryParse(option2, out int row))
            {
                Grid.SetRow(control, row);
            }
            if (optionArray.Length > 1 && int.TryParse(option1, out int column))
            {
                Grid.SetColumn(control, column);
            }
            if (optionArray.Length > 3 && int.TryParse(option3, out int columnSpan))
            {
                Grid.SetColumnSpan(control, columnSpan);
            }
            if (optionArray.Length > 4 && int.TryParse(option4, out int rowSpan))
            {
                Grid.SetRowSpan(control, rowSpan);
            }

            // Options 5 to 9 of a measurement entry are the measurement type, door location,
            // description, point number and operation name. Each one is optional, and a missing
            // one falls back to a default.
            if (requestedType.Name == "MeasurementControl")
            {
                PLSMeasurementType? measurementType = null;
                if (optionArray.Length > 5 && !string.IsNullOrEmpty(option5))
                {
                    // Names are matched without regard to case. An unknown name leaves the enum
                    // default, which is still stored, so the unit lookup below still runs.
                    Enum.TryParse(option5, true, out PLSMeasurementType parsedType);
                    measurementType = parsedType;
                }

                DoorLocation doorLocation = DoorLocation.None;
                if (optionArray.Length > 6 && !string.IsNullOrEmpty(option6) && !string.Equals(option6, "None", StringComparison.OrdinalIgnoreCase))
                {
                    Enum.TryParse(option6, true, out doorLocation);
                }

                string description = optionArray.Length > 7 ? optionArray[7] : "";
                int pointNumber = 0;
                if (optionArray.Length > 8)
                {
                    int.TryParse(optionArray[8], out pointNumber);
                }
                string operationName = optionArray.Length > 9 ? optionArray[9] : "";

                // The description is the door location followed by the type name; for a location
                // shown as A and type B it reads "A B". With no location, it is just the type
                // name. An empty type allows any measurement type.
                MeasurementControlViewModel measurementViewModel = new MeasurementControlViewModel(doorLocation, mvm)
                {
                    MeasurementDescription = doorLocation == DoorLocation.None ? option5 : string.Format("{0} {1}", doorLocation, option5),
                    PLSMeasurementType = measurementType.GetValueOrDefault(),
                    IsAnyMeasurementTypeAllowed = string.IsNullOrEmpty(option5),
                    PointNumber = pointNumber
                };

                if (measurementType.HasValue)
                {
                    // Maps the measurement type to its unit through the view model's unitMappings
                    // table.
                    measurementViewModel.Unit = mvm.ConvertUnitsOfMeasurementToString(mvm.unitMappings[mvm.ConvertToMeasurementType(measurementViewModel.PLSMeasurementType)]);
                }

                // An explicit description replaces the generated one, and for Point measurements
                // it also becomes the point name.
                if (!string.IsNullOrEmpty(description))
                {
                    measurementViewModel.MeasurementDescription = description;
                    measurementViewModel.IsMeasurementDescriptionDefined = true;
                    if (measurementViewModel.PLSMeasurementType == PLSMeasurementType.Point)
                    {
                        measurementViewModel.PointName = description;
                    }
                }

                if (!string.IsNullOrEmpty(operationName))
                {
                    measurementViewModel.OperationName = operationName;
                }

                if (control is FrameworkElement measurementElement)
                {
                    measurementElement.DataContext = measurementViewModel;
                }

                DynamicGrid.Children.Add(control);
                mvm.MeasurementControls.Add(measurementViewModel);
            }
            else if (requestedType.Name == "TrendLineControl")
            {
                if (control is FrameworkElement trendElement)
                {
                    // Option 5 gives a fixed id. Without it, each rebuild creates a new Guid, so
                    // the id changes every time the grid is rebuilt.
                    string trendId = optionArray.Length > 5 && !string.IsNullOrWhiteSpace(optionArray[5]) ? optionArray[5] : Guid.NewGuid().ToString();
                    trendElement.DataContext = new TrendLineControlViewModel(mvm, trendId);
                }
                DynamicGrid.Children.Add(control);
            }
            else if (requestedType.Name == "GlobalPieControl")
            {
                if (control is FrameworkElement pieElement)
                {
                    string pieId = optionArray.Length > 5 && !string.IsNullOrWhiteSpace(optionArray[5]) ? optionArray[5] : Guid.NewGuid().ToString();
                    pieElement.DataContext = new GlobalPieControlViewModel(mvm, pieId);
                }
                DynamicGrid.Children.Add(control);
            }
            else
            {
                DynamicGrid.Children.Add(control);
            }

            // Only IExtensibleUI controls take part in queries, commands and the extra-data calls
            // below.
            if (!requestedType.GetInterfaces().Contains(typeof(IExtensibleUI)))
            {
                return;
            }

            IExtensibleUI extensibleUI = (IExtensibleUI)control;
            mvm.MeasurementQueryables.Add(extensibleUI);
            MyUi.Add(extensibleUI);
            try
            {
                // The shared HandleCommand lets this control broadcast commands to every control
                // in MyUi. Errors while setting the handler are ignored.
                extensibleUI.SetCommandHandler(HandleCommand);
            }
            catch
            {
            }

            // An entry with exactly five values carries no extra data, so a known graph type takes
            // its values from GraphSettings instead. Unlisted types keep five values and receive
            // no further call.
            if (optionArray.Length == 5)
            {
                switch (optionArray[0])
                {
                    case "ShiftBarControl":
                        extensibleUI.ExtraDataHandler("0");
                        break;
                    case "GlobalPieControl":
                        optionArray = GetGraphSetting("GlobalPieControl", "100,100").Split(',');
                        break;
                    case "GlobalWindowPieControl":
                        optionArray = GetGraphSetting("GlobalWindowPieControl", "100,100").Split(',');
                        break;
                    case "FrontLeftvsRightControl":
                        optionArray = GetGraphSetting("FrontLeftvsRightControl", "100").Split(',');
                        // The first value sets the front door difference, and 100 is used when it
                        // is missing or does not parse.
                        if (optionArray.Length != 0 && double.TryParse(optionArray[0], out double frontDif))
                        {
                            mvm.FrontDoorsDif = frontDif;
                        }
                        else
                        {
                            mvm.FrontDoorsDif = 100;
                        }
                        break;
                    case "RearLeftvsRightControl":
                        optionArray = GetGraphSetting("RearLeftvsRightControl", "100").Split(',');
                        if (optionArray.Length != 0 && double.TryParse(optionArray[0], out double rearDif))
                        {
                            mvm.RearDoorsDif = rearDif;
                        }
                        else
                        {
                            mvm.RearDoorsDif = 100;
                        }
                        break;
                    case "OneDoorBarGraphControl":
                        optionArray = GetGraphSetting("OneDoorBarGraphControl", "100,8,2").Split(',');
                        break;
                    case "HistogramControl":
                        optionArray = GetGraphSetting("HistogramControl", "100,8,2").Split(',');
                        // AllowDecimalPoint alone rejects signs and spaces, so "-2" or " 2" falls
                        // back to an interval of 2.
                        if (optionArray.Length > 2 && double.TryParse(optionArray[2], NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out double histoInterval))
                        {
                            mvm.HistoInterval = histoInterval;
                        }
                        else
                        {
                            mvm.HistoInterval = 2;
                        }
                        break;
                    case "TrendLineControl":
                        optionArray = GetGraphSetting("TrendLineControl", "500,15").Split(',');
                        break;
                    case "DoorTrendControl":
                        optionArray = GetGraphSetting("DoorTrendControl", "Left Front").Split(',');
                        break;
                }
            }

            // Dispatches on the value count: one value is passed alone; two or three pass the
            // first two; six pass option 5; more than six pass options 5 and 6. For example,
            // HistogramControl with the default "100,8,2" calls ExtraDataHandler("100", "8").
            if (optionArray.Length == 1)
            {
                extensibleUI.ExtraDataHandler(optionArray[0]);
            }
            else if (optionArray.Length == 2)
            {
                extensibleUI.ExtraDataHandler(optionArray[0], optionArray[1]);
            }
            else if (optionArray.Length == 3)
            {
                extensibleUI.ExtraDataHandler(optionArray[0], optionArray[1]);
            }
            else if (optionArray.Length == 6)
            {
                extensibleUI.ExtraDataHandler(optionArray[5]);
                // The popup charts button also receives the recorded control panel position, so it
                // can reopen the panel where it was.
                if (optionArray[0] == "PopupChartsButtonControl" && graphWindowCommand != null)
                {
                    extensibleUI.HandleCommand(graphWindowCommand);
                }
            }
            else if (optionArray.Length > 6)
            {
                extensibleUI.ExtraDataHandler(optionArray[5], optionArray[6]);
            }
        }

        /// <summary>
        /// Lays the message display over the whole grid.
        /// </summary>
        private void ShowMessageDisplay()
        {
            // Added only when the grid has both rows and columns; it spans all of them from the
            // top-left cell.
            if (DynamicGrid?.ColumnDefinitions?.Count > 0 && DynamicGrid?.RowDefinitions?.Count > 0)
            {
                MessageDisplayControl messageDisplay = new MessageDisplayControl();
                Grid.SetRow(messageDisplay, 0);
                Grid.SetColumn(messageDisplay, 0);
                Grid.SetColumnSpan(messageDisplay, DynamicGrid.ColumnDefinitions.Count);
                Grid.SetRowSpan(messageDisplay, DynamicGrid.RowDefinitions.Count);
                DynamicGrid.Children.Add(messageDisplay);
            }
        }


        /// <summary>
        /// Set by LoadVisualSettings from the mode words and applied to the window by RefreshUI
        /// after the load.
        /// </summary>
        bool ShowCellNumbers = false;
        bool Borderless = false;
        bool DisableWin = false;
        bool HideTask = false;
        bool Max = false;
        /// <summary>
        /// Each read creates a new command bound to RefreshUI; the test-mode menu item uses it.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand RefreshUICommand => new RelayCommand(RefreshUI);
        
        /// <summary>
        /// Fills every cell with a blank text block whose tooltip gives its 1-based position, so
        /// the top-left cell shows "(1,1)". These are added before the controls, which are drawn
        /// over them.
        /// </summary>
        public void GiveCellsToolTips()
        {
            int row = 1;
            int column = 1;
            for (int i = 0; i < DynamicGrid.RowDefinitions.Count(); i++)
            {
                for (int j = 0; j < DynamicGrid.ColumnDefinitions.Count(); j++)
                {
                    TextBlock t = new TextBlock { Text = "       ", HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch };
                    t.ToolTip = "(" + row.ToString() + "," + column.ToString() + ")";
                    DynamicGrid.Children.Add(t);
                    Grid.SetRow(t, i);
                    Grid.SetColumn(t, j);
                    column++;
                }
                column = 1;
                row++;
            }
        }

        /// <summary>
        /// On window close, shuts down connected devices and restores task switching and the task bar.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        
        private async void Window_Closing(object sender, CancelEventArgs e)
        {
            // A second close during the device wait is refused until the wait is over; after that,
            // the window's own Close call goes through.
            if (closeWait != null)
            {
                // Closes during the device wait are held off; the Close after the wait goes through.
                e.Cancel = !closeWait.IsCompleted;
                return;
            }
            var vm = (MainViewModel)DataContext;
            if (vm.RensarenMode)
            {
                vm.RensarenDispose();
            }

            // set the visual blur
            Effect = new BlurEffect();
            IsEnabled = false;

            // The close is cancelled first, so any early return below leaves the window open.
            e.Cancel = true;

            // Closes every other window of the application; sender is this window.
            foreach (Window element in Application.Current.Windows)
            {
                if (element != sender)
                {
                    element.Close();
                }
            }
            
            // If the user declines, the window is restored and closeWait stays null, so the next
            // close attempt runs this whole path again.
            if (vm.CurrentlyExporting && DXMessageBox.Show("You are currently exporting data, would you like to shutdown anyway?","Shut Down Anyway?",MessageBoxButton.YesNo,MessageBoxImage.Question) == MessageBoxResult.No)
            {
                IsEnabled = true;
                Effect = null;
                return;
            }

            System.Threading.Tasks.Task waitForDeviceUninitialize = null;

            // Devices are told to shut down and given a fixed five-second wait before the window
            // closes.
            if (vm.PLSConnect.DevicesConnected != null && vm.PLSConnect.DevicesConnected.Count > 0)
            {
                vm.DeviceShutDownProcedure();
                waitForDeviceUninitialize = Task.Delay(5000);
            }

            // Past this point the close goes ahead, after the 5 s wait when devices were told to
            // shut down.
            e.Cancel = (closeWait = waitForDeviceUninitialize) != null;

            // All assignments to e.Cancel happen before the first await, because WPF reads the
            // result as soon as the handler returns at that await.
            vm.Closing();
            Application.Current.Dispatcher.Invoke( () => vm.WaitScreenShown = true );
            
            vm?.PLSConnect?.SavedDevicesSave();

            // Task switching and the task bar are restored whatever mode the settings had set.
            Disable.EnableTaskSwitching();
            Disable.ShowTaskBarAndStartButton();

            if (waitForDeviceUninitialize != null)
            {
                // Yields back to the dispatcher until the delay completes, then closes again. That
                // second pass finds closeWait complete and lets the window close.
                while (waitForDeviceUninitialize.Status != TaskStatus.RanToCompletion)
                {
                    await Task.Yield();
                }
                Close();
            }
        }

        /// <summary>
        /// Built from the app's StartupParam when the window is constructed; field initialisers run
        /// before the constructor body, so App must already be the current application. Each
        /// start-up parameter gets its own folder and Settings subfolder.
        /// </summary>
        private string PLSInstancebasepath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + ((App)Application.Current).StartupParam + "\\";
        private string SettingsBaseFilePath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + ((App)Application.Current).StartupParam + "\\" + "Settings\\";
        private string SettingsDataFilePath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + ((App)Application.Current).StartupParam + "\\" + "Settings\\" + "Settings.Data";
		
		

        /// <summary>
        /// Keyboard hook helper used to switch task switching and the task bar on and off.
        /// </summary>
        CalvoMex.Utils.KeyboardHookInteraction Disable = new CalvoMex.Utils.KeyboardHookInteraction();
        
        /// <summary>
        /// Created only in "auto" mode and dropped at the start of every rebuild.
        /// </summary>
        FileSystemWatcher FileWatcher = null;
        /// <summary>
        /// Shows the import progress text
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUpdateImport(object sender, ImportProgressChanged e)
        {
            // Shows the latest import message in the import label.
            lblImportInfo.Content = e.EventString;
        }

        /// <summary>
        /// Sends the command to every registered control on the UI thread. An exception in one
        /// control is swallowed, so the remaining controls still receive the command.
        /// </summary>
        private void HandleCommand(string command)
        {
            MyUi.ForEach(ui =>
            {
				

					Application.Current?.Dispatcher.Invoke(() =>
					{
						try
						{
							ui.HandleCommand(command);
						}
						catch
						{
						}
					});

			});
        }

        /// <summary>
        /// Fires when the VisualSettings file is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VisualFileChanged(object sender, FileSystemEventArgs e)
        {
            // FileSystemWatcher raises events on a worker thread, so the rebuild is sent to the UI
            // thread.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                RefreshUI();
            });
        }

        /// <summary>
        /// The IExtensibleUI controls of the current grid, refilled on every rebuild and used by
        /// HandleCommand to broadcast commands.
        /// </summary>
        public List<IExtensibleUI> MyUi;

        /// <summary>
        /// Creates New Visual UI Objects
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowMouseRightDown(object sender, MouseButtonEventArgs e)
        {
            // A right mouse press rebuilds the whole grid from the settings files.
            RefreshUI();
        }

        /// <summary>
        /// Fires when OutControl, DemoControl, or RecentVehiclesControl fire OnUpdateUI()
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUpdateUI(object sender, EventArgs e)
        {
            // The event may come from another thread, so the rebuild is run through the
            // dispatcher.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                RefreshUI();
            });
        }




        private void Unfucus_OnClick(object sender, RoutedEventArgs e)
        {
            // Clears keyboard focus within the window's focus scope.
            FocusManager.SetFocusedElement(this, null);
        }

        #region fucked up entered shit
        /// <summary>
        /// Set by RefreshUI's spec prompt loop to ask for one more rebuild after the spec is
        /// reloaded.
        /// </summary>
        public bool entered = false;
        #endregion
        #region fucked up timer shit
        readonly Timer timer1;
        #endregion
        #region fucked loading screen
        int counter = 60;
        #endregion

        private void ShowStartup_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens the startup window as a modal dialog.
            StartupWindow sw = new StartupWindow();
            sw.ShowDialog();
        }

        /// <summary>
        /// If data.mdf exists, copies it into DBArchive under a name made from the current file
        /// time plus "BackupOld.mdf", creating the folder if needed.
        /// </summary>
        private void BackUpOriginalMDF()
        {
            string basefilepath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + ((App)Application.Current).StartupParam;
            if (File.Exists(System.IO.Path.Combine(basefilepath, "data.mdf")))
            {
                if (!Directory.Exists(System.IO.Path.Combine(basefilepath, @"DBArchive\")))
                {
                    Directory.CreateDirectory(System.IO.Path.Combine(basefilepath, @"DBArchive\"));
                }

                int mdfCount = 0;

                foreach (string filePath in Directory.GetFiles(System.IO.Path.Combine(basefilepath, @"DBArchive\")))
                {
                    mdfCount += 1;
                }

                // A copy is made only while DBArchive holds no files at all; any file there, of
                // any kind, prevents further backups.
                if (mdfCount == 0)
                {
                    File.Copy(System.IO.Path.Combine(basefilepath, "data.mdf"), System.IO.Path.Combine(basefilepath, @"DBArchive\") + DateTime.Now.ToFileTime().ToString() + "BackupOld.mdf", true);
                }
            }
        }

        // Define the custom event
        public event EventHandler<ProgressUpdateEvent> ProgressBarChanged;
        /// <summary>
        /// Raises ProgressBarChanged with the caller's sender and arguments; nothing happens when
        /// there are no subscribers.
        /// </summary>
        public void OnProgressbarChanged(object sender, ProgressUpdateEvent e)
        {
            ProgressBarChanged?.Invoke(sender, e);
        }

        // Define the custom event
        public event EventHandler<RoutedEventArgs> ClearUI;
        /// <summary>
        /// Raises ClearUI with the caller's sender and arguments; nothing happens when there are no
        /// subscribers.
        /// </summary>
        public void OnClearUI(object sender, RoutedEventArgs e)
        {
            ClearUI?.Invoke(sender, e);
        }

        // Define the custom event
        public event EventHandler<ExportChangedEvent> ProgressChanged;
        /// <summary>
        /// Raises ProgressChanged with the caller's export arguments; nothing happens when there
        /// are no subscribers.
        /// </summary>
        public void OnExportProgressChanged(object sender, ExportChangedEvent e)
        {
            ProgressChanged?.Invoke(sender, e);
        }
    }
}
