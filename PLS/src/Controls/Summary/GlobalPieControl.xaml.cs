/*
 * Keeps a pie chart in step with the series list of its view model and exports that chart to the
 * clipboard, a PNG file or a CSV file. On Loaded, the control takes its DataContext as the view
 * model and subscribes to changes in its series collection. Each change rebuilds the diagram's
 * series list from that collection. The export handler picks an action from the export box's
 * selected index and then resets the box.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using PLS.Properties;
using PLS.ViewModels;
using DevExpress.Xpf.Charts;

namespace PLS.Controls.Summary
{
    public partial class GlobalPieControl : UserControl
    {
        /// <summary>
        /// Set only in the Loaded handler, so it stays null until the control has loaded with a
        /// matching DataContext.
        /// </summary>
        private GlobalPieControlViewModel vm;

        public GlobalPieControl()
        {
            InitializeComponent();
            this.Loaded += GlobalPieControl_Loaded;
        }

        private void GlobalPieControl_Loaded(object sender, RoutedEventArgs e)
        {
            vm = this.DataContext as GlobalPieControlViewModel;
            if(vm == null || vm.ChartSeries == null) return;

            // Loaded can fire more than once, so removing the handler before adding it keeps the
            // chart from being subscribed twice.
            vm.ChartSeries.CollectionChanged -= ChartSeries_CollectionChanged;
            vm.ChartSeries.CollectionChanged += ChartSeries_CollectionChanged;
            this.RefreshChartSeries();
        }

        private void ChartSeries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RefreshChartSeries();
        }

        private void RefreshChartSeries()
        {
            // Invoke runs the rebuild on the chart's UI thread and waits for it, so collection
            // changes raised elsewhere still update the chart.
            this.pieChartControl.Dispatcher.Invoke(new Action(() =>
            {
                SimpleDiagram2D d = this.pieChartControl.Diagram as SimpleDiagram2D;
                if(d != null)
                {
                    // Every change, of whatever kind, clears the diagram and re-adds all series,
                    // so the chart always mirrors the view model's order.
                    d.Series.Clear();
                    foreach(Series s in this.vm.ChartSeries)
                        d.Series.Add(s);
                }
            }));
        }

        private void ExportGraph(object sender, RoutedEventArgs e)
        {
            // Index 0 copies to the clipboard, 1 saves a PNG and 2 saves a CSV; any other index
            // does nothing.
            if(this.exportPieGraph.SelectedIndex == 0)
                this.ExportChartToClipboard();
            else if(this.exportPieGraph.SelectedIndex == 1)
                this.ExportChartToPNG();
            else if(this.exportPieGraph.SelectedIndex == 2)
                this.ExportCSV();
            // Clearing the selection lets the same option be chosen again.
            this.exportPieGraph.UnselectAllItems();
            this.exportPieGraph.Text = strings.ExportText;
        }

        private void ExportChartToClipboard()
        {
            SimpleDiagram2D d = this.pieChartControl.Diagram as SimpleDiagram2D;
            if(d != null && d.Series.Count > 0)
            {
                Size size = new Size(this.pieChartControl.ActualWidth, this.pieChartControl.ActualHeight);
                // Measuring and arranging at the current size refreshes the layout before
                // rendering; at 96 DPI a 400 by 300 control gives a 400 by 300 pixel bitmap.
                this.pieChartControl.Measure(size);
                this.pieChartControl.Arrange(new Rect(size));
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                rtb.Render(this.pieChartControl);
                Clipboard.SetImage(rtb);
                MessageBox.Show(string.Format(strings.ChartCopiedMessageText, this.vm?.ChartTitle ?? strings.GlobalPieChartTitleText), strings.ExportText, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void ExportChartToPNG()
        {
            SimpleDiagram2D d = this.pieChartControl.Diagram as SimpleDiagram2D;
            if(d != null && d.Series.Count > 0)
            {
                string filename = (this.vm?.ChartTitle ?? strings.GlobalPieChartTitleText) + ".png";
                SaveFileDialog sfd = new SaveFileDialog {
                    Filter = "PNG Image|*.png",
                    FileName = filename,
                };
                if(sfd.ShowDialog() == true)
                {
                    this.pieChartControl.ExportToImage(sfd.FileName);
                }
            }
        }

        private void ExportCSV()
        {
            if(this.vm == null || this.vm.ChartSeries == null || this.vm.ChartSeries.Count == 0) return;
            string data = strings.DataText;
            SaveFileDialog sfd = new SaveFileDialog {
                Filter = "CSV file|*.csv",
                FileName = (this.vm?.ChartTitle ?? strings.GlobalPieChartTitleText) + " - " + data + ".csv"
            };
            if(sfd.ShowDialog() != true) return;

            using(StreamWriter csv = new StreamWriter(sfd.FileName))
            {
                // The title goes on the first line, then one "argument,value" line per point, so a
                // point "A" with value 5 gives "A,5"; series that are not PieSeries2D are skipped.
                csv.WriteLine(this.vm?.ChartTitle ?? strings.GlobalPieChartTitleText);

                foreach(Series s in this.vm.ChartSeries)
                {
                    PieSeries2D series = s as PieSeries2D;
                    if(series != null)
                    {
                        foreach(SeriesPoint point in series.Points)
                        {
                            csv.WriteLine("{0},{1}", point.Argument, point.Value);
                        }
                    }
                }
            }
        }
    }
}
