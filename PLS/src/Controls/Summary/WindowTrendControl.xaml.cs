/*
 * A WPF user control that plots a down-sampled trend of window-trim measurements for the current
 * model and door in a DevExpress chart, keeping its settings and caches on the shared
 * MainViewModel. The constructor, ExtraDataHandler and SetCurrentModel load the sample counts,
 * scope range and group size. SetCurrentLocation, SetCurrentModel, AddMeasurements and
 * ExtraDataHandler set the redrawGraph flag, then call UpdateData. UpdateData either rebuilds
 * points from stored history, one median point per full group of readings, or appends live device
 * readings, plotting only once a group fills. UpdateGraphVisuals then places the reference line
 * and sizes the Y axis, while the export and full-screen handlers reuse the plotted points and the
 * pending readings.
 */
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using CalvoMex.Data;
using CalvoMex.Debugging;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.DynamicSettings;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data.SettingProfiles.Persistence;
using CalvoMex.EZAnything.Utils;
using Microsoft.Win32;
using PLS.Data.Interfaces;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Diagnostics.Eventing.Reader;

namespace PLS.Controls.Summary {
    public partial class WindowTrendControl : UserControl, IExtensibleUI, IExtensibleChartUI {
        /// <summary>
        /// View model taken from DataContext in the constructor; settings, cached history and
        /// counters are read from and written to it.
        /// </summary>
        MainViewModel mainVM;

        /// <summary>
        /// Settings folder built from the App's StartupParam; as a field initializer it runs before
        /// the constructor, so Application.Current must already be an App here.
        /// </summary>
        private string SettingsBaseFilePath = @"C:\Users\Public\Documents\CalvoMex\" + (Application.Current as App).StartupParam + @"\Settings\";

        /// <summary>
        /// Used both as the title of the full-screen window and as the value stored in
        /// mainVM.CurrentDynamicWindow when that window opens.
        /// </summary>
        private string controlName = "Window Trend Line";

        /// <summary>
        /// When true the legend is shown by UpdateGraphVisuals and the click handlers do not open
        /// another full-screen window.
        /// </summary>
        public bool InModalWindow {
            get { return inModalWindow; }
            set { inModalWindow = value; }
        }
        public Window ParentWindow {
            get { return parentWindow; }
            set { parentWindow = value; }
        }

        /// <summary>
        /// Makes the first UpdateData call clear and redraw the series even when it is called in
        /// incremental mode.
        /// </summary>
        bool first = true;

        /// <summary>
        /// Gate for UpdateData: callers set it before calling, and UpdateData returns at once
        /// unless it is set, clearing it before doing any work.
        /// </summary>
        bool redrawGraph = false;
        public bool firsttime = true;
        Model currentModel = null;
        /// <summary>
        /// While this stays NIL, UpdateGraphVisuals returns before drawing the reference line or
        /// setting the axis.
        /// </summary>
        DoorLocation currentDoor = DoorLocation.NIL;
        /// <summary>
        /// Two-dimensional array of float rows, column 0 an x value and column 1 its y value;
        /// filled in UpdateData from the active profile or the device default.
        /// </summary>
        Array _windowNominals = null;

        /// <summary>
        /// Number of raw readings merged into one plotted point; copied from
        /// mainVM.WindowTrendLineDownSample at the start of every UpdateData.
        /// </summary>
        int DownSampleNumber;
        /// <summary>
        /// Cap on raw readings represented by the series; in incremental mode a new point drops the
        /// oldest once points times group size reaches it.
        /// </summary>
        int TotalMeasNumber;
        /// <summary>
        /// Median tuples (value, VIN, time), one per full group; rebuilt by the full redraw and by
        /// SetUpBigScreen.
        /// </summary>
        List<System.Tuple<double, string, System.DateTime>> DownSampledGroup = new List<System.Tuple<double, string, System.DateTime>>();
        List<double> DownSampledlowest = new List<double>();
        List<double> DownSampledhighest = new List<double>();
        /// <summary>
        /// Count of raw readings still available to the full-screen view; reduced by the group size
        /// for each point dropped or already plotted.
        /// </summary>
        int samplesForBigScreen;


        List<PLSMeasurements> IncomingDownSampled = new List<PLSMeasurements>();

        // This holds our incoming measurements in parallel with the PLS values
        List<Measurement> IncomingDownSampledAuto = new List<Measurement>();

        bool inModalWindow;
        Window parentWindow;

