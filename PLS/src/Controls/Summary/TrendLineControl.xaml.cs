/*
 * Keeps a DevExpress XY chart in step with the ChartSeries collection of a
 * TrendLineControlViewModel. When loaded it takes the view model from DataContext and listens for
 * collection changes; each change rebuilds the diagram's series and fits the Y axis to the plotted
 * values with a 5 percent margin.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Charts;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for TrendLineControl.xaml
    /// </summary>
    public partial class TrendLineControl : UserControl
    {
        private ViewModels.TrendLineControlViewModel vm;

        public TrendLineControl()
        {
            InitializeComponent();
            this.Loaded += TrendLineControl_Loaded;
        }

        private void TrendLineControl_Loaded(object sender, RoutedEventArgs e)
        {
            vm = this.DataContext as ViewModels.TrendLineControlViewModel;
            if (vm == null || vm.ChartSeries == null)
                return;

            // Removing the handler first keeps a repeated Loaded event from subscribing twice and
            // redrawing twice per change.
            vm.ChartSeries.CollectionChanged -= ChartSeries_CollectionChanged;
            vm.ChartSeries.CollectionChanged += ChartSeries_CollectionChanged;

            RefreshChartSeries();
        }

        private void ChartSeries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshChartSeries();
        }

        private void RefreshChartSeries()
        {
            // The chart is rebuilt on its own dispatcher thread, whichever thread raised the
            // change.
            trendLineControl.Dispatcher.Invoke(() =>
            {
                var diagram = trendLineControl.Diagram as XYDiagram2D;
                if (diagram == null)
                    return;

                diagram.Series.Clear();
                diagram.Series.AddRange(vm.ChartSeries);

                if (diagram.AxisY == null)
                    return;

                // NaN and infinite values are left out so they cannot stretch the axis range.
                var values = vm.ChartSeries
                    .SelectMany(s => s.Points.OfType<SeriesPoint>())
                    .Select(p => Convert.ToDouble(p.Value))
                    .Where(v => !double.IsNaN(v) && !double.IsInfinity(v))
                    .ToList();

                if (values.Count == 0)
                    return;

                double min = values.Min();
                double max = values.Max();
                // Values 10 to 20 give margin 0.5 and range 9.5 to 20.5. If every value is 10 the
                // spread is 0, so the margin becomes 5 percent of 10, giving 9.5 to 10.5; if every
                // value is 0 the margin stays 0.
                double margin = (max - min) * 0.05;
                if (margin == 0)
                    margin = Math.Abs(max) * 0.05;

                diagram.AxisY.VisualRange = new Range
                {
                    MinValue = min - margin,
                    MaxValue = max + margin
                };
            });
        }
    }
}
