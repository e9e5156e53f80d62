/*
 * Classifies an averaged door reading into an LED state using a model's tolerance and warning
 * limits. It also maps door locations to measurement field-name strings and back, works out each
 * door's mode and unit, and picks the newest measurement per VIN for display.
 * GetPLSMeasurements(Model) filters through GetPLSMeasurementValue. That method in turn uses
 * Convertstringtolocation and GetMeasurementTypeByMeasurementAndDoor to find the radius and
 * measurement type before converting the raw value. Strings arriving from the AIS serial listener
 * enter through OnVinAndModelReceived and are passed on to ImportFromImport.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;

using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using ClosedXML.Excel;

using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using Point = System.Windows.Point;
using CalvoMex.MVVM;

using PLS.Properties;
using PLS.PLSSettings;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Data.SqlServerCe;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Diagnostics.Eventing;

namespace PLS.ViewModels
{
    public partial class MainViewModel : BindableBase
    {
        #region Properties

        public LedState IdentifyLEDState(DoorLocation _door, double _averageValue)
        {
            // Row 0 is the default when no model or location is set; otherwise the row is the
            // largest tolerance key not above the vehicle age, e.g. keys {0, 3, 6} with age 5 give
            // row 3.
            int ageRow = 0;
            if (CurrentModel != null && CurrentLocation != null) 
            {
                ageRow = CurrentModel.LHFRToleranceGroup.UpperTolerances.Keys.ToArray().Where(m => m <= CurrentLocation.Vehicle.Age).Max();
            }
            


            // A non-positive average means there is no reading, so the door is Blank whatever the
            // model's limits are.
            if (_averageValue <= 0)
            {
                return LedState.Blank;
            }
            // Without a model there are no limits to compare against, so any positive reading
            // shows as Green_1.
            if (CurrentModel == null)
            {
                return LedState.Green_1;
            }
            // Each branch first checks the limit at row 0 to see whether that limit is set at all
            // (positive), then compares against the age row's value. The order sets precedence, so
            // a value under both lower limits is Red, not Yellow. Example with lower tolerance 10,
            // lower warning 12, upper warning 20, upper tolerance 25: 9 gives Red_1_1, 11 gives
            // Yellow_2_1, 18 gives Green_1, 22 gives Yellow_2_1 and 26 gives Red_1_1.
            if (CurrentModel.LowerTolerance(_door, 0) > 0 && _averageValue < CurrentModel.LowerTolerance(_door, ageRow))
            {
                return LedState.Red_1_1;
            }
            else if (CurrentModel.LowerWarning(_door, 0) > 0 && _averageValue < CurrentModel.LowerWarning(_door, ageRow))
            {
                return LedState.Yellow_2_1;
            }
            else if (CurrentModel.UpperWarning(_door, 0) > 0 && _averageValue <= CurrentModel.UpperWarning(_door, ageRow))
            {
                return LedState.Green_1;
            }
            else if (CurrentModel.UpperWarning(_door, 0) <= 0 && CurrentModel.UpperTolerance(_door, 0) >= 0 && _averageValue < CurrentModel.UpperTolerance(_door, ageRow))
            {
                return LedState.Green_1;
            }
            else if (CurrentModel.UpperTolerance(_door, 0) > 0 && _averageValue < CurrentModel.UpperTolerance(_door, ageRow))
            {
                return LedState.Yellow_2_1;
            }
            else if (CurrentModel.UpperTolerance(_door, 0) > 0 && _averageValue > CurrentModel.UpperTolerance(_door, ageRow))
            {
                return LedState.Red_1_1;
            }
            return LedState.Green_1;
        }

        /// <summary>
        /// Same classification as the overload above, but against the given model rather than
        /// CurrentModel. It falls back to row 0 when the location, tolerance group or its key table
        /// is missing.
        /// </summary>
        public LedState IdentifyLEDState(DoorLocation _door, double _averageValue, Model model)
        {
            int ageRow = 0;
            if (model != null)
            {
                if(CurrentLocation == null || model.LHFRToleranceGroup == null || model.LHFRToleranceGroup.UpperTolerances == null)
                {
                    ageRow = 0;
                }
                else
                {
                    ageRow = model.LHFRToleranceGroup.UpperTolerances.Keys.ToArray().Where(m => m <= CurrentLocation.Vehicle.Age).Max();
                }
            }

            if (_averageValue <= 0)
            {
                return LedState.Blank;
            }
            
            if (model == null)
            {
                return LedState.Green_1;
            }
            if (model.LowerTolerance(_door, 0) > 0 && _averageValue < model.LowerTolerance(_door, ageRow))
            {
                return LedState.Red_1_1;
            }
            else if (model.LowerWarning(_door, 0) > 0 && _averageValue < model.LowerWarning(_door, ageRow))
            {
                return LedState.Yellow_2_1;
            }
            else if (model.UpperWarning(_door, 0) > 0 && _averageValue <= model.UpperWarning(_door, ageRow))
            {
                return LedState.Green_1;
            }
            else if (model.UpperWarning(_door, 0) <= 0 && model.UpperTolerance(_door, 0) >= 0 && _averageValue < model.UpperTolerance(_door, ageRow))
            {
                return LedState.Green_1;
            }
            else if (model.UpperTolerance(_door, 0) > 0 && _averageValue < model.UpperTolerance(_door, ageRow))
            {
                return LedState.Yellow_2_1;
            }
            else if (model.UpperTolerance(_door, 0) > 0 && _averageValue > model.UpperTolerance(_door, ageRow))
            {
                return LedState.Red_1_1;
            }
            return LedState.Green_1;
        }

        #endregion Properties



        #region Functions

        /// <summary>
        /// Door values are read from the average field, so this just forwards to
        /// GetAverageValueFieldName.
        /// </summary>
        public string GetDoorValueFieldName(DoorLocation _door)
        {
            return GetAverageValueFieldName(_door);
        }

        /// <summary>
        /// DoorLocation.None and any unlisted value give an empty string, which
        /// GetPLSMeasurementValue treats as "no field" and answers with 0.
        /// </summary>
        public string GetAverageValueFieldName(DoorLocation _door)
        {
            switch (_door)
            {
                case DoorLocation.Trunk:
                    return "TrunkAverage";
                
                case DoorLocation.RearRight:
                    return "RHRRAverage";
                
                case DoorLocation.RightFront:
                    return "RHFRAverage";
                
                case DoorLocation.RearLeft:
                    return "LHRRAverage";
                
                case DoorLocation.LeftFront:
                    return "LHFRAverage";
                
                case DoorLocation.Hood:
                    return "HoodAverage";

                case DoorLocation.None:
                default:
                    return "";
            }
        }
        /// <summary>
        /// Same door-to-prefix mapping as GetAverageValueFieldName, with the LowestClosed suffix;
        /// None or unknown gives an empty string.
        /// </summary>
        public string GetLowestClosedValueFieldName(DoorLocation _door)
        {
            switch (_door)
            {
                case DoorLocation.Trunk:
                    return "TrunkLowestClosed";
                
                case DoorLocation.RearRight:
                    return "RHRRLowestClosed";
                
                case DoorLocation.RightFront:
                    return "RHFRLowestClosed";
                
                case DoorLocation.RearLeft:
                    return "LHRRLowestClosed";
                case DoorLocation.LeftFront:
                    return "LHFRLowestClosed";
                
                case DoorLocation.Hood:
                    return "HoodLowestClosed";

                case DoorLocation.None:
                default:
                    return "";
            }
        }

        /// <summary>
        /// Same door-to-prefix mapping again, with the HighestNotClosed suffix; None or unknown
        /// gives an empty string.
        /// </summary>
        public string GetHighestNotClosedValueFieldName(DoorLocation _door)
        {
            switch (_door)
            {
                case DoorLocation.Trunk:
                    return "TrunkHighestNotClosed";
               
                case DoorLocation.RearRight:
                    return "RHRRHighestNotClosed";
                
                case DoorLocation.RightFront:
                    return "RHFRHighestNotClosed";
                
                case DoorLocation.RearLeft:
                    return "LHRRHighestNotClosed";
                
                case DoorLocation.LeftFront:
                    return "LHFRHighestNotClosed";
                
                case DoorLocation.Hood:
                    return "HoodHighestNotClosed";

                case DoorLocation.None:
                default:
                    return "";
            }
        }

        /// <summary>
        /// The value always comes from RawAverageValue. The field name only decides which door's
        /// radius and measurement type are used for the conversion.
        /// </summary>
        public double GetPLSMeasurementValue(PLSMeasurements _measurements, string _doorValueFieldName)
        {
            if (string.IsNullOrEmpty(_doorValueFieldName))
            {
                return 0;
            }

            // The reflected value is unboxed straight to double, so RawAverageValue must be
            // declared as double or the cast throws.
            var prop = typeof(PLSMeasurements).GetProperty("RawAverageValue");
            // For example, "LHFRAverage" resolves to DoorLocation.LeftFront, which selects the
            // model's left-front radius.
            var dl = Convertstringtolocation(_doorValueFieldName);
            
            // Radius precedence: the measurement's own radius, then the matching model's door
            // radius, then 1 when no model in Models has the measurement's ModelId.
            double radius = _measurements.Radius;
            if(radius == 0)
            {
                var model = Models.FirstOrDefault(x => x.Id == _measurements.ModelId);
                if(model != null)
                {
                    radius = model.GetDoorRadiusByDoorLocation(dl, 1);
                }
                else
                {
                    radius = 1;
                }

            }

            // ConvertToUnit gets the raw value, the door's measurement type and the chosen radius.
            return ConvertToUnit((double)prop.GetValue(_measurements), GetMeasurementTypeByMeasurementAndDoor(_measurements, _doorValueFieldName), radius);
            
           
        }

        public MeasurementType GetMeasurementTypeByMeasurementAndDoor(PLSMeasurements meas, string doorlocation)
        {
            MeasurementType measType = MeasurementType.Speed;

            // When the Device/Energy setting is "Speed", every door is treated as Speed and no
            // model lookup happens.
            if(PLSSettings.GetSetting<string>("Device","Energy") == "Speed")
            {
                measType = MeasurementType.Speed;
                return measType;
            }
            // The VIN is trimmed before lookup so that padded VINs still match a model.
            var vinModel = GetModel(meas.Vin.Trim());
            DoorLocation dl = Convertstringtolocation(doorlocation);

            // The door mode decides the type: SlowSpeed becomes APMS, Force becomes LoadForce,
            // Speed stays Speed and anything else becomes Energy.
            switch(GetDoorModeByModelAndLocation(vinModel, dl))
            {
                case DoorMode.Speed:
                    measType = MeasurementType.Speed;
                    break;
                case DoorMode.SlowSpeed:
                    measType = MeasurementType.APMS;
                    break;
                case DoorMode.Energy:
                    measType = MeasurementType.Energy;
                    break;
                case DoorMode.Force:
                    measType = MeasurementType.LoadForce;
                    break;
                default:
                    measType = MeasurementType.Energy;
                    break;
            }
            return measType;
        }
        /// <summary>
        /// Matching is case-insensitive substring search, and the first match in this order wins.
        /// Both field names ("RHRRAverage" gives RearRight) and spoken names ("right rear") are
        /// accepted. The short tokens "tk" and "hd" also match any other string that contains them.
        /// Unmatched text gives None.
        /// </summary>
        public DoorLocation Convertstringtolocation(string loc)
        {
            DoorLocation dl = DoorLocation.None;
            if (loc.ToLower().Contains("lhfr") || loc.ToLower().Contains("left front"))
            {
               dl = DoorLocation.LeftFront;
            }
            else if (loc.ToLower().Contains("rhfr") || loc.ToLower().Contains("right front"))
            {
                dl = DoorLocation.RightFront;
            }
            else if (loc.ToLower().Contains("lhrr")  || loc.ToLower().Contains("left rear"))
            {
                dl = DoorLocation.RearLeft;
            }
            else if (loc.ToLower().Contains("rhrr") || loc.ToLower().Contains("right rear"))
            {
                dl = DoorLocation.RearRight;
            }
            else if (loc.ToLower().Contains("trunk") || loc.ToLower().Contains("tk"))
            {
                dl = DoorLocation.Trunk;
            }
            else if (loc.ToLower().Contains("hood") || loc.ToLower().Contains("hd"))
            {
                dl = DoorLocation.Hood;
            }

            return dl;
        }

        public DoorMode GetDoorModeByModelAndLocation(Model model, DoorLocation loc)
        {
            // Speed is the result for None or any location not listed below.
            var doorMode = DoorMode.Speed;
            switch (loc)
            {
                case DoorLocation.LeftFront:
                    doorMode = model.LHFRMode;
                    break;
                case DoorLocation.RearLeft:
                    doorMode = model.LHRRMode;
                    break;
                case DoorLocation.RightFront:
                    doorMode = model.RHFRMode;
                    break;
                case DoorLocation.RearRight:
                    doorMode = model.RHRRMode;
                    break;
                case DoorLocation.Hood:
                    doorMode = model.HoodMode;
                    break;
                case DoorLocation.Trunk:
                    doorMode = model.TrunkMode;
                    break;
                
            }
            return doorMode;
        }

        public UnitsOfMeasurement_Legacy GetUnitByModelLocationMode(Model model, DoorLocation loc)
        {
            DoorMode doorMode = DoorMode.Speed;

            // Any exception while reading the mode is logged and swallowed, so the mode stays
            // Speed and DefaultSpeed is returned.
            try
            {
                switch (loc)
                {
                    case DoorLocation.LeftFront:
                        doorMode = model.LHFRMode;
                        break;
                    case DoorLocation.RearLeft:
                        doorMode = model.LHRRMode;
                        break;
                    case DoorLocation.RightFront:
                        doorMode = model.RHFRMode;
                        break;
                    case DoorLocation.RearRight:
                        doorMode = model.RHRRMode;
                        break;
                    case DoorLocation.Trunk:
                        doorMode = model.TrunkMode;
                        break;
                    case DoorLocation.Hood:
                        doorMode = model.HoodMode;
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }


            // Speed and SlowSpeed share the speed unit. Units is returned only for a mode not
            // handled here.
            switch (doorMode)
            {
                case DoorMode.Speed:
                case DoorMode.SlowSpeed:
                    return DefaultSpeed;
                case DoorMode.Energy:
                    return DefaultEnergy;
                case DoorMode.Force:
                    return DefaultForce;
            }
            return Units;
        }
        /// <summary>
        /// Returns the newest measurement per VIN, newest first. A count of -1 means all of them, a
        /// positive count keeps that many, and 0 or an empty PLSValues gives an empty list.
        /// </summary>
        public List<PLSMeasurements> GetPLSMeasurements(int _samplesNumber)
        {
            List<PLSMeasurements> returnList = new List<PLSMeasurements>();

            List<PLSMeasurements> uniqueList = new List<PLSMeasurements>();

            if (PLSValues.Count == 0 || _samplesNumber == 0)
            {
                return returnList;
            }

            // Grouping by VIN and keeping each group's latest TimeStamp leaves one entry per
            // vehicle before any count is applied.
            var vinGroups = PLSValues.GroupBy(m => m.Vin, m => m);
            foreach(var grp in vinGroups)
            {
                uniqueList.Add(grp.OrderByDescending(m => m.TimeStamp).FirstOrDefault());
            }
            if (_samplesNumber == -1)
            {
                
                returnList.AddRange(uniqueList.OrderByDescending(m => m.TimeStamp));
            }
            else
            {
                returnList.AddRange(uniqueList.OrderByDescending(m => m.TimeStamp).Take(_samplesNumber));
            }

            return returnList;
        }

        /// <summary>
        /// Like GetPLSMeasurements, but only for entries whose CarModel equals the model's
        /// DisplayName and whose PLSMeasurementType is 9. An empty CurrentDoorValueFieldName gives
        /// an empty list even though the field name is not used in the filter.
        /// </summary>
        public List<PLSMeasurements> GetPLSWindowMeasurements(Model _model, int _samplesNumber = -1)
        {
            if (_model == null)
            {
                return new List<PLSMeasurements>();
            }

            if (CurrentDoorValueFieldName == "")
            {
                return new List<PLSMeasurements>();
            }

            if (_samplesNumber == 0)
            {
                return new List<PLSMeasurements>();
            }

            List<PLSMeasurements> returnList = new List<PLSMeasurements>();
            List<PLSMeasurements> uniqueList = new List<PLSMeasurements>();


            if (PLSValues.Count == 0 || _samplesNumber == 0)
            {
                return returnList;
            }

            var vinGroups = PLSValues.GroupBy(m => m.Vin, m => m);
            // If building the per-VIN list throws, the error is swallowed and the entries
            // collected so far are still filtered and returned.
            try
            {
                foreach(var grp in vinGroups)
                {
                    uniqueList.Add(grp.OrderByDescending(m => m.TimeStamp).FirstOrDefault());
                }
                
            }
            catch
            {

            }

            if (_samplesNumber == -1)
            {
                // Filtering comes before Take, so the count limits the matching measurements, not
                // the raw per-VIN list.
                returnList.AddRange(uniqueList.Where(m => _model.DisplayName.Equals(m.CarModel)).Where(m => m.PLSMeasurementType == 9).OrderByDescending(m => m.TimeStamp));
            }
            else
            {
                returnList.AddRange(uniqueList.Where(m => _model.DisplayName.Equals(m.CarModel)).Where(m => m.PLSMeasurementType == 9).OrderByDescending(m => m.TimeStamp).Take(_samplesNumber));
            }

            return returnList;
        }

       

        /// <summary>
        /// Returns the newest per-VIN measurements for the model whose converted value for the
        /// current door is not 0, newest first, limited by the count in the same way as the other
        /// overloads.
        /// </summary>
        public List<PLSMeasurements> GetPLSMeasurements(Model _model, int _samplesNumber = -1)
        {
            if (_model == null)
            {
                return new List<PLSMeasurements>();
            }
            
            // The current field name is copied once so every filter call below uses the same door,
            // even if CurrentDoorValueFieldName changes while the query runs.
            var doorValueFieldName = CurrentDoorValueFieldName;

            if ( doorValueFieldName == "")
            {
                return new List<PLSMeasurements>();
            }

            if (_samplesNumber == 0)
            {
                return new List<PLSMeasurements>();
            }

            List<PLSMeasurements> returnList = new List<PLSMeasurements>();
            List<PLSMeasurements> uniqueList = new List<PLSMeasurements>();

            if (PLSValues.Count == 0 || _samplesNumber == 0)
            {
                return returnList;
            }

            var vinGroups = PLSValues.GroupBy(m => m.Vin, m => m);
            // Errors while picking each VIN's latest entry are swallowed, leaving whatever was
            // collected before the failure.
            try
            {
                foreach(var grp in vinGroups)
                {
                    uniqueList.Add(grp.OrderByDescending(m => m.TimeStamp).FirstOrDefault());
                }
                
            }
            catch
            {

            }

                if (_samplesNumber == -1)
                {
                    // GetPLSMeasurementValue runs for each candidate, which includes a settings
                    // read and a model lookup. Entries whose converted value is exactly 0 are
                    // dropped.
                    returnList.AddRange(uniqueList.Where(m => _model.DisplayName.Equals(m.CarModel))
                    .Where(m => GetPLSMeasurementValue(m, doorValueFieldName) != 0)
                                   .OrderByDescending(m => m.TimeStamp));
                }
                else
                {
             
                    // Take applies after the model and non-zero filters, so up to the requested
                    // count of valid readings come back.
                    returnList.AddRange(uniqueList.Where(m => _model.DisplayName.Equals(m.CarModel))
                        .Where(m => GetPLSMeasurementValue(m, doorValueFieldName) != 0)
                                .OrderByDescending(m => m.TimeStamp).Take(_samplesNumber));
                }

            return returnList;
        }

        #endregion
        public SerialPort AisSerialPort
        {
            get { return aisSerialPort; }
            set { aisSerialPort = value; }
        }


        public string AisVehicleCompleteString { get; set; }

        /// <summary>
        /// Handles a line from the AIS serial listener. Null or empty input is logged and ignored.
        /// Otherwise the trimmed text is passed to ImportFromImport after VinReceivedFromAis is
        /// set.
        /// </summary>
        public async void OnVinAndModelReceived(string _vinAndModel)
        {
            Console.WriteLine("AIS SerialPort listener: \"" + _vinAndModel + "\" is received." );
            if (_vinAndModel == null || _vinAndModel == "")
            {
                Console.WriteLine("Empty string received from AIS SerialPort Listener");
                return;
            }

            var vinAndModel = _vinAndModel.Trim();
            // The flag is set before the import so that code run during the import sees the VIN as
            // coming from AIS.
            VinReceivedFromAis = true;

            ImportFromImport(vinAndModel, false);
        }
    }
}