        public WindowTrendControl() {
            InitializeComponent();
            // The cast requires DataContext to already be a MainViewModel once InitializeComponent
            // returns, otherwise the constructor throws.
            mainVM = (MainViewModel)DataContext;
            // Subscribes to ClearUI; Deregister removes this handler again.
            mainVM.ClearUI += Deregister;
            ShowNoActiveModelMessage(mainVM.CurrentModel == null);

            // Gets custom settings text from MainWindow Generic Extra Data
            if (((MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext).WindowTrendLineSamplesNumber == 0) {
                // Runs only while the main window's view model still has a zero sample count, so
                // values already set there are kept. The setting is a comma-separated string,
                // default "100,15".
                try {
                    List<string> FileData = new List<string>();
                    foreach (string line in new Settings(new List<string>() { SettingsBaseFilePath }, "GraphSettings").GetSetting<string>("WindowTrendLineControl", "100,15").Split(',')) {
                        FileData.Add(line);
                    }
                    // A list with fewer than four entries is the older layout, so its first value
                    // is duplicated to serve as both max and shown samples. For "100,15" the list
                    // becomes 100,100,15; index 3 is then missing, the inner catch fires and the
                    // down sample falls back to 10.
                    if (FileData.Count < 4 && FileData.Count != 0) {
                        String firstitem = FileData[0];
                        FileData.Insert(0, firstitem);  // covert old graph sample param to new format until new param is set
                    }
                    // Each value is parsed in its own try, so a missing entry or a non-number only
                    // resets that one setting to its default.
                    try {
                        mainVM.WindowTrendLineMaxSamplesNumber = int.Parse(FileData[0]);  // the number of sample desired on the screen, 0 for unlimited
                    }
                    catch {
                        mainVM.WindowTrendLineMaxSamplesNumber = 100;
                    }
                    try {
                        mainVM.WindowTrendLineSamplesNumber = int.Parse(FileData[1]);  // the number of sample desired on the screen, 0 for unlimited
                    }
                    catch {
                        mainVM.WindowTrendLineSamplesNumber = 100;
                    }
                    try {
                        mainVM.WindowTrendLineScopeRange = int.Parse(FileData[2]);
                    }
                    catch {
                        mainVM.WindowTrendLineScopeRange = 15;
                    }
                    try {
                        mainVM.WindowTrendLineDownSample = int.Parse(FileData[3]);
                    }
                    catch {
                        mainVM.WindowTrendLineDownSample = 10;
                    }
                }
                catch {
                    mainVM.WindowTrendLineMaxSamplesNumber = 100;  // the number of sample desired on the screen, 0 for unlimited
                    mainVM.WindowTrendLineSamplesNumber = 100;  // the number of sample desired on the screen, 0 for unlimited
                    mainVM.WindowTrendLineScopeRange = 15;
                    mainVM.WindowTrendLineDownSample = 10;
                }
                // The full-screen count starts equal to the shown sample count and only grows from
                // there in UpdateData.
                mainVM.WindowTrendLineSamplesNumberForBigScreen = mainVM.WindowTrendLineSamplesNumber;
            }

            if (((MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext).WindowTrendLineSamplesNumber > 0) {
                // A positive count triggers an immediate draw. Without a current location the
                // constructor returns first, leaving currentDoor at NIL and redrawGraph set for
                // the next UpdateData.
                redrawGraph = true;
                currentModel = ((MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext).CurrentModel;
                if (((MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext).CurrentLocation == null) return;
                currentDoor = ((MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext).CurrentLocation.Door;
                chartLegend.Visible = true;
                UpdateData();
            }
        }

        public void AddMeasurements(List<Measurement> _measurementsAsList) {

            // Makes IncomingWindowTrendCount rise by one per call, however many devices are
            // connected.
            bool increasingCount = false;
            if (mainVM.Importing) return;
            try {
                // With currentModel null and an empty list, Last() throws
                // InvalidOperationException; it is logged as a warning and processing continues.
                if (currentModel == null || (_measurementsAsList.Count != 0 && !currentModel.Equals(_measurementsAsList.Last().Model)))
                    currentModel = _measurementsAsList.Last().Model;
            }
            catch (InvalidOperationException e) {
                Logger.Log("No model is chosen", LogType.Warning, e);
            }
            // The count is only considered when at least one reading has a non-zero DisplayValue.
            if (_measurementsAsList.Any(x => x.DisplayValue != 0)) {
                //Summary Page should not show updates where nothing has been measured
                foreach (EZSimpleDevice device in mainVM.PLSConnect.DevicesConnected) {
                    // If no reading in the list is closed and a connected device has GapTolerance
                    // of zero or less, the method returns without counting or redrawing.
                    if ((!_measurementsAsList.Any(x => x.IsClosed)) && device != null && device.GapTolerance <= 0) {
                        return;    // not enough to close
                    }
                    if (!increasingCount) {
                        mainVM.IncomingWindowTrendCount++;  // increase our count by one if we got the trend line to update.
                        increasingCount = true;     // if there are two static devies connected we dont want to double count measurement.
                    }
                }
            }
            // Every path that gets here redraws in incremental mode, which appends the devices'
            // latest readings rather than rebuilding from history.
            redrawGraph = true;
            UpdateData(true);
        }

        /// <summary>
        /// Takes in string to set up the trend line widget as per agreement with home page flyout menu of PLS
        /// </summary>
        /// <param name="_samplesNumberStr">Number of samples we display</param>
        public void ExtraDataHandler(string _samplesNumberStr) {
            // int.Parse throws on a non-numeric string before any state changes. The full-screen
            // count is reset to match the new sample count.
            mainVM.WindowTrendLineSamplesNumber = int.Parse(_samplesNumberStr);
            mainVM.WindowTrendLineSamplesNumberForBigScreen = mainVM.WindowTrendLineSamplesNumber;
            redrawGraph = true;
            currentModel = mainVM.CurrentModel;
            // Without a current location this returns before drawing, but redrawGraph stays set,
            // so the next UpdateData call will draw.
            if (mainVM.CurrentLocation == null) return;
            currentDoor = mainVM.CurrentLocation.Door;
            chartLegend.Visible = true;
            UpdateData();
        }

        /// <summary>
        /// Takes in string to set up the trend line widget as per agreement with home page fly out menu of PLS
        /// </summary>
        /// <param name="_samplesNumberStr">Number of samples we display</param>
        /// <param name="_scopeRangeStr">Number to determine the scope of the trend line (x will make the y scope +/- x)</param>
        public void ExtraDataHandler(string _samplesNumberStr, string _scopeRangeStr = "15") {
            // Only a positive scope range is stored; "0" or a negative value keeps the current
            // range. A call with one argument binds to the one-parameter overload, not to this
            // one.
            if (int.Parse(_scopeRangeStr) > 0) {
                mainVM.WindowTrendLineScopeRange = int.Parse(_scopeRangeStr);
            }
            ExtraDataHandler(_samplesNumberStr);
        }
        
        /// <summary>
        /// Set's up the header the legend for widget in dynamic big screen window
        /// </summary>
        public void SetAdditionalWindowProperties()
        {
            // Shows the legend and the export combo box, which stay hidden in the embedded widget.
            chartLegend.Visibility = Visibility.Visible;
            exportTrendLine.Visibility = Visibility.Visible;
        }

        public void SetCurrentLocation(Location _currentLocation) {
            if (mainVM.Importing) return;
            // The non-short-circuit | evaluates both sides; a redraw happens when the door changed
            // or one is already pending.
            if (!_currentLocation.Door.Equals(currentDoor) | redrawGraph) {
                redrawGraph = true;
                currentDoor = _currentLocation.Door;
                mainVM.LastN_PLSValues_TrendLine = null; // redraw graph here 
                // A location change resets the full-screen count to the shown sample count.
                mainVM.WindowTrendLineSamplesNumberForBigScreen = mainVM.WindowTrendLineSamplesNumber;
                UpdateData();
            }
        }

        public void SetCurrentModel(Model _currentModel) {
            // A different model marks a redraw and drops the cached window history, so UpdateData
            // fetches it again for the new model.
            if (!_currentModel.Equals(currentModel)) {
                redrawGraph = true;
                currentModel = _currentModel;
                mainVM.LastN_PLSValues_WindowTrendLine = null;
            }
            // Settings are reloaded whenever the cached history is null, including right after a
            // model change above.
            if (_currentModel.Equals(currentModel) == true && mainVM.LastN_PLSValues_WindowTrendLine == null ) {
                List<string> FileData = new List<string>();
                foreach (string line in new Settings(new List<string>() { SettingsBaseFilePath }, "GraphSettings").GetSetting<string>("WindowTrendLineControl", "50,15").Split(',')) {
                    FileData.Add(line);
                }
                // Older layout: the first entry is the shown sample count and the second, if
                // present, the scope range. For "50,15" that gives 50 samples and a range of 15,
                // leaving max samples and group size unchanged.
                if (FileData.Count < 4) {
                    mainVM.WindowTrendLineSamplesNumber = int.Parse(FileData[0]);  // the number of sample desired on the screen, 0 for unlimited
                    if (FileData.Count > 1)
                        mainVM.WindowTrendLineScopeRange = int.Parse(FileData[1]);
                } else if (FileData.Count > 1) {
                    // Four-entry layout: max samples, shown samples, scope range, group size.
                    // These parses are unguarded, so a non-number throws out of this method.
                    mainVM.WindowTrendLineMaxSamplesNumber = int.Parse(FileData[0]);
                    mainVM.WindowTrendLineSamplesNumber = int.Parse(FileData[1]);
                    mainVM.WindowTrendLineScopeRange = int.Parse(FileData[2]);
                    mainVM.WindowTrendLineDownSample = int.Parse(FileData[3]);

                } else {
                    mainVM.WindowTrendLineSamplesNumber = 0;
                    mainVM.WindowTrendLineScopeRange = 0;
                    mainVM.WindowTrendLineMaxSamplesNumber = 0;
                    mainVM.WindowTrendLineDownSample = 0;

                }
                // Keeps the full-screen count in step with the newly loaded sample count.
                mainVM.WindowTrendLineSamplesNumberForBigScreen = mainVM.WindowTrendLineSamplesNumber;


                // Settings are already stored at this point; only the redraw is skipped when no
                // location is set.
                if (((MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext).CurrentLocation == null) return;
                redrawGraph = true;
                // The model comes from mainVM.CurrentModel, not from the argument.
                currentModel = mainVM.CurrentModel;
                currentDoor = mainVM.CurrentLocation.Door;
                chartLegend.Visible = true;
                UpdateData();
            }
        }

        /// <summary>
        /// Updates the data held in the graph then calls the graphical updates
        /// </summary>
        
        public void UpdateData(bool update = false) {
            // Returns unless a caller requested a redraw, during an import, or when no model is
            // active; the flag is only cleared after these checks pass.
            if (!redrawGraph) return;
            if (mainVM.Importing) return;
            if (mainVM.CurrentModel == null) return;

            redrawGraph = false;

            // Read on every call, so a changed group size applies from the next redraw on.
            DownSampleNumber = mainVM.WindowTrendLineDownSample;


            //Window
            if (mainVM.LastN_PLSValues_WindowTrendLine == null) {
                // History is fetched only when the cache is empty; later calls reuse it and just
                // refresh TrendReadIn.
                mainVM.LastN_PLSValues_WindowTrendLine = mainVM.GetPLSWindowMeasurements(currentModel, mainVM.WindowTrendLineSamplesNumber);
                mainVM.TrendReadIn = mainVM.LastN_PLSValues_WindowTrendLine.Count();
                samplesForBigScreen = mainVM.TrendReadIn;
            }

            mainVM.TrendReadIn = mainVM.LastN_PLSValues_WindowTrendLine.Count();
            TotalMeasNumber = mainVM.WindowTrendLineMaxSamplesNumber;

            // Get nominals if we have them
            foreach (var sd in mainVM.PLSConnect.DevicesConnected) {
                // For each window-trim device with a non-blank active profile name, the nominals
                // come from that persistent profile's window_Nominals value, or from the device's
                // general default when the profile or setting is missing. With several such
                // devices the last one wins; a blank name leaves the previous nominals in place.
                if (mainVM.CurrentModel != null && mainVM.CurrentLocation != null && sd.Type == DeviceType.WindowTrimOnOutboundConveyor) {

                    String profileName = sd.HasSettingProfiles ? sd.ActiveProfile?.Name : String.Empty;
                    if (!String.IsNullOrWhiteSpace(profileName)) {
                        PersistentProfile profile = mainVM.PLSInstance[DeviceType.WindowTrimOnOutboundConveyor].Where(x => x.Name == profileName).FirstOrDefault();

                        DynamicSetting setting = null;
                        // When profile is null the ?. skips the lookup and setting stays null, so
                        // the default branch below is taken.
                        profile?.Definition.Settings.TryGetValue(DynamicSettingInfo.Key.window_Nominals, out setting);

                        if (profile == null || setting == null) {
                            _windowNominals = (Array)sd.GeneralSettings[DynamicSettingInfo.Key.window_Nominals].Default;

                        }
                        else {
                            _windowNominals = (Array)profile.Definition.Settings[DynamicSettingInfo.Key.window_Nominals].Value;

                        }
                    }
                }
            }


            // Dispatcher.Invoke runs the chart work synchronously on the UI thread, since series
            // points and chart elements belong to it.
            Application.Current.Dispatcher.Invoke(() => {

                // A full redraw, or the very first call, clears every plotted point first;
                // incremental calls keep the existing points.
                if (!update || first) {
                    windowPointLine.Points.Clear();
                    UpdateGraphVisuals();
                    first = false;
                }
                if (currentModel == null && mainVM.CurrentModel != null) currentModel = mainVM.CurrentModel;
                if (currentModel == null) {
                    UpdateGraphVisuals();
                    return;
                }

                chartTitle.Content = currentDoor.ToString() + " Trend Line";
                chartTitle.Foreground = Brushes.White;

                if (mainVM.LastN_PLSValues_WindowTrendLine.Count >= 0) {
                    string pointLabel;
                    // Full rebuild: history is fetched afresh with the current sample count,
                    // ordered oldest first, and cut into consecutive groups of DownSampleNumber
                    // readings, each plotted as its median. With 25 readings and a group of 10,
                    // two points are plotted and 5 readings are left over. With a group size of 0
                    // the count never matches, so nothing is plotted and every reading is left
                    // over.
                    if (!update) {
                        var DownSampled = new List<PLSMeasurements>();
                        var _PLSValues = mainVM.GetPLSWindowMeasurements(currentModel, mainVM.WindowTrendLineSamplesNumber).OrderBy(m => m.TimeStamp);

                        DownSampledGroup.Clear();
                        //implementing simple down sampling (reducing values on screen while keeping the data inside the measurement object
                        foreach (PLSMeasurements plsm in _PLSValues) {        //MORE THAN 2 MEASUREMENTS (in one trimstation we can have more than 1 measurements per PLS transaction)
                            DownSampled.Add(plsm);
                            if (DownSampled.Count() == DownSampleNumber) {
                                var FoundValue = FindMedValue(DownSampled);
                                DownSampledGroup.Add(FoundValue);
                                DownSampled.Clear();
                            }
                        }

                        // Leftover readings that did not fill a group are converted to Measurement
                        // objects. They replace the pending list, so repeated rebuilds do not
                        // add to it again.
                        var newDownSampledAuto = DownSampled.Select(plsm => new Measurement() { Type = mainVM.ConvertToMeasurementType((PLSMeasurementType)plsm.PLSMeasurementType), RawAverageValue = plsm.RawAverageValue, RawValue = plsm.RawAverageValue }).ToList();
                        IncomingDownSampledAuto.Clear();
                        IncomingDownSampledAuto.AddRange(newDownSampledAuto);

                        // Each median is rounded to one decimal, midpoint away from zero (12.25
                        // becomes 12.3).
                        foreach (var SampleGroup in DownSampledGroup) {
                            var yValue = SampleGroup.Item1;
                            yValue = Math.Round(yValue, 1, MidpointRounding.AwayFromZero);
                            // The label format "VIN: <vin> at <time>" is relied on later: removals
                            // rebuild it to find points, and the CSV export splits it on spaces.
                            pointLabel = "VIN: " + SampleGroup.Item2 + " at " + SampleGroup.Item3.ToString();
                            windowPointLine.Points.Add(new SeriesPoint(pointLabel, yValue));
                        }
                    }
                    else {
                        // Incremental mode: each connected device contributes its latest reading;
                        // Last() throws for a device with no measurements.
                        foreach ( EZSimpleDevice device in mainVM.PLSConnect.DevicesConnected) {
                            var _PLSValue = device.Measurements.Last();
                            pointLabel = "VIN: " + _PLSValue.Location.Vehicle.Vin + " at " + _PLSValue.TimeStamp.ToString();

                            // If an earlier closed reading at the same location is lower or equal,
                            // the visuals are refreshed and the rest of the update, including the
                            // remaining devices, is skipped.
                            if (RemovePreviousMeasOfSameVehicle(_PLSValue) == false) {
                                UpdateGraphVisuals();
                                return;
                            }
                            // Readings handed over when the full-screen window opened are adopted
                            // once, when the local pending list is empty. The shared list is then
                            // cleared so they are not added twice.
                            if (mainVM.UnUsedWindowMeasAtTimeOfBigScreenOpen != null && IncomingDownSampledAuto.Count() == 0) {
                                if (mainVM.UnUsedWindowMeasAtTimeOfBigScreenOpen.Count() > 0) {
                                    IncomingDownSampledAuto = new List<Measurement>(mainVM.UnUsedWindowMeasAtTimeOfBigScreenOpen);
                                    mainVM.UnUsedWindowMeasAtTimeOfBigScreenOpen.Clear();
                                }
                            }
                            //creating down sample from measurements currently recieved
                            IncomingDownSampledAuto.Add(_PLSValue);
                            // A full group becomes one point labelled with the newest reading's
                            // VIN and time; unlike the rebuild path, its median value is not
                            // rounded.
                            if (IncomingDownSampledAuto.Count() == DownSampleNumber) {
                                var FoundValue = FindMedValue(IncomingDownSampledAuto);
                                // Keeps the series at TotalMeasNumber raw readings: with a group
                                // of 10 and a cap of 100, a tenth point makes 10 × 10 >= 100, so
                                // the oldest point is dropped first.
                                if (windowPointLine.Points.Count() * DownSampleNumber >= TotalMeasNumber) {
                                    windowPointLine.Points.RemoveAt(0);
                                    samplesForBigScreen -= DownSampleNumber;
                                }
                                windowPointLine.Points.Add(new SeriesPoint(pointLabel, FoundValue.Item1));
                                IncomingDownSampledAuto.Clear();
                                // After plotting, points whose value equals a committed window
                                // reading for the same VIN are removed.
                                RemovePreviousCommitedOfSameVehicle(_PLSValue);
                            }

                            // Raw readings now represented, as points times group size plus
                            // pending readings: 8 points of 10 plus 3 pending gives 83. The
                            // full-screen count only ever grows here.
                            var withAddedMeas = windowPointLine.Points.Count * DownSampleNumber + IncomingDownSampledAuto.Count;
                            if (mainVM.WindowTrendLineSamplesNumberForBigScreen < withAddedMeas) {
                                mainVM.WindowTrendLineSamplesNumberForBigScreen = withAddedMeas;

                            }
                        }
                    }
                    // Reference line and axis range are refreshed after either path.
                    UpdateGraphVisuals();
                }
            });
        }

        /// <summary>
        /// This function takes in measureent that came in on the line to remove duplicates.
        /// </summary>
        /// <param name="k"></param>
        /// <returns></returns>
        public bool RemovePreviousMeasOfSameVehicle(Measurement k) {
            // Compares the new reading against every other reading from all connected devices
            // whose Location compares equal with ==. A lower-or-equal closed match returns false
            // at once with nothing removed. Any other match, higher or still open, is collected
            // for removal.
            var mainVM = (MainViewModel)DataContext;
            var removables = new List<Measurement>();
            double kVal = k.DisplayValue;
            foreach (EZSimpleDevice device in mainVM.PLSConnect.DevicesConnected) {
                foreach (Measurement m in device.Measurements) {
                    // find if trimmer is the same as before
                    if (m.Location == k.Location && m != k) { // found matching location (kind of) but not same measurement
                        if (m.DisplayValue <= kVal) {
                            if (m.IsClosed) {
                                return false;
                            }
                            else {
                                removables.Add(m);
                            }
                        }
                        else {
                            removables.Add(m);
                        }
                    }
                }
            }

            // True with no matches means the caller goes on to use the new reading.
            if (removables.Count <= 0) {
                //no removables found, return true
                return true;
            }

            if (removables.Count != 0) {
                //removing from the downsampling storage
                foreach (var removable in removables) {
                    // Matches still waiting in the pending group are removed and the view model's
                    // trend count is reduced for each.
                    if (IncomingDownSampledAuto.Contains(removable)) {
                        IncomingDownSampledAuto.Remove(removable);
                        mainVM.IncomingWindowTrendCount--;
                    }
                }
                //removing from the plotted points
                foreach (var removable in removables) {
                    List<SeriesPoint> foundPoints = new List<SeriesPoint>();
                    foreach (var Point in windowPointLine.Points) {
                        // Plotted points are found by rebuilding their label from the matched
                        // reading's VIN and timestamp, the same format used when points are added.
                        if (Point.Argument == ("VIN: " + removable.Location.Vehicle.Vin + " at " + removable.TimeStamp.ToString())) {
                            foundPoints.Add(Point);
                        }
                    }
                    // Points are removed after the scan so the series is not modified while it is
                    // being enumerated.
                    foreach (var point in foundPoints) {
                        int index = windowPointLine.Points.IndexOf(point);
                        windowPointLine.Points.RemoveAt(index);
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// This function takes in measurement that was deemed commited to remove it for downsampling storage
        /// </summary>
        /// <param name="k"></param>
        /// <returns></returns>
        public bool RemovePreviousCommitedOfSameVehicle(Measurement k) {
            // Each stored PLS value is cloned, then filtered to the same VIN as the given reading.
            // The method returns true on every path.
            var _PLSValues = new ObservableCollection<PLSMeasurements>(((MainViewModel)DataContext).PLSValues.Select(x => (PLSMeasurements)x.Clone()).ToList()).Where(x => x.Vin == k.Location.Vehicle.Vin).ToList();
            if (_PLSValues.Count == 0) return true;
            if (_PLSValues.Count != 0) {
                List<double> removables = new List<double>();
                List<SeriesPoint> viaValuestoremove = new List<SeriesPoint>();
                List<SeriesPoint> viaValuesLinetoremove = new List<SeriesPoint>();
                foreach (var hit in _PLSValues) {
                    // Only window-trim entries contribute values to remove.
                    if (hit.PLSMeasurementType == (int)PLSMeasurementType.WindowTrimOnOutboundConveyor) {
                        removables.Add(hit.RawAverageValue);
                    }
                }
                foreach (var removable in removables) {
                    //removing from the plotted points
                    foreach (var Point in windowPointLine.Points) {
                        // Points match by exact double equality with the stored raw value, so a
                        // rounded point from the rebuild path matches only a raw value equal to
                        // the rounded one. Duplicates with the same argument and value are
                        // collected once.
                        if (Point.Value == removable) {
                            if (!viaValuestoremove.Any(x => x.NumericalArgument == Point.NumericalArgument && x.Value == Point.Value))
                                viaValuestoremove.Add(Point);
                        }
                    }
                    foreach (var Point in windowPointLine.Points) {
                        if (Point.Value == removable) {
                            if (!viaValuesLinetoremove.Any(x => x.NumericalArgument == Point.NumericalArgument && x.Value == Point.Value))
                                viaValuesLinetoremove.Add(Point);
                        }
                    }
                }
                foreach (var point in viaValuestoremove) {
                    int index = windowPointLine.Points.IndexOf(point);
                    if (windowPointLine.Points.Count() >= index)
                        windowPointLine.Points.RemoveAt(index);
                }
            }

            return true;
        }


        public void UpdateGraphVisuals() {

            // Returns before drawing when the door is NIL or no model is set; the no-model message
            // is updated first in either case.
            ShowNoActiveModelMessage(mainVM.CurrentModel == null);
            if (currentDoor == DoorLocation.NIL) return;
            if (currentModel == null) return;
            if (InModalWindow) {
                chartLegend.Visibility = Visibility.Visible;
            }
            else {
                chartLegend.Visibility = Visibility.Collapsed;
            }

            
            // Without nominals, the reference line sits at the first plotted point's value, or 0
            // for an empty series. Otherwise it is derived from the nominal table.
            double DisplacementLineValue = 0; // average
            if (_windowNominals == null || _windowNominals.Length == 0) {
                if (windowPointLine.Points.Count() > 0)
                    DisplacementLineValue = windowPointLine.Points.First().Value;
            }
            else {
                DisplacementLineValue = CalculateDisplacementLineFromNominals();
            }

            // The constant line belongs to the chart, so it is set on the UI thread.
            Application.Current.Dispatcher.Invoke(() => {
                WindowDisplacementLine.Value = DisplacementLineValue;
                WindowDisplacementLine.Visible = true;
            });

            

            SetAxisYRange(DisplacementLineValue);
            
        }

        /// <summary>
        /// Y range is the highest and lowest plotted values, widened to include the reference line,
        /// plus and minus the scope range, floored at 0.
        /// </summary>
        public void SetAxisYRange(double _displacementLineValue) {
            int _windowTrendLineScopeRange = mainVM.WindowTrendLineScopeRange;
            double highestY = 0;
            double lowestY = 0;

            if (windowPointLine.Points.Count() > 0) {
                try {
                    // Convert.ToInt32 rounds to the nearest integer with ties to even, so 12.5
                    // becomes 12 and 13.5 becomes 14. If conversion throws, the range falls back
                    // to 0 up to the reference line with a margin of 500.
                    highestY = Convert.ToInt32(windowPointLine.Points.Max(p => p.Value));
                    lowestY = Convert.ToInt32(windowPointLine.Points.Min(p => p.Value));
                }
                catch (Exception) {
                    _windowTrendLineScopeRange = 500;
                    highestY = Convert.ToInt32(_displacementLineValue);
                    lowestY = 0;
                }
            }
            // Checks if max or min is outside of displacement line, if it is, use it's value instead of displacement for calculation.
            if (highestY < _displacementLineValue) {
                highestY = _displacementLineValue;
            }
            else if (lowestY > _displacementLineValue) {
                lowestY = _displacementLineValue;
            }

            double maxWScope = highestY + _windowTrendLineScopeRange;
            double minWScope = lowestY - _windowTrendLineScopeRange;
            if (minWScope < 0)
                minWScope = 0;
            Application.Current.Dispatcher.Invoke(() => {
                // Whole and visual ranges are both set, so the visible window matches the full
                // axis.
                INeedAName.AxisY.WholeRange.MinValue = minWScope;
                INeedAName.AxisY.WholeRange.MaxValue = maxWScope;

                INeedAName.AxisY.VisualRange.MinValue = minWScope;
                INeedAName.AxisY.VisualRange.MaxValue = maxWScope;
            });
        }

        public Tuple<double, string, DateTime> FindMedValue(List<Measurement> mesList) {
            // Builds (value, VIN, time) tuples from DisplayValue, sorts them by value and returns
            // the entry at Count/2. Integer division happens before Ceiling, so 10 items give
            // index 5 (the upper middle) and 5 items give index 2. An empty list throws.
            var listOfMeans = new List<Tuple<double, string, DateTime>>();

            foreach (Measurement measurement in mesList) {
                double _displayValue = measurement.DisplayValue;
                listOfMeans.Add(new Tuple<double, string, DateTime>(_displayValue, measurement.Location.Vehicle.Vin, measurement.TimeStamp));
            }
            listOfMeans.Sort((x, y) => x.Item1.CompareTo(y.Item1));
            return listOfMeans[Convert.ToInt32(Math.Ceiling(Convert.ToDouble(mesList.Count() / 2)))];
        }

        public Tuple<double, string, DateTime> FindMedValue(List<PLSMeasurements> mesList) {
            // Same median pick as the Measurement overload, using RawAverageValue and converting
            // the Unix timestamp to a DateTime.
            var listOfMeans = new List<Tuple<double, string, DateTime>>();

            foreach (PLSMeasurements measurement in mesList) {
                double _displayValue = measurement.RawAverageValue;
                listOfMeans.Add(new Tuple<double, string, DateTime>(_displayValue, measurement.Vin, Converter.ConvertUnixToDateTime(measurement.TimeStamp)));
            }
            listOfMeans.Sort((x, y) => x.Item1.CompareTo(y.Item1));
            return listOfMeans[Convert.ToInt32(Math.Ceiling(Convert.ToDouble(mesList.Count() / 2)))];
        }

        public double CalculateDisplacementLineFromNominals() {
            // Returns NaN for a missing or empty table; UpdateGraphVisuals only calls this when
            // the table has rows.
            if (_windowNominals == null || _windowNominals.GetLength(0) == 0)
                return double.NaN;


            // The curve is always evaluated at x = 1. The float casts need the table to hold boxed
            // floats in a two-dimensional array.
            int x = 1; // default
            // Strictly between the first and last x values, the result is linear interpolation
            // between the neighbouring rows. For rows (0,10) and (2,14) the indices are 0 and 1,
            // giving (1-0)*(14-10)/(2-0)+10 = 12.
            if (x > (float)_windowNominals.GetValue(0, 0) && x < (float)_windowNominals.GetValue(_windowNominals.GetLength(0) - 1, 0)) {
                // find next lowest nominal
                int index_ofLowest = FindNextLowestIndex(x, _windowNominals);
                int index_ofHighest = FindNextHighestIndex(x, _windowNominals);

                float result = (x - (float)_windowNominals.GetValue(index_ofLowest, 0)) * ((float)_windowNominals.GetValue(index_ofHighest, 1) - (float)_windowNominals.GetValue(index_ofLowest, 1))
                    / ((float)_windowNominals.GetValue(index_ofHighest, 0) - (float)_windowNominals.GetValue(index_ofLowest, 0)) + (float)_windowNominals.GetValue(index_ofLowest, 1);
                return result;
            }
            else {
                BestFitLine line;
                // Outside the table, a line is fitted to a single edge row: the nearest lower row
                // when 1 is past the end, otherwise the nearest higher row.
                if (x > (float)_windowNominals.GetValue(_windowNominals.GetLength(0) - 1, 0)) {
                    int index_ofLowest = FindNextLowestIndex(x, _windowNominals);
                    line = LineFit((float)_windowNominals.GetValue(index_ofLowest, 0), (float)_windowNominals.GetValue(index_ofLowest, 1));
                }
                else {
                    int index_ofHighest = FindNextHighestIndex(x, _windowNominals);
                    line = LineFit((float)_windowNominals.GetValue(index_ofHighest, 0), (float)_windowNominals.GetValue(index_ofHighest, 1));
                }
                // For a row (2,14), LineFit gives slope 7 and intercept 0, so the result at 1 is
                // 7.
                float result = x * line.Slope + line.Intercept;
                return result;
            }
        }

        /// <summary>
        /// This function is modeled after Binary Search.
        /// Return the index of the element of whose value is next lowest to the given value.
        /// </summary>
        public int FindNextLowestIndex(float number, Array array) {
            // Binary search on column 0, which must be ascending. The midpoint is the floor, since
            // Ceiling is applied after integer division. It stops when the bounds meet or are
            // adjacent and returns the lower one. For x values 0,2,5 and number 1 it returns index
            // 0. A single-row table returns 0.
            int minIndex = 0;
            int maxIndex = array.GetLength(0) - 1;
            int currentIndex = 0;

            while (minIndex < maxIndex) {
                currentIndex = (int)(Math.Ceiling((decimal)((minIndex + maxIndex) / 2)));
                if ((float)array.GetValue(currentIndex, 0) < number) {
                    minIndex = currentIndex;
                }
                else {
                    maxIndex = currentIndex;
                }

                if (minIndex == maxIndex || maxIndex - 1 == minIndex) {
                    return minIndex;
                }
            }
            return minIndex;
        }

        /// <summary>
        /// This function is modeled after Binary Search.
        /// Returns the result index of the element of whose value is next highest to the given value.
        /// </summary>
        public int FindNextHighestIndex(float number, Array array) {
            // Mirror of FindNextLowestIndex that returns the upper bound. For x values 0,2,5 and
            // number 1, index 1 holds 2 > 1, so the bounds become 0 and 1 and it returns 1.
            int minIndex = 0;
            int maxIndex = array.GetLength(0) - 1;
            int currentIndex = 0;

            while (minIndex < maxIndex) {
                currentIndex = (int)(Math.Ceiling((decimal)((minIndex + maxIndex) / 2)));
                if ((float)array.GetValue(currentIndex, 0) > number) {
                    maxIndex = currentIndex;
                }
                else {
                    minIndex = currentIndex;
                }

                if (minIndex == maxIndex || maxIndex - 1 == minIndex) {
                    return maxIndex;
                }
            }
            return maxIndex;
        }
        //Calculation of displacement line
        public struct BestFitLine {
            /// <summary>
            /// Line y = Slope * x + Intercept as produced by LineFit.
            /// </summary>
            public float Slope;
            public float Intercept;
        }
        /// <summary>
        /// Applies least-squares formulas with n fixed at 3 to the sums of one point. These reduce
        /// to slope y/x with intercept 0, so (2,14) gives slope 7. When x is 0 the denominator is
        /// 0, the slope is 0 and the intercept is y/3, so (0,9) gives 3.
        /// </summary>
        public BestFitLine LineFit(float x, float y) {
            //note: x and y are measured outside of PLS and are exact. 
            BestFitLine fit;
            // Least squares method for the best fit line equation
            float xySum = 0, ySum = 0, xSum = 0, x2Sum = 0;

            xySum += x * y;
            xSum += x;
            ySum += y;
            x2Sum += x * x;

            if (3 * x2Sum - xSum * xSum != 0) {
                fit.Slope = (3 * xySum - xSum * ySum) / (3 * x2Sum - xSum * xSum);
            }
            else {
                fit.Slope = 0;
            }

            fit.Intercept = (ySum - fit.Slope * xSum) / 3;

            return fit;
        }

        public void Deregister(object sender, EventArgs e) {
            // Unhooks the ClearUI handler added in the constructor.
            mainVM.ClearUI -= Deregister;
        }

        public void ShowNoActiveModelMessage(bool _showFlag) {
            // Shows the overlay text only when the caller reports that no model is active.
            if (_showFlag) {
                noActiveModelTextBox.Visibility = Visibility.Visible;
            }
            else
                noActiveModelTextBox.Visibility = Visibility.Collapsed;
        }



        #region export
        /// <summary>
        /// Switches the chart and diagram to a light theme and waits one second so the restyle
        /// renders. It then paints the chart through a VisualBrush into a 1000x620 bitmap at 96
        /// DPI, copies that to the clipboard and restores the application theme. As async void, it
        /// returns to its caller at the await.
        /// </summary>
        private async void ExportGraphToClipboard() {
            // Make theme be office light so when it pastes its not dark
            ChartControl chart = trendLineControl;
            ThemeManager.SetThemeName(chart, "Office 2013");
            ThemeManager.SetThemeName(INeedAName, "Office 2013");
            await System.Threading.Tasks.Task.Delay(1000);

            double oldWidth = trendLineControl.Width;
            double oldHeight = trendLineControl.Height;
            double exportWidth = 1000;
            double exportHeight = 620;

            var _renderTargetBitmap = new RenderTargetBitmap((int)Math.Round(exportWidth), (int)Math.Round(exportHeight), 96d, 96d, PixelFormats.Default);
            var _dv = new DrawingVisual();
            using (var _dc = _dv.RenderOpen()) {
                VisualBrush chartVisualBrush = new VisualBrush(chart);
                _dc.DrawRectangle(chartVisualBrush, null, new Rect(new Point(), new Size(exportWidth, exportHeight)));
            }
            _renderTargetBitmap.Render(_dv);
            Clipboard.SetImage(_renderTargetBitmap);

            trendLineControl.Width = oldWidth;
            trendLineControl.Height = oldHeight;

            ThemeManager.SetThemeName(chart, "EZ3D");
            ThemeManager.SetThemeName(INeedAName, "EZ3D");
        }

        /// <summary>
        /// Writes one row per plotted point after a separator hint line ("Sep=;") and a header
        /// line.
        /// </summary>
        public void ExportCSV() {
            // configure save file dialog box
            var dlg = new SaveFileDialog {
                Title = "Export As...",
                Filter = "CSV File (*.csv)|*.csv"
            };
            // Show save file dialog box
            bool? result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true) {
                try {
                    // FileMode.Create overwrites an existing file; FileShare.Read lets other
                    // programs read while it is being written.
                    using (StreamWriter writer = new StreamWriter(new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write, FileShare.Read))) {
                        writer.WriteLine("Sep=;");
                        writer.WriteLine("Vin,Value");
                        foreach (var SeriesPoint in windowPointLine.Points) {
                            // Splitting the label on spaces makes element 1 the VIN; the value
                            // uses the current culture's number format.
                            writer.WriteLine(SeriesPoint.Argument.Split(' ')[1] + ";" + SeriesPoint.Value.ToString());
                        }
                    }

                    Application.Current.Dispatcher.Invoke(delegate {
                        DXMessageBox.Show("Exporting Complete", "Success", MessageBoxButton.OK, MessageBoxImage.Warning);
                    });
                }
                catch (IOException) {
                    Application.Current.Dispatcher.Invoke(() => DXMessageBox.Show("Error writing to file. Please close file if file is open.",
                                "Error Writing To File",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error));
                }
            }
        }

        /// <summary>
        /// Renders the chart as a PNG into memory at 1000x620 with a light theme and axis
        /// navigation off, then opens a print preview of a GraphReport built from that image.
        /// Theme, navigation and size are restored afterwards.
        /// </summary>
        private async void ExportChartPNG() {
            using (var _imageStream = new MemoryStream()) {
                //Only way so far to set to the version with the white background
                var chart = trendLineControl;

                ThemeManager.SetThemeName(chart, "Office 2013");
                ThemeManager.SetThemeName(INeedAName, "Office 2013");

                if (chart.Diagram is XYDiagram2D) {
                    ((XYDiagram2D)chart.Diagram).EnableAxisXNavigation = false;
                    ((XYDiagram2D)chart.Diagram).EnableAxisYNavigation = false;
                }

                double originalWidth = chart.Width;
                double originalHeight = chart.Height;
                chart.Width = 1000;
                chart.Height = 620;
                // The export is queued through BeginInvoke and awaited, so it runs after the size
                // change has been processed.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => chart.ExportToImage(_imageStream, new DevExpress.XtraPrinting.ImageExportOptions(System.Drawing.Imaging.ImageFormat.Png))));

                if (chart.Diagram is XYDiagram2D) {
                    ((XYDiagram2D)chart.Diagram).EnableAxisXNavigation = true;
                    ((XYDiagram2D)chart.Diagram).EnableAxisYNavigation = true;
                }


                // An empty stream means nothing was rendered, so no preview is shown.
                if (_imageStream.Length > 0) {
                    // display print preview
                    var _printTool = new DevExpress.XtraReports.UI.ReportPrintTool(new GraphReport(_imageStream), false);
                    _printTool.Report.CreateDocument(false);

                    _printTool.ShowPreviewDialog();
                }

                ThemeManager.SetThemeName(chart, "EZ3D");
                ThemeManager.SetThemeName(INeedAName, "EZ3D");
                chart.Width = originalWidth;
                chart.Height = originalHeight;
            }
        }

        /// <summary>
        /// Combo box index 0 copies to the clipboard, 1 previews a PNG and 2 writes a CSV. The
        /// async exports return at their first await, so the selection reset below runs while they
        /// continue.
        /// </summary>
        private void ExportGraph(object sender, RoutedEventArgs e) {
            // selecting one of the choices
            if (exportTrendLine.SelectedIndex == 0) {
                ExportGraphToClipboard();
            }

            // exporting as png
            if (exportTrendLine.SelectedIndex == 1) {
                ExportChartPNG();
            }

            // exporting as csv
            if (exportTrendLine.SelectedIndex == 2) {
                ExportCSV();
            }

            // clean up ui for next selection
            exportTrendLine.UnselectAllItems();
            exportTrendLine.Text = "Export graph";
        }
        #endregion

        #region -------------------- Unused Methods --------------------

        public void HandleCommand(string command) {

        }

        public void DisableAllBoxes() {
        }

        public void DisableUselessButtons() {
        }

        public void SetCommandHandler(Action<string> command) {
        }

        public void EmptyMeasurements() {
        }
        #endregion

        #region Events

        private void LoadedHandler(object sender, RoutedEventArgs e) {
            // Noop
        }
        #endregion

        /// <summary>
        /// This function upon touch or mouse up on the window trend line control will open up that control in a full screen modal window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowItInDynamicChartWindow_Click(object sender, TouchEventArgs e) {
            // Already inside the full-screen window, so a touch does not open another one.
            if (InModalWindow) {
                // So that when this view opens back in the full screen window it will calculate and display the rest of the values.
                return;
            }
            else {
                // Turns off the parent's Topmost so the modal window can come to the front. It
                // copies the pending readings to the view model for the new instance to adopt,
                // then opens the window maximized and waits for it to close.
                Application.Current?.Dispatcher.Invoke(() => {
                    if (ParentWindow?.Topmost == true) {
                        ParentWindow.Topmost = false;
                    }
                    mainVM.UnUsedWindowMeasAtTimeOfBigScreenOpen = new List<Measurement>(IncomingDownSampledAuto);

                    mainVM.CurrentDynamicWindow = controlName;
                    var dynamicChartWindow = new DemoControls("TrendLineControlWindowSettings", true) {
                        Title = controlName,
                        WindowState = WindowState.Maximized
                    };
                    dynamicChartWindow.ShowDialog();
                });
            }
        }

        /// <summary>
        /// Sets up all the parameters and previous data of our graph on a full screen window
        /// </summary>
        public void SetUpBigScreen() {
            // Rebuilds the series from the larger history (max samples), using the group size set
            // by the last UpdateData. Leftover readings that do not fill a group are dropped here
            // rather than kept pending.
            var currentVM = (MainViewModel)DataContext;
            if (currentVM.CurrentModel == null) return;

            DownSampledGroup.Clear();
            windowPointLine.Points.Clear();
            // The axis is sized around the model's upper tolerance for the current door rather
            // than the nominal line.
            double displacement = currentModel.UpperTolerance(currentDoor);


            var DownSampled = new List<PLSMeasurements>();
            foreach (PLSMeasurements plsm in currentVM.GetPLSWindowMeasurements(currentModel, currentVM.WindowTrendLineMaxSamplesNumber).OrderBy(m => m.TimeStamp)) {
                DownSampled.Add(plsm);
                if (DownSampled.Count() == DownSampleNumber) {
                    var FoundValue = FindMedValue(DownSampled);
                    DownSampledGroup.Add(FoundValue);
                    DownSampled.Clear();
                }
            }

            //assigning the bigscreen chart
            foreach (var SampleGroup in DownSampledGroup) {
                var yValue = SampleGroup.Item1;
                yValue = Math.Round(yValue, 1, MidpointRounding.AwayFromZero);
                var pointLabel = "VIN: " + SampleGroup.Item2 + " at " + SampleGroup.Item3.ToString();
                windowPointLine.Points.Add(new SeriesPoint(pointLabel, yValue));
            }

            // With a full-screen count of 300 and 25 plotted points of 10 readings each, 50
            // readings remain.
            samplesForBigScreen = currentVM.WindowTrendLineSamplesNumberForBigScreen;
            foreach (var SeriesPoint in windowPointLine.Points) {
                samplesForBigScreen -= DownSampleNumber;
            }

            SetAxisYRange(displacement);

        }

        /// <summary>
        /// Mouse counterpart of the touch handler above, opening the same kind of maximized modal
        /// window with its own settings name.
        /// </summary>
        private void ShowItInDynamicChartWindow_Click(object sender, MouseButtonEventArgs e) {
            if (InModalWindow) {
                // So that when this view opens back in the full screen window it will calculate and display the rest of the values.
                return;
            }
            else {
                Application.Current?.Dispatcher.Invoke(() => {
                    if (ParentWindow?.Topmost == true) {
                        ParentWindow.Topmost = false;
                    }
                    mainVM.UnUsedWindowMeasAtTimeOfBigScreenOpen = new List<Measurement>(IncomingDownSampledAuto);

                    mainVM.CurrentDynamicWindow = controlName;
                    var dynamicChartWindow = new DemoControls("WindowTrendLineControlSettings", true) {
                        Title = controlName,
                        WindowState = WindowState.Maximized
                    };
                    dynamicChartWindow.ShowDialog();
                });
            }
        }


    }
}
