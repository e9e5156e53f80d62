/*
 * Sends the results of a door-closing measurement cycle to each output named in Outputs: a stored
 * procedure on a SQL server, QDA files, an Inspect export, FIS telegrams with an FTP upload, TINA
 * and PiWeb files, and a per-day text log. ExportDoor is the entry point. It first picks one
 * measurement to judge for the server, then calls ExportMeasurements and each file exporter in
 * turn, and each of these steps is gated by its output name. The exporters read shared view-model
 * state as well as their arguments: CurrentLocation.Vehicle supplies the VIN and age, CurrentModel
 * supplies the enabled locations and tolerances, and six per-location summary measurements supply
 * the values written. ExportBasePath is also shared, so a failed directory creation in ExportDoor
 * redirects it for every later export.
 */
using System;
using System.Linq;
using System.Windows;
using CalvoMex.MVVM;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex;
using System.IO;
using CalvoMex.EZAnything.Data;
using System.Data.SqlClient;
using System.Net;
using System.Data;
using System.Collections.Generic;
using CalvoMex.Extensions;
using System.Globalization;
using System.ComponentModel;
using CalvoMex.Debugging;
using System.Threading;

namespace PLS.ViewModels
{
    public partial class MainViewModel : BindableBase
    {
        #region Methods

