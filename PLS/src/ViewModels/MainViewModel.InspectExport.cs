/*
 * Writes per-vehicle inspection results to a text file and sends gap results to a database stored
 * procedure; it also supplies a fallback model, VIN normalising and the view model's UI events.
 * ExportInspect fills a configurable template by replacing each DBHeaders token that it contains.
 * Each token first gets a vehicle property read by reflection, then is overridden by a formatted
 * value from the flattened list that CreatePLSMeasFromSummaryMeas builds, and
 * GetLocationFromDBHeader picks the door from the token text. ExportVehicleMeasurements packs all
 * gap results into one string parameter. The Fire and On methods raise the class's events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using CalvoMex.EZAnything;
using CalvoMex.Debugging;
using DevExpress.Xpf.Core;
using PLS.PLSSettings;
using PLS.ViewModels;
using PLS.Data;
using PLS.Data.Events;
using CalvoMex.MVVM;
using CalvoMex.EZAnything.Data.Models;

using CalvoMex.EZAnything.Data.Interfaces;



namespace PLS.ViewModels
{
    public partial class MainViewModel : BindableBase
    {
        #region  Database Stuff

        /// <summary>
        /// Builds one text file per vehicle, named after its VIN, under the Inspect folder of
        /// ExportBasePath. Any existing file with that name is replaced. The measurements parameter
        /// is not read here; values come from CreatePLSMeasFromSummaryMeas instead.
        /// </summary>
        private void ExportInspect(List<Measurement> measurements, Model aModel)
        {
            if (CurrentLocation == null || CurrentLocation.Vehicle == null)
            {
                return;
            }

            // No file is written for a vehicle whose VIN equals this all-zero string.
            if (CurrentLocation.Vehicle.Vin == "00000000000000000")
            {
                return;
            }

            Char[] invalidFileCharacters = Path.GetInvalidFileNameChars();
            bool containsOnlyLegalCharacters = true;
            // The VIN becomes the file name, so any character that Path.GetInvalidFileNameChars
            // reports stops the export; the loop keeps scanning after the first hit, but the
            // result is the same.
            foreach (char c in CurrentLocation.Vehicle.Vin)
            {
                if (invalidFileCharacters.Contains(c))
                {
                    containsOnlyLegalCharacters = false;
                }
            }

            if (!containsOnlyLegalCharacters)
            {
                Console.WriteLine(
                    "ERROR : Invalid character detected in vin, unable to export Inspect file   VIN = " +
                    CurrentLocation.Vehicle.Vin);
                return;
            }

            if (!Directory.Exists(ExportBasePath + "Inspect\\"))
            {
                Directory.CreateDirectory(ExportBasePath + "Inspect\\\\");
            }

            string FileName = "";
            // The template comes from the InspFormatString setting; the literal is only the
            // default. Tokens are delimited by $$, and only tokens also present in DBHeaders are
            // replaced, so others stay in the output as written.
            var outputstring =
                PLSSettings.GetSetting<string>("InspFormatString",
                    @"<2100 /VIN=$$Vin$$ /FRLH_Door=$$LHFRAverage$$ $$LHFREval$$ /RRLH_Door=$$LHRRAverage$$ $$LHRREval$$ /FRRH_Door=$$RHFRAverage$$ $$RHFREval$$ /RRRH_Door=$$RHRRAverage$$ $$RHRREval$$ /BACK_Door=$$TrunkAverage$$ $$TrunkEval$$>");
            var measToInspect = CreatePLSMeasFromSummaryMeas();
            // The order of DBHeaders decides the replacement order; each Replace swaps every
            // occurrence of that token in the current string.
            foreach (var head in DBHeaders)
            {
                if (outputstring.Contains(head))
                {
                    String value = "";
                    try
                    {
                        // The token minus its $ signs is used as a Vehicle property name. A
                        // missing property makes GetProperty return null, the chained call throws,
                        // and the value falls back to "N/A".
                        value = GetPropValue(CurrentLocation.Vehicle, head.Replace("$", "")).ToString();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                        value = "N/A";
                    }

                    CalvoMex.EZAnything.Data.DoorLocation location = GetLocationFromDBHeader(head);
                    // Only summary rows of measurement type 6 at the token's door are used. If
                    // none matches, meas is null and the blocks below throw inside their try, so
                    // the reflected or "N/A" value stays.
                    PLSMeasurements meas =
                        measToInspect.FirstOrDefault(mea =>
                            mea.DoorLocation == location && mea.PLSMeasurementType == 6);
                    // A token can match more than one of these checks; each later match overwrites
                    // value, so the Average block wins over the two before it.
                    if (head.Contains("LowestClosed"))
                    {
                        try
                        {
                            var number = meas.LowestClosed;
                            value = FormatGaugeString(number,
                                ConvertToMeasurementType((CalvoMex.EZAnything.Data.PLSMeasurementType)meas.PLSMeasurementType),
                                GetUnitByModelLocationMode(aModel, location), false, meas.Radius);

                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.ToString());
                        }
                    }

                    if (head.Contains("HighestNotClosed"))
                    {
                        try
                        {
                            var number = meas.HighestNotClosed;
                            value = FormatGaugeString(number,
                                ConvertToMeasurementType((CalvoMex.EZAnything.Data.PLSMeasurementType)meas.PLSMeasurementType),
                                GetUnitByModelLocationMode(aModel, location), false, meas.Radius);
                            ;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.ToString());
                        }
                    }

                    if (head.Contains("Average"))
                    {
                        try
                        {
                            var number = meas.RawAverageValue;
                            value = FormatGaugeString(number,
                                ConvertToMeasurementType((CalvoMex.EZAnything.Data.PLSMeasurementType)meas.PLSMeasurementType),
                                GetUnitByModelLocationMode(aModel, location), false, meas.Radius);
                            ;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.ToString());
                        }
                    }

                    // LedState tokens are not formatted as numbers; the text gathered so far
                    // (normally the reflected property) is mapped to a pass, warning, fail or null
                    // word.
                    if (head.Contains("LedState"))
                    {
                        value = EvalToInspectStringConverter(value);
                    }

                    outputstring = outputstring.Replace(head, value);
                }
            }

            // If the old file cannot be deleted, the export stops quietly; the write below sits
            // outside any try, so a failure there reaches the caller.
            try
            {
                FileName = ExportBasePath + "Inspect\\" + CurrentLocation.Vehicle.Vin + ".txt";

                if (File.Exists(FileName))
                {
                    File.Delete(FileName);
                }
            }
            catch
            {
                return;
            }

            File.WriteAllText(FileName, outputstring);
        }

        /// <summary>
        /// Matches door codes by substring in a fixed order, for example "$$RHRRAverage$$" gives
        /// RHRR. A token naming none of the six doors yields the enum value 0.
        /// </summary>
        public static CalvoMex.EZAnything.Data.DoorLocation GetLocationFromDBHeader(string header)
        {
            CalvoMex.EZAnything.Data.DoorLocation aLocation;
            if (header.Contains("LHFR"))
            {
                aLocation = CalvoMex.EZAnything.Data.DoorLocation.LHFR;
            }
            else if (header.Contains("LHRR"))
            {
                aLocation = CalvoMex.EZAnything.Data.DoorLocation.LHRR;
            }
            else if (header.Contains("RHFR"))
            {
                aLocation = CalvoMex.EZAnything.Data.DoorLocation.RHFR;
            }
            else if (header.Contains("RHRR"))
            {
                aLocation = CalvoMex.EZAnything.Data.DoorLocation.RHRR;
            }
            else if (header.Contains("Hood"))
            {
                aLocation = CalvoMex.EZAnything.Data.DoorLocation.Hood;
            }
            else if (header.Contains("Trunk"))
            {
                aLocation = CalvoMex.EZAnything.Data.DoorLocation.Trunk;
            }
            else
            {
                aLocation = 0;
            }

            return aLocation;
        }

        /// <summary>
        /// Reads a public property by name through reflection; a null property value is returned as
        /// the string "N/A" instead of null, so callers can call ToString on it. A name with no
        /// such property makes the lookup throw.
        /// </summary>
        public static object GetPropValue(object src, string propName)
        {
            if (src.GetType().GetProperty(propName).GetValue(src, null) == null)
            {
                return "N/A";
            }

            return src.GetType().GetProperty(propName).GetValue(src, null);
        }

        /// <summary>
        /// Turns an LED state code into the configured inspection word: "1" pass (default "OK"),
        /// "2" warning (default also "OK"), "3" fail (default "NOG"). "0" and any other text give
        /// the null word (default "NULL").
        /// </summary>
        public string EvalToInspectStringConverter(string value)
        {
            var ok = PLSSettings.GetSetting<string>("InspPassString", "OK");
            var noGood = PLSSettings.GetSetting<string>("InspFailString", "NOG");
            var warning = PLSSettings.GetSetting<string>("InspWarningString", "OK");

            var nullString = PLSSettings.GetSetting<string>("InspNullString", "NULL");

            var returnValue = "";

            switch (value)
            {
                case "0":
                    returnValue = nullString;
                    break;
                case "1":
                    returnValue = ok;
                    break;
                case "2":
                    returnValue = warning;
                    break;
                case "3":
                    returnValue = noGood;
                    break;
                default:
                    returnValue = nullString;
                    break;
            }

            return returnValue;
        }


        /// <summary>
        /// Flattens every list in UniqueMeasurementToPLSMeasurements into one list, keeping
        /// dictionary order and then list order; an error while adding queues a message for the
        /// user instead of stopping.
        /// </summary>
        public List<PLSMeasurements> CreatePLSMeasFromSummaryMeas()
        {
            var measurements = new List<PLSMeasurements>();
            foreach (var keyValuePair in UniqueMeasurementToPLSMeasurements)
            {
                foreach (var value in keyValuePair.Value)
                {
                    try
                    {
                        measurements.Add(value);
                    }
                    catch (Exception)
                    {
                        messagesToShowUser.Push("Error Saving Inspect");
                    }
                }
            }

            return measurements;
        }


        /// <summary>
        /// Runs only when Outputs contains "Server". It sends one record of the form
        /// VIN,door,average,verdict; repeated per gap measurement, for example "V1,LHFR,0.7,NG;"
        /// when 0.7 is above an upper tolerance of 0.5.
        /// </summary>
        public void ExportVehicleMeasurements(List<Measurement> measurements, Model aModel)
        {
            if (this.Outputs.Contains("Server"))
            {
                // All returns true for an empty list as well as an all-null one, so both end the
                // export here; the remaining nulls are then removed from the caller's list in
                // place.
                if (measurements.All(m => m == null)) return;
                measurements.RemoveAll(m => m == null);
                if (aModel == null)
                {
                    // With no model given, the model is looked up from the trimmed last VIN.
                    aModel = GetModel(this.lastVin.Trim());
                }

                string data = "";
                data += this.lastVin + ",";
                try
                {
                    measurements.ForEach(m =>
                    {
                        if (m == null) return;
                        if (!m.IsGapMeasurement) return;
                        data += m.Model.DoorDisplayName(m.Location.Door);
                        data += "," + m.RawAverageValue + ",";
                        // A value equal to the upper tolerance counts as OK; only values strictly
                        // above it get NG. Non-gap measurements add nothing to the record.
                        if (m.RawAverageValue > aModel.UpperTolerance(m.Location.Door, lastAge))
                        {
                            data += "NG";
                        }
                        else
                        {
                            data += "OK";
                        }

                        data += ";";
                    });
                }
                catch
                {
                    // If building the record fails part-way, the whole string is cleared and the
                    // procedure is still called with an empty payload.
                    data = "";
                }

                SqlCommand command = new SqlCommand();
                command.Parameters.Add(new SqlParameter()
                {
                    Direction = ParameterDirection.Input,
                    ParameterName = "data",
                    Value = data,
                    DbType = DbType.String,
                    // -1 sends the whole payload, however many measurements it holds.
                    Size = -1
                });
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "dbo.custom_EZ_Speed";
                // The using declaration disposes the connection when the method returns, after the
                // command has run.
                using var connection = GetDatabaseCon();
                command.Connection = connection;
                // The procedure is only called if GetDatabaseCon hands back an already open
                // connection; otherwise nothing is logged or sent. Database errors are reported
                // through OnError, not thrown.
                if (command.Connection.State == ConnectionState.Open)
                {
                    UltimateSupremeOverlordLogger.Log(data, "Exports");
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        OnError(this,
                            new CalvoMex.EZAnything.ErrorEventArgs(ex.Message, "Database Error",
                                "Export Vehicle", ex));
                    }
                }
            }
        }

        /// <summary>
        /// Removes spaces, then forces the VIN to targetLength; null becomes empty first. With the
        /// default 17, a 20-character input keeps its last 17 characters, or its first 17 when
        /// fromEnd is false, and "ABC" becomes fourteen zeros followed by "ABC" (or "ABC" then
        /// zeros when fromEnd is false).
        /// </summary>
        public string HandleVin(string aVin, int targetLength = 17, bool fromEnd = true)
        {
            aVin = aVin?.Replace(" ", "") ?? string.Empty;
            if (aVin.Length > targetLength)
            {
                if (!fromEnd)
                {
                    return aVin.Substring(0, targetLength);
                }

                return aVin.Substring(aVin.Length - targetLength);
            }

            if (!fromEnd)
            {
                return aVin.PadRight(targetLength, '0');
            }

            return aVin.PadLeft(targetLength, '0');
        }

        //End Database Stuff

        #endregion

        #region Default Model Unknown

        private Model UnknownModel()
        {
            // Builds a fallback model in which only the four side doors are enabled and no
            // windows, with display names set to the door codes.
            var unknown = new Model();
            unknown.Id = "Unknown";
            unknown.DisplayName = "UNKNOWN MODEL";
            unknown.VehicleImage = new BitmapImage(new Uri("pack://application:,,,/resources/UnknownVehicle.png"));
            unknown.VehicleImageString = "pack://application:,,,/resources/UnknownVehicle.png";
            unknown.IsLHFREnabled = true;
            unknown.IsLHRREnabled = true;
            unknown.IsRHFREnabled = true;
            unknown.IsRHRREnabled = true;
            unknown.IsTrunkEnabled = false;
            unknown.IsHoodEnabled = false;
            unknown.IsLHFRWindowEnabled = false;
            unknown.IsLHRRWindowEnabled = false;
            unknown.IsRHFRWindowEnabled = false;
            unknown.IsRHRRWindowEnabled = false;
            unknown.IsHoodWindowEnabled = false;
            unknown.IsTrunkWindowEnabled = false;
            // One ToleranceGroup instance is shared by all six locations, so changing its
            // tolerances later changes them for every door. The upper tolerance sits under key 0
            // and depends on the current Units setting.
            var unknownToleranceGroup = new ToleranceGroup();
            switch (Units)
            {
                case CalvoMex.EZAnything.Data.UnitsOfMeasurement_Legacy.Millimeters:
                    unknownToleranceGroup.UpperTolerances = new Dictionary<int, double> { { 0, 0.5 } };
                    break;
                case CalvoMex.EZAnything.Data.UnitsOfMeasurement_Legacy.Inches:
                    unknownToleranceGroup.UpperTolerances = new Dictionary<int, double> { { 0, 1.64 } };
                    break;
                case CalvoMex.EZAnything.Data.UnitsOfMeasurement_Legacy.SpeedShim:
                    unknownToleranceGroup.UpperTolerances = new Dictionary<int, double> { { 0, 1.6 } };
                    break;
                default:
                    unknownToleranceGroup.UpperTolerances = new Dictionary<int, double> { { 0, 500 } };
                    break;
            }

            unknown.LHFRToleranceGroup = unknownToleranceGroup;
            unknown.LHRRToleranceGroup = unknownToleranceGroup;
            unknown.RHFRToleranceGroup = unknownToleranceGroup;
            unknown.RHRRToleranceGroup = unknownToleranceGroup;
            unknown.TrunkToleranceGroup = unknownToleranceGroup;
            unknown.HoodToleranceGroup = unknownToleranceGroup;
            unknown.HoodDisplayName = "Hood";
            unknown.LHFRDisplayName = "LHFR";
            unknown.LHRRDisplayName = "LHRR";
            unknown.RHFRDisplayName = "RHFR";
            unknown.RHRRDisplayName = "RHRR";
            unknown.TrunkDisplayName = "Trunk";
            unknown.HoodDisplayName = "Hood";
            // The Device setting, default "Speed", picks the mode for every door: Speed for
            // "Speed", Gap for "SpeedPod", and Flush for any other value.
            var unknownDevice = PLSSettings.GetSetting("Device", "Speed");
            if (unknownDevice == "Speed")
            {
                unknown.HoodMode = CalvoMex.EZAnything.Data.DoorMode.Speed;
                unknown.LHFRMode = CalvoMex.EZAnything.Data.DoorMode.Speed;
                unknown.LHRRMode = CalvoMex.EZAnything.Data.DoorMode.Speed;
                unknown.RHFRMode = CalvoMex.EZAnything.Data.DoorMode.Speed;
                unknown.RHRRMode = CalvoMex.EZAnything.Data.DoorMode.Speed;
                unknown.TrunkMode = CalvoMex.EZAnything.Data.DoorMode.Speed;
            }
            else if (unknownDevice == "SpeedPod")
            {
                unknown.HoodMode = CalvoMex.EZAnything.Data.DoorMode.Gap;
                unknown.LHFRMode = CalvoMex.EZAnything.Data.DoorMode.Gap;
                unknown.LHRRMode = CalvoMex.EZAnything.Data.DoorMode.Gap;
                unknown.RHFRMode = CalvoMex.EZAnything.Data.DoorMode.Gap;
                unknown.RHRRMode = CalvoMex.EZAnything.Data.DoorMode.Gap;
                unknown.TrunkMode = CalvoMex.EZAnything.Data.DoorMode.Gap;
            }
            else
            {
                unknown.HoodMode = CalvoMex.EZAnything.Data.DoorMode.Flush;
                unknown.LHRRMode = CalvoMex.EZAnything.Data.DoorMode.Flush;
                unknown.LHFRMode = CalvoMex.EZAnything.Data.DoorMode.Flush;
                unknown.RHFRMode = CalvoMex.EZAnything.Data.DoorMode.Flush;
                unknown.RHRRMode = CalvoMex.EZAnything.Data.DoorMode.Flush;
                unknown.TrunkMode = CalvoMex.EZAnything.Data.DoorMode.Flush;
            }

            return unknown;
        }

        #endregion



        #region Model Sequence Change Events

        /// <summary>
        /// Lists the six door locations in a fixed order: the four side doors, then trunk, then
        /// hood.
        /// </summary>
        private static readonly CalvoMex.EZAnything.Data.DoorLocation[] LegacyDoorSequence =
        {
            CalvoMex.EZAnything.Data.DoorLocation.LHFR, CalvoMex.EZAnything.Data.DoorLocation.LHRR,
            CalvoMex.EZAnything.Data.DoorLocation.RHFR, CalvoMex.EZAnything.Data.DoorLocation.RHRR,
            CalvoMex.EZAnything.Data.DoorLocation.Trunk, CalvoMex.EZAnything.Data.DoorLocation.Hood
        };

        /// <summary>
        /// This method updates the UI if the location has changed from first time data collection to rescanning
        /// </summary>
        private void SetCurrentLocationOnUIItems()
        {
            // Each UI item gets its own try, so one failing item is logged and the rest still
            // receive the location.
            MeasurementQueryables.ForEach(i =>
            {
                try
                {
                    if (CurrentLocation != null)
                    {
                        // When the vehicle has a description but no VIN, the description is copied
                        // into the VIN before the items see the location.
                        if (CurrentLocation.Vehicle.Description != null && CurrentLocation.Vehicle.Vin == null)
                        {
                            CurrentLocation.Vehicle.Vin = CurrentLocation.Vehicle.Description;
                        }

                        i.SetCurrentLocation(this.CurrentLocation);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Exception Thrown in UI Object: " + i + "\n" + ex);
                }
            });
        }

        #endregion

        public void FireOnProgressBarChanged(ProgressUpdateEvent e)
        {
            OnProgressBarChanged(this, e);
        }

        public void FireOnExportProgressChanged(string day, string outof)
        {
            OnExportProgressChanged(this, new ExportChangedEvent(day, outof));
        }

        public void FireOnClearUI()
        {
            OnClearUI(this, new EventArgs());
        }


        #region Event Handlers



        public event EventHandler<EventArgs> UpdateUI;

        /// <summary>
        /// Each On method raises its event only if there are subscribers, so calling it with none
        /// does nothing.
        /// </summary>
        public void OnUpdateUI(object sender, EventArgs e)
        {
            UpdateUI?.Invoke(sender, e);
        }

        public event EventHandler<ExportChangedEvent> ProgressChanged;

        public void OnExportProgressChanged(object sender, ExportChangedEvent e)
        {
            ProgressChanged?.Invoke(sender, e);
        }

        public event EventHandler<ProgressUpdateEvent> ProgressBarChanged;

        public void OnProgressBarChanged(object sender, ProgressUpdateEvent e)
        {
            ProgressBarChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Raises the import progress event on the UI thread and waits for the handlers to finish;
        /// the sender argument is ignored and this object is passed instead.
        /// </summary>
        public void FireImportProgresschanged(object sender, ImportProgressChanged e)
        {
            Application.Current.Dispatcher.Invoke(delegate { OnImportProgressChanged(this, e); });
        }

        public event EventHandler<ImportProgressChanged> ImportProgressChanged;

        public void OnImportProgressChanged(object sender, ImportProgressChanged e)
        {
            ImportProgressChanged?.Invoke(sender, e);
        }


        public event EventHandler<EventArgs> ClearUI;

        public void OnClearUI(object sender, EventArgs e)
        {
            ClearUI?.Invoke(sender, e);
        }


        #endregion
    }
}
