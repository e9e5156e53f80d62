/*
 * Builds and draws a DevExpress stacked bar chart that counts measurements per configured shift
 * and per calendar day, split into incomplete, within, warning and exceeded states.
 * LoadShiftGraphData reads the settings spreadsheet into shiftDetails and GraphBy: shift names and
 * times, the display mode, a day count, start and end dates and an optional threshold.
 * GetGraphData then filters MainViewModel.PLSValues by a date window and by each shift's hours,
 * and stores one ChartTable row per day and shift in ChartData. UpdateDataByNumbers or
 * UpdateDataByPercent turn ChartData into four series per row on the UI dispatcher.
 * LoadShiftGraphData must run before GetGraphData, and DataContext must be a MainViewModel from
 * construction on, because several methods cast it. A PLSValues change recomputes ChartData and
 * redraws in the current mode until ClearUI detaches the handlers.
 */
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.XtraPrinting;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Utils;
using Excel;
using Microsoft.Win32;
using PLS.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Eventing.Reader;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using PLS.ViewModels;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Ink;
using Label = System.Windows.Controls.Label;
using PLS.Data;

namespace PLS.Controls.Summary
{
    public partial class ShiftBarControl : UserControl, IExtensibleUI, IExtensibleChartUI
    {
        /// <summary>
        /// One chart row: a calendar day, one shift name and the four state counts for that shift's
        /// measurements on that day.
        /// </summary>
        struct ChartTable
        {
            /// <summary>
            /// Midnight of the day the shift starts on, taken from the day list built in
            /// GetGraphData; only its month and day reach the chart argument.
            /// </summary>
            public DateTime dt;
            public string ShiftName;
            public int ShiftBarChartNotFinishedSamplesNumber;
            public int ShiftBarChartGoodSamplesNumber;
            public int ShiftBarChartWarningSamplesNumber;
            public int ShiftBarChartOutOfToleranceSamplesNumber;
        }
        /// <summary>
        /// Distinct shift names collected by GetGraphData; names are added when first seen and not
        /// removed between refreshes.
        /// </summary>
        List<string> ShiftNameList = new List<string>();
        /// <summary>
        /// Reassigned on each day-and-shift pass in GetGraphData, so afterwards it holds only the
        /// last pass's measurements.
        /// </summary>
        List<PLSMeasurements> PLSValues = new List<PLSMeasurements>();
        List<ChartTable> ChartData = new List<ChartTable>();
        /// <summary>
        /// These four counters are written by CountLedStatesNumber through ref, which zeroes them
        /// first, so after each call they hold one shift's counts, not a running total.
        /// </summary>
        private int NotFinishedSamplesNumber;
        private int GoodSamplesNumber;
        private int WarningSamplesNumber;
        private int OutOfToleranceSamplesNumber;

        /// <summary>
        /// ShiftDetails is a struct, so code that writes to it (for example GetGraphData setting
        /// ShiftEndDate) changes this field in place, not a copy. LoadShiftGraphData
        /// fills it from the settings sheet before the first GetGraphData call.
        /// </summary>
        public ShiftDetails shiftDetails;