        /// <summary>
        /// Called with the measurements of a cycle and a tolerance group, which only ExportQDA
        /// receives. The server step is optional and ExportMeasurements runs on every call. QDA,
        /// Inspect and FISEQS each make sure ExportBasePath exists before writing. LastMeas and
        /// PerMeas run only when their folder setting is not empty.
        /// </summary>
        public void ExportDoor(List<Measurement> measurements, ToleranceGroup aTolGroup)
        {
            // send to server db if the output is enabled
            if (Outputs.Contains("Server"))
            {
                // Gap measurements take priority. When any exist, the one with the newest
                // TimeStamp is judged, whatever its value; for readings at t1 < t2, the t2 reading
                // is picked.
                var gapMeasurements = measurements.Where(m => m.IsGapMeasurement);
                CalvoMex.EZAnything.Data.Models.Measurement latestGapMeasurement = null;
                if (gapMeasurements.Any())
                {
                    latestGapMeasurement = gapMeasurements.Where(m => m.IsGapMeasurement)?.MaxBy(m => m.TimeStamp);
                }
                else
                {
                    // use the max non-closed only if a gap measurement wasn't found
                    var nonClosedMeasurements = measurements.Where(m => m.IsClosed == false);
                    // If there is no gap reading, the reading to judge is the not-closed one with
                    // the largest RawValue. When every reading is closed, nothing is selected and
                    // the server step is skipped.
                    if (nonClosedMeasurements.Any())
                    {
                        latestGapMeasurement = nonClosedMeasurements.MaxBy(m => m.RawValue);
                    }
                }
                // Nothing to judge for the server, so the server step is skipped here, while the
                // QDA, FIS, TINA, PiWeb and per-day exports further down still run for this call.
                if (latestGapMeasurement != null)
                {

                Console.WriteLine("Export Measurement Function");

                // A measurement without a Model gets one looked up from the trimmed lastVin. The
                // tolerance check and DoorDisplayName below both read that Model. This lookup sits
                // outside the try block, so its errors are not routed to OnError.
                if (latestGapMeasurement.Model == null)
                {
                    latestGapMeasurement.Model = GetModel(lastVin.Trim());
                }
                // Only console diagnostics. The null-conditional operators keep these lines from
                // throwing when the model lookup returned nothing.
                Console.WriteLine($"Model Info: {latestGapMeasurement.Model?.DisplayName} - {latestGapMeasurement.Model?.UpperTolerance(latestGapMeasurement.Location.Door, lastAge)}");
                Console.WriteLine($"Measurement Info: {latestGapMeasurement.RawAverageValue}, {latestGapMeasurement.IsGapMeasurement}");
                try
                {
                    if (latestGapMeasurement.IsGapMeasurement)
                    {
                        // This is a lifted nullable comparison. If Model is null, UpperTolerance
                        // yields null, the comparison is false and nothing is sent. The limit
                        // depends on the door and lastAge; with a limit of 3.0, an average of 3.4
                        // is sent and an average of exactly 3.0 is not.
                        if (latestGapMeasurement.RawAverageValue > latestGapMeasurement.Model?.UpperTolerance(latestGapMeasurement.Location.Door, lastAge))
                        {
                            Console.WriteLine("The Value To DAYUM High");
                            // The data goes out as one delimited string of the form VIN,door
                            // display name,average,NG; so VIN ABC, door name X and average 3.4
                            // give "ABC,X,3.4,NG;".
                            string queryString = ""; //check connection
                            // The using declaration disposes the connection at the end of this
                            // block. The row is sent only when GetDatabaseCon hands back an open
                            // connection; otherwise this branch does nothing.
                            using var speed_cn = GetDatabaseCon();
                            if (speed_cn.State == System.Data.ConnectionState.Open)
                            {
                                SqlCommand cmd = new SqlCommand();
                                /// Creating Input Data for SP
                                queryString += CurrentLocation.Vehicle.Vin + ",";
                                queryString += latestGapMeasurement.Model.DoorDisplayName(latestGapMeasurement.Location.Door);
                                queryString += "," + latestGapMeasurement.RawAverageValue.ToString();
                                queryString += ",NG;";

                                Console.WriteLine("PARAMETER - - " + queryString); ;

                                // The whole delimited string is passed as the single string input
                                // parameter named data.
                                cmd.Parameters.Add(new SqlParameter()
                                {
                                    Direction = ParameterDirection.Input,
                                    ParameterName = "data",
                                    Value = queryString,
                                    DbType = DbType.String
                                });
                                cmd.Connection = speed_cn;
                                cmd.CommandType = CommandType.StoredProcedure;
                                cmd.CommandText = "dbo.custom_EZ_Speed";
                                // ExecuteNonQuery throws on database errors. The catch below turns
                                // that into an OnError event instead of ending ExportDoor, so the
                                // file outputs still run.
                                cmd.ExecuteNonQuery();
                                ///log exported data
                                UltimateSupremeOverlordLogger.Log(queryString, "Exports");
                            }
                        }
                    }
                    // A non-gap measurement is judged on RawValue against the fixed limit 1800
                    // instead of the model tolerance, but the row still carries RawAverageValue. A
                    // RawValue of 1850 is sent; a RawValue of 1800 is not.
                    if (!latestGapMeasurement.IsGapMeasurement && latestGapMeasurement.RawValue > 1800)
                    {
                        Console.WriteLine("No Gap Achieved but unclosed value too high.");
                        // Builds the same VIN,door,average,NG; string as the gap branch and calls
                        // the same stored procedure.
                        string queryString = "";
                        using var speed_cn = GetDatabaseCon();
                        SqlCommand cmd = new SqlCommand();
                        /// Creating Input Data for SP
                        queryString += CurrentLocation.Vehicle.Vin + ",";
                        queryString += latestGapMeasurement.Model.DoorDisplayName(latestGapMeasurement.Location.Door);
                        queryString += "," + latestGapMeasurement.RawAverageValue.ToString();
                        queryString += ",NG;";

                        Console.WriteLine("PARAMETER - - " + queryString); ;

                        cmd.Parameters.Add(new SqlParameter()
                        {
                            Direction = ParameterDirection.Input,
                            ParameterName = "data",
                            Value = queryString,
                            DbType = DbType.String
                        });
                        cmd.Connection = speed_cn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "dbo.custom_EZ_Speed";
                        cmd.ExecuteNonQuery();
                        UltimateSupremeOverlordLogger.Log(queryString, "Exports");
                    }
                }
                catch (Exception e)
                {
                    // Any exception thrown inside the try, whether from the connection, the
                    // command or the string building, is reported to OnError listeners as an
                    // ErrorEventArgs; the exports below continue.
                    this.OnError(this, new CalvoMex.EZAnything.ErrorEventArgs("Unable to export Vehicle values to MFG server", "Database Error", "Export Vehicle", e));
                }
                }



            }
            // only export measurements if the setting is enabled
            ExportMeasurements(false);

            // export to QDA
            if (Outputs.Contains("QDA"))
            {
                // if directory doesn't exist create it, edge case in development
                if (!Directory.Exists(ExportBasePath))
                {
                    try
                    {
                        Directory.CreateDirectory(ExportBasePath);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("QDA Path could not be created " + e.ToString());
                        // The fallback is written back to the shared ExportBasePath field. Every
                        // later QDA, Inspect and FIS export, in this call and in later ones, then
                        // writes under the Logging folder of PLSInstancebasepath.
                        ExportBasePath = PLSInstancebasepath + @"Logging\";
                        Console.WriteLine("Changed QDA path to " + ExportBasePath);
                    }
                }
                // Only QDA receives the tolerance group; the Inspect and FIS exporters get
                // CurrentModel instead.
                ExportQDA(measurements, aTolGroup);
            }

            // export to inspec
            if (Outputs.Contains("Inspect"))
            {
                // if directory doesn't exist create it, edge case in development
                if (!Directory.Exists(ExportBasePath))
                {
                    try
                    {
                        Directory.CreateDirectory(ExportBasePath);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Inspect Path could not be created " + e.ToString());
                        ExportBasePath = PLSInstancebasepath + @"Logging\";
                        Console.WriteLine("Changed Inspect path to " + ExportBasePath);
                    }
                }
                // The Inspect export uses CurrentModel, not the Model attached to any single
                // measurement.
                ExportInspect(measurements, this.CurrentModel);
            }

            // export to FIS
            if (Outputs.Contains("FISEQS"))
            {
                if (!Directory.Exists(ExportBasePath))
                {
                    try
                    {
                        Directory.CreateDirectory(ExportBasePath);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("FISEQS Path could not be created " + e.ToString());
                        ExportBasePath = PLSInstancebasepath + @"Logging\";
                        Console.WriteLine("Changed FISEQS path to " + ExportBasePath);
                    }
                }
                ExportFIS(measurements, this.CurrentModel);
            }

            // The settings hold folder paths. A backslash is appended so each exporter can
            // concatenate its file name directly, and an empty path disables the output even when
            // it is listed.
            if (this.Outputs.Contains("LastMeas") && this.LastMeasExportPath != "")
            {
                this.ExportLastMeas(measurements, this.CurrentModel, this.LastMeasExportPath + @"\");
            }
            if (this.Outputs.Contains("PerMeas") && this.PerMeasExportPath != "")
            {
                this.ExportPerMeas(measurements, this.CurrentModel, this.PerMeasExportPath + @"\");
            }
        }

        /// <summary>
        /// Handles TINA and PiWeb. ExportDoor calls it with false; isManualExport is passed on to
        /// ShouldExport for each output together with that output's name. Output names are matched
        /// case-insensitively here, unlike the case-sensitive Contains checks in ExportDoor.
        /// </summary>
        public void ExportMeasurements(bool isManualExport)
        {
            // When the current model has no recent measurements, the measurements displayed from
            // an import are used instead. Only PiWeb reads this list.
            var measurements = GetAllMostRecentMeasurementsForCurrentModel(CurrentModel);
            if (measurements.Count == 0)
            {
                measurements = DisplayedMeasurementsFromImport;
            }

            // export to Tina
            if (Outputs.Any(o => o.ToLower() == "tina") && ShouldExport("TINA", isManualExport))
            {
                // TINA is fed the SummaryMeasurement of each measurement control, not the list
                // above. Controls without a summary are skipped, so the file can hold fewer
                // entries than there are controls.
                var summaryMeasurements = new List<PLSMeasurements>();
                foreach (MeasurementControlViewModel MeasurementControl in MeasurementControls)
                {
                    if (MeasurementControl.SummaryMeasurement != null)
                    {
                        summaryMeasurements.Add(MeasurementControl.SummaryMeasurement);
                    }
                }
                ExportMeasurementsToCsv_TINAFormat(TINAExportPath, summaryMeasurements);
            }

            // export to PiWeb 
            if (Outputs.Any(o => o.ToLower() == "piweb") && ShouldExport("PiWeb", isManualExport))
            {
                // PiWeb receives the full measurement list chosen above, including the imported
                // fallback.
                ExportMeasurementsToTxt_PiWebFormat(PiWebExportPath, measurements);
            }
        }

        /// <summary>
        /// export last measurement to be displayed on hmi
        /// </summary>
        /// <param name="measurement"></param>
        /// <param name="currentModel"></param>
        /// <param name="path"></param>
        private void ExportLastMeas(List<Measurement> measurement, Model currentModel, string path)
        {
            if (this.CurrentLocation?.Vehicle?.Vin == null || this.CurrentLocation?.Vehicle.Vin == "00000000000000000")
            {
                return;
            }
        }

        /// <summary>
        /// exports per measurement to txt file
        /// </summary>
        /// <param name="measurment"></param>
        /// <param name="currentModel"></param>
        /// <param name="path"></param>
        private void ExportPerMeas(List<Measurement> measurment, Model currentModel, string path)
        {
            // Writes nothing when there is no location or vehicle, or when the VIN equals the
            // string of seventeen zeros.
            if (CurrentLocation == null) return;
            if (CurrentLocation.Vehicle == null) return;
            if (CurrentLocation.Vehicle.Vin == "00000000000000000") return;
            // The file name joins the year, the month number and the day of the year without
            // padding, then StartupParam. Month 3 with day-of-year 65 adds "365" after the year,
            // so each day and each StartupParam value gets its own file.
            string daymonyearProf = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.DayOfYear.ToString() + ((App)Application.Current).StartupParam;
            // Dispatcher.Invoke runs the existence check and the creation on the UI thread and
            // blocks until they finish, so the file is there before the append below.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (!File.Exists(path + daymonyearProf + ".txt"))
                {
                    File.Create(path + daymonyearProf + ".txt").Close();
                }
            });
            var filePath = path + daymonyearProf + ".txt";
            string[] output = new string[1];
            try
            {
                // The line starts with the first measurement's timestamp. An empty or null list
                // throws here, and the catch uses the current time instead.
                output[0] = measurment[0].TimeStamp.ToString() + " ";
            }
            catch
            {
                Console.WriteLine("Error exporting last measurement to text file");
                output[0] = DateTime.Now.ToString() + " ";
            }
            // A location adds "Name : value " only when CurrentModel enables it and its summary
            // measurement exists. The value is formatted by FormatGaugeString with the unit that
            // currentModel gives for that location.
            if (CurrentModel.IsLHFREnabled && LHFRSummaryMeasurement != null)
            {
                string LHFRsum = FormatGaugeString(LHFRSummaryMeasurement.RawAverageValue, LHFRSummaryMeasurement.Type, GetUnitByModelLocationMode(currentModel, DoorLocation.LHFR), false, LHFRSummaryMeasurement.Radius);
                output[0] += "Left Front : " + LHFRsum + " ";
            }
            if (CurrentModel.IsLHRREnabled && LHRRSummaryMeasurement != null)
            {
                string LHRRsum = FormatGaugeString(LHRRSummaryMeasurement.RawAverageValue, LHRRSummaryMeasurement.Type, GetUnitByModelLocationMode(currentModel, DoorLocation.LHRR), false, LHRRSummaryMeasurement.Radius);
                output[0] += "Left Rear : " + LHRRsum + " ";

            }
            if (CurrentModel.IsRHFREnabled && RHFRSummaryMeasurement != null)
            {
                string RHFRsum = FormatGaugeString(RHFRSummaryMeasurement.RawAverageValue, RHFRSummaryMeasurement.Type, GetUnitByModelLocationMode(currentModel, DoorLocation.RHFR), false, RHFRSummaryMeasurement.Radius);
                output[0] += "Right Front : " + RHFRsum + " ";
            }
            if (CurrentModel.IsRHRREnabled && RHRRSummaryMeasurement != null)
            {
                string RHRRsum = FormatGaugeString(RHRRSummaryMeasurement.RawAverageValue, RHRRSummaryMeasurement.Type, GetUnitByModelLocationMode(currentModel, DoorLocation.RHRR), false, RHRRSummaryMeasurement.Radius);
                output[0] += "Right Rear : " + RHRRsum + " ";
            }
            if (CurrentModel.IsHoodEnabled && HoodSummaryMeasurement != null)
            {
                string HoodSum = FormatGaugeString(this.HoodSummaryMeasurement.RawAverageValue, this.HoodSummaryMeasurement.Type, GetUnitByModelLocationMode(currentModel, DoorLocation.HOOD), false, this.HoodSummaryMeasurement.Radius);
                output[0] += "Hood : " + HoodSum + " ";
            }
            if (CurrentModel.IsTrunkEnabled && TrunkSummaryMeasurement != null)
            {
                string TrunkSum = FormatGaugeString(this.TrunkSummaryMeasurement.RawAverageValue, this.TrunkSummaryMeasurement.Type, GetUnitByModelLocationMode(currentModel, DoorLocation.BACK), false, this.TrunkSummaryMeasurement.Radius);
                output[0] += "Trunk : " + TrunkSum + " ";
            }
            // This text is added only when all six locations are disabled. Enabled locations that
            // have no summary simply leave the line holding just the timestamp.
            if (!CurrentModel.IsLHFREnabled && !CurrentModel.IsLHRREnabled && !CurrentModel.IsRHFREnabled && !CurrentModel.IsRHRREnabled && !CurrentModel.IsHoodEnabled && !CurrentModel.IsTrunkEnabled)
            {
                output[0] += "No enabled doors found";
            }

            // Each call appends one line, so the daily file builds up a history of cycles.
            File.AppendAllLines(filePath, output);
        }

