/*
 * Client-specific exporter that, when door results are exported, writes two timestamped text files
 * for the current VIN under Public Documents. One is a semicolon-separated QDA sheet with header
 * lines, then limits and a value for each door the current model enables. The other is a
 * single-line Inspect record listing all five doors. Both writers read the VIN, model and per-door
 * summary measurements from mainViewModel. That field must therefore be set, which the
 * parameterless constructor does not do, and must hold a current location and model before
 * ExportDoor runs. The remaining hooks are empty or return the same as the base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using PLS.ViewModels;

namespace PLS.Data
{
    public class DrabetixMexicoCA : ClientAction
    {
        /// <summary>
        /// Field initializers run on construction, so Application.Current must already be the App
        /// instance; its StartupParam names the folder between the fixed root and the QDA or
        /// Inspect subfolder.
        /// </summary>
        private readonly string ExportQDABasePath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + ((App)System.Windows.Application.Current).StartupParam + "\\QDA\\";
        private readonly string ExportInspectBasePath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + ((App)System.Windows.Application.Current).StartupParam + "\\Inspect\\";
        public DrabetixMexicoCA(MainViewModel m)
        {
            mainViewModel = m;
        }
        public DrabetixMexicoCA()
        {

        }
        public override void SoftwareValidation()
        {
        }
        public override void ImportSpecs(string filePath)
        {
        }
        /// <summary>
        /// Returns the first model whose mask matches the VIN, or null if none does.
        /// </summary>
        public override CalvoMex.EZAnything.Data.Models.Model GetModel(string vin)
        {
            return mainViewModel.Models.FirstOrDefault(m => m.MatchesMask(vin));
        }
        /// <summary>
        /// The QDA file is written before the Inspect file; values come from mainViewModel's
        /// current location, model and summary measurements, and the Inspect writer is given
        /// CurrentModel.
        /// </summary>
        public override void ExportDoor(List<Measurement> measurements, ToleranceGroup aTolGroup)
        {
            ExportQDA(measurements, aTolGroup);
            ExportInspect(measurements, mainViewModel.CurrentModel);
        }
        private void ExportQDA(List<Measurement> measurements, ToleranceGroup aTolGroup)
        {
            // Returns before any directory or file is created when the VIN equals this literal.
            if (mainViewModel.CurrentLocation.Vehicle.Vin == "00000000000000000")
            {
                return;
            }
            if (!Directory.Exists(ExportQDABasePath))
            {
                Directory.CreateDirectory(ExportQDABasePath);
            }
            // The name is the VIN plus a timestamp to the second, so two exports for one VIN
            // within the same second reuse the same file, and WriteAllLines replaces its contents.
            string filePath = ExportQDABasePath + mainViewModel.CurrentLocation.Vehicle.Vin + "-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";
            if (!File.Exists(filePath))
            {
                File.Create(filePath).Close();
            }
            bool IsRHFRRequired = mainViewModel.CurrentModel.IsRHFREnabled;
            bool IsLHFRRequired = mainViewModel.CurrentModel.IsLHFREnabled;
            bool IsLHRRRequired = mainViewModel.CurrentModel.IsLHRREnabled;
            bool IsRHRRRequired = mainViewModel.CurrentModel.IsRHRREnabled;
            bool IsTrunkRequired = mainViewModel.CurrentModel.IsTrunkEnabled;
            // Convert.ToInt16 turns each flag into 1 or 0, so number counts the enabled doors;
            // with LH front and RH rear enabled it is 2.
            int number = Convert.ToInt16(mainViewModel.CurrentModel.IsLHFREnabled) + Convert.ToInt16(mainViewModel.CurrentModel.IsLHRREnabled) + Convert.ToInt16(mainViewModel.CurrentModel.IsRHFREnabled) + Convert.ToInt16(mainViewModel.CurrentModel.IsRHRREnabled) + Convert.ToInt16(mainViewModel.CurrentModel.IsTrunkEnabled);
            string Line1 = mainViewModel.CurrentModel.Custom1;
            string Line2 = mainViewModel.CurrentModel.Custom2;
            // The configured Process value, or its default, is followed directly by Custom2 with
            // no separator.
            string Line3 = "Process;" + (mainViewModel.PLSSettings.GetSetting<string>("Process", "DoorClosing") + Line2);
            string Line4 = "InspectionPlan;" + (mainViewModel.PLSSettings.GetSetting<string>("InspectionPlan", "DoorClosingDefault"));
            string Line5 = "Vin;" + mainViewModel.CurrentLocation.Vehicle.Vin;
            string Line6 = "Group;" + (mainViewModel.PLSSettings.GetSetting<string>("Group", "Default Group"));
            // Takes the last six characters of the VIN; a VIN shorter than six characters makes
            // Substring throw ArgumentOutOfRangeException.
            string Line7 = "Chassis;" + mainViewModel.CurrentLocation.Vehicle.Vin.Substring(mainViewModel.CurrentLocation.Vehicle.Vin.Length - 6);
            string Line8 = "Date;" + DateTime.Now.Date.ToShortDateString();
            string Line9 = "Time;" + DateTime.Now.ToShortTimeString();
            // Ten fixed header lines plus one row per enabled door, so every slot is filled; with
            // number 2 the array has 12 lines.
            string[] lines = new string[10 + number];
            lines[0] = Line1;
            lines[1] = Line2;
            lines[2] = Line3;
            lines[3] = Line4;
            lines[4] = Line5;
            lines[5] = Line6;
            lines[6] = Line7;
            lines[7] = Line8;
            lines[8] = Line9;
            // Each door row below follows this column order: the lower tolerance goes in LSL, the
            // upper warning in Nom, the upper tolerance in USL, and the raw average in Value.
            lines[9] = "Characteristic;LSL;Nom;USL;Value";
            if (IsRHFRRequired)
            {
                // RH front always takes index 10 when enabled; a missing summary measurement
                // writes the text NULL in the Value column.
                lines[10] = "FRRH_Door;" + mainViewModel.CurrentModel.LowerTolerance(DoorLocation.RHFR, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + mainViewModel.CurrentModel.UpperWarning(DoorLocation.RHFR, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + mainViewModel.CurrentModel.UpperTolerance(DoorLocation.RHFR, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + ((mainViewModel.RHFRSummaryMeasurement == null) ? "NULL" : mainViewModel.RHFRSummaryMeasurement?.RawAverageValue.ToString());
            }
            if (IsLHFRRequired)
            {
                // Each row's index is 10 plus the number of enabled doors before it, in the order
                // RH front, LH front, LH rear, RH rear, trunk. With only LH front and RH rear
                // enabled, LH front goes to 10 and RH rear to 11.
                lines[10 + Convert.ToInt16(IsRHFRRequired)] = "FRLH_Door;" + mainViewModel.CurrentModel.LowerTolerance(DoorLocation.LHFR, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + mainViewModel.CurrentModel.UpperWarning(DoorLocation.LHFR, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + mainViewModel.CurrentModel.UpperTolerance(DoorLocation.LHFR, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + ((mainViewModel.LHFRSummaryMeasurement == null) ? "NULL" : mainViewModel.LHFRSummaryMeasurement?.RawAverageValue.ToString());
            }
            if (IsLHRRRequired)
            {
                lines[10 + Convert.ToInt16(IsLHFRRequired) + Convert.ToInt16(IsRHFRRequired)] = "RRLH_Door;" + mainViewModel.CurrentModel.LowerTolerance(DoorLocation.LHRR, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + mainViewModel.CurrentModel.UpperWarning(DoorLocation.LHRR, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + mainViewModel.CurrentModel.UpperTolerance(DoorLocation.LHRR, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + ((mainViewModel.LHRRSummaryMeasurement == null) ? "NULL" : mainViewModel.LHRRSummaryMeasurement?.RawAverageValue.ToString());
            }
            if (IsRHRRRequired)
            {
                lines[10 + Convert.ToInt16(IsLHFRRequired) + Convert.ToInt16(IsRHFRRequired) + Convert.ToInt16(IsLHRRRequired)] = "RRRH_Door;" + mainViewModel.CurrentModel.LowerTolerance(DoorLocation.RHRR, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + mainViewModel.CurrentModel.UpperWarning(DoorLocation.RHRR, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + mainViewModel.CurrentModel.UpperTolerance(DoorLocation.RHRR, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + ((mainViewModel.RHRRSummaryMeasurement == null) ? "NULL" : mainViewModel.RHRRSummaryMeasurement?.RawAverageValue.ToString());
            }
            if (IsTrunkRequired)
            {
                // The trunk row uses DoorLocation.R for its limits and comes last, after every
                // other enabled door.
                lines[10 + Convert.ToInt16(IsLHFRRequired) + Convert.ToInt16(IsRHFRRequired) + Convert.ToInt16(IsLHRRRequired) + Convert.ToInt16(IsRHRRRequired)] = "BACK_Door;" + mainViewModel.CurrentModel.LowerTolerance(DoorLocation.R, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + mainViewModel.CurrentModel.UpperWarning(DoorLocation.R, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + mainViewModel.CurrentModel.UpperTolerance(DoorLocation.R, mainViewModel.CurrentLocation.Vehicle.Age).ToString() + ";"
                    + ((mainViewModel.TrunkSummaryMeasurement == null) ? "NULL" : mainViewModel.TrunkSummaryMeasurement?.RawAverageValue.ToString());
            }
            // WriteAllLines overwrites the empty file created above with the header and door rows.
            File.WriteAllLines(filePath, lines);
        }
        /// <summary>
        /// Builds one line shaped like &lt;1100 /VIN=... /FRLH_Door=... /RRLH_Door=...
        /// /FRRH_Door=... /RRRH_Door=... /BACK_Door=...&gt;. All five doors are written whether or
        /// not the model enables them, and a missing summary appears as null~NULL.
        /// </summary>
        private void ExportInspect(List<Measurement> measurements, CalvoMex.EZAnything.Data.Models.Model aModel)
        {
            if (mainViewModel.CurrentLocation.Vehicle.Vin == "00000000000000000")
            {
                return;
            }
            if (!Directory.Exists(ExportInspectBasePath))
            {
                Directory.CreateDirectory(ExportInspectBasePath);
            }
            string filePath = ExportInspectBasePath + mainViewModel.CurrentLocation.Vehicle.Vin + "-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";
            if (!File.Exists(filePath))
            {
                File.Create(filePath).Close();
            }
            string[] lines = new string[1];
            lines[0] = "<1100 ";
            // A null VIN is written as null~NULL, the same marker used for missing door values.
            if (mainViewModel.CurrentLocation.Vehicle.Vin != null)
            {
                lines[0] += "/VIN=" + mainViewModel.CurrentLocation.Vehicle.Vin;
            }
            else
            {
                lines[0] += "/VIN=null~NULL";
            }
            lines[0] += " /FRLH_Door=" + ((mainViewModel.LHFRSummaryMeasurement == null) ? "null~NULL" : mainViewModel.LHFRSummaryMeasurement?.RawAverageValue.ToString())
                + " /RRLH_Door=" + ((mainViewModel.LHRRSummaryMeasurement == null) ? "null~NULL" : mainViewModel.LHRRSummaryMeasurement?.RawAverageValue.ToString())
                + " /FRRH_Door=" + ((mainViewModel.RHFRSummaryMeasurement == null) ? "null~NULL" : mainViewModel.RHFRSummaryMeasurement?.RawAverageValue.ToString())
                + " /RRRH_Door=" + ((mainViewModel.RHRRSummaryMeasurement == null) ? "null~NULL" : mainViewModel.RHRRSummaryMeasurement?.RawAverageValue.ToString())
                + " /BACK_Door=" + ((mainViewModel.TrunkSummaryMeasurement == null) ? "null~NULL" : mainViewModel.TrunkSummaryMeasurement?.RawAverageValue.ToString())
                + ">";
            File.WriteAllLines(filePath, lines);
        }
        public override void ExportVehicleMeasurements(List<Measurement> measurements, CalvoMex.EZAnything.Data.Models.Model aModel)
        {

        }
        /// <summary>
        /// Returns a new, unpopulated Vehicle.
        /// </summary>
        public override CalvoMex.EZAnything.Data.Models.Vehicle GetVehicle()
        {
            return new Vehicle();
        }
    }
}