        string controlName = "ShiftBarControl";
        Uri iconUri = new Uri("pack://application:,,,/Resources/defaultClientLogo.png", UriKind.RelativeOrAbsolute);
        /// <summary>
        /// Per-startup-parameter settings folder; the trailing backslash matters because
        /// LoadShiftGraphData appends the file name directly.
        /// </summary>
        string SettingsBaseFilePath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)System.Windows.Application.Current).StartupParam + @"\Settings\";

        /// <summary>
        /// Either "Number" or "Percent"; set by the radio buttons and overwritten by the
        /// spreadsheet's Graph By row. ExtraDataHandler and SetAdditionalWindowProperties treat any
        /// other value as "Number", and MainVM_PropertyChanged draws numbers for anything but
        /// "Percent".
        /// </summary>
        public string GraphBy = "Number";
        bool inModalWindow;
        Window parentWindow;

        public ShiftBarControl()
        {
            // The constructor computes ChartData but adds no series itself; series appear once
            // ExtraDataHandler, SetAdditionalWindowProperties, a radio button or a PLSValues
            // change calls one of the UpdateDataBy methods.
            InitializeComponent();
            // Must precede GetGraphData, which reads shiftDetails; it may also replace GraphBy and
            // report errors through the MainViewModel in DataContext.
            LoadShiftGraphData();
            GetGraphData();
            // Resets both axes to automatic ranges. The lines below then subscribe to the view
            // model so new measurements refresh the chart, and so ClearUI removes that
            // subscription again.
            xyDiagram2D.ActualAxisX.ActualVisualRange.SetAuto();
            xyDiagram2D.ActualAxisY.ActualVisualRange.SetAuto();

            ((MainViewModel)this.DataContext).PropertyChanged += MainVM_PropertyChanged;
            ((MainViewModel)this.DataContext).ClearUI += Deregister;
        }

        /// <summary>
        /// Reacts only to a change of PLSValues: it rebuilds ChartData from the view model, then
        /// redraws in the current mode.
        /// </summary>
        private void MainVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MainViewModel.PLSValues))
            {
                GetGraphData();
                if (GraphBy == "Percent")
                {
                    UpdateDataByPercent(ChartData);
                } else
                {
                    UpdateDataByNumbers(ChartData);
                }
            }
        }

        /// <summary>
        /// Detaches both handlers when the view model raises ClearUI, so the view model's events no
        /// longer call into this control.
        /// </summary>
        private void Deregister(object sender, EventArgs e)
        {
            ((MainViewModel)this.DataContext).PropertyChanged -= MainVM_PropertyChanged;
            ((MainViewModel)this.DataContext).ClearUI -= Deregister;
        }

        /// <summary>
        /// Recomputes ChartData and the state counters from scratch. The date window runs back from
        /// an end date by a number of days, one entry per calendar day. For each day, every
        /// configured shift's measurements are selected by time of day and counted into one
        /// ChartTable row. With shiftTimes null, no rows are produced.
        /// </summary>
        private void GetGraphData()
        {
            ChartData.Clear();
            List<DateTime> AllDates = new List<DateTime>();
            List<PLSMeasurements> measurementsList = new List<PLSMeasurements>();

            NotFinishedSamplesNumber = 0;
            GoodSamplesNumber = 0;
            WarningSamplesNumber = 0;
            OutOfToleranceSamplesNumber = 0;

            int days = shiftDetails.ShiftDays;
            // Fixed-range mode applies only when ShiftDays is 0 and the configured start falls on
            // a calendar day other than today; comparing formatted strings ignores the time of
            // day. In every other case the window rolls back from now.
            if (shiftDetails.ShiftDays == 0 && shiftDetails.ShiftStartDate.ToString("dd/MM/yyyy") != DateTime.Now.ToString("dd/MM/yyyy"))
            {
                // Set amount of Days to cover between shift Start and Stop time
                int shiftdays = Convert.ToInt32((shiftDetails.ShiftEndDate - shiftDetails.ShiftStartDate).TotalDays);
                // The count is kept locally, so later refreshes still use the configured range.
                days = shiftdays;
                // Example: start on day D and end on day D+4, both at midnight, gives shiftdays 4,
                // so both the filter and the day list cover D through D+4. Convert.ToInt32 rounds
                // a fractional day count to the nearest whole number, with halves going to the
                // even number.
                measurementsList = GetPLSMeasurementsByDate(GetPLSMeasurements(), shiftdays, shiftDetails.ShiftEndDate);
            }
            else
            {
                // Rolling mode: the end becomes now, written into the shiftDetails field itself.
                // ShiftDays 2 with now on day D covers D-2, D-1 and D; ShiftDays 0 with a start of
                // today covers only today.
                shiftDetails.ShiftEndDate = DateTime.Now;
                measurementsList = GetPLSMeasurementsByDate(GetPLSMeasurements(), shiftDetails.ShiftDays, shiftDetails.ShiftEndDate);
            }
            DateTime EndDate = shiftDetails.ShiftEndDate;
            // The start is derived from the end, so the window always covers the day count before
            // EndDate's calendar day, plus that day itself.
            DateTime StartDate = shiftDetails.ShiftEndDate.AddDays(-days);

            // Steps from the start's midnight through the end's calendar day, both inclusive,
            // adding each midnight to AllDates.
            for (var date = StartDate.Date; date.Date <= EndDate.Date; date = date.AddDays(1))
            {
                AllDates.Add(date);
            }
            // A start date after the end date gives no days; the chart then stays empty.
            if (AllDates.Count == 0)
            {
                return;
            }

            // Walks the same days again; for each day, every shift in the configured order yields
            // one row, so rows come out ordered by day and then by shift.
            for (var dt = AllDates.First(); dt.Date <= AllDates.Last(); dt = dt.AddDays(1))
            {
                if (shiftDetails.shiftTimes != null)
                {
                    for (var i = 0; i < shiftDetails.shiftTimes.Count; i++)
                    {
                        // To check for shift that ends pass midnight
                        bool toTimeIsNextDay = false;
                        // From at or after To marks a shift that crosses midnight, so 22:00 to
                        // 06:00 runs into the next day, and equal times span a full day. The
                        // comparison uses the whole DateTime values as read from the sheet, so it
                        // matches a time-of-day comparison only when both carry the same date
                        // part.
                        if (shiftDetails.shiftTimes[i].FromTime >= shiftDetails.shiftTimes[i].ToTime)
                        {
                            toTimeIsNextDay = true;
                        }
                        // Selects this shift's measurements for this day out of the date-filtered
                        // list.
                        PLSValues = GetPLSMeasurementsByTime(measurementsList, dt, shiftDetails.shiftTimes[i].FromTime, shiftDetails.shiftTimes[i].ToTime, toTimeIsNextDay);
                        if (!ShiftNameList.Contains(shiftDetails.shiftTimes[i].ShiftName)){ ShiftNameList.Add(shiftDetails.shiftTimes[i].ShiftName); }
                        // Argument order matches the parameters: not finished, warning, in
                        // tolerance, out of tolerance.
                        CountLedStatesNumber(PLSValues, ref NotFinishedSamplesNumber, ref WarningSamplesNumber, ref GoodSamplesNumber, ref OutOfToleranceSamplesNumber);

                        // The row copies the counter values at this moment, so the next shift's
                        // counting does not alter it.
                        ChartTable chartValue = new ChartTable();
                        chartValue.dt = dt;
                        chartValue.ShiftName = shiftDetails.shiftTimes[i].ShiftName;
                        chartValue.ShiftBarChartNotFinishedSamplesNumber = NotFinishedSamplesNumber;
                        chartValue.ShiftBarChartGoodSamplesNumber = GoodSamplesNumber;
                        chartValue.ShiftBarChartWarningSamplesNumber = WarningSamplesNumber;
                        chartValue.ShiftBarChartOutOfToleranceSamplesNumber = OutOfToleranceSamplesNumber;
                        ChartData.Add(chartValue);
                    }
                }
            }
        }

        /// <summary>
        /// The argument is not used; this re-applies the current GraphBy mode. It sets the Y title
        /// and axis label pattern, where {VP:0%} shows each value as a whole-number share of its
        /// stack, then redraws from the existing ChartData without recomputing it. Any unknown mode
        /// is reset to "Number".
        /// </summary>
        public void ExtraDataHandler(string _samplesNumberStr)
        {
            if (GraphBy == "Number")
            {
                GraphBy = "Number";
                yTitle.Content = "Total No. of Doors";
                if (xyDiagram2D.AxisY.Label == null)
                {
                    xyDiagram2D.AxisY.Label = new AxisLabel();
                }
                xyDiagram2D.AxisY.Label.TextPattern = "{V}";
                UpdateDataByNumbers(ChartData);
            }
            else if (GraphBy == "Percent")
            {
                GraphBy = "Percent";
                yTitle.Content = "Total % of Doors";
                if (xyDiagram2D.AxisY.Label == null)
                {
                    xyDiagram2D.AxisY.Label = new AxisLabel();
                }
                xyDiagram2D.AxisY.Label.TextPattern = "{VP:0%}";
                UpdateDataByPercent(ChartData);
            }
            else
            {
                GraphBy = "Number";
                yTitle.Content = "Total No. of Doors";
                if (xyDiagram2D.AxisY.Label == null)
                {
                    xyDiagram2D.AxisY.Label = new AxisLabel();
                }
                xyDiagram2D.AxisY.Label.TextPattern = "{V}";
                UpdateDataByNumbers(ChartData);
            }
        }

        /// <summary>
        /// Passes only the first argument on. A call with one argument binds to the
        /// single-parameter overload, because C# prefers a candidate that needs no default-filled
        /// parameter, so this one runs only when both arguments are given.
        /// </summary>
        public void ExtraDataHandler(string _samplesNumberStr, string _holeRadiusPercent = "50")
        {
            this.ExtraDataHandler(_samplesNumberStr);
        }

        /// <summary>
        /// These interface members do nothing here; measurements reach this control through
        /// MainViewModel.PLSValues, not through AddMeasurements.
        /// </summary>
        public void SetCommandHandler(Action<string> command)
        {
        }
        public void HandleCommand(string command)
        {
        }

        public void SetCurrentLocation(Location currentLocation) { }

        public void SetCurrentModel(Model currentModel) { }

        public void EmptyMeasurements() { }

        public void AddMeasurements(List<Measurement> _measurementsList) { }

        public bool InModalWindow { get => inModalWindow; set => inModalWindow = value; }
        /// <summary>
        /// Draws absolute counts. Runs on the application dispatcher, so it can be called from the
        /// view-model event, and rebuilds every series from ChartData. Each row becomes four
        /// single-point stacked series, one per state, that share the row's day as the argument and
        /// the shift name as StackedGroup. Each day therefore shows one stack per shift, side by
        /// side. Example: counts 2, 10, 1 and 0 give a stack 13 high with segments gray 2, green
        /// 10, goldenrod 1 and red 0.
        /// </summary>
        private void UpdateDataByNumbers(List<ChartTable> ChartData)
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // Existing series and the automatic ranges are reset only when the Y axis has an
                // actual visual range.
                if (((XYDiagram2D)ShiftBarChartControl.Diagram).AxisY.ActualVisualRange != null)
                {
                    ((XYDiagram2D)ShiftBarChartControl.Diagram).AxisX.ActualVisualRange.SetAuto();
                    ((XYDiagram2D)ShiftBarChartControl.Diagram).AxisY.ActualVisualRange.SetAuto();
                    ShiftBarChartControl.Diagram.Series.Clear();
                }
                foreach (ChartTable chartValue in ChartData)
                {
                    // BeginInit and EndInit enclose each row's four series, so the chart handles
                    // that row's additions as one batch; rows without a shift name still pass
                    // through the pair.
                    ShiftBarChartControl.BeginInit();
                    if (chartValue.ShiftName != null)
                    {
                        // The argument is the month and day without leading zeros or year. The
                        // scale is qualitative, and rows arrive in date order, so the day
                        // arguments are added in that order.
                        var monthDate = chartValue.dt.Month.ToString();
                        var dayDate = chartValue.dt.Day.ToString();
                        var ShiftName = chartValue.ShiftName;

                        string argument = monthDate + "/" + dayDate; //add Date first so correct order

                        string ChartArgument = chartValue.ShiftName + "\r\n" + monthDate + "/" + dayDate;

                        // Each series is kept out of the legend because every row adds its own
                        // four; the legend is switched on afterwards for the first set only.
                        // SetSeriesAxisX attaches every series to axisx0.
                        BarSideBySideStackedSeries2D IncompleteBarSeries = new BarSideBySideStackedSeries2D();
                        IncompleteBarSeries.ArgumentScaleType = ScaleType.Qualitative;
                        IncompleteBarSeries.DisplayName = "Incomplete";
                        IncompleteBarSeries.StackedGroup = ShiftName;
                        IncompleteBarSeries.Brush = Brushes.Gray;
                        IncompleteBarSeries.LabelsVisibility = true;
                        IncompleteBarSeries.Label = new SeriesLabel();
                        IncompleteBarSeries.Label.TextPattern = "{v}";
                        IncompleteBarSeries.ShowInLegend = false;
                        IncompleteBarSeries.Model = new BorderlessSimpleBar2DModel();
                        IncompleteBarSeries.Points.Add(new SeriesPoint(argument, chartValue.ShiftBarChartNotFinishedSamplesNumber));
                        XYDiagram2D.SetSeriesAxisX(IncompleteBarSeries, axisx0);
                        IncompleteBarSeries.Visible = true;
                        IncompleteBarSeries.CrosshairLabelPattern = "{G} - {S} : {VP}";

                        BarSideBySideStackedSeries2D WithinBarSeries = new BarSideBySideStackedSeries2D();
                        WithinBarSeries.ArgumentScaleType = ScaleType.Qualitative;
                        WithinBarSeries.DisplayName = "Within";
                        WithinBarSeries.StackedGroup = ShiftName;
                        WithinBarSeries.Brush = Brushes.Green;
                        WithinBarSeries.LabelsVisibility = true;
                        WithinBarSeries.Label = new SeriesLabel();
                        WithinBarSeries.Label.TextPattern = "{v}";
                        WithinBarSeries.ShowInLegend = false;
                        WithinBarSeries.Model = new BorderlessSimpleBar2DModel();
                        WithinBarSeries.Points.Add(new SeriesPoint(argument, chartValue.ShiftBarChartGoodSamplesNumber));
                        XYDiagram2D.SetSeriesAxisX(WithinBarSeries, axisx0);
                        WithinBarSeries.Visible = true;
                        WithinBarSeries.CrosshairLabelPattern = "{G} - {S} : {VP}";

                        BarSideBySideStackedSeries2D WarningBarSeries = new BarSideBySideStackedSeries2D();
                        WarningBarSeries.ArgumentScaleType = ScaleType.Qualitative;
                        WarningBarSeries.DisplayName = "Warning";
                        WarningBarSeries.StackedGroup = ShiftName;
                        WarningBarSeries.Brush = Brushes.Goldenrod;
                        WarningBarSeries.Label = new SeriesLabel();
                        WarningBarSeries.LabelsVisibility = true;
                        WarningBarSeries.Label.TextPattern = "{v}";
                        WarningBarSeries.ShowInLegend = false;
                        WarningBarSeries.Model = new BorderlessSimpleBar2DModel();
                        WarningBarSeries.Points.Add(new SeriesPoint(argument, chartValue.ShiftBarChartWarningSamplesNumber));
                        XYDiagram2D.SetSeriesAxisX(WarningBarSeries, axisx0);
                        WarningBarSeries.Visible = true;
                        WarningBarSeries.CrosshairLabelPattern = "{G} - {S} : {VP}";

                        BarSideBySideStackedSeries2D ExceededBarSeries = new BarSideBySideStackedSeries2D();
                        ExceededBarSeries.ArgumentScaleType = ScaleType.Qualitative;
                        ExceededBarSeries.DisplayName = "Exceeded";
                        ExceededBarSeries.StackedGroup = ShiftName;
                        ExceededBarSeries.Brush = Brushes.Red;
                        ExceededBarSeries.Label = new SeriesLabel();
                        ExceededBarSeries.LabelsVisibility = true;
                        ExceededBarSeries.Label.TextPattern = "{v}";
                        ExceededBarSeries.ShowInLegend = false;
                        ExceededBarSeries.Model = new BorderlessSimpleBar2DModel();
                        ExceededBarSeries.Points.Add(new SeriesPoint(argument, chartValue.ShiftBarChartOutOfToleranceSamplesNumber));
                        XYDiagram2D.SetSeriesAxisX(ExceededBarSeries, axisx0);
                        ExceededBarSeries.Visible = true;
                        ExceededBarSeries.CrosshairLabelPattern = "{G} - {S} : {VP}";

                        (ShiftBarChartControl.Diagram as XYDiagram2D).Series.Add(IncompleteBarSeries);
                        (ShiftBarChartControl.Diagram as XYDiagram2D).Series.Add(WithinBarSeries);
                        (ShiftBarChartControl.Diagram as XYDiagram2D).Series.Add(WarningBarSeries);
                        (ShiftBarChartControl.Diagram as XYDiagram2D).Series.Add(ExceededBarSeries);
                    }
                    ShiftBarChartControl.EndInit();
                }
                // Series are added four at a time in the order incomplete, within, warning,
                // exceeded, so any non-zero count means the first four form one full set, and they
                // supply the legend entries.
                if ((ShiftBarChartControl.Diagram as XYDiagram2D).Series.Count > 0)
                {
                    (ShiftBarChartControl.Diagram as XYDiagram2D).Series[0].ShowInLegend = true;
                    (ShiftBarChartControl.Diagram as XYDiagram2D).Series[1].ShowInLegend = true;
                    (ShiftBarChartControl.Diagram as XYDiagram2D).Series[2].ShowInLegend = true;
                    (ShiftBarChartControl.Diagram as XYDiagram2D).Series[3].ShowInLegend = true;
                }
                // The label reads "Min Required: " followed by the threshold when the sheet gives
                // one; otherwise it is empty and no line is drawn.
                var minimumLabel = shiftDetails.ThresholdNumber.HasValue
                    ? $"Min Required: {shiftDetails.ThresholdNumber.Value}"
                    : "";
                // Replaces any constant line on the Y axis with the threshold, drawn in count
                // units to match this mode.
                ApplyThresholdLine(shiftDetails.ThresholdNumber, minimumLabel);
                // Hides value labels again if the diagram is currently small.
                CheckHeightWidth(this, new RoutedEventArgs());
            }
            ), DispatcherPriority.Background);
        }

        /// <summary>
        /// Percent variant of UpdateDataByNumbers: full-stacked series scale each shift's stack to
        /// 100%. Multiplying all four counts by 10 leaves the shares unchanged. Example: 2, 10, 1
        /// and 0 become 20, 100, 10 and 0, shown as 15%, 77%, 8% and 0%. Dispatcher.Invoke without
        /// a priority argument runs at Send priority.
        /// </summary>
        private void UpdateDataByPercent(List<ChartTable> ChartData)
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (((XYDiagram2D)ShiftBarChartControl.Diagram).AxisY.ActualVisualRange != null)
                {
                    ((XYDiagram2D)ShiftBarChartControl.Diagram).AxisX.ActualVisualRange.SetAuto();
                    ((XYDiagram2D)ShiftBarChartControl.Diagram).AxisY.ActualVisualRange.SetAuto();
                    ShiftBarChartControl.Diagram.Series.Clear();
                }
                foreach (ChartTable chartValue in ChartData)
                {
                    ShiftBarChartControl.BeginInit();
                    if (chartValue.ShiftName != null)
                    {
                        var monthDate = chartValue.dt.Month.ToString();
                        var dayDate = chartValue.dt.Day.ToString();
                        var ShiftName = chartValue.ShiftName;

                        string argument = monthDate + "/" + dayDate; //add Date first so correct order

                        string ChartArgument = chartValue.ShiftName + "\r\n" + monthDate + "/" + dayDate;

                        BarSideBySideFullStackedSeries2D IncompleteBarSeries = new BarSideBySideFullStackedSeries2D();
                        IncompleteBarSeries.ArgumentScaleType = ScaleType.Qualitative;
                        IncompleteBarSeries.DisplayName = "Incomplete";
                        IncompleteBarSeries.StackedGroup = ShiftName;
                        IncompleteBarSeries.Brush = Brushes.Gray;
                        IncompleteBarSeries.LabelsVisibility = true;
                        IncompleteBarSeries.ShowInLegend = false;
                        IncompleteBarSeries.Model = new BorderlessSimpleBar2DModel();
                        IncompleteBarSeries.Points.Add(new SeriesPoint(argument, chartValue.ShiftBarChartNotFinishedSamplesNumber*10));
                        XYDiagram2D.SetSeriesAxisX(IncompleteBarSeries, axisx0);
                        IncompleteBarSeries.Visible = true;
                        IncompleteBarSeries.CrosshairLabelPattern = "{G} - {S} : {VP:0%}";
                        // The series is created without a label, so one is added before the
                        // percent pattern is set.
                        if (IncompleteBarSeries.Label == null)
                        {
                            IncompleteBarSeries.Label = new SeriesLabel();
                        }
                        IncompleteBarSeries.Label.TextPattern = "{VP:0%}";

                        BarSideBySideFullStackedSeries2D WithinBarSeries = new BarSideBySideFullStackedSeries2D();
                        WithinBarSeries.ArgumentScaleType = ScaleType.Qualitative;
                        WithinBarSeries.DisplayName = "Within";
                        WithinBarSeries.StackedGroup = ShiftName;
                        WithinBarSeries.Brush = Brushes.Green;
                        WithinBarSeries.LabelsVisibility = true;
                        WithinBarSeries.ShowInLegend = false;
                        WithinBarSeries.Model = new BorderlessSimpleBar2DModel();
                        WithinBarSeries.Points.Add(new SeriesPoint(argument, chartValue.ShiftBarChartGoodSamplesNumber*10));
                        XYDiagram2D.SetSeriesAxisX(WithinBarSeries, axisx0);
                        WithinBarSeries.Visible = true;
                        WithinBarSeries.CrosshairLabelPattern = "{G} - {S} : {VP:0%}";
                        if (WithinBarSeries.Label == null)
                        {
                            WithinBarSeries.Label = new SeriesLabel();
                        }
                        WithinBarSeries.Label.TextPattern = "{VP:0%}";

                        BarSideBySideFullStackedSeries2D WarningBarSeries = new BarSideBySideFullStackedSeries2D();
                        WarningBarSeries.ArgumentScaleType = ScaleType.Qualitative;
                        WarningBarSeries.DisplayName = "Warning";
                        WarningBarSeries.StackedGroup = ShiftName;
                        WarningBarSeries.Brush = Brushes.Goldenrod;
                        WarningBarSeries.LabelsVisibility = true;
                        WarningBarSeries.ShowInLegend = false;
                        WarningBarSeries.Model = new BorderlessSimpleBar2DModel();
                        WarningBarSeries.Points.Add(new SeriesPoint(argument, chartValue.ShiftBarChartWarningSamplesNumber*10));
                        XYDiagram2D.SetSeriesAxisX(WarningBarSeries, axisx0);
                        WarningBarSeries.Visible = true;
                        WarningBarSeries.CrosshairLabelPattern = "{G} - {S} : {VP:0%}";
                        if (WarningBarSeries.Label == null)
                        {
                            WarningBarSeries.Label = new SeriesLabel();
                        }
                        WarningBarSeries.Label.TextPattern = "{VP:0%}";

                        BarSideBySideFullStackedSeries2D ExceededBarSeries = new BarSideBySideFullStackedSeries2D();
                        ExceededBarSeries.ArgumentScaleType = ScaleType.Qualitative;
                        ExceededBarSeries.DisplayName = "Exceeded";
                        ExceededBarSeries.StackedGroup = ShiftName;
                        ExceededBarSeries.Brush = Brushes.Red;
                        ExceededBarSeries.LabelsVisibility = true;
                        ExceededBarSeries.ShowInLegend = false;
                        ExceededBarSeries.Model = new BorderlessSimpleBar2DModel();
                        ExceededBarSeries.Points.Add(new SeriesPoint(argument, chartValue.ShiftBarChartOutOfToleranceSamplesNumber*10));
                        XYDiagram2D.SetSeriesAxisX(ExceededBarSeries, axisx0);
                        ExceededBarSeries.Visible = true;
                        ExceededBarSeries.CrosshairLabelPattern = "{G} - {S} : {VP:0%}";
                        ExceededBarSeries.ToolTipSeriesPattern = "{VP:0%";
                        if (ExceededBarSeries.Label == null)
                        {
                            ExceededBarSeries.Label = new SeriesLabel();
                        }
                        ExceededBarSeries.Label.TextPattern = "{VP:0%}";

                        (ShiftBarChartControl.Diagram as XYDiagram2D).Series.Add(IncompleteBarSeries);
                        (ShiftBarChartControl.Diagram as XYDiagram2D).Series.Add(WithinBarSeries);
                        (ShiftBarChartControl.Diagram as XYDiagram2D).Series.Add(WarningBarSeries);
                        (ShiftBarChartControl.Diagram as XYDiagram2D).Series.Add(ExceededBarSeries);
                    }
                    ShiftBarChartControl.EndInit();
                }
                // Needs at least one full set of four before it enables the legend for indexes 0
                // to 3.
                if ((ShiftBarChartControl.Diagram as XYDiagram2D).Series.Count > 3)
                {
                    (ShiftBarChartControl.Diagram as XYDiagram2D).Series[0].ShowInLegend = true;
                    (ShiftBarChartControl.Diagram as XYDiagram2D).Series[1].ShowInLegend = true;
                    (ShiftBarChartControl.Diagram as XYDiagram2D).Series[2].ShowInLegend = true;
                    (ShiftBarChartControl.Diagram as XYDiagram2D).Series[3].ShowInLegend = true;
                }
                // Percent mode removes any threshold line, since the threshold is an absolute
                // count and this axis runs from 0 to 100%.
                ApplyThresholdLine(null, "");
                CheckHeightWidth(this, new RoutedEventArgs());
            }
            ));
        }

        /// <summary>
        /// Redraws ChartData in the current mode without recomputing it; any GraphBy other than
        /// "Percent" draws counts.
        /// </summary>
        public void SetAdditionalWindowProperties()
        {
            if (GraphBy == "Number")
            {
                UpdateDataByNumbers(ChartData);
            } else if (GraphBy == "Percent")
            {
                UpdateDataByPercent(ChartData);
            } else
            {
                UpdateDataByNumbers(ChartData);
            }
            CheckHeightWidth(this, new RoutedEventArgs());
        }

        /// <summary>
        /// The third argument, EndDate, is the end of the window. The window reaches ShiftDays days
        /// back from it.
        /// </summary>
        List<PLSMeasurements> GetPLSMeasurementsByDate(List<PLSMeasurements> ListByDate, int ShiftDays, DateTime EndDate)
        {
            var unfilteredMeasurementsList = new List<PLSMeasurements>();  
            // Delegates entirely to FilterByDate; the date window rule lives there.
            var measurementsList = FilterByDate(ListByDate, ShiftDays, EndDate);

            return measurementsList;
        }

        /// <summary>
        /// Copies the view model's PLSValues, newest first. Both reads happen through
        /// Dispatcher.Invoke, which waits for completion, so the list is filled before it is
        /// returned. When the collection is empty, an empty list comes back. Later filters keep
        /// this order, and the counts do not depend on it.
        /// </summary>
        List<PLSMeasurements> GetPLSMeasurements()
        {
            var measurementsList = new List<PLSMeasurements>();  // list to store filtered and sorted measurements
            int meascount = 0;
            Application.Current.Dispatcher.Invoke(() =>
            {
                meascount = ((MainViewModel)this.DataContext).PLSValues.Count;
            });

            if (meascount == 0)
            {
                return measurementsList;
            }
            else
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // Transfer new data
                        measurementsList.AddRange(((MainViewModel)this.DataContext).PLSValues.OrderByDescending(m => m.TimeStamp));
                    }
                ), DispatcherPriority.Background);
            }
            return measurementsList;
        }

        /// <summary>
        /// Picks the measurements of one shift on one day, with both ends inclusive. A measurement
        /// exactly at a boundary between adjacent shifts, such as 14:00 in 06:00-14:00 and
        /// 14:00-22:00, is counted in both. For an overnight shift, times at or after From on Date
        /// are kept, together with times at or before To on the following day.
        /// </summary>
        List<PLSMeasurements> GetPLSMeasurementsByTime(List<PLSMeasurements> pLSMeasurements, DateTime Date, DateTime fromTime, DateTime toTime, bool toTimeIsNextDay)
        {
            List<PLSMeasurements> shiftMeasurements = new List<PLSMeasurements>();
            foreach (PLSMeasurements measurement in pLSMeasurements)
            {
                // Unix timestamps are converted with ConvertUnixToDateTime before any date or time
                // comparison.
                DateTime measDate = measurement.TimeStamp.ConvertUnixToDateTime();
                if (measDate.Date == Date.Date)
                {
                    if (toTimeIsNextDay == true)
                    {
                        // Overnight shift, same day: only the lower bound applies, so 22:00 to
                        // 06:00 keeps 22:00 through the end of Date.
                        if (fromTime.TimeOfDay <= measDate.TimeOfDay)
                        { shiftMeasurements.Add(measurement); }
                    }
                    else
                    {
                        // Same-day shift: From <= time <= To by time of day. The else-if keeps
                        // times at or before To when From's time of day is at or after To's
                        // although the flag is false, which happens when the full DateTime values
                        // compare the other way.
                        if ((fromTime.TimeOfDay <= measDate.TimeOfDay) && (measDate.TimeOfDay <= toTime.TimeOfDay))
                        { shiftMeasurements.Add(measurement); }
                        else if ((fromTime.TimeOfDay >= toTime.TimeOfDay) && (measDate.TimeOfDay <= toTime.TimeOfDay) && (measDate.TimeOfDay <= fromTime.TimeOfDay))
                        { shiftMeasurements.Add(measurement); }
                    }
                }
                else if (toTimeIsNextDay == true)
                {
                    // After-midnight part of an overnight shift. Measurements come from the
                    // date-filtered list, which stops at the end date's day, so on the last day of
                    // the window this part finds nothing.
                    if ((measDate.Date == Date.Date.AddDays(1)) && (measDate.TimeOfDay <= toTime.TimeOfDay))
                    { shiftMeasurements.Add(measurement); }
                }
            }
            return shiftMeasurements;
        }

        /// <summary>
        /// Keeps measurements whose calendar date lies between _EndDate minus _ShiftDays and
        /// _EndDate, with both ends inclusive. Times of day are ignored.
        /// </summary>
        List<PLSMeasurements> FilterByDate(List<PLSMeasurements> measurementsList, int _ShiftDays, DateTime _EndDate)
        {
            DateTime EndDate = _EndDate;
            // Example: an end at 14:00 on day D with 2 days keeps everything dated D-2, D-1 or D.
            DateTime StartDate = _EndDate.AddDays(-_ShiftDays);

            List<PLSMeasurements> filteredMeasurements = new List<PLSMeasurements>();
            foreach (PLSMeasurements measurement in measurementsList)
            {
                // convert Unix time to DateTime, validate is within the start/end dates, and transfer into filteredMeasurements list
                DateTime measDate = measurement.TimeStamp.ConvertUnixToDateTime();
                if (StartDate.Date <= measDate.Date && measDate.Date <= EndDate.Date)
                {
                    filteredMeasurements.Add(measurement);
                }
            }
            return filteredMeasurements;
        }

        /// <summary>
        /// Zeroes all four counters first, so each call reports only the given list; a null list
        /// leaves them all at 0. Any state outside the three named cases falls through to not
        /// finished.
        /// </summary>
        public static void CountLedStatesNumber(List<PLSMeasurements> _measurements, ref int _notFinished, ref int _inWarn, ref int _inTol, ref int _outTol)
        {
            _notFinished = 0;
            _inWarn = 0;
            _inTol = 0;
            _outTol = 0;

            foreach (PLSMeasurements _measurement in _measurements ?? new List<PLSMeasurements>())
            {
                switch (GetPLSMeasurementLedState(_measurement))
                {
                    case LedState.IN_WARN:
                        _inWarn++;
                        break;

                    case LedState.IN_TOL:
                        _inTol++;
                        break;

                    case LedState.OUT_TOL:
                        _outTol++;
                        break;

                    case LedState.NOT_FINISHED:
                    default:
                        _notFinished++;
                        break;
                }
            }
        }

        public static LedState GetPLSMeasurementLedState(PLSMeasurements _measurements)
        {
            // Only an Evaluation of 2 lets the stored LedState through; every other value counts
            // as not finished.
            if (_measurements.Evaluation != 2)
            {
                return LedState.NOT_FINISHED;
            }

            // Casts the stored integer to LedState; a value matching no named member lands in the
            // not-finished default of CountLedStatesNumber.
            return (LedState)_measurements.LedState;
        }

        public void DisableAllBoxes()
        {
        }

        public void DisableUselessButtons()
        {
        }

        public System.Windows.Window ParentWindow
        {
            get { return parentWindow; }
            set { parentWindow = value; }
        }

        /// <summary>
        /// Copies the chart to the clipboard as a 1000 by 620 bitmap at 96 dpi. It switches to the
        /// "Office 2013" theme and turns axis navigation off, then waits a second on the UI context
        /// so the chart can redraw before capture. A VisualBrush paints the chart into a
        /// DrawingVisual, which RenderTargetBitmap renders. Afterwards it sets the "EZ3D" theme and
        /// navigation back, regardless of the theme in use before.
        /// </summary>
        private async void ExportGraphToClipboard()
        {
            var chart = ShiftBarChartControl;
            ThemeManager.SetThemeName(chart, "Office 2013");
            ((XYDiagram2D)chart.Diagram).EnableAxisXNavigation = false;
            ((XYDiagram2D)chart.Diagram).EnableAxisYNavigation = false;
            // Being async void, this method gives callers nothing to await, and an exception after
            // this point cannot be caught by them.
            await Task.Delay(1000);
            double originalWidth = chart.Width;
            double originalHeight = chart.Height;
            double desiredWidth = 1000;
            double desiredHeight = 620;

            // big enough width and height values
            var renderTargetBitmap = new RenderTargetBitmap((int)Math.Round(desiredWidth), (int)Math.Round(desiredHeight), 96, 96, PixelFormats.Default);
            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                var visualBrush = new VisualBrush(chart);
                drawingContext.DrawRectangle(visualBrush, null, new Rect(new Point(), new System.Windows.Size(desiredWidth, desiredHeight)));
            }
            renderTargetBitmap.Render(drawingVisual);
            Clipboard.SetImage(renderTargetBitmap);
            ThemeManager.SetThemeName(chart, "EZ3D");
            chart.Width = originalWidth;
            chart.Height = originalHeight;
            ((XYDiagram2D)chart.Diagram).EnableAxisXNavigation = true;
            ((XYDiagram2D)chart.Diagram).EnableAxisYNavigation = true;
        }

        /// <summary>
        /// Exports the chart as PNG into a report preview. It applies the export theme, sizes the
        /// chart to 1000 by 620 and writes it into a memory stream through the dispatcher, awaiting
        /// that write before it restores the theme. The stream is passed to GraphReport only when
        /// the export wrote bytes. Width and height are restored after the preview call returns,
        /// and the stream is disposed when the using block ends.
        /// </summary>
        private async void ExportChartPNG()
        {
            using (Stream s = new MemoryStream())
            {
                var chart = ShiftBarChartControl;

                ThemeManager.SetThemeName(chart, "Office 2013");
                
                if (chart.Diagram is XYDiagram2D)
                {
                    ((XYDiagram2D)chart.Diagram).EnableAxisXNavigation = false;
                    ((XYDiagram2D)chart.Diagram).EnableAxisYNavigation = false;
                }
                double originalWidth = chart.Width;
                double originalHeight = chart.Height;
                chart.Width = 1000;
                chart.Height = 620;

                await Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    chart.ExportToImage(s, new ImageExportOptions(System.Drawing.Imaging.ImageFormat.Png));
                }));
                ThemeManager.SetThemeName(chart, "EZ3D");
                if (chart.Diagram is XYDiagram2D)
                {
                    ((XYDiagram2D)chart.Diagram).EnableAxisXNavigation = true;
                    ((XYDiagram2D)chart.Diagram).EnableAxisYNavigation = true;
                }
                if (s.Length > 0)
                {
                    var pt = new DevExpress.XtraReports.UI.ReportPrintTool(new GraphReport(s), false);
                    pt.Report.CreateDocument(false);
                    pt.ShowPreviewDialog();
                }
                chart.Width = originalWidth;
                chart.Height = originalHeight;
            }
        }

        /// <summary>
        /// Asks for a target path and writes one header row of six comma-separated columns;
        /// FileMode.Create replaces an existing file. An IOException, such as a file held open by
        /// another program, produces a message box rather than an exception.
        /// </summary>
        public void ExportCSV()
        {
            SaveFileDialog sfd = new SaveFileDialog
            {
                Title = "Export As...",
                Filter = "CSV File (*.csv)|*.csv"
            };
            try
            {
                if (sfd.ShowDialog() == true)
                {
                    using (FileStream outFile = new FileStream(sfd.FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                    using (StreamWriter outStreamWriter = new StreamWriter(outFile))
                    {
                        //Write the header
                        outStreamWriter.WriteLine("VIN" + ',' + "Door" + ',' + "Not finished" + ',' + "good" + ',' + "warning" + ',' + "bad");
                    }
                }
            }
            catch (IOException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    DXMessageBox.Show(
                        "Error writing to file. Please close file if file is open.",
                        "Error Writing To File",
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand
                    );
                });
            }
        }

        /// <summary>
        /// Reads ShiftChartSettings.xlsx from the settings folder with ExcelDataReader. Each sheet
        /// whose second row has a name in its first cell is parsed. From row 1, each row holds a
        /// shift name, a from time and a to time in columns 0 to 2. The rows after the shifts give,
        /// in column 1, the Graph By mode, the number of days, the start date, the end date and the
        /// threshold. Example: shifts in rows 1 to 3 put Graph By in row 4, days in 5, start in 6,
        /// end in 7 and threshold in 8.
        /// </summary>
        public void LoadShiftGraphData()
        {
            // Check for valid Doc
            var excelFilePathShift = SettingsBaseFilePath + @"ShiftChartSettings.xlsx";
            var excelErrorMessageShift = "";

            // If file doesn't exist create it from embedded resource
            if (!System.IO.File.Exists(excelFilePathShift))
            {
                try
                {
                    File.WriteAllBytes(excelFilePathShift, PLS.Properties.Resources.ExampleShiftGraph);
                }
                catch { }
            }

            try
            {
                DataSet resultShift;
                // File.Open with these arguments requests no sharing, so a file held by another
                // program fails with the IOException handled at the end.
                using (FileStream shiftstream = System.IO.File.Open(excelFilePathShift, FileMode.Open, FileAccess.Read))
                using (IExcelDataReader excelShiftReader = ExcelReaderFactory.CreateOpenXmlReader(shiftstream))
                {
                    resultShift = excelShiftReader.AsDataSet();
                }

                // For each table read data
                try
                {
                    // Every qualifying sheet overwrites shiftDetails and GraphBy, so the last one
                    // parsed decides the settings.
                    foreach (DataTable table in resultShift.Tables)
                    {
                        var dataArr = table.AsEnumerable().Select(x => x.ItemArray).ToArray();
                        // A sheet with fewer than two rows throws here; the surrounding catch
                        // turns that into the error message.
                        if (dataArr[1][0].ToString() != "")
                        {
                            try
                            {
                                int rowId = 1;
                                // rowId follows the shift loop, which stops at a blank name, at
                                // "Number Of Days" or at "Graph By"; rowId then indexes the first
                                // row after the last shift.
                                List<ShiftTimes> newShift = new List<ShiftTimes>();

                                // Get Shift Details
                                for (int i = 1; dataArr[i][0].ToString() != "" && dataArr[i][0].ToString() != "Number Of Days"; i++)
                                {
                                    ShiftTimes shiftTime = new ShiftTimes();
                                    shiftTime.ShiftName = dataArr[i][0].ToString();
                                    if (shiftTime.ShiftName == "Graph By") { break; }
                                    // Convert.ToDateTime returns a DateTime cell as it is and
                                    // parses text with the current culture; unreadable times throw
                                    // into the "check Shift Details" handler.
                                    shiftTime.FromTime = Convert.ToDateTime(dataArr[i][1]);
                                    shiftTime.ToTime = Convert.ToDateTime(dataArr[i][2]);
                                    newShift.Add(shiftTime);
                                    rowId++;
                                }
                                // shiftTimes is replaced only once the shift loop finishes. The
                                // next line reads Graph By from column 1 of the row at rowId, then
                                // advances rowId to the day-count row.
                                shiftDetails.shiftTimes = newShift;
                                
                                // Get Graph by
                                GraphBy = dataArr[rowId++][1].ToString();

                                // Get Number of days if avaliable
                                try
                                {
                                    // An empty or non-numeric day count becomes 0, which lets
                                    // GetGraphData use the start and end dates whenever the start
                                    // is not today.
                                    shiftDetails.ShiftDays = Convert.ToInt32(dataArr[rowId][1]);
                                }
                                catch
                                {
                                    shiftDetails.ShiftDays = 0;
                                }

                                // Tried in this order against text cells, in the invariant
                                // culture.
                                var formats = new[] { "M/d/yyyy", "MM/dd/yyyy", "dd/MM/yyyy", "M/dd/yyyy", "MM/d/yyyy" };

                                // Missing or unreadable dates fall back to today.
                                shiftDetails.ShiftStartDate = ParseDateCell(dataArr[rowId + 1][1], formats, DateTime.Today);
                                shiftDetails.ShiftEndDate = ParseDateCell(dataArr[rowId + 2][1], formats, DateTime.Today);
                                // The threshold is optional: a missing row, a blank cell or
                                // unparseable text leaves it null, and then no line is drawn.
                                shiftDetails.ThresholdNumber = ParseNullableDouble(dataArr, rowId + 3, 1);
                            }
                            catch(Exception)
                            {
                                // A failure here keeps any values set before it, and the loop goes
                                // on with the remaining sheets; only the message is recorded.
                                excelErrorMessageShift = "Please check Shift Details and try again.";
                            }
                        }
                    }
                }
                catch
                {
                    excelErrorMessageShift = resultShift == null ? "Excel is unable to read in the table provided, May be due to regional settings" : "Unknown error";
                }

                // Any recorded message reaches the user through MainViewModel.OnError, with the
                // file left as it is.
                if (excelErrorMessageShift != "")
                {
                    ((MainViewModel)this.DataContext).OnError(this, new CalvoMex.EZAnything.ErrorEventArgs(excelErrorMessageShift + " could not be loaded, check Shift details file for errors.", "ShiftDetails Doc Data Error", "ShiftDetials File", new Exception()));
                }
            }
            catch (FileNotFoundException f)
            {
                ((MainViewModel)this.DataContext).OnError(this, new CalvoMex.EZAnything.ErrorEventArgs($"ShiftDetials doc missing from '{SettingsBaseFilePath}'. Please create a ShiftDetials doc named 'ShiftGraphControl.xlsx' and place in here.", "ShiftDetials Doc Missing", "ShiftGraphControl File", f));
            }
            catch (IOException i)
            {
                ((MainViewModel)this.DataContext).OnError(this, new CalvoMex.EZAnything.ErrorEventArgs($"File cannot be opened, it may be open in another program. Please close the other program that may be accessing this file first and launch PLS again.", "File Cannot Be Opened", "ShiftGraphControl File", i));
            }
        }

        /// <summary>
        /// A DateTime cell is used directly; text must match one of the formats exactly, with the
        /// first match in array order winning. Ambiguous text is therefore read month first, and
        /// text whose first number exceeds 12 matches only the day-first pattern. The time of day
        /// is always dropped, and anything unreadable gives the fallback.
        /// </summary>
        private DateTime ParseDateCell(object cellVal, string[] formats, DateTime fallback)
        {
            if (cellVal is DateTime dt) return dt.Date;
            if (DateTime.TryParseExact(cellVal?.ToString(), formats,
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out var parsed))
                return parsed.Date;
            return fallback;
        }

        /// <summary>
        /// Bounds-checked read of one cell: a row or column past the end, a null or blank cell or
        /// unparseable text all give null. Parsing uses the invariant culture, so a period is the
        /// decimal separator.
        /// </summary>
        private double? ParseNullableDouble(object[][] data, int row, int col)
        {
            if (row >= data.Length) return null;
            if (col >= data[row].Length) return null;

            var str = data[row][col]?.ToString()?.Trim();
            if (string.IsNullOrEmpty(str)) return null;

            if (double.TryParse(str, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out double val))
                return val;

            return null;
        }

        //Chart Controls

        private void radbtnPercent_Click(object sender, RoutedEventArgs e)
        {
            // Switches to percent mode and redraws the existing ChartData without recomputing it;
            // UpdateDataByPercent clears the threshold line.
            GraphBy = "Percent";
            yTitle.Content = "Total % of Doors";
            if (xyDiagram2D.AxisY.Label == null)
            {
                xyDiagram2D.AxisY.Label = new AxisLabel();
            }
            xyDiagram2D.AxisY.Label.TextPattern = "{VP:0%}";
            UpdateDataByPercent((ChartData));
            CheckHeightWidth(this, new RoutedEventArgs());
        }

        private void radbtnNumber_Click(object sender, RoutedEventArgs e)
        {
            // Switches to count mode and redraws from the existing ChartData, which brings back
            // the threshold line if one is configured.
            GraphBy = "Number";
            yTitle.Content = "Total No. of Doors";
            if (xyDiagram2D.AxisY.Label == null)
            {
                xyDiagram2D.AxisY.Label = new AxisLabel();
            }
            xyDiagram2D.AxisY.Label.TextPattern = "{V}";
            UpdateDataByNumbers(ChartData);
            CheckHeightWidth(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Hides value labels on every series when the diagram is under 300 in either height or
        /// width. It never turns them back on, but each redraw creates new series with labels
        /// visible, so a redraw at a larger size shows them again.
        /// </summary>
        private void CheckHeightWidth(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    if (xyDiagram2D.ActualHeight < 300 || xyDiagram2D.ActualWidth < 300)
                    {
                        foreach (var series in xyDiagram2D.Series)
                        {
                            series.LabelsVisibility = false;
                        }
                    }
                }
            ), DispatcherPriority.Background);
        }

        /// <summary>
        /// Clears the Y axis's front constant lines on every call, then adds one OrangeRed line
        /// only when a value is given. Passing null just removes the current line. The label text
        /// serves as both the legend text and the line title.
        /// </summary>
        private void ApplyThresholdLine(double? value, string labelText)
        {
            var axisY = (ShiftBarChartControl.Diagram as XYDiagram2D)?.AxisY;
            if (axisY == null) return;

            // Always clear any existing constant lines
            axisY.ConstantLinesInFront.Clear();

            if (!value.HasValue) return;

            var line = new ConstantLine
            {
                Value       = value.Value,
                Visible     = true,
                LegendText  = labelText,
                LineStyle   = new LineStyle { Thickness = 2 },
                Brush       = new SolidColorBrush(System.Windows.Media.Colors.OrangeRed),
                Title       = new ConstantLineTitle { Content = labelText, Visible = true }
            };

            axisY.ConstantLinesInFront.Add(line);
        }

        /// <summary>
        /// Settings read from the spreadsheet by LoadShiftGraphData and consumed by GetGraphData.
        /// </summary>
        public struct ShiftDetails
        {
            /// <summary>
            /// Null until a sheet has been parsed; GetGraphData adds no rows while it is null.
            /// </summary>
            public List<ShiftTimes> shiftTimes;
            /// <summary>
            /// 0 together with a start date other than today selects the fixed start-to-end range;
            /// any other value rolls back that many days from now.
            /// </summary>
            public int ShiftDays;
            public DateTime ShiftStartDate;
            /// <summary>
            /// Overwritten with the current time whenever GetGraphData uses the rolling window.
            /// </summary>
            public DateTime ShiftEndDate;
            /// <summary>
            /// Count at which UpdateDataByNumbers draws a horizontal line; null draws none.
            /// </summary>
            public double? ThresholdNumber;
        }

        public struct ShiftTimes
        {
            public string ShiftName;
            /// <summary>
            /// Filtering uses only the time of day of these values, while the overnight test in
            /// GetGraphData compares them in full.
            /// </summary>
            public DateTime FromTime;
            public DateTime ToTime;
        }
    }
}
