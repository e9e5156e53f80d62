/*
 * Shows, as a pie chart, how the window measurements of recent vehicles split into not measured,
 * pass, warn and fail, along with vehicle and window totals. All state lives on the shared
 * MainViewModel: the counters and the LastN_PLSValues list, which are passed by ref into the
 * helpers. Outside automated sessions, the counts are rebuilt from scratch. GetPLSMeasurements
 * picks the newest record per Vin, CountLedStatesNumber classifies each door, and
 * FindModelAndDoorNumber totals vehicles and doors. In automated sessions the counters are instead
 * bumped per incoming evaluation. The refresh paths finish in UpdateData, which writes the
 * counters into the four pie points and two text blocks.
 */
using DevExpress.Xpf.Charts;
using PLS.Data.Interfaces;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.Data;
using DevExpress.Xpf.Editors;
using System.IO;
using DevExpress.Xpf.Core;
using System.Windows.Media;
using System.Drawing;
using System.Threading.Tasks;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using Point = System.Windows.Point;

using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using Pen = System.Drawing.Pen;

namespace PLS.Controls.Summary
{
    public partial class WindowPieControl : UserControl, IExtensibleUI, IExtensibleChartUI
    {
        #region Properties
        /// <summary>
        /// When true, this instance is the copy hosted inside the maximized dynamic window. It then
        /// skips counting and reloading, and UpdateData shows the legend with a wider label indent.
        /// </summary>
        public bool InModalWindow { get => inModalWindow; set => inModalWindow = value; }
        /// <summary>
        /// Window hosting the control. Its Topmost flag is cleared before the modal copy is opened
        /// over it.
        /// </summary>
        public Window ParentWindow { get => parentWindow; set => parentWindow = value; }
        #endregion

        #region Variables

        private bool inModalWindow = false;
        private Window parentWindow = null;
        /// <summary>
        /// Hides FrameworkElement.DataContext with a typed reference to the shared view model.
        /// Every counter this control reads or writes is a field on that object, so all instances
        /// share the same numbers.
        /// </summary>
        private MainViewModel DataContext;
        /// <summary>
        /// Used both as the dynamic window's title and as the marker stored in
        /// CurrentDynamicWindow.
        /// </summary>
        private string controlName = "% of Windows Within Tolerance";
        private Uri iconUri = new Uri(@"pack://application:,,,/Resources/defaultClientLogo.png", UriKind.RelativeOrAbsolute);

        //Settings
        public int SamplesAtStartup;

