/*
 * Loads a flat list of named string settings from a file under the application folder, lets
 * callers read them as typed values or write them back, and rewrites the whole file after each
 * change. The constructor picks the file from subfolders, name and type, then fills the in-memory
 * list from name=value lines or from the child elements of an XML Settings root. Getters that miss
 * a name add the default and save at once, so reading can write to disk. Static properties build
 * folder paths under the shared documents and data folders, each except DesktopFolderPath creating
 * its folder on every read.
 */
using CalvoMex.Debugging;
using CalvoMex.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace CalvoMex.Data
{
    #region Settings

    public class Settings
    {
        #region Statics

        /// <summary>
        /// In custom format strings '/' becomes the current culture's date separator and ':' the
        /// time separator, and single M, d, H, m and s give no leading zero.
        /// </summary>
        public const string DateTimeFormat = "yyyy/M/d";
        public const string DateTimeFormatLong = "yyyy/M/d H:m:s";
        public const double WarningPeriod = 30; //days
        public const double WarningUses = 10; //uses

        /// <summary>
        /// In-memory copy of the file's entries in file order; every getter and setter reads it,
        /// and SaveSettings writes it out whole, so it is the only source of truth between saves.
        /// </summary>
        private readonly List<Setting> _savedSettings = new List<Setting>();

        /// <summary>
        /// Wraps the live list rather than copying it, so a held collection shows later additions
        /// and value changes; callers cannot add or remove through it.
        /// </summary>
        public ReadOnlyCollection<Setting> AllSettings => new ReadOnlyCollection<Setting>(_savedSettings);

        /// <summary>
        /// Each of these builds a new value on every read: 15 seconds for the first two, 30 for
        /// DoubleRefreshRate (15 + 15) and 1 second for ShorterRefreshRate.
        /// </summary>
        public static TimeSpan DefaultTimeSpan => new TimeSpan(0, 0, 15);
        public static TimeSpan RefreshRate => new TimeSpan(0, 0, 15);
        public static TimeSpan DoubleRefreshRate => RefreshRate + RefreshRate;
        public static TimeSpan ShorterRefreshRate => new TimeSpan(0, 0, 1);
        /// <summary>
        /// Folder names joined by the path properties below; baseFolder is the first segment under
        /// the shared documents folder and downloadsFolder the last segment of every firmware path.
        /// </summary>
        private static readonly string baseFolder = "CalvoMex";
        private static readonly string licensingFolder = "Licensing";
        private static readonly string downloadCenterFolder = "DownloadCenter";
        private static readonly string downloadsFolder = "Downloads";
        private static readonly string loggingFolder = "Logging";
        private static readonly string speedPodFolder = "SpeedPod";
        private static readonly string forcePodFolder = "ForcePod";
        private static readonly string pressurePodFolder = "PressurePod";
        private static readonly string sensorPodFolder = "SensorPod";
        private static readonly string sealScanFolder = "SealScan";
        private static readonly string energyPodFolder = "EnergyPod";
        private static readonly string speedBayFolder = "SpeedBay";
        private static readonly string windowSetterFolder = "WindowSetter";
        private static readonly string controlPackFolder = "ControlPack";
        private static readonly string inertiaPackFolder = "InertiaPack";
        private static readonly string tireTempPackFolder = "TireTempPack";
        private static readonly string gpsPackFolder = "GPSPack";
        private static readonly string brakeTempPackFolder = "BrakeTempPack";
        private static readonly string slipAnglePackFolder = "SlipAnglePack";
        private static readonly string canPackFolder = "CANPack";
        private static readonly string trackTempPackFolder = "TrackTempPack";
        private static readonly string strikerPodFolder = "StrikerPod";
        private static readonly string aeroPackFolder = "AeroPack";
        private static readonly string canPodFolder = "CANPod";
        private static readonly string trackerPackFolder = "TrackerPack";
        private static readonly string driverPackFolder = "DriverPack";
        private static readonly string driverIOPackFolder = "DriverIOPack";
        private static readonly string slam3Folder = "Slam3";

        #endregion //Statics

        #region Properties
        /// <summary>
        /// Per-application folder: CalvoMexFullPath plus the name
        /// AssemblyNameParser.GetAssemblyName returns; reading it creates both the base and the
        /// application directory when absent.
        /// </summary>
        public static string AppFullPath
        {
            get
            {
                string appPath = Path.Combine(CalvoMexFullPath, AssemblyNameParser.GetAssemblyName());
                Directory.CreateDirectory(appPath);
                return appPath;
            }
        }

        /// <summary>
        /// Only appends the platform separator with no check for one already present, so C:\Data on
        /// Windows gives C:\Data\ and C:\Data\ gives a doubled separator.
        /// </summary>
        public static string MatlabPathFormat(string windowsPath)
        {
            return $"{windowsPath}{Path.DirectorySeparatorChar}";
        }

        /// <summary>
        /// Base folder under the machine-wide CommonDocuments special folder; CreateDirectory does
        /// nothing when it exists, but any read can throw an I/O or permission exception.
        /// </summary>
        public static string CalvoMexFullPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), baseFolder);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Returns the CommonApplicationData folder itself, with no subfolder added.
        /// </summary>
        public static string CalvoMexKeyIdPath
        {
            get
            {
                var filePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                Directory.CreateDirectory(filePath);
                return filePath;
            }
        }

        /// <summary>
        /// Returns the CommonPictures folder itself, with no subfolder added.
        /// </summary>
        public static string CalvoMexLicensePath
        {
            get
            {
                var filePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);
                Directory.CreateDirectory(filePath);
                return filePath;
            }
        }

        /// <summary>
        /// Licensing subfolder under the same base folder as CalvoMexFullPath, built here from the
        /// special folder directly rather than through that property.
        /// </summary>
        public static string CalvoMexC2VPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), baseFolder, licensingFolder);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// This and the firmware paths up to WindowSetterFirmwareUpdatePath build the same
        /// DownloadCenter\&lt;product&gt;\Downloads layout as GetDownloadsPath, written out inline,
        /// so a change to the layout has to be made in both forms.
        /// </summary>
        public static string SpeedPodFirmwareUpdatePath
        {
            get
            {
                string path = Path.Combine(new string[] {Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                    baseFolder, downloadCenterFolder, speedPodFolder, downloadsFolder});
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string SensorPodFirmwareUpdatePath
        {
            get
            {
                string path = Path.Combine(new string[] {Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                    baseFolder, downloadCenterFolder, sensorPodFolder, downloadsFolder});
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string ForcePodFirmwareUpdatePath
        {
            get
            {
                string path = Path.Combine(new string[] {Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                    baseFolder, downloadCenterFolder, forcePodFolder, downloadsFolder});
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string PressurePodFirmwareUpdatePath
        {
            get
            {
                string path = Path.Combine(new string[] {Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                    baseFolder, downloadCenterFolder, pressurePodFolder, downloadsFolder});
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string SealScanFirmwareUpdatePath
        {
            get
            {
                string path = Path.Combine(new string[] {Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                    baseFolder, downloadCenterFolder, sealScanFolder, downloadsFolder});
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string EnergyPodFirmwareUpdatePath
        {
            get
            {
                string path = Path.Combine(new string[] {Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                    baseFolder, downloadCenterFolder, energyPodFolder, downloadsFolder});
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string SpeedBayFirmwareUpdatePath
        {
            get
            {
                string path = Path.Combine(new string[] {Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                    baseFolder, downloadCenterFolder, speedBayFolder, downloadsFolder});
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string WindowSetterFirmwareUpdatePath
        {
            get
            {
                string path = Path.Combine(new string[] {Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                    baseFolder, downloadCenterFolder, windowSetterFolder, downloadsFolder});
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Shared builder for a product's firmware folder,
        /// CommonDocuments\CalvoMex\DownloadCenter\&lt;product&gt;\Downloads.
        /// </summary>
        public static string GetDownloadsPath(string productFolder)
        {
            // Path.Combine throws ArgumentNullException if productFolder is null, while an empty
            // productFolder is skipped, giving DownloadCenter\Downloads.
            string path = Path.Combine(new string[] {Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                    baseFolder, downloadCenterFolder, productFolder, downloadsFolder});
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Each property from here to Slam3FirmwareUpdatePath only passes its folder name to
        /// GetDownloadsPath, so each read also creates that folder.
        /// </summary>
        public static string ControlPackFirmwareUpdatePath
        {
            get => GetDownloadsPath(controlPackFolder);
        }

        public static string InertiaPackFirmwareUpdatePath
        {
            get => GetDownloadsPath(inertiaPackFolder);
        }

        public static string TireTempPackFirmwareUpdatePath
        {
            get => GetDownloadsPath(tireTempPackFolder);
        }

        public static string BrakeTempPackFirmwareUpdatePath
        {
            get => GetDownloadsPath(brakeTempPackFolder);
        }

        public static string GPSPackFirmwareUpdatePath
        {
            get => GetDownloadsPath(gpsPackFolder);
        }

        public static string SlipAnglePackFirmwareUpdatePath
        {
            get => GetDownloadsPath(slipAnglePackFolder);
        }

        public static string CANPackFirmwareUpdatePath
        {
            get => GetDownloadsPath(canPackFolder);
        }

        public static string TrackTempPackFirmwareUpdatePath
        {
            get => GetDownloadsPath(trackTempPackFolder);
        }

        public static string StrikerPodFirmwareUpdatePath
        {
            get => GetDownloadsPath(strikerPodFolder);
        }

        public static string AeroPackFirmwareUpdatePath
        {
            get => GetDownloadsPath(aeroPackFolder);
        }

        public static string CANPodFirmwareUpdatePath
        {
            get => GetDownloadsPath(canPodFolder);
        }

        public static string TrackerPackFirmwareUpdatePath
        {
            get => GetDownloadsPath(trackerPackFolder);
        }

        public static string DriverPackFirmwareUpdatePath
        {
            get => GetDownloadsPath(driverPackFolder);
        }

        public static string DriverIOPackFirmwareUpdatePath
        {
            get => GetDownloadsPath(driverIOPackFolder);
        }

        public static string Slam3FirmwareUpdatePath
        {
            get => GetDownloadsPath(slam3Folder);
        }

        /// <summary>
        /// Unlike the other path properties this one does not create the folder, and it resolves to
        /// the current user's desktop rather than a shared folder.
        /// </summary>
        public static string DesktopFolderPath => Environment.GetFolderPath(Environment.SpecialFolder.Desktop);


        /// <summary>
        /// Logging subfolder of AppFullPath, so reading it also creates the base and application
        /// folders.
        /// </summary>
        public static string CalvoMexLoggingPath
        {
            get
            {
                string loggingPath = Path.Combine(AppFullPath, loggingFolder);
                Directory.CreateDirectory(loggingPath);
                return loggingPath;
            }
        }

        #endregion

        /// <summary>
        /// These are public, non-readonly statics, so any code can reassign them for the whole
        /// process.
        /// </summary>
        public static string DeviceIdFilename = "Intelx86_231233.sys";

        public static string SoftwareLicenseFilename = "Driver.sys";

        public static string TracingInfoFilename = "Instances.tmp";

        public static string[] StringSeparator = { ":" };

        public static string DefaultOrgName = "Enter company name here";
        public static string DefaultUserName = "Enter user name here";
        public static string DefaultEmail = "Enter contact email here";

        #region Constructors

        /// <summary>
        /// Shorthand for a name=value .data file whose new-file entry is ParentWindow=none.
        /// </summary>
        public Settings(List<string> subFolders, string fileName = "Settings") : this(subFolders, fileName, "none")
        {
        }

        /// <summary>
        /// fileType "xml" selects an .xml name and any other value a .data name, but only "data"
        /// and "xml" are read, so another value loads nothing from an existing file. Example:
        /// subFolders ["Windows", "Main"] with fileName "Layout" gives
        /// AppFullPath\Windows\Main\Layout.data; an empty list puts the file directly under
        /// AppFullPath.
        /// </summary>
        public Settings(List<string> subFolders, string fileName, string parentSettingFileName, string fileType = "data")
        {
            var fileNameSettingsPath = fileType == "xml" ? $"{fileName}.xml" : $"{fileName}.data";
            // The subfolders are created under AppFullPath if they are missing.
            _settingsFilePath = Path.Combine(AppFullPath, Path.Combine(subFolders.ToArray()), fileNameSettingsPath);
            // Must run before File.AppendAllText below, which does not create folders.
            Directory.CreateDirectory(Path.GetDirectoryName(_settingsFilePath));
            Logger.Log("Opening Settings File: " + _settingsFilePath);

            // create settings file if it doesn't already exist
            if (!File.Exists(_settingsFilePath))
            {
                Logger.Log("File " + _settingsFilePath + " does not exist.", LogType.Error);
                // A new file holds only ParentWindow set to parentSettingFileName, e.g.
                // ParentWindow=none or <Settings><ParentWindow>none</ParentWindow></Settings>.
                File.AppendAllText(_settingsFilePath, fileType == "xml" ? new XElement("Settings", new XElement("ParentWindow", parentSettingFileName)).ToString() : $"ParentWindow={parentSettingFileName}");
                // Returns with _savedSettings empty: the ParentWindow entry exists only in the
                // file, so the next SaveSettings rewrites the file from the list without it.
                return;
            }

            if (fileType == "data")
                File.ReadAllLines(_settingsFilePath).ToList().ForEach(line =>
                {
                    try
                    {
                        // Splits at the first '=', so "Color=a=b" gives name "Color" and value
                        // "a=b"; a line without '=' (a blank one too) makes IndexOf return -1,
                        // Substring throws, and the catch logs and skips the line.
                        var name = line.Substring(0, line.IndexOf("=", StringComparison.Ordinal));
                        var val = line.Substring(line.IndexOf("=", StringComparison.Ordinal) + 1);
                        // Lines are added in file order with no duplicate check; a repeated name
                        // later makes GetSetting return its default and SetSetting throw.
                        _savedSettings.Add(new Setting(name, val));
                    }
                    catch (Exception ex)
                    {
                        Logger.Log($"Line '{line}' is not valid", LogType.Error, ex);
                    }
                });
            else if (fileType == "xml")
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Load is outside any try here, so a malformed XML file throws out of the
                // constructor.
                xmlDoc.Load(_settingsFilePath);

                foreach (XmlNode curNode in xmlDoc.SelectSingleNode("/Settings").ChildNodes)
                {
                    try
                    {
                        // Each child node's name becomes the setting name and its inner text the
                        // value, matching the element form SaveSettings writes for .xml paths.
                        _savedSettings.Add(new Setting(curNode.Name, curNode.InnerText));
                    }
                    catch (Exception ex)
                    {
                        Logger.Log($"Line '{curNode.Name}' is not valid", LogType.Error, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Full path every save writes to; set by the constructor and replaced only by
        /// UpdateSettingsPath.
        /// </summary>
        private string _settingsFilePath;

        #endregion

        /// <summary>
        /// Points later saves at newFileName.data directly under AppFullPath, dropping the
        /// constructor's subfolders and any .xml extension; it neither creates nor reads that file,
        /// and the current list is what the next save writes there.
        /// </summary>
        public void UpdateSettingsPath(string newFileName)
        {
            _settingsFilePath = Path.Combine(AppFullPath, newFileName + ".data"); 
            
        }

        #region Methods

        /// <summary>
        /// Rewrites the whole file from _savedSettings after deleting the old one; every failure is
        /// logged and swallowed, so callers never learn that a save failed.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                if (File.Exists(_settingsFilePath))
                {
                    try
                    {
                        // A failed delete is logged and the write still runs; AppendAllLines adds
                        // to any text already there, so the name=value form relies on this delete
                        // to start from an empty file.
                        File.Delete(_settingsFilePath);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("Failed to save " + _settingsFilePath, LogType.Error, ex);
                    }
                }

                // An .xml file is written in the Settings element form the constructor reads, any
                // other in the name=value text format.
                if (Path.GetExtension(_settingsFilePath) == ".xml")
                    new XElement("Settings", _savedSettings.Select(s => new XElement(s.Name, s.Value))).Save(_settingsFilePath);
                else
                    File.AppendAllLines(_settingsFilePath, _savedSettings.Select(s => s.Name + "=" + s.Value));
            }
            catch (Exception ex)
            {
                // The outer catch covers the write itself, such as a setting name that is not a
                // valid XML element name when saving to an .xml path.
                Logger.Log("Failed to save " + _settingsFilePath, LogType.Error, ex);
            }
        }

        /// <summary>
        /// Returns the stored value converted to T, or defaultVal when the name is missing,
        /// duplicated or unparsable, or T is not string, int, double or bool; a missing name is
        /// first added as defaultVal.ToString() and saved. Example: stored "12" with T int gives
        /// 12, while stored "abc" gives defaultVal and the stored text stays unchanged.
        /// </summary>
        public T GetSetting<T>(string settingName, T defaultVal)
        {
            Setting theSetting = null;

            try
            {
                // SingleOrDefault throws InvalidOperationException when two entries share the
                // name, which the next catch turns into a logged default.
                theSetting = _savedSettings.SingleOrDefault(k => k.Name == settingName);
            }
            catch (InvalidOperationException ex)
            {
                Logger.Log("Some Settings.data file has more than one line for same Control", LogType.Error, ex);
                return defaultVal;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                throw new NotImplementedException();
            }

            // TypeDescriptor converter for T, used below only after the matching TryParse has
            // accepted the text.
            TypeConverter typeConvertor = TypeDescriptor.GetConverter(typeof(T));

            // True exactly when no entry was found, since a found entry's Name already equals
            // settingName.
            if (theSetting?.Name != settingName)
            {
                // Stored through ToString, which for bool writes "True" or "False" and for double
                // follows the current culture; the matching TryParse reads these back.
                _savedSettings.Add(new Setting(settingName, defaultVal.ToString()));
                // Saves on the first read of any missing name, so a getter can write to disk.
                SaveSettings();
                return defaultVal;
            }
            else
            {
                if (typeof(T) == typeof(string))
                {
                    // String values are returned as stored, with no parse step.
                    return (T)typeConvertor.ConvertFrom(theSetting.Value);
                }

                if (typeof(T) == typeof(int))
                {
                    // The TryParse guard means text such as "abc" or "1.5" falls through to
                    // defaultVal instead of throwing from the converter; double and bool follow
                    // the same pattern.
                    if (int.TryParse(theSetting.Value, out int x))
                        return (T)typeConvertor.ConvertFrom(theSetting.Value);
                }
                else if (typeof(T) == typeof(double))
                {
                    if (double.TryParse(theSetting.Value, out double x))
                        return (T)typeConvertor.ConvertFrom(theSetting.Value);
                }
                else if (typeof(T) == typeof(bool))
                {
                    if (bool.TryParse(theSetting.Value, out bool x))
                        return (T)typeConvertor.ConvertFrom(theSetting.Value);
                }
                else
                {
                    // Other types are logged and fall through to defaultVal, leaving the stored
                    // text in place.
                    Logger.Log($"Unsupported ezKeyType:{typeof(T)}", LogType.Error, new ArgumentException());
                }
            }

            return defaultVal;
        }

        /// <summary>
        /// Reads a comma-joined value as List&lt;T&gt; for string, bool, double or int elements.
        /// Unlike GetSetting it takes the first entry with the name, so duplicates do not stop it.
        /// Example: stored "1,2,3" with T int gives [1, 2, 3], and stored "" gives defaultVal. A
        /// bad element such as "1,x" makes Parse throw FormatException to the caller, and a string
        /// containing a comma comes back as two items.
        /// </summary>
        public List<T> GetSettingList<T>(string settingName, List<T> defaultVal)
        {
            if (string.IsNullOrEmpty(settingName))
                throw new ArgumentException($"{nameof(settingName)} can't be {settingName}");
            if (defaultVal == null)
                throw new ArgumentNullException($"{nameof(defaultVal)} can't be null");

            // Get the setting object if it exists
            Setting foundSetting = _savedSettings.FirstOrDefault(k => k.Name == settingName);

            // If could not find setting, add default and return
            if (foundSetting == null || foundSetting.Name != settingName)
            {
                // A missing name is stored as the elements' ToString results joined by commas,
                // then saved before the default is returned.
                _savedSettings.Add(new Setting(settingName, string.Join(",", defaultVal)));
                SaveSettings();
                return defaultVal;
            }

            // Get the type of objects in the list
            Type type = defaultVal.GetType().GetGenericArguments()[0];


            // If encountered as empty, return default
            if (foundSetting.Value == "")
                return defaultVal;
            // Else we need to return the value parsed into the template object

            // If list of strings, cast all to string
            if (type == typeof(string))
                return foundSetting.Value.Split(',').Cast<T>().ToList();

            // If list of bool, cast all to bool
            if (type == typeof(bool))
                return foundSetting.Value.Split(',').Select(bool.Parse).Cast<T>().ToList();
            // If list of double, cast all to double
            if (type == typeof(Double))
                return foundSetting.Value.Split(',').Select(Double.Parse).Cast<T>().ToList();
            // If list of type <int>
            if (type == typeof(int))
                return foundSetting.Value.Split(',').Select(int.Parse).Cast<T>().ToList();

            // if object or interface is marked with SavedSetting attribute
            if (type.GetCustomAttributes(false).Contains(typeof(SavedSettingAttribute)))
            {
                List<T> settings = new List<T>();

                foreach (PropertyInfo item in type.GetProperties())
                {
                    item.GetCustomAttributes(false).Contains(typeof(SavedSettingAttribute));

                }
            }

            // Element types other than the four handled above get defaultVal.
            return defaultVal;
        }

        /// <summary>
        /// Searches for the selected setting, overwrites if it exists
        /// </summary>
        /// <param name="settingName"></param>
        /// <param name="value"></param>
        public void SetSetting<T>(string settingName, T value)
        {
            if (string.IsNullOrEmpty(settingName))
                throw new ArgumentException($"{nameof(settingName)} can't be {settingName}");
            if (value == null)
                throw new ArgumentNullException($"{nameof(value)} can't be null");

            // Single throws InvalidOperationException when the name appears more than once, so a
            // duplicated name cannot be updated here.
            if (_savedSettings.Any(k => k.Name == settingName))
                _savedSettings.Single(k => k.Name == settingName).Value = (value).ToString();
            else
                _savedSettings.Add(new Setting(settingName, (value).ToString()));
            // Every call rewrites the whole file, so setting many values in a row saves once per
            // value.
            SaveSettings();
        }


        /// <summary>
        /// Stores the list joined with commas, e.g. [1, 2, 3] as "1,2,3", which is the form
        /// GetSettingList splits; a new name is appended and otherwise the stored text is replaced,
        /// as in SetSetting, including its exception for duplicated names.
        /// </summary>
        public void SetSettingList<T>(string settingName, List<T> value)
        {
            // Load type of mebers of List<T> for differential formatting
            Type type = value.GetType().GetGenericArguments()[0];

            // Throw exceptions on environment error.
            if (string.IsNullOrEmpty(settingName))
                throw new ArgumentException($"{nameof(settingName)} can't be {settingName}");
            if (value == null)
                throw new ArgumentNullException($"{nameof(value)} can't be null");


            if (_savedSettings.Any(k => k.Name == settingName))
            {
                // if interface has SavedSetting attribute ( item.GetValue(target) )
                if (type.GetCustomAttributes(false).Contains(typeof(SavedSettingAttribute)))
                {
                    string settingString = settingName + "=";
                    foreach (T item in value)
                        foreach (PropertyInfo property in type.GetProperties())
                            if (property.GetCustomAttributes(false).Contains(typeof(SavedSettingAttribute)))
                                settingString += $"{property.Name}>{property.GetValue(item)},";

                }
                else
                    _savedSettings.Single(k => k.Name == settingName).Value = string.Join(",", value);
            }
            else
                _savedSettings.Add(new Setting(settingName, string.Join(",", value)));
            // Saves after either branch, in the same way as SetSetting.
            SaveSettings();
        }

        #endregion
    }

    #endregion
}
