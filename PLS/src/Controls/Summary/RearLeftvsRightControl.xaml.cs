using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using PLS.Data.Interfaces;
using PLS.ViewModels;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for RearLeftvsRightControl.xaml
    /// </summary>
    public partial class RearLeftvsRightControl : UserControl, IExtensibleUI, IExtensibleChartUI
    {
        private double Difference;
        /// <summary>
        /// Half-width of the green tolerance band; the dial spans -2×Range to +2×Range. It is set
        /// by ReCheckSettings at construction.
        /// </summary>
        private double Range = 0;

        public bool InModalWindow { get; set; }

        public Window ParentWindow { get; set; }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public RearLeftvsRightControl()
        {
            InitializeComponent();

            //Get Side Drop values
            ((MainViewModel)((MainWindow)System.Windows.Application.Current.MainWindow).DataContext).PLSValues.CollectionChanged += OnCollectionChanged;
            ((MainViewModel)DataContext).ClearUI += Deregister;

            // Range starts at 0, so the tolerance is looked up at construction.
            if (Range == 0)
            {
                ReCheckSettings();
            }
            UpdateData();
        }

        public void Deregister(object sender, EventArgs e)
        {
            ((MainViewModel)((MainWindow)System.Windows.Application.Current.MainWindow).DataContext).PLSValues.CollectionChanged -= OnCollectionChanged;
            ((MainViewModel)DataContext).ClearUI -= Deregister;
        }

        /// <summary>
        /// Any change in the shared PLS value collection redraws the dial.
        /// </summary>
        public void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// Takes the tolerance for the current model from ModelFrontDifValue, matched by the
        /// model's ToString text; a missing entry or a value of 0 falls back to 1 for millimetres
        /// and 100 otherwise.
        /// </summary>
        public void ReCheckSettings()
        {
            double RangeTemp = 0.0;

            if (((MainViewModel)DataContext).ModelFrontDifValue.Count != 0) // if not empty
            {
                foreach (var kvp in ((MainViewModel)DataContext).ModelFrontDifValue)
                {

                    if (kvp.Key == ((MainViewModel)DataContext).CurrentModel.ToString())
                    {
                        RangeTemp = kvp.Value;
                        break;
                    }
                }
            }

            // A configured tolerance of 0 is treated as not configured, since a zero Range would
            // collapse every band to one point.
            if (RangeTemp == 0)
            {
                if (((MainViewModel)DataContext).Units == UnitsOfMeasurement_Legacy.Millimeters) //Millimeters
                {
                    RangeTemp = 1;
                }
                else //inches
                {
                    RangeTemp = 100;
                }
            }

            Range = RangeTemp;
            UpdateData();

        }
        
        /// <summary>
        /// See If you need to show the graph or try again message
        /// </summary>
        public void UpdateData()
        {
            // Runs everything on the UI thread because the grids and gauge are touched below; the
            // nested Invoke calls run inline because they are already on that thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //Checking for Data, if not Cal & retry
                var SelectedDevices = ((MainViewModel)DataContext).PLSConnect?.DevicesConnected;
                // No connected device shows the no-model notice rather than the missing-door
                // notice.
                if (SelectedDevices == null || !SelectedDevices.Any())
                {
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

                Measurement measurementLeft = null;
                Measurement measurementRight = null;

                // foreach thing in each device connected
                foreach (var device in SelectedDevices)
                {
                    // Across devices the first one reporting a sill reading supplies it, so left
                    // and right may come from different devices. Within one device the latest
                    // reading for each sill is used.
                    if (device.CurVehicleMeasurements != null && device.CurVehicleMeasurements.Count > 0)
                    {
                        var leftdoor = device.CurVehicleMeasurements.Where(m => m.Location.Door == DoorLocation.LeftDoorSill).LastOrDefault();
                        var rightdoor = device.CurVehicleMeasurements.Where(m => m.Location.Door == DoorLocation.RightDoorSill).LastOrDefault();

                        if (measurementLeft == null)
                        {
                            measurementLeft = leftdoor;
                        }
                            
                        if (measurementRight == null)
                        {
                            measurementRight = rightdoor;
                        }
                    }
                }

                if (measurementLeft == null || measurementRight == null)
                {

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        gridGauge.Visibility = Visibility.Collapsed;
                        gridnomodel.Visibility = Visibility.Collapsed;
                        gridnoright.Visibility = Visibility.Collapsed;
                        gridBackGauge.Visibility = Visibility.Collapsed;
                        gridnoleft.Visibility = Visibility.Collapsed;
                        gridnorightorleft.Visibility = Visibility.Visible;
                    }));
                    return;
                }

                // A reading that exists but has no verdict yet is shown the same way as a missing
                // one.
                if (measurementLeft.Verdict == Verdict.NotInitialized || measurementRight.Verdict == Verdict.NotInitialized)
                {

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        gridGauge.Visibility = Visibility.Collapsed;
                        gridnomodel.Visibility = Visibility.Collapsed;
                        gridnoright.Visibility = Visibility.Collapsed;
                        gridBackGauge.Visibility = Visibility.Collapsed;
                        gridnoleft.Visibility = Visibility.Collapsed;
                        gridnorightorleft.Visibility = Visibility.Visible;
                    }));

                    return;
                }


                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    gridnoleft.Visibility = Visibility.Collapsed;
                    gridnoright.Visibility = Visibility.Collapsed;
                    gridnomodel.Visibility = Visibility.Collapsed;
                    gridnorightorleft.Visibility = Visibility.Collapsed;
                    gridGauge.Visibility = Visibility.Visible;
                    gridBackGauge.Visibility = Visibility.Visible;
                }));

                //get left measurement for display
                var leftreardoor = GetMeasurementValue(measurementLeft, 
                    ((MainViewModel)DataContext).LHRRSummaryMeasurement);

                //get right measurement for display
                var rightreardoor = GetMeasurementValue(measurementRight,
                    ((MainViewModel)DataContext).RHRRSummaryMeasurement);

                // Positive means the left sill reads higher than the right, e.g. left 2.5 and
                // right 1.0 give 1.5 and the needle sits right of centre.
                Difference = MathThoseDoors( leftreardoor, rightreardoor);

                //Set up graph with numbers
                SetUpGraph();
            }));

        }
        /// <summary>
        /// Picks the value to display: a non-zero average from an initialized summary measurement
        /// first, then the reading's own average, then its raw value converted to the current unit.
        /// An average of exactly 0 is treated as absent, so a true zero falls through to the raw
        /// value.
        /// </summary>
        private double GetMeasurementValue(Measurement measurement, Measurement summaryMeasurement)
        {
            if (summaryMeasurement != null && summaryMeasurement.Verdict != Verdict.NotInitialized)
            {
                if (summaryMeasurement.RawAverageValue == 0)
                {
                    if (measurement.RawAverageValue != 0)
                    {
                        return measurement.RawAverageValue;
                    }
                    else
                    {
                        return ((MainViewModel)DataContext).ConvertToUnit(measurement.RawValue, measurement.Type, measurement.Radius);
                    }
                }
                else
                {
                    return summaryMeasurement.RawAverageValue;
                }
            }
            else
            {
                if (measurement.RawAverageValue != 0)
                {
                    return measurement.RawAverageValue;
                }
                else
                {
                    return ((MainViewModel)DataContext).ConvertToUnit(measurement.RawValue, measurement.Type, measurement.Radius);
                }
            }

        }

        /// <summary>
        /// set up the gauge graph
        /// </summary>
        public void SetUpGraph()
        {

            // Scale bounds must be set before the bars, whose anchors are multiples of Range. With
            // Range 1 the scale is -2 to 2, red below -1 and above 1, green between.
            arcscale.StartValue = -Range * 2;
            arcscale.EndValue = Range * 2;

            CreateAndClearRangeBars();
            CreateAndSetNeedle();
            CreateAndSetBorder();
        }

        /// <summary>
        /// Part of that Graph creator
        /// </summary>
        public void CreateAndClearRangeBars()
        {
            // Replaces the five bars declared in XAML with three built here, so only three bands
            // are ever drawn.
            arcscale.RangeBars.Clear();
            var arcLT = new DevExpress.Xpf.Gauges.ArcScaleRangeBar()
            {
                //Format with -'s
                AnchorValue = -Range * 2,
                Value = 0 - Range
            };
            arcLT.Options = new DevExpress.Xpf.Gauges.ArcScaleRangeBarOptions()
            {
                Thickness = 300,
                Offset = -200
            };
            arcLT.Presentation = new DevExpress.Xpf.Gauges.DefaultArcScaleRangeBarPresentation()
            {
                Fill = new RadialGradientBrush()
                {
                    GradientOrigin = new System.Windows.Point(0.5, 0.5),
                    Center = new System.Windows.Point(0.5, 0.5),
                    RadiusX = 0.7,
                    RadiusY = 0.7,
                    GradientStops = new GradientStopCollection()
                    {
                        new GradientStop(
                            Colors.WhiteSmoke,
                            0d
                        ),
                        new GradientStop(
                            Colors.Red,
                            0.4
                        )
                    }
                }
            };

            var arcIdeal = new DevExpress.Xpf.Gauges.ArcScaleRangeBar()
            {
                AnchorValue = 0 - Range,
                Value = 0 + Range
            };
            arcIdeal.Options = new DevExpress.Xpf.Gauges.ArcScaleRangeBarOptions()
            {
                Thickness = 300,
                Offset = -200
            };
            arcIdeal.Presentation = new DevExpress.Xpf.Gauges.DefaultArcScaleRangeBarPresentation()
            {

                Fill = new RadialGradientBrush()
                {
                    GradientOrigin = new System.Windows.Point(0.5, 0.5),
                    Center = new System.Windows.Point(0.5, 0.5),
                    RadiusX = 0.7,
                    RadiusY = 0.7,
                    GradientStops = new GradientStopCollection()
                    {
                        new GradientStop(
                        Colors.WhiteSmoke,
                        0d
                    ),
                        new GradientStop(
                            Color.FromRgb(173, 255, 47), // Chartreuse
                            0.4
                        )
                    }
                }
            };
            var arcUT = new DevExpress.Xpf.Gauges.ArcScaleRangeBar()
            {
                AnchorValue = 0 + Range,
                Value = Range * 2
            };
            arcUT.Options = new DevExpress.Xpf.Gauges.ArcScaleRangeBarOptions()
            {
                Thickness = 300,
                Offset = -200
            };
            arcUT.Presentation = new DevExpress.Xpf.Gauges.DefaultArcScaleRangeBarPresentation()
            {

                Fill = new RadialGradientBrush()
                {
                    GradientOrigin = new System.Windows.Point(0.5, 0.5),
                    Center = new System.Windows.Point(0.5, 0.5),
                    RadiusX = 0.7,
                    RadiusY = 0.7,
                    GradientStops = new GradientStopCollection()
                    {
                        new GradientStop(
                        Colors.WhiteSmoke,
                        0d
                    ),
                        new GradientStop(
                            Colors.Red,
                            0.4
                        )
                    }
                }
            };

            arcscale.RangeBars.Add(arcLT);
            arcscale.RangeBars.Add(arcIdeal);
            arcscale.RangeBars.Add(arcUT);
        }

        /// <summary>
        /// Part of that Graph creator
        /// </summary>
        public void CreateAndSetNeedle()
        {
            // Animation is enabled after the value is set.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                needle.IsInteractive = false;

                needle.Value = Difference;

                LVRGauge.EnableAnimation = true;
            }));
            
        }

        /// <summary>
        /// Part of that Graph creator
        /// </summary>
        public void CreateAndSetBorder()
        {
            arcscale.BorderBrush = new SolidColorBrush(Colors.Black);
            arcscale.BorderThickness = new Thickness(6);
        }

        /// <summary>
        /// Find Difference
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public double MathThoseDoors(double left, double right)
        {
            // Sign follows the left-minus-right order; swapping the arguments mirrors the needle.
            return left - right;
        }


        #region IExtensibleUI Properties and Functions

        /// <summary>
        /// The current model. Only a synopsis of information, but enough to know the model.
        /// </summary>
        private Model CurrentModel { get; set; }
        private PLSMeasurements LastMeasurement { get; set; }

        /// <summary>
        /// Adds measurements to the chart, it can navigate to next measurement.
        /// </summary>
        /// <param name="measurements">New measurements to be updated</param>
        public void AddMeasurements(List<Measurement> measurements)
        {
            UpdateData();
        }

        /// <summary>
        /// Disables the buttons that will not be used.
        /// </summary>
        public void DisableAllBoxes()
        {
        }

        public void DisableUselessButtons()
        {
        }

        /// <summary>
        /// Empty the measurements list of the chart
        /// </summary>
        public void EmptyMeasurements()
        {
        }

        /// <summary>
        /// Sets the range from the value configured for the current model.
        /// </summary>
        /// <param name="data"></param>
        public void ExtraDataHandler(string data)
        {
            // With no current model or no configured entry, Range falls back to the unit default
            // so the bands and scale keep a usable width.
            double RangeTemp = 0.0;
            //set the range
            if (((MainViewModel)DataContext).CurrentModel == null)
            {
                RangeTemp = 0;
            }

            else if (((MainViewModel)DataContext).ModelFrontDifValue.Count != 0) //if not empty
            {

                foreach (var kvp in ((MainViewModel)DataContext).ModelFrontDifValue)
                {

                    // Matches on AsString here, while ReCheckSettings matches on ToString; an
                    // entry found by one may be missed by the other. A missing entry falls back
                    // to the unit default below.
                    if (kvp.Key == ((MainViewModel)DataContext).CurrentModel.AsString)
                    {
                        RangeTemp = kvp.Value;
                        break;
                    }
                }
            }

            else
            {
                Range = RangeTemp;
            }

            if (RangeTemp == 0)
            {
                if (((MainViewModel)DataContext).Units == UnitsOfMeasurement_Legacy.Millimeters) //Millimeters
                {
                    RangeTemp = 1;
                }
                else //inches
                {
                    RangeTemp = 100;
                }
            }

            Range = RangeTemp;
            UpdateData();

        }

        public void ExtraDataHandler(string extraData1, string extraData2) 
        {
            ExtraDataHandler(extraData1);
        }

        /// <summary>
        /// Handle a command sent by the parent control.
        /// </summary>
        /// <param name="command">The command</param>
        public void HandleCommand(string command)
        {

        }

        public void SetAdditionalWindowProperties()
        {

        }

        /// <summary>
        /// Set a function that the control can use to send commands back to the parent control. 
        /// </summary>
        /// <param name="command">The function</param>
        public void SetCommandHandler(Action<string> command)
        {
        }

        /// <summary>
        /// Refreshes the gauge for the current location.
        /// </summary>
        /// <param name="currentLocation">The current location for the plugin</param>
        public void SetCurrentLocation(Location currentLocation)
        {
            UpdateData();       }

        /// <summary>
        /// Sets this object's CurrentModel to the supplied model and rechecks the range settings.
        /// </summary>
        /// <param name="currentModel">The current model for the plugin</param>
        public void SetCurrentModel(Model currentModel)
        {
            // The model passed in is stored, but ReCheckSettings reads the view model's current
            // model, not this field.
            if (currentModel != CurrentModel)
            {
                CurrentModel = currentModel;
            }
            ReCheckSettings();
            // ReCheckSettings has already called UpdateData, so the dial is redrawn twice.
            UpdateData();

        }


        #endregion //IExtensibleUI Properties and Functions
    }
}
