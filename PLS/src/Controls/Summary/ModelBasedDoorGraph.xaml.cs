/*
 * Builds a full-stacked bar chart that shows, for each enabled door location of the current model
 * and for its window where one is enabled, how many vehicles measured in tolerance, out of
 * tolerance or not measured. UpdateData pulls measurements from MainViewModel and keeps only each
 * VIN's latest timestamp. It then zeroes and refills thirty-six counters through the Increment
 * methods, and UpdateGraph reads those counters back through the Get*ValueBasedOnLocation methods
 * to build three series per bar. Refreshes run when the control is built, when a model is set and
 * whenever PLSValues changes, until Deregister detaches the handlers on ClearUI. The export menu
 * copies the chart as an image, previews it as a PNG report, or writes the series to a
 * semicolon-separated CSV file, and that CSV layout depends on the series order UpdateGraph uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Editors.Settings;
using PLS.Data.Interfaces;
using PLS.ViewModels;
using Microsoft.Win32;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data.Interfaces;
using PLS.Data;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using System.ComponentModel;
using System.Resources;
using System.Drawing.Imaging;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for ModelBasedDoorGraph
    /// </summary>
    public partial class ModelBasedDoorGraph : UserControl, IExtensibleUI, IExtensibleChartUI
    {
        /// <summary>
        /// Compared with PLSMeasurementType to sort each row into door or window counts; a row with
        /// any other type is not counted.
        /// </summary>
        private const int DoorMeasurementType = 6;
        private const int WindowMeasurementType = 9;

        /// <summary>
        /// When true, ShowItInDynamicChartWindow_Click returns at once, so a chart shown inside the
        /// modal window does not open yet another one.
        /// </summary>
        private bool inModalWindow;
        /// <summary>
        /// If this window is topmost when the larger chart is opened, its Topmost flag is cleared
        /// before the dialog is shown.
        /// </summary>
        private Window parentWindow;

        public bool InModalWindow { get { return inModalWindow; } set { inModalWindow = value; } }
        public Window ParentWindow { get { return parentWindow; } set { parentWindow = value; } }

        /// <summary>
        /// Taken from DataContext in the constructor; every method reads data and flags through it,
        /// so it must not be null.
        /// </summary>
        PLS.ViewModels.MainViewModel MainViewModel;
        /// <summary>
        /// The model whose Id filters the measurements; set by SetCurrentModel or copied from
        /// MainViewModel while still null, and never cleared here.
        /// </summary>
        Model CurrentModel;
        /// <summary>
        /// Rows left after the per-VIN latest-timestamp filter for CurrentModel, rebuilt on each
        /// UpdateData.
        /// </summary>
        IEnumerable<PLSMeasurements> AllMeasForActiveModel;
        /// <summary>
        /// Used as the title of the larger chart window and stored as
        /// MainViewModel.CurrentDynamicWindow.
        /// </summary>
        public string controlName = "ModelBasedDoorGraph";
        /// <summary>
        /// Locations that get bars; replaced with the result of GetEnabledLocationsOfCurrentModel
        /// on each UpdateData, so the initial empty list matters only before the first refresh.
        /// </summary>
        List<DoorLocation> AllActiveOfCurrentModel = new List<DoorLocation>();
        List<DoorLocation> AllWindowsActiveOfCurrentModel = new List<DoorLocation>();

        /// <summary>
        /// Tally per location, with a W variant for windows, of In (Pass_In or Pass_In_MinusOnly),
        /// Out (Pass_Out) and No (SU_Fail, plus Hinge for the RHFR pair). Six locations times door
        /// or window times three states gives 36 counters, and ClearLEDCount zeroes all of them
        /// before each refill.
        /// </summary>
        public int LHFRInCount, LHFROutCount, LHFRNoCount;
        public int LHFRWInCount, LHFRWOutCount, LHFRWNoCount;
        public int LHRRInCount, LHRROutCount, LHRRNoCount;
        public int LHRRWInCount, LHRRWOutCount, LHRRWNoCount;
        public int RHFRInCount, RHFROutCount, RHFRNoCount;
        public int RHFRWInCount, RHFRWOutCount, RHFRWNoCount;
        public int RHRRInCount, RHRROutCount, RHRRNoCount;
        public int RHRRWInCount, RHRRWOutCount, RHRRWNoCount;
        public int TrunkInCount, TrunkOutCount, TrunkNoCount;
        public int TrunkWInCount, TrunkWOutCount, TrunkWNoCount;
        public int HoodInCount, HoodOutCount, HoodNoCount;
        public int HoodWInCount, HoodWOutCount, HoodWNoCount;

        /// <summary>
        /// Reads the view model from DataContext right after InitializeComponent, so DataContext
        /// must already be a MainViewModel here or the cast or the next line throws. An initial
        /// refresh runs only when a model is already selected, while the PLSValues and ClearUI
        /// handlers are attached either way.
        /// </summary>
        public ModelBasedDoorGraph()
        {
            InitializeComponent();
            MainViewModel = (MainViewModel)DataContext;
            if (MainViewModel.CurrentModel != null)
            {
                UpdateData();
            }
            MainViewModel.PLSValues.CollectionChanged += new NotifyCollectionChangedEventHandler(OnCollectionChanged);
            MainViewModel.ClearUI += Deregister;
            
        }

        /// <summary>
        /// Detaches both handlers attached in the constructor. Removing a newly built delegate
        /// still works because delegate equality compares target and method, so the original
        /// OnCollectionChanged subscription is the one removed.
        /// </summary>
        public void Deregister(object sender, EventArgs e)
        {
            MainViewModel.PLSValues.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnCollectionChanged);
            MainViewModel.ClearUI -= Deregister;
        }

        /// <summary>
        /// Stores a non-null model before refreshing; with null, CurrentModel keeps its previous
        /// value and UpdateData still runs, returning early if MainViewModel has no model.
        /// </summary>
        public void SetCurrentModel(Model currentModel)
        {
            if (currentModel != null)
            {
                CurrentModel = currentModel;
                UpdateData();
            }
            else
            {
                UpdateData();
            }
        }

        public void AddMeasurements(List<Measurement> measurements)
        {

        }

        /// <summary>
        /// Runs on every change to MainViewModel.PLSValues. If no model was set yet it adopts the
        /// view model's current one; with neither, it skips the refresh.
        /// </summary>
        public void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (CurrentModel == null)
            {
                if (MainViewModel.CurrentModel != null)
                {
                    CurrentModel = MainViewModel.CurrentModel;
                }
                else
                {
                    return;
                }
            }
            UpdateData();
        }

        /// <summary>
        /// Rebuilds counters and chart from scratch each time, so calling it twice gives the same
        /// counts rather than doubled ones.
        /// </summary>
        public void UpdateData()
        {
            if (MainViewModel.CurrentModel == null)
            {
                return;
            }
            else if (CurrentModel == null)
            {
                CurrentModel = MainViewModel.CurrentModel;
            }

            // Dispatcher.Invoke runs the visibility change on the UI thread, since UpdateData can
            // be reached from the collection-changed handler on whatever thread raised it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                activeViewBox.Visibility = System.Windows.Visibility.Hidden;
            });

            // Clear empties the old list object before the field is pointed at the freshly fetched
            // list.
            AllActiveOfCurrentModel.Clear();
            AllActiveOfCurrentModel = MainViewModel.GetEnabledLocationsOfCurrentModel();
            // With no enabled-location list the refresh stops before measurements are read,
            // leaving the counters and chart as they were.
            if (AllActiveOfCurrentModel == null)
            {
                return;
            }

            if (AllMeasForActiveModel != null)
            {
                AllMeasForActiveModel = null;
            }
            var allMeas = MainViewModel.GetPLSMeasurements(MainViewModel.DataPointAmount);
            if (allMeas == null || CurrentModel == null)
            {
                return;
            }
            // Per VIN only rows sharing the newest timestamp are kept, so a vehicle measured
            // several times counts once per location and type. Example: VIN A with a door row and
            // a window row at time t2 and a door row at t1 keeps both t2 rows and drops the t1
            // row. First() cannot fail because every group has at least one row.
            var pls = allMeas.Where(x => x.ModelId == CurrentModel.Id);
            List<PLSMeasurements> FilteredOut = new List<PLSMeasurements>();
            foreach (var vinGroup in pls.GroupBy(x => x.Vin))
            {
                var ListOfMeasurements = vinGroup.OrderByDescending(x => x.TimeStamp).ToList();
                var mostRecentTimestamp = ListOfMeasurements.First().TimeStamp;
                var measurementsToKeep = ListOfMeasurements.Where(x => x.TimeStamp == mostRecentTimestamp).ToList();
                FilteredOut.AddRange(measurementsToKeep);
            }
            AllMeasForActiveModel = FilteredOut;

            // calculate for each active
            ClearLEDCount();
            foreach (var result in AllMeasForActiveModel)
            {
                // Each row bumps at most one counter, chosen by its DoorLocation, its measurement
                // type and its LED state.
                GetPLSMeasurementLedState(MainViewModel.CurrentModel, result);
            }

            UpdateGraph();
        }

        /// <summary>
        /// Builds the chart on the UI thread from the current counters. When the location list is
        /// empty it refetches the list only while BigMBDG is set; otherwise it returns and leaves
        /// the existing series untouched. That return leaves only the lambda, so BigMBDG is reset
        /// to false after every call.
        /// </summary>
        public void UpdateGraph()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (AllActiveOfCurrentModel.Count() == 0)
                {
                    if (MainViewModel.BigMBDG)
                    {
                        if (MainViewModel.CurrentModel != null)
                        {
                            AllActiveOfCurrentModel = MainViewModel.GetEnabledLocationsOfCurrentModel();
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                // Series are cleared so that a repeated refresh replaces the bars rather than
                // adding to them.
                xyDiagram2D.Series.Clear();
                //iterate through each active item
                foreach (var item in AllActiveOfCurrentModel)
                {
                    // Each location yields one bar argument, plus a second one named after it with
                    // " Window" appended when HaasWindowEnabled is true for it.
                    List<String> Locations = new List<string>();
                    Locations.Add(MainViewModel.GetDisplayNameOfCurrentModelBasedOnLocation(item));
                    if (MainViewModel.CurrentModel.HaasWindowEnabled(item))
                    {
                        Locations.Add(MainViewModel.GetDisplayNameOfCurrentModelBasedOnLocation(item) + " Window");
                    }
                    foreach (var window in Locations)
                    {
                        // The window flag comes from the argument text, so any argument containing
                        // "Window" reads the W counters.
                        var isWindow = false;
                        if (window.Contains("Window")) { isWindow = true; }
                        // Three full-stacked series share one argument, so each bar splits into
                        // the in, out and not-measured shares of their sum. Each series holds
                        // exactly one point.
                        BarSideBySideFullStackedSeries2D inband = new BarSideBySideFullStackedSeries2D(); inband.ArgumentScaleType = ScaleType.Qualitative; inband.DisplayName = "In tolerance"; SeriesPoint inpoint = new SeriesPoint(); inpoint.Argument = window; inpoint.Value = GetInValueBasedOnLocation(item, isWindow); inband.Points.Add(inpoint);
                        BarSideBySideFullStackedSeries2D outband = new BarSideBySideFullStackedSeries2D(); outband.ArgumentScaleType = ScaleType.Qualitative; outband.DisplayName = "Out of tolerance"; SeriesPoint outpoint = new SeriesPoint(); outpoint.Argument = window; outpoint.Value = GetOutValueBasedOnLocation(item, isWindow); outband.Points.Add(outpoint);
                        BarSideBySideFullStackedSeries2D noband = new BarSideBySideFullStackedSeries2D(); noband.ArgumentScaleType = ScaleType.Qualitative; noband.DisplayName = "Not measured"; SeriesPoint nopoint = new SeriesPoint(); nopoint.Argument = window; nopoint.Value = GetNoValueBasedOnLocation(item, isWindow); noband.Points.Add(nopoint);

                        // The in, out, not-measured order is relied on by ExportCSV, which picks
                        // series by index modulo 3. Example: two locations, one with a window,
                        // give nine series, and indexes 0, 3 and 6 are the in-tolerance ones.
                        xyDiagram2D.Series.Add(inband);
                        xyDiagram2D.Series.Add(outband);
                        xyDiagram2D.Series.Add(noband);
                    }
                }
                return;
            });
            MainViewModel.BigMBDG = false;
        }

        public void SetAdditionalWindowProperties()
        {

        }

        /// <summary>
        /// Opens a maximized DemoControls dialog for this chart after setting BigMBDG, which
        /// UpdateGraph reads to refetch locations when its list is empty. ShowDialog blocks until
        /// the dialog closes, and only then are both axes of this chart reset to an automatic
        /// range.
        /// </summary>
        private void ShowItInDynamicChartWindow_Click(object sender, EventArgs e)
        {
            if (InModalWindow)
            {
                return;
            }
            MainViewModel.BigMBDG = true;
            Application.Current?.Dispatcher.Invoke(() =>
            {
                if (ParentWindow?.Topmost ?? false)
                    ParentWindow.Topmost = false;

                ((MainViewModel)DataContext).CurrentDynamicWindow = controlName;

                Window newWindow = new DemoControls("ModelBasedDoorGraph", true);
                newWindow.Title = controlName;
                newWindow.WindowState = WindowState.Maximized;
                newWindow.ShowDialog();
                xyDiagram2D.ActualAxisY.ActualVisualRange.SetAuto();
                xyDiagram2D.ActualAxisX.ActualVisualRange.SetAuto();

            });
        }

        /// <summary>
        /// Makes the export menu visible, then refreshes the data and chart.
        /// </summary>
        public void SetUpBigScreen()
        {
            exportMBDGraph.Visibility = Visibility.Visible;
            UpdateData();
        }

        /// <summary>
        /// Routes one measurement to a counter. DoorLocation picks the location,
        /// DoorMeasurementType or WindowMeasurementType picks door or window, and the Increment
        /// method picks the LED bucket. Any other location or type changes nothing, and the
        /// currentModel argument is not read.
        /// </summary>
        public void GetPLSMeasurementLedState(Model currentModel, PLSMeasurements _measurements)
        {
            if (_measurements.DoorLocation == DoorLocation.LeftFront)
            {
                if (_measurements.PLSMeasurementType == DoorMeasurementType)
                {
                    IncrementLFByLedState(_measurements.LedState);
                }
                else if (_measurements.PLSMeasurementType == WindowMeasurementType)
                {
                    IncrementLFWByLedState(_measurements.LedState);
                }
            }
            if (_measurements.DoorLocation == DoorLocation.LeftRear)
            {
                if (_measurements.PLSMeasurementType == DoorMeasurementType)
                {
                    IncrementLRByLedState(_measurements.LedState);
                }
                else if (_measurements.PLSMeasurementType == WindowMeasurementType)
                {
                    IncrementLRWByLedState(_measurements.LedState);
                }
            }
            if (_measurements.DoorLocation == DoorLocation.RightFront)
            {
                if (_measurements.PLSMeasurementType == DoorMeasurementType)
                {
                    IncrementRFByLedState(_measurements.LedState);
                }
                else if (_measurements.PLSMeasurementType == WindowMeasurementType)
                {
                    IncrementRFWByLedState(_measurements.LedState);
                }
            }
            if (_measurements.DoorLocation == DoorLocation.RightRear)
            {
                if (_measurements.PLSMeasurementType == DoorMeasurementType)
                {
                    IncrementRRByLedState(_measurements.LedState);
                }
                else if (_measurements.PLSMeasurementType == WindowMeasurementType)
                {
                    IncrementRRWByLedState(_measurements.LedState);
                }
            }
            if (_measurements.DoorLocation == DoorLocation.Hood)
            {
                if (_measurements.PLSMeasurementType == DoorMeasurementType)
                {
                    IncrementHoodByLedState(_measurements.LedState);
                }
                else if (_measurements.PLSMeasurementType == WindowMeasurementType)
                {
                    IncrementHoodWByLedState(_measurements.LedState);
                }
            }
            if (_measurements.DoorLocation == DoorLocation.Trunk)
            {
                if (_measurements.PLSMeasurementType == DoorMeasurementType)
                {
                    IncrementTrunkByLedState(_measurements.LedState);
                }
                else if (_measurements.PLSMeasurementType == WindowMeasurementType)
                {
                    IncrementTrunkWByLedState(_measurements.LedState);
                }
            }

        }

        /// <summary>
        /// Adds one to the LHFR counter matching the LED state. Pass_In and Pass_In_MinusOnly both
        /// count as in tolerance, and a state without a case is ignored, so In plus Out plus No can
        /// be smaller than the number of rows seen.
        /// </summary>
        private void IncrementLFByLedState(int led)
        {
            switch (led)
            {
                case (int)LedState.Pass_In:
                case (int)LedState.Pass_In_MinusOnly:
                LHFRInCount++; return;
                case (int)LedState.Pass_Out:
                LHFROutCount++; return;
                case (int)LedState.SU_Fail:
                LHFRNoCount++; return;
            }
        }

        /// <summary>
        /// Window counterpart of IncrementLFByLedState, using the same LED mapping.
        /// </summary>
        private void IncrementLFWByLedState(int led)
        {
            switch (led)
            {
                case (int)LedState.Pass_In:
                case (int)LedState.Pass_In_MinusOnly:
                LHFRWInCount++; return;
                case (int)LedState.Pass_Out:
                LHFRWOutCount++; return;
                case (int)LedState.SU_Fail:
                LHFRWNoCount++; return;
            }
        }

        private void IncrementLRByLedState(int led)
        {
            switch (led)
            {
                case (int)LedState.Pass_In:
                case (int)LedState.Pass_In_MinusOnly:
                LHRRInCount++; return;
                case (int)LedState.Pass_Out:
                LHRROutCount++; return;
                case (int)LedState.SU_Fail:
                LHRRNoCount++; return;
            }
        }

        private void IncrementLRWByLedState(int led)
        {
            switch (led)
            {
                case (int)LedState.Pass_In:
                case (int)LedState.Pass_In_MinusOnly:
                LHRRWInCount++; return;
                case (int)LedState.Pass_Out:
                LHRRWOutCount++; return;
                case (int)LedState.SU_Fail:
                LHRRWNoCount++; return;
            }
        }

        /// <summary>
        /// Unlike the left, right-rear, hood and trunk methods, Hinge here counts as not measured
        /// alongside SU_Fail.
        /// </summary>
        private void IncrementRFByLedState(int led)
        {
            switch (led)
            {
                case (int)LedState.Pass_In:
                case (int)LedState.Pass_In_MinusOnly:
                RHFRInCount++; return;
                case (int)LedState.Pass_Out:
                RHFROutCount++; return;
                case (int)LedState.SU_Fail:
                case (int)LedState.Hinge:
                RHFRNoCount++; return;
            }
        }

        /// <summary>
        /// Same mapping as IncrementRFByLedState, Hinge included, applied to the window counters.
        /// </summary>
        private void IncrementRFWByLedState(int led)
        {
            switch (led)
            {
                case (int)LedState.Pass_In:
                case (int)LedState.Pass_In_MinusOnly:
                RHFRWInCount++; return;
                case (int)LedState.Pass_Out:
                RHFRWOutCount++; return;
                case (int)LedState.SU_Fail:
                case (int)LedState.Hinge:
                RHFRWNoCount++; return;
            }
        }

        /// <summary>
        /// Same mapping as IncrementLRByLedState, applied to the RHRR counters.
        /// </summary>
        private void IncrementRRByLedState(int led)
        {
            switch (led)
            {
                case (int)LedState.Pass_In:
                case (int)LedState.Pass_In_MinusOnly:
                RHRRInCount++; return;
                case (int)LedState.Pass_Out:
                RHRROutCount++; return;
                case (int)LedState.SU_Fail:
                RHRRNoCount++; return;
            }
        }

        private void IncrementRRWByLedState(int led)
        {
            switch (led)
            {
                case (int)LedState.Pass_In:
                case (int)LedState.Pass_In_MinusOnly:
                RHRRWInCount++; return;
                case (int)LedState.Pass_Out:
                RHRRWOutCount++; return;
                case (int)LedState.SU_Fail:
                RHRRWNoCount++; return;
            }
        }

        /// <summary>
        /// Same LED mapping as the left-side methods, applied to the hood counters.
        /// </summary>
        private void IncrementHoodByLedState(int led)
        {
            switch (led)
            {
                case (int)LedState.Pass_In:
                case (int)LedState.Pass_In_MinusOnly:
                HoodInCount++; return;
                case (int)LedState.Pass_Out:
                HoodOutCount++; return;
                case (int)LedState.SU_Fail:
                HoodNoCount++; return;
            }
        }

        private void IncrementHoodWByLedState(int led)
        {
            switch (led)
            {
                case (int)LedState.Pass_In:
                case (int)LedState.Pass_In_MinusOnly:
                HoodWInCount++; return;
                case (int)LedState.Pass_Out:
                HoodWOutCount++; return;
                case (int)LedState.SU_Fail:
                HoodWNoCount++; return;
            }
        }

        /// <summary>
        /// Same LED mapping as the left-side methods, applied to the trunk counters.
        /// </summary>
        private void IncrementTrunkByLedState(int led)
        {
            switch (led)
            {
                case (int)LedState.Pass_In:
                case (int)LedState.Pass_In_MinusOnly:
                TrunkInCount++; return;
                case (int)LedState.Pass_Out:
                TrunkOutCount++; return;
                case (int)LedState.SU_Fail:
                TrunkNoCount++; return;
            }
        }

        private void IncrementTrunkWByLedState(int led)
        {
            switch (led)
            {
                case (int)LedState.Pass_In:
                case (int)LedState.Pass_In_MinusOnly:
                TrunkWInCount++; return;
                case (int)LedState.Pass_Out:
                TrunkWOutCount++; return;
                case (int)LedState.SU_Fail:
                TrunkWNoCount++; return;
            }
        }

        /// <summary>
        /// Returns the in-tolerance counter for a location, taken from the W set when isWindow is
        /// true. Any DoorLocation value without a case returns 0, which gives an empty segment.
        /// </summary>
        private int GetInValueBasedOnLocation(DoorLocation loc, bool isWindow)
        {
            int value = 0;
            if (isWindow)
            {
                switch (loc)
                {
                    case DoorLocation.Trunk: value = TrunkWInCount; break;
                    case DoorLocation.RightRear: value = RHRRWInCount; break;
                    case DoorLocation.RightFront: value = RHFRWInCount; break;
                    case DoorLocation.LeftRear: value = LHRRWInCount; break;
                    case DoorLocation.LeftFront: value = LHFRWInCount; break;
                    case DoorLocation.Hood: value = HoodWInCount; break;
                }
            }
            else
            {
                switch (loc)
                {
                    case DoorLocation.Trunk: value = TrunkInCount; break;
                    case DoorLocation.RightRear: value = RHRRInCount; break;
                    case DoorLocation.RightFront: value = RHFRInCount; break;
                    case DoorLocation.LeftRear: value = LHRRInCount; break;
                    case DoorLocation.LeftFront: value = LHFRInCount; break;
                    case DoorLocation.Hood: value = HoodInCount; break;
                }
            }
            return value;
        }

        /// <summary>
        /// Out-of-tolerance lookup with the same switch layout and the same 0 default as
        /// GetInValueBasedOnLocation.
        /// </summary>
        private int GetOutValueBasedOnLocation(DoorLocation loc, bool isWindow)
        {
            int value = 0;
            if (isWindow)
            {
                switch (loc)
                {
                    case DoorLocation.Trunk: value = TrunkWOutCount; break;
                    case DoorLocation.RightRear: value = RHRRWOutCount; break;
                    case DoorLocation.RightFront: value = RHFRWOutCount; break;
                    case DoorLocation.LeftRear: value = LHRRWOutCount; break;
                    case DoorLocation.LeftFront: value = LHFRWOutCount; break;
                    case DoorLocation.Hood: value = HoodWOutCount; break;
                }
            }
            else
            {
                switch (loc)
                {
                    case DoorLocation.Trunk: value = TrunkOutCount; break;
                    case DoorLocation.RightRear: value = RHRROutCount; break;
                    case DoorLocation.RightFront: value = RHFROutCount; break;
                    case DoorLocation.LeftRear: value = LHRROutCount; break;
                    case DoorLocation.LeftFront: value = LHFROutCount; break;
                    case DoorLocation.Hood: value = HoodOutCount; break;
                }
            }
            return value;
        }

        /// <summary>
        /// Not-measured lookup with the same switch layout and the same 0 default as
        /// GetInValueBasedOnLocation.
        /// </summary>
        private int GetNoValueBasedOnLocation(DoorLocation loc, bool isWindow)
        {
            int value = 0;
            if (isWindow)
            {
                switch (loc)
                {
                    case DoorLocation.Trunk: value = TrunkWNoCount; break;
                    case DoorLocation.RightRear: value = RHRRWNoCount; break;
                    case DoorLocation.RightFront: value = RHFRWNoCount; break;
                    case DoorLocation.LeftRear: value = LHRRWNoCount; break;
                    case DoorLocation.LeftFront: value = LHFRWNoCount; break;
                    case DoorLocation.Hood: value = HoodWNoCount; break;
                }
            }
            else
            {
                switch (loc)
                {
                    case DoorLocation.Trunk: value = TrunkNoCount; break;
                    case DoorLocation.RightRear: value = RHRRNoCount; break;
                    case DoorLocation.RightFront: value = RHFRNoCount; break;
                    case DoorLocation.LeftRear: value = LHRRNoCount; break;
                    case DoorLocation.LeftFront: value = LHFRNoCount; break;
                    case DoorLocation.Hood: value = HoodNoCount; break;
                }

            }
            return value;
        }

        /// <summary>
        /// Resets all 36 counters; UpdateData calls it right before each accumulation pass.
        /// </summary>
        private void ClearLEDCount()
        {
            LHFRInCount = 0; LHFROutCount = 0; LHFRNoCount = 0;
            LHFRWInCount = 0; LHFRWOutCount = 0; LHFRWNoCount = 0;
            LHRRInCount = 0; LHRROutCount = 0; LHRRNoCount = 0;
            LHRRWInCount = 0; LHRRWOutCount = 0; LHRRWNoCount = 0;
            RHFRInCount = 0; RHFROutCount = 0; RHFRNoCount = 0;
            RHFRWInCount = 0; RHFRWOutCount = 0; RHFRWNoCount = 0;
            RHRRInCount = 0; RHRROutCount = 0; RHRRNoCount = 0;
            RHRRWInCount = 0; RHRRWOutCount = 0; RHRRWNoCount = 0;
            TrunkInCount = 0; TrunkOutCount = 0; TrunkNoCount = 0;
            TrunkWInCount = 0; TrunkWOutCount = 0; TrunkWNoCount = 0;
            HoodInCount = 0; HoodOutCount = 0; HoodNoCount = 0;
            HoodWInCount = 0; HoodWOutCount = 0; HoodWNoCount = 0;
        }

        public void DisableAllBoxes()
        {
        }

        public void DisableUselessButtons()
        {
        }

        public void EmptyMeasurements()
        {
        }

        public void ExtraDataHandler(string data)
        {
        }

        public void ExtraDataHandler(string extraData1, string extraData2)
        {
        }

        public void HandleCommand(string command)
        {
        }

        public void SetCommandHandler(Action<string> command)
        {
        }

        public void SetCurrentLocation(Location currentLocation)
        {
        }

        /// <summary>
        /// Copies a 1000 by 620 image of the chart to the clipboard. The chart theme is switched
        /// and the method waits one second before capture, then switches the theme back. Being
        /// async void, its exceptions are handled only by the catch here, which shows an error box.
        /// </summary>
        private async void ExportGraphToClipboard()
        {
            try
            {
                var chartControl = ModelDoorBarChart;
                ThemeManager.SetThemeName(chartControl, "Office 2013");
                await Task.Delay(1000);

                double oldWidth = chartControl.Width;
                double oldHeight = chartControl.Height;

                double deviceIndependentWidth = 1000;
                double deviceIndependentHeight = 620;
                // At 96 DPI one device-independent unit equals one pixel, so the bitmap is exactly
                // 1000 by 620 pixels.
                RenderTargetBitmap rendertargetbitmap = new RenderTargetBitmap((int)Math.Round(deviceIndependentWidth), (int)Math.Round(deviceIndependentHeight), 96.0, 96.0, PixelFormats.Default);
                DrawingVisual drawingVisual = new DrawingVisual();

                // Retrieve the DrawingContext in order to create new drawing content.
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    // Create a rectangle and draw it in the DrawingContext.
                    VisualBrush vb = new VisualBrush(chartControl);
                    // A VisualBrush stretches the chart's current rendering over the rectangle, so
                    // the image fills 1000 by 620 whatever the control's actual size.
                    drawingContext.DrawRectangle(vb, null, new Rect(new System.Windows.Point(), new System.Windows.Size((int)deviceIndependentWidth, (int)deviceIndependentHeight)));
                }

                rendertargetbitmap.Render(drawingVisual);
                Clipboard.SetImage(rendertargetbitmap);

                ThemeManager.SetThemeName(chartControl, "EZ3D");
                chartControl.Width = oldWidth;
                chartControl.Height = oldHeight;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DXMessageBox.Show("Successfully copied graph to clipboard", "Success", MessageBoxButton.OK, MessageBoxImage.Warning);
                });
            }
            catch
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DXMessageBox.Show("There was an error copying graph to clipboard", "Clipboard Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                });
            }
        }
        /// <summary>
        /// Exports the chart as a 1000 by 620 PNG and shows it in a print preview built by
        /// GraphReport. Axis navigation is turned off and the theme switched for the export, then
        /// both are restored, along with the original size.
        /// </summary>
        private async void ExportChartPNG()
        {
            try
            {
                using (var memoryStream = new System.IO.MemoryStream())
                {
                    var chart = ModelDoorBarChart;
                    ThemeManager.SetThemeName(chart, "Office 2013");
                    if (chart.Diagram is XYDiagram2D)
                    {
                        ((XYDiagram2D)chart.Diagram).EnableAxisXNavigation = false;
                        ((XYDiagram2D)chart.Diagram).EnableAxisYNavigation = false;
                    }

                    var originalWidth = chart.Width;
                    var originalHeight = chart.Height;
                    chart.Width = 1000;
                    chart.Height = 620;
                    // Awaiting the dispatcher operation means the stream has been written before
                    // the theme, navigation and size are restored.
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        chart.ExportToImage(memoryStream, new ImageExportOptions(ImageFormat.Png));
                    }));
                    ThemeManager.SetThemeName(chart, "EZ3D");
                    if (chart.Diagram is XYDiagram2D)
                    {
                        ((XYDiagram2D)chart.Diagram).EnableAxisXNavigation = true;
                        ((XYDiagram2D)chart.Diagram).EnableAxisYNavigation = true;

                    }
                    // An empty stream skips the preview, and the size is still restored
                    // afterwards.
                    if (memoryStream.Length > 0)
                    {
                        ReportPrintTool printTool = new ReportPrintTool(new GraphReport(memoryStream));
                        printTool.Report.CreateDocument(false);
                        // ShowPreviewDialog is modal, so the memory stream stays open until the
                        // preview closes and the using block ends.
                        printTool.ShowPreviewDialog();
                    }
                    chart.Width = originalWidth;
                    chart.Height = originalHeight;
                }
            }
            catch
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DXMessageBox.Show("There was an error exporting your graph to PNG", "PNG Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                });
            }

        }
        /// <summary>
        /// Writes the chart to a semicolon-separated CSV: a row of bar arguments, then
        /// in-tolerance, out-of-tolerance and not-measured rows, each with one column per bar. It
        /// reads series by position and only their Points[0], matching the three single-point
        /// series per bar that UpdateGraph adds.
        /// </summary>
        public void ExportCSV()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Export As...";
            saveFileDialog.Filter = "CSV File (*.csv)|*.csv";
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    // FileMode.Create overwrites an existing file, and FileShare.Read lets other
                    // programs read it while it is written.
                    using (var writer = new StreamWriter(new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.Read)))
                    {
                        // The "Sep=;" first line tells Excel to split columns on semicolons.
                        writer.WriteLine("Sep=;");
                        writer.Write("Location ; ");
                        //write the argument of every third series
                        for (int i = 0; i < xyDiagram2D.Series.Count(); i = i + 3)
                        {
                            writer.Write(xyDiagram2D.Series[i].Points[0].Argument + ";");
                        }
                        writer.WriteLine("");
                        writer.Write("In Tolerance ;");
                        for (int i = 0; i < xyDiagram2D.Series.Count(); i = i + 3)
                        {
                            writer.Write(xyDiagram2D.Series[i].Points[0].Value.ToString() + ";");
                        }
                        writer.WriteLine("");
                        writer.Write("Out of tolerance ;");
                        for (int i = 1; i < xyDiagram2D.Series.Count(); i = i + 3)
                        {
                            writer.Write(xyDiagram2D.Series[i].Points[0].Value.ToString() + ";");
                        }

                        writer.WriteLine("");
                        writer.Write("Not measured ;");
                        for (int i = 2; i < xyDiagram2D.Series.Count(); i = i + 3)
                        {
                            writer.Write(xyDiagram2D.Series[i].Points[0].Value.ToString() + ";");
                        }
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DXMessageBox.Show("Successfully exported graph as CSV", "Success", MessageBoxButton.OK, MessageBoxImage.Warning);
                    });
                }
                catch (IOException)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        return DXMessageBox.Show("Error writing to file. Please close file if file is open.", "Error Writing To File", MessageBoxButton.OK, MessageBoxImage.Hand);
                    });
                }
            }
        }

        /// <summary>
        /// Dispatches the export menu choice: 0 copies to the clipboard, 1 opens the PNG preview, 2
        /// writes the CSV. The clipboard and PNG methods are async void, so they may still be
        /// running when the selection is cleared and the prompt text restored.
        /// </summary>
        private void ExportGraph(object sender, RoutedEventArgs e)
        {
            if (exportMBDGraph.SelectedIndex == 0)
            {
                ExportGraphToClipboard();
            }
            if (exportMBDGraph.SelectedIndex == 1)
            {
                ExportChartPNG();
            }
            if (exportMBDGraph.SelectedIndex == 2)
            {
                ExportCSV();
            }
            exportMBDGraph.UnselectAllItems();
            exportMBDGraph.Text = "Export graph";
        }
    }
}
