/*
 * Shows a pie chart of how the newest measurement of each recent vehicle splits across four LED
 * states (not finished, in tolerance, warning, out of tolerance), shows vehicle and window counts
 * beside it, and can export that view. Every refresh follows the same path: GetPLSMeasurements
 * picks the newest record per VIN from the view model's PLSValues, CountLedStatesNumber and
 * FindModelAndDoorNumber write their counts by ref straight into MainViewModel fields, and
 * UpdateData copies those fields onto the series points and text blocks. The view model holds all
 * of this state, so the copy of the control inside the dynamic chart window can redraw from it,
 * and several methods skip fetching there. SetCurrentModel, SetCurrentLocation and AddMeasurements
 * read LastN_PLSValuesWPie.Count first, so ExtraDataHandler or SetAdditionalWindowProperties must
 * have filled that list beforehand.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using DevExpress.Xpf.Charts;
using PLS.Data.Interfaces;
using PLS.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Color = System.Windows.Media.Color;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for GlobalWindowPieControl.xaml
    /// </summary>
    public partial class GlobalWindowPieControl : System.Windows.Controls.UserControl, IExtensibleUI, IExtensibleChartUI
    {
        // For dynamic chart window
        public bool InModalWindow
        {
            // True when this instance is the copy hosted in the dynamic chart window. It makes
            // UpdateData show the legend with a wider label indent, makes the open-window click
            // return at once, and makes ExtraDataHandler, SetAdditionalWindowProperties and
            // SetCurrentModel skip their own fetch.
            get => _inModalWindow;
            set
            {
                _inModalWindow = value;
            }
        }
        private bool _inModalWindow;

        // For dynamic chart window
        public Window ParentWindow
        {
            // Window hosting this control; the open-window click clears its Topmost flag so the
            // modal chart window is not covered by it.
            get => _parentWindow;
            set
            {
                _parentWindow = value;
            }
        }
        private System.Windows.Window _parentWindow;

        // For dynamic chart window
        private string controlName = "% of Windows Within Tolerance";
        private Uri iconUri = new Uri("pack://application:,,,/Resources/defaultClientLogo.png", UriKind.RelativeOrAbsolute);

        /// <summary>
        /// Inside this class the name DataContext refers to this field, which hides the inherited
        /// FrameworkElement property of the same name.
        /// </summary>
        private MainViewModel DataContext;

        /// <summary>
        /// Start-up sample count, set by the two-argument ExtraDataHandler and copied into both the
        /// starting and the to-fetch counts by the one-argument overload.
        /// </summary>
        public int SamplesAtStartup;

        // Path to user settings - needed to determine number of required samples
        private readonly string PLSInstanceSettingPath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)System.Windows.Application.Current).StartupParam + @"\" + "Settings" + @"\";

        public GlobalWindowPieControl()
        {
            InitializeComponent();

            // Needs the application's main window to be a MainWindow whose data context is a
            // MainViewModel; the cast throws otherwise.
            DataContext = (MainViewModel)((MainWindow)System.Windows.Application.Current.MainWindow).DataContext;
            // Deregister removes this same handler, so the control reacts to at most one ClearUI
            // event.
            DataContext.ClearUI += Deregister;

            PieSeries.LabelsVisibility = true;
            // The embedded view starts with no legend; UpdateData switches it on only inside the
            // dynamic window.
            chartLegend.Visibility = Visibility.Hidden;
        }

        public void Deregister(object sender, EventArgs e)
        {
            DataContext.ClearUI -= Deregister;
        }

        private void ShowItInDynamicChartWindow_Click(object sender, EventArgs e)
        {
            // With no current application the null-conditional skips the whole action.
            System.Windows.Application.Current?.Dispatcher.Invoke(() =>
            {
                // The copy already inside the dynamic window must not open yet another one.
                if (InModalWindow)
                {
                    return;
                }

                if (ParentWindow?.Topmost ?? false)
                {
                    ParentWindow.Topmost = false;
                }

                // Records the open window's title in the view model before the dialog opens, so it
                // is set while the dialog runs.
                DataContext.CurrentDynamicWindow = controlName;

                // ShowDialog blocks here until the maximized modal window is closed.
                var dialogResult = new DemoControls("GlobalWindowPieControl", true)
                {
                    Title = controlName,
                    Icon = BitmapFrame.Create(iconUri),
                    WindowState = WindowState.Maximized,
                    IsModal = true,
                }.ShowDialog();

                return;
            });
        }


        /// <summary>
        /// The ref parameters are only read here; callers pass the view model's counter fields
        /// directly.
        /// </summary>
        private void UpdateData(ref int _notFinished, ref int _good, ref int _warning, ref int _outOfTolerance, ref int _models, ref int _doors)
        {
            // Legend and indent are set before the model check, so they change even when the chart
            // data is left as it was.
            if (InModalWindow)
            {
                chartLegend.Visibility = Visibility.Visible;
                Label.Indent = 20;
            }
            else
            {
                chartLegend.Visibility = Visibility.Hidden;
                Label.Indent = 5;
            }

            // Don't display anything if the current model is null
            if (DataContext.CurrentModel == null)
            {
                return;
            }

            // Reached only with a current model. The points are used in fixed order: index 0 not
            // finished, 1 good, 2 warning, 3 out of tolerance, so the series must hold at least
            // four points.
            noActiveModelTextBox.Visibility = Visibility.Hidden;
            PieSeries.Points[0].Value = 0;
            PieSeries.Points[1].Value = 0;
            PieSeries.Points[2].Value = 0;
            PieSeries.Points[3].Value = 0;

            PieSeries.Points[0].Value = _notFinished;
            PieSeries.Points[1].Value = _good;
            PieSeries.Points[2].Value = _warning;
            PieSeries.Points[3].Value = _outOfTolerance;

            // Vehicle and window counts are shown as plain text next to the pie.
            PieVehiclesValue.Text = _models.ToString();
            PieDoorsValue.Text = _doors.ToString();

            // Forces the series to lay out again so the new values are drawn at once.
            PieSeries.UpdateLayout();
        }

        /// <summary>
        /// The measurements argument is not read; the chart is rebuilt from the view model's
        /// PLSValues using the current to-fetch count.
        /// </summary>
        public void AddMeasurements(List<Measurement> measurements)
        {
            // Clear empties the old list object itself, so any other holder of that same list sees
            // it empty as well.
            if (DataContext.LastN_PLSValuesWPie.Count != 0)
            {
                DataContext.LastN_PLSValuesWPie.Clear();
            }

            DataContext.LastN_PLSValuesWPie = GetPLSMeasurements(DataContext.WindowPieSamplesToGetFromDB);
            CountLedStatesNumber(DataContext.LastN_PLSValuesWPie,
                                 ref DataContext.WindowPieChartNotFinishedSamplesNumber,
                                 ref DataContext.WindowPieChartGoodSamplesNumber,
                                 ref DataContext.WindowPieChartWarningSamplesNumber,
                                 ref DataContext.WindowPieChartOutOfToleranceSamplesNumber);
            FindModelAndDoorNumber(ref DataContext.LastN_PLSValuesWPie, ref DataContext.WindowPieChartModels, ref DataContext.WindowPieChartDoors);

            UpdateData(ref DataContext.WindowPieChartNotFinishedSamplesNumber,
                       ref DataContext.WindowPieChartGoodSamplesNumber,
                       ref DataContext.WindowPieChartWarningSamplesNumber,
                       ref DataContext.WindowPieChartOutOfToleranceSamplesNumber,
                       ref DataContext.WindowPieChartModels, 
                       ref DataContext.WindowPieChartDoors);
        }

        public void ExtraDataHandler(string _samplesNumberStr)
        {
            // If the control is in modal (dynamic chart window), then it is controlled by GraphControl.xaml.cs in order to prevent multiple variable declarations
            if (!InModalWindow)
            {
                // Convert.ToInt32 throws on non-numeric text and gives 0 for a null string.
                DataContext.WindowPieChartSamplesNumber = Convert.ToInt32(_samplesNumberStr);
                DataContext.WindowPieChartStartingSamples = SamplesAtStartup;
                DataContext.WindowPieSamplesToGetFromDB = SamplesAtStartup;

                // Three cases: no list yet and a nonzero start fetches that many; a zero start
                // installs an empty list; otherwise an existing list is kept as it is and only
                // recounted.
                if (DataContext.LastN_PLSValuesWPie == null && DataContext.WindowPieChartStartingSamples != 0)
                {
                    // Get PLSMeasurements from last N models outputs
                    DataContext.LastN_PLSValuesWPie = GetPLSMeasurements(DataContext.WindowPieSamplesToGetFromDB);
                }
                else if (DataContext.WindowPieChartStartingSamples == 0)
                {
                    DataContext.LastN_PLSValuesWPie = new List<PLSMeasurements>();
                }
            }

            // Change the states - we have LED states

            CountLedStatesNumber(DataContext.LastN_PLSValuesWPie,
                                 ref DataContext.WindowPieChartNotFinishedSamplesNumber,
                                 ref DataContext.WindowPieChartGoodSamplesNumber,
                                 ref DataContext.WindowPieChartWarningSamplesNumber,
                                 ref DataContext.WindowPieChartOutOfToleranceSamplesNumber);
            
            FindModelAndDoorNumber(ref DataContext.LastN_PLSValuesWPie, ref DataContext.WindowPieChartModels, ref DataContext.WindowPieChartDoors);

            UpdateData(ref DataContext.WindowPieChartNotFinishedSamplesNumber,
                       ref DataContext.WindowPieChartGoodSamplesNumber,
                       ref DataContext.WindowPieChartWarningSamplesNumber,
                       ref DataContext.WindowPieChartOutOfToleranceSamplesNumber,
                       ref DataContext.WindowPieChartModels,
                       ref DataContext.WindowPieChartDoors);
        }

        /// <summary>
        /// A call with a single argument binds to the one-parameter overload, so this default
        /// applies only when the method is called through a route that omits the second argument.
        /// </summary>
        public void ExtraDataHandler(string _samplesNumberStr, string _samplesAtStartUP = "50")
        {
            // With "0", SamplesAtStartup keeps its earlier value (0 on a fresh control), and the
            // delegated call fetches that many.
            if (_samplesAtStartUP == "0")
            {
                _samplesAtStartUP = _samplesNumberStr;
            }
            else
            {
                SamplesAtStartup = Convert.ToInt32(_samplesAtStartUP);
            }

            // The one-parameter overload does the fetching, counting and drawing.
            ExtraDataHandler(_samplesNumberStr);
        }

        /// <summary>
        /// Called when the control is set up in a window. Outside the dynamic window, with no
        /// sample maximum known yet, it reads the limits from the user's GraphSettings before
        /// fetching.
        /// </summary>
        public void SetAdditionalWindowProperties()
        {
            if (!InModalWindow)
            {
                chartLegend.Visibility = Visibility.Visible;

                // if DataContext.WindowPieChartSamplesNumber is empty, we have no parameters, so read the settings
                if (DataContext.WindowPieChartSamplesNumber == 0)
                {
                    var parameterList = new List<string>();
                    string[] paths = { PLSInstanceSettingPath };
                    // The settings are looked up under the instance folder named by the
                    // application's start-up parameter.
                    var userSettings = new CalvoMex.Data.Settings(paths.ToList(),
                                                           "GraphSettings");
                    // The stored value is "maximum[,start]"; the default "100" gives a maximum of
                    // 100 with no start field.
                    var settingsWithParameters = userSettings.GetSetting("WindowPieControl",
                                                                         "100").Split(',');

                    foreach (var setting in settingsWithParameters)
                    {
                        parameterList.Add(setting);
                    }

                    if (parameterList.Count > 0)
                    {
                        try
                        {
                            // Example: "200,20" gives a maximum of 200, a start of 20 and 20
                            // samples to fetch; "abc" falls back to a maximum of 100.
                            DataContext.WindowPieChartSamplesNumber = int.Parse(parameterList[0]);
                        }
                        catch
                        {
                            DataContext.WindowPieChartSamplesNumber = 100;
                        }

                        try
                        {
                            // When there is no second field, parameterList[1] throws, and the
                            // start count falls back to the maximum. In that case
                            // WindowPieSamplesToGetFromDB is set to that maximum as well.
                            DataContext.WindowPieChartStartingSamples = int.Parse(parameterList[1]);
                            DataContext.WindowPieSamplesToGetFromDB = DataContext.WindowPieChartStartingSamples;
                        }
                        catch
                        {
                            // Example: "150" alone makes parameterList[1] throw, so the start and
                            // the to-fetch count both become 150.
                            DataContext.WindowPieChartStartingSamples = DataContext.WindowPieChartSamplesNumber;
                            DataContext.WindowPieSamplesToGetFromDB = DataContext.WindowPieChartStartingSamples;
                        }
                    }
                    else
                    {
                        DataContext.WindowPieChartSamplesNumber = 0;
                    }
                }

                // Always refetches here, even if ExtraDataHandler already filled the list.
                DataContext.LastN_PLSValuesWPie = GetPLSMeasurements(DataContext.WindowPieSamplesToGetFromDB);
                CountLedStatesNumber(DataContext.LastN_PLSValuesWPie,
                                     ref DataContext.WindowPieChartNotFinishedSamplesNumber,
                                     ref DataContext.WindowPieChartGoodSamplesNumber,
                                     ref DataContext.WindowPieChartWarningSamplesNumber,
                                     ref DataContext.WindowPieChartOutOfToleranceSamplesNumber);
                FindModelAndDoorNumber(ref DataContext.LastN_PLSValuesWPie, ref DataContext.WindowPieChartModels, ref DataContext.WindowPieChartDoors);
            }

            // Inside the dynamic window nothing is fetched; the chart just redraws from the
            // counters the view model already holds.
            UpdateData(ref DataContext.WindowPieChartNotFinishedSamplesNumber,
                       ref DataContext.WindowPieChartGoodSamplesNumber,
                       ref DataContext.WindowPieChartWarningSamplesNumber,
                       ref DataContext.WindowPieChartOutOfToleranceSamplesNumber,
                       ref DataContext.WindowPieChartModels,
                       ref DataContext.WindowPieChartDoors);
        }

        /// <summary>
        /// The location argument is not read; this refetches with the current to-fetch count and
        /// redraws.
        /// </summary>
        public void SetCurrentLocation(Location currentLocation)
        {
            if (DataContext.LastN_PLSValuesWPie.Count != 0)
            {
                DataContext.LastN_PLSValuesWPie.Clear();
            }

            DataContext.LastN_PLSValuesWPie = GetPLSMeasurements(DataContext.WindowPieSamplesToGetFromDB);
            CountLedStatesNumber(DataContext.LastN_PLSValuesWPie,
                                 ref DataContext.WindowPieChartNotFinishedSamplesNumber,
                                 ref DataContext.WindowPieChartGoodSamplesNumber,
                                 ref DataContext.WindowPieChartWarningSamplesNumber,
                                 ref DataContext.WindowPieChartOutOfToleranceSamplesNumber);
            FindModelAndDoorNumber(ref DataContext.LastN_PLSValuesWPie, ref DataContext.WindowPieChartModels, ref DataContext.WindowPieChartDoors);

            UpdateData(ref DataContext.WindowPieChartNotFinishedSamplesNumber,
                       ref DataContext.WindowPieChartGoodSamplesNumber,
                       ref DataContext.WindowPieChartWarningSamplesNumber,
                       ref DataContext.WindowPieChartOutOfToleranceSamplesNumber,
                       ref DataContext.WindowPieChartModels, 
                       ref DataContext.WindowPieChartDoors);
        }

        /// <summary>
        /// Only the embedded control reacts to a new model; the copy in the dynamic window is left
        /// unchanged.
        /// </summary>
        public void SetCurrentModel(Model currentModel)
        {
            if (!InModalWindow)
            {
                // Runs on the UI thread because it changes chart points and text blocks.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (DataContext.LastN_PLSValuesWPie.Count != 0)
                    {
                        DataContext.LastN_PLSValuesWPie.Clear();
                    }

                    // Increase number of data to fetch if needed (when we still haven't reached the number of samples we need)
                    if (DataContext.WindowPieSamplesToGetFromDB < DataContext.WindowPieChartSamplesNumber)
                    {
                        // Grows the window by one vehicle per new model until the maximum is
                        // reached. Example: start 20, maximum 100 gives 21, 22 and so on up to
                        // 100, after which the count stays at 100.
                        DataContext.WindowPieSamplesToGetFromDB++;
                    }

                    DataContext.LastN_PLSValuesWPie = GetPLSMeasurements(DataContext.WindowPieSamplesToGetFromDB);
                    CountLedStatesNumber(DataContext.LastN_PLSValuesWPie,
                                         ref DataContext.WindowPieChartNotFinishedSamplesNumber,
                                         ref DataContext.WindowPieChartGoodSamplesNumber,
                                         ref DataContext.WindowPieChartWarningSamplesNumber,
                                         ref DataContext.WindowPieChartOutOfToleranceSamplesNumber);
                    FindModelAndDoorNumber(ref DataContext.LastN_PLSValuesWPie, ref DataContext.WindowPieChartModels, ref DataContext.WindowPieChartDoors);

                    UpdateData(ref DataContext.WindowPieChartNotFinishedSamplesNumber,
                               ref DataContext.WindowPieChartGoodSamplesNumber,
                               ref DataContext.WindowPieChartWarningSamplesNumber,
                               ref DataContext.WindowPieChartOutOfToleranceSamplesNumber,
                               ref DataContext.WindowPieChartModels, 
                               ref DataContext.WindowPieChartDoors);
                });
            }
        }

        /// <summary>
        /// Handler attached to the label's Loaded event; the PNG export detaches it while the chart
        /// is resized.
        /// </summary>
        private void CheckHeightWidth(object sender, EventArgs e)
        {
            double width = GlobalWindowPieChartControl.ActualWidth;
            double height = GlobalWindowPieChartControl.ActualHeight;

            // Label should not be visible on tiny screens - during swiching from one control to another, they are too small to see the labels
            if (width < 200 || height < 200)
            {
                // Example: a chart of 180 by 400 hides its labels, since its width is under 200.
                PieSeries.LabelsVisibility = false;
            }
        }

        /// <summary>
        /// Returns the newest record per VIN, newest first, limited to the requested count; an
        /// empty source or a zero count gives an empty list.
        /// </summary>
        private List<PLSMeasurements> GetPLSMeasurements(int _samplesNumber)
        {
            var groupedPLSMeasurements = new List<PLSMeasurements>();
            var tempList = new List<PLSMeasurements>();

            // First, check number in case we read some empty data
            if (DataContext.PLSValues.Count == 0 || _samplesNumber == 0)
            {
                return groupedPLSMeasurements;
            }
            else
            {
                // Groups by Vin; each group keeps the full measurement objects.
                var groupByVINs = DataContext.PLSValues.GroupBy(m => m.Vin, m => m, (vin, m) => m);

                if (_samplesNumber > DataContext.PLSValues.Count)
                {
                    // Caps the count at the number of raw records; there are never more VINs than
                    // that.
                    _samplesNumber = DataContext.PLSValues.Count;
                }

                foreach (var vinGroup in groupByVINs)
                {
                    // Keeps only each VIN's latest record by TimeStamp.
                    tempList.Add(vinGroup.OrderByDescending(m => m.TimeStamp).FirstOrDefault());
                }

                // Example: A at t1 and t3, B at t2 and t5, C at t4, count 2: the latest records
                // are A t3, B t5 and C t4, sorted newest first B, C, A, so the result is B and C.
                groupedPLSMeasurements.AddRange(tempList.OrderByDescending(m => m.TimeStamp).Take(_samplesNumber));

                return groupedPLSMeasurements;
            }
        }

        /// <summary>
        /// The ref parameters are in the order not finished, in tolerance, warning, out of
        /// tolerance, matching the callers' Good and Warning counters in the second and third slots.
        /// </summary>
        public void CountLedStatesNumber(List<PLSMeasurements> _measurements, ref int _notFinished, ref int _inTol, ref int _inWarn, ref int _outTol)
        {
            // All four counters are reset first, so a null or empty list leaves every slice at
            // zero.
            _notFinished = 0;  // RED
            _inWarn = 0;       // YELLOW
            _inTol = 0;       // GREEN
            _outTol = 0;      // BLUE

            // In case we do not have any data, set values to 0; apparently, first time chart initialization is done with = null
            // First countdown from measurements, then change the state
            foreach (var measurement in _measurements ?? new List<PLSMeasurements>())
            {
                // Null entries and entries with no VIN are not counted at all.
                if (measurement?.Vin == null)
                {
                    continue;
                }
                // The stored LedState value is cast to the LedState enum; any value outside the
                // four named states falls to the default branch.
                switch ((LedState)measurement.LedState)
                {
                    case LedState.Unfinished:
                    // Unfinished and unknown states are both counted as not finished.
                    default:
                        _notFinished++;
                        break;
                    case LedState.OutOfTolerance:
                        _outTol++;
                        break;
                    case LedState.Warning:
                        _inWarn++;
                        break;
                    case LedState.InTolerance:
                        _inTol++;
                        break;
                }
            }
        }

        /// <summary>
        /// Models is the number of distinct VINs in the list; doors is the number of list entries.
        /// </summary>
        public static void FindModelAndDoorNumber(ref List<PLSMeasurements> _measurements, ref int _models, ref int _doors)
        {
            int numOfModels = 0;
            var modelSet = new HashSet<string>();

            foreach (var item in _measurements ?? new List<PLSMeasurements>())
            {
                // A HashSet accepts a null VIN once, so records without a VIN count together as a
                // single model.
                if (!modelSet.Contains(item.Vin))
                {
                    modelSet.Add(item.Vin);
                    numOfModels++;
                }
            }

            _models = numOfModels;
            // A null list gives 0 windows, and the loop above gives 0 models.
            _doors = _measurements?.Count ?? 0;
        }




        /// <summary>
        /// Combo index 0 copies to the clipboard, 1 opens a PNG report preview, and 2 writes a CSV
        /// file.
        /// </summary>
        private void ExportGraph(object sender, RoutedEventArgs e)
        {
            if (exportPieGraph.SelectedIndex == 0)
            {
                ExportGraphToClipboard();
            }
            if (exportPieGraph.SelectedIndex == 1)
            {
                ExportChartPNG();
            }
            if (exportPieGraph.SelectedIndex == 2)
            {
                ExportCSV();
            }

            // Clears the selection and restores the prompt text so the box shows no chosen action
            // afterwards.
            exportPieGraph.UnselectAllItems();
            exportPieGraph.Text = "Export graph";
        }

        /// <summary>
        /// Writes what the chart currently shows, read back from the text blocks and series points,
        /// so it reflects the last UpdateData.
        /// </summary>
        public void ExportCSV()
        {
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                Title = "Export As...",
                Filter = "CSV File (*.csv)|*.csv"
            };
            // Nothing is written if the user cancels the dialog.
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    // FileMode.Create overwrites an existing file; FileShare.Read lets others read
                    // it while it is being written.
                    using (StreamWriter sw = new StreamWriter(new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write, FileShare.Read)))
                    {
                        // This first line tells Excel that the columns are separated by
                        // semicolons.
                        sw.WriteLine("Sep=;");
                        sw.WriteLine("# of Vehicles;" + PieVehiclesValue.Text);
                        sw.WriteLine("# of Windows;" + PieDoorsValue.Text);
                        // Rows follow the point order of UpdateData: not measured, pass, warn,
                        // fail.
                        sw.WriteLine("Not Measured;" + PieSeries.Points[0].Value);
                        sw.WriteLine("Pass;" + PieSeries.Points[1].Value);
                        sw.WriteLine("Warn;" + PieSeries.Points[2].Value);
                        sw.WriteLine("Fail;" + PieSeries.Points[3].Value);
                    }

                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        DevExpress.Xpf.Core.DXMessageBox.Show("Successfully exported graph as CSV", "Success", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    });
                }
                catch (IOException)
                {
                    // Only IOException is handled, for example a file held open by another
                    // program; other exceptions propagate.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        return DevExpress.Xpf.Core.DXMessageBox.Show("Error writing to file. Please close file if file is open.", "Error Writing To File", MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                }
            }
        }

        /// <summary>
        /// Renders the chart at a fixed 1000 by 620 in a light theme into a memory stream, then
        /// opens it in a report print preview.
        /// </summary>
        private async void ExportChartPNG()
        {
            // Save the original sizes
            double originalWidth = GlobalWindowPieChartControl.Width;
            // Width and Height are the set sizes, not ActualWidth and ActualHeight, so an unset
            // (NaN) size is restored as NaN and the chart sizes itself again.
            double originalHeight = GlobalWindowPieChartControl.Height;

            try
            {
                using (Stream s = new MemoryStream())
                {
                    // Change theme to white and remove moving ability
                    var chart = GlobalWindowPieChartControl;

                    // Switches to a light theme for the image; both the success path and the catch
                    // switch back to EZ3D.
                    DevExpress.Xpf.Core.ThemeManager.SetThemeName(chart, "Office 2013");
                    
                    if (chart.Diagram is XYDiagram2D)
                    {
                        ((XYDiagram2D)chart.Diagram).EnableAxisXNavigation = false;
                        ((XYDiagram2D)chart.Diagram).EnableAxisYNavigation = false;
                    }

                    // Set new, harcoded sizes, so graph export isn't dependent on current user screen size (chart is resized automatically)
                    chart.Width = 1000;
                    // With the label handler detached next, the fixed export size cannot trigger
                    // CheckHeightWidth and hide the labels in the image.
                    chart.Height = 620;

                    // Because we change the size, the Label is invisible completely; if so - it's disappeared in the screenshot
                    // We need to disapply label hiding mode while we're setting the graph to the exported size
                    Label.Loaded -= new System.Windows.RoutedEventHandler(CheckHeightWidth);

                    // Update size and export image at the same time
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Runs as a separate, awaited dispatcher operation after the size change,
                        // and writes the PNG into the stream.
                        chart.ExportToImage(s, new ImageExportOptions(System.Drawing.Imaging.ImageFormat.Png));
                    }));

                    // Re-apply return of the label hiding mode
                    Label.Loaded += new System.Windows.RoutedEventHandler(CheckHeightWidth);

                    // Change theme back to EZ3D and add back the moving ability
                    DevExpress.Xpf.Core.ThemeManager.SetThemeName(chart, "EZ3D");
                    
                    if (chart.Diagram is XYDiagram2D)
                    {
                        ((XYDiagram2D)chart.Diagram).EnableAxisXNavigation = true;
                        ((XYDiagram2D)chart.Diagram).EnableAxisYNavigation = true;
                    }

                    // Open the report in the standard WYSIWYG print and export window
                    if (s.Length > 0)
                    {
                        // Only a non-empty stream becomes a report; ShowPreviewDialog blocks, so
                        // the chart keeps the export size until the preview closes.
                        var report = new GraphReport(s);
                        var tool = new ReportPrintTool(report, false);
                        report.CreateDocument(false);
                        tool.ShowPreviewDialog();
                    }

                    // Restore the chart to the original state
                    chart.Width = originalWidth;
                    // Restores the saved sizes after the preview window is closed.
                    chart.Height = originalHeight;

                    return;
                }
            }
            catch (Exception)
            {
                // Removing and then re-adding leaves a single subscription whether or not the
                // failure came before the handler was detached; a new delegate for the same method
                // removes the existing one.
                Label.Loaded -= new System.Windows.RoutedEventHandler(CheckHeightWidth);
                Label.Loaded += new System.Windows.RoutedEventHandler(CheckHeightWidth);
                DevExpress.Xpf.Core.ThemeManager.SetThemeName(GlobalWindowPieChartControl, "EZ3D");
                GlobalWindowPieChartControl.Width = originalWidth;
                GlobalWindowPieChartControl.Height = originalHeight;

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    DevExpress.Xpf.Core.DXMessageBox.Show("There was an error exporting your graph to PNG", "PNG Error", MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }

        /// <summary>
        /// Copies an image of the chart to the clipboard without resizing the control.
        /// </summary>
        private async void ExportGraphToClipboard()
        {
            try
            {
                var chart = GlobalWindowPieChartControl;
                DevExpress.Xpf.Core.ThemeManager.SetThemeName(chart, "Office 2013");
                // Waits one second so the light theme can be applied and drawn before the chart is
                // captured.
                await Task.Delay(1000);

                double originalWidth = chart.Width;
                double originalHeight = chart.Height;

                double newWidth = 1000;
                double newHeight = 620;

                // The bitmap is 1000 by 620 pixels at 96 DPI, that is one pixel per
                // device-independent unit.
                var renderTargetBitmap = new RenderTargetBitmap(
                    (int)Math.Round(newWidth), (int)Math.Round(newHeight),
                    96d, 96d, PixelFormats.Default);
                var drawingVisual = new DrawingVisual();

                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    var visualBrush = new VisualBrush(chart);
                    // A VisualBrush stretches to fill by default, so the chart's current visual is
                    // scaled to fill the 1000 by 620 rectangle.
                    drawingContext.DrawRectangle(visualBrush, null, new Rect(new Point(), new Size(newWidth, newHeight)));
                }

                renderTargetBitmap.Render(drawingVisual);

                // Copy image to clipboard
                System.Windows.Clipboard.SetImage(renderTargetBitmap);
                // On success the EZ3D theme is restored after the image is on the clipboard.
                DevExpress.Xpf.Core.ThemeManager.SetThemeName(chart, "EZ3D");

                chart.Width = originalWidth;
                chart.Height = originalHeight;

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    DevExpress.Xpf.Core.DXMessageBox.Show("Successfully copied graph to clipboard", "Success", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                });
            }
            catch
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    DevExpress.Xpf.Core.DXMessageBox.Show("There was an error copying graph to clipboard", "Clipboard Error", MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }

        /// <summary>
        /// These interface members have empty bodies here, so calls through IExtensibleUI or
        /// IExtensibleChartUI have no effect on this chart.
        /// </summary>
        public void DisableAllBoxes() { }
        public void DisableUselessButtons() { }
        public void EmptyMeasurements() { }
        public void SetCommandHandler(System.Action<string> command) { }
        public void HandleCommand(string command) { }
    }
}
