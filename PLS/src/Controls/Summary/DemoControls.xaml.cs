/*
 * Builds a window's contents at run time from a per-window key=value settings file in the
 * instance's Settings folder, and writes a default file first when none exists. RefreshUI clears
 * the grid and reads Columns and Rows into star or Auto sizes. It then resolves each ControlN
 * entry to a UIElement type by reflection, places it by column, row and spans, and registers
 * extensible controls in the main view model's MeasurementQueryables list. A Mode setting
 * containing test adds a manual refresh menu item, and with auto a file watcher reruns RefreshUI
 * whenever a matching settings file is written. Parse failures are collected and shown together in
 * one message box, and the window shares its MainViewModel DataContext, NumDynWindows count and
 * export margins with the rest of the application.
 */
using DevExpress.Xpf.Core;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.Extensions;
using GalaSoft.MvvmLight.Command;
using PLS.Data;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

using CalvoMex.Data;
using System.ComponentModel;
using System.Windows.Controls;
using PLS.Data.Interfaces;
using System.Xml.Linq;

namespace PLS.Controls.Summary
{
    public partial class DemoControls : DXWindow, IExtensibleUI, IDynamicWindow
    {
        /// <summary>
        /// Identifies this window's settings: the settings file name, the file watcher's name
        /// filter and the value GetName returns.
        /// </summary>
        private string windowName;
        private bool isModal = false;
        
        /// <summary>
        /// Instance folder chosen by the application's startup parameter; with Settings\ appended
        /// it equals PLSInstanceSettingPath, so the default file written through this path is in
        /// the folder Settings reads from.
        /// </summary>
        private string PLSPath = @"C:\Users\Public\Documents\CalvoMex\" + ((App) App.Current).StartupParam + @"\"; //Specific instance path
        private string PLSInstanceSettingPath = @"C:\Users\Public\Documents\CalvoMex\" + ((App) App.Current).StartupParam + @"\Settings\";

        private System.IO.FileSystemWatcher FileWatcher; //Watches for changes in the file directories for changes in the preset files

        public bool ShowToolTip = false; //shows cell relative position if this is true in the dynamicGrid

        /// <summary>
        /// A new RelayCommand is built on each get; the Refresh UI context menu item binds to it.
        /// </summary>
        public RelayCommand RefreshUICommand
        {
            get { return new RelayCommand(RefreshUI); }
        }

        public DemoControls(string fileName)
        {
            // DataContext must already be a MainViewModel when InitializeComponent returns, since
            // the lines below cast it without a check.
            InitializeComponent();

            StateChanged += DemoControls_StateChanged;


            // Closing is cancelled in DemoControls_Closing, so the window object outlives a user
            // close and RestoreFromMinimized can bring it back.
            this.Closing += DemoControls_Closing;
            ((MainViewModel)DataContext).ClearUI += Deregister;
            // The shared NumDynWindows counter is raised for each window built; DynWin_Closing
            // lowers the same counter.
            windowName = fileName;
            ((MainViewModel)DataContext).NumDynWindows += 1;
        }

        /// <summary>
        /// Last state other than Minimized; it starts as Normal, the enum default, so a window that
        /// was never maximized restores to Normal.
        /// </summary>
        private WindowState _previousWindowState;

        private void DemoControls_StateChanged(object sender, EventArgs e)
        {
            // Minimized is skipped so the remembered state is always one that can be restored to.
            if (WindowState != WindowState.Minimized)
            {
                _previousWindowState = WindowState;
            }
        }

        /// <summary>
        /// Reverses a minimize to the last recorded state, then shows, activates and focuses the
        /// window so it comes to the front even if it was hidden.
        /// </summary>
        public void RestoreFromMinimized()
        {
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = _previousWindowState;
            }
            this.Show();
            this.Activate();
            this.Focus();
        }

        private void DemoControls_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps this window open; the main window is maximized and given focus
            // instead.
            e.Cancel = true;

