/*
 * Builds a window's layout from a named settings file: grid columns and rows, optional test-mode
 * features, and a numbered list of controls placed at grid positions. RefreshUI does the work. It
 * removes the controls it added last time from the main view model's MeasurementQueryables, clears
 * the grid and menu, and reads Settings. It then sizes the grid and creates each control by
 * reflection through AddLoadedUI, or opens a nested DynamicWindow. The "democontrols" name first
 * writes a fixed layout file. An auto test mode re-runs RefreshUI whenever a matching settings
 * file is written. All parse failures are collected and shown in one message box.
 */
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Gauges;
using CalvoMex.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PLS.Data.Interfaces;
using PLS.Controls.Summary;
using PLS.ViewModels;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.Extensions;
using GalaSoft.MvvmLight.Command;
using PLS.Utils;
using System.IO;
using System.Windows.Input;
using Measurement = CalvoMex.EZAnything.Data.Models.Measurement;


namespace PLS.Controls {
    /// <summary>
    /// Interaction logic for DynamicWindow.xaml
    /// </summary>
    public partial class DynamicWindow : DXWindow, IExtensibleUI, IDynamicWindow {        
        /// <summary>
        /// Folder for all settings files of this startup parameter; RefreshUI reads from it, and
        /// the file watcher watches it.
        /// </summary>
        private readonly string SettingsBaseFilePath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\Settings\";

        /// <summary>
        /// Path of the temporary demo controls file
        /// </summary>
        public string InterfaceDynamicTempPath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\Settings\" + "DemoControlsTemp.data";

        /// <summary>
        /// Path of the demo controls file
        /// </summary>
        public string InterfaceDynamicpath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\Settings\" + "DemoControls.data";
        /// <summary>
        /// Settings file name for this window; GetName also returns it, and the watcher filter uses
        /// it.
        /// </summary>
        private string windowName;
        /// <summary>
        /// Non-null only while the mode contains both "test" and "auto".
        /// </summary>
        private System.IO.FileSystemWatcher FileWatcher;
        /// <summary>
        /// Set by RefreshUI when the mode asks for grid lines; it makes RefreshUI add coordinate
        /// tooltip cells.
        /// </summary>
        private bool tooltips=false;

        /// <summary>
        /// AddLoadedUI passes this value to chart controls. The constructor already builds the
        /// layout, so setting IsModal later only reaches controls created by a later refresh.
        /// </summary>
        private bool isModal;

        /// <summary>
        /// A new command is built on each read; the test-mode "Refresh UI" menu item uses it.
        /// </summary>
        public RelayCommand RefreshUICommand {
            get {
                return new RelayCommand(RefreshUI, false);
            }
        }


        /// <summary>
        /// fileName names the settings file, and the layout is built before the constructor
        /// returns. The ClearUI cast below requires DataContext to already hold a MainViewModel
        /// after InitializeComponent.
        /// </summary>
        public DynamicWindow(string fileName) {
            InitializeComponent();
            PreviewKeyDown += CloseWindowOnEscape;
            ((MainViewModel)DataContext).ClearUI += Deregister;
            windowName = fileName;
            RefreshUI();
        }



        /// <summary> Ensures this deregisters from singleton properly. </summary>
        public void Deregister(object sender, EventArgs e) {
            // Undoes both subscriptions made in the constructor.
            PreviewKeyDown -= CloseWindowOnEscape;
            ((MainViewModel)DataContext).ClearUI -= Deregister;
        }

        /// <summary>
        /// Given to each IExtensibleUI control as its command handler; it does nothing with the
        /// command.
        /// </summary>
        private void HandleCommand(string obj) {
        }

