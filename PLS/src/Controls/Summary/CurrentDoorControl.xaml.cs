/*
 * Shows the current door's name, its image and four limits (upper tolerance, upper warning, lower
 * warning, lower tolerance) for the active model. SetCurrentLocation and SetCurrentModel each
 * store their input in a field and then call UpdateData. Either call alone refreshes the view
 * using the latest stored value of the other. UpdateData queries the model by door and vehicle
 * age, hides any limit equal to zero, and formats the rest through ConvertSpeedUnits and
 * FormatControlTolerance. FormatControlTolerance reads the unit setting from the MainViewModel in
 * DataContext.
 */
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for CurrentDoorControl.xaml
    /// </summary>
    public partial class CurrentDoorControl : UserControl, IExtensibleUI
    {
        public CurrentDoorControl()
        {
            this.InitializeComponent();
        }

        private Model CurrentModel;
        private CalvoMex.EZAnything.Data.Models.Location CurrentLocation;
        /// <summary>
        /// This is the door until SetCurrentLocation supplies one, so a model set before any
        /// location is queried for this value.
        /// </summary>
        private DoorLocation CurrentDoorLocation = DoorLocation.NEED_LOCATION;

        public void EmptyMeasurements()
        {
        }

        public void AddMeasurements(List<Measurement> measurements)
        {
        }

        public void ExtraDataHandler(string data)
        {
        }

        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            this.ExtraDataHandler(extraData1);
        }

        public void SetCommandHandler(Action<string> command)
        {
            throw new NotImplementedException();
        }

        public void HandleCommand(string command)
        {
            throw new NotImplementedException();
        }

        public void SetCurrentLocation(CalvoMex.EZAnything.Data.Models.Location currentLocation)
        {
            CurrentLocation = currentLocation;
            // currentLocation must not be null, because Door is read from it directly; the
            // location is kept so that UpdateData can read the vehicle age later.
            CurrentDoorLocation = currentLocation.Door;
            this.UpdateData();
        }

        public void SetCurrentModel(Model currentModel)
        {
            CurrentModel = currentModel;
            this.UpdateData();
        }

        void UpdateData()
        {
            // Invoke runs the refresh synchronously on the UI thread, so both setters may be
            // called from background threads.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // With no model set, nothing is touched and the blocks keep whatever they showed
                // last.
                if (CurrentModel != null)
                {
                    CurrentDoorTextBox.Text = CurrentModel.DoorDisplayName(CurrentDoorLocation);
                    CurrentDoorImage.Source = CurrentModel.DoorImage(CurrentDoorLocation);
                    // Vehicle age falls back to 0 when the location or its vehicle is null; only
                    // an exact 0.0 limit counts as absent.
                    var upperToleranceZero = CurrentModel.UpperTolerance(CurrentDoorLocation, CurrentLocation?.Vehicle?.Age ?? 0) == 0.0;
                    var upperWarningZero = CurrentModel.UpperWarning(CurrentDoorLocation, CurrentLocation?.Vehicle?.Age ?? 0) == 0.0;
                    var lowerWarningZero = CurrentModel.LowerWarning(CurrentDoorLocation, CurrentLocation?.Vehicle?.Age ?? 0) == 0.0;
                    var lowerToleranceZero = CurrentModel.LowerTolerance(CurrentDoorLocation, CurrentLocation?.Vehicle?.Age ?? 0) == 0.0;
                    if (upperToleranceZero)
                    {
                        // A zero limit hides both the label and its value; the N/A text and gray
                        // color show only if something else makes the blocks visible again.
                        UTBlock.Visibility = Visibility.Hidden;
                        UTBlockValue.Visibility = Visibility.Hidden;
                        UTBlock.Foreground = Brushes.DimGray;
                        UTBlockValue.Foreground = Brushes.DimGray;
                        UTBlockValue.Text = "N/A";
                    }
                    else
                    {
                        UTBlock.Visibility = Visibility.Visible;
                        UTBlockValue.Visibility = Visibility.Visible;
                        // Within this branch the flag is false, so both foregrounds resolve to
                        // White.
                        UTBlock.Foreground = upperToleranceZero ? Brushes.DimGray : Brushes.White;
                        UTBlockValue.Foreground = upperToleranceZero ? Brushes.DimGray : Brushes.White;
                        // The limit is queried again, rounded by ConvertSpeedUnits, turned into
                        // text with the current culture, then padded by FormatControlTolerance.
                        UTBlockValue.Text = FormatControlTolerance((ConvertSpeedUnits(CurrentModel.UpperTolerance(CurrentDoorLocation, CurrentLocation?.Vehicle?.Age ?? 0), ((MainViewModel)DataContext).Units)).ToString());
                    }

                    if (upperWarningZero)
                    {
                        UWBlock.Foreground = Brushes.DimGray;
                        UWBlockValue.Foreground = Brushes.DimGray;
                        UWBlockValue.Text = "N/A";
                        UWBlock.Visibility = Visibility.Hidden;
                        UWBlockValue.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        UWBlock.Visibility = Visibility.Visible;
                        UWBlockValue.Visibility = Visibility.Visible;
                        UWBlock.Foreground = upperWarningZero ? Brushes.DimGray : Brushes.White;
                        UWBlockValue.Foreground = upperWarningZero ? Brushes.DimGray : Brushes.White;
                        UWBlockValue.Text = FormatControlTolerance((ConvertSpeedUnits(CurrentModel.UpperWarning(CurrentDoorLocation, CurrentLocation?.Vehicle?.Age ?? 0), ((MainViewModel)DataContext).Units)).ToString());
                    }

                    if (lowerWarningZero)
                    {
                        LWBlock.Foreground = Brushes.DimGray;
                        LWBlockValue.Foreground = Brushes.DimGray;
                        LWBlockValue.Text = "N/A";
                        LWBlock.Visibility = Visibility.Hidden;
                        LWBlockValue.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        LWBlock.Visibility = Visibility.Visible;
                        LWBlockValue.Visibility = Visibility.Visible;
                        LWBlock.Foreground = lowerWarningZero ? Brushes.DimGray : Brushes.White;
                        LWBlockValue.Foreground = lowerWarningZero ? Brushes.DimGray : Brushes.White;
                        LWBlockValue.Text = FormatControlTolerance((ConvertSpeedUnits(CurrentModel.LowerWarning(CurrentDoorLocation, CurrentLocation?.Vehicle?.Age ?? 0), ((MainViewModel)DataContext).Units)).ToString());
                    }

                    if (lowerToleranceZero)
                    {
                        LTBlock.Foreground = Brushes.DimGray;
                        LTBlockValue.Foreground = Brushes.DimGray;
                        LTBlockValue.Text = "N/A";
                        LTBlock.Visibility = Visibility.Hidden;
                        LTBlockValue.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        LTBlock.Visibility = Visibility.Visible;
                        LTBlockValue.Visibility = Visibility.Visible;
                        LTBlock.Foreground = lowerToleranceZero ? Brushes.DimGray : Brushes.White;
                        LTBlockValue.Foreground = lowerToleranceZero ? Brushes.DimGray : Brushes.White;
                        LTBlockValue.Text = FormatControlTolerance((ConvertSpeedUnits(CurrentModel.LowerTolerance(CurrentDoorLocation, CurrentLocation?.Vehicle?.Age ?? 0), ((MainViewModel)DataContext).Units)).ToString());
                    }
                }
            });
        }

        public double ConvertSpeedUnits(double value, UnitsOfMeasurement_Legacy d)
        {
            // The result is the value rounded to three decimals with midpoints away from zero; for
            // example, 0.0625 becomes 0.063.
            var number = (value * 100) / 100;
            return Math.Round(number, 3, MidpointRounding.AwayFromZero);
        }

        public string FormatControlTolerance(string valueText)
        {
            // The separator is chosen to match how the current culture's double.ToString wrote
            // valueText; any culture whose separator is not a comma is treated as using a period.
            char decimalSeparator = '.';
            if (System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
            {
                decimalSeparator = ',';
            }

            if (valueText.Contains(decimalSeparator))
            {
                // A three- or four-character value with one fractional digit is padded to four
                // characters: "1.5" becomes "1.50", while "12.5" is already four long and stays as
                // it is.
                if ((valueText.Count() == 3 || valueText.Count() == 4) && valueText.Substring(valueText.IndexOf(decimalSeparator) + 1).Count() < 2)
                {
                    return valueText.PadRight(4, '0');
                }
                else if (valueText.Count() < 3)
                {
                    // One-character input such as "." gains a single zero, and two-character input
                    // comes back unchanged.
                    return valueText.PadRight(2, '0');
                }
                else if (valueText.Count() == 3)
                {
                    // A three-character value reaching this point has a leading separator and two
                    // fractional digits, so ".25" becomes ".250".
                    return valueText.PadRight(4, '0');
                }
            }
            else
            {
                // Whole numbers get a fixed fractional part in every unit except Inches, which
                // leaves them unpadded: "5" becomes "5.00", "125" becomes "125.0", and values of
                // four or more digits stay as they are.
                if (((MainViewModel)DataContext).Units != UnitsOfMeasurement_Legacy.Inches)
                {
                    if (valueText.Count() == 1 || valueText.Count() == 2)
                    {
                        valueText += ".00";
                    }
                    else if (valueText.Count() == 3)
                    {
                        valueText += ".0";
                    }
                }
            }

            // Anything not matched above, such as "0.125", is returned unchanged.
            return valueText;
        }

        public void DisableAllBoxes()
        {
        }

        public void DisableUselessButtons()
        {
        }
    }
}