            System.Windows.Window win = Application.Current.MainWindow;
            // When no main window is set, the close request is still cancelled but nothing else
            // happens.
            if (win != null)
            {
                win.WindowState = WindowState.Maximized;
                win.Activate();
                win.Focus();
            }
            return;
        }

        /// <summary>
        /// Unsubscribes from ClearUI so the view model's event no longer references this window.
        /// </summary>
        public void Deregister(object sender, EventArgs e)
        {
            ((MainViewModel)DataContext).ClearUI -= Deregister;
        }

        /// <summary>
        /// Read by RefreshUI and handed to each hosted IExtensibleChartUI as InModalWindow, so it
        /// must be set before RefreshUI runs; the two-argument constructor does this.
        /// </summary>
        public bool IsModal {
            get
            {
                return isModal;
            }
            set 
            {
                isModal = value;
            }
        }

        /// <summary>
        /// Unlike the one-argument constructor, this one builds the layout immediately, after
        /// IsModal is known.
        /// </summary>
        public DemoControls(string fileName, bool _isModal)
            : this(fileName)
        {
            IsModal = _isModal;
            RefreshUI();
        }


        /// <summary>
        /// Handed to every hosted IExtensibleUI through SetCommandHandler, so commands those
        /// controls raise arrive here.
        /// </summary>
        private void HandleCommand(string obj)
        {
        }

        /// <summary>
        /// Rebuilds the whole layout. Every grid change goes through Dispatcher.Invoke, which runs
        /// synchronously, so AllTheErrors is complete when the message box at the end is shown.
        /// </summary>
        public void RefreshUI()
        {
            List<string> AllTheErrors = new List<string>();
            // Children, column and row definitions and menu items are cleared first so a refresh
            // replaces the previous layout rather than adding to it.
            DynamicGridControl.Children.Clear();
            DynamicGridControl.ColumnDefinitions.Clear();
            DynamicGridControl.RowDefinitions.Clear();
            ContextMenu.Items.Clear();
            DynamicGridControl.ShowGridLines = false;
            // Unsubscribing keeps an earlier watcher from triggering refreshes; a new one is
            // created below only if the mode still asks for it.
            if (FileWatcher != null)
            {
                FileWatcher.Changed -= VisualFileChanged;
                FileWatcher = null;
            }
            //if does not exist create a file and load default values into it
            if (!File.Exists(PLSPath + @"Settings\" + windowName + ".data"))
            {
                // Default settings for a new window; each ControlN value is
                // Type,column,row,columnSpan,rowSpan.
                List<string> preloadFileValues = new List<string>();
                // The popup default puts the 4 controls in the four 2x2 quarters of the 4x4 grid.
                if (windowName.ToLower().Contains("popupwindow"))
                {
                    preloadFileValues.Add("Columns=1;1;1;1;");
                    preloadFileValues.Add("Rows=1;1;1;1");
                    preloadFileValues.Add("NumberOfControls=4");
                    preloadFileValues.Add("Control1=GlobalPieControl,0,0,2,2");
                    preloadFileValues.Add("Control2=HistogramControl,2,0,2,2");
                    preloadFileValues.Add("Control3=TrendLineControl,0,2,2,2");
                    preloadFileValues.Add("Control4=ShiftBarControl,2,2,2,2");

                }
                else
                {
                    // Single-control windows get a 4x4 grid and one control spanning 7 cells each
                    // way, which covers the whole grid because a span past the last row or column
                    // stops there. If the name matches none of the cases below, no Control1 line
                    // is written, the lookup later returns an empty string, and nothing is placed.
                    preloadFileValues.Add("Columns=1;1;1;1;");
                    preloadFileValues.Add("Rows=1;1;1;1;");
                    preloadFileValues.Add("NumberOfControls=1");

                    if (windowName.ToLower().Contains("globalpiewindowsettings"))
                    {

                        preloadFileValues.Add("Control1=GlobalPieControl,0,0,7,7");
                    }
                    else if (windowName.ToLower().Contains("globalwindowpiecontrol"))
                    {

                        preloadFileValues.Add("Control1=GlobalWindowPieControl,0,0,7,7");
                    }
                    else if (windowName.ToLower().Contains("histogramcontrol"))
                    {
                        preloadFileValues.Add("Control1=HistogramControl,0,0,7,7");
                    }
                    else if (windowName.ToLower() == "trendlinecontrolsettings")
                    {
                        preloadFileValues.Add("Control1=TrendLineControl,0,0,7,7");
                    }
                    else if (windowName.ToLower() == "windowtrendlinecontrolsettings")
                    {
                        preloadFileValues.Add("Control1=WindowTrendControl,0,0,7,7");
                    }
                    else if (windowName.ToLower().Contains("shiftbar"))
                    {
                        preloadFileValues.Add("Control1=ShiftBarControl,0,0,7,7");
                    }
                    else if (windowName.ToLower().Contains("modelbaseddoorgraph"))
                    {
                        preloadFileValues.Add("Control1=ModelBasedDoorGraph,0,0,7,7");
                    }
                }
                // Appending to a file that does not exist creates it; the Settings folder must
                // already exist or this throws.
                File.AppendAllLines(PLSPath + @"Settings\" + windowName + ".data", preloadFileValues);
                // The recursion is one level deep: the second call finds the file and reads it
                // through the branch below.
                RefreshUI();
            }
            else //File exists
            {
                // Reads windowName's settings from the instance Settings folder.
                Settings fileSettings = new Settings(new List<string>() { PLSInstanceSettingPath }, windowName);

                // Mode is matched by substring, so a value such as TestAutoGrid turns on all three
                // options below; the Production default turns on none of them.
                string mode = fileSettings.GetSetting<string>("Mode", "Production");

                //Command to refresh UI if it is in test mode
                if(mode.ToLower().Contains("test"))
                {
                    Application.Current?.Dispatcher.Invoke(() => ContextMenu.Items.Add(new MenuItem { Header = "Refresh UI", Command = RefreshUICommand }));

                    if (mode.ToLower().Contains("auto")) //Auto refreshes the UI if there are any changes in the preset files
                    {

                        // Watches every file whose name starts with windowName and raises Changed
                        // on last-write changes only.
                        FileWatcher = new FileSystemWatcher(PLSInstanceSettingPath, windowName + "*");
                        FileWatcher.BeginInit();
                        FileWatcher.EnableRaisingEvents = true;
                        FileWatcher.NotifyFilter = NotifyFilters.LastWrite;

                        FileWatcher.Changed += VisualFileChanged;
                        FileWatcher.EndInit();
                    }
                    // Also sets ShowToolTip, which makes GiveCellsToolTips label every cell below.
                    if(mode.ToLower().Contains("grid") || mode.ToLower().Contains("lines"))
                    {
                        Application.Current?.Dispatcher.Invoke(() => DynamicGridControl.ShowGridLines = true);
                        ShowToolTip = true;
                        
                    }

                

                }

                string columns = fileSettings.GetSetting<string>("Columns", "1;1;1;1;"); //default value just incase no settings were there to fail the whole thing
                string rows = fileSettings.GetSetting<string>("Rows", "1;1;1;1;");
                int controlCount = fileSettings.GetSetting<int>("NumberOfControls", 0);

                // Entries are star weights or the word auto; for example 1;2;auto; trims to
                // 1;2;auto and gives widths 1*, 2* and Auto. Any other entry adds a Column error
                // at its position i and adds no column, so the columns after it shift left by one.
                columns.Trim(';').Split(';').ForEach((c, i) =>
                {
                    double columnWidth;
                    if (Double.TryParse(c, out columnWidth))
                        Application.Current?.Dispatcher.Invoke(() =>
                            DynamicGridControl.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(columnWidth, GridUnitType.Star) })
                        );
                    else if (c.ToLower() == "auto")
                        Application.Current?.Dispatcher.Invoke(() =>
                            DynamicGridControl.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(0, GridUnitType.Auto) })
                        );
                    else
                        AllTheErrors.Add(string.Format("Column {0}", i));
                });

                // Rows follow the same rules: a number is a star height, auto is Auto, and
                // anything else is reported as a Row error.
                rows.Trim(';').Split(';').ForEach((r, i) =>
                {
                    double rowHeight;
                    if (Double.TryParse(r, out rowHeight))
                        Application.Current?.Dispatcher.Invoke(() =>
                            DynamicGridControl.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new System.Windows.GridLength(rowHeight, GridUnitType.Star) })
                        );
                        
                    else if (r.ToLower() == "auto")
                        Application.Current?.Dispatcher.Invoke(() =>
                            DynamicGridControl.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new System.Windows.GridLength(0, GridUnitType.Auto) })
                        );
                    else
                        AllTheErrors.Add(string.Format("Row {0}", i));
                });

                // Called after the definitions exist and before any control is added, so the
                // placeholder blocks come before the controls in the grid's child order and sit
                // beneath them.
                if (ShowToolTip)
                {
                    GiveCellsToolTips();
                }

                // Entries are numbered from 1; a count of 0, the default, places nothing.
                for (int i = 1; i <= controlCount; i++)
                {
                    string controlString = fileSettings.GetSetting<string>(string.Format("Control{0}", i), ""); //will tell control type and dimensions

                    // Fields are type, column, row, column span and row span, then optional extra
                    // data at positions 5 and 6. For example, HistogramControl,2,0,2,2 puts the
                    // control at column 2, row 0, spanning 2 by 2.
                    string[] split = controlString.Split(',');

                    if (split[0] == "DynamicWindow") //have to open a new window
                    {
                        // Needs at least seven fields and show or 1 in the fourth. The second
                        // field becomes the window title and the seventh is passed to
                        // DynamicWindow's constructor; the new window shares this window's
                        // DataContext.
                        if (split.Length >= 7 && (split[3] == "show" || split[3] == "1"))
                        {
                            Settings tempFileSettings = new Settings(new List<string>() { PLSPath }, split[1]);

                            Application.Current?.Dispatcher.Invoke(() =>
                            {
                                DynamicWindow dw = new DynamicWindow(split[6]);
                                dw.Title = split[1];
                                dw.DataContext = this.DataContext;
                                dw.Show();
                            }
                            );
                        }
                    }
                    else if(split.Length > 1) //its a control class
                    {
                        // Lookup tries the name inside PLS.Controls.Summary, then the name as
                        // written, then the assembly named by the text before the first dot,
                        // searched for a type with that full name (Foo.Bar.Chart loads assembly
                        // Foo). Type.GetType with no assembly in the name searches only the
                        // calling assembly and the core library, which the third step goes beyond.
                        Type requestedType = Type.GetType("PLS.Controls.Summary." + split[0]);
                        if(requestedType == null)
                        {
                            requestedType = Type.GetType(split[0]);
                        }
                        if (requestedType == null)
                        {
                            int pos = split[0].IndexOf('.');
                            // Assembly.Load throws if no assembly of that name can be found, and
                            // nothing here catches it.
                            if (pos > 0)
                            {
                                string assemblyName = split[0].Substring(0, pos);
                                requestedType = Assembly.Load(assemblyName).GetTypes().FirstOrDefault(t => t.FullName == split[0]);
                            }
                        }

                        // Only UIElement subclasses are created; anything else, including an
                        // unresolved name, is reported as a UI Element error.
                        // Activator.CreateInstance needs a public parameterless constructor.
                        if (requestedType?.IsSubclassOf(typeof(System.Windows.UIElement)) == true)
                        {
                            Application.Current?.Dispatcher.Invoke(() =>
                            {
                                var instance = (UIElement)Activator.CreateInstance(requestedType);

                                //orient the position of the plot using the grid
                                if (split[1] == "auto")
                                {
                                    Grid.SetRow(instance, 1);
                                    Grid.SetColumn(instance, 0);
                                    Grid.SetColumnSpan(instance, DynamicGridControl.ColumnDefinitions.Count);
                                    Grid.SetRowSpan(instance, DynamicGridControl.RowDefinitions.Count);
                                }
                                else
                                {
                                    int col, row, colSpan, rowSpan;
                                    // Fewer than five fields or any non-integer position records
                                    // the whole entry as an error. The return leaves only this
                                    // lambda, so the instance is dropped and the loop goes on.
                                    if (split.Length < 5 || !int.TryParse(split[1], out col) || !int.TryParse(split[2], out row)
                                        || !int.TryParse(split[3], out colSpan) || !int.TryParse(split[4], out rowSpan))
                                    {
                                        AllTheErrors.Add("UI Element: " + controlString);
                                        return;
                                    }
                                    Grid.SetRow(instance, row);
                                    Grid.SetColumn(instance, col);
                                    Grid.SetColumnSpan(instance, colSpan);
                                    Grid.SetRowSpan(instance, rowSpan);
                                }

                                //All of these are special controls that are in a global container, just have to reference that container and add to the grid
                                #region Special Cases of DynamicGrid
                                if (instance.GetType() == typeof(ModelBasedDoorGraph))
                                {
                                    // The Any check runs before this instance is registered
                                    // further down, so it sees only controls of this type already
                                    // in the shared list; when there are none, the new instance is
                                    // not shown.
                                    if (((MainViewModel)DataContext).MeasurementQueryables.Any(x => x.GetType() == typeof(ModelBasedDoorGraph))) //there is a mbdg control in this global list already
                                    {
                                        //When we load the list here we want to remap the extra xaml stuff
                                        ((ModelBasedDoorGraph)instance).SetUpBigScreen();
                                        DynamicGridControl.Children.Add(instance);

                                    }
                                }
                                if(instance.GetType() == typeof(TrendLineControl))
                                {
                                    if (instance is FrameworkElement element)
                                    {
                                        // The sixth field, when present, is the id handed to the
                                        // view model, so TrendLineControl,0,0,2,2,T1 gives T1.
                                        // Without it a new Guid is used and the id differs on
                                        // every refresh. The same field is also passed to
                                        // ExtraDataHandler below.
                                        string controlId = split.Length > 5 && !string.IsNullOrWhiteSpace(split[5])
                                            ? split[5]
                                            : Guid.NewGuid().ToString();

                                        element.DataContext = new TrendLineControlViewModel((MainViewModel)DataContext, controlId);
                                    }

                                    DynamicGridControl.Children.Add(instance);
                                }

                                if (instance.GetType() == typeof(GlobalPieControl))
                                {
                                    if (instance is FrameworkElement element)
                                    {
                                        string controlId = split.Length > 5 && !string.IsNullOrWhiteSpace(split[5])
                                            ? split[5]
                                            : Guid.NewGuid().ToString();
                                        // Uses the same id rule as the trend line control above.
                                        element.DataContext = new GlobalPieControlViewModel((MainViewModel)DataContext, controlId);
                                    }
                                    DynamicGridControl.Children.Add(instance);
                                }
                                if (instance.GetType() == typeof(WindowTrendControl))
                                {
                                    if (((MainViewModel)DataContext).MeasurementQueryables.Any(x => x.GetType() == typeof(WindowTrendControl))) //there is a window trend control in this global list already
                                    {
                                        ((WindowTrendControl)instance).SetUpBigScreen();
                                        DynamicGridControl.Children.Add(instance);
                                    }
                                }
                                if(instance.GetType() == typeof(GlobalWindowPieControl))
                                {
                                    if (((MainViewModel)DataContext).MeasurementQueryables.Any(x => x.GetType() == typeof(GlobalWindowPieControl))) //there is a window pie control in this global list already
                                    {
                                        DynamicGridControl.Children.Add(instance);
                                    }
                                }

                                #endregion

                                //Just add these directly to the grid
                                if (instance.GetType() == typeof(ManualVinControl) || instance.GetType() ==
                                    typeof(VinByModelButtonsControl) || instance.GetType() == typeof(ActiveVinControl)
                                    || instance.GetType() == typeof(ManualExportControl) || instance.GetType() == typeof(ActiveModelControl) || instance.GetType() == typeof(ActiveBuildNumberControl) ||
                                    instance.GetType() == typeof(DeviceConnectionIconControl) || instance.GetType() == typeof(ServerConnectionIconControl) || instance.GetType() == typeof(SimulateBarcodeScanControl)) 
                                {
                                    DynamicGridControl.Children.Add(instance);
                                }

                                // InModalWindow is set before SetAdditionalWindowProperties runs,
                                // but ParentWindow only after it. Any exception ends the sequence
                                // and is discarded, so the assignments after it may be skipped.
                                if(requestedType?.GetInterfaces().Contains(typeof(PLS.Data.Interfaces.IExtensibleChartUI)) == true)
                                {
                                    try
                                    {
                                        ((PLS.Data.Interfaces.IExtensibleChartUI)instance).InModalWindow = IsModal;
                                        ((PLS.Data.Interfaces.IExtensibleChartUI)instance).SetAdditionalWindowProperties();
                                        ((PLS.Data.Interfaces.IExtensibleChartUI)instance).ParentWindow = this;
                                    } catch { }

                                }

                                // Registers the instance in the main window's MainViewModel list,
                                // which the Any checks above and DynWin_Closing read. The command
                                // handler call is wrapped so a control that throws from it is
                                // still registered and still receives its extra data.
                                if (requestedType?.GetInterfaces().Contains(typeof(IExtensibleUI)) == true)
                                {
                                    ((MainViewModel)((MainWindow)(System.Windows.Application.Current.MainWindow)).DataContext).MeasurementQueryables.Add((IExtensibleUI)instance);

                                    try
                                    {
                                        ((IExtensibleUI)instance).SetCommandHandler( HandleCommand); //Make sure and double check the controls that have this actually implement this method. Otherwise it will fail.
                                    }
                                    catch { }

                                    // Seven or more fields pass both extras; exactly six pass only
                                    // the sixth.
                                    if (split.Length > 6)
                                    {
                                        ((IExtensibleUI)instance).ExtraDataHandler(split[5], split[6]);
                                    } else if (split.Length > 5)
                                    {
                                        ((IExtensibleUI)instance).ExtraDataHandler(split[5]); //options to implement, extradata
                                    }
                                    
                                }
                                ((MainViewModel)DataContext).PieExportMargin = new Thickness(142, 0, 0, 0);
                                ((MainViewModel)DataContext).HistogramExportMargin = new Thickness(20, 0, 0, 0);
                                ((MainViewModel)DataContext).TrendlineExportMargin = new Thickness(20, 0, 0, 0);
                                ((MainViewModel)DataContext).ShiftBarExportMargin= new Thickness(20, 0, 0, 0);

                            });
                        }
                        else
                        {
                            // Reached when no type was found or the type is not a UIElement.
                            AllTheErrors.Add("UI Element: " + split[0]);
                        }
                    }
                }
            }
            // All parse problems from this refresh are shown in one box, one per line.
            if (AllTheErrors.Any())
            {
                System.Windows.MessageBox.Show(string.Join(",\r\n", AllTheErrors), "Unable to parse the following:");
            }
        }

        /// <summary>
        /// Adds a blank, stretched TextBlock to each cell with a one-based (row,column) tooltip, so
        /// hovering shows the cell's position. rowPos and columnPos run one ahead of the zero-based
        /// indices i and j; a 4x4 grid gets 16 blocks, and the bottom-right one reads (4,4).
        /// </summary>
        public void GiveCellsToolTips()
        {


            int rowPos = 1;
            int columnPos = 1;
            for (int i = 0; i < DynamicGridControl.RowDefinitions.Count(); i++)
            {

                for (int j = 0; j < DynamicGridControl.ColumnDefinitions.Count(); j++)
                {
                    TextBlock dummyBlock = new TextBlock();
                    dummyBlock.Text = "       ";
                    dummyBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    dummyBlock.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                    dummyBlock.ToolTip = "(" + rowPos	.ToString() + "," + columnPos.ToString() + ")";


                    Grid.SetRow(dummyBlock, i);
                    Grid.SetColumn(dummyBlock, j);

                    DynamicGridControl.Children.Add(dummyBlock);
                    columnPos += 1;


                }
                columnPos = 1;
                rowPos += 1;
            }

        }

        /// <summary>
        /// These IExtensibleUI members return without acting; the window holds no measurements or
        /// extra data of its own.
        /// </summary>
        public void EmptyMeasurements()
        {
            return;
        }

        public void AddMeasurements(List<Measurement> measurements)
        {
            return;
        }

        public void ExtraDataHandler(string data)
        {
            return;
        }
        /// <summary>
        /// The second value is dropped; only the first is forwarded.
        /// </summary>
        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            ExtraDataHandler(extraData1);
        }
        public string GetName()
        {
            return windowName;
        }

        /// <summary>
        /// FileSystemWatcher raises Changed on a worker thread, so the refresh is marshalled to the
        /// UI thread, where RefreshUI then replaces this watcher. A single save can raise Changed
        /// more than once, and each event causes a refresh.
        /// </summary>
        private void VisualFileChanged(object sender, FileSystemEventArgs e)
        {
            Application.Current?.Dispatcher.Invoke(
                    () =>
                    {
                        RefreshUI();
                    });
        }

        /// <summary>
        /// Further IExtensibleUI members that have no effect on this window.
        /// </summary>
        public void Initialize(string fileName)
        {
            return;
        }

        public void SetCommandHandler(Action<string> command)
        {
            return;
        }

        public void SetCurrentLocation(Location currentLocation)
        {
            return;
        }

        public void SetCurrentModel(Model currentModel)
        {
            return;
        }

        void IExtensibleUI.HandleCommand(string command)
        {
            return;
        }

        /// <summary>
        /// Undoes the constructor's NumDynWindows increment; when the count reaches zero, the pie,
        /// histogram and trend line export margins are set back.
        /// </summary>
        private void DynWin_Closing(object sender, CancelEventArgs e)
        {
            ((MainViewModel)DataContext).CurrentDynamicWindow = "";
            ((MainViewModel)DataContext).NumDynWindows -= 1;
            if (((MainViewModel)DataContext).NumDynWindows == 0)
            {
                ((MainViewModel)DataContext).PieExportMargin = new Thickness(85, 0, 0, 0);
                ((MainViewModel)DataContext).HistogramExportMargin = new Thickness(0, 0, 0, 0);
                ((MainViewModel)DataContext).TrendlineExportMargin= new Thickness(0, 0, 0, 0);
            }
            // Charts flagged InModalWindow are collected first and removed afterwards so the
            // shared list is not changed while it is being enumerated.
            try
            {
                var toBeRemoved = new List<IExtensibleUI>();
                var mainViewModel = (System.Windows.Application.Current.MainWindow as MainWindow)?.DataContext as MainViewModel;
                var measurementQueryables = mainViewModel?.MeasurementQueryables;
                if (measurementQueryables != null)
                {
                    foreach (var obj in measurementQueryables)
                    {
                        var type = obj.GetType();
                        if (type != null && type.GetInterfaces().Contains(typeof(PLS.Data.Interfaces.IExtensibleChartUI)) && ((PLS.Data.Interfaces.IExtensibleChartUI)(UIElement)obj).InModalWindow)
                        {
                            toBeRemoved.Add(obj);
                        }
                    }
                }
                foreach (var obj in toBeRemoved)
                {
                    ((MainViewModel)((MainWindow)(System.Windows.Application.Current.MainWindow)).DataContext).MeasurementQueryables.Remove(obj);
                }
            } catch (Exception ex)
            {
                // After any failure, the first child of DynamicGrid's first child is checked and
                // removed from the shared list if it is a pie, histogram or trend line control;
                // DynamicGrid's first child must be a Grid for the cast to succeed.
                Console.WriteLine(ex.ToString());
                Grid innerGrid = (Grid)DynamicGrid.Children[0];
                if (innerGrid.Children[0].GetType() == typeof(GlobalPieControl))
                {
                    ((MainViewModel)((MainWindow)(System.Windows.Application.Current.MainWindow)).DataContext).MeasurementQueryables.Remove(innerGrid.Children[0] as IExtensibleUI);
                }
                if (innerGrid.Children[0].GetType() == typeof(HistogramControl))
                {
                    ((MainViewModel)((MainWindow)(System.Windows.Application.Current.MainWindow)).DataContext).MeasurementQueryables.Remove((HistogramControl)innerGrid.Children[0]);
                }
                if (innerGrid.Children[0].GetType() == typeof(TrendLineControl))
                {
                    ((MainViewModel)((MainWindow)(System.Windows.Application.Current.MainWindow)).DataContext).MeasurementQueryables.Remove(innerGrid.Children[0] as IExtensibleUI);

                }

            }
        }

        /// <summary>
        /// Kept empty, as is DisableUselessButtons.
        /// </summary>
        public void DisableAllBoxes()
        {
            
        }

        public void DisableUselessButtons()
        {
           
        }
    }
}
