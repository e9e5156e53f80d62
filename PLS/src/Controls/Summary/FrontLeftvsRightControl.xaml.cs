using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Gauges;
using PLS.Data.Interfaces;
using PLS.ViewModels;
using Location = CalvoMex.EZAnything.Data.Models.Location;
using Model = CalvoMex.EZAnything.Data.Models.Model;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for FrontLeftvsRightControl.xaml
    /// </summary>
    public partial class FrontLeftvsRightControl : UserControl, IExtensibleUI, IExtensibleChartUI
    {
        /// <summary>
        /// Range we are on scale
        /// </summary>
        private double Range = 0;

        /// <summary>
        /// Difference between doors
        /// </summary>
        private double Difference;

        /// <summary>
        /// Constructor
        /// </summary>
        public FrontLeftvsRightControl()
        {
            // The main window's view model owns the measurement collection, so this control
            // subscribes to it here and unsubscribes in Deregister when ClearUI is raised.
            InitializeComponent();
            ((MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext).PLSValues.CollectionChanged += OnCollectionChanged;
            ((MainViewModel)DataContext).ClearUI += Deregister;
            if (Range == 0)
            {
                ReCheckSettings();
            }
            // Draws the initial state straight away, so the right notice or gauge shows before any
            // measurement event arrives.
            UpdateData();
        }

        /// <summary>
        /// Removes both subscriptions added in the constructor. Without this, the long-lived view
        /// model keeps calling UpdateData on a control that is no longer shown.
        /// </summary>
        public void Deregister(object sender, EventArgs e)
        {
            ((MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext).PLSValues.CollectionChanged -= OnCollectionChanged;
            ((MainViewModel)DataContext).ClearUI -= Deregister;
        }

        /// <summary>
        /// Sets Range, the tolerance for the current model, from ModelFrontDifValue, which is keyed
        /// by the model's ToString() text. If there is no model, no matching entry, or an entry of
        /// 0, it falls back to 1 in millimetre units and 100 in any other unit.
        /// </summary>
        public void ReCheckSettings()
        {
            double Diff = 0;
            // An empty dictionary or a missing model skips the lookup and leaves Diff at 0, which
            // triggers the unit default below.
            if (((MainViewModel)DataContext).CurrentModel != null && ((MainViewModel)DataContext).ModelFrontDifValue.Count != 0)
            {
                foreach (KeyValuePair<string, double> kvp in ((MainViewModel)DataContext).ModelFrontDifValue)
                {
                    if (kvp.Key == ((MainViewModel)DataContext).CurrentModel.ToString())
                    {
                        Diff = kvp.Value;
                        // Only the first matching key is used.
                        break;
                    }
                }
            }
            // A stored tolerance of 0 is treated the same as a missing one.
            if (Diff == 0)
            {
                if (((MainViewModel)DataContext).Units == UnitsOfMeasurement_Legacy.MM)
                {
                    Diff = 1;
                }
                else
                {
                    Diff = 100;
                }

            }
            Range = Diff;
        }

        /// <summary>
        /// Handles changes to the collection of plsvalues. We don't actually care about the ones that have just happened though.
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="e">Unused</param>
        public void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            // Each change rebuilds the whole view from the latest device state, so the details of
            // the change itself are not needed.
            UpdateData();
        }

        /// <summary>
        /// Updates every bit of data from the last measurements.
        /// </summary>
        public void UpdateData()
        {
            // Collection events can arrive off the UI thread. All control access goes through the
            // dispatcher, and Invoke blocks until the update has run.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // With no connection object, or an empty device list, the "No devices connected"
                // notice is shown in place of the gauge.
                var deviceList = ((MainViewModel)DataContext).PLSConnect?.DevicesConnected;

                //Check if any door sensors are connected
                if (deviceList == null || !deviceList.Any())
                {
                    // Exactly one notice grid or the gauge pair is visible after each pass. Every
                    // branch sets all six grids so no earlier state is left showing.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        gridnoleft.Visibility = Visibility.Collapsed;
                        gridnoright.Visibility = Visibility.Collapsed;
                        gridnomodel.Visibility = Visibility.Visible;
                        gridGauge.Visibility = Visibility.Collapsed;
                        gridBackGauge.Visibility = Visibility.Collapsed;
                        gridnorightorleft.Visibility = Visibility.Collapsed;
                    }));
                    return;
                }

                // Each variable keeps the first non-null door reading found across the devices,
                // taken in device list order.
                Measurement lmeas = null;
                Measurement rmeas = null;
                //Make sure we check through every device to make sure we are getting the most recent measurement.
                foreach (CalvoMex.EZAnything.EZSimpleDevice tb in deviceList)
                {
                    // Devices with no current vehicle measurements are skipped and do not clear a
                    // value found earlier.
                    if (tb.CurVehicleMeasurements != null && tb.CurVehicleMeasurements.Count > 0)
                    {
                        // LastOrDefault takes the latest reading for that door within one device,
                        // or null if the device has none.
                        var m = tb.CurVehicleMeasurements.Where(x => x.Location.Door == DoorLocation.LeftFront).LastOrDefault();
                        var n = tb.CurVehicleMeasurements.Where(x => x.Location.Door == DoorLocation.RightFront).LastOrDefault();

                        if (lmeas == null)
                        {
                            lmeas = m;
                        }

                        if (rmeas == null)
                        {
                            rmeas = n;
                        }

                    }
                }

                //We do not have both front doors that we need to graph so let the user know by hiding the graph
                if (lmeas == null || rmeas == null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        gridnoleft.Visibility = Visibility.Collapsed;
                        gridnoright.Visibility = Visibility.Collapsed;
                        gridnomodel.Visibility = Visibility.Collapsed;
                        gridGauge.Visibility = Visibility.Collapsed;
                        gridBackGauge.Visibility = Visibility.Collapsed;
                        gridnorightorleft.Visibility = Visibility.Visible;
                    }));
                    return;
                }

                // A reading that exists but has no verdict yet gets the same notice as a missing
                // one.
                if (lmeas.Verdict == Verdict.None || rmeas.Verdict == Verdict.None)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        gridnoleft.Visibility = Visibility.Collapsed;
                        gridnoright.Visibility = Visibility.Collapsed;
                        gridnomodel.Visibility = Visibility.Collapsed;
                        gridGauge.Visibility = Visibility.Collapsed;
                        gridBackGauge.Visibility = Visibility.Collapsed;
                        gridnorightorleft.Visibility = Visibility.Visible;
                    }));
                    return;
                }

                // Both readings are present and judged, so the gauge and its labels are shown
                // before the needle is set.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    gridnoleft.Visibility = Visibility.Collapsed;
                    gridnoright.Visibility = Visibility.Collapsed;
                    gridnomodel.Visibility = Visibility.Collapsed;
                    gridnorightorleft.Visibility = Visibility.Collapsed;
                    gridGauge.Visibility = Visibility.Visible;
                    gridBackGauge.Visibility = Visibility.Visible;
                }));

                var left = GetMeasurementValue(lmeas, ((MainViewModel)DataContext).LHFRSummaryMeasurement);
                var right = GetMeasurementValue(rmeas, ((MainViewModel)DataContext).RHFRSummaryMeasurement);
                // The needle shows the first value minus the second. For example, 105.0 and 103.5
                // give 1.5.
                Difference = MathThoseDoors(left, right);

                SetUpGraph();
            }));
        }

        /// <summary>
        /// Checks for a non-zero average value from the measurement and the summary measurement.
        /// Falls back to the raw value only if the averages are zero.
        /// </summary>
        /// <param name="measurement">The front measurement</param>
        /// <param name="summaryMeasurement">The sumamry measurement to check for questionable data</param>
        /// <returns>The measurement value to be used</returns>
        private double GetMeasurementValue(Measurement measurement, Measurement summaryMeasurement)
        {
            // A summary measurement is used only when it exists, has a verdict and has a non-zero
            // average.
            var hasSummaryAverage = summaryMeasurement != null
                && summaryMeasurement.Verdict != CalvoMex.EZAnything.Data.Verdict.None
                && summaryMeasurement.RawAverageValue != 0;

            // The order of preference is the summary average, then the reading's own average, then
            // the raw value converted to the current unit. A genuine average of exactly 0 is
            // treated as absent and falls through to the next source.
            return hasSummaryAverage
                ? summaryMeasurement.RawAverageValue
                : measurement.RawAverageValue != 0
                    ? measurement.RawAverageValue
                    : ((MainViewModel)DataContext).ConvertToUnit(measurement.RawValue, measurement.Type, measurement.Radius);
        }

        /// <summary>
        /// Does the super authentic magic required to make it show up correctly
        /// </summary>
        public void SetUpGraph()
        {
            // The scale spans twice the tolerance on each side of zero. With Range 100 it runs
            // from -200 to 200, so a difference of up to two tolerances stays on the dial.
            arcscale.StartValue = -Range * 2;
            arcscale.EndValue = Range * 2;

            CreateAndClearRangeBars();

            CreateAndSetNeedle();
        }

        /// <summary>
        /// Handles the creation of range bars
        /// </summary>
        public void CreateAndClearRangeBars()
        {
            // Clearing first replaces the five bars declared in XAML and the bars from any earlier
            // pass, so repeated updates do not stack bars.
            arcscale.RangeBars.Clear();

            // Red band from -2×Range to -Range. With Range 100 this is -200 to -100.
            ArcScaleRangeBar Negative = new ArcScaleRangeBar();
            Negative.AnchorValue = -Range * 2;
            Negative.Value = 0 - Range;
            Negative.Options = new ArcScaleRangeBarOptions()
            {
                Thickness = 300,
                Offset = -200,
            };
            Negative.Presentation = new DefaultArcScaleRangeBarPresentation()
            {
                Fill = new System.Windows.Media.RadialGradientBrush()
                {
                    GradientOrigin = new System.Windows.Point(0.5, 0.5),
                    Center = new System.Windows.Point(0.5, 0.5),
                    RadiusX = 0.7,
                    RadiusY = 0.7,
                    GradientStops = new System.Windows.Media.GradientStopCollection()
                   {
                        new System.Windows.Media.GradientStop() {
                            Color=System.Windows.Media.Colors.WhiteSmoke,
                            Offset=0
                        },
                        new System.Windows.Media.GradientStop() {
                            Color = System.Windows.Media.Colors.Red,
                            Offset = 0.4
                        }
                   }
                }
            };
            // Green band from -Range to +Range. With Range 100 this is -100 to 100, the
            // in-tolerance zone.
            ArcScaleRangeBar Ideal = new ArcScaleRangeBar();
            Ideal.AnchorValue = 0 - Range;
            Ideal.Value = Range * 0 + Range;
            Ideal.Options = new ArcScaleRangeBarOptions()
            {
                Thickness = 300,
                Offset = -200
            };
            Ideal.Presentation = new DefaultArcScaleRangeBarPresentation()
            {
                Fill = new System.Windows.Media.RadialGradientBrush()
                {
                    GradientOrigin = new System.Windows.Point(0.5, 0.5),
                    Center = new System.Windows.Point(0.5, 0.5),
                    RadiusX = 0.7,
                    RadiusY = 0.7,
                    GradientStops = new System.Windows.Media.GradientStopCollection()
                   {
                        new System.Windows.Media.GradientStop() {
                            Color=System.Windows.Media.Colors.WhiteSmoke,
                            Offset=0
                        },
                        new System.Windows.Media.GradientStop() {
                            Color = System.Windows.Media.Color.FromRgb(0xAD, 0xFF, 0x2F),
                            Offset = 0.4
                        }
                   }
                }
            };
            // Red band from +Range to +2×Range. With Range 100 this is 100 to 200.
            ArcScaleRangeBar Positive = new ArcScaleRangeBar();
            Positive.AnchorValue = Range * 0 + Range;
            Positive.Value = Range * 2;
            Positive.Options = new ArcScaleRangeBarOptions()
            {
                Thickness = 300,
                Offset = -200
            };
            Positive.Presentation = new DefaultArcScaleRangeBarPresentation()
            {
                Fill = new System.Windows.Media.RadialGradientBrush()
                {
                    GradientOrigin = new System.Windows.Point(0.5, 0.5),
                    Center = new System.Windows.Point(0.5, 0.5),
                    RadiusX = 0.7,
                    RadiusY = 0.7,
                    GradientStops = new System.Windows.Media.GradientStopCollection()
                   {
                        new System.Windows.Media.GradientStop() {
                            Color=System.Windows.Media.Colors.WhiteSmoke,
                            Offset=0
                        },
                        new System.Windows.Media.GradientStop() {
                            Color = System.Windows.Media.Colors.Red,
                            Offset = 0.4
                        }
                   }
                }
            };

            // The bars are added in order from negative to positive so that together they cover
            // the full scale.
            arcscale.RangeBars.Add(Negative);
            arcscale.RangeBars.Add(Ideal);
            arcscale.RangeBars.Add(Positive);
        }
        /// <summary>
        /// Sets up the new needle for the gauge
        /// </summary>
        public void CreateAndSetNeedle()
        {
            // The needle is a UI element, so it is set on the dispatcher. Values beyond ±2×Range
            // are drawn against the scale limits set by DevExpress.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                needle.IsInteractive = false;
                needle.Value = Difference;
            }));
        }
        /// <summary>
        /// Does some math to convert the doors reading into a workable number
        /// </summary>
        public double MathThoseDoors(double left, double right)
        {
            return left - right;
        }

        public bool InModalWindow { get; set; }
        public Window ParentWindow { get; set; }

        /// <summary>
        /// Holds the last model passed to SetCurrentModel. The tolerance lookup reads the view
        /// model's model, not this one.
        /// </summary>
        private Model CurrentModel { get; set; }
        private PLSMeasurements LastMeasurement { get; set; }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="measurements">The list of measurements from the trailer</param>
        public void AddMeasurements(List<Measurement> measurements)
        {
            // The measurements passed in are not used. The view is rebuilt from the connected
            // devices.
            UpdateData();
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        public void DisableAllBoxes()
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        public void DisableUselessButtons()
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        public void EmptyMeasurements()
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="data">The data to be handled</param>
        public void ExtraDataHandler(string data)
        {
            // The tolerance is taken from ModelFrontDifValue, keyed by the model's AsString. As in
            // ReCheckSettings, no model or no matching entry falls back to the unit default.
            double Diff = 0;
            if (((MainViewModel)DataContext).CurrentModel == null)
            {
                Diff = 0;
            }
            else if (((MainViewModel)DataContext).ModelFrontDifValue.Count != 0)
            {
                foreach (KeyValuePair<string, double> kvp in ((MainViewModel)DataContext).ModelFrontDifValue)
                {
                    if (kvp.Key == ((MainViewModel)DataContext).CurrentModel.AsString)
                    {
                        Diff = kvp.Value;
                        break;
                    }
                }
            }                        
            else
            {
                Diff = 0;
            }
            if (Diff == 0)
            {
                Diff = ((MainViewModel)DataContext).Units == UnitsOfMeasurement_Legacy.MM ? 1 : 100;
            }
            Range = Diff;
            // Redraws so that the new range bars and scale limits take effect at once.
            UpdateData();
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="extraData1">The data to be handled</param>
        /// <param name="extraData2">The data to be handled</param>
        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            // The second value is not used.
            ExtraDataHandler(extraData1);
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="command">The command to be handled</param>
        public void HandleCommand(string command)
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        public void SetAdditionalWindowProperties()
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="command">The function to add to command event</param>
        public void SetCommandHandler(Action<string> command)
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="currentLocation">The location to be handled</param>
        public void SetCurrentLocation(Location currentLocation)
        {
            UpdateData();
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="currentModel">The current model</param>
        public void SetCurrentModel(Model currentModel)
        {
            // Stores the model, then reloads the tolerance from the view model before redrawing.
            if (currentModel != CurrentModel)
                CurrentModel = currentModel;
            ReCheckSettings();
            UpdateData();
        }
    }
}
