/*
 * Exports stored measurements to semicolon-separated CSV files, either on demand or once a day.
 * The manual path shows an export dialog, loads the chosen day count, VIN count or date range into
 * a separate export data context on a worker task, builds the header and rows, and hands them to
 * SaveExportDatabaseToFile. The automatic path polls every second and, once the configured time
 * has passed, writes the last 24 hours from the in-memory PLSValues once per calendar date. Both
 * paths write either a detailed one-row-per-measurement layout or a legacy one-row-per-VIN layout
 * built by BuildLegacyRows. The CurrentlyExporting flag, changed through the dispatcher, keeps
 * manual exports from overlapping.
 */
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Utils;
using CalvoMex.MVVM;
using dt = PLS.Data.PLSDataContext;
using DevExpress.Xpf.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using System.Timers;
using DevExpress.Mvvm.Native;
using System.Threading.Tasks;
using System.Windows.Controls;
using PLS.Data.Events;
using PLS.PLSSettings;
using DevExpress.XtraPrinting;
using System.Windows.Input;
using Converter = CalvoMex.EZAnything.Utils.Converter;
using DevExpress.Xpf.Gauges;

namespace PLS.ViewModels
{
   /// <summary>
   /// This is the main view model that creates the data structures in which the program works from and keeps a continous connection with the Controller
   /// </summary>
    public partial class MainViewModel : BindableBase
    {
        /// <summary>
        /// Maps the four side doors to fixed point codes. Any other location, such as Trunk or
        /// Hood, falls through to the default branch and returns its enum name, so Hood gives
        /// "Hood".
        /// </summary>
        private string GetPointCode(DoorLocation doorLocation)
        {
            switch (doorLocation)
            {
                case DoorLocation.LeftFront:  return "A_1L";
                case DoorLocation.RightFront: return "A_1R";
                case DoorLocation.LeftRear:   return "A_2L";
                case DoorLocation.RightRear:  return "A_2R";
                default:                      return doorLocation.ToString();
            }
        }

        /// <summary>
        /// Builds legacy rows with one line per VIN and measurement type: the timestamp, VIN and
        /// model, then a value and LED pair for each door in LegacyDoorSequence. For example, a VIN
        /// with LeftFront readings at t=100 and t=200 and one RightFront reading at t=150 keeps
        /// LF@200 and RF@150. The row takes RF@150's timestamp and model, and each door with no
        /// reading gets "0;none". Rows come back sorted by that timestamp.
        /// </summary>
        private List<string> BuildLegacyRows(List<PLSMeasurements> source)
        {
            // The timestamp is kept next to each row only so the rows can be sorted before they
            // are returned.
            var rows = new List<(double Ts, string Row)>();

            // Group by VIN and measurement type so all doors of the same VIN land in one row.
            foreach (var vinGroup in source.GroupBy(m => new { m.Vin, m.PLSMeasurementType }))
            {
                // The stored type is an int. It is cast to PLSMeasurementType and then mapped to
                // the MeasurementType key used by unitMappings.
                var measurementType = ConvertToMeasurementType((PLSMeasurementType)vinGroup.Key.PLSMeasurementType);
                // A type with no unit mapping falls back to the raw value, as in the detailed layout.
                var hasUnit = unitMappings.TryGetValue(measurementType, out var unit);

                // When a door has several readings for the same VIN and type, only the newest one
                // is kept, so the legacy row shows one value per door.
                var byDoor = vinGroup.GroupBy(m => m.DoorLocation)
                                     .ToDictionary(x => x.Key, x => x.OrderByDescending(m => m.TimeStamp).First());

                // Takes the earliest of the kept door readings, which supplies the row's timestamp
                // and car model. A group always has at least one element, so First cannot fail
                // here.
                var anyRow = byDoor.Values.OrderBy(m => m.TimeStamp).First();

                var sb = new System.Text.StringBuilder();
                // The time is written without a time zone, in the same format the detailed layout
                // uses.
                sb.Append(Converter.ConvertUnixToDateTime(anyRow.TimeStamp).ToString("yyyy-MM-ddTHH:mm:ss"));
                // A null VIN is written as an empty cell, so the column count stays the same.
                sb.Append(';').Append(vinGroup.Key.Vin ?? "");
                sb.Append(';').Append(anyRow.CarModel);

                // The cell order follows LegacyDoorSequence, so the header columns must list the
                // doors in that same order.
                foreach (var door in LegacyDoorSequence)
                {
                    if (byDoor.TryGetValue(door, out var m))
                    {
                        // Unlike the detailed layout, the legacy layout also rounds unmapped raw
                        // values to three decimals, because the rounding below applies in both
                        // cases.
                        var converted = hasUnit ? GetUnitStringAndConvertedValue(m.RawAverageValue, unit, measurementType, m.Radius).Item1 : m.RawAverageValue;
                        // AwayFromZero sends a value exactly halfway between two thousandths to
                        // the larger magnitude instead of to the even digit.
                        converted = Math.Round(converted, 3, MidpointRounding.AwayFromZero);
                        sb.Append(';').Append(converted);
                        // The LED state is written as its enum name in lower case.
                        sb.Append(';').Append(((LedState)m.LedState).ToString().ToLower());
                    }
                    else
                    {
                        // A door with no reading still takes two cells, so every row has the same
                        // number of columns.
                        sb.Append(";0;none");
                    }
                }

                rows.Add((anyRow.TimeStamp, sb.ToString()));
            }

            // Rows are ordered by the earliest kept door time, not by the order of the groups.
            return rows.OrderBy(r => r.Ts).Select(r => r.Row).ToList();
        }

