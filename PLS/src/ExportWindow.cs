/*
 * Dialog that asks how much data to export: a number of VINs, a number of days, or a start and end
 * date. The radio-button handlers enable only the matching input and set the three ExportBy flags.
 * The submit handler validates that input, stores it in Values or in StartDate and EndDate, and
 * closes with DialogResult true. On invalid input it shows a message, clears or resets the field
 * and leaves the dialog open, so the public fields are only meaningful after a true result.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Gauges;
using CalvoMex.Data;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Utils;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Newtonsoft.Json;
using PLS.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Windows;

namespace PLS
{
    public partial class ExportWindow : DXWindow
    {
        /// <summary>
        /// Holds the validated VIN count or day count; it is a double, although only whole numbers
        /// from Convert.ToInt32 are stored in it.
        /// </summary>
        public double Values = 0;
        public DateTime StartDate, EndDate;

        /// <summary>
        /// At most one of these three flags is true at a time; the radio handlers set them, and all
        /// three are false in query mode.
        /// </summary>
        public bool ExportByNumVIN = false;
        public bool ExportByDay = false;
        public bool ExportByRange = false;

        public ExportWindow()
        {
            InitializeComponent();

            // Makes VIN count the default export mode.
            rbVINs.IsChecked = true;

            endDateTime.DateTime = DateTime.Now;
            startDateTime.DateTime = DateTime.Now;
            // Invariant culture keeps the date masks from following the machine's regional
            // settings.
            endDateTime.MaskCulture = System.Globalization.CultureInfo.InvariantCulture;
            startDateTime.MaskCulture = System.Globalization.CultureInfo.InvariantCulture;
        }

        //Submit button
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (rbVINs.IsChecked == true)
            {
                //Convert textbox number to int
                try
                {
                    // Convert.ToInt32 throws for text such as "abc" or "2.5" and for values beyond
                    // Int32's range, and every such failure lands in the catch below.
                    Values = Convert.ToInt32(exportNumVINBox.Text);
                }
                catch
                {
                    //Remove textbox number
                    DXMessageBox.Show("You must enter a whole number", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    exportNumVINBox.Text = "";

                    return;
                }
                //Make sure that at least one VIN is exported
                if (Values < 1)
                {
                    // Reached for zero or negative input: "-3" parses fine but is rejected here.
                    DXMessageBox.Show("You cannot export less then one VIN.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    exportNumVINBox.Text = "";

                    return;
                }
            }
            else if (rbDays.IsChecked == true)
            {
                //Convert texbox number to int
                try
                {
                    Values = Convert.ToInt32(exportTextBox.Text);
                }
                catch
                {
                    //Remove textbox number
                    DXMessageBox.Show("You must enter a whole number", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    exportTextBox.Text = "";

                    return;
                }

                //Make sure that at least one day is exported
                if (Values < 1)
                {
                    DXMessageBox.Show("You cannot export less then a whole day", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    exportTextBox.Text = "";

                    return;
                }
            }
            else if (rbRange.IsChecked == true)
            {
                try
                {
                    //Make sure that the start date comes before end date
                    StartDate = startDateTime.DateTime;
                    EndDate = endDateTime.DateTime;

                    //If start date isnt before end date
                    if (StartDate.Date > EndDate.Date)
                    {
                        // Only calendar dates are compared, so equal dates pass, and on the same
                        // day a start time later than the end time also passes.
                        DXMessageBox.Show("Start date must be earlier then end date", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        startDateTime.DateTime = DateTime.Now;
                        endDateTime.DateTime = DateTime.Now;
                        return;
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading the editors resets both to now, the same
                    // recovery as for an inverted range.
                    DXMessageBox.Show("Error processing date range", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    startDateTime.DateTime = DateTime.Now;
                    endDateTime.DateTime = DateTime.Now;
                    return;
                }
            }
            // Any mode other than the three checked above, including the one set by
            // RbQuery_Checked, reaches this point without validation. Setting DialogResult
            // requires the window to have been opened with ShowDialog.
            DialogResult = true;
            Close();
        }

        //Allows enter key to be pressed in the number box
        private void EnterPress(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Button_Click ignores its arguments, so passing the key's sender and a fresh
                // RoutedEventArgs runs the full submit validation.
                Button_Click(sender, new RoutedEventArgs());
            }
        }

        //Radio button handlers, enable the inputs that belong to the selected export mode
        private void RbVINs_Checked(object sender, RoutedEventArgs e)
        {
            exportNumVINBox.IsEnabled = true;
            exportTextBox.IsEnabled = false;
            startDateTime.IsEnabled = false;
            endDateTime.IsEnabled = false;
            ExportByDay = false;
            ExportByRange = false;
            ExportByNumVIN = true;
        }

        private void RbDays_Checked(object sender, RoutedEventArgs e)
        {
            exportNumVINBox.IsEnabled = false;
            exportTextBox.IsEnabled = true;
            startDateTime.IsEnabled = false;
            endDateTime.IsEnabled = false;
            ExportByDay = true;
            ExportByRange = false;
            ExportByNumVIN = false;
        }

        private void RbRange_Checked(object sender, RoutedEventArgs e)
        {
            exportNumVINBox.IsEnabled = false;
            exportTextBox.IsEnabled = false;
            startDateTime.IsEnabled = true;
            endDateTime.IsEnabled = true;
            ExportByDay = false;
            ExportByRange = true;
            ExportByNumVIN = false;
        }

        private void RbQuery_Checked(object sender, RoutedEventArgs e)
        {
            exportNumVINBox.IsEnabled = false;
            // Enables the same text box as day mode but clears all three flags.
            exportTextBox.IsEnabled = true;
            startDateTime.IsEnabled = false;
            endDateTime.IsEnabled = false;
            ExportByDay = false;
            ExportByRange = false;
            ExportByNumVIN = false;
        }
    }
}
