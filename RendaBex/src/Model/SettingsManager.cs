/*
 * Loads the settings file into a fresh settings object, mapping file names to properties through
 * tables applied by reflection, and derives the device, unit, VIN, door, input/output and port
 * choices by hand. Write applies the same mappings in reverse. Saving takes two steps:
 * CreateTempFile copies the current file to Temp and writes Setting into that copy, which keeps
 * lines the tables do not name, and CopyOver puts the copy in place. The desktop shortcuts are
 * found at construction, toggled by SwitchStartupForIcon and applied to the Startup folder by
 * SetStartupFiles.
 */
using RendaBex.Core.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using WizardSettings = RendaBex.Core.Settings.Settings;

namespace RendaBex.Model
{
    /// <summary>
    /// Reads PLS\Settings\Settings.data (name=value lines, through CalvoMex.Data.Settings) into the
    /// bindable Setting and writes it back under the names PLS reads. Lines it does not know stay
    /// in the file.
    /// </summary>
    public class SettingsManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Both folders end in a backslash, because file names are appended by plain concatenation.
        /// </summary>
        public string SettingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\";
        public string TempFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Temp\\";

        /// <summary>
        /// Used for the initial DoorList and whenever the file has no DoorOrder line.
        /// </summary>
        private const string DefaultDoorOrder = "Left Front,Left Rear,Right Front,Right Rear,Hood,Trunk";

        /// <summary>
        /// Setting names of Settings.data and the property of Setting each one holds.
        /// </summary>
        private static readonly string[,] TextSettings =
        {
            { "DeviceConnectionType", "SelectedConType" },
            { "Gap Tolerance", "SelectedGapTxt" },
            { "Radius", "SelectedRadiusTxt" },
            { "MaxAngle", "SelectedAngleTxt" },
            { "SpeedAngle", "SelectedSpeedAngleTxt" },
            { "CycleDoors", "CycleDoors" },
            // PLS's daily CSV export: the CSV output of the integration tab.
            { "AutoExport", "OutputIsCSV" },
            { "ExportTime", "SelectedAutoExportTime" },
            { "AutoExportFileName", "AutoExportFileName" },
            { "ExportPath", "ExportPath" },
            { "InspectExportPath", "ExportInspPath" },
            { "LastMeasPath", "TxtExportLastMeasPath" },
            { "DailyPath", "TxtExportPath" },
            { "InspFormatString", "InspectString" },
            { "InspPassString", "InspectPass" },
            { "InspWarningString", "InspectWarning" },
            { "InspFailString", "InspectFail" },
            { "InspNullString", "InspectNull" },
            { "InspectTol", "InspectTol" },
            { "UniqueIDPrefix", "UniqueIDPrefix" },
            { "ClientImage", "ClientImage" },
            { "FISURL", "ExportPathFIS" },
            { "FISUsername", "FISUsername" },
            { "FISPassword", "FISPassword" },
            { "Group", "Group" },
            { "Process", "ProcessText" },
            { "InspectionPlan", "InspectionPlan" },
            { "ScannerType", "SelectedScanner" },
            { "ScannerCOM", "SelectedScannerComString" },
            { "AisIP", "AisIP" },
            { "AISSendVehicleComplete", "AISSendVehicleComplete" },
            { "VehicleCompleteMessage", "VehicleCompleteAISMessage" },
            { "NumberOfDataPoints", "NumOfPLSValues" },
            { "clientAction", "SelectedClientActionText" },
            { "sqlServerIP", "SQLServerIP" },
            { "sqlServerPort", "SQLServer" },
            { "AutomatedMode", "AutomatedMode" },
            { "DefaultSpeedPodProfile", "DefaultSpeedPodProfile" },
        };