        /// <summary>
        /// exports the FIS telegram of the vehicle to a backup file and uploads it to the FIS server
        /// </summary>
        /// <param name="measurements"></param>
        /// <param name="currentModel"></param>
        private void ExportFIS(List<Measurement> measurements, Model currentModel)
        {
            // Stops without a telegram when there is no location or vehicle, or when the VIN is
            // the string of seventeen zeros.
            if (CurrentLocation == null) return;
            if (CurrentLocation.Vehicle == null) return;
            if (CurrentLocation.Vehicle.Vin == "00000000000000000") return;
            if (!Directory.Exists(ExportBasePath + @"FISBackup\"))
            {
                Directory.CreateDirectory(ExportBasePath + @"FISBackup\");
            }

            // The same VIN-based name serves as the backup file name and as the file name on the
            // FTP server.
            string path = CurrentLocation.Vehicle.Vin + ".txt";
            string backUpPath = ExportBasePath + @"FISBackup\" + path;
            if (!File.Exists(backUpPath))
            {
                try
                {
                    File.Create(backUpPath).Close();
                }
                catch
                {
                    // If the backup file cannot be created, the export ends here without writing a
                    // telegram and without uploading.
                    return;
                }
            }
            string[] output = new string[1];
            output[0] = "<1100 ";
            //FILE CONFIG 
            if (CurrentLocation.Vehicle.Vin != null)
            {
                output[0] += "/VIN=" + CurrentLocation.Vehicle.Vin;
            }
            else
            {
                // A null VIN is written as null~NULL, the same marker used for locations that have
                // no summary.
                output[0] += "/VIN=null~NULL";
            }
            //Left Front Door
            string LHFRsum = this.LHFRSummaryMeasurement != null ? FormatGaugeString(this.LHFRSummaryMeasurement.RawAverageValue, this.LHFRSummaryMeasurement.Type, GetUnitByModelLocationMode(currentModel, DoorLocation.LHFR), false, this.LHFRSummaryMeasurement.Radius) : null;

            //Left Rear Door
            string LHRRsum = this.LHRRSummaryMeasurement != null ? FormatGaugeString(this.LHRRSummaryMeasurement.RawAverageValue, this.LHRRSummaryMeasurement.Type, GetUnitByModelLocationMode(currentModel, DoorLocation.LHRR), false, this.LHRRSummaryMeasurement.Radius) : null;

            //Right Front Door
            string RHFRsum = this.RHFRSummaryMeasurement != null ? FormatGaugeString(this.RHFRSummaryMeasurement.RawAverageValue, this.RHFRSummaryMeasurement.Type, GetUnitByModelLocationMode(currentModel, DoorLocation.RHFR), false, this.RHFRSummaryMeasurement.Radius) : null;

            //Right Rear Door
            string RHRRsum = this.RHRRSummaryMeasurement != null ? FormatGaugeString(this.RHRRSummaryMeasurement.RawAverageValue, this.RHRRSummaryMeasurement.Type, GetUnitByModelLocationMode(currentModel, DoorLocation.RHRR), false, this.RHRRSummaryMeasurement.Radius) : null;

            //Hood
            string HoodSum = this.HoodSummaryMeasurement != null ? FormatGaugeString(this.HoodSummaryMeasurement.RawAverageValue, this.HoodSummaryMeasurement.Type, GetUnitByModelLocationMode(currentModel, DoorLocation.HOOD), false, this.HoodSummaryMeasurement.Radius) : null;

            //Trunk
            string TrunkSum = this.TrunkSummaryMeasurement != null ? FormatGaugeString(this.TrunkSummaryMeasurement.RawAverageValue, this.TrunkSummaryMeasurement.Type, GetUnitByModelLocationMode(currentModel, DoorLocation.BACK), false, this.TrunkSummaryMeasurement.Radius) : null;

            // The result is one line of the form <1100 /VIN=v /FRLH_Door=a /RRLH_Door=b
            // /FRRH_Door=c /RRRH_Door=d /BACK_Door=e>. A field gets null~NULL when its summary is
            // missing, and unlike QDA the model's enabled flags are not consulted.
            output[0] += " /FRLH_Door=" + (LHFRSummaryMeasurement != null ? LHFRsum : "null~NULL") + 
                        " /RRLH_Door=" + (LHRRSummaryMeasurement != null ? LHRRsum : "null~NULL") + 
                        " /FRRH_Door=" + (RHFRSummaryMeasurement != null ? RHFRsum : "null~NULL") + 
                        " /RRRH_Door=" + (RHRRSummaryMeasurement != null ? RHRRsum : "null~NULL") + 
                        " /BACK_Door=" + (TrunkSummaryMeasurement != null ? TrunkSum : "null~NULL") + 
                        ">";
            //BACKUP FILE WRITE
            if (File.Exists(backUpPath))
            {
                // Deleting before writing leaves the backup holding only this telegram, and that
                // file is what gets uploaded below.
                File.Delete(backUpPath);
            }
            File.WriteAllLines(backUpPath, output);

            #region FIS-FTP
            // Each setting defaults to "None". A missing URL ends the export after the backup is
            // written. A missing user name or password is only logged, and the credential is built
            // from whatever value was read.
            string url = this.PLSSettings.GetSetting<string>("FISURL", "None");
            string Username = this.PLSSettings.GetSetting<string>("FISUsername", "None");
            string Password = this.PLSSettings.GetSetting<string>("FISPassword", "None");
            if (url == "None" || string.IsNullOrWhiteSpace(url))
            {
                Console.WriteLine("FIS: Fis could not find server settings.");
                return;
            }
            if (Username == "None" || string.IsNullOrWhiteSpace(Username))
            {
                Console.WriteLine("FIS: Username wasn't found but continuing on because it might not use one.");
            }
            if (Password == "None" || string.IsNullOrWhiteSpace(Password))
            {
                Console.WriteLine("FIS: password wasn't found but continuing on because it might not use one.");
            }

            try
            {
                // The URL is normalised through Uri and the file name is appended as plain text. A
                // base path that does not end in a slash therefore runs straight into the file
                // name instead of forming a separate segment.
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(new Uri(url)?.ToString() + path));
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(Username, Password);
                // Binary mode sends the file bytes unchanged, and KeepAlive set to false closes
                // the control connection after this single upload.
                request.UsePassive = true;
                request.UseBinary = true;
                request.KeepAlive = false;

                // The backup file is streamed into the FTP request stream. The transfer is
                // confirmed by the GetResponse call that follows.
                using (FileStream fs = File.OpenRead(backUpPath))
                {
                    using (Stream stream = request.GetRequestStream())
                    {
                        fs.CopyTo(stream);
                        stream.Close();
                    }

                }
                // Closing the response releases the FTP connection; an error reply from the server
                // throws instead and is caught below.
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                if (response != null)
                    response.Close();
            }
            catch (Exception ex)
            {
                // FTP failures, including a malformed URL, are only written to the console. The
                // backup file stays on disk either way.
                Console.WriteLine("FTP Telegram could not be sent because " + ex.ToString() + ".");
            }
            #endregion FIS-FTP
        }

        /// <summary>
        /// Writes QDA\&lt;VIN&gt;.txt under ExportBasePath as semicolon-separated key;value lines:
        /// a header block, a column line and one line per location. Upper limits come from
        /// CurrentModel.UpperTolerance at the vehicle's age.
        /// </summary>
        private void ExportQDA(List<Measurement> measurements, ToleranceGroup aTolGroup)
        {
            if (CurrentLocation == null || CurrentLocation?.Vehicle == null) return;
            if (CurrentLocation.Vehicle.Vin == "00000000000000000") return;
            if (!Directory.Exists(this.ExportBasePath + @"QDA\"))
            {
                Directory.CreateDirectory(this.ExportBasePath + @"QDA\");
            }
            string vinToCheck = CurrentLocation.Vehicle.Vin;
            // A VIN containing any entry of illegalCharList skips the file creation. The user is
            // warned with a message box instead, and a worker is started to dismiss that box.
            bool contains = illegalCharList.Any(vinToCheck.Contains);
            string path = this.ExportBasePath + @"QDA\" + this.CurrentLocation?.Vehicle.Vin + ".txt";
            if (contains)
            {
                // The worker starts before the blocking Dispatcher.Invoke call. Its delayed Enter
                // keystroke can therefore close the message box while this thread is still waiting
                // on it.
                BackgroundWorker backgroundWorker1 = new BackgroundWorker();
                backgroundWorker1.DoWork += backgroundWorker1_DoWork;
                backgroundWorker1.RunWorkerAsync();
                //Invoke window to tell user there is an illegal character, and that the file wasn't saved
                Application.Current.Dispatcher.Invoke(() => {
                DevExpress.Xpf.Core.DXMessageBox.Show("Illegal Characters In VIN, QDA File Cannot Be Saved", "Input Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                });
            }
            else if (!File.Exists(path))
            {
                File.Create(path).Close();
            }

            // Copies the model's enabled flags onto this view model's properties. The output lines
            // below branch on these copies, and bindings to the properties see the same values.
            this.RHFREnabled = CurrentModel.IsRHFREnabled;
            this.LHFREnabled = CurrentModel.IsLHFREnabled;
            this.LHRREnabled = CurrentModel.IsLHRREnabled;
            this.RHRREnabled = CurrentModel.IsRHRREnabled;
            this.TrunkEnabled = CurrentModel.IsTrunkEnabled;
            this.HoodEnabled = CurrentModel.IsHoodEnabled;

            //FILE CONFIG    
            string order = "Order;" + this.CurrentModel.Custom1;
            string part = "Part;" + this.CurrentModel.Custom2;
            // The process name is the Process setting, a space, and the text after the last
            // semicolon of the part line. Custom2 "X1" gives "Part;X1", and the substring from
            // index 5 with length 2 gives "Process;DoorClosing X1" under the default setting.
            string process = "Process;" + this.PLSSettings.GetSetting<string>("Process", "DoorClosing") + " " + part.Substring(part.LastIndexOf(";") + 1, part.Length - part.LastIndexOf(";") - 1);
            string planName = "InspectionPlan;" + this.PLSSettings.GetSetting<string>("InspectionPlan", "DoorClosingDefault");
            string vin = "";
            if (CurrentLocation.Vehicle.Vin == null)
            {
                // A null VIN is replaced by seventeen question marks, so the chassis line becomes
                // six of them.
                vin = "VIN;" + "?????????????????";
            }
            else
            {
                vin = "VIN;" + CurrentLocation.Vehicle.Vin;
            }
            
            string group = "Group;" + this.PLSSettings.GetSetting<string>("Group", "Default Group");
            // The last six characters of the VIN line become the chassis; "VIN;ABC1234567" gives
            // "Chassis;234567".
            string chassis = "Chassis;" + vin.Substring(vin.Length - 6);
            // The date always uses slashes in day/month/year order through the invariant culture.
            // The time uses the 24-hour HH:mm:ss pattern under the current culture.
            string dateInformation = "Date;" + DateTime.Now.Date.ToString("dd'/'MM'/'yyyy", CultureInfo.InvariantCulture);
            string curtime = "Time;" + DateTime.Now.ToString("HH:mm:ss");
            try
            {
                // There are sixteen fixed lines. Indices 0–8 hold the header pairs, 9 the column
                // names, and 10–15 the locations in the order FRRH, LHFR, LHRR, RHRR, HOOD,
                // TRUNK_LID.
                string[] output = new string[16];
                output[0] = order;
                output[1] = part;
                output[2] = process;
                output[3] = planName;
                output[4] = vin;
                output[5] = group;
                output[6] = chassis;
                output[7] = dateInformation;
                output[8] = curtime;
                output[9] = "Characteristic;LSL;Nom;USL;Value";
                if (RHFREnabled)
                {
                    string RHFRVal = null;
                    if (this.RHFRSummaryMeasurement != null)
                    {
                        RHFRVal = FormatGaugeString(this.RHFRSummaryMeasurement.RawAverageValue, this.RHFRSummaryMeasurement.Type,
                        GetUnitByModelLocationMode(this.RHFRSummaryMeasurement.Model, DoorLocation.RHFR), false, this.RHFRSummaryMeasurement.Radius);
                    }
                    // For an enabled location, LSL and Nom are NULL, USL is the model's upper
                    // tolerance at the vehicle's age, and Value is the formatted summary or NULL.
                    // The unit comes from the summary measurement's own Model, not from
                    // CurrentModel.
                    output[10] = "FRRH_Door;NULL;NULL;" + this.CurrentModel.UpperTolerance(DoorLocation.RHFR, this.CurrentLocation.Vehicle.Age) + ";" + (this.RHFRSummaryMeasurement != null ? RHFRVal : "NULL");
                }
                else
                {
                    // A disabled location still gets its line, with NULL in all four columns, so
                    // the line count and order stay fixed.
                    output[10] = "FRRH_Door;NULL;NULL;NULL;NULL";
                }
                if (LHFREnabled)
                {
                    string LHFRVal = null;
                    if (this.LHFRSummaryMeasurement != null)
                        LHFRVal = FormatGaugeString(this.LHFRSummaryMeasurement.RawAverageValue, this.LHFRSummaryMeasurement.Type,
                            GetUnitByModelLocationMode(this.LHFRSummaryMeasurement.Model, DoorLocation.LHFR), false, this.LHFRSummaryMeasurement.Radius);
                    output[11] = "LHFR_Door;NULL;NULL;" + this.CurrentModel.UpperTolerance(DoorLocation.LHFR, this.CurrentLocation.Vehicle.Age) + ";" + (this.LHFRSummaryMeasurement != null ? LHFRVal : "NULL");
                }
                else
                {
                    output[11] = "LHFR_Door;NULL;NULL;NULL;NULL";
                }
                if (LHRREnabled)
                {
                    string LHRRVal = null;
                    if (this.LHRRSummaryMeasurement != null)
                        LHRRVal = FormatGaugeString(this.LHRRSummaryMeasurement.RawAverageValue, this.LHRRSummaryMeasurement.Type,
                            GetUnitByModelLocationMode(this.LHRRSummaryMeasurement.Model, DoorLocation.LHRR), false, this.LHRRSummaryMeasurement.Radius);
                    output[12] = "LHRR_Door;NULL;NULL;" + this.CurrentModel.UpperTolerance(DoorLocation.LHRR, this.CurrentLocation.Vehicle.Age) + ";" + (this.LHRRSummaryMeasurement != null ? LHRRVal : "NULL");
                }
                else
                {
                    output[12] = "LHRR_Door;NULL;NULL;NULL;NULL";
                }
                if (RHRREnabled)
                {
                    string RHRRVal = null;
                    if (this.RHRRSummaryMeasurement != null)
                        RHRRVal = FormatGaugeString(this.RHRRSummaryMeasurement.RawAverageValue, this.RHRRSummaryMeasurement.Type,
                            GetUnitByModelLocationMode(this.RHRRSummaryMeasurement.Model, DoorLocation.RHRR), false, this.RHRRSummaryMeasurement.Radius);
                    output[13] = "RHRR_Door;NULL;NULL;" + this.CurrentModel.UpperTolerance(DoorLocation.RHRR, this.CurrentLocation.Vehicle.Age) + ";" + (this.RHRRSummaryMeasurement != null ? RHRRVal : "NULL");
                }
                else
                {
                    output[13] = "RHRR_Door;NULL;NULL;NULL;NULL";
                }
                if (HoodEnabled)
                {
                    string HoodVal = null;
                    if (this.HoodSummaryMeasurement != null)
                        HoodVal = FormatGaugeString(this.HoodSummaryMeasurement.RawAverageValue, this.HoodSummaryMeasurement.Type,
                            GetUnitByModelLocationMode(this.HoodSummaryMeasurement.Model, DoorLocation.HOOD), false, this.HoodSummaryMeasurement.Radius);
                    output[14] = "HOOD;NULL;NULL;" + this.CurrentModel.UpperTolerance(DoorLocation.HOOD, this.CurrentLocation.Vehicle.Age) + ";" + (this.HoodSummaryMeasurement != null ? HoodVal : "NULL");
                }
                else
                {
                    output[14] = "HOOD;NULL;NULL;NULL;NULL";
                }
                if (TrunkEnabled)
                {
                    string TrunkVal = null;
                    if (this.TrunkSummaryMeasurement != null)
                        TrunkVal = FormatGaugeString(this.TrunkSummaryMeasurement.RawAverageValue, this.TrunkSummaryMeasurement.Type,
                            GetUnitByModelLocationMode(this.TrunkSummaryMeasurement.Model, DoorLocation.BACK), false, this.TrunkSummaryMeasurement.Radius);
                    output[15] = "TRUNK_LID;NULL;NULL;" + this.CurrentModel.UpperTolerance(DoorLocation.BACK, this.CurrentLocation.Vehicle.Age) + ";" + (this.TrunkSummaryMeasurement != null ? TrunkVal : "NULL");
                }
                else
                {
                    output[15] = "TRUNK_LID;NULL;NULL;NULL;NULL";
                }

                // used to clear out values.
                File.Delete(path);

                File.WriteAllLines(path, output);
            }
            catch (Exception ex)
            {
                // Errors while building or writing are logged only. If the delete succeeded before
                // the failure, no QDA file for this VIN remains.
                Console.WriteLine("Error Printing QDA File" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Runs on a worker thread. It waits for the TimeOut setting and then presses Enter once in
        /// whichever window has focus, which closes the VIN warning box if it is still open.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            int milliseconds = 5;

            try
            {
                // TimeOut is read in seconds and converted to milliseconds, so "3" gives 3000. A
                // value Convert cannot parse lands in the catch, which uses 5000, the same as the
                // default "5".
                milliseconds = Convert.ToInt32(this.PLSSettings.GetSetting<string>("TimeOut", "5"));
                milliseconds *= 1000;
            }
            catch
            {
                milliseconds = 5000;
            }
            // Thread.Sleep blocks only the worker thread, so the UI stays responsive while the
            // message box waits.
            Thread.Sleep(milliseconds);
            // SendWait returns only after the keystroke has been processed by the window receiving
            // it.
            System.Windows.Forms.SendKeys.SendWait("{Enter}");
        }

        #endregion Methods
    }
}
