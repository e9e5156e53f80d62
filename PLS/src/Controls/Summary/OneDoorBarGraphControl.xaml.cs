/*
 * Draws a bar chart of average gap values for one door of the current vehicle, with one bar per
 * reading labelled by its time. The host picks the door and the bar style through
 * ExtraDataHandler. Every AddMeasurements or EmptyMeasurements call rebuilds the chart from the
 * connected devices' own measurements rather than from the arguments passed. The work for each
 * device runs on the UI thread, because the series and title are UI elements.
 */
using DevExpress.Xpf.Charts;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.Extensions;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection.Emit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using String = System.String;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for OneDoorBarGraphControl.xaml
    /// </summary>
    public partial class OneDoorBarGraphControl : UserControl, IExtensibleUI
    {
        private const String legendTextPatternDefault = "{A}: {V}";
        private const String crosshairLabelPatternDefault = "at {A}: {V}";
        public Dictionary<Model, List<Measurement>> AccruedMeasurementDictionary = [];
        public ObservableCollection<Measurement> MeasurementCollection = [];
        private DoorLocation doorLocation;
        private int bar2DModelIndex;
        private string legendTextPattern = legendTextPatternDefault;
        private string crosshairLabelPattern = crosshairLabelPatternDefault;

        private const DoorLocation doorDefault = DoorLocation.LeftFront;

        public OneDoorBarGraphControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Accepts either a short code or the enum name, compared exactly, so "rhfr" and
        /// "RightFront" both select RightFront. Any other text, including a different letter case,
        /// selects None.
        /// </summary>
        public void ExtraDataHandler(string _doorLocationStr = "LeftFront")
        {
            switch (_doorLocationStr)
            {
                case "tk":
                case "Trunk":
                    doorLocation = DoorLocation.Trunk;
                    break;

                case "rhrr":
                case "RightRear":
                    doorLocation = DoorLocation.RightRear;
                    break;

                case "rhfr":
                case "RightFront":
                    doorLocation = DoorLocation.RightFront;
                    break;

                case "lhrr":
                case "LeftRear":
                    doorLocation = DoorLocation.LeftRear;
                    break;

                case "lhfr":
                case "LeftFront":
                    doorLocation = DoorLocation.LeftFront;
                    break;

                case "hd":
                case "Hood":
                    doorLocation = DoorLocation.Hood;
                    break;

                default:
                    doorLocation = DoorLocation.None;
                    break;
            }

            return;
        }

        public void ExtraDataHandler(string _doorLocationStr = "LeftFront", string _Bar2DModelNumber = "0")
        {
            // int.Parse throws on non-numeric text. It runs before the door is set, so a bad
            // number leaves the door unchanged. For example, "1" selects borderless bars.
            bar2DModelIndex = int.Parse(_Bar2DModelNumber);
            ExtraDataHandler(_doorLocationStr);
        }

        public void SetCommandHandler(System.Action<string> command) { throw new NotImplementedException(); }

        public void HandleCommand(string command) { throw new NotImplementedException(); }

        public void SetCurrentLocation(Location currentLocation) { }

        public void SetCurrentModel(Model currentModel) { }

        public void EmptyMeasurements()
        {
            UpdateData();
        }

        public void AddMeasurements(List<Measurement> measurements)
            => UpdateData();

        /// <summary>
        /// DataContext must be a MainViewModel or the cast throws. The chart is cleared once, then
        /// each connected device adds its points in turn.
        /// </summary>
        private void UpdateData()
        {
            MainViewModel mainViewModel = (MainViewModel)DataContext!;

            // Captured by the lambda, so only the first device's pass clears the points and later
            // devices append to them. With no connected devices the chart is not cleared and keeps
            // its old points; a null collection makes the foreach throw.
            bool firstDevice = true;

            foreach (var currentDevice in mainViewModel.PLSConnect.DevicesConnected)
            {
                Application.Current.Dispatcher.Invoke(() =>
              {
                  if (firstDevice)
                  {
                      DoorSeries.Points.Clear();
                      firstDevice = false;
                  }

                  SetChartLegendTextPattern();
                  SetChartBar2DModel();
                  // The title reads "VIN : door"; with no vehicle only " : " and the door name
                  // remain. CurrentLocation must not be null.
                  ChartTitle.Content = mainViewModel.CurrentLocation.Vehicle?.Vin + " : " + this.doorLocation.ToString();

                  // This query only decides whether to draw at all. It keeps the newest reading
                  // per location, without NoPns50 verdicts and non-gap readings. If nothing is
                  // left, this device adds no points.
                  var nonOltBarMeasurements = currentDevice?.Measurements
                      .OrderByDescending(m => m.TimeStamp)
                      .DistinctBy(m => m.Location)
                      .Where(m => m.Verdict != Verdict.NoPns50)
                      .Where(m => m.IsGapMeasurement)
                      .Select(m => m.AverageValue);

                  if (nonOltBarMeasurements.Any())
                  {
                      int i = 0;
                      // The bars themselves take every reading of this vehicle and door from the
                      // device, in the device's order. The NoPns50, gap and newest-per-location
                      // filters above do not apply here.
                      foreach (var measurement in currentDevice?.Measurements)
                      {
                          if (measurement.Location?.Vehicle?.Vin == mainViewModel.CurrentLocation.Vehicle?.Vin && measurement.Location?.Door == this.doorLocation)
                          {
                              // j is the 1-based position among the matching readings and is used
                              // as the label only if formatting the timestamp fails.
                              int j = ++i;
                              string time;

                              try
                              {
                                  // 24-hour time with dots, so a reading at 14:05:09 is labelled
                                  // "14.05.09".
                                  time = measurement.TimeStamp.ToString("HH.mm.ss");
                              }
                              catch
                              {
                                  time = j.ToString();
                              }


                              // Each matching reading overwrites the series name, so it ends up as
                              // the last bar's time.
                              DoorSeries.DisplayName = time;

                              var point = new SeriesPoint
                              {
                                  Argument = time,
                                  Value = measurement.AverageValue
                              };

                              DoorSeries.Points.Add(point);
                          }
                      }
                  }
              });
            }

        }

        private void SetDoor(DoorLocation _door)
        { doorLocation = _door; }

        /// <summary>
        /// The bar look picked by ExtraDataHandler's second value: 0 keeps the series' own bars,
        /// any other draws borderless bars.
        /// </summary>
        private void SetChartBar2DModel()
        {
            DoorSeries.Model = bar2DModelIndex == 0 ? null : new BorderlessSimpleBar2DModel();
        }

        private void SetChartLegendTextPattern()
        {
            // Both patterns stay at their defaults, "{A}: {V}" and "at {A}: {V}", because nothing
            // in this class changes the fields.
            DoorSeries.LegendTextPattern = legendTextPattern;
            DoorSeries.CrosshairLabelPattern = crosshairLabelPattern;
        }
        public void DisableAllBoxes()
        {
            //do nothing
        }
        public void DisableUselessButtons()
        {
            //do nothing
        }
    }
}