        /// <summary>
        /// Runs a manual export. It blocks a second session, shows the ExportWindow, reads the
        /// chosen mode, asks for confirmation on zero counts, then does the file dialog, data load,
        /// CSV build and save on a thread-pool task. Each exit path clears CurrentlyExporting
        /// again.
        /// </summary>
        private async void NewManualDBExport()
        {
            // ******************************************************
            // Check if there is an current export going on and stop this new export if there is one
            Application.Current.Dispatcher.Invoke((Action)(() =>
           {
               // The warning is shown on the UI thread. The return here only leaves the lambda,
               // not the method.
               if (CurrentlyExporting)
               {
                   DXMessageBox.Show("You are currently exporting, please let this finish before starting a new export session", "Export Warning",
                                     MessageBoxButton.OK, MessageBoxImage.Asterisk);
                   return;
               }
           }));
            // The flag is checked again here because the return inside the dispatcher lambda does
            // not stop the method.
            if(CurrentlyExporting)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke((Action)(() =>
           {
               // The flag is raised before the dialog opens, so a second call made while this one
               // is in progress is turned away above.
               CurrentlyExporting = true;
           }));
            // Open Day Select Box
            var dayBox = new ExportWindow();
            // ShowDialog returns a nullable bool, and only true means the dialog was closed with
            // OK.
            var res = dayBox.ShowDialog();
            // These defaults stay in place when parsing fails. A non-numeric entry leaves days or
            // vins at 0, which leads to the fewer-than-one prompts below.
            int days = 0;
            int vins = 0;
            DateTime startDate = DateTime.Now;
            DateTime endDate = DateTime.Now;
            // The modes are checked in order: by day, then by number of VINs, and otherwise by
            // date range.
            if(dayBox.ExportByDay)
            {
                try
                {
                    days = Convert.ToInt32(dayBox.Values);
                }
                catch (Exception e)
                {
                }
            }
            else if(dayBox.ExportByNumVIN)
            {
                try
                {
                    vins = Convert.ToInt32(dayBox.Values);
                }
                catch (Exception e)
                {
                }
            }
            else
            {
                try
                {
                    startDate = dayBox.StartDate;
                    endDate = dayBox.EndDate;
                }
                catch(Exception e)
                {
                }
            }
            bool export = true;
            // The zero-day prompt only appears when the dialog was accepted. Answering No turns
            // the export off.
            if (dayBox.ExportByDay && days == 0 && res == true)
            {
                MessageBoxResult wrongInput = DXMessageBox.Show("You are exporting fewer than one day. Would you like to continue?", "Export?",
                                      MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (wrongInput == MessageBoxResult.Yes)
                {
                    export = true;
                }
                else if (wrongInput == MessageBoxResult.No)
                {
                    export = false;
                }
            }
            // Same confirmation as for days, applied to a VIN count of zero.
            if (dayBox.ExportByNumVIN && vins == 0 && res == true)
            {
                MessageBoxResult wrongInput = DXMessageBox.Show("You are exporting fewer than one VIN. Would you like to continue?", "Export?",
                      MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (wrongInput == MessageBoxResult.Yes)
                {
                    export = true;
                }
                else if (wrongInput == MessageBoxResult.No)
                {
                    export = false;
                }
            }
            // Closing the dialog without OK cancels the export even if a prompt above set export
            // to true.
            if (res == false)
            {
                export = false; //was not closed by OK
            }
            // A cancelled export skips the worker task and clears the flag in the else branch
            // below.
            if (export)
            {
                // The file work runs on the thread pool so the UI stays responsive. Every message
                // box and flag change inside is sent back through the dispatcher.
                await Task.Run(() =>
                {
                    // ******************************************************
                    // Delete current export database
                    if (File.Exists(PLSInstancebasepath + "Export.mdf"))
                    {
                        // Any Export.mdf left over from an earlier session is deleted before a new
                        // "Export" context is created.
                        File.Delete(PLSInstancebasepath + "Export.mdf");
                    }
                    // ******************************************************
                    // Get The Filename To Save CSV As
                    var csvSave = new SaveFileDialog()
                    {
                        Title = "Export " + ((App)(Application.Current)).StartupParam + " As...",
                        Filter = "CSV File (*.csv)|*.csv"
                    };

                    // If the save dialog is cancelled, export is set to false, so the code falls
                    // through to the "Export cancelled" branch, which clears the flag as well.
                    if(csvSave.ShowDialog() != true)
                    {
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            CurrentlyExporting = false;
                        }));
                        export = false;
                    }
                    // ******************************************************
                    // Window to fore ground
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        // Brings an open SettingsWindow back into focus after the save dialog
                        // closes.
                        foreach (Window window in Application.Current.Windows)
                        {
                            if (window.GetType() == typeof(SettingsWindow))
                            {
                                (window as SettingsWindow).Focus();
                            }
                        }
                    }));
                    if (export)
                    {
                        try
                        {
                            // Invoke waits for the modal box to close, so the load does not start
                            // until the user dismisses this notice.
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                DXMessageBox.Show("Export has started", "Exporting",
                                  MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }));
                            // ******************************************************
                            // Create the export database
                            dt exportDB = new dt("Export", true);
                            // The context's progress events are forwarded to this view model's own
                            // progress events while the data is read.
                            exportDB.UpdateDays += UpdateExport;
                            exportDB.ProgressBarChanged += UpdateProgressBar;
                            // ******************************************************
                            // Load Collection In EF
                            exportDB.Database.Initialize(true);
                            // The read call matches the mode chosen in the dialog, and its day,
                            // VIN or date values go straight through.
                            if(dayBox.ExportByDay)
                            {
                                exportDB.ReadInForExport(days);
                            }
                            else if(dayBox.ExportByNumVIN)
                            {
                                exportDB.ReadInForExportByVIN(vins);
                            }
                            else
                            {
                                exportDB.ReadInForExport(startDate, endDate);
                            }
                            DbSet<PLSMeasurements> values = exportDB.PLSValues;