        /// <summary>
        /// PLS takes every line whose name holds "Input" or "Output" as one input or output; each
        /// kind has its own line.
        /// </summary>
        private static readonly string[,] InputSettings =
        {
            { "Ais", "InputIsAis" }, { "AisIp", "InputIsAisIp" }, { "Barcode", "InputIsBarcode" }, { "Server", "InputIsServer" },
        };
        /// <summary>
        /// The position in this table gives the line name Write uses: Export, the tenth entry, goes
        /// to Output10. Reading ignores position and counts any line whose name contains "Output".
        /// OutputIsCSV is also mapped to AutoExport in TextSettings, but on reading the output
        /// lines are applied afterwards and win.
        /// </summary>
        private static readonly string[,] OutputSettings =
        {
            { "CSV", "OutputIsCSV" }, { "Ais", "OutputIsAis" }, { "AisIp", "OutputIsAisIp" }, { "QDA", "OutputIsQDA" },
            { "Inspect", "OutputIsInspect" }, { "Server", "OutputIsServer" }, { "FISEQS", "OutputIsFisEqs" },
            { "LastMeas", "OutputIsLastMeas" }, { "PerMeas", "OutputIsTxt" }, { "Export", "OutputIsExport" },
        };

        /// <summary>
        /// FindShortcuts fills this object's shortcut marks. ReReadSettingsFile replaces the whole
        /// object and carries those marks over.
        /// </summary>
        private WizardSettings setting = new WizardSettings();
        /// <summary>
        /// The speed device is assumed until a file is read.
        /// </summary>
        private bool deviceisezspeed = true;
        private bool deviceisezenergy;
        private bool deviceisspeedpod;

        /// <summary>
        /// Reads no file; ExistingSettingsFile stays null until ReReadSettingsFile succeeds.
        /// </summary>
        public SettingsManager()
        {
            PopulateSpeedSpeedUnits();
            FindShortcuts();
        }

        #region Properties

        public string SettingsPath => SettingsFolder + "Settings.data";

        public WizardSettings Setting
        {
            get { return setting; }
            set { setting = value; OnPropertyChanged("Setting"); }
        }

        /// <summary>
        /// The settings file last read, null while there is none.
        /// </summary>
        public CalvoMex.Data.Settings ExistingSettingsFile { get; private set; }

        /// <summary>
        /// The order in which PLS asks for the doors.
        /// </summary>
        public ObservableCollection<string> DoorList { get; } = new ObservableCollection<string>(DefaultDoorOrder.Split(','));

        // The units offered, with the numbers Settings.data stores for them.
        public List<SelectableUnits> SpeedUnits { get; } = new List<SelectableUnits>();
        public List<SelectableUnits> EnergyUnits { get; } = new List<SelectableUnits> { new SelectableUnits("J", 8) };
        public List<SelectableUnits> ForceUnits { get; } = new List<SelectableUnits> { new SelectableUnits("N", 9), new SelectableUnits("lbs", 10), new SelectableUnits("kg", 11) };

        // The device PLS works with (the Device setting): Speed, Energy or SpeedPod.
        public bool DeviceIsEZSpeed
        {
            // The three device setters do not clear one another; ReReadSettingsFile sets all three
            // together.
            get { return deviceisezspeed; }
            set { deviceisezspeed = value; OnPropertyChanged("DeviceIsEZSpeed"); }
        }

        public bool DeviceIsEZEnergy
        {
            get { return deviceisezenergy; }
            set { deviceisezenergy = value; OnPropertyChanged("DeviceIsEZEnergy"); }
        }