        public void RefreshUI() {
            
            // Collects every entry that fails to parse, so one message box can report them all at
            // the end.
            List<string> AllTheErrors = new List<string>();

            // The controls of the last build leave the main window's list before they are cleared.
            foreach (UIElement child in DynamicGridControl.Children)
            {
                if (child is IExtensibleUI extensible)
                    ((MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext).MeasurementQueryables.Remove(extensible);
            }
            // This also removes the tooltip cells from an earlier grid-lines build.
            DynamicGridControl.Children.Clear();
            DynamicGridControl.ColumnDefinitions.Clear();
            DynamicGridControl.RowDefinitions.Clear();
            ContextMenu.Items.Clear();
            DynamicGridControl.ShowGridLines = false;

            if (FileWatcher != null) {//removes watcher if it exisited already
                FileWatcher.Changed -= VisualFileChanged;
                FileWatcher = null;
            }
            //Create the settings file if it is democontrolls
            Settings settings = null;
            // The demo layout file is rewritten on every refresh; if that fails, settings stays null.
            if (windowName.ToLower() == "democontrols") { 
                if (CreateAndReadInDemoControls()) {
                    // Uses the same DemoControls name as the file that was just written.
                    settings = new Settings(new List<string>() { SettingsBaseFilePath }, "DemoControls");
                }        
            }
            else {
                //Read in all the stuff
                settings = new Settings(new List<string>() { SettingsBaseFilePath }, windowName);
            }
            // Only reached when writing the demo file failed.
            if (settings == null) {
                return;
            }

            // Mode is tested by case-insensitive substrings. For example, "TestAutoGrid" turns on
            // the menu item, the watcher and grid lines, and "Auto" alone (as the demo file
            // writes) turns on none of them, because "test" is required.
            string mode = settings.GetSetting<string>("Mode", "Production");
            if (mode.ToLower().Contains("test")) {
                // If there is no current Application, the menu item is silently not added.
                Application.Current?.Dispatcher.Invoke(() => ContextMenu.Items.Add(
                    new System.Windows.Controls.MenuItem() {
                        Header = "Refresh UI",
                        Command = RefreshUICommand
                    }));
                if (mode.ToLower().Contains("auto")) {
                    // Watches every file in the settings folder whose name starts with windowName,
                    // for example "Main*" for "Main".
                    FileWatcher = new System.IO.FileSystemWatcher(SettingsBaseFilePath, $"{windowName }*");
                    // BeginInit/EndInit group the property changes so the watcher starts with its
                    // final filter and handler.
                    FileWatcher.BeginInit();// Begin initializing.
                    FileWatcher.EnableRaisingEvents = true;
                    FileWatcher.NotifyFilter = System.IO.NotifyFilters.LastWrite;
                    FileWatcher.Changed += VisualFileChanged;
                    FileWatcher.EndInit();
                }
                // Either word turns on both grid lines and the coordinate tooltips.
                if (mode.ToLower().Contains("grid")|| mode.ToLower().Contains("lines")) {
                    Application.Current?.Dispatcher.Invoke(() =>{ return DynamicGridControl.ShowGridLines = true; });
                    tooltips = true;

                }
            }


            // Semicolon lists; the default is four equal star-sized columns and four rows.
            // Trailing semicolons are trimmed first, so "1;1;" gives two entries, not three.
            string ColumnLayout = settings.GetSetting<string>("Columns", "1;1;1;1;");
            string RowLayout = settings.GetSetting<string>("Rows", "1;1;1;1;");
            int numberOfControls = settings.GetSetting<int>("NumberOfControls", 0);

            // A number becomes a star width, "auto" becomes an Auto width, and anything else is
            // recorded by its zero-based index and gets no column. For example, "2;auto;x;" gives
            // 2*, Auto and the error "Column 2"; any later columns shift left by one.
            ColumnLayout.Trim(';').Split(';').ForEach((c, i) => {
                
                if (Double.TryParse(c, out var columnWidth)) {
                    Application.Current?.Dispatcher.Invoke(() =>  DynamicGridControl.ColumnDefinitions.Add( new ColumnDefinition() { Width = new GridLength(columnWidth, GridUnitType.Star) }) );
                }
                else {
                    if (c.ToLower() == "auto") {
                        Application.Current?.Dispatcher.Invoke(() => DynamicGridControl.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) }));
                    }
                    else {
                        AllTheErrors.Add($"Column {i}");
                    }
                }
            });

