/*
 * Draws a bell curve of gap measurements on a DevExpress chart and marks the point at their mean.
 * AddMeasurements collects incoming measurements and calls UpdateData, which reduces them to one
 * average value per location, then plots x positions from NormalDeviation against densities from
 * DeviationY; both lists come in the same index order. Most other IExtensibleUI members have empty
 * bodies.
 */
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for StandardDeviationControl.xaml
    /// </summary>
    public partial class StandardDeviationControl : UserControl, IExtensibleUI
    {
        /// <summary>
        /// Holds every non-null measurement received so far; UpdateData recomputes from the whole
        /// list each time.
        /// </summary>
        private List<Measurement> Measurements = new List<CalvoMex.EZAnything.Data.Models.Measurement>();

        public StandardDeviationControl()
        {
            InitializeComponent();
        }

        public void EmptyMeasurements()
        {
            
        }

        /// <summary>
        /// Null entries are skipped, and measurements from earlier calls stay in the list and in
        /// the redrawn curve.
        /// </summary>
        public void AddMeasurements(List<Measurement> measurements)
        {
            foreach (var measurement in measurements)
                if (measurement != null)
                    Measurements.Add(measurement);
            
            UpdateData();
        }

        public void ExtraDataHandler(string data)
        {

        }

        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            ExtraDataHandler(extraData1);
        }

        public void SetCommandHandler(Action<string> command)
        {
        }

        public void HandleCommand(string command)
        {
        }

        public void SetCurrentLocation(Location currentLocation)
        {

        }

        public void SetCurrentModel(Model currentModel)
        {

        }

        private void UpdateData()
        {
            // Chart points belong to the UI thread, so they are cleared and refilled through the
            // application dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                DeviationSeries.Points.Clear();

                // Sorting newest first comes before DistinctBy reduces the list to one measurement
                // per location; untested and non-gap entries are then dropped. The query is lazy
                // and runs again for each call below.
                var data = Measurements
                    .OrderByDescending(m => m.TimeStamp)
                    .DistinctBy(m => m.Location)
                    .Where(m => m.Verdict != Verdict.NotYetTested && m.IsGapMeasurement)
                    .Select(m => m.AverageValue);

                if (data.Any())
                {
                    var stdDev = data.StandardDeviation();
                    var avg = data.Average();
                    var normalDeviation = data.NormalDeviation()?.ToList();
                    var normalDeviationY = data.DeviationY()?.ToList();

                    // When all values are equal the standard deviation is 0 and NormalDeviation
                    // returns null, so nothing is drawn and AverageSeries keeps its previous
                    // visibility.
                    if (normalDeviation == null)
                        return;

                    normalDeviation.ForEach((v, i) =>
                    {
                        DeviationSeries.Points.Add(new DevExpress.Xpf.Charts.SeriesPoint(v, normalDeviationY[i]));
                    });

                    PointThatMatters.Argument = avg.ToString();
                    // At i = 0 the x value is exactly avg, since 0.25 steps reach 0 exactly and 0
                    // * stdDev adds nothing, so IndexOf finds index 16, the curve's peak.
                    PointThatMatters.Value = normalDeviationY[normalDeviation.IndexOf(avg)];
                    AverageSeries.Visible = true;
                }
                else
                {
                    AverageSeries.Visible = false;
                }
            });
        }

        public void DisableAllBoxes()
        {
            
        }

        public void DisableUselessButtons()
        {
            
        }
    }

    public static class Extend
    {
        /// <summary>
        /// Population standard deviation, dividing by n: for 2 and 4 the average is 3, squared
        /// distances are 1 and 1, so the result is 1. Empty input gives NaN.
        /// </summary>
        public static double StandardDeviation(this IEnumerable<double> values)
        {
            if (!values.Any())
                return Double.NaN;

            var avg = values.Average();
            return Math.Sqrt(values.Average(v => Math.Pow(v - avg, 2)));
        }

        /// <summary>
        /// Returns 33 x positions from avg - 4σ to avg + 4σ in quarter-σ steps; with avg 3 and σ 1
        /// that is -1, -0.75, up to 7. Null for empty input or σ of 0.
        /// </summary>
        public static IEnumerable<double> NormalDeviation(this IEnumerable<double> values)
        {
            if (!values.Any())
                return null;

            List<double> ret = new List<double>();

            var stdDev = values.StandardDeviation();
            if (stdDev == 0)
                return null;

            var avg = values.Average();

            for (double i = -4; i <= 4; i+= 0.25)
            {
                ret.Add((i * stdDev) + avg);
            }

            return ret;
        }

        /// <summary>
        /// Evaluates the normal density 1 / sqrt(2πσ²) · e^(-(x - avg)² / 2σ²) at each x from
        /// NormalDeviation; with σ 1 the value at x = avg is about 0.399. Null under the same
        /// conditions.
        /// </summary>
        public static IEnumerable<double> DeviationY(this IEnumerable<double> values)
        {
            if (!values.Any())
                return null;

            var stdDev = values.StandardDeviation();
            if (stdDev == 0)
                return null;

            var avg = values.Average();
            var normalDeviation = values.NormalDeviation().ToList();
            var ret = new List<double>();

            normalDeviation.ForEach(v =>
            {
                var fStart = 1 / Math.Sqrt(2 * Math.PI * Math.Pow(stdDev, 2));
                var fExp = Math.Pow(Math.E, (-1 * Math.Pow(v - avg, 2)) / (2 * Math.Pow(stdDev, 2)));
                ret.Add(fStart * fExp);
            });

            return ret;
        }
    }
}
