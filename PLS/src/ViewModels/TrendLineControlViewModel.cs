/*
 * Builds the DevExpress line series for one trend chart from the main view model's measurements. A
 * chart id selects a query definition from a shared JSON settings file; RefreshChart rereads that
 * file, filters and orders the measurements by the query in ApplyQueryFilter, then on the UI
 * dispatcher replaces ChartSeries with value, tolerance or pass/fail series chosen by the query's
 * graph type. Refreshes run at construction, through RefreshCommand, and whenever the main view
 * model reports a change to its measurements, current model or current operation.
 */
using DevExpress.Xpf.Charts;
using CalvoMex.MVVM;
using GalaSoft.MvvmLight.CommandWpf;
using Newtonsoft.Json;
using PLS.Data.Models;
using PLS.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace PLS.ViewModels
{
    public class TrendLineControlViewModel : BindableBase
    {
        private readonly MainViewModel _mainVM;
        private readonly string _chartID;
        private GraphQuerySettingsFile _settingsData;
        private readonly string _settingsFilePath;
        private int _markerSize = 6;
        private int _lineThickness = 2;

        public ObservableCollection<Series> ChartSeries { get; }

        /// <summary>
        /// Leaves the main view model, ChartSeries and RefreshCommand unset; RefreshChart returns
        /// at once on an instance built this way.
        /// </summary>
        public TrendLineControlViewModel() { }

        public TrendLineControlViewModel(MainViewModel mainVM, string chartID = null)
        {
            _mainVM = mainVM;
            // A generated id only matches a query whose ChartID in the settings file equals it,
            // compared ignoring case.
            _chartID = string.IsNullOrWhiteSpace(chartID) ? Guid.NewGuid().ToString() : chartID;

            // The path depends on the application's startup parameter, so each such value reads
            // its own settings file.
            _settingsFilePath = $@"C:\Users\Public\Documents\CalvoMex\{((App)Application.Current).StartupParam}\Settings\TrendLineControlSettings.json";

            ChartSeries = new ObservableCollection<Series>();
            RefreshCommand = new RelayCommand(RefreshChart);

            if (_mainVM != null)
                _mainVM.PropertyChanged += MainVM_PropertyChanged;

            LoadSettings();
            RefreshChart();
        }

        public RelayCommand RefreshCommand { get; }

        private string _chartTitle;
        public string ChartTitle
        {
            get => _chartTitle;
            set => SetValue(ref _chartTitle, value);
        }

        private void MainVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(MainViewModel.PLSValues):
                case nameof(MainViewModel.CurrentModel):
                case nameof(MainViewModel.CurrentOperation):
                    RefreshChart();
                    break;
            }
        }

        /// <summary>
        /// A missing file, unreadable or malformed JSON, or JSON that deserializes to null all
        /// leave an empty settings object, so the later lookup finds no query rather than failing.
        /// </summary>
        private void LoadSettings()
        {
            if (!File.Exists(_settingsFilePath))
            {
                _settingsData = new GraphQuerySettingsFile();
                return;
            }

            try
            {
                string json = File.ReadAllText(_settingsFilePath);
                _settingsData = JsonConvert.DeserializeObject<GraphQuerySettingsFile>(json) ?? new GraphQuerySettingsFile();
            }
            catch (Exception ex)
            {
                _settingsData = new GraphQuerySettingsFile();
                Console.WriteLine($"Failed to load TrendLineControl settings: {ex.Message}");
            }
        }

        public void RefreshChart()
        {
            if (_mainVM == null) return;
            if (_mainVM?.PLSValues == null) return;

            // Settings are reread on every refresh, so edits to the file take effect at the next
            // refresh without a restart.
            LoadSettings();

            GraphQueryDefinition query = _settingsData?.Queries?.Find(q => string.Equals(q.ChartID, _chartID, StringComparison.OrdinalIgnoreCase));

            if (query == null) return;

            // These fields keep the previous query's values when the current query leaves them
            // unset, starting from 6 and 2.
            if (query.MarkerSize.HasValue) _markerSize = query.MarkerSize.Value;
            if (query.LineThickness.HasValue) _lineThickness = query.LineThickness.Value;

            var filteredData = ApplyQueryFilter(query);

            // With no matching data the method returns before clearing, so the previously drawn
            // series stay on screen.
            if (filteredData.Count == 0) return;

            // The filter returns newest first; reversing puts the points in order from oldest to
            // newest.
            filteredData.Reverse();

            // Dispatcher.Invoke runs the rebuild on the UI thread and blocks the caller until it
            // finishes.
            App.Current.Dispatcher.Invoke(() =>
            {
                ChartSeries.Clear();

                ChartTitle = query.Name ?? PLS.Properties.strings.TrendLineChartTitleText;

                // In every case the value series is added after any tolerance or pass/fail series;
                // unknown graph types fall back to values only.
                switch (query.GraphType)
                {
                    case GraphType.Value:
                        BuildValueSeries(filteredData);
                        break;
                    case GraphType.Tolerance:
                        BuildToleranceSeries(filteredData);
                        BuildValueSeries(filteredData);
                        break;
                    case GraphType.PassFail:
                        BuildPassFailSeries(filteredData);
                        BuildValueSeries(filteredData);
                        break;
                    default: 
                        BuildValueSeries(filteredData);
                        break;
                }
            });
        }

        /// <summary>
        /// Each Where applies one criterion: mode All passes every row, Current compares with the
        /// current operation or model, Custom checks membership in the query's own list, and any
        /// other mode passes too. Survivors are sorted newest first and cut to MaxSamples, 50 by
        /// default.
        /// </summary>
        private List<CalvoMex.EZAnything.Data.Models.PLSMeasurements> ApplyQueryFilter(GraphQueryDefinition query)
        {
            var list = _mainVM.PLSValues.ToList();
            long nowUnix = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            // Without a current operation this list is empty, so Current mode for measurement type
            // then matches nothing; types are compared by enum name.
            var currentMeasurementTypes =
                _mainVM.CurrentOperation?
                       .RequiredMeasurements
                       .Select(kv => kv.Key.Item2.ToString())
                       .Distinct()
                       .ToList()
                ?? new List<string>();
            var currentDoorLocation = _mainVM.CurrentOperation?.DoorLocation;
            var currentModel = _mainVM.CurrentModel?.Id;

            // TimeStamp is in Unix seconds and age is counted in fractional days: with MaxDays 1,
            // a row from 36 hours ago (1.5 days) is dropped while one from 12 hours ago stays.
            // MinAge and MaxAge are inclusive bounds.
            return list.Where(x => query.MeasurementTypeMode == SelectionMode.All || (query.MeasurementTypeMode == SelectionMode.Current ? (currentMeasurementTypes.Contains(((CalvoMex.EZAnything.Data.PLSMeasurementType)x.PLSMeasurementType).ToString())) : (query.MeasurementTypeMode == SelectionMode.Custom ? query.MeasurementType.Contains(((CalvoMex.EZAnything.Data.PLSMeasurementType)x.PLSMeasurementType).ToString()) : true)))
                       .Where(x => query.ModelMode == SelectionMode.All || (query.ModelMode == SelectionMode.Current ? (x.ModelId == currentModel) : (query.ModelMode == SelectionMode.Custom ? query.Model.Contains(x.ModelId) : true)))
                       .Where(x => query.DoorLocationMode == SelectionMode.All || (query.DoorLocationMode == SelectionMode.Current ? (x.DoorLocation == currentDoorLocation) : (query.DoorLocationMode == SelectionMode.Custom ? query.DoorLocation.Contains(x.DoorLocation.ToString()) : true)))
                       .Where(x => !query.MaxDays.HasValue || (nowUnix - x.TimeStamp) / 86400.0 <= query.MaxDays.Value)
                       .Where(x => !query.MinAge.HasValue || x.Age >= query.MinAge.Value)
                       .Where(x => !query.MaxAge.HasValue || x.Age <= query.MaxAge.Value)
                       .OrderByDescending(x => x.TimeStamp)
                       .Take(query.MaxSamples ?? 50)
                       .ToList();
        }

        private void BuildValueSeries(List<CalvoMex.EZAnything.Data.Models.PLSMeasurements> list)
        {
            var lineSeries = new LineSeries2D
            {
                DisplayName = "Value",
                Brush = new SolidColorBrush(Colors.SteelBlue),
                MarkerVisible = true,
                MarkerSize = _markerSize,    
                CrosshairEnabled = true,
                LineStyle = new LineStyle(_lineThickness)
            };

            foreach (var item in list)
            {
                var mtypeNew = _mainVM.ConvertToMeasurementType((CalvoMex.EZAnything.Data.PLSMeasurementType)item.PLSMeasurementType);
                // The raw average is converted into the unit mapped to its measurement type; Item1
                // of the returned pair is the number plotted.
                double convertedValue = _mainVM.GetUnitStringAndConvertedValue(item.RawAverageValue, _mainVM.unitMappings[mtypeNew], mtypeNew, item.Radius).Item1;
                lineSeries.Points.Add(new SeriesPoint(item.GetTimeStampAsDateTime(), convertedValue));
            }
            if (lineSeries.Points.Count > 0) ChartSeries.Add(lineSeries);
        }

        private void BuildToleranceSeries(List<CalvoMex.EZAnything.Data.Models.PLSMeasurements> list)
        {
            var upperSeries = new LineSeries2D
            {
                DisplayName = "Upper Tol",
                Brush = new SolidColorBrush(Colors.Red),
                MarkerVisible = false,
                CrosshairEnabled = true,
                LineStyle = new LineStyle(_lineThickness)
            };
            var lowerSeries = new LineSeries2D
            {
                DisplayName = "Lower Tol",
                Brush = new SolidColorBrush(Colors.Green),
                MarkerVisible = false,
                CrosshairEnabled = true,
                LineStyle = new LineStyle(_lineThickness)
            };

            foreach (var item in list)
            {
                var mtypeNew = _mainVM.ConvertToMeasurementType((CalvoMex.EZAnything.Data.PLSMeasurementType)item.PLSMeasurementType);

                // A disabled tolerance adds no point for that row, so each tolerance line can have
                // fewer points than the value line.
                if (item.LowerToleranceEnabled)
                {
                    // Tolerances are read as metric, converted to the base unit and then passed
                    // through the same display conversion used for values.
                    double lowerBase = _mainVM.ConvertToBaseUnit(item.LowerTolerance, CalvoMex.EZAnything.Data.UnitsOfMeasurement_Legacy.Metric, mtypeNew, item.Radius);
                    double converted = _mainVM.GetUnitStringAndConvertedValue(lowerBase, _mainVM.unitMappings[mtypeNew], mtypeNew, item.Radius).Item1;
                    lowerSeries.Points.Add(new SeriesPoint(item.GetTimeStampAsDateTime(), converted));
                }

                if (item.UpperToleranceEnabled)
                {
                    double upperBase = _mainVM.ConvertToBaseUnit(item.UpperTolerance, CalvoMex.EZAnything.Data.UnitsOfMeasurement_Legacy.Metric, mtypeNew, item.Radius);
                    double converted = _mainVM.GetUnitStringAndConvertedValue(upperBase, _mainVM.unitMappings[mtypeNew], mtypeNew, item.Radius).Item1;
                    upperSeries.Points.Add(new SeriesPoint(item.GetTimeStampAsDateTime(), converted));
                }
            }
            // A series with no points is not added, so a chart can show one tolerance line or
            // none.
            if (upperSeries.Points.Count > 0) ChartSeries.Add(upperSeries);
            if (lowerSeries.Points.Count > 0) ChartSeries.Add(lowerSeries);
        }

        private void BuildPassFailSeries(List<CalvoMex.EZAnything.Data.Models.PLSMeasurements> list)
        {
            var lineSeries = new LineSeries2D
            {
                DisplayName = "Pass/Fail",
                Brush = new SolidColorBrush(Colors.MediumPurple),
                MarkerVisible = false,
                CrosshairEnabled = true,
                LineStyle = new LineStyle(_lineThickness)
            };

            foreach (var item in list)
            {
                // Pass plots as 1 and every other verdict as 0, drawn alongside the converted
                // values.
                int passFail = (item.Verdict == (int)CalvoMex.EZAnything.Data.Verdict.Pass) ? 1 : 0;
                lineSeries.Points.Add(new SeriesPoint(item.GetTimeStampAsDateTime(), passFail));
            }
            if (lineSeries.Points.Count > 0) ChartSeries.Add(lineSeries);
        }
    }
}
