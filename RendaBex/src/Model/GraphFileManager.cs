/*
 * Keeps the chart settings as string arrays keyed by chart name, starting from built-in defaults,
 * and exposes each array slot as a bindable string property. The constructor loads the file over
 * the defaults, and Save writes every chart back as one comma-joined line. Loading and the setters
 * change the arrays in place, so the properties show the latest loaded or set value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace RendaBex.Model
{
    /// <summary>
    /// PLS\Settings\GraphSettings.data: the sample counts and scales of the charts, one
    /// "ChartType=value,value" line each, as PLS reads them (006 MainWindow.AddControl).
    /// </summary>
    public class GraphFileManager : INotifyPropertyChanged
    {
        /// <summary>
        /// ReadInGraphFile and Save both split this path into its folder and its name without
        /// extension for the settings reader, so changing it moves reading and writing together.
        /// </summary>
        public string SettingsGraphData = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\GraphSettings.data";

        /// <summary>
        /// The charts and their values when the file has none (PLS's defaults).
        /// </summary>
        private readonly Dictionary<string, string[]> graphs = new Dictionary<string, string[]>
        {
            { "HistogramControl", new[] { "100", "8", "2" } },
            { "GlobalPieControl", new[] { "100", "100" } },
            { "TrendLineControl", new[] { "500", "15" } },
        };

        public GraphFileManager()
        {
            ReadInGraphFile();
        }

        // Histogram: samples, bars, interval.
        public string HistogramSamples { get { return graphs["HistogramControl"][0]; } set { Set("HistogramControl", 0, value, "HistogramSamples"); } }
        public string HistogramBars { get { return graphs["HistogramControl"][1]; } set { Set("HistogramControl", 1, value, "HistogramBars"); } }
        public string HistogramInterval { get { return graphs["HistogramControl"][2]; } set { Set("HistogramControl", 2, value, "HistogramInterval"); } }
        // Global pie: samples, samples read in.
        public string GlobalSamples { get { return graphs["GlobalPieControl"][0]; } set { Set("GlobalPieControl", 0, value, "GlobalSamples"); } }
        public string GlobalReadInSamples { get { return graphs["GlobalPieControl"][1]; } set { Set("GlobalPieControl", 1, value, "GlobalReadInSamples"); } }
        // Trend line: samples, scope.
        public string TrendSamples { get { return graphs["TrendLineControl"][0]; } set { Set("TrendLineControl", 0, value, "TrendSamples"); } }
        public string TrendScope { get { return graphs["TrendLineControl"][1]; } set { Set("TrendLineControl", 1, value, "TrendScope"); } }

        /// <summary>
        /// Returns false without touching the values when the file is missing. Each chart copies
        /// values from the first line of its name, position by position, up to its default count. A
        /// TrendLineControl line of "800" sets TrendSamples to "800" and leaves TrendScope at "15".
        /// Extra values are dropped, and values stay unchecked text.
        /// </summary>
        public bool ReadInGraphFile()
        {
            if (!File.Exists(SettingsGraphData)) return false;
            try
            {
                CalvoMex.Data.Settings file = new CalvoMex.Data.Settings(new List<string> { Path.GetDirectoryName(SettingsGraphData) }, Path.GetFileNameWithoutExtension(SettingsGraphData));
                foreach (string graph in graphs.Keys.ToList())
                {
                    // Null when no line has this name, which skips the copy loop and leaves the
                    // chart unchanged.
                    string[] values = file.AllSettings.FirstOrDefault(s => s.Name == graph)?.Value.Split(',');
                    for (int i = 0; values != null && i < values.Length && i < graphs[graph].Length; i++)
                    {
                        graphs[graph][i] = values[i];
                    }
                }
                // An empty property name tells bindings that every property may have changed.
                OnPropertyChanged("");
                return true;
            }
            catch (Exception e)
            {
                // Charts copied before the failure keep their new values, but no notification is
                // raised.
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Values must hold no comma, since ReadInGraphFile splits on it.
        /// </summary>
        public bool Save()
        {
            try
            {
                CalvoMex.Data.Settings file = new CalvoMex.Data.Settings(new List<string> { Path.GetDirectoryName(SettingsGraphData) }, Path.GetFileNameWithoutExtension(SettingsGraphData));
                foreach (KeyValuePair<string, string[]> graph in graphs)
                {
                    file.SetSetting(graph.Key, string.Join(",", graph.Value));
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// The index must lie inside the chart's array: three for the histogram, two for the
        /// others.
        /// </summary>
        private void Set(string graph, int index, string value, string property)
        {
            graphs[graph][index] = value;
            OnPropertyChanged(property);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