        public bool DeviceIsSpeedPod
        {
            get { return deviceisspeedpod; }
            set { deviceisspeedpod = value; OnPropertyChanged("DeviceIsSpeedPod"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Setting is replaced only at the end, so a failed read leaves it as it was. The device
        /// flags, SpeedUnits and DoorList are still updated in place along the way.
        /// </summary>
        public bool ReReadSettingsFile()
        {
            if (!File.Exists(SettingsPath))
            {
                ExistingSettingsFile = null;
                return false;
            }
            try
            {
                CalvoMex.Data.Settings file = new CalvoMex.Data.Settings(new List<string> { SettingsFolder }, "Settings");
                WizardSettings read = new WizardSettings();
                // Returns the first line of that name, or null when there is none; every call
                // scans the list again.
                Func<string, string> value = name => file.AllSettings.FirstOrDefault(s => s.Name == name)?.Value;

                // Any value other than "SpeedPod" or "Energy", including a missing line, selects
                // the speed device. SpeedPod still counts as speed mode.
                string device = value("Device") ?? "Speed";
                DeviceIsSpeedPod = device == "SpeedPod";
                DeviceIsEZEnergy = device == "Energy";
                DeviceIsEZSpeed = !DeviceIsSpeedPod && !DeviceIsEZEnergy;
                read.isSpeedMode = !DeviceIsEZEnergy;
                read.isEnergyMode = DeviceIsEZEnergy;
                // Must run before UnitIndex below, since the stored indexes refer to this list.
                if (DeviceIsEZEnergy) PopulateEnergySpeedUnits(); else PopulateSpeedSpeedUnits();

                for (int i = 0; i < TextSettings.GetLength(0); i++)
                {
                    // Only names present in the file overwrite the new object; others keep its
                    // defaults.
                    if (value(TextSettings[i, 0]) != null) SetProperty(read, TextSettings[i, 1], value(TextSettings[i, 0]));
                }
                // Only the exact text "0" turns the gap off; "0.0" leaves it on.
                read.GapEnabled = read.SelectedGapTxt != "0";
                // The stored id is matched against each unit's Id as text, so "3" selects feet/s
                // at index 2. An unknown or missing id selects index 0.
                read.SelectedSpeedIndex = UnitIndex(SpeedUnits, value("SpeedUnits"));
                read.SelectedEnergyIndex = UnitIndex(EnergyUnits, value("EnergyUnits"));
                read.SelectedForceIndex = UnitIndex(ForceUnits, value("ForceUnits"));
                // Only "No" gives index 1; any other value, or none, gives 0, which Write stores
                // as "Yes".
                read.KeepOldDataIndex = value("KeepOldData") == "No" ? 1 : 0;
                // VinStart 12 gives a display of 5 characters; Write turns 5 back into 12.
                // Non-numeric text keeps the default.
                if (int.TryParse(value("VinStart"), out int vinstart)) read.SelectedVinDisplay = 17 - vinstart;

                List<string> inputs = file.AllSettings.Where(s => s.Name.Contains("Input")).Select(s => s.Value).ToList();
                List<string> outputs = file.AllSettings.Where(s => s.Name.Contains("Output")).Select(s => s.Value).ToList();
                // Matching is exact, so an "AisIp" line does not tick InputIsAis. The bool becomes
                // "True" or "False" text, which SetProperty parses back.
                for (int i = 0; i < InputSettings.GetLength(0); i++) SetProperty(read, InputSettings[i, 1], inputs.Contains(InputSettings[i, 0]).ToString());
                for (int i = 0; i < OutputSettings.GetLength(0); i++) SetProperty(read, OutputSettings[i, 1], outputs.Contains(OutputSettings[i, 0]).ToString());
                // Also true when the file has no Output lines at all.
                read.OutputIsNone = outputs.All(o => o == "");

                // Cleared and refilled, because the collection is get-only and bound views follow
                // its changes.
                DoorList.Clear();
                foreach (string door in (value("DoorOrder") ?? DefaultDoorOrder).Split(','))
                {
                    DoorList.Add(door);
                }
                // No AIS box port is selected (-1) unless the list holds the one the file names.
                read.SelectedComPort = -1;
                // A failure here only loses the port choices, not the whole read.
                try
                {
                    // The AIS box and scanner ports are kept as their names; the list offers "COM3 - caption".
                    string port = value("AisBoxSerialPort") ?? "";
                    List<string> ports = read.ComPortsAvailable;
                    // Matching on the name plus a space keeps "COM3" from selecting a "COM31 - …"
                    // entry.
                    read.SelectedComPort = ports.FindIndex(p => p.StartsWith(port + " "));
                    // Replaced by the full list entry when one is found, otherwise kept as stored;
                    // Write cuts it back to the name.
                    read.SelectedScannerComString = ports.FirstOrDefault(p => p.StartsWith(read.SelectedScannerComString + " ")) ?? read.SelectedScannerComString;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                // Carries the shortcut marks over, since FindShortcuts filled only the previous
                // object.
                read.AvailablePLSShortcuts = Setting.AvailablePLSShortcuts;

                Setting = read;
                ExistingSettingsFile = file;
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Takes the settings file at <paramref name="path"/> as Settings.data.
        /// </summary>
        public bool Import(string path)
        {
            try
            {
                // The current Settings.data is overwritten before the read, so a failed read still
                // leaves the copied file in place.
                File.Copy(path, SettingsPath, true);
                return ReReadSettingsFile();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Writes Setting into a copy of Settings.data in the Temp folder; CopyOver puts it in
        /// place.
        /// </summary>
        public bool CreateTempFile()
        {
            try
            {
                // Copying the current file keeps the lines the tables do not name. With no current
                // file, a stale temp copy is deleted so the write starts empty.
                Directory.CreateDirectory(TempFolder);
                string temp = TempFolder + "Settings.data";
                if (File.Exists(SettingsPath))
                    File.Copy(SettingsPath, temp, true);
                else
                    File.Delete(temp);
                Write(new CalvoMex.Data.Settings(new List<string> { TempFolder }, "Settings"));
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        public bool CopyOver()
        {
            try
            {
                Directory.CreateDirectory(SettingsFolder);
                // Throws, and so returns false, when CreateTempFile has not produced a temp copy.
                File.Copy(TempFolder + "Settings.data", SettingsPath, true);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// The VinStart setting of the file read (the VIN position from which PLS shows it).
        /// </summary>
        public string GetVin()
        {
            // "12" when no file has been read or it has no VinStart line.
            return ExistingSettingsFile?.AllSettings.FirstOrDefault(s => s.Name == "VinStart")?.Value ?? "12";
        }

        /// <summary>
        /// Speed units of an EZEnergy: linear, angular, or as energy.
        /// </summary>
        public void PopulateEnergySpeedUnits()
        {
            // J, id 8, becomes the fifth speed unit at index 4.
            PopulateSpeedSpeedUnits();
            SpeedUnits.Add(new SelectableUnits("J", 8));
        }

        public void PopulateSpeedSpeedUnits()
        {
            // Clearing first keeps repeated calls from adding duplicates. Each speed unit's index
            // is its id minus one.
            SpeedUnits.Clear();
            SpeedUnits.Add(new SelectableUnits("mm/s", 1));
            SpeedUnits.Add(new SelectableUnits("m/s", 2));
            SpeedUnits.Add(new SelectableUnits("feet/s", 3));
            SpeedUnits.Add(new SelectableUnits("deg/s", 4));
        }

        /// <summary>
        /// Marks a PLS shortcut to start (or no longer start) with Windows; SetStartupFiles applies
        /// it.
        /// </summary>
        public bool SwitchStartupForIcon(string shortcut)
        {
            // Only names FindShortcuts found can be toggled, and nothing on disk changes until
            // SetStartupFiles.
            if (!Setting.AvailablePLSShortcuts.ContainsKey(shortcut))
            {
                return false;
            }
            Setting.AvailablePLSShortcuts[shortcut] = !Setting.AvailablePLSShortcuts[shortcut];
            return true;
        }

        /// <summary>
        /// Puts each marked PLS shortcut of the public desktop into the common Startup folder and
        /// takes the others out of it.
        /// </summary>
        public bool SetStartupFiles()
        {
            try
            {
                string startup = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup);
                string desktop = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                // A failure stops the loop, and shortcuts handled before it keep their changes.
                foreach (KeyValuePair<string, bool> shortcut in Setting.AvailablePLSShortcuts)
                {
                    string target = Path.Combine(startup, shortcut.Key + ".lnk");
                    if (shortcut.Value)
                        File.Copy(Path.Combine(desktop, shortcut.Key + ".lnk"), target, true);
                    else
                        File.Delete(target);
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Opens and closes the barcode scanner's COM port ("COM4" or "COM4 - caption").
        /// </summary>
        public bool AttemptScannerCOMConnect()
        {
            try
            {
                // Only the text before the first space is used as the port name, and disposing the
                // port closes it again. A null port string throws and returns false.
                using (SerialPort port = new SerialPort(Setting.SelectedScannerComString.Split(' ')[0]))
                {
                    port.Open();
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        private void Write(CalvoMex.Data.Settings file)
        {
            // SpeedPod takes precedence over Energy, and either one over Speed.
            file.SetSetting("Device", DeviceIsSpeedPod ? "SpeedPod" : DeviceIsEZEnergy ? "Energy" : "Speed");
            for (int i = 0; i < TextSettings.GetLength(0); i++)
            {
                object value = typeof(WizardSettings).GetProperty(TextSettings[i, 1]).GetValue(Setting);
                // A null property writes nothing, so the file's existing line stays. Bools are
                // written as "True" or "False".
                if (value != null) file.SetSetting(TextSettings[i, 0], value.ToString());
            }
            // UnitId falls back to the first unit's id for an index outside the list. Index 4 with
            // the four speed units writes 1, mm/s.
            file.SetSetting("SpeedUnits", UnitId(SpeedUnits, Setting.SelectedSpeedIndex));
            file.SetSetting("EnergyUnits", UnitId(EnergyUnits, Setting.SelectedEnergyIndex));
            file.SetSetting("ForceUnits", UnitId(ForceUnits, Setting.SelectedForceIndex));
            file.SetSetting("KeepOldData", Setting.KeepOldDataIndex == 0 ? "Yes" : "No");
            // Without a positive display length, the file's VinStart is left as it was.
            if (Setting.SelectedVinDisplay > 0) file.SetSetting("VinStart", 17 - Setting.SelectedVinDisplay);
            file.SetSetting("DoorOrder", string.Join(",", DoorList));
            for (int i = 0; i < InputSettings.GetLength(0); i++)
            {
                // Unticked kinds are still written, as empty lines, so positions stay fixed.
                file.SetSetting("Input" + (i + 1), (bool)typeof(WizardSettings).GetProperty(InputSettings[i, 1]).GetValue(Setting) ? InputSettings[i, 0] : "");
            }
            for (int i = 0; i < OutputSettings.GetLength(0); i++)
            {
                file.SetSetting("Output" + (i + 1), (bool)typeof(WizardSettings).GetProperty(OutputSettings[i, 1]).GetValue(Setting) ? OutputSettings[i, 0] : "");
            }
            // PLS opens the scanner port by its name.
            if (Setting.SelectedScannerComString != null) file.SetSetting("ScannerCOM", Setting.SelectedScannerComString.Split(' ')[0]);
            try
            {
                // With no port selected, or without the port list (no COM ports, or no WMI), the
                // port named in the file stays, and none is written where the file names none.
                if (Setting.SelectedComPort >= 0) file.SetSetting("AisBoxSerialPort", Setting.ComPortsAvailable[Setting.SelectedComPort].Split(' ')[0]);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private static void SetProperty(WizardSettings target, string property, string value)
        {
            System.Reflection.PropertyInfo info = typeof(WizardSettings).GetProperty(property);
            // Bool properties get a parsed value, where unparseable text counts as false. Other
            // properties get the raw string.
            info.SetValue(target, info.PropertyType == typeof(bool) ? (object)(bool.TryParse(value, out bool on) && on) : value);
        }

        private static int UnitIndex(List<SelectableUnits> units, string id)
        {
            // FindIndex gives -1 when nothing matches, and the result is raised to 0.
            return Math.Max(0, units.FindIndex(u => u.Id.ToString() == id));
        }

        private static int UnitId(List<SelectableUnits> units, int index)
        {
            return units[index >= 0 && index < units.Count ? index : 0].Id;
        }

        /// <summary>
        /// The PLS shortcuts of the public desktop, each marked when the Startup folder holds it.
        /// </summary>
        private void FindShortcuts()
        {
            try
            {
                string startup = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup);
                // Only shortcuts matching the name pattern are listed, except the one excluded by
                // name below. An error leaves the list partly filled.
                foreach (string file in Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "PLS*.lnk"))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    if (name != "PLS Wizard")
                        Setting.AvailablePLSShortcuts[name] = File.Exists(Path.Combine(startup, name + ".lnk"));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
