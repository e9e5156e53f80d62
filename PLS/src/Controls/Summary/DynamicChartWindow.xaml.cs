/*
 * Builds a WPF window whose grid layout and child controls are read from a per-window ".data"
 * settings file. RefreshUI does all the work: it unregisters and clears the current children,
 * writes a default file if none exists and calls itself again, then reads Mode, Columns, Rows,
 * NumberOfControls and one ControlN entry per control. Each control entry is turned into a
 * UIElement type by reflection, placed in the grid and, if it implements IExtensibleUI, added to
 * the main window view model's MeasurementQueryables. UnregisterControls takes those entries out
 * again on every refresh and when the window closes. Every parse failure is collected and shown
 * together in one message box at the end of RefreshUI.
 */
using CalvoMex.Data;
using CalvoMex.Extensions;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using GalaSoft.MvvmLight.Command;
using PLS.Data.Interfaces;
using PLS.Data.Models;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for DynamicChartWindow.xaml
    /// This lets you dynamically create a window based off a .data file
    /// </summary>
    public partial class DynamicChartWindow : DevExpress.Xpf.Core.DXWindow, IExtensibleUI, IDynamicWindow
    {
        /// <summary>
        /// File stem given at construction; used for the existence check, the settings lookup and
        /// the watcher filter, and returned by GetName.
        /// </summary>
        private string windowName;
        /// <summary>
        /// Only created in a test mode that contains "auto"; RefreshUI detaches and drops it at the
        /// start of every refresh.
        /// </summary>
        private FileSystemWatcher FileWatcher;
        private bool isModal = false;

        /// <summary>
        /// A new command is built on every read; it is bound to the "Refresh UI" context menu item
        /// that RefreshUI adds in test mode.
        /// </summary>
        public RelayCommand RefreshUICommand
        {
            get { return new RelayCommand(() => RefreshUI(), false); }
        }

        /// <summary>
        /// This constructor does not build the layout; only the two-argument overload calls
        /// RefreshUI. The cast assumes DataContext already holds a MainViewModel once
        /// InitializeComponent returns, and NumDynWindows counts open windows until DynWin_Closing
        /// decrements it.
        /// </summary>
        public DynamicChartWindow(string fileName)
        {
            InitializeComponent();
            PreviewKeyDown += new KeyEventHandler(CloseWindowOnEscape);

            windowName = fileName;
            ((MainViewModel)DataContext).NumDynWindows++;
        }

        /// <summary>
        /// IsModal is set before RefreshUI so that chart children receive the right InModalWindow
        /// value when they are created.
        /// </summary>
        public DynamicChartWindow(string fileName, bool _isModal) : this(fileName)
        {
            IsModal = _isModal;
            RefreshUI();
        }

        /// <summary>
        /// Handed to every IExtensibleUI child through SetCommandHandler; commands sent by children
        /// are ignored.
        /// </summary>
        private void HandleCommand(string obj)
        {
            // Don't do anything yet since no commands
        }
        public void RefreshUI()
        {
            List<string> AllTheErrors = new List<string>();
            // Must run before Children.Clear, because UnregisterControls walks the current
            // children to find what to remove from MeasurementQueryables; clearing first would
            // leave stale entries there.
            UnregisterControls();
            DynamicGridControl.Children.Clear();
            DynamicGridControl.ColumnDefinitions.Clear();
            DynamicGridControl.RowDefinitions.Clear();
            ContextMenu.Items.Clear();
            DynamicGridControl.ShowGridLines = false;
            // Detaching the handler keeps the previous watcher from triggering another refresh
            // after this one rebuilds the layout.
            if (FileWatcher != null)
            {
                FileWatcher.Changed -= VisualFileChanged;
                FileWatcher = null;
            }

            // When the file is missing, a default layout is written and RefreshUI runs again. The
            // nested call then takes the else branch and shows its own errors, while this call's
            // error list stays empty.
            if (!File.Exists(CalvoMex.Data.Settings.AppFullPath + "\\Settings\\" + windowName + ".data"))
            {
                List<string> defaults = new List<string>();
                // Four charts in a 4x4 grid, each spanning two columns and two rows. Entry fields
                // are name, column, row, column span, row span, so "HistogramControl,2,0,2,2" sits
                // at column 2, row 0.
                if (windowName.ToLower().Contains("popupwindow"))
                {
                    defaults.Add("Columns=1;1;1;1;");
                    defaults.Add("Rows=1;1;1;1");
                    defaults.Add("NumberOfControls=4");
                    defaults.Add("Control1=GlobalPieControl,0,0,2,2");
                    defaults.Add("Control2=HistogramControl,2,0,2,2");
                    defaults.Add("Control3=TrendLineControl,0,2,2,2");
                    defaults.Add("Control4=ShiftBarControl,2,2,2,2");
                }
                else
                {
                    defaults.Add("Columns=1;1;1;1;");
                    defaults.Add("Rows=1;1;1;1;");
                    defaults.Add("NumberOfControls=1");
                    // One chart spanning 7x7 over the 4x4 grid. If no keyword matches, no Control1
                    // line is written, so the lookup returns "" and that entry is skipped without
                    // an error.
                    if (windowName.ToLower().Contains("globalpie"))
                        defaults.Add("Control1=GlobalPieControl,0,0,7,7");
                    else if (windowName.ToLower().Contains("histogramcontrol"))
                        defaults.Add("Control1=HistogramControl,0,0,7,7");
                    else if (windowName.ToLower().Contains("trendline"))
                        defaults.Add("Control1=TrendLineControl,0,0,7,7");
                    else if (windowName.ToLower().Contains("shiftbar"))
                        defaults.Add("Control1=ShiftBarControl,0,0,7,7");
                    
                }
                File.AppendAllLines(CalvoMex.Data.Settings.AppFullPath + "\\Settings\\" + windowName + ".data", defaults);
                RefreshUI();
            }
            else
            {
                // Create a settings object to put the things in
                Settings localSettings = new Settings(new List<string>() { $@"C:\Users\Public\Documents\CalvoMex\PLS\Settings" }, windowName);

                // Mode is matched by substring: "test" adds the refresh menu item, and only inside
                // test mode do "auto" (file watcher) and "grid" or "lines" (grid lines) apply. For
                // example, "TestAutoGrid" turns on all three.
                string mode = localSettings.GetSetting<string>("Mode", "Production");
                if (mode.ToLower().Contains("test"))
                {
                    // Only get additional popups in test mode
                    System.Windows.Application.Current?.Dispatcher.Invoke(() => ContextMenu.Items.Add(new MenuItem() { Header = "Refresh UI", Command = RefreshUICommand }));
                    if (mode.ToLower().Contains("auto"))
                    {
                        // Set up an auto updater
                        FileWatcher = new FileSystemWatcher(CalvoMex.Data.Settings.AppFullPath.Replace(@"//", @"/"), windowName + "*");
                        FileWatcher.BeginInit();
                        FileWatcher.EnableRaisingEvents = true;
                        FileWatcher.NotifyFilter = NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
                        FileWatcher.Changed += VisualFileChanged;
                        FileWatcher.EndInit();
                    }
                    if (mode.ToLower().Contains("grid") || mode.ToLower().Contains("lines"))
                    {
                        // Show the gridlines
                        System.Windows.Application.Current?.Dispatcher.Invoke(delegate { DynamicGridControl.ShowGridLines = true; });
                    }
                }
                // Find the columns and rows
                string columns = localSettings.GetSetting<string>("Columns", "1;1;1;1;");
                string rows = localSettings.GetSetting<string>("Rows", "1;1;1;1;");

                int count = localSettings.GetSetting<int>("NumberOfControls", 0);
                // Trim(';') drops the trailing separator, so "1;1;1;1;" yields four entries
                // instead of a fifth empty one. A number becomes a star weight and "auto" becomes
                // Auto sizing. Anything else is reported by its index, so "2;auto;x" gives 2*,
                // Auto and an error for the third entry.
                string[] columnStrings = columns.Trim(';').Split(';');
                columnStrings.ForEach((c, i) =>
                {
                    double columnWidth;
                    if (double.TryParse(c, out columnWidth))
                    {
                        System.Windows.Application.Current?.Dispatcher.Invoke(() => DynamicGridControl.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(columnWidth, GridUnitType.Star) }));
                    }
                    else
                    {
                        if (c.ToLower() == "auto")
                            System.Windows.Application.Current?.Dispatcher.Invoke(() => DynamicGridControl.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) }));
                        else
                            AllTheErrors.Add($"Column {i}");
                    }
                });
                // Rows follow the same rules as columns: numbers become star heights, "auto"
                // becomes Auto, and anything else is reported by index.
                string[] rowStrings = rows.Trim(';').Split(';');
                rowStrings.ForEach((r, i) =>
                {
                    double rowHeight;
                    if (double.TryParse(r, out rowHeight))
                    {
                        System.Windows.Application.Current?.Dispatcher.Invoke(() => DynamicGridControl.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeight, GridUnitType.Star) }));
                    }
                    else
                    {
                        if (r.ToLower() == "auto")
                            System.Windows.Application.Current?.Dispatcher.Invoke(() => DynamicGridControl.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) }));
                        else
                            AllTheErrors.Add($"Row {i}");
                    }
                });

                // NumberOfControls defaults to 0, which creates no controls. Entries are read as
                // Control1 up to ControlN, and a missing entry comes back as "".
                for (int ControlNumber = 1; ControlNumber <= count; ControlNumber++)
                {
                    // Break apart all the controls
                    // Format I decided
                    // Control name, Column start, Row start, Column Span, Row Span, extra data1, extra data2
                    string controlAttributes = localSettings.GetSetting<string>($"Control{ControlNumber}", "");

                    string[] options = controlAttributes.Split(',');
                    // If it's a window we do something different than the rest
                    if (options[0] == "DynamicWindow")
                    {
                        // For a DynamicWindow entry, options[1] is the title, options[2] goes to
                        // the DynamicWindow constructor, and the window opens only when there are
                        // at least four fields and options[3] is "show" or "1".
                        if (options.Length >= 4 && (options[3] == "show" || options[3] == "1"))
                        {
                            Settings tempSettings = new Settings(new List<string>() { $@"C:\Users\Public\Documents\CalvoMex\PLS\Settings" }, options[1]);
                            // Create the window and show it.
                            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
                            {
                                // The new window shares this window's DataContext, so it works on
                                // the same MainViewModel.
                                DynamicWindow thisWindow = new DynamicWindow(options[2]);
                                thisWindow.Title = options[1];
                                thisWindow.DataContext = this.DataContext;
                                thisWindow.Show();
                            });

                        }
                    }
                    else if (options.Length > 1)
                    {
                        // Attempt to turn into an actual type using reflection.
                        Type requestedType = Type.GetType("PLS.Controls.Summary." + options[0]);
                        // Entries with only one field, including empty ones, never reach this
                        // point and produce no error. The type is looked up first as
                        // PLS.Controls.Summary plus the name, then by the name as given, and
                        // finally in an assembly named by the text before the first dot. For
                        // example, "Foo.Bar.Baz" loads assembly "Foo" and searches it for that
                        // full name.
                        if (requestedType == null)
                        {
                            requestedType = Type.GetType(options[0]);
                        }
                        if (requestedType == null)
                        {
                            // For the VisualUI elements
                            int i = options[0].IndexOf('.');
                            if (i > 0)
                                requestedType = Assembly.Load(options[0].Substring(0, i)).GetTypes().FirstOrDefault(t => t.FullName == options[0]);
                        }

                        // Only UIElement subclasses are instantiated, and Activator.CreateInstance
                        // needs a public parameterless constructor. An unresolved type or a type
                        // that is not a UIElement is reported at the else branch.
                        if (requestedType?.IsSubclassOf(typeof(System.Windows.UIElement)) ?? false)
                        {
                            // Dispatcher.Invoke is synchronous, so errors added inside this block
                            // are already in AllTheErrors when the final check runs. If there is
                            // no current Application, the block is skipped without any error.
                            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
                            {
                                // Create instance of this class
                                UIElement newElement = (UIElement)Activator.CreateInstance(requestedType);

                                // "auto" in the column field puts the control at row 1, column 0,
                                // spanning every defined column and row. With four rows, for
                                // example, that is row 1 with a row span of 4.
                                if (options[1] == "auto")
                                {
                                    Grid.SetRow(newElement, 1);
                                    Grid.SetColumn(newElement, 0);
                                    Grid.SetColumnSpan(newElement, DynamicGridControl.ColumnDefinitions.Count);
                                    Grid.SetRowSpan(newElement, DynamicGridControl.RowDefinitions.Count);
                                }
                                else
                                {
                                    // Non-auto entries need all four numeric fields. A missing or
                                    // non-numeric field is added to AllTheErrors and the control
                                    // is skipped.
                                    try
                                    {
                                        // The column comes from options[1] and the row from
                                        // options[2], so "TrendLineControl,0,2,2,2" lands at
                                        // column 0, row 2. On a caught exception the element is
                                        // built but never added to the grid.
                                        Grid.SetRow(newElement, int.Parse(options[2]));
                                        Grid.SetColumn(newElement, int.Parse(options[1]));
                                        Grid.SetColumnSpan(newElement, int.Parse(options[3]));
                                        Grid.SetRowSpan(newElement, int.Parse(options[4]));
                                    }
                                    catch (Exception ex) when (ex is FormatException || ex is IndexOutOfRangeException || ex is OverflowException)
                                    {
                                        AllTheErrors.Add("UI Element: " + options[0]);
                                        return;
                                    }
                                }
                                // The control is added to the grid before the interface setup
                                // below, so ParentWindow and the extra data are given to a control
                                // that is already placed.
                                DynamicGridControl.Children.Add(newElement);
                                // InModalWindow is set before SetAdditionalWindowProperties runs.
                                // Any exception from these three calls is swallowed so that one
                                // faulty chart does not stop the rest of the layout.
                                if (requestedType?.GetInterfaces().Contains(typeof(IExtensibleChartUI)) ?? false)
                                {
                                    try
                                    {
                                        ((IExtensibleChartUI)newElement).InModalWindow = IsModal;
                                        ((IExtensibleChartUI)newElement).SetAdditionalWindowProperties();
                                        ((IExtensibleChartUI)newElement).ParentWindow = this;
                                    }
                                    catch { }
                                }
                                // Registration goes to the main window's view model, not to this
                                // window's DataContext; UnregisterControls removes the entry
                                // again. The export margins below are reset after every control
                                // that is added.
                                if (requestedType?.GetInterfaces().Contains(typeof(IExtensibleUI)) ?? false)
                                {
                                    ((MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext).MeasurementQueryables.Add((IExtensibleUI)newElement);
                                    try
                                    {
                                        ((IExtensibleUI)newElement).SetCommandHandler(HandleCommand);
                                    }
                                    catch { }
                                    // Seven or more fields pass both extra values; exactly six
                                    // fields pass only options[5].
                                    if (options.Length > 6)
                                        ((IExtensibleUI)newElement).ExtraDataHandler(options[5], options[6]);
                                    else if (options.Length > 5)
                                        ((IExtensibleUI)newElement).ExtraDataHandler(options[5]);
                                }

                                // Set the export margins back to normal
                                ((MainViewModel)DataContext).PieExportMargin = new Thickness(142, 0, 0, 0);
                                ((MainViewModel)DataContext).HistogramExportMargin = new Thickness(20, 0, 0, 0);
                                ((MainViewModel)DataContext).TrendlineExportMargin = new Thickness(20, 0, 0, 0);
                                ((MainViewModel)DataContext).ShiftBarExportMargin = new Thickness(20, 0, 0, 0);
                            });
                        }
                        else
                        {
                            AllTheErrors.Add("UI Element: " + options[0]);
                        }
                    }

                }
            }
            // Column, row and control failures are joined with a comma and line break into a
            // single dialog.
            if (AllTheErrors.Any())
            {
                MessageBox.Show(string.Join(",\r\n", AllTheErrors), "Unable to parse the following:");
            }
        }

        /// <summary>
        /// Only children that implement IExtensibleUI are removed from MeasurementQueryables,
        /// because RefreshUI registers only those children.
        /// </summary>
        private void UnregisterControls()
        {
            var queryables = ((MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext).MeasurementQueryables;
            foreach (UIElement child in DynamicGridControl.Children)
            {
                if (child is IExtensibleUI extensible)
                    queryables.Remove(extensible);
            }
        }

        /// <summary>
        /// The window keeps no measurements itself; its children get measurements through their own
        /// MeasurementQueryables registration.
        /// </summary>
        public void EmptyMeasurements()
        {
        }

        public void AddMeasurements(List<Measurement> measurements)
        {
        }

        public void ExtraDataHandler(string data)
        {
        }

        /// <summary>
        /// Forwards to the one-argument overload, which does nothing, so the second value is
        /// dropped.
        /// </summary>
        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            ExtraDataHandler(extraData1);
        }

        /// <summary>
        /// Returns the file stem given to the constructor, which is also the settings file name.
        /// </summary>
        public string GetName()
        {
            return windowName;
        }

        /// <summary>
        /// FileSystemWatcher raises events on a worker thread, so the rebuild is moved onto the UI
        /// thread. A single save can raise several Changed events, and each one causes a full
        /// refresh.
        /// </summary>
        private void VisualFileChanged(object sender, FileSystemEventArgs e)
        {
            System.Windows.Application.Current?.Dispatcher.Invoke(() => RefreshUI());
        }

        /// <summary>
        /// No-op; the layout file is fixed by the constructor argument and reloaded through
        /// RefreshUI.
        /// </summary>
        public void Initialize(string fileName)
        {
        }

        /// <summary>
        /// No-op; this window's own commands go to the private HandleCommand, not to a handler
        /// supplied from outside.
        /// </summary>
        public void SetCommandHandler(Action<string> command)
        {
        }

        /// <summary>
        /// No-op; the window does not track a location.
        /// </summary>
        public void SetCurrentLocation(Location currentLocation)
        {
        }

        /// <summary>
        /// No-op; the window does not track a model.
        /// </summary>
        public void SetCurrentModel(Model currentModel)
        {
        }
        /// <summary>
        /// Explicit interface member, separate from the private HandleCommand given to child
        /// controls; it ignores every command.
        /// </summary>
        void IExtensibleUI.HandleCommand(string command)
        {
        }

        private void DynWin_Closing(object sender, CancelEventArgs e)
        {
            // Unregisters the children, then decrements the open-window count. When the last
            // dynamic window closes, the pie margin goes to 85 and the histogram and trend line
            // margins to 0, replacing the 142 and 20 values that RefreshUI sets.
            UnregisterControls();
            ((MainViewModel)DataContext).CurrentDynamicWindow = "";
            ((MainViewModel)DataContext).NumDynWindows--;
            // If this is the last open dynamic window, default the export margins back
            if (((MainViewModel)DataContext).NumDynWindows == 0)
            {
                ((MainViewModel)DataContext).PieExportMargin = new Thickness(85, 0, 0, 0);
                ((MainViewModel)DataContext).HistogramExportMargin = new Thickness(0, 0, 0, 0);
                ((MainViewModel)DataContext).TrendlineExportMargin = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// RefreshUI reads this only when it creates chart children, so a later change affects
        /// existing children only after the next refresh.
        /// </summary>
        public bool IsModal
        {
            get { return isModal; }
            set { isModal = value; }
        }

        /// <summary>
        /// Hooked to PreviewKeyDown, a tunneling event, so Escape closes the window even while a
        /// child control has keyboard focus.
        /// </summary>
        private void CloseWindowOnEscape(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Close raises the window's Closing event, just as pressing Escape does.
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Intentionally empty, like DisableUselessButtons below.
        /// </summary>
        public void DisableAllBoxes()
        {
            // Do nothing, this is just for some other windows that need it.
        }

        public void DisableUselessButtons()
        {
            // Do nothing, this is just for some other windows that need it.
        }
    }
}
