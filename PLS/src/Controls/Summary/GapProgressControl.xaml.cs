/*
 * Draws a gap chart for the current model and location: tolerance and warning bands, plus the
 * lowest-closed, highest-unclosed and average points of the newest matching gap measurement.
 * AddMeasurements appends non-null measurements to the shared Measurements list. SetCurrentModel
 * and SetCurrentLocation store their argument. All three then call UpdateData, which rebuilds the
 * whole chart from the stored model, location and list. UpdateData runs on the application
 * dispatcher, so it can be called from any thread.
 */
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using CalvoMex.Extensions;
using System.Windows;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for GapProgressControl.xaml
    /// </summary>
    public partial class GapProgressControl : UserControl, IExtensibleUI
    {
        /// <summary>
        /// Only ever appended to here, so it keeps every measurement received. UpdateData filters
        /// it by model and location on each redraw.
        /// </summary>
        public List<Measurement> Measurements = new List<Measurement>();
        private Model CurrentModel;
        private Location CurrentLocation;

        public GapProgressControl()
        {
            InitializeComponent();
            this.MyChart.Animate();
        }

        public void EmptyMeasurements()
        {
        }

        public void AddMeasurements(List<Measurement> measurements)
        {
            // Null entries are skipped so the filters in UpdateData can read m.Model without a
            // null check.
            measurements.ForEach(m =>
            {
                if (m != null)
                {
                    Measurements.Add(m);
                }
            });
            UpdateData();
        }

        private void UpdateData()
        {            
            // Invoke is synchronous: the caller waits until the chart has been redrawn on the UI
            // thread.
            Application.Current.Dispatcher.Invoke(delegate ()
            {
                if(CurrentModel != null)
                {
                    this.LowWarningStrip.Visible = true;
                    this.HighWarningStrip.Visible = true;
                    this.PassStrip.Visible = true;
                    this.AveragePointSeries.Visible = true;
                    this.MeasurementSeries.Visible = true;
                    // When there is no location or vehicle, the limits are looked up for
                    // DoorLocation.None and age 0.
                    double maxTolerance = CurrentModel.UpperTolerance(CurrentLocation?.Door ?? DoorLocation.None, CurrentLocation?.Vehicle?.Age ?? 0);
                    double maxWarning = CurrentModel.UpperWarning(CurrentLocation?.Door ?? DoorLocation.None, CurrentLocation?.Vehicle?.Age ?? 0);
                    double minWarning = CurrentModel.LowerWarning(CurrentLocation?.Door ?? DoorLocation.None, CurrentLocation?.Vehicle?.Age ?? 0);
                    double minTolerance = CurrentModel.LowerTolerance(CurrentLocation?.Door ?? DoorLocation.None, CurrentLocation?.Vehicle?.Age ?? 0);

                    // With a positive lower tolerance, both warning bands are drawn inside the
                    // pass band. For example, tolerances 2 and 8 with warnings 3 and 7 give a low
                    // strip 2–3, a pass strip 2–8, a high strip 7–8 and an axis of 2–8.
                    if (minTolerance > 0)
                    {
                        this.LowWarningStrip.MinLimit = minTolerance;
                        this.LowWarningStrip.MaxLimit = minWarning;
                        // A warning value of -1 hides that warning strip, although its limits were
                        // still assigned above.
                        if(minWarning == -1)
                        {
                            this.LowWarningStrip.Visible = false;
                        }
                        else
                        {
                            this.LowWarningStrip.Visible = true;
                        }

                        this.PassStrip.MinLimit = minTolerance;
                        this.PassStrip.MaxLimit = maxTolerance;

                        this.HighWarningStrip.MaxLimit = maxTolerance;
                        this.HighWarningStrip.MinLimit = maxWarning;
                        if(maxWarning == -1)
                        {
                            this.HighWarningStrip.Visible = false;
                        }
                        else
                        {
                            this.HighWarningStrip.Visible = true;
                        }
                        
                        this.XAxisRange.MaxValue = maxTolerance;
                        this.XAxisRange.MinValue = minTolerance;
                    }
                    else
                    {
                        // With a lower tolerance of zero or below, only the pass band is shown,
                        // and the warning values are ignored.
                        this.PassStrip.MinLimit = minTolerance;
                        this.PassStrip.MaxLimit = maxTolerance;
                        this.XAxisRange.MaxValue = maxTolerance;
                        this.XAxisRange.MinValue = minTolerance;
                        this.HighWarningStrip.Visible = false;
                        this.LowWarningStrip.Visible = false;
                        this.PassStrip.Visible = true;
                    }

                    // Model and Location are compared with ==, the same test filterMeasurements
                    // uses.
                    var applicableMeasurements = Measurements.Where(m => m.Model == CurrentModel && m.Location == CurrentLocation);
                    if (applicableMeasurements.Any())
                    {
                        MeasurementSeries.Visible = true;
                        // Only the newest matching measurement by TimeStamp is plotted. Older ones
                        // stay in the list but are never drawn.
                        var measurement = applicableMeasurements.MaxBy(m => m.TimeStamp);
                        if(!measurement.IsGapMeasurement)
                        {
                            // Adheres to the PLS where when an error with a gap is detected it leaves the lower right hand corner with the old data
                            return;
                        }
                        AveragePoint.Argument = measurement.AverageValue.ToString();
                        // An average of exactly zero is replaced by the midpoint of the two edge
                        // values. For example, highest unclosed 4.0 and lowest closed 5.0 give
                        // 4.5.
                        if(measurement.AverageValue == 0)
                        {
                            var average = measurement.HighestUnclosedValue + measurement.LowestClosedValue;
                            average /= 2;
                            AveragePoint.Argument = average.ToString();
                        }
                        
                        // A LedState value not listed here leaves the brush from the previous
                        // redraw.
                        switch (measurement.Leds)
                        {
                            case LedState.None:
                                this.AveragePointSeries.Brush = System.Windows.Media.Brushes.DimGray;
                                break;
                            case LedState.Pass:
                                this.AveragePointSeries.Brush = System.Windows.Media.Brushes.LawnGreen;
                                break;
                            case LedState.Warning:
                                this.AveragePointSeries.Brush = System.Windows.Media.Brushes.LightYellow;
                                break;
                            case LedState.Error:
                                this.AveragePointSeries.Brush = System.Windows.Media.Brushes.Red;
                                break;
                        }

                        this.HNCValue.Visible = true;
                        this.LCValue.Visible = true;

                        HNCPoint.Argument = measurement.HighestUnclosedValue.ToString();
                        HNCValue.Value = measurement.HighestUnclosedValue;

                        LCPoint.Argument = measurement.LowestClosedValue.ToString();
                        LCValue.Value = measurement.LowestClosedValue;


                        // The axis is widened so points outside the tolerances stay visible. For
                        // example, an upper tolerance of 8 with a lowest closed value of 9 moves
                        // the axis maximum to 9.
                        if(maxTolerance < measurement.LowestClosedValue)
                        {
                            this.XAxisRange.MaxValue = measurement.LowestClosedValue;
                        }

                        if(minTolerance > measurement.HighestUnclosedValue)
                        {
                            this.XAxisRange.MinValue = measurement.HighestUnclosedValue;
                        }
                    }
                    else
                    {
                        // The bands stay visible, but all measurement points are hidden when
                        // nothing matches the current model and location.
                        this.HNCValue.Visible = false;
                        this.LCValue.Visible = false;
                        this.AveragePointSeries.Visible = false;
                        this.MeasurementSeries.Visible = false;
                    }
                }
                else
                {
                    // Without a model no limits can be looked up, so every strip and point is
                    // hidden.
                    this.LowWarningStrip.Visible = false;
                    this.HighWarningStrip.Visible = false;
                    this.PassStrip.Visible = false;
                    this.AveragePointSeries.Visible = false;
                    this.MeasurementSeries.Visible = false;
                    this.HNCValue.Visible = false;
                    this.LCValue.Visible = false;
                }
            });
        }

        public Point GetDimensions()
        {
            return new Point();
        }

        public void SetCurrentLocation(Location currentLocation)
        {
            this.CurrentLocation = currentLocation;
            this.UpdateData();            
        }

        public void ExtraDataHandler(string data)
        {
        }

        /// <summary>
        /// The second argument is ignored. The call reduces to the one-argument form, which does
        /// nothing.
        /// </summary>
        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            ExtraDataHandler(extraData1);
        }

        public void SetCurrentModel(Model currentModel)
        {
            this.CurrentModel = currentModel;
            this.UpdateData();
        }

        public void SetCommandHandler(Action<string> command)
        {
        }

        public void HandleCommand(string command)
        {
        }

        private bool filterMeasurements(Measurement m)
        {
            return m.Model == this.CurrentModel && m.Location == this.CurrentLocation;
        }

        public void DisableAllBoxes() { }

        public void DisableUselessButtons() { }
    }
}
