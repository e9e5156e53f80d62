/*
 * Draws a histogram of measurement values for the current model and door on a DevExpress chart.
 * The bars are centred on the model's upper tolerance and are shown alongside tolerance and
 * warning lines. The constructor reads the sample count, bar count and interval from a settings
 * file. SetCurrentLocation and ExtraDataHandler then call SetUpChart, which builds or restores the
 * bar series in ActualBars, followed by NewUpdateData, which places each bar's two points and
 * counts samples into them. NewUpdateData reads the first and last points of ActualBars, so
 * SetUpChart must have filled ActualBars first. Each model's bars are cached per door in
 * AllModels. The chart can also be exported to the clipboard, a PNG report or a CSV file, or
 * reopened in a maximised window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Charts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using Microsoft.Win32;
using PLS.Data.Interfaces;
using PLS.Data.Models;
using MessageBox = DevExpress.Xpf.Core.DXMessageBox;
using Path = System.Windows.Shapes.Path;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for HistogramControl.xaml
    /// </summary>
    public partial class HistogramControl : IExtensibleUI, IExtensibleChartUI
    {
        /// <summary>
        /// Cache of bar sets, one BarHolder per model. GetCurrentHistoModel looks entries up by the
        /// view model's CurrentModel, and NewUpdateData adds entries and saves each door's bars
        /// into them.
        /// </summary>
        public List<BarHolder> AllModels = new List<BarHolder>();
        /// <summary>
        /// The cache entry matching the current model, set by GetCurrentHistoModel or by the
        /// caching step at the end of NewUpdateData.
        /// </summary>
        public BarHolder SelectedModel;
        /// <summary>
        /// The cached bar list for the current door, taken from SelectedModel; SetUpChart copies
        /// these same series objects into ActualBars to restore a chart without recounting.
        /// </summary>
        public List<BarSideBySideSeries2D> SelectedSeries = new List<BarSideBySideSeries2D>();

        #region Private Fiels
        private EZDevice currentDevice;
        private Model currentModel;
        private DoorLocation currentDoor;
        private int scopeRange;
        /// <summary>
        /// Starting value of legendTextPattern; in DevExpress patterns {V}, {A} and {S} are
        /// replaced by the point value, its argument and the series name.
        /// </summary>
        private const string legendTextPatternDefault = "{V} samples around {A} {S}";
        private const DoorLocation doorDefault = DoorLocation.LeftFront;
        private DoorLocation doorLocation;
        /// <summary>
        /// Closed measurement last counted by an incremental update; a newer closed measurement
        /// replaces it only when its converted value is lower or equal, and the one it replaces is
        /// then moved to SessionToRemove so its count is taken back out.
        /// </summary>
        Measurement ClosedAddedThisSession;
        /// <summary>
        /// Measurement whose count is subtracted from the bars during the incremental update that
        /// replaced it; cleared again by SetCurrentLocation.
        /// </summary>
        Measurement SessionToRemove;
        public Location CurrentLocation;
        /// <summary>
        /// Number of samples counted into the bars; reset to zero on a full redraw, raised or
        /// lowered by incremental updates, and used to raise HistogramSamplesNumberForBigScreen.
        /// </summary>
        public int incomingcount;
        /// <summary>
        /// Half the number of bar series. A fresh chart gets bars * 2 series spanning UT -
        /// bars*interval to UT + bars*interval, so bars = 8 and interval = 2 give 16 bars covering
        /// 32 units.
        /// </summary>
        public int bars;
        /// <summary>
        /// Width of one bar in the displayed unit; the constructor forces it to 1 when the setting
        /// parses as zero.
        /// </summary>
        public double interval;
        public UnitsOfMeasurement_Legacy unit;
        /// <summary>
        /// Upper tolerance for the current door and vehicle age, set in SetCurrentLocation; the x
        /// axis range and the bar layout are centred on this value.
        /// </summary>
        public double UT;
        /// <summary>
        /// Gate for NewUpdateData, which returns without counting unless this is true; set by
        /// location and model changes, by ExtraDataHandler and by AddMeasurements when closed
        /// measurements arrive.
        /// </summary>
        private bool redrawGraph;
        /// <summary>
        /// Set by SetUpBigScreen; while true, SetUpChart rebuilds the bars from the view model's
        /// SavedHistogramProperties instead of its cache.
        /// </summary>
        public bool IsBigHisto = false;
        /// <summary>
        /// Bounds of the x axis, UT minus and plus bars * interval. NewUpdateData lays out the
        /// first bar starting at MinPossibleUnit, so these bounds must be computed before the
        /// points are placed.
        /// </summary>
        double MinPossibleUnit = 0;
        double MaxPossibleUnit = 0;

        /// <summary>
        /// Bar series in plot order from lowest to highest value; the first and last bars also
        /// collect every sample below or above the range covered by the inner bars.
        /// </summary>
        private List<BarSideBySideSeries2D> ActualBars = new List<BarSideBySideSeries2D>();
        private int bar2DModelIndex;
        /// <summary>
        /// Backing field of InModalWindow; when true the export box is shown and the enlarge click
        /// only saves the bar snapshot without opening another window.
        /// </summary>
        private bool inModalWindow;
        private string legendTextPattern = legendTextPatternDefault;
        #endregion
        public Dictionary<Model, List<Measurement>> AccruedMeasurementDictionary = new Dictionary<Model, List<Measurement>>();
        public ObservableCollection<Measurement> MeasurementCollection = new ObservableCollection<Measurement>();

        /// <summary>
        /// Used as the title of the enlarged window and as the value stored in the view model's
        /// CurrentDynamicWindow.
        /// </summary>
        private string controlName = "Histogram";
        /// <summary>
        /// Settings folder that the constructor passes to the settings reader; one sub-folder is
        /// chosen by the application's StartupParam.
        /// </summary>
        string SettingsBaseFilePath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + ((App)System.Windows.Application.Current).StartupParam + "\\Settings\\";
        /// <summary>
        /// While true, NewUpdateData lays out the bars and recounts every stored sample, even when
        /// called for an incremental update; NewUpdateData clears it at the end of each pass and
        /// SetUpBigScreen clears it too.
        /// </summary>
        public bool first = true;

        private Window parentWindow;
        /// <summary>
        /// Window that hosts the control; the enlarge click clears its Topmost flag so the modal
        /// chart window can appear above it.
        /// </summary>
        public Window ParentWindow
        {
            get { return parentWindow; }
            set { parentWindow = value; }
        }
        /// <summary>
        /// Builds a numeric format string of "#." followed by i '#' characters; i = 2 gives "#.##".
        /// </summary>
        private string roundWith(int i)
        {
            string res = "#.";
            for (int j = 0; j < i; j++)
            {
                res += "#";
            }
            return res;
        }
        private static int tolerance_warning_linesmargin = 15;
        /// <summary>
        /// The DataContext is cast to MainViewModel straight after InitializeComponent, so it must
        /// already be set, normally by inheritance from the parent.
        /// </summary>
        public HistogramControl()
        {
            InitializeComponent();
            var vm = (PLS.ViewModels.MainViewModel)DataContext;
            ShowNoActiveModelMessage(vm.CurrentModel == null);
            // bars starts at zero on a new instance, so this branch always reads the
            // "samples,bars,interval" setting here; the default "100,8,2" is used when the setting
            // is absent.
            if (bars <= 0)
            {
                List<string> settingValues = new List<string>();
                List<string> settingsPaths = new List<string>();
                settingsPaths.Add(SettingsBaseFilePath);
                foreach (var s in new CalvoMex.Data.Settings(settingsPaths, "GraphSettings").GetSetting("HistogramControl", "100,8,2").Split(','))
                {
                    settingValues.Add(s);
                }
                // Fewer than three values leave the sample count at zero, and the check below then
                // skips all chart setup.
                if (settingValues.Count > 2)
                {
                    vm.HistogramSamplesNumber = int.Parse(settingValues[0]);
                    bars = int.Parse(settingValues[1]);
                    // A bar count of zero is raised to one so that the chart still gets two
                    // series, one for low and one for high values.
                    if (bars == 0)
                    {
                        bars = 1;
                    }
                    try
                    {
                        // The text is parsed with the current culture and only a decimal point
                        // allowed. If that throws and the text contains '.', the '.' is replaced
                        // by ',' and parsed again, so "2.5" under a comma-decimal culture becomes
                        // 2.5.
                        vm.HistoInterval = double.Parse(settingValues[2], System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.CurrentCulture);
                        interval = vm.HistoInterval;
                    }
                    catch (FormatException)
                    {
                        if (settingValues[2].Contains("."))
                        {
                            string replaced = settingValues[2].Replace('.', ',');
                            vm.HistoInterval = double.Parse(replaced);
                            interval = vm.HistoInterval;
                        }
                    }
                    // A zero interval would give every bar the same start, so it is forced to 1;
                    // this also covers the case where both parse attempts left interval unset.
                    if (interval == 0)
                    {
                        interval = 1;
                    }
                }
                else
                {
                    vm.HistogramSamplesNumber = 0;
                    bars = 0;
                    interval = 0;
                }
                // The big-screen sample count starts equal to the configured count and is only
                // ever raised afterwards by NewUpdateData.
                vm.HistogramSamplesNumberForBigScreen = vm.HistogramSamplesNumber;
            }
            // The chart is built only for a positive sample count; without a location there is no
            // door to bin for, so the control stays empty.
            if (vm.HistogramSamplesNumber > 0)
            {
                redrawGraph = true;
                currentModel = vm.CurrentModel;
                CurrentLocation = vm.CurrentLocation;
                if (CurrentLocation == null)
                {
                    return;
                }
                currentDoor = vm.CurrentLocation.Door;
                SetCurrentLocation(CurrentLocation);
                // SetUpChart returns true when it restored cached or big-screen bars that already
                // hold counts; only freshly created bars need NewUpdateData to place their points
                // and count samples.
                if (!SetUpChart())
                {
                    NewUpdateData();
                }
            }
        }
        /// <summary>
        /// Sets a new sample count and forces a full recount; int.Parse throws on non-numeric text.
        /// A call with one argument picks this overload over the two-parameter one, because C#
        /// prefers the candidate that needs no default values filled in.
        /// </summary>
        public void ExtraDataHandler(string _samplesNumberStr = "5")
        {
            var vm = (PLS.ViewModels.MainViewModel)DataContext;
            vm.HistogramSamplesNumber = int.Parse(_samplesNumberStr);
            vm.HistogramSamplesNumberForBigScreen = vm.HistogramSamplesNumber;
            // The cached LastN_PLSValues_Histogram is not cleared here, so NewUpdateData recounts
            // the stored list and fetches again only when that list is null or empty.
            redrawGraph = true;
            currentModel = vm.CurrentModel;
            if (vm.CurrentLocation == null)
            {
                return;
            }
            currentDoor = vm.CurrentLocation.Door;
            NewUpdateData();
        }
        /// <summary>
        /// Changes the bar count and redraws. A non-positive _bars keeps the view model's current
        /// HistoBars, and interval is reloaded from the view model.
        /// </summary>
        public void ExtraDataHandler(string _samplesNumberStr = "5", string _bars = "8")
        {
            var vm = (PLS.ViewModels.MainViewModel)DataContext;
            if (int.Parse(_bars) > 0)
            {
                vm.HistoBars = int.Parse(_bars);
            }
            bars = vm.HistoBars;
            interval = vm.HistoInterval;
            // Cached series were built for the old bar count, so the cache is emptied; SetUpChart
            // then finds no entry and creates bars * 2 new empty series before the recount.
            AllModels.Clear();
            SetUpChart();
            ExtraDataHandler(_samplesNumberStr);
        }

        /// <summary>
        /// Switches to another location and redraws when the door changed or a redraw is already
        /// pending; during an import only the location and the session tracking are updated.
        /// </summary>
        public void SetCurrentLocation(Location _currentLocation)
        {
            PLS.ViewModels.MainViewModel vm = (PLS.ViewModels.MainViewModel)DataContext;
            // Incremental counting tracks one closed measurement per session, so a new location
            // starts with nothing to replace or remove.
            SessionToRemove = null;
            ClosedAddedThisSession = null;
            CurrentLocation = _currentLocation;
            if (vm.Importing)
            {
                return;
            }

            if (!Equals(CurrentLocation.Door, currentDoor) || redrawGraph)
            {
                redrawGraph = true;
                currentDoor = CurrentLocation.Door;
                // Clearing the cached samples makes NewUpdateData fetch them again for the current
                // model.
                vm.LastN_PLSValues_Histogram = null;
                vm.HistogramSamplesNumberForBigScreen = vm.HistogramSamplesNumber;
                if (currentModel == null)
                {
                    currentModel = vm.CurrentModel;

                }
                if (currentModel != null)
                {
                    // UT is taken from the view model's model with the vehicle age, or age 0 when
                    // there is no vehicle; if no model is known, UT keeps its previous value.
                    UT = vm.CurrentModel.UpperTolerance(currentDoor, CurrentLocation?.Vehicle?.Age ?? 0);
                }
                // Nothing is drawn while the upper tolerance is zero or negative, because the
                // whole bar layout is centred on it.
                if (UT > 0)
                {
                    if (SetUpChart())
                    {
                        return;
                    }
                    NewUpdateData();
                }
            }
        }

        /// <summary>
        /// Only records a model change and marks a redraw; the chart is redrawn by the next
        /// SetCurrentLocation, ExtraDataHandler or AddMeasurements. _currentModel must not be null,
        /// because Equals is called on it.
        /// </summary>
        public void SetCurrentModel(Model _currentModel)
        {
            PLS.ViewModels.MainViewModel vm = (PLS.ViewModels.MainViewModel)DataContext;
            if (!_currentModel.Equals(currentModel))
            {
                redrawGraph = true;
                currentModel = _currentModel;
                vm.LastN_PLSValues_Histogram = null;
            }
        }

        public void EmptyMeasurements()
        {
        }

        /// <summary>
        /// Entry point for new measurements, which may come from a background thread. The Importing
        /// flag is read on the UI thread through the dispatcher, and nothing is counted during an
        /// import.
        /// </summary>
        public void AddMeasurements(List<Measurement> _measurementsAsList)
        {
            bool importing = false;
            App.Current.Dispatcher.Invoke(() =>
            {
                var vm = (PLS.ViewModels.MainViewModel)DataContext;
                importing = vm.Importing;
            });
            if (importing)
            {
                return;
            }
            try
            {
                // The model follows the last measurement in the list. When no model is set yet and
                // the list is empty, Last() throws InvalidOperationException, which is logged and
                // ignored.
                if (currentModel == null || _measurementsAsList.Count != 0 && !currentModel.Equals(_measurementsAsList.Last().Model))
                {
                    currentModel = _measurementsAsList.Last().Model;
                }
            }
            catch (InvalidOperationException ex)
            {
                CalvoMex.Debugging.Logger.Log("No model is chosen", CalvoMex.Debugging.LogType.ERROR, ex);
            }

            // Only lists with at least one closed measurement trigger an incremental update; open
            // readings never change the bars.
            if (_measurementsAsList.Any(x => x.IsClosed) == false)
            {
                return;
            }
            redrawGraph = true;
            NewUpdateData(true);
            
        }

        /// <summary>
        /// Prepares ActualBars and the diagram in one of three ways and returns whether the bars
        /// already hold counts. True means big-screen or cached bars were put on the diagram; false
        /// means bars * 2 empty series were created and not yet added, and NewUpdateData must lay
        /// them out and add them.
        /// </summary>
        private bool SetUpChart()
        {
            // The export box is shown only when the control sits in the modal enlarged window.
            if (InModalWindow)
            {

                exportHistogram.Visibility = Visibility.Visible;
            }
            else
            {

                exportHistogram.Visibility = Visibility.Collapsed;
            }
            ActualBars.Clear();
            xyDiagram2D.Series.Clear();

            MaxPossibleUnit = 0;
            MinPossibleUnit = 0;
            // Here the local UT and LT are the x axis bounds, not tolerances; with UT = 30, bars =
            // 8 and interval = 2 the axis spans 14 to 46.
            double UT = this.UT + (bars * interval);
            MaxPossibleUnit = UT;
            double LT = this.UT - (bars * interval);
            MinPossibleUnit = LT;
            // Big-screen path: each saved bar property gives a series whose first point, at the
            // bar start, holds the count and whose second point marks the bar end, with the saved
            // crosshair text.
            if (((PLS.ViewModels.MainViewModel)DataContext).BigHistoMode || IsBigHisto)
            {
                ActualBars.Clear();
                foreach (PLS.Data.Models.HistoBarProps p in ((PLS.ViewModels.MainViewModel)DataContext).SavedHistogramProperties)
                {
                    BarSideBySideSeries2D bar = new BarSideBySideSeries2D();
                    bar.Points.Add(new SeriesPoint(p.First, p.Value));
                    bar.Points.Add(new SeriesPoint(p.Last));
                    bar.CrosshairLabelPattern = p.ToolTip;
                    bar.BarWidth = 50;
                    ActualBars.Add(bar);
                }
                xyDiagram2D.Series.Clear();
                foreach (BarSideBySideSeries2D bar in ActualBars)
                {
                    bar.Brush = System.Windows.Media.Brushes.LightSkyBlue;
                    xyDiagram2D.Series.Add(bar);
                }

                SetTolAndWarningLines();
                ((PLS.ViewModels.MainViewModel)DataContext).BigHistoMode = false;
                return true;
            }
            // Cached path: the series objects saved for this model and door already hold points
            // and counts, so they are plotted as they are and no recount is needed.
            if (GetCurrentHistoModel())
            {

                foreach (BarSideBySideSeries2D s in SelectedSeries)
                {
                    ActualBars.Add(s);
                }
                SetTolAndWarningLines();
                xyDiagram2D.Series.Clear();
                foreach (BarSideBySideSeries2D bar in ActualBars)
                {
                    bar.Brush = System.Windows.Media.Brushes.LightSkyBlue;
                    xyDiagram2D.Series.Add(bar);

                }
                MaxPossibleUnit = 0;
                MinPossibleUnit = 0;
                var maxX = this.UT + (bars * interval);
                MaxPossibleUnit = maxX;
                var minX = this.UT - (bars * interval);
                MinPossibleUnit = minX;
                // Axis bounds are set on the UI thread; SetAuto is called first and the explicit
                // minimum and maximum then replace the automatic range.
                App.Current.Dispatcher.Invoke(() =>
                {
                    xyDiagram2D.ActualAxisX.ActualVisualRange.SetAuto();
                    xyDiagram2D.ActualAxisX.ActualWholeRange.SetAuto();
                    xyDiagram2D.ActualAxisX.ActualVisualRange.MinValue = minX;
                    xyDiagram2D.ActualAxisX.ActualVisualRange.MaxValue = maxX;
                    xyDiagram2D.ActualAxisX.ActualWholeRange.MinValue = minX;
                    xyDiagram2D.ActualAxisX.ActualWholeRange.MaxValue = maxX;
                });
                return true;
            }
            else
            {
                //if we are here it means that we don't have a model saved so we createa a new one
                for (int i = 0; i < (bars * 2); i++)
                {
                    BarSideBySideSeries2D bar = new BarSideBySideSeries2D();
                    bar.Name = "UserDefinedBar" + i;
                    bar.DisplayName = "";
                    ActualBars.Add(bar);
                }
                SetTolAndWarningLines();
                return false;
            }
        }
        /// <summary>
        /// Looks up the cache entry for the view model's current model, comparing models with ==,
        /// and picks that entry's bar list for the current door. Returns false when there is no
        /// entry or no list for the door; for any other door value it returns true and leaves
        /// SelectedSeries unchanged. The view model's CurrentLocation must not be null.
        /// </summary>
        public bool GetCurrentHistoModel()
        {
            PLS.ViewModels.MainViewModel vm = (PLS.ViewModels.MainViewModel)DataContext;
            SelectedModel = AllModels.Where(x => x.Model == vm.CurrentModel).FirstOrDefault();
            if (SelectedModel == null)
            {

                return false;
            }

            switch (((PLS.ViewModels.MainViewModel)DataContext).CurrentLocation.Door)
            {
                case DoorLocation.LeftFront:
                    if (SelectedModel.LFSeries != null)
                    {
                        SelectedSeries = SelectedModel.LFSeries;
                    }
                    else
                    {
                        return false;
                    }
                    break;
                case DoorLocation.LeftRear:
                    if (SelectedModel.LRSeries != null)
                    {
                        SelectedSeries = SelectedModel.LRSeries;
                    }
                    else
                    {
                        return false;
                    }
                    break;
                case DoorLocation.RightFront:
                    if (SelectedModel.RFSeries != null)
                    {
                        SelectedSeries = SelectedModel.RFSeries;
                    }
                    else
                    {
                        return false;
                    }
                    break;
                case DoorLocation.RightRear:
                    if (SelectedModel.RRSeries != null)
                    {
                        SelectedSeries = SelectedModel.RRSeries;
                    }
                    else
                    {
                        return false;
                    }
                    break;
                case DoorLocation.Trunk:
                    if (SelectedModel.TKSeries != null)
                    {
                        SelectedSeries = SelectedModel.TKSeries;
                    }
                    else
                    {
                        return false;
                    }
                    break;
                case DoorLocation.Hood:
                    if (SelectedModel.HDSeries != null)
                    {
                        SelectedSeries = SelectedModel.HDSeries;
                    }
                    else
                    {
                        return false;
                    }
                    break;
                default:
                    break;
            }
            return true;
        }
        /// <summary>
        /// Redraws the four constant lines on the x axis. A line is added only when its value for
        /// the current door and vehicle age is non-zero, so a zero tolerance or warning hides that
        /// line. The x axis whole range comes from MinPossibleUnit and MaxPossibleUnit, which must
        /// be computed before this is called.
        /// </summary>
        private void SetTolAndWarningLines()
        {
            upperToleranceLine.Value = null;
            lowerToleranceLine.Value = null;
            lowerWarningLine.Value = null;
            upperWarningLine.Value = null;
            xyDiagram2D.AxisX.ConstantLinesInFront.Clear();
            double UT, LT, LW, UW;
            int VehicleAge = 0;
            // The vehicle age defaults to 0 when the location or its vehicle is missing, and the
            // limits are then looked up for that age.
            if (CurrentLocation != null && CurrentLocation.Vehicle != null)
            {
                VehicleAge = CurrentLocation.Vehicle.Age;
            }
            if (currentModel != null)
            {
                UT = currentModel.UpperTolerance(currentDoor, VehicleAge);
                LT = currentModel.LowerTolerance(currentDoor, VehicleAge);
                LW = currentModel.LowerWarning(currentDoor, VehicleAge);
                UW = currentModel.UpperWarning(currentDoor, VehicleAge);
                if (((PLS.ViewModels.MainViewModel)DataContext).CurrentLocation?.Vehicle != null)
                {
                    VehicleAge = ((PLS.ViewModels.MainViewModel)DataContext).CurrentLocation.Vehicle.Age;
                }

                if (UT != 0)
                {
                    //tolerance lines for the histo - "xyDiagram2D.AxisX.ConstantLinesInFront"
                    upperToleranceLine.Value = UT;
                    xyDiagram2D.AxisX.ConstantLinesInFront.Add(upperToleranceLine);
                }
                if (LT != 0)
                {
                    lowerToleranceLine.Value = LT;
                    xyDiagram2D.AxisX.ConstantLinesInFront.Add(lowerToleranceLine);
                }
                if (LW != 0)
                {
                    lowerWarningLine.Value = LW;
                    xyDiagram2D.AxisX.ConstantLinesInFront.Add(lowerWarningLine);
                }
                if (UW != 0)
                {
                    upperWarningLine.Value = UW;
                    xyDiagram2D.AxisX.ConstantLinesInFront.Add(upperWarningLine);
                }
            }
            xyDiagram2D.ActualAxisY.ActualVisualRange.SetAuto();
            xyDiagram2D.ActualAxisX.ActualVisualRange.SetAuto();
            xyDiagram2D.ActualAxisX.ActualWholeRange.MinValue = MinPossibleUnit;
            xyDiagram2D.ActualAxisX.ActualWholeRange.MaxValue = MaxPossibleUnit;
        }
        /// <summary>
        /// Tells whether a bar's count point already holds a real number, so the code knows whether
        /// to add one to it or set it to 1.
        /// </summary>
        private bool HasValue(double value)
        {
            return (!double.IsNaN(value) && !double.IsInfinity(value));
        }
        /// <summary>
        /// Maps a field name to a door label by case-insensitive substring match, tried in the
        /// order shown, with the first match winning; "LHRR_Value" gives "Left Rear", and a name
        /// matching none gives "Left Front".
        /// </summary>
        private string GetDoorLocationFromFieldName(string fieldname)
        {
            string door = "Left Front";
            if (fieldname.ToLower().Contains("lhfr"))
            {
                door = "Left Front";
            }
            else if (fieldname.ToLower().Contains("lhrr"))
            {
                door = "Left Rear";

            }
            else if (fieldname.ToLower().Contains("rhfr"))
            {
                door = "Right Front";

            }
            else if (fieldname.ToLower().Contains("rhrr"))
            {
                door = "Right Rear";

            }
            else if (fieldname.ToLower().Contains("tk"))
            {
                door = "Trunk";

            }
            else if (fieldname.ToLower().Contains("hd"))
            {
                door = "Hood";

            }
            return door;
        }
        /// <summary>
        /// With update false, or while first is true, it clears and lays out every bar, then
        /// recounts all stored samples. With update true it counts only each connected device's
        /// latest closed measurement. The work runs on the UI thread. Afterwards the current bars
        /// are saved into the model cache for the current door.
        /// </summary>
        private void NewUpdateData(bool update = false)
        {
            PLS.ViewModels.MainViewModel mainVM = (PLS.ViewModels.MainViewModel)DataContext;
            App.Current.Dispatcher.Invoke(() =>
            {
                if (update == false)
                {
                    foreach (BarSideBySideSeries2D barOnPlot in ActualBars)
                    {
                        barOnPlot.Points.Clear();
                    }
                    // A full redraw starts the count from zero, because every bar's points are
                    // cleared just before.
                    incomingcount = 0;
                }
                ShowNoActiveModelMessage(mainVM.CurrentModel == null);
                // CurrentLocation and its Vehicle are dereferenced before any check, so both must
                // be set whenever this method runs.
                var vinNumber = mainVM.CurrentLocation.Vehicle.Vin;
                if (redrawGraph == false)
                {
                    return;
                }
                if (mainVM.Importing)
                {
                    return;
                }
                if (mainVM.CurrentModel == null)
                {
                    return;
                }

                // Bars are laid out side by side from MinPossibleUnit, each with a start point and
                // an end point. The end point sits just below the next bar's start, so two
                // neighbouring ranges never share a value. BarWidth is kept slightly under
                // interval so the drawn bars do not touch.
                if (update == false || first)
                {
                    interval = mainVM.HistoInterval;
                    // Speed devices measured in inches use a 0.001 gap and start exactly at
                    // MinPossibleUnit; for an interval above 1 the bar width is interval - 1.
                    if (mainVM.PLSSettings.GetSetting("Device", "Speed") == "Speed" && mainVM.Units == UnitsOfMeasurement_Legacy.inches)
                    {
                        double lowestpoint = MinPossibleUnit;
                        foreach (BarSideBySideSeries2D bar in ActualBars)
                        {

                            bar.Points.Add(new SeriesPoint(lowestpoint));
                            lowestpoint = lowestpoint + interval - 0.001;
                            bar.Points.Add(new SeriesPoint(lowestpoint));
                            lowestpoint = lowestpoint + 0.001;
                            if (interval > 1)
                            {
                                bar.BarWidth = interval - 1;
                            }
                            else
                            {
                                bar.BarWidth = interval - 0.001;
                            }
                        }
                    }
                    else
                    {
                        // Here the start is floored to one decimal and the gap is 0.0001. With
                        // MinPossibleUnit = 14 and interval = 2, the first bar spans 14 to 15.9999
                        // and the second starts at 16.
                        double lowestpoint = Math.Floor(MinPossibleUnit * 10) / 10;

                        foreach (BarSideBySideSeries2D bar in ActualBars)
                        {
                            bar.Points.Add(new SeriesPoint(lowestpoint));
                            lowestpoint = lowestpoint + interval - 0.0001;
                            bar.Points.Add(new SeriesPoint(lowestpoint));
                            lowestpoint = lowestpoint + 0.0001;
                            if (interval >= 1)
                            {
                                bar.BarWidth = interval - 0.01;
                            }
                            else if (interval < 1 && interval >= 0.01)
                            {
                                bar.BarWidth = interval - 0.001;
                            }
                            else
                            {
                                bar.BarWidth = interval - 0.0001;
                            }
                        }
                    }
                }
                // Samples are fetched only when none are cached; SetCurrentLocation and
                // SetCurrentModel set the cache to null to force a fresh fetch.
                if (mainVM.LastN_PLSValues_Histogram == null || mainVM.LastN_PLSValues_Histogram.Count() == 0)
                {
                    mainVM.LastN_PLSValues_Histogram = mainVM.GetPLSMeasurements(currentModel, mainVM.HistogramSamplesNumber);
                }
                // The first bar's end and the last bar's start are the thresholds for the overflow
                // bars. ActualBars must be non-empty and every bar must already have points, or
                // First() and Last() throw.
                BarSideBySideSeries2D FirstBar = ActualBars.First();
                SeriesPoint FirstBarFirstPoint = FirstBar.Points.First();
                SeriesPoint FirstBarLastPoint = FirstBar.Points.Last();
                double LT = FirstBarLastPoint.NumericalArgument;
                BarSideBySideSeries2D LastBar = ActualBars.Last();
                SeriesPoint LastBarFirstPoint = LastBar.Points.First();
                SeriesPoint LastBarLastPoint = LastBar.Points.Last();
                double UT = LastBarFirstPoint.NumericalArgument;
                string fieldname = mainVM.CurrentDoorLowestClosedValueFieldName;
                string valuefieldname= mainVM.CurrentDoorValueFieldName;
                // After a layout the diagram gets the new series and the axis is reset to UT ±
                // bars * interval, so the view matches the bar range.
                if (update == false || first)
                {
                    xyDiagram2D.Series.Clear();
                    foreach (BarSideBySideSeries2D bar in ActualBars)
                    {
                        bar.Brush = System.Windows.Media.Brushes.LightSkyBlue;
                        xyDiagram2D.Series.Add(bar);

                    }
                    MaxPossibleUnit = 0;
                    MinPossibleUnit = 0;
                    double maxX = this.UT + (bars * (interval));
                    MaxPossibleUnit = maxX;
                    double minX = this.UT - (bars * (interval));
                    MinPossibleUnit = minX;
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        xyDiagram2D.ActualAxisX.ActualVisualRange.SetAuto();
                        xyDiagram2D.ActualAxisX.ActualWholeRange.SetAuto();
                        xyDiagram2D.ActualAxisX.ActualVisualRange.MinValue = minX;
                        xyDiagram2D.ActualAxisX.ActualVisualRange.MaxValue = maxX;
                        xyDiagram2D.ActualAxisX.ActualWholeRange.MinValue = minX;
                        xyDiagram2D.ActualAxisX.ActualWholeRange.MaxValue = maxX;
                    });
                }
                // Full recount: each sample is converted to the display unit. Values above the
                // last bar's start go into the last bar and values below the first bar's end go
                // into the first bar. Any other value is matched by CheckRange against each bar's
                // half-open range, and a bar's count is stored in the Value of its first point.
                if (update == false || first)
                {
                    foreach (PLSMeasurements p in mainVM.LastN_PLSValues_Histogram)
                    {
                        double val = p.RawAverageValue;
                        double rad = p.Radius;
                        MeasurementType type = mainVM.ConvertToMeasurementType((PLSMeasurementType)p.PLSMeasurementType);
                        double valuetouse = mainVM.ConvertToUnit(val, type, rad);
                        // With bars from 14 to 46, a value of 47 is counted in the last bar and a
                        // value of 15 in the first bar, since 15 is below that bar's end of
                        // 15.9999.
                        if (valuetouse > LastBarFirstPoint.NumericalArgument)
                        {
                            if (HasValue(Convert.ToDouble(LastBarFirstPoint.Value)))
                            {
                                LastBarFirstPoint.Value += 1;
                            }
                            else
                            {
                                LastBarFirstPoint.Value = 1;

                            }
                            incomingcount++;
                            LastBar.CrosshairLabelPattern = "{V} Samples at or higher then " + Math.Round(LastBarFirstPoint.NumericalArgument, 3).ToString();
                        }
                        else if (valuetouse < FirstBarLastPoint.NumericalArgument)
                        {
                            if (HasValue(Convert.ToDouble(FirstBarFirstPoint.Value)))
                            {
                                FirstBarFirstPoint.Value += 1;
                            }
                            else
                            {
                                FirstBarFirstPoint.Value = 1;
                            }
                            incomingcount++;
                            FirstBar.CrosshairLabelPattern = "{V} Samples at or lower then " + Math.Round(FirstBarFirstPoint.NumericalArgument, 3).ToString();
                        }
                        else
                        {

                            // Bars are scanned in order, and each bar's crosshair text is
                            // rewritten as it is passed; the scan stops at the bar that takes the
                            // value, so 20 stops at the bar spanning 20 to 21.9999. Inch labels
                            // are rounded to whole numbers, and other units show three decimals.
                            BarSideBySideSeries2D barToAdd = null;
                            foreach (BarSideBySideSeries2D barOnPlot in ActualBars)
                            {
                                double left = Convert.ToDouble(barOnPlot.Points.First().NumericalArgument);
                                double right = Convert.ToDouble(barOnPlot.Points.Last().NumericalArgument);
                                if (barOnPlot == ActualBars[0])
                                {
                                    if (mainVM.Units == UnitsOfMeasurement_Legacy.inches)
                                    {
                                        barOnPlot.CrosshairLabelPattern = "{V} Samples at or lower then " + Math.Round(LT);
                                    }
                                    else
                                    {
                                        barOnPlot.CrosshairLabelPattern = "{V} Samples at or lower then " + Math.Round(LT, 3).ToString("0.000");

                                    }
                                }
                                else if (barOnPlot == ActualBars[ActualBars.Count - 1])
                                {
                                    if (mainVM.Units == UnitsOfMeasurement_Legacy.inches)
                                    {
                                        barOnPlot.CrosshairLabelPattern = "{V} Samples at or higher then " + Math.Round(UT);
                                    }
                                    else
                                    {
                                        barOnPlot.CrosshairLabelPattern = "{V} Samples at or higher then " + Math.Round(UT, 3).ToString("0.000");

                                    }
                                }
                                else
                                {
                                    if (mainVM.Units == UnitsOfMeasurement_Legacy.inches)
                                    {
                                        barOnPlot.CrosshairLabelPattern = "{V} Samples Between " + left + " And " + Math.Round(right);
                                    }
                                    else
                                    {
                                        barOnPlot.CrosshairLabelPattern = "{V} Samples Between " + left.ToString("0.000") + " And " + Math.Round(right, 3).ToString("0.000");
                                    }
                                }
                                if (CheckRange(valuetouse, left, right))
                                {

                                    barToAdd = barOnPlot;
                                }

                                if (barToAdd != null)
                                {
                                    SeriesPoint p1 = barToAdd.Points.FirstOrDefault();
                                    // If reading or updating the count point throws, its count is
                                    // set to 1 and the scan ends.
                                    try
                                    {
                                        if (HasValue(p1.Value))
                                        {
                                            p1.Value += 1;
                                        }
                                        else
                                        {
                                            p1.Value = 1;
                                           
                                        }
                                        break;
                                    }
                                    catch
                                    {
                                        p1.Value = 1;
                                        break;
                                    }
                                }
                            }
                            incomingcount++;

                        }
                    }
                }
                else
                {
                    // Incremental path: only the latest measurement of each connected device is
                    // looked at, and it changes the bars only when it is closed.
                    foreach (EZSimpleDevice device in ((PLS.ViewModels.MainViewModel)DataContext).PLSConnect.DevicesConnected)
                    {
                        Measurement lastmeas = device.Measurements.Last();

                        device.CurSessionMeasurements.Where(x => x.Location == lastmeas.Location && x.IsClosed).ToList();
                        if (lastmeas.IsClosed)
                        {
                            // Only the lowest closed value of the session stays counted. With
                            // closed values of 30 then 28, 30 is removed and 28 is added; a later
                            // 31 is skipped by the continue below.
                            if (ClosedAddedThisSession == null)
                            {
                                ClosedAddedThisSession = lastmeas;
                            }
                            else if (mainVM.ConvertToUnit(lastmeas.RawValue, lastmeas.Type, lastmeas.Radius) <= mainVM.ConvertToUnit(ClosedAddedThisSession.RawValue, ClosedAddedThisSession.Type, ClosedAddedThisSession.Radius))
                            {
                                SessionToRemove = ClosedAddedThisSession;
                                ClosedAddedThisSession = lastmeas;
                            }
                            else
                            {
                                continue;
                            }
                            double valuetouse = 0;
                            // For inches with one or two decimals the raw value is converted as a
                            // Normal measurement; every other unit uses the raw value unchanged.
                            if (mainVM.Units == UnitsOfMeasurement_Legacy.inches_1Dec || mainVM.Units == UnitsOfMeasurement_Legacy.inches_2Dec)
                            {
                                valuetouse = mainVM.ConvertToUnit(device.Measurements.Last().RawValue, MeasurementType.Normal, device.Measurements.Last().Radius);
                            }
                            else
                            {
                                valuetouse = device.Measurements.Last().RawValue;
                            }
                            // The new value is binned with the same rules as the full recount,
                            // including the rewrite of crosshair texts.
                            if (valuetouse > LastBarFirstPoint.NumericalArgument)
                            {
                                if (HasValue(Convert.ToDouble(LastBarFirstPoint.Value)))
                                {
                                    LastBarFirstPoint.Value += 1;
                                }
                                else
                                {
                                    LastBarFirstPoint.Value = 1;
                                }
                                incomingcount++;
                            }
                            else if (valuetouse < FirstBarLastPoint.NumericalArgument)
                            {
                                if (HasValue(Convert.ToDouble(FirstBarFirstPoint.Value)))
                                {
                                    FirstBarFirstPoint.Value += 1;
                                }
                                else
                                {
                                    FirstBarFirstPoint.Value = 1;
                                }
                                incomingcount++;
                            }
                            else
                            {
                                BarSideBySideSeries2D barToAdd = null;
                                foreach (BarSideBySideSeries2D barOnPlot in ActualBars)
                                {
                                    double left = Convert.ToDouble(barOnPlot.Points.First().NumericalArgument);
                                    double right = Convert.ToDouble(barOnPlot.Points.Last().NumericalArgument);
                                    if (barOnPlot == ActualBars[0])
                                    {
                                        if (mainVM.Units == UnitsOfMeasurement_Legacy.inches)
                                        {
                                            barOnPlot.CrosshairLabelPattern = "{V} Samples at or lower then " + LT;
                                        }
                                        else
                                        {
                                            barOnPlot.CrosshairLabelPattern = "{V} Samples at or lower then " + Math.Round(LT, 3).ToString("0.000");

                                        }
                                    }
                                    else if (barOnPlot == ActualBars[ActualBars.Count - 1])
                                    {
                                        if (mainVM.Units == UnitsOfMeasurement_Legacy.inches)
                                        {
                                            barOnPlot.CrosshairLabelPattern = "{V} Samples at or higher then " + UT;
                                        }
                                        else
                                        {
                                            barOnPlot.CrosshairLabelPattern = "{V} Samples at or higher then " + Math.Round(UT, 3).ToString("0.000");

                                        }
                                    }
                                    else
                                    {
                                        if (mainVM.Units == UnitsOfMeasurement_Legacy.inches)
                                        {
                                            barOnPlot.CrosshairLabelPattern = "{V} Samples Between " + left + " And " + right;
                                        }
                                        else
                                        {
                                            barOnPlot.CrosshairLabelPattern = "{V} Samples Between " + left.ToString("0.000") + " And " + Math.Round(right, 3).ToString("0.000");
                                        }
                                    }
                                    if (CheckRange(valuetouse, left, right))
                                    {
                                        barToAdd = barOnPlot;
                                    }
                                    if (barToAdd != null)
                                    {
                                        SeriesPoint p1 = barToAdd.Points.FirstOrDefault();
                                        try
                                        {
                                            if (HasValue(p1.Value))
                                            {
                                                p1.Value += 1;
                                            }
                                            else
                                            {
                                                p1.Value = 1;
                                            }
                                            break;
                                        }
                                        catch
                                        {
                                            p1.Value = 1;
                                            break;
                                        }
                                    }
                                }
                                incomingcount++;
                            }

                            // The replaced measurement's count is taken out of the bar it falls
                            // in. A counter is lowered only when it holds a number, but
                            // incomingcount is always lowered.
                            if (SessionToRemove != null)
                            {
                                if (mainVM.Units == UnitsOfMeasurement_Legacy.inches_1Dec || mainVM.Units == UnitsOfMeasurement_Legacy.inches_2Dec)
                                {
                                    valuetouse = mainVM.ConvertToUnit(SessionToRemove.RawValue, MeasurementType.Normal, SessionToRemove.Radius);
                                }
                                else
                                {
                                    valuetouse = SessionToRemove.RawValue;
                                }
                                if (valuetouse > LastBarFirstPoint.NumericalArgument)
                                {

                                    if (HasValue(Convert.ToDouble(LastBarFirstPoint.Value)))
                                    {
                                        LastBarFirstPoint.Value += -1;
                                    }
                                    incomingcount--;
                                }
                                else if (valuetouse < FirstBarLastPoint.NumericalArgument)
                                {


                                    if (HasValue(Convert.ToDouble(FirstBarFirstPoint.Value)))
                                    {
                                        FirstBarFirstPoint.Value += -1;
                                    }
                                    incomingcount--;
                                }
                                else
                                {
                                    BarSideBySideSeries2D barToAdd = null;
                                    foreach (BarSideBySideSeries2D barOnPlot in ActualBars)
                                    {
                                        double left = Convert.ToDouble(barOnPlot.Points.First().NumericalArgument);
                                        double right = Convert.ToDouble(barOnPlot.Points.Last().NumericalArgument);
                                        if (barOnPlot == ActualBars[0])
                                        {
                                            if (mainVM.Units == UnitsOfMeasurement_Legacy.inches)
                                            {
                                                barOnPlot.CrosshairLabelPattern = "{V} Samples at or lower then " + LT;
                                            }
                                            else
                                            {
                                                barOnPlot.CrosshairLabelPattern = "{V} Samples at or lower then " + Math.Round(LT, 3).ToString("0.000");

                                            }
                                        }
                                        else if (barOnPlot == ActualBars[ActualBars.Count - 1])
                                        {
                                            if (mainVM.Units == UnitsOfMeasurement_Legacy.inches)
                                            {
                                                barOnPlot.CrosshairLabelPattern = "{V} Samples at or higher then " + UT;
                                            }
                                            else
                                            {
                                                barOnPlot.CrosshairLabelPattern = "{V} Samples at or higher then " + Math.Round(UT, 3).ToString("0.000");

                                            }
                                        }
                                        else
                                        {
                                            if (mainVM.Units == UnitsOfMeasurement_Legacy.inches)
                                            {
                                                barOnPlot.CrosshairLabelPattern = "{V} Samples Between " + left + " And " + right;
                                            }
                                            else
                                            {
                                                barOnPlot.CrosshairLabelPattern = "{V} Samples Between " + left.ToString("0.000") + " And " + Math.Round(right, 3).ToString("0.000");
                                            }
                                        }
                                        if (CheckRange(valuetouse, left, right))
                                        {
                                            barToAdd = barOnPlot;
                                        }

                                        if (barToAdd != null)
                                        {
                                            SeriesPoint p1 = barToAdd.Points.FirstOrDefault();
                                            if (HasValue(p1.Value))
                                            {
                                                p1.Value -= 1;
                                            }
                                            break;
                                        }
                                    }
                                    incomingcount--;
                                }
                            }
                        }
                    }
                    // The big-screen sample count only grows, so it ends up as the largest number
                    // of samples counted so far.
                    if (mainVM.HistogramSamplesNumberForBigScreen < incomingcount)
                    {
                        mainVM.HistogramSamplesNumberForBigScreen = incomingcount;
                    }
                }
                // After the first pass, incremental calls only adjust counts and no longer lay out
                // the bars again.
                first = false;
            });

            //MS-182 Force update to model on first entering
            var someModel = AllModels.Where(x => x.Model == mainVM.CurrentModel).FirstOrDefault();
            if (someModel != null)
            {
                if (someModel.Model != null)
                {
                    SelectedModel = someModel;

                }
                else
                {
                    SelectedModel = new BarHolder(mainVM.CurrentModel);
                    AllModels.Add(new BarHolder(mainVM.CurrentModel));

                }
                SaveHistoModel(SelectedModel, mainVM.CurrentLocation);
            }
            else
            {
                // A model seen for the first time gets a new cache entry, and the current door's
                // bars are saved into it at once.
                if (mainVM.CurrentModel != null)
                {
                    AllModels.Add(new BarHolder(mainVM.CurrentModel));
                    SelectedModel = AllModels.Where(x => x.Model == mainVM.CurrentModel).FirstOrDefault();
                    if (SelectedModel != null)
                    {
                        SaveHistoModel(SelectedModel, mainVM.CurrentLocation);
                    }
                }
            }
        }


        /// <summary>
        /// Stores the plotted series under the location's door, replacing any earlier list. The
        /// lists hold the same series objects, so later count changes on the chart also appear in
        /// the cache; for any other door value nothing is stored.
        /// </summary>
        public void SaveHistoModel(BarHolder histoModel, Location loc)
        {
            switch (loc.Door)
            {
                case DoorLocation.LeftFront:
                    List<BarSideBySideSeries2D> LF = new List<BarSideBySideSeries2D>();
                    foreach (BarSideBySideSeries2D bar in ActualBars)
                    {
                        LF.Add(bar);
                    }
                    if (histoModel.LFSeries == null)
                    {
                        histoModel.LFSeries = new List<BarSideBySideSeries2D>();
                    }
                    histoModel.LFSeries.Clear();
                    histoModel.LFSeries.AddRange(LF);
                    break;
                case DoorLocation.LeftRear:
                    List<BarSideBySideSeries2D> LR = new List<BarSideBySideSeries2D>();
                    foreach (BarSideBySideSeries2D bar in ActualBars)
                    {
                        LR.Add(bar);
                    }
                    if (histoModel.LRSeries == null)
                    {
                        histoModel.LRSeries = new List<BarSideBySideSeries2D>();
                    }

                    histoModel.LRSeries.Clear();
                    histoModel.LRSeries.AddRange(LR);
                    break;
                case DoorLocation.RightFront:
                    List<BarSideBySideSeries2D> RF = new List<BarSideBySideSeries2D>();
                    foreach (BarSideBySideSeries2D bar in ActualBars)
                    {
                        RF.Add(bar);
                    }
                    if (histoModel.RFSeries == null)
                    {
                        histoModel.RFSeries = new List<BarSideBySideSeries2D>();
                    }

                    histoModel.RFSeries.Clear();
                    histoModel.RFSeries.AddRange(RF);
                    break;
                case DoorLocation.RightRear:
                    List<BarSideBySideSeries2D> RR = new List<BarSideBySideSeries2D>();
                    foreach (BarSideBySideSeries2D bar in ActualBars)
                    {
                        RR.Add(bar);
                    }
                    if (histoModel.RRSeries == null)
                    {
                        histoModel.RRSeries = new List<BarSideBySideSeries2D>();
                    }

                    histoModel.RRSeries.Clear();
                    histoModel.RRSeries.AddRange(RR);
                    break;
                case DoorLocation.Trunk:
                    List<BarSideBySideSeries2D> TK = new List<BarSideBySideSeries2D>();
                    foreach (BarSideBySideSeries2D bar in ActualBars)
                    {
                        TK.Add(bar);
                    }
                    if (histoModel.TKSeries == null)
                    {
                        histoModel.TKSeries = new List<BarSideBySideSeries2D>();
                    }
                    histoModel.TKSeries.Clear();
                    histoModel.TKSeries.AddRange(TK);
                    break;
                case DoorLocation.Hood:
                    List<BarSideBySideSeries2D> HD = new List<BarSideBySideSeries2D>();
                    foreach (BarSideBySideSeries2D bar in ActualBars)
                    {
                        HD.Add(bar);
                    }
                    if (histoModel.HDSeries == null)
                    {
                        histoModel.HDSeries = new List<BarSideBySideSeries2D>();
                    }
                    histoModel.HDSeries.Clear();
                    histoModel.HDSeries.AddRange(HD);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Prepares the control for the enlarged window: one common crosshair label for all series,
        /// and IsBigHisto so SetUpChart rebuilds from the saved snapshot. first is cleared so that
        /// an incremental update does not lay the bars out again.
        /// </summary>
        public void SetUpBigScreen()
        {
            if (((PLS.ViewModels.MainViewModel)DataContext).CurrentModel == null)
            {
                return;
            }
            chartControl.CrosshairOptions.ShowCrosshairLabels = true;
            chartControl.CrosshairOptions.ShowArgumentLabels = false;
            chartControl.CrosshairOptions.CrosshairLabelMode = CrosshairLabelMode.ShowCommonForAllSeries;
            IsBigHisto = true;
            first = false;

        }
        /// <summary>
        /// Half-open range test, true for min ≤ number &lt; max; with min 16 and max 17.9999, 16 is
        /// inside and 17.9999 is not.
        /// </summary>
        public bool CheckRange(double number, double min, double max)
        {
            if (number >= min && number < max)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gives the five door series the same legend text pattern.
        /// </summary>
        private void SetChartLegendTextPattern()
        {
            doorSeries0.LegendTextPattern = 
                doorSeries1.LegendTextPattern = 
                doorSeries2.LegendTextPattern = 
                doorSeries3.LegendTextPattern = 
                doorSeries4.LegendTextPattern = legendTextPattern;
        }
        /// <summary>
        /// Sorts a copy of the list by each measurement's value for the current door's field,
        /// leaving the input order untouched, and returns the middle value. For an even count it
        /// returns the mean of the two middle values, so 1, 2, 5, 9 gives 3.5; an empty list gives
        /// 0.
        /// </summary>
        public double GetMedianValue(List<PLSMeasurements> _measurements)
        {
            if (_measurements.Count == 0)
            {
                return 0;
            }
            var ordered = _measurements.ToArray();
            var fieldname = ((PLS.ViewModels.MainViewModel)DataContext).CurrentDoorValueFieldName;
            ordered = ordered.OrderBy(m => ((PLS.ViewModels.MainViewModel)DataContext).GetPLSMeasurementValue(m, fieldname)).ToArray();

            if (ordered.Length % 2 == 0)
            {
                var middle1 = ((PLS.ViewModels.MainViewModel)DataContext).GetPLSMeasurementValue(ordered[ordered.Length / 2 - 1], fieldname);
                var middle2 = ((PLS.ViewModels.MainViewModel)DataContext).GetPLSMeasurementValue(ordered[ordered.Length / 2], fieldname);
                return (middle1 + middle2) / 2;
            }
            else
            {
                return ((PLS.ViewModels.MainViewModel)DataContext).GetPLSMeasurementValue(ordered[ordered.Length / 2], fieldname);
            }
        }
        /// <summary>
        /// Saves each bar's start, end, count and crosshair text into the view model, stopping at
        /// the first bar with no points. It then sets BigHistoMode so the enlarged chart's
        /// SetUpChart rebuilds from this snapshot.
        /// </summary>
        void ShowItInDynamicChartWindow_Click(object sender, EventArgs e)
        {
            ((PLS.ViewModels.MainViewModel)DataContext).SavedHistogramProperties.Clear();
            ((PLS.ViewModels.MainViewModel)DataContext).BigHistoMode = true;
            foreach (BarSideBySideSeries2D bar in ActualBars)
            {
                if (bar.Points == null)
                    break;
                if (bar.Points.Count == 0)
                    break;
                double FirstPoint = bar.Points.First().NumericalArgument;
                double Last = bar.Points.Last().NumericalArgument;
                double V = bar.Points.First().Value;
                string CrosshairLabelPattern = bar.CrosshairLabelPattern;
                ((PLS.ViewModels.MainViewModel)DataContext).SavedHistogramProperties.Add(new HistoBarProps(FirstPoint,Last,V,CrosshairLabelPattern));
            }
            // Inside the enlarged window itself only the snapshot is taken, so no further window
            // is opened.
            if (InModalWindow)
            {
                return;
            }
            App.Current?.Dispatcher?.Invoke(() =>
            {
                // A topmost parent would cover the dialog, so Topmost is cleared before the
                // maximised modal window opens.
                if (ParentWindow?.Topmost == true)
                    ParentWindow.Topmost = false;

                ((PLS.ViewModels.MainViewModel)this.DataContext).CurrentDynamicWindow = controlName;
                Window newWindow = new DemoControls("HistogramControlWindowSettings", true);
                newWindow.Title = controlName;
                newWindow.WindowState = WindowState.Maximized;
                newWindow.ShowDialog();

                // ShowDialog blocks until the enlarged window closes, and only then are the axis
                // ranges of this chart set back to automatic.
                xyDiagram2D.ActualAxisY.ActualVisualRange.SetAuto();
                xyDiagram2D.ActualAxisX.ActualVisualRange.SetAuto();
            });
        }

        /// <summary>
        /// Set by the host of the enlarged window; it switches on the export box in SetUpChart and
        /// changes what the enlarge click does.
        /// </summary>
        public bool InModalWindow
        {
            get { return inModalWindow; }
            set { inModalWindow = value; }
        }

        /// <summary>
        /// Shows the export box whatever the value of InModalWindow.
        /// </summary>
        public void SetAdditionalWindowProperties()
        {
            exportHistogram.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows or hides the text box that tells the user no model is active.
        /// </summary>
        public void ShowNoActiveModelMessage(bool _showFlag)
        {
            if (_showFlag)
            {
                noActiveModelTextBox.Visibility = Visibility.Visible;
            }
            else
            {
                noActiveModelTextBox.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sizes the text box to fit within 80% of the control at a fixed 4.5:1 ratio, with the
        /// font at half the box height. For a control of 900 × 200, the box is 720 × 160 with a
        /// font size of 80.
        /// </summary>
        private void setTextBoxSize()
        {
            double wToH = 4.5;
            double borderSpace = 0.2;
            double borderedHeight = this.ActualHeight * (1 - borderSpace);
            double borderedWidth = this.ActualWidth * (1 - borderSpace);
            borderedWidth = Math.Min(borderedHeight * wToH, borderedWidth);
            borderedHeight = borderedWidth / wToH;
            noActiveModelTextBox.Height = borderedHeight;
            noActiveModelTextBox.Width = borderedWidth;
            noActiveModelTextBox.FontSize = borderedHeight / 2;
        }

        public void DisableAllBoxes()
        {

        }

        public void DisableUselessButtons()
        {

        }

        /// <summary>
        /// Copies a 1000 × 620 image of the chart at 96 dpi to the clipboard. It switches to the
        /// "Office 2013" theme for the image, waits one second for the restyle, paints the chart
        /// through a VisualBrush, then puts back the application theme.
        /// </summary>
        private async void ExportGraphToClipboard()
        {
            var chart = this.chartControl;
            DevExpress.Xpf.Core.ThemeManager.SetThemeName(chart, "Office 2013");
            await Task.Delay(1000);
            var oldWidth = chart.Width;
            var oldHeight = chart.Height;
            double W = 1000;
            double H = 620;
            var renderTargetBitmap =
                new RenderTargetBitmap((int)Math.Round(W), (int)Math.Round(H), 96, 96, PixelFormats.Default);
            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                var visualBrush = new VisualBrush(chart);
                drawingContext.DrawRectangle(visualBrush, null, new Rect(new System.Windows.Point(), new Size(W, H)));
            }

            renderTargetBitmap.Render(drawingVisual);
            Clipboard.SetImage(renderTargetBitmap);
            DevExpress.Xpf.Core.ThemeManager.SetThemeName(chart, "EZ3D");
            chart.Width = oldWidth;
            chart.Height = oldHeight;
        }
        /// <summary>
        /// Writes one row per plotted series as interval text and count, separated by ';'. The
        /// first row is "&lt;" with the first bar's end, the last row is "&gt;" with the last bar's
        /// start, and every other row is "start - end". Every series except the last must have at
        /// least two points.
        /// </summary>
        public void ExportCSV()
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = "Export As...",
                Filter = "CSV File (*.csv)|*.csv"

            };

            bool? result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                try
                {
                    using (var writer = new StreamWriter(new FileStream(saveFileDialog.FileName, FileMode.Create, System.IO.FileAccess.Write, FileShare.Read), System.Text.Encoding.UTF8))
                    {
                        // "Sep=;" on the first line tells spreadsheet software that ';' separates
                        // the fields.
                        writer.WriteLine("Sep=;");
                        writer.WriteLine("Interval" + ";" + "Samples");
                        foreach (var series in xyDiagram2D.Series)
                        {
                            if (series == xyDiagram2D.Series.First())
                            {
                                writer.WriteLine("<" + " " + series.Points[1].Argument + ";" + series.Points[0].Value.ToString());
                            }
                            else if (series == xyDiagram2D.Series.Last())
                            {
                                writer.WriteLine(">" + " " + series.Points[0].Argument + ";" + series.Points[0].Value.ToString());
                            }
                            else
                            {
                                writer.WriteLine(series.Points[0].Argument + " - " + series.Points[1].Argument + ";" + series.Points[0].Value.ToString());
                            }
                        }
                    }
                    // Only IOException is caught and reported, for example when the file is open
                    // in another program; other exceptions leave this method.
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show("Exporting Complete", "Success", MessageBoxButton.OK, MessageBoxImage.Warning);
                    });
                }
                catch (System.IO.IOException)
                {
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        return MessageBox.Show("Error writing to file. Please close file if file is open.", "Error Writing To File", MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                }
            }
        }

        /// <summary>
        /// Exports the chart as a PNG into memory, using the "Office 2013" theme, navigation
        /// switched off and a size of 1000 × 620. The export runs as a queued dispatcher call that
        /// is awaited. The theme, navigation and size are then restored, and a non-empty image is
        /// shown in a report preview.
        /// </summary>
        private async void ExportChartPNG()
        {
            using (Stream s = new MemoryStream())
            {
                var chart = this.chartControl;
                DevExpress.Xpf.Core.ThemeManager.SetThemeName(chart, "Office 2013");
                if (chart.Diagram is XYDiagram2D)
                {
                    ((XYDiagram2D)chart.Diagram).EnableAxisXNavigation = false;
                    ((XYDiagram2D)chart.Diagram).EnableAxisYNavigation = false;
                }
                var oldWidth = chart.Width;
                var oldHeight = chart.Height;
                chart.Width = 1000;
                chart.Height = 620;
                await App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    chart.ExportToImage(s, new ImageExportOptions(ImageFormat.Png));
                }));
                DevExpress.Xpf.Core.ThemeManager.SetThemeName(chart, "EZ3D");
                if (chart.Diagram is XYDiagram2D)
                {
                    ((XYDiagram2D)chart.Diagram).EnableAxisXNavigation = true;
                    ((XYDiagram2D)chart.Diagram).EnableAxisYNavigation = true;
                }
                if (s.Length > 0)
                {
                    // The preview is modal, so the memory stream stays open until the preview
                    // closes and the using block ends.
                    ReportPrintTool tool = new ReportPrintTool(new GraphReport(s));
                    tool.Report.CreateDocument();
                    tool.ShowPreviewDialog();
                }
                chart.Width = oldWidth;
                chart.Height = oldHeight;
            }
        }

        /// <summary>
        /// Runs the export chosen in the box: 0 copies to the clipboard, 1 opens a PNG report, and
        /// 2 writes a CSV file. The two async exports return before they finish. Resetting the
        /// selection and text lets the same item be chosen again.
        /// </summary>
        private void ExportGraph(object sender, RoutedEventArgs e)
        {
            if (exportHistogram.SelectedIndex == 0)
            {
                ExportGraphToClipboard();
            }
            if (exportHistogram.SelectedIndex == 1)
            {
                ExportChartPNG();
            }
            if (exportHistogram.SelectedIndex == 2)
            {
                ExportCSV();
            }
            exportHistogram.UnselectAllItems();
            exportHistogram.Text = "Export graph";
        }

        #region Command

        public void HandleCommand(string command)
        {
        }

        public void SetCommandHandler(Action<string> command)
        {
        }

        public void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NO-OP
        }

        #endregion

        private void LoadedHandler(object sender, RoutedEventArgs e)
        {
        }
    }
}
