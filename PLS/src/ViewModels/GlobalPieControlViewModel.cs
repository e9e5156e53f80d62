/*
 * Shows, as one pie chart, how many measurements end in each LED state. A refresh can come from
 * the constructor, from RefreshCommand, or from a change to the main view model's PLSValues,
 * CurrentModel or CurrentOperation. Each refresh reloads the shared JSON settings file and picks
 * the query whose ChartID matches this chart. It then filters the main view model's measurements
 * with that query and rebuilds the series on the dispatcher thread. Settings are re-read on every
 * refresh that gets past the null checks, so edits to the file apply the next time the chart
 * refreshes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Charts;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.MVVM;
using GalaSoft.MvvmLight.CommandWpf;
using Newtonsoft.Json;
using PLS.Data;
using PLS.Data.Models;

namespace PLS.ViewModels
{
    // GlobalPieControlViewModel: builds and maintains a single pie chart presenting the
    // counts of each possible final state across the measurements selected by the chart's query.
    public class GlobalPieControlViewModel : BindableBase
    {
        /// <summary>
        /// Supplies PLSValues, CurrentModel and CurrentOperation. It stays null after the
        /// parameterless constructor, and RefreshChart then returns at once.
        /// </summary>
        private readonly MainViewModel _mainVM;
        /// <summary>
        /// Matched against each saved query's ChartID, ignoring case, to choose this chart's query.
        /// </summary>
        private readonly string _chartID;

        /// <summary>
        /// Replaced on every LoadSettings call; it is never left null once LoadSettings has run.
        /// </summary>
        private GraphQuerySettingsFile _settingsData;
        /// <summary>
        /// Every instance started with the same StartupParam reads the same file and tells its
        /// query apart only by ChartID.
        /// </summary>
        private readonly string _settingsFilePath;

        // The chart series shown in the workspace.
        public ObservableCollection<Series> ChartSeries { get; }

        // Pie chart fields.
        private string _chartTitle;
        private int _totalVehicles;
        private int _totalDoors;
        private string _centerMessage;
        private bool _isCenterMessageVisible;

        // Commands.
        public RelayCommand RefreshCommand { get; }

        public string ChartTitle
        {
            get { return _chartTitle; }
            set { SetValue(ref _chartTitle, value); }
        }

        public int TotalVehicles
        {
            get { return _totalVehicles; }
            set { SetValue(ref _totalVehicles, value); }
        }

        public int TotalDoors
        {
            get { return _totalDoors; }
            set { SetValue(ref _totalDoors, value); }
        }

        public string CenterMessage
        {
            get { return _centerMessage; }
            set { SetValue(ref _centerMessage, value); }
        }

        public bool IsCenterMessageVisible
        {
            get { return _isCenterMessageVisible; }
            set { SetValue(ref _isCenterMessageVisible, value); }
        }

        public GlobalPieControlViewModel()
        {
        }

        public GlobalPieControlViewModel(MainViewModel mainVM, string chartID = null)
        {
            _mainVM = mainVM;
            // A null, empty or whitespace ID is replaced by a new random GUID.
            _chartID = string.IsNullOrWhiteSpace(chartID)
                ? Guid.NewGuid().ToString()
                : chartID;
            _settingsFilePath =
                @"C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam +
                @"\Settings\GlobalPieControlSettings.json";

            ChartSeries = new ObservableCollection<Series>();
            RefreshCommand = new RelayCommand(RefreshChart);

            if (_mainVM != null)
            {
                _mainVM.PropertyChanged += MainVM_PropertyChanged;
            }

            // Loading here sets _settingsData even when mainVM is null, a case in which
            // RefreshChart returns before loading.
            LoadSettings();
            RefreshChart();
        }

        private void MainVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only these three properties trigger a rebuild; changes to any other property are
            // ignored.
            switch (e.PropertyName)
            {
                case nameof(MainViewModel.PLSValues):
                case nameof(MainViewModel.CurrentModel):
                case nameof(MainViewModel.CurrentOperation):
                    RefreshChart();
                    break;
            }
        }

        private void LoadSettings()
        {
            // A missing file gives empty default settings, not an error.
            if (!File.Exists(_settingsFilePath))
            {
                _settingsData = new GraphQuerySettingsFile();
                return;
            }

            try
            {
                string json = File.ReadAllText(_settingsFilePath);
                // JSON that deserializes to null, such as the literal null, also falls back to
                // defaults.
                _settingsData = JsonConvert.DeserializeObject<GraphQuerySettingsFile>(json) ?? new GraphQuerySettingsFile();
            }
            catch (Exception ex)
            {
                _settingsData = new GraphQuerySettingsFile();
                Console.WriteLine("Failed to load GlobalPieControl settings: " + ex.Message);
            }
        }

        public void RefreshChart()
        {
            if (_mainVM == null) return;
            if (_mainVM?.PLSValues == null) return;

            LoadSettings();

            // If several queries share this ID, List.Find returns the first one.
            var query = _settingsData?.Queries?.Find(q =>
                string.Equals(q.ChartID, _chartID, StringComparison.OrdinalIgnoreCase));

            // With no matching query, the previous series, title and totals stay as they were.
            if (query == null) return;

            var filtered = ApplyQueryFilter(query);
            // Only the totals and the center message change here; ChartSeries is not cleared on
            // this path.
            if (filtered.Count == 0)
            {
                TotalVehicles = 0;
                TotalDoors = 0;
                CenterMessage = PLS.Properties.strings.NoDataAvailableText;
                IsCenterMessageVisible = true;
                return;
            }

            IsCenterMessageVisible = false;

            // Invoke runs the rebuild on the UI dispatcher and blocks until it finishes, so the
            // bound collection is only changed on that thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ChartSeries.Clear();
                ChartTitle = query.Name ?? PLS.Properties.strings.GlobalPieChartTitleText;
                BuildPieSeries(filtered);
            });
        }

        private List<PLSMeasurements> ApplyQueryFilter(GraphQueryDefinition query)
        {
            // Works on a snapshot of PLSValues, so the query runs on a fixed copy.
            var source = _mainVM.PLSValues.ToList();
            long nowUnix = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            // The current operation's measurement types are compared as strings, matching the
            // ToString comparison in the filter below.
            var currentMeasurementTypes = _mainVM.CurrentOperation?.RequiredMeasurements?.Select(kv => kv.Key.Item2.ToString()).Distinct().ToList()
                                          ?? new List<string>();
            var currentDoorLocation = _mainVM.CurrentOperation?.DoorLocation;
            var currentModel = _mainVM.CurrentModel?.Id;

            // Each selection dimension passes everything for All, compares to the current model,
            // operation or door for Current, checks the query's list for Custom, and passes any
            // other mode. MaxDays compares age in days against Unix seconds: a record from 10 days
            // ago gives (now − ts) / 86400 = 10, which is over a limit of 7, so it is dropped. Age
            // bounds are inclusive. Results are sorted newest first and capped at MaxSamples, or
            // at 200 when MaxSamples is unset.
            return source
                .Where(x =>
                {
                    if (query.MeasurementTypeMode == SelectionMode.All) return true;
                    if (query.MeasurementTypeMode == SelectionMode.Current)
                        return currentMeasurementTypes.Contains(x.PLSMeasurementType.ToString());
                    return query.MeasurementTypeMode != SelectionMode.Custom ||
                           query.MeasurementType.Contains(x.PLSMeasurementType.ToString());
                })
                .Where(x =>
                {
                    if (query.ModelMode == SelectionMode.All) return true;
                    if (query.ModelMode == SelectionMode.Current) return x.ModelId == currentModel;
                    return query.ModelMode != SelectionMode.Custom || query.Model.Contains(x.ModelId);
                })
                .Where(x =>
                {
                    if (query.DoorLocationMode == SelectionMode.All) return true;
                    if (query.DoorLocationMode == SelectionMode.Current)
                        return x.DoorLocation == currentDoorLocation;
                    return query.DoorLocationMode != SelectionMode.Custom || query.DoorLocation.Contains(x.DoorLocation.ToString());
                })
                .Where(x => !query.MaxDays.HasValue || (nowUnix - x.TimeStamp) / 86400.0 <= query.MaxDays.Value)
                .Where(x => !query.MinAge.HasValue || x.Age >= query.MinAge.Value)
                .Where(x => !query.MaxAge.HasValue || x.Age <= query.MaxAge.Value)
                .OrderByDescending(x => x.TimeStamp)
                .Take(query.MaxSamples ?? 200)
                .ToList();
        }

        // Builds a single pie series containing counts for each possible final state.
        private void BuildPieSeries(List<PLSMeasurements> list)
        {
            // The label pattern shows each slice as its share of the total.
            var pieSeries = new PieSeries2D
            {
                DisplayName = "Vehicle Status",
                LabelsVisibility = true,
                Label = new SeriesLabel
                {
                    Indent = 20,
                    TextPattern = "{VP:0%}"
                },
            };

            // One point per state in a fixed order. A record with any other LedState value is
            // counted in no slice. With 3 InTolerance and 2 Warning records, the slices read 60%
            // and 40%.
            pieSeries.Points.Add(new SeriesPoint(PLS.Properties.strings.IncompleteText, list.Count(x => x.LedState == (int)LedState.NotFinished)));
            pieSeries.Points.Add(new SeriesPoint(PLS.Properties.strings.WithinToleranceText, list.Count(x => x.LedState == (int)LedState.InTolerance)));
            pieSeries.Points.Add(new SeriesPoint(PLS.Properties.strings.WarningText, list.Count(x => x.LedState == (int)LedState.Warning)));
            pieSeries.Points.Add(new SeriesPoint(PLS.Properties.strings.ExceededToleranceText, list.Count(x => x.LedState == (int)LedState.OutOfTolerance)));

            // Afterwards ChartSeries holds only this series.
            ChartSeries.Clear();
            ChartSeries.Add(pieSeries);

            // Vehicles are counted by distinct VIN and doors by record, so two records with one
            // VIN give 1 vehicle and 2 doors.
            TotalVehicles = list.Select(m => m.Vin).Distinct().Count();
            TotalDoors = list.Count;
        }
    }
}