                            List<string> rows = new List<string>();
                            List<PLSMeasurements> measures = new List<PLSMeasurements>();
                            // DbSet.Local holds only the entities the context already tracks. The
                            // export therefore sees exactly what the read call loaded, and no new
                            // query is made.
                            if (values.Local.Count > 0)
                            {
                                measures.AddRange(values.Local.OrderBy(x => x.TimeStamp));
                            }
                            string header = "";

                            List<string> outputRows = new List<string>();
                            // The first line tells spreadsheet applications that cells are
                            // separated by semicolons.
                            outputRows.Add("Sep=;");
                            if (UseLegacyDatabaseExportFormat)
                            {
                                header = LegacyHeader;
                            }
                            else
                            {
                                // The header puts a space after each semicolon, but the data rows
                                // do not.
                                header = "Timestamp; Id; Vin; Model; Door Location; Measurement Type; Raw Average Value; " +
                                "Converted Value; Unit; LedState";
                                // Optional columns are added only when at least one measurement
                                // needs them. The header.Contains checks further down rely on
                                // these exact column names.
                                if (measures.Any(m => m.PLSMeasurementType == (int)PLSMeasurementType.GapCheck))
                                    header += ";PointName";
                                if (measures.Any(m => m.GapTolerance > 0))
                                    header += ";Gap Tolerance";
                            }