            // Same rules as the columns, applied to row heights.
            RowLayout.Trim(';').Split(';').ForEach((r, i) => {

                
                if (Double.TryParse(r, out var rowHeight)) {
                    Application.Current?.Dispatcher.Invoke(() => DynamicGridControl.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(rowHeight, GridUnitType.Star) }));
                }
                else {
                    if(r.ToLower() =="auto") {
                        Application.Current?.Dispatcher.Invoke(() => DynamicGridControl.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto)}));
                    }
                    else {
                        AllTheErrors.Add($"Row {i}");
                    }
                }
            });
            // The tooltip cells go in before the controls, so the controls sit above them in the
            // grid.
            if (tooltips) {
                GiveCellsToolTips();
            }
            // Reads Control1 to ControlN. A missing key gives "", which splits to one field and
            // matches neither branch, so it is skipped without an error.
            for (int i = 1; i <= numberOfControls; i++) {
                string control = settings.GetSetting<string>($"Control{i}", "");
                // Fields are type, column, row, columnSpan, rowSpan and an optional extra value.
                var optionArray = control.Split(',');
                // A nested window entry needs at least seven fields: field 1 is the title, field 3
                // must be "show" or "1", and field 6 names the child's settings file.
                if (optionArray[0] == "DynamicWindow") {
                    if (optionArray.Length >= 7 && (optionArray[3] == "show" || optionArray[3] == "1")) {
                        var w = new Settings(new List<string>() { SettingsBaseFilePath }, optionArray[1]);
                        Application.Current?.Dispatcher.Invoke(
                        () => {
                            // Title and DataContext are assigned after the child's constructor has
                            // already built its layout.
                            Window window = new DynamicWindow(optionArray[6]) {
                                Title = optionArray[1],
                            DataContext = DataContext};
                            window.Show();
                        }
                        );
                    }
                }
                else if (optionArray.Length > 4) {
                    // The type is resolved in three steps: first a short name under
                    // PLS.Controls.Summary, then the name exactly as given, then a search of the
                    // assembly named by the text before the first dot. For example, "Foo.Bar.Baz"
                    // loads assembly "Foo" and matches the full name.
                    Type requestedType = Type.GetType("PLS.Controls.Summary." + optionArray[0]);
                    if (requestedType == null) {//Get Fully Qualified Type or Type from Loaded Assemblies
                        requestedType = System.Type.GetType(optionArray[0]);
                    }
                    if (requestedType == null) {
                        int firstDot = optionArray[0].IndexOf('.');
                        if (firstDot > 0) {
                            Type[] types = System.Reflection.Assembly
                            .Load(optionArray[0].Substring(0, firstDot))
                            .GetTypes();
                            requestedType = types.FirstOrDefault(t => t.FullName== optionArray[0]);
                        }
                    }
                    // An entry is accepted only if the type derives from UIElement and fields 1 to
                    // 4 are all integers. Otherwise its type name is reported.
                    if(requestedType?.IsSubclassOf(typeof(UIElement)) == true && optionArray.Skip(1).Take(4).All(f => int.TryParse(f, out _))) {
                        Application.Current?.Dispatcher.Invoke(() => AddLoadedUI(requestedType, optionArray));
                    }
                    else {
                        AllTheErrors.Add("UI Element: " + optionArray[0]);
                    }
                }
            }            
            // Errors are shown one per line, separated by commas.
            if(AllTheErrors.Any()) {
                System.Windows.MessageBox.Show(string.Join(",\r\n", AllTheErrors), "Unable to parse the following:");
            }
        }
      
        /// <summary>
        /// Adds one blank TextBlock per grid cell, with a one-based "(row,column)" tooltip. For
        /// example, grid row 0, column 2 shows "(1,3)".
        /// </summary>
        public void GiveCellsToolTips() {

            int i = 1, j = 1;
            for (int row = 0; row < DynamicGridControl.RowDefinitions.Count; row++) {
                for (int col = 0; col < DynamicGridControl.ColumnDefinitions.Count; col++) {
                    TextBlock dummyBlock = new TextBlock();
                    dummyBlock.Text = "       ";
                    dummyBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
                    dummyBlock.VerticalAlignment = VerticalAlignment.Stretch;
                    dummyBlock.ToolTip = "(" + i.ToString() + "," + j.ToString() + ")";
                    Grid.SetRow(dummyBlock, row);
                    Grid.SetColumn(dummyBlock, col);
                    DynamicGridControl.Children.Add(dummyBlock);
                    j++;
                }
                j = 1;
                i++;
            }
        }

        /// <summary>
        /// Writes the temp file, copies it over DemoControls.data and deletes the temp file.
        /// Returns false only when writing the temp file failed; copy and delete errors are not
        /// caught here.
        /// </summary>
        public bool CreateAndReadInDemoControls() {
            if (this.CreateDynamicTemp()) {
                System.IO.File.Copy(this.InterfaceDynamicTempPath, this.InterfaceDynamicpath, true);
                System.IO.File.Delete(this.InterfaceDynamicTempPath);
                Console.WriteLine("Successfully Created Dynamic Window File");
                return true;
            }
            else {
                Console.Write("Error Creating Dynamic Window File");
                return false;
            }
        }

        /// <summary>
        /// Any old temp file is deleted first, because AppendAllLines would otherwise add to it.
        /// The layout has 11 columns and 3 rows; Control6 spans all 11 columns of row 2, the bottom
        /// row.
        /// </summary>
        public bool CreateDynamicTemp() {

            if (System.IO.File.Exists(InterfaceDynamicTempPath)) {
                System.IO.File.Delete(InterfaceDynamicTempPath);
            }
            try {
                List<string> controlStrings = new List<string>();
                controlStrings.Add($"Columns=1;1;1;1;1;1;1;1;1;1;1;");
                controlStrings.Add("Rows=1;1;1;");
                controlStrings.Add("NumberOfControls=6");
                controlStrings.Add("Control1=FakeScannerControl,0,0,3,1");
                controlStrings.Add("Control2=FakeMeasurementsControl,0,1,3,1");
                controlStrings.Add("Control3=LineSimulationControl,3,0,2,1");
                controlStrings.Add("Control4=DeviceEmulationControl,5,0,3,2");
                controlStrings.Add("Control5=VinByModelButtonsControl,8,0,3,2");
                controlStrings.Add("Control6=SaveMeasurementButtonControl,0,2,11,1");
                controlStrings.Add("Mode=Auto");
                System.IO.File.AppendAllLines(InterfaceDynamicTempPath, controlStrings);
                return true;
            }
            catch (Exception x) {
                Console.WriteLine(x.ToString());
                return false;
            }
        }

        public void EmptyMeasurements() { }

        public void AddMeasurements(List<Measurement> measurements) { }

        public void ExtraDataHandler(string data) { }

        /// <summary>
        /// Only the first value is forwarded; extraData2 is ignored.
        /// </summary>
        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            ExtraDataHandler(extraData1);
        }

        public string GetName() {
            return windowName;
        }

        /// <summary>
        /// Watcher events arrive off the UI thread, so the rebuild is marshalled to the dispatcher.
        /// Each Changed event causes a full rebuild.
        /// </summary>
        private void VisualFileChanged(object sender, System.IO.FileSystemEventArgs e)
        {
            Application.Current?.Dispatcher.Invoke(
            () => {
               
                RefreshUI();
               
            });
        }

        public void Initialize(string fileName) {
        }

        public void SetCommandHandler(Action<string> command) {
        }

        public void SetCurrentLocation(Location currentLocation) {
        }

        public void SetCurrentModel(CalvoMex.EZAnything.Data.Models.Model currentModel) {
        }

        void IExtensibleUI.HandleCommand(string command) {
        }

         /// <summary>
         /// Checking the box saves the window as hidden (false) under its settings name; unchecking
         /// saves it as visible.
         /// </summary>
         private void DynamicWindowInvisible_Checked(object sender, RoutedEventArgs e)
        {
            PLS.Utils.Utility.SaveDynamicWindowVisibility(windowName, false);
        }

        private void DynamicWindowInvisible_Unchecked(object sender, RoutedEventArgs e)
        {
            PLS.Utils.Utility.SaveDynamicWindowVisibility(windowName, true);
        }        

        /// <summary> Should we close the window or call 'ShowDialog'. </summary>
        public bool IsModal { get { return isModal; } set { isModal = value; } }



        /// <summary> Temporarily allows closing window via escape. </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseWindowOnEscape(object sender, KeyEventArgs e) {
            // Any other key passes through untouched.
            if (e.Key == Key.Escape) {
                Close();
            }
        }

        /// <summary> Temporarily allows closing window via in code button press. </summary>
        private void CloseWindow(object sender, RoutedEventArgs e) {
            Close();
        }

        //Interface IDynamicWindow Methods  
        public void DisableAllBoxes() {
        }

        public void DisableUselessButtons() {
        }



        /// <summary> Creates the requested control and places it in the grid. </summary>
        private void AddLoadedUI(Type requestedType, string[] optionArray) {
            // The type needs a public parameterless constructor; the caller has checked that the
            // position fields are integers.
            UIElement c = (UIElement)Activator.CreateInstance(requestedType);
            // Fields 1 to 4 are column, row, column span and row span, in that order.
            Grid.SetColumn(c, int.Parse(optionArray[1]));
            Grid.SetRow(c, int.Parse(optionArray[2]));
            Grid.SetColumnSpan(c, int.Parse(optionArray[3]));
            Grid.SetRowSpan(c, int.Parse(optionArray[4]));
            DynamicGridControl.Children.Add(c);
            // Chart controls get the modal flag, their setup call and this window as parent. Any
            // exception in these steps is swallowed, so a failure part-way leaves the later steps
            // undone.
            if (requestedType?.GetInterfaces().Contains(typeof(IExtensibleChartUI)) == true) {
                try{
                    ((IExtensibleChartUI)c).InModalWindow = IsModal;
                    ((IExtensibleChartUI)c).SetAdditionalWindowProperties();
                    ((IExtensibleChartUI)c).ParentWindow = this;
                }
                catch {}
            }
            //Add to the command communcator now.
            if (requestedType?.GetInterfaces().Contains(typeof(IExtensibleUI)) == true) {
                ((MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext).MeasurementQueryables.Add(((IExtensibleUI)c));

                // Failures when setting the handler are ignored, and the extra data is still
                // passed.
                try {
                    ((IExtensibleUI)c).SetCommandHandler(HandleCommand);
                }
                catch {}
                // The sixth field, when present, is passed to the control as its extra data.
                if (optionArray.Length > 5) {
                    ((IExtensibleUI)c).ExtraDataHandler(optionArray[5]);
                }
            }
        }
    }
}