        /// <summary>
        /// Settings folder for this running instance, built from the application's StartupParam so
        /// that each instance reads its own GraphSettings.
        /// </summary>
        private string PLSInstanceSettingPath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)App.Current).StartupParam + @"\Settings\";
        #endregion
        /// <summary>
        /// Requires that the main window already exists and that its DataContext is a
        /// MainViewModel; otherwise the cast or the member access throws. Labels start visible and
        /// the legend hidden until UpdateData decides the layout.
        /// </summary>
        public WindowPieControl()
        {
            InitializeComponent();
            DataContext = (MainViewModel)((MainWindow)App.Current.MainWindow).DataContext;
            // This subscription keeps the control referenced by the view model until ClearUI fires
            // and Deregister removes it.
            DataContext.ClearUI += Deregister;
            PieSeries.LabelsVisibility = true;
            chartLegend.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Unsubscribes itself, so the handler runs at most once per subscription and the view
        /// model stops holding this control.
        /// </summary>
        public void Deregister(object sender, EventArgs e)
        {
            DataContext.ClearUI -= Deregister;
        }

        #region Graph Functions


        /// <summary>
        /// Opens a full-screen modal copy of this chart. It runs through the dispatcher so it also
        /// works when raised off the UI thread, and it returns at once inside the modal copy so
        /// windows cannot nest.
        /// </summary>
        private void ShowItInDynamicChartWindow_Click(object sender,EventArgs e)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {


                if (InModalWindow)
                {
                    return;
                }
                // The null-conditional check treats a missing parent window as not topmost.
                if (ParentWindow?.Topmost ?? false)
                {
                    ParentWindow.Topmost = false;
                }

                DataContext.CurrentDynamicWindow = controlName;
                // Built with the pie-settings key; ShowDialog below blocks until the user closes
                // it.
                Window window = new DemoControls("GlobalPieWindowSettings", true)
                {
                    Title = controlName,
                    Icon = BitmapFrame.Create(iconUri),
                    WindowState = WindowState.Maximized,
                    IsModal = true,

                };
                window.ShowDialog();
            });

        }

        /// <summary>
        /// The ref parameters are only read here. Legend and label indent are laid out first, so
        /// they change even when no model is active. With a null CurrentModel it returns before
        /// hiding the no-model text, and the pie keeps its previous values.
        /// </summary>
        void UpdateData(ref int _notFinished, ref int _good, ref int _warning, ref int _outOfTolerance, ref int _models, ref int _doors)
        {
            if (InModalWindow)
            {
                chartLegend.Visibility = Visibility.Visible;
                Label.Indent = 20;
            }
            else
            {
                chartLegend.Visibility = Visibility.Hidden;
                Label.Indent = 5;
            }

            if (DataContext.CurrentModel == null) return;
            noActiveModelTextBox.Visibility = Visibility.Hidden;
            // Points 0 to 3 hold not measured, pass, warn and fail in that order, the same order
            // the CSV export writes them; the series must contain at least four points.
            PieSeries.Points[0].Value = 0;
            PieSeries.Points[1].Value = 0;
            PieSeries.Points[2].Value = 0;
            PieSeries.Points[3].Value = 0;
            PieSeries.Points[0].Value = (double)_notFinished;
            PieSeries.Points[1].Value = (double)_good;
            PieSeries.Points[2].Value = (double)_warning;
            PieSeries.Points[3].Value = (double)_outOfTolerance;
            // Totals are shown as plain integers, e.g. 12 vehicles and 40 windows.
            PieVehiclesValue.Text = _models.ToString();
            PieDoorsValue.Text = _doors.ToString();
            PieSeries.UpdateLayout();

        }

        /// <summary>
        /// In automated sessions, each call adds one evaluation from LastIncoming rather than
        /// reloading anything. Otherwise the recent window is rebuilt from PLSValues and every
        /// count is recomputed.
        /// </summary>
        public void AddMeasurements(List<Measurement> measurements)
        {
            if (DataContext.AutomatedSession)
            {
                //Update the data structures that tracks the number of each led state
                if (!InModalWindow)
                {
                    // Eval values 1, 2 and 3 bump the good, warning and out-of-tolerance counters
                    // respectively. Any other value only bumps the door count below, and the
                    // not-finished counter is never changed on this path.
                    switch ((int)DataContext.LastIncoming.Eval)
                    {
                        case 1://In Warn
                            DataContext.GlobalPieChartGoodSamplesNumber++;
                            break;
                        case 2://In Tol
                            DataContext.GlobalPieChartWarningSamplesNumber++;
                            break;
                        case 3://Out Tol
                            DataContext.GlobalPieChartOutOfToleranceSamplesNumber++;
                            break;
                    }
                    if (!InModalWindow) DataContext.GlobalPieChartDoors++;
                }
                UpdateData(ref DataContext.GlobalPieChartNotFinishedSamplesNumber,
                    ref DataContext.GlobalPieChartGoodSamplesNumber,
                    ref DataContext.GlobalPieChartWarningSamplesNumber,
                    ref DataContext.GlobalPieChartOutOfToleranceSamplesNumber,
                    ref DataContext.GlobalPieChartModels,
                    ref DataContext.GlobalPieChartDoors);
            }

            else
            {
                // LastN_PLSValues must be non-null here, or Count throws a NullReferenceException.
                if (DataContext.LastN_PLSValues.Count != 0)
                {
                    DataContext.LastN_PLSValues.Clear();
                }
                // The cleared list is replaced by a new one holding up to
                // GlobalPieSamplesToGetFromDB vehicles.
                DataContext.LastN_PLSValues = GetPLSMeasurements(DataContext.GlobalPieSamplesToGetFromDB);
                CountLedStatesNumber(DataContext.LastN_PLSValues,
                    ref DataContext.GlobalPieChartNotFinishedSamplesNumber,
                    ref DataContext.GlobalPieChartGoodSamplesNumber,
                    ref DataContext.GlobalPieChartWarningSamplesNumber,
                    ref DataContext.GlobalPieChartOutOfToleranceSamplesNumber);
                FindModelAndDoorNumber(ref DataContext.LastN_PLSValues, ref DataContext.GlobalPieChartModels, ref DataContext.GlobalPieChartDoors);
                //Update the data structures that tracks the number of each led state
                UpdateData(ref DataContext.GlobalPieChartNotFinishedSamplesNumber,
                    ref DataContext.GlobalPieChartGoodSamplesNumber,
                    ref DataContext.GlobalPieChartWarningSamplesNumber,
                    ref DataContext.GlobalPieChartOutOfToleranceSamplesNumber,
                    ref DataContext.GlobalPieChartModels,
                    ref DataContext.GlobalPieChartDoors);

            }
        }

        /// <summary>
        /// This function is an overloaded function for the summary chart to get the number of recent measurements that the chart should show.
        /// </summary>
        /// <param name="_samplesNumberStr">A string with the number of recent measurements that the chart should display.</param>
        public void ExtraDataHandler(string _samplesNumberStr)
        {
            // Only the main control stores the settings. Convert.ToInt32 throws a FormatException
            // for non-numeric text and returns 0 for null. Both the starting count and the fetch
            // count are taken from SamplesAtStartup.
            if (!InModalWindow)
            {
                DataContext.GlobalPieChartSamplesNumber = Convert.ToInt32(_samplesNumberStr);
                DataContext.GlobalPieChartStartingSamples = SamplesAtStartup;
                DataContext.GlobalPieSamplesToGetFromDB = SamplesAtStartup;
                // An existing list is kept as is, even if its size no longer matches the new fetch
                // count.
                if (DataContext.LastN_PLSValues == null && DataContext.GlobalPieChartStartingSamples != 0)
                {
                    DataContext.LastN_PLSValues = GetPLSMeasurements(DataContext.GlobalPieSamplesToGetFromDB);
                }
                //workaround for initial case where no carriers should be displayed.
                if (DataContext.GlobalPieChartStartingSamples == 0)
                {
                    // An empty list makes every counter and total below come out as zero.
                    DataContext.LastN_PLSValues = new List<PLSMeasurements>();
                }
            }
            //Update the data structures that tracks the number of each led state
            CountLedStatesNumber(DataContext.LastN_PLSValues,
                ref DataContext.GlobalPieChartNotFinishedSamplesNumber,
                ref DataContext.GlobalPieChartGoodSamplesNumber,
                ref DataContext.GlobalPieChartWarningSamplesNumber,
                ref DataContext.GlobalPieChartOutOfToleranceSamplesNumber);

            FindModelAndDoorNumber(ref DataContext.LastN_PLSValues,
                ref DataContext.GlobalPieChartModels,
                ref DataContext.GlobalPieChartDoors);

            UpdateData(ref DataContext.GlobalPieChartNotFinishedSamplesNumber,
                        ref DataContext.GlobalPieChartGoodSamplesNumber,
                        ref DataContext.GlobalPieChartWarningSamplesNumber,
                        ref DataContext.GlobalPieChartOutOfToleranceSamplesNumber,
                        ref DataContext.GlobalPieChartModels,
                        ref DataContext.GlobalPieChartDoors);

        }

        /// <summary>
        /// This function is an overloaded function for the summary chart to get the number of recent measurements that the chart should show and the number of measurements that will be shown at startup.
        /// </summary>
        /// <param name="_samplesNumberStr">A string with the number of recent measurements that the chart should display.</param>
        /// <param name="_samplesAtStartUP">A string with the number of recent measurements that the chart should display at startup.</param>
        public void ExtraDataHandler(string _samplesNumberStr, string _samplesAtStartUP = "50")
        {
            // "0" leaves SamplesAtStartup at its previous value. A call with only one argument
            // binds to the single-parameter overload, because C# prefers the candidate that needs
            // no default, so the "50" default applies only when this overload is chosen
            // explicitly.
            if (_samplesAtStartUP == "0")
            {
                _samplesAtStartUP = _samplesNumberStr;
            }
            else
            {
                // For example, "25" sets SamplesAtStartup to 25, which the other overload then
                // copies into the starting and fetch counts.
                SamplesAtStartup = Convert.ToInt32(_samplesAtStartUP);
            }
            ExtraDataHandler(_samplesNumberStr);

        }

        /// <summary>
        /// Handles the logic that changes the view of the chart depending on if The chart was called in a dynamic window or not.
        /// </summary>
        public void SetAdditionalWindowProperties()
        {
            //Set up chart view depending on if it is in a dynamic window or not.
            if (!InModalWindow)
            {

                // UpdateData at the end of this method sets the legend visibility again based on
                // InModalWindow, and that setting is the one that remains.
                chartLegend.Visibility = Visibility.Visible;
                // The settings file is read only while the sample count is still zero, i.e. before
                // ExtraDataHandler has set it. The value is "samples,startup", e.g. "100,50" gives
                // 100 samples with 50 fetched at first, and it defaults to "100".
                if (DataContext.GlobalPieChartSamplesNumber == 0)
                {
                    List<string> lines = new List<string>();
                    List<string> settingsPath = new List<string>();
                    settingsPath.Add(PLSInstanceSettingPath);
                    Settings settings = new Settings(settingsPath, "GraphSettings");
                    foreach (string line in settings.GetSetting<string>("GlobalPieControl", "100").Split(','))
                    {
                        lines.Add(line);
                    }

                    if (lines.Count > 0)
                    {
                        //This means we can already have read details from file.
                        try
                        {
                            // A non-numeric first value falls back to 100 samples.
                            DataContext.GlobalPieChartSamplesNumber = int.Parse(lines[0]);
                        }
                        catch (Exception)
                        {
                            //Default Value
                            DataContext.GlobalPieChartSamplesNumber = 100;
                        }
                        // With a single value such as "100", lines[1] throws
                        // ArgumentOutOfRangeException and the catch makes the starting count equal
                        // to the sample count.
                        try
                        {
                            DataContext.GlobalPieChartStartingSamples = int.Parse(lines[1]);
                            DataContext.GlobalPieSamplesToGetFromDB = DataContext.GlobalPieChartStartingSamples;
                        }
                        catch (Exception)
                        {
                            // In this branch GlobalPieSamplesToGetFromDB keeps whatever value it
                            // already had.
                            DataContext.GlobalPieChartStartingSamples = DataContext.GlobalPieChartSamplesNumber;
                        }


                    }
                    else
                    {
                        DataContext.GlobalPieChartSamplesNumber = 0;
                    }


                }
                //Load data into the LastN_PLSValues List
                DataContext.LastN_PLSValues = GetPLSMeasurements(DataContext.GlobalPieSamplesToGetFromDB);
                // A full recount: CountLedStatesNumber zeroes the four counters before tallying.
                CountLedStatesNumber(DataContext.LastN_PLSValues,
                    ref DataContext.GlobalPieChartNotFinishedSamplesNumber,
                    ref DataContext.GlobalPieChartGoodSamplesNumber,
                    ref DataContext.GlobalPieChartWarningSamplesNumber,
                    ref DataContext.GlobalPieChartOutOfToleranceSamplesNumber);

                // In automated sessions the vehicle and window totals are left as AddMeasurements
                // and SetCurrentModel incremented them.
                if (!DataContext.AutomatedSession)
                {
                    FindModelAndDoorNumber(ref DataContext.LastN_PLSValues, ref DataContext.GlobalPieChartModels, ref DataContext.GlobalPieChartDoors);
                }
            }
            //Update the data structures that tracks the number of each led state
            UpdateData(ref DataContext.GlobalPieChartNotFinishedSamplesNumber,
                          ref DataContext.GlobalPieChartGoodSamplesNumber,
                          ref DataContext.GlobalPieChartWarningSamplesNumber,
                          ref DataContext.GlobalPieChartOutOfToleranceSamplesNumber,
                          ref DataContext.GlobalPieChartModels,
                          ref DataContext.GlobalPieChartDoors);
        }


        /// <summary>
        /// This overloaded function handled the logic that should go when there is a change in the location
        /// </summary>
        /// <param name="currentLocation"></param>
        public void SetCurrentLocation(Location currentLocation)
        {
            // Runs only outside automated sessions. The counts reflect whatever
            // DataContext.PLSValues holds at call time, so the view model must already hold the
            // new location's data.
            if (!DataContext.AutomatedSession)
            {


                if (DataContext.LastN_PLSValues.Count != 0)
                {
                    DataContext.LastN_PLSValues.Clear();
                }
                DataContext.LastN_PLSValues = GetPLSMeasurements(DataContext.GlobalPieSamplesToGetFromDB);
                CountLedStatesNumber(DataContext.LastN_PLSValues,
                    ref DataContext.GlobalPieChartNotFinishedSamplesNumber,
                    ref DataContext.GlobalPieChartGoodSamplesNumber,
                    ref DataContext.GlobalPieChartWarningSamplesNumber,
                    ref DataContext.GlobalPieChartOutOfToleranceSamplesNumber);
                if (!DataContext.AutomatedSession)
                {
                    FindModelAndDoorNumber(ref DataContext.LastN_PLSValues, ref DataContext.GlobalPieChartModels, ref DataContext.GlobalPieChartDoors);
                }

                // The pie is redrawn from the counters that were just recomputed.
                UpdateData(ref DataContext.GlobalPieChartNotFinishedSamplesNumber,
              ref DataContext.GlobalPieChartGoodSamplesNumber,
              ref DataContext.GlobalPieChartWarningSamplesNumber,
              ref DataContext.GlobalPieChartOutOfToleranceSamplesNumber,
              ref DataContext.GlobalPieChartModels,
              ref DataContext.GlobalPieChartDoors);
            }


        }

        /// <summary>
        /// This overloaded function handles the logic that should go when there is a change in the model
        /// </summary>
        /// <param name="currentModel"></param>
        public void SetCurrentModel(Model currentModel)
        {
            // The modal copy does nothing here. Each model change either increments the automated
            // totals or widens the reload window by one vehicle.
            if (!InModalWindow)
            {
                if (DataContext.AutomatedSession)
                {
                    if (!InModalWindow) DataContext.GlobalPieChartModels++;
                    DataContext.GlobalPieChartNotFinishedSamplesNumber = DataContext.GlobalPieChartNotFinishedSamplesNumber;
                    // The starting count grows by one per new model while the list holds fewer
                    // vehicles than the configured sample count.
                    if (DataContext.GlobalPieChartSamplesNumber > DataContext.LastN_PLSValues.Count())
                        DataContext.GlobalPieChartStartingSamples += 1;
                }
                else
                {
                    // Invoke runs the reload synchronously on the UI thread, since it touches
                    // chart elements.
                    Application.Current.Dispatcher.Invoke(() =>
                {


                    if (DataContext.LastN_PLSValues.Count != 0)
                    {
                        DataContext.LastN_PLSValues.Clear();
                    }
                    // The window grows one vehicle per model change until it reaches the sample
                    // count. For example, starting at 50 with a limit of 100, three changes give
                    // 53, and growth stops at 100.
                    if (DataContext.GlobalPieSamplesToGetFromDB < DataContext.GlobalPieChartSamplesNumber)
                    {
                        DataContext.GlobalPieSamplesToGetFromDB += 1;
                    }
                    DataContext.LastN_PLSValues = GetPLSMeasurements(DataContext.GlobalPieSamplesToGetFromDB);
                    CountLedStatesNumber(DataContext.LastN_PLSValues,
                         ref DataContext.GlobalPieChartNotFinishedSamplesNumber,
                         ref DataContext.GlobalPieChartGoodSamplesNumber,
                         ref DataContext.GlobalPieChartWarningSamplesNumber,
                         ref DataContext.GlobalPieChartOutOfToleranceSamplesNumber);


                    FindModelAndDoorNumber(ref DataContext.LastN_PLSValues, ref DataContext.GlobalPieChartModels, ref DataContext.GlobalPieChartDoors);

                    UpdateData(ref DataContext.GlobalPieChartNotFinishedSamplesNumber,
                                   ref DataContext.GlobalPieChartGoodSamplesNumber,
                                   ref DataContext.GlobalPieChartWarningSamplesNumber,
                                   ref DataContext.GlobalPieChartOutOfToleranceSamplesNumber,
                                   ref DataContext.GlobalPieChartModels,
                                   ref DataContext.GlobalPieChartDoors);
                });
                }


            }

        }


        /// <summary>
        /// Turns off pie labels when the chart is under 200 units in either dimension. This handler
        /// only turns labels off, and nothing in it turns them back on.
        /// </summary>
        void CheckHeightWidth(object sender, EventArgs e)
        {
            var w = GlobalWindowPieChartControl.ActualWidth;
            var h = GlobalWindowPieChartControl.ActualHeight;

            if (w < 200 || h < 200)
            {

                PieSeries.LabelsVisibility = false;
            }
        }



        #region helper methods
        /// <summary>
        /// Returns up to _samplesNumber vehicles, newest first, keeping one record per Vin. An
        /// empty PLSValues or a count of 0 yields an empty list.
        /// </summary>
        List<PLSMeasurements> GetPLSMeasurements(int _samplesNumber)
        {
            //Should get up to the earliest to last Vin of the samples chosen
            List<PLSMeasurements> plsValueForPie = new List<PLSMeasurements>();

            List<PLSMeasurements> preFilteredPLSValues = new List<PLSMeasurements>();

            if (DataContext.PLSValues.Count == 0 || _samplesNumber == 0) return plsValueForPie;
            var PLSGroupedByVin = DataContext.PLSValues.GroupBy(m => m.Vin, m => m);

            // The clamp uses the number of records, not distinct Vins. Take copes with a shorter
            // sequence, so fewer distinct Vins just yields fewer results.
            if (_samplesNumber > DataContext.PLSValues.Count)
            {
                _samplesNumber = DataContext.PLSValues.Count;
            }
            // For example, records A@1, A@3, B@2 and C@4 reduce to A@3, B@2 and C@4; asking for 2
            // then returns C@4 and A@3.
            foreach (var Vin in PLSGroupedByVin)
            {
                preFilteredPLSValues.Add(Vin.OrderByDescending(m => m.TimeStamp).FirstOrDefault());
            }
            //Observe that we group by Vin because the user can click a door and the PLS might go to
            //missing door for a short period of time before coming back. This introduces multiple PLS with the same vin
            plsValueForPie.AddRange(preFilteredPLSValues.OrderByDescending(m => m.TimeStamp).Take(_samplesNumber));

            return plsValueForPie;
        }


        /// <summary>
        /// The parameter order is not finished, in tolerance, in warning, out of tolerance; callers
        /// pass the good counter as _inTol and the warning counter as _inWarn. A null list leaves
        /// all four at zero.
        /// </summary>
        public void CountLedStatesNumber(List<PLSMeasurements> _measurements,
            ref int _notFinished, ref int _inTol, ref int _inWarn, ref int _outTol)
        {
            _notFinished = _inWarn = _inTol = _outTol = 0;
            if (_measurements == null) _measurements = new List<PLSMeasurements>();
            foreach (PLSMeasurements meas in _measurements)
            {
                // Null entries and entries without a Vin are skipped, so they add nothing to any
                // count.
                if (meas == null) continue;
                if (meas.Vin == null) continue;
                // A record with no area enabled takes its flags from the model found by its
                // trimmed Vin. This changes the shared measurement object itself, and GetModel
                // must return a non-null model.
                if (!meas.LHFREnabled && !meas.LHRREnabled && !meas.RHFREnabled && !meas.RHRREnabled && !meas.HoodEnabled && !meas.TrunkEnabled)
                {
                    if (DataContext.GetModel(meas.Vin.Trim()).IsLHFRWindowEnabled)
                        meas.LHFREnabled = true;
                    if (DataContext.GetModel(meas.Vin.Trim()).IsLHRRWindowEnabled) meas.LHRREnabled = true;
                    if (DataContext.GetModel(meas.Vin.Trim()).IsRHFRWindowEnabled) meas.RHFREnabled = true;
                    if (DataContext.GetModel(meas.Vin.Trim()).IsRHRRWindowEnabled) meas.RHRREnabled = true;
                    if (DataContext.GetModel(meas.Vin.Trim()).IsHoodWindowEnabled) meas.HoodEnabled = true;
                    if (DataContext.GetModel(meas.Vin.Trim()).IsTrunkWindowEnabled) meas.TrunkEnabled = true;
                }

                meas.SplitPLSMeasurement();
                foreach (var doorMeasurement in meas.SplitPLSMeasurement())
                {
                    // Each split door record is classified separately, so a vehicle with four
                    // windows adds four to the totals.
                    switch (GetPLSMeasurementLedState(doorMeasurement))
                    {
                        case LedState.InWarn:
                            _inWarn++;
                            break;
                        case LedState.InTol:
                            _inTol++;
                            break;
                        case LedState.OutTol:
                            _outTol++;
                            break;
                        // NotFinished and any other LedState value are counted as not measured.
                        default:
                            _notFinished++;
                            break;
                    }
                }



            }
        }

        /// <summary>
        /// Areas are checked in a fixed order: LHFR, LHRR, RHRR, RHFR, hood, trunk. The first area
        /// with a nonzero displacement or evaluation decides the result, so a nonzero displacement
        /// with a zero evaluation yields (LedState)0. With nothing set, the result is NotFinished.
        /// </summary>
        public static LedState GetPLSMeasurementLedState(PLSMeasurements _measurements)
        {
            if (_measurements.LHFRWindowDisplacement != 0 || _measurements.LHFRWindowEval != 0)
                return (LedState)_measurements.LHFRWindowEval;
            else if (_measurements.LHRRWindowDisplacement != 0 || _measurements.LHRRWindowEval != 0)
                return (LedState)_measurements.LHRRWindowEval;
            else if (_measurements.RHRRWindowDisplacement != 0 || _measurements.RHRRWindowEval != 0)
                return (LedState)_measurements.RHRRWindowEval;
            else if (_measurements.RHFRWindowDisplacement != 0 || _measurements.RHFRWindowEval != 0)
                return (LedState)_measurements.RHFRWindowEval;
            else if (_measurements.HoodWindowDisplacement != 0 || _measurements.HoodWindowEval != 0)
                return (LedState)_measurements.HoodWindowEval;
            else if (_measurements.TrunkWindowDisplacement != 0 || _measurements.TrunkWindowEval != 0)
                return (LedState)_measurements.TrunkWindowEval;
            else
                return LedState.NotFinished;
        }

        /// <summary>
        /// Vehicles are the list entries and windows are their split records. For example, three
        /// vehicles splitting into 4, 4 and 2 records give 3 and 10, and a null list gives 0 and 0.
        /// </summary>
        public static void FindModelAndDoorNumber(ref List<PLSMeasurements> _measurements, ref int _models, ref int _doors)
        {
            int modelNum = 0;
            int doorNum = 0;

            foreach (var meas in _measurements ?? new List<PLSMeasurements>())
            {
                ++modelNum;
                meas.SplitPLSMeasurement();
                foreach (var doorMeasurement in meas.SplitPLSMeasurement())
                {
                    ++doorNum;
                }
            }

            // The totals are written once, after the loop, so the shared counters never hold
            // partial sums.
            _models = modelNum;
            _doors = doorNum;
        }


        #endregion


        #endregion

        #region Export Functions
        /// <summary>
        /// Index 0 copies to the clipboard, 1 opens a PNG preview and 2 saves a CSV. The async
        /// exports return at their first await, so the selection reset below runs while they
        /// continue.
        /// </summary>
        private void ExportGraph(object sender, RoutedEventArgs e)
        {
            if (exportPieGraph.SelectedIndex == 0)
            {
                ExportGraphToClipboard();
            }
            if (exportPieGraph.SelectedIndex == 1)
            {
                ExportChartPNG();
            }
            if (exportPieGraph.SelectedIndex == 2)
            {
                ExportCSV();
            }
            // Clearing the selection and restoring the prompt text lets the same export option be
            // picked again.
            exportPieGraph.UnselectAllItems();
            exportPieGraph.Text = "Export graph";

        }

        /// <summary>
        /// Function that exports the values from the current graph as a CSV file.
        /// </summary>
        public void ExportCSV()
        {
            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Export As...",
                Filter = "CSV File (*.csv)|*.csv",

            };

            // ShowDialog returns a nullable bool, and only an explicit true continues.
            if (dlg.ShowDialog() == true)
            {
                try
                {

                    // false means an existing file is overwritten rather than appended to.
                    using (StreamWriter writer = new StreamWriter(dlg.FileName, false))
                    {
                        // This first line declares ';' as the field separator for programs that
                        // read such a hint.
                        writer.WriteLine("Sep=;");
                        writer.WriteLine("# of Vehicles;" + PieVehiclesValue.Text);
                        writer.WriteLine("# of Windows;" + PieDoorsValue.Text);
                        // Values are read from the displayed chart and text blocks, so the file
                        // matches what is on screen without recounting anything.
                        writer.WriteLine("Not Measured;" + PieSeries.Points[0].Value.ToString());
                        writer.WriteLine("Pass;" + PieSeries.Points[1].Value.ToString());
                        writer.WriteLine("Warn;" + PieSeries.Points[2].Value.ToString());
                        writer.WriteLine("Fail;" + PieSeries.Points[3].Value.ToString());
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DXMessageBox.Show("Successfully exported graph as CSV", "Success",
                                     MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    });
                }
                catch (IOException)
                {
                    // Only IOException is handled here, for example when the file is open
                    // elsewhere; any other exception propagates from the click handler.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        return DXMessageBox.Show("Error writing to file. Please close file if file is open.",
                                     "Error Writing To File", MessageBoxButton.OK, MessageBoxImage.Error);
                    });

                }
            }
        }
        /// <summary>
        /// Temporarily switches the chart to the export theme and a 1000 by 620 size, renders it to
        /// PNG in memory, and previews it as a report. The original theme, size and Loaded handler
        /// are restored on success and on failure.
        /// </summary>
        async void ExportChartPNG()
        {
            var originalWidth = this.GlobalWindowPieChartControl.Width;
            var originalHeight = this.GlobalWindowPieChartControl.Height;
            try
            {
                ReportPrintTool printTool;
                using (var s = new MemoryStream())
                {
                    var chart = this.GlobalWindowPieChartControl;
                    ThemeManager.SetThemeName(chart, "Office 2013");
                    // Axis navigation is disabled only when the diagram is an XYDiagram2D; any
                    // other diagram type skips this.
                    var xyDiagram = chart.Diagram as XYDiagram2D;
                    if (xyDiagram != null)
                    {
                        xyDiagram.EnableAxisXNavigation = false;
                        xyDiagram.EnableAxisYNavigation = false;
                    }

                    chart.Width = 1000;
                    chart.Height = 620;
                    // The size-check handler is detached while the chart is resized and exported,
                    // then reattached afterwards.
                    Label.Loaded -= CheckHeightWidth;
                    // Awaiting the dispatcher operation resumes the method only after the export
                    // delegate has written into the stream.
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        chart.ExportToImage(s, new ImageExportOptions(System.Drawing.Imaging.ImageFormat.Png));
                    }));
                    Label.Loaded += CheckHeightWidth;
                    ThemeManager.SetThemeName(chart, "EZ3D");
                    if (xyDiagram != null)
                    {
                        xyDiagram.EnableAxisXNavigation = true;
                        xyDiagram.EnableAxisYNavigation = true;
                    }
                    // The preview opens only when the export wrote bytes. Either way, the chart
                    // size is restored afterwards.
                    if (s.Length > 0)
                    {
                        // Create a report.
                        printTool = new ReportPrintTool(new GraphReport(s));
                        // Passing false builds the report document synchronously before the
                        // preview dialog opens.
                        printTool.Report.CreateDocument(false);
                        // Show a preview window.
                        printTool.ShowPreviewDialog();
                    }
                    // Restore the original size of the chart.
                    chart.Width = originalWidth;
                    chart.Height = originalHeight;
                }
            }
            catch (System.Exception)
            {
                // Removing before adding leaves exactly one subscription, whether the failure came
                // before or after the handler was reattached.
                Label.Loaded -= CheckHeightWidth;
                Label.Loaded += CheckHeightWidth;
                ThemeManager.SetThemeName(this.GlobalWindowPieChartControl, "EZ3D");
                this.GlobalWindowPieChartControl.Width = originalWidth;
                this.GlobalWindowPieChartControl.Height = originalHeight;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DXMessageBox.Show("There was an error exporting your graph to PNG", "PNG Error",
                                 MessageBoxButton.OK, MessageBoxImage.Error);
                });

            }
        }

        /// <summary>
        /// Used to describe how to export the chart as an image and put it into the clipboard
        /// </summary>
        async void ExportGraphToClipboard()
        {
            // Captures the chart through a VisualBrush into a 1000 by 620 bitmap at 96 DPI and
            // places it on the clipboard.
            try
            {
                var chart = this.GlobalWindowPieChartControl;
                ThemeManager.SetThemeName(chart, "Office 2013");
                // The one-second delay gives the theme change time to render before the capture.
                await Task.Delay(1000);

                var originalWidth = chart.Width;
                var originalHeight = chart.Height;
                var width = 1000d;
                var height = 620d;

                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(
                    (int)Math.Round(width), (int)Math.Round(height), 96, 96, PixelFormats.Default);
                DrawingVisual drawingVisual = new DrawingVisual();

                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    VisualBrush visualBrush = new VisualBrush(chart);
                    // The brush stretches the chart to fill the whole rectangle, so the image is
                    // 1000 by 620 whatever the chart's current size.
                    drawingContext.DrawRectangle(visualBrush, null,
                        new System.Windows.Rect(new Point(), new System.Windows.Size(width, height)));

                }

                renderTargetBitmap.Render(drawingVisual);

                // Clipboard.SetImage can throw when the clipboard is busy; the catch below then
                // reports the error.
                System.Windows.Clipboard.SetImage(renderTargetBitmap);
                ThemeManager.SetThemeName(chart, "EZ3D");
                chart.Width = originalWidth;
                chart.Height = originalHeight;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DXMessageBox.Show("Successfully copied graph to clipboard", "Success",
                                 MessageBoxButton.OK, MessageBoxImage.Exclamation);
                });
            }
            catch
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DXMessageBox.Show("There was an error copying graph to clipboard", "Clipboard Error",
                                 MessageBoxButton.OK, MessageBoxImage.Error);
                });

            }
        }
        #endregion Export Functions

        #region Interface Members
        /// <summary>
        /// These interface members do nothing for this chart, so calling them has no effect.
        /// </summary>
        public void DisableAllBoxes()
        {
        }

        public void DisableUselessButtons()
        {
        }

        public void EmptyMeasurements()
        {

        }

        public void SetCommandHandler(Action<string> command)
        {

        }

        public void HandleCommand(string command)
        {

        }
        #endregion Interface Members
    }
}