                            outputRows.Add(header);
                            List<PLSMeasurements> rowvalues = new List<PLSMeasurements>();
                            // Walks the data from newest to oldest and keeps every measurement of
                            // the first vins distinct VINs. The walk stops at the first reading
                            // from a VIN beyond that count. With vins=2 and VINs A,B,A,C,B in
                            // newest-first order, it keeps A,B,A and stops at C, and a count of 0
                            // keeps nothing.
                            if (dayBox.ExportByNumVIN)
                            {
                                // Pick the num newest distinct VINs and all their measurements
                                var seen = new HashSet<string>();
                                foreach (var m in measures.OrderByDescending(x => x.TimeStamp))
                                {
                                    if (!seen.Contains(m.Vin))
                                    {
                                        if (seen.Count >= vins) break;
                                        seen.Add(m.Vin);
                                    }
                                    rowvalues.Add(m);
                                }
                            }
                            else
                            {
                                // Day and date-range exports use every loaded measurement, in
                                // ascending time order.
                                rowvalues = measures;
                            }

                            // The legacy layout gets the selected measurements and does its own
                            // grouping and sorting, so the newest-first order of the VIN mode does
                            // not matter there.
                            if (UseLegacyDatabaseExportFormat)
                            {
                                outputRows.AddRange(BuildLegacyRows(rowvalues));
                            }
                            else
                            foreach (PLSMeasurements data in rowvalues)
                            {
                                // ******************************************************
                                // Add all to collection and save
                                // ******************************************************
                                // Get all the correct units_of_measurement from the mappings
                                MeasurementType measurementType = ConvertToMeasurementType((PLSMeasurementType)data.PLSMeasurementType);

                                // Without a unit mapping, the converted column repeats the raw
                                // value unrounded and the unit cell stays empty.
                                double UnitCorrectValue = data.RawAverageValue;
                                string UnitCorrectString = "";

                                if (unitMappings.TryGetValue(measurementType, out var unit))
                                {
                                    #pragma warning disable CS0618
                                    var unitCorrections = GetUnitStringAndConvertedValue(data.RawAverageValue, unit, measurementType, data.Radius);
                                    #pragma warning restore CS0618
                                    UnitCorrectValue = unitCorrections.Item1; // Scaled values in UnitsOfMeasurement
                                    UnitCorrectString = unitCorrections.Item2;  // Holds the UnitsOfMeasurement
                                    UnitCorrectValue = Math.Round(UnitCorrectValue, 3, MidpointRounding.AwayFromZero);
                                }

                                string filestring = Converter.ConvertUnixToDateTime(data.TimeStamp).ToString("yyyy-MM-ddTHH:mm:ss") + ";" +
                                data.Id.ToString() + ";" + data.Vin + ";" + data.CarModel + ";" + data.DoorLocation.ToString() + ";" +
                                ((PLSMeasurementType)data.PLSMeasurementType).ToString() + ";" + data.RawAverageValue.ToString() + ";" + UnitCorrectValue.ToString()
                                + ";" + UnitCorrectString + ";" + ((LedState)data.LedState).ToString();

                                // Once the header has the PointName column, every row carries a
                                // cell, empty for rows that are not gap checks.
                                if (header.Contains("PointName"))
                                {
                                    // Once the header has a PointName column, non-gap rows still
                                    // get an empty cell so the columns stay aligned.
                                    filestring += ";" + (data.PLSMeasurementType == (int)PLSMeasurementType.GapCheck ? data.PointName : "");
                                }
                                if (header.Contains("Gap Tolerance"))
                                {
                                   // When the column exists, every row writes its tolerance,
                                   // including zero.
                                   filestring += ";" + data.GapTolerance.ToString();
                                }

                                outputRows.Add(filestring);

                                rows.Add(data.Vin);
                            }
                            // ******************************************************
                            // Save to the disk
                            SaveExportDatabaseToFile(csvSave.FileName, outputRows);
                            // The export context is disposed only after the CSV has been written.
                            exportDB.Dispose();
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                // Clears the flag after the save attempt. On the locked-file path,
                                // SaveExportDatabaseToFile has already cleared it before its
                                // prompt.
                                CurrentlyExporting = false;
                            }));
                        }
                        catch (Exception exc)
                        {
                            // Any failure while reading or building the rows ends up here, which
                            // reports the error and frees the flag for a new attempt.
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                DXMessageBox.Show("Error exporting please try again", "Export Error",
                                                  MessageBoxButton.OK, MessageBoxImage.Error);
                                CurrentlyExporting = false;
                            }));
                        }
                    }
                    else
                    {
                        // Reached when the save dialog was cancelled.
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            DXMessageBox.Show("Export cancelled", "Warning",
                                      MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }));
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            CurrentlyExporting = false;
                        }));
                    }
                });
            }
            else
            {
                // This branch runs before any await, on the calling thread, so the flag is set
                // directly without the dispatcher.
                CurrentlyExporting = false;
            }
        }

        /// <summary>
        /// Reads the AutoExport and ExportTime settings once and then loops for as long as the
        /// program runs. It returns early only when auto export is off or the time cannot be
        /// parsed. The time is the text after the last '/', so "6:00 PM/18:00" gives 18:00. Text
        /// with no '/' is parsed whole, because LastIndexOf returns -1 and the substring starts at
        /// 0.
        /// </summary>
        public async System.Threading.Tasks.Task CheckTimeAndExport()
        {

            AutoExport = PLSSettings.GetSetting<bool>("AutoExport", false);
            if (!AutoExport)
                return;

            string exportTimeString = PLSSettings.GetSetting<string>("ExportTime", "6:00 PM/18:00");
            string timePart = exportTimeString.Substring(exportTimeString.LastIndexOf('/') + 1);
            if (!TimeSpan.TryParse(timePart, out TimeSpan exportTime))
            {
                Console.WriteLine("Invalid ExportTime: " + exportTimeString);
                return;
            }

            while (true)
            {
                try
                {
                    DateTime now = DateTime.Now;
                    // Fires once per date after the configured time. If the program starts after
                    // that time, the export runs on the first check. The date is recorded before
                    // the export, so a failed or empty export is not retried that day.
                    if (now.TimeOfDay >= exportTime && lastExportDate != now.Date)
                    {
                        lastExportDate = now.Date;

                        // The export runs on the UI thread. InvokeAsync returns an operation whose
                        // result is the inner task, and Unwrap makes the loop wait for that task
                        // to finish.
                        await Application.Current.Dispatcher
                            .InvokeAsync(async () => await this.AutoExportFromDatabase())
                            .Task.Unwrap();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Auto export check failed: " + ex);
                }

                // Polls once a second. Exceptions are logged above and do not end the loop.
                await System.Threading.Tasks.Task.Delay(1000);
            }
        }

        /// <summary>
        /// Writes the measurements from the past 24 hours to a dated CSV in the configured folder.
        /// The wait screen stays up while it works.
        /// </summary>
        private async System.Threading.Tasks.Task AutoExportFromDatabase()
        {
            try
            {
                WaitScreenShown = true;

                // "None Set" and an empty value both fall back to an Export folder under
                // PLSInstancebasepath, and a trailing backslash is added when it is missing.
                string exportPath = PLSSettings.GetSetting<string>("ExportPath", PLSInstancebasepath + "Export\\");
                if (exportPath == "None Set" || string.IsNullOrEmpty(exportPath))
                    exportPath = PLSInstancebasepath + "Export\\";
                if (!exportPath.EndsWith("\\"))
                    exportPath += "\\";

                try
                {
                    // If the configured folder cannot be created, the default folder is used. A
                    // failure on that second attempt reaches the outer catch and is logged.
                    Directory.CreateDirectory(exportPath);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error creating export path: " + ex);
                    exportPath = PLSInstancebasepath + "Export\\";
                    Directory.CreateDirectory(exportPath);
                }

                string exportFileName = PLSSettings.GetSetting<string>("AutoExportFileName", "DailyExport");
                DateTime to = DateTime.Now;
                DateTime from = to.AddDays(-1);
                // The file name is the configured base name, a dash and today's date as
                // yyyy-MM-dd, so a second run on the same date finds the file and stops.
                string filePath = Path.Combine(exportPath, string.Format("{0}-{1:yyyy-MM-dd}.csv", exportFileName, to));

                // If the file already exists, don't overwrite it.
                if (File.Exists(filePath))
                {
                    Console.WriteLine("Auto export already exists: " + filePath);
                    return;
                }

                // The filter runs over the in-memory PLSValues with the window [from, to): a
                // reading exactly 24 hours old is included, and one stamped at the current moment
                // is not.
                List<PLSMeasurements> measures = PLSValues
                    .Where(m => { DateTime ts = Converter.ConvertUnixToDateTime(m.TimeStamp); return ts >= from && ts < to; })
                    .OrderBy(m => m.TimeStamp)
                    .ToList();

                // No file is written when the window is empty. Because the date was already
                // recorded, nothing more is tried until the next date.
                if (measures.Count == 0)
                {
                    Console.WriteLine("No data to auto export for " + to.ToString("yyyy-MM-dd"));
                    return;
                }

                List<string> outputRows = new List<string>();
                outputRows.Add("Sep=;");

                // Uses the same two layouts as the manual export but with no VIN selection. The
                // optional columns are tracked in flags here instead of being read back from the
                // header.
                if (UseLegacyDatabaseExportFormat)
                {
                    outputRows.Add(LegacyHeader);
                    outputRows.AddRange(BuildLegacyRows(measures));
                }
                else
                {
                    string header = "Timestamp; Id; Vin; Model; Door Location; Measurement Type; Raw Average Value; Converted Value; Unit; LedState";
                    bool hasGap = measures.Any(m => m.PLSMeasurementType == (int)PLSMeasurementType.GapCheck);
                    bool hasGapTol = measures.Any(m => m.GapTolerance > 0);
                    if (hasGap)   header += ";PointName";
                    if (hasGapTol) header += ";Gap Tolerance";
                    outputRows.Add(header);

                    foreach (PLSMeasurements data in measures)
                    {
                        MeasurementType measurementType = ConvertToMeasurementType((PLSMeasurementType)data.PLSMeasurementType);
                        double convertedValue = data.RawAverageValue;
                        string unitString = "";

                        if (unitMappings.TryGetValue(measurementType, out var mappedUnit))
                        {
                            #pragma warning disable CS0618
                            var corrected = GetUnitStringAndConvertedValue(data.RawAverageValue, mappedUnit, measurementType, data.Radius);
                            #pragma warning restore CS0618
                            // Only mapped values are rounded, which matches the detailed manual
                            // layout.
                            convertedValue = Math.Round(corrected.Item1, 3, MidpointRounding.AwayFromZero);
                            unitString = corrected.Item2;
                        }

                        string row = Converter.ConvertUnixToDateTime(data.TimeStamp).ToString("yyyy-MM-ddTHH:mm:ss") + ";" +
                            data.Id.ToString() + ";" + data.Vin + ";" + data.CarModel + ";" + data.DoorLocation.ToString() + ";" +
                            ((PLSMeasurementType)data.PLSMeasurementType).ToString() + ";" + data.RawAverageValue.ToString() + ";" +
                            convertedValue.ToString() + ";" + unitString + ";" + ((LedState)data.LedState).ToString();

                        if (hasGap) row += ";" + (data.PLSMeasurementType == (int)PLSMeasurementType.GapCheck ? data.PointName : "");
                        if (hasGapTol) row += ";" + data.GapTolerance.ToString();

                        outputRows.Add(row);
                    }
                }

                // WriteAllLines would replace an existing file, but the existence check above has
                // already returned in that case.
                File.WriteAllLines(filePath, outputRows);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to auto export: " + ex);
            }
            finally
            {
                // The wait screen stays up for another half second even after an early return or
                // an error.
                await System.Threading.Tasks.Task.Delay(500);
                WaitScreenShown = false;
            }
        }

        /// <summary>
        /// Writes the rows, deletes any Export.mdf, and reports success. It does not clear
        /// CurrentlyExporting on success, so the caller has to. If the file is held open, an
        /// IOException leads to a prompt: OK retries the whole save on a new task, and Cancel
        /// reports the cancellation.
        /// </summary>
        public void SaveExportDatabaseToFile(string filename, List<string> data)
        {
            try
            {
                File.WriteAllLines(filename, data);
                // The temporary export database is deleted only after the CSV is written
                // successfully.
                if (File.Exists(PLSInstancebasepath + "Export.mdf"))
                {
                    File.Delete(PLSInstancebasepath + "Export.mdf");
                }
                // The success message is shown through the dispatcher because this method runs off
                // the UI thread.
                Application.Current.Dispatcher.Invoke((Action)(() =>
               {
                   DXMessageBox.Show("Export successful!", "Success",
      MessageBoxButton.OK, MessageBoxImage.Exclamation);
               }));

            }
            catch (System.IO.IOException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
               {
                   // The flag is cleared before the prompt, whichever answer is given.
                   CurrentlyExporting = false;
                   MessageBoxResult doneClose = DXMessageBox.Show("Please close the file you are trying to save and click ok when finished", "Close open file",
                                      MessageBoxButton.OKCancel, MessageBoxImage.Hand);
                   bool loopExit = true;
                   while (loopExit)
                   {
                       if (doneClose == MessageBoxResult.OK)
                       {
                           loopExit = false;
                           // The retry runs on a separate task so this dispatcher callback can
                           // return. If the file is still locked, the retry shows the same prompt
                           // again.
                           Task.Factory.StartNew(() => SaveExportDatabaseToFile(filename, data));
                           return;
                       }
                       else
                       {
                           Application.Current.Dispatcher.Invoke((Action)(() =>
                          {
                              DXMessageBox.Show("Export cancelled", "Warning",
                                          MessageBoxButton.OK, MessageBoxImage.Asterisk);
                          }));
                           return;
                       }
                   }

               }));
            }
            catch (Exception e)
            {
                // Any other error is reported, and the flag is cleared in a second dispatcher
                // call.
                Application.Current.Dispatcher.Invoke((Action)(() =>
               {
                   DXMessageBox.Show("Error exporting please try again", "Export Error",
                                     MessageBoxButton.OK, MessageBoxImage.Error);
               }));
                Application.Current.Dispatcher.Invoke((Action)(() =>
               {
                   CurrentlyExporting = false;
               }));
            }
        }

        /// <summary>
        /// Passes the export context's progress updates on to this view model's progress event.
        /// </summary>
        public void UpdateProgressBar(Object sender, ProgressUpdateEvent e)
        {
            FireOnProgressBarChanged(e);
        }

        /// <summary>
        /// Passes the context's two progress strings on to the view model's export progress event.
        /// </summary>
        public void UpdateExport(Object sender, PLS.Data.ExportChangedEvent e)
        {
            FireOnExportProgressChanged(e.EventString, e.SecondString);
        }

        /// <summary>
        /// For the given door, records the reset time in its date property and reads that door's
        /// tolerance and warning limits from CurrentModel. It then resets the vehicle age, sends
        /// the limits through PLSConnect and refreshes every measurement queryable behind the wait
        /// screen. Nothing happens without a vehicle, and any exception is swallowed.
        /// </summary>
        public async void ResetAge(DoorLocation x)
        {
            try
            {
                if (CurrentLocation.Vehicle != null)
                {
                    double ub = 0;

                    // Only these six locations have a date property. Any other location skips the
                    // date update but still resets the limits and the age.
                    if (x == DoorLocation.LeftFront)
                    {
                        LHFRDate = DateTime.Now.ToString();
                    }
                    else if (x == DoorLocation.LeftRear)
                    {
                        LHRRDate = DateTime.Now.ToString();
                    }
                    else if (x == DoorLocation.RightFront)
                    {
                        RHFRDate = DateTime.Now.ToString();
                    }
                    else if (x == DoorLocation.RightRear)
                    {
                        RHRRDate = DateTime.Now.ToString();
                    }
                    else if (x == DoorLocation.Trunk)
                    {
                        TrunkDate = DateTime.Now.ToString();
                    }
                    else if (x == DoorLocation.Hood)
                    {
                        HoodDate = DateTime.Now.ToString();
                    }


                    // All four limits are read for door x with the same second argument, 0.
                    ub = CurrentModel.UpperTolerance(x, 0);
                    double lb = CurrentModel.LowerTolerance(x, 0);
                    double uw = CurrentModel.UpperWarning(x, 0);
                    double lw = CurrentModel.LowerWarning(x, 0);

                    // The age is reset and the limits are sent before the queryables are
                    // refreshed.
                    CurrentLocation.Vehicle.Age = 0;
                    PLSConnect.SetUpperTolerance(ub);
                    PLSConnect.SetLowerTolerance(lb);
                    PLSConnect.SetUpperWarning(uw);
                    PLSConnect.SetLowerWarning(lw);
                    WaitScreenShown = true;
                    // The half-second pause comes after the wait screen is shown and before the
                    // queryables are given the current location again.
                    await System.Threading.Tasks.Task.Delay(500);
                    // Each queryable is updated separately, so one that throws does not stop the
                    // others.
                    MeasurementQueryables.ForEach(m =>
                    {
                        try
                        {
                            m.SetCurrentLocation(CurrentLocation);
                        }
                        catch
                        {
                        }
                    });
                    WaitScreenShown = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The double-to-int cast truncates toward zero, so 2.9 becomes state 2.
        /// </summary>
        public LedState CastDoubleToLEDState(double _LEDStateDouble)
        {
            return CastIntToLEDState((int)_LEDStateDouble);
        }

        /// <summary>
        /// The cast does no range check. An int that matches no member still gives a LedState
        /// value, and ToString then shows the number itself.
        /// </summary>
        public LedState CastIntToLEDState(int _LEDStateInt)
        {
            return (LedState)_LEDStateInt;
        }
    }
}
