/*
 * Holds the application's settings as bindable properties. Most are a backing field whose setter
 * stores the value and raises PropertyChanged with the property's name, whether or not the value
 * changed. Several getters return fallback text for null or empty fields without storing it. Some
 * getters also write other properties and raise their notifications: GapEnabled, SelectedAutoMode,
 * KeepOldDataIndex, OutputIsCSV and SelectedComPortText. AisSelected, AisIpSelected,
 * ServerSelected and ExportPathOnNetwork are computed on each read, and the setters they depend on
 * raise those names so bindings re-read them. FireUnitsChanged and UpdateComPort raise
 * notifications without changing any value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Management;
using System.IO.Ports;
using System.IO;
using System.Xml.XPath;
using RendaBex.Core.Profile;

namespace RendaBex.Core.Settings
{
    public class Settings : INotifyPropertyChanged
    {
        /// <summary>
        /// The shared public documents folder plus a fixed subfolder, computed once when the
        /// instance is created; it ends in a backslash so a file name can be appended directly.
        /// </summary>
        private string PLSPath = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\";

        private SelectableUnits selectedunitclass;
        public RendaBex.Core.Settings.SelectableUnits SelectedUnitClass
        {
            get
            {
                return selectedunitclass;
            }

            set
            {
                selectedunitclass = value;
                OnPropertyChanged("SelectedUnitClass");
            }
        }
        /// <summary>
        /// Raises the SelectedUnitClass notification without assigning anything, so bound views
        /// re-read the value even though the stored reference is unchanged.
        /// </summary>
        public void FireUnitsChanged()
        {
            OnPropertyChanged("SelectedUnitClass");
        }
        private bool autoexportyes;
        public bool AutoExportyes
        {
            get
            {
                return autoexportyes;
            }
            set
            {
                autoexportyes = value;
                OnPropertyChanged("AutoExportyes");
            }
        }
        private bool autoexportno;
        /// <summary>
        /// Reading while AutoExportyes is false latches the field to true without raising a
        /// notification. The getter never sets it back to false, so after AutoExportyes turns true
        /// this keeps returning the last stored value until the setter assigns false.
        /// </summary>
        public bool AutoExportNo
        {
            get
            {
                if (AutoExportyes == false) autoexportno = true;
                return autoexportno;
            }
            set
            {
                autoexportno = value;
                OnPropertyChanged("AutoExportNo");
            }
        }
        private bool isautoexport;
        /// <summary>
        /// Also written on every read of OutputIsCSV, which overwrites any value assigned here.
        /// </summary>
        public bool IsAutoExport
        {
            get
            {
                return isautoexport;
            }
            set
            {
                isautoexport = value;
                OnPropertyChanged("IsAutoExport");
            }
        }
        private string _autoExportFileName;
        public string AutoExportFileName
        {
            get
            {
                return _autoExportFileName;
            }
            set
            {
                _autoExportFileName = value;
                OnPropertyChanged("AutoExportFileName");
            }
        }
        private string _cycleDoors;
        /// <summary>
        /// Also assigned by CycleDoorsIndex's setter; setting this text directly does not update
        /// the index.
        /// </summary>
        public string CycleDoors
        {
            get => _cycleDoors;
            set
            {
                _cycleDoors = value;
                OnPropertyChanged("CycleDoors");
            }
        }

        private int _cycleDoorsIndex;
        /// <summary>
        /// Maps the index to the CycleDoors text: 0 gives "False", and every other value, negatives
        /// included, gives "True". CycleDoors is assigned first, so its notification fires before
        /// this property's.
        /// </summary>
        public int CycleDoorsIndex
        {
            get => _cycleDoorsIndex;
            set
            {
                _cycleDoorsIndex = value;
                if (value == 0) CycleDoors = "False";
                else CycleDoors = "True";
                OnPropertyChanged("CycleDoorsIndex");
            }
        }

        private string txtexportlastmeas;
        public string TxtExportLastMeasPath
        {
            get
            {
                return txtexportlastmeas;
            }
            set
            {
                txtexportlastmeas = value;
                OnPropertyChanged("TxtExportLastMeasPath");
            }
        }

        private string txtexportpath;
        public string TxtExportPath
        {
            get
            {
                return txtexportpath;
            }
            set
            {
                txtexportpath = value;
                OnPropertyChanged("TxtExportPath");
            }
        }

        private string clientlogopath;
        public string ClientLogoPath
        {
            get
            {
                return clientlogopath;
            }
            set
            {
                clientlogopath = value;
                OnPropertyChanged("ClientLogoPath");
            }
        }

        private int selectedunit;
        public int SelectedUnit
        {
            get
            {
                return selectedunit;
            }
            set
            {
                selectedunit = value;
                OnPropertyChanged("SelectedUnit");
            }
        }
        private bool _gapEnabled;
        public bool GapEnabled//make this automatically set selected gap to 0    want it on only at selection
        {
            // A read can assign SelectedGapTxt, which raises that property's notification from
            // inside this getter. While disabled, a null text is also replaced by "0". While
            // enabled, any text other than "0" (for example "50", or null) is left alone. The
            // setter touches only the flag, so the gap text follows on the next read, not on
            // assignment.
            get
            {
                if (_gapEnabled == false && SelectedGapTxt != "0")//if gap disabled and selected gap is greater than 0 set it to 0
                {
                    SelectedGapTxt = "0";
                }
                else if (_gapEnabled == true && SelectedGapTxt == "0")//when changed to enabled, set at 100
                {
                    SelectedGapTxt = "100";
                }
                return _gapEnabled;
            }
            set
            {
                _gapEnabled = value;
                OnPropertyChanged("GapEnabled");
            }
        }

        private string _selectedScanner;
        public string SelectedScanner
        {
            get => _selectedScanner;
            set
            {
                _selectedScanner = value;
                OnPropertyChanged("SelectedScanner");
            }
        }
        private string _selectedScannerComString;
        public string SelectedScannerComString
        {
            get => _selectedScannerComString;
            set
            {
                _selectedScannerComString = value;
                OnPropertyChanged("SelectedScannerComString");
            }
        }

        /// <summary>
        /// An index into the list that ComPortsAvailable returns. SelectedComPortText uses it to
        /// pick the port text, so 0 is the first port the serial API reports.
        /// </summary>
        private int _SelectedComPort;
        public int SelectedComPort//for com select
        {
            get
            {
                return _SelectedComPort;
            }
            set
            {
                _SelectedComPort = value;
                OnPropertyChanged("SelectedComPort");

            }
        }
        

        private string _selectedcomporttext;
        public string SelectedComPortText
        {
            get
            {
                // Each read runs a fresh WMI and serial-port scan and indexes it with
                // SelectedComPort. An index that is out of range, or a port that was unplugged,
                // leaves the stored text as it was. Otherwise the stored text is overwritten, so
                // values set through the setter do not survive such a read.
                var ports = ComPortsAvailable;
                if (SelectedComPort >= 0 && SelectedComPort < ports.Count) _selectedcomporttext = ports[SelectedComPort];
                return _selectedcomporttext;
            }
            set
            {
                _selectedcomporttext = value;
                OnPropertyChanged("SelectedComPortText");
            }
        }
        /// <summary>
        /// Raises both notifications without changing any value. Bound views then re-read
        /// SelectedComPortText, which triggers a fresh port scan and picks up the port now at
        /// SelectedComPort.
        /// </summary>
        public void UpdateComPort()
        {
            OnPropertyChanged("SelectedComPortText");
            OnPropertyChanged("SelectedScannerComString");
        }
        private string _SelectedGapTxt;

        /// <summary>
        /// Also rewritten by GapEnabled reads, so text assigned here can be replaced the next time
        /// the flag is read.
        /// </summary>
        public string SelectedGapTxt
        {
            get
            {
                return _SelectedGapTxt;
            }
            set
            {
                _SelectedGapTxt = value;
                OnPropertyChanged("SelectedGapTxt");
            }
        }

        private bool isspeedmode;
        public bool isSpeedMode
        {
            get
            {
                return isspeedmode;
            }
            set
            {
                isspeedmode = value;
                OnPropertyChanged("isSpeedMode");
            }
        }
        private bool isenergymode;
        public bool isEnergyMode
        {
            get
            {
                return isenergymode;
            }
            set
            {
                isenergymode = value;
                OnPropertyChanged("isEnergyMode");
            }
        }
        private string selectedConType;
        /// <summary>
        /// Only an exact empty string falls back to "Bluetooth"; a null field is returned as null.
        /// </summary>
        public string SelectedConType
        {
            get
            {
                if (selectedConType == "") return "Bluetooth";
                else return selectedConType;
            }
            set
            {
                selectedConType = value;
                OnPropertyChanged("SelectedConType");
            }
        }
        private List<string> devconlist = new List<string>();
        /// <summary>
        /// Each read clears the current list and refills it with the same three entries. Any list
        /// assigned through the setter is therefore emptied and overwritten on the next read, and
        /// callers holding the earlier reference see that same list change.
        /// </summary>
        public List<string> DevConList
        {
            get
            {
                devconlist.Clear();
                devconlist.Add("Bluetooth");
                devconlist.Add("Wi-Fi");
                devconlist.Add("COMPort");
                return devconlist;
            }
            set
            {
                devconlist = value;
                OnPropertyChanged("DevConList");
            }
        }

        private string _SelectedAngleTxt;
        /// <summary>
        /// Null or empty falls back to "15.0" without storing it, so the field stays empty until
        /// the setter runs.
        /// </summary>
        public string SelectedAngleTxt
        {
            get
            {
                if (string.IsNullOrEmpty(_SelectedAngleTxt))
                {
                    return "15.0";
                }
                else return _SelectedAngleTxt;
            }
            set
            {
                _SelectedAngleTxt = value;
                OnPropertyChanged("SelectedAngleTxt");
            }
        }

        private string _selectedSpeedAngleTxt;
        /// <summary>
        /// Same fallback pattern as SelectedAngleTxt, with "2.86" returned for null or empty.
        /// </summary>
        public string SelectedSpeedAngleTxt
        {
            get
            {
                if (string.IsNullOrEmpty(_selectedSpeedAngleTxt)) return "2.86";
                else return _selectedSpeedAngleTxt;
            }
            set
            {
                _selectedSpeedAngleTxt = value;
                OnPropertyChanged("SelectedSpeedAngleTxt");
            }
        }

        private string _SelectedRadiusTxt;
        /// <summary>
        /// Same fallback pattern, with "1.0" returned for null or empty.
        /// </summary>
        public string SelectedRadiusTxt
        {
            get
            {
                if (string.IsNullOrEmpty(_SelectedRadiusTxt))
                {
                    return "1.0";
                }
                else return _SelectedRadiusTxt;
            }
            set
            {
                _SelectedRadiusTxt = value;
                OnPropertyChanged("SelectedRadiusTxt");
            }
        }
        private List<int> _AvailableVinDisplay = new List<int>();
        /// <summary>
        /// Rebuilt on every read, like DevConList: the list is cleared and refilled with 4, 5 and
        /// 6, overwriting anything assigned through the setter.
        /// </summary>
        public List<int> AvailableVinDisplay
        {
            get
            {
                _AvailableVinDisplay.Clear();
                _AvailableVinDisplay.Add(4);
                _AvailableVinDisplay.Add(5);
                _AvailableVinDisplay.Add(6);
                return _AvailableVinDisplay;
            }
            set
            {
                _AvailableVinDisplay = value;
                OnPropertyChanged("AvailableVinDisplay");
            }
        }

        private int _SelectedVinDisplay;
        /// <summary>
        /// Stored as given; the setter does not check the value against the numbers
        /// AvailableVinDisplay offers.
        /// </summary>
        public int SelectedVinDisplay
        {
            get
            {
                return _SelectedVinDisplay;
            }
            set
            {
                _SelectedVinDisplay = value;
                OnPropertyChanged("SelectedVinDisplay");
            }
        }

        private int _SelectedEnergyIndex;
        public int SelectedEnergyIndex
        {
            get
            {
                return _SelectedEnergyIndex;
            }
            set
            {
                _SelectedEnergyIndex = value;
                OnPropertyChanged("SelectedEnergyIndex");
            }
        }

        private int _SelectedForceIndex;
        /// <summary>
        /// A negative stored value is clamped to 0 when read, so a stored -1 reads back as 0. The
        /// clamp writes the field directly, so no notification is raised.
        /// </summary>
        public int SelectedForceIndex
        {
            get
            {
                if (_SelectedForceIndex < 0)
                {
                    _SelectedForceIndex = 0;
                }
                return _SelectedForceIndex;
            }
            set
            {
                _SelectedForceIndex = value;
                OnPropertyChanged("SelectedForceIndex");
            }
        }
        private int _SelectedSpeedIndex;
        public int SelectedSpeedIndex
        {
            get
            {
                return _SelectedSpeedIndex;
            }
            set
            {
                _SelectedSpeedIndex = value;
                OnPropertyChanged("SelectedSpeedIndex");
            }
        }
        private string _SelectedHour;
        /// <summary>
        /// The hour, minute and AM/PM text values and their index counterparts are separate fields;
        /// no code here keeps a text in step with its index.
        /// </summary>
        public string SelectedHour
        {
            get
            {
                return _SelectedHour;
            }
            set
            {
                _SelectedHour = value;
                OnPropertyChanged("SelectedHour");
            }
        }
        private int _SelectedHourIndex;
        public int SelectedHourIndex
        {
            get
            {
                return _SelectedHourIndex;
            }
            set
            {
                _SelectedHourIndex = value;
                OnPropertyChanged("SelectedHourIndex");
            }
        }
        private string _SelectedMinute;
        public string SelectedMinute
        {
            get
            {
                return _SelectedMinute;
            }
            set
            {
                _SelectedMinute = value;
                OnPropertyChanged("SelectedMinute");
            }
        }
        private int _SelectedMinuteIndex;
        public int SelectedMinuteIndex
        {
            get
            {
                return _SelectedMinuteIndex;
            }
            set
            {
                _SelectedMinuteIndex = value;
                OnPropertyChanged("SelectedMinuteIndex");
            }
        }
        private string _SelectedAMPM;
        public string SelectedAMPM
        {
            get
            {
                return _SelectedAMPM;
            }
            set
            {
                _SelectedAMPM = value;
                OnPropertyChanged("SelectedAMPM");
            }
        }
        private int _SelectedAMPMIndex;
        public int SelectedAMPPMIndex
        {
            get
            {
                return _SelectedAMPMIndex;
            }
            set
            {
                _SelectedAMPMIndex = value;
                OnPropertyChanged("SelectedAMPPMIndex");
            }
        }

        /// <summary>
        /// True only when SelectedClientActionText is exactly "AisBox", compared case-sensitively;
        /// a null text reads as "Demo" and so gives false. Assignments are discarded. The
        /// SelectedClientAction and SelectedClientActionText setters both raise this name so
        /// bindings re-read it.
        /// </summary>
        public bool SelectedActionIsAis
        {
            get
            {
                if (SelectedClientActionText == "AisBox")
                {
                    return true;
                }
                return false;
            }
            set
            {
                
            }
        }

        private int _SelectedClientAction;
        /// <summary>
        /// The setter raises SelectedActionIsAis, but that result depends only on
        /// SelectedClientActionText, so changing the index alone leaves it the same.
        /// </summary>
        public int SelectedClientAction
        {
            get
            {
                return _SelectedClientAction;
            }
            set
            {
                _SelectedClientAction = value;
                OnPropertyChanged("SelectedClientAction");
                OnPropertyChanged("SelectedActionIsAis");
            }
        }
        private string _SelectedClientActionText;
        /// <summary>
        /// A null field reads as "Demo"; an empty string is returned as it is.
        /// </summary>
        public string SelectedClientActionText
        {
            get
            {
                if (_SelectedClientActionText == null) { return "Demo"; }
                return _SelectedClientActionText;
            }
            set
            {
                _SelectedClientActionText = value;
                OnPropertyChanged("SelectedClientActionText");
                OnPropertyChanged("SelectedActionIsAis");
            }
        }
        private string _KeepOldData;
        /// <summary>
        /// Also rewritten on each read of KeepOldDataIndex, so a value set here lasts only until
        /// that index is next read.
        /// </summary>
        public string KeepOldData
        {
            get
            {
                return _KeepOldData;
            }
            set
            {
                _KeepOldData = value;
                OnPropertyChanged("KeepOldData");
            }
        }

        private bool _AutomatedMode;
        public bool AutomatedMode
        {
            get
            {
                return _AutomatedMode;
            }
            set
            {
                _AutomatedMode = value;
                OnPropertyChanged("AutomatedMode");
            }
        }

        private int _SelectedAutoMode;
        /// <summary>
        /// Reading while the mode is 1 assigns GapEnabled false and raises its notification;
        /// SelectedGapTxt is reset to "0" only on the next GapEnabled read. Any other value leaves
        /// GapEnabled alone, so leaving mode 1 does not re-enable the gap.
        /// </summary>
        public int SelectedAutoMode
        {
            get
            {
                if (_SelectedAutoMode == 1)
                {
                    GapEnabled = false;
                }
                return _SelectedAutoMode;
            }
            set
            {
                _SelectedAutoMode = value;
                OnPropertyChanged("SelectedAutoMode");
            }
        }
        private int _LoggingEnabled;
        public int LoggingEnabled
        {
            get
            {
                return _LoggingEnabled;
            }
            set
            {
                _LoggingEnabled = value;
                OnPropertyChanged("LoggingEnabled");
            }
        }
        private int _KeepOldDataIndex;
        /// <summary>
        /// Every read rewrites KeepOldData from the index: 0 gives "Yes" and any other value gives
        /// "No", raising KeepOldData's notification each time. The setter does not do this, so
        /// KeepOldData keeps its old text until the index is next read.
        /// </summary>
        public int KeepOldDataIndex
        {
            get
            {
                if (_KeepOldDataIndex == 0)
                {
                    KeepOldData = "Yes";
                }
                else
                {
                    KeepOldData = "No";
                }
                return _KeepOldDataIndex;
            }
            set
            {
                _KeepOldDataIndex = value;
                OnPropertyChanged("KeepOldDataIndex");
            }
        }

        private Dictionary<string, bool> availablePLSShortcuts = new Dictionary<string, bool>();
        /// <summary>
        /// Only replacing the whole dictionary raises a notification; adding, removing or changing
        /// entries in the returned instance does not.
        /// </summary>
        public Dictionary<string, bool> AvailablePLSShortcuts
        {
            get
            {
                return availablePLSShortcuts;
            }
            set
            {
                availablePLSShortcuts = value;
                OnPropertyChanged("AvailablePLSShortcuts");
            }
        }
        private List<string> _autoexportoptions = new List<string>();
        /// <summary>
        /// Built on the first read that finds the list empty, then cached, so it does not follow
        /// later culture changes; assigning an empty list makes the next read rebuild it. Stepping
        /// 15 minutes from midnight up to, but not including, midnight plus 24 hours gives 96
        /// entries, from 00:00 to 23:45.
        /// </summary>
        public List<string> AutoExportOptions
        {
            get
            {
                if (_autoexportoptions.Count() == 0)
                {
                    var times = new List<string>();

                    // Midnight of the current day. The date part is today's, but
                    // only the time of day is used.
                    var now = DateTime.Today;

                    // Each entry is the culture's short time, a slash, then the 24-hour time;
                    // under an en-US culture, 13:15 becomes "1:15 PM/13:15".
                    for (DateTime i = now; i < now.AddHours(24); i = i.AddMinutes(15))
                    {
                        times.Add(i.ToShortTimeString() + "/" + i.ToString("HH:mm"));
                    }

                    _autoexportoptions = times;
                }
                return _autoexportoptions;
            }
            set
            {
                _autoexportoptions = value;
                OnPropertyChanged("AutoExportOptions");
            }
        }

        private string _SelectedAutoExportTime;
        /// <summary>
        /// Returned as stored, including null or empty; nothing here checks it against an entry of
        /// AutoExportOptions.
        /// </summary>
        public string SelectedAutoExportTime
        {
            get
            {
                if (_SelectedAutoExportTime == "")
                {
                  
                }
                return _SelectedAutoExportTime;
            }
            set
            {
                _SelectedAutoExportTime = value;
                OnPropertyChanged("SelectedAutoExportTime");
            }
        }
        /// <summary>
        /// Default export folder. When the field is cleared to null or empty, the getter reports
        /// "None Set" instead.
        /// </summary>
        private string _ExportPath = @"C:\Users\Public\Documents\CalvoMex\PLS\Export";
        public string ExportPath
        {
            
            get
            {
                if (_ExportPath == "" || _ExportPath == null) { return "None Set"; }
                return _ExportPath;
            }
            set
            {
                _ExportPath = value;
                OnPropertyChanged("ExportPath");
                // ExportPathOnNetwork is computed from this path, so its bindings are told to
                // re-read as well.
                OnPropertyChanged("ExportPathOnNetwork");
            }
        }

        /// <summary>
        /// Unlike ExportPath, the getter has no fallback text and returns null or empty values as
        /// stored.
        /// </summary>
        private string _ExportInspPath = @"c:\Users\Public\Documents\CalvoMex\PLS\Export";

        public string ExportInspPath
        {
            get
            {
                return _ExportInspPath;
            }
            set
            {
                _ExportInspPath = value;
                OnPropertyChanged("ExportInspPath");
            }
        }

        private string _inspectString;
        /// <summary>
        /// Null, empty or whitespace-only text reads as "VIN"; the fallback is not stored.
        /// </summary>
        public string InspectString
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_inspectString))
                {
                    return "VIN";
                }
                else
                {
                    return _inspectString;
                }
            }
            set
            {
                _inspectString = value;
                OnPropertyChanged("InspectString");
            }
        }
        private string _inspectPass;
        public string InspectPass
        {
            get
            {
                return _inspectPass;
            }
            set
            {
                _inspectPass = value;
                OnPropertyChanged("InspectPass");
            }
        }

        private string _inspectWarning;

        public string InspectWarning
        {
            get => _inspectWarning;
            set
            {
                _inspectWarning = value;
                OnPropertyChanged("InspectWarning");
            }
        }
        private string _inspectFail;
        public string InspectFail
        {
            get
            {
                return _inspectFail;
            }
            set
            {
                _inspectFail = value;
                OnPropertyChanged("InspectFail");
            }
        }
        private string _inspectNull;
        public string InspectNull
        {
            get
            {
                return _inspectNull;
            }
            set
            {
                _inspectNull = value;
                OnPropertyChanged("InspectNull");
            }
        }

        private string _inspectTol;

        public string InspectTol
        {
            get => _inspectTol;
            set
            {
                _inspectTol = value;
                OnPropertyChanged("InspectTol");
            }
        }

        private string _uniqueIDPrefix;
        public string UniqueIDPrefix
        {
            get => _uniqueIDPrefix;
            set
            {
                _uniqueIDPrefix = value;
                OnPropertyChanged("UniqueIDPrefix");
            }
        }
        string clientimage;
        /// <summary>
        /// Null or empty falls back to a fixed logo file under the shared documents folder; the
        /// getter does not check that the file exists.
        /// </summary>
        public string ClientImage
        {
            get
            { if (clientimage == "" || clientimage == null) { return @"C:\Users\Public\Documents\CalvoMex\PLS\Images\logo.png"; }
                return
                        clientimage;
            }
            set
            {
                clientimage = value;
                OnPropertyChanged("ClientImage");
            }
        }

        private bool exportpathonnetwork;
        /// <summary>
        /// Computed on each read by asking the file system whether ExportPath names an existing
        /// directory. Directory.Exists returns false instead of throwing for missing, invalid or
        /// inaccessible paths. When ExportPath is unset, the relative path "None Set" is what gets
        /// checked.
        /// </summary>
        public bool ExportPathOnNetwork
        {
            get
            {
                if (Directory.Exists(ExportPath))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            set
            {
                exportpathonnetwork = value;
                OnPropertyChanged("ExportPathOnNetwork");
            }
        }

        private string exportpathFIS;
        public string ExportPathFIS
        {
            get
            {
                return exportpathFIS;
            }
            set
            {
                exportpathFIS = value;
                OnPropertyChanged("ExportPathFIS");
            }
        }
        private string fisusername;
        public string FISUsername
        {
            get
            {
                return fisusername;
            }
            set
            {
                fisusername = value;
                OnPropertyChanged("FISUsername");
            }
        }
        private string fispassword;
        public string FISPassword
        {
            get
            {
                return fispassword;
            }
            set
            {
                fispassword = value;
                OnPropertyChanged("FISPassword");
            }

        }
        private bool outputisserver;
        public bool OutputIsServer
        {
            get
            {
                return outputisserver;
            }
            set
            {
                outputisserver = value;
                // Also raises ServerSelected, since that flag is recomputed from this one and
                // InputIsServer on each read.
                OnPropertyChanged("OutputIsServer");
                OnPropertyChanged("ServerSelected");
            }
        }
        private bool outputisais;
        public bool  OutputIsAis
        {
            get
            {
                return outputisais;
            }
            set
            {
                outputisais = value;
                // Also raises AisSelected, which is recomputed from this flag and InputIsAis.
                OnPropertyChanged("OutputIsAis");
                OnPropertyChanged("AisSelected");
            }
        }

        private bool outputisaisip;
        public bool OutputIsAisIp
        {
            get
            {
                return outputisaisip;
            }
            set
            {
                outputisaisip = value;
                // Also raises AisIpSelected, which is recomputed from this flag and InputIsAisIp.
                OnPropertyChanged("OutputIsAisIp");
                OnPropertyChanged("AisIpSelected");
            }
        }

        private bool outputisqda;
        public bool OutputIsQDA
        {
            get
            {
                return outputisqda;
            }
            set
            {
                outputisqda = value;
                OnPropertyChanged("OutputIsQDA");
            }
        }

        private bool outputisinspect;
        public bool OutputIsInspect
        {
            get
            {
                return outputisinspect;
            }
            set
            {
                outputisinspect = value;
                OnPropertyChanged("OutputIsInspect");
            }
        }

        private bool outputisexport;
        public bool OutputIsExport
        {
            get
            {
                return outputisexport;
            }
            set
            {
                outputisexport = value;
                OnPropertyChanged("OutputIsExport");
            }
        }

        private bool outputiscsv;
        /// <summary>
        /// Each read copies this flag into IsAutoExport and raises IsAutoExport's notification on
        /// every read. The setter does not, so IsAutoExport catches up only on the next read of
        /// OutputIsCSV.
        /// </summary>
        public bool OutputIsCSV
        {
            get
            {
                if (outputiscsv == true)
                {
                    IsAutoExport = true;
                }
                else
                {
                    IsAutoExport = false;
                }
                return outputiscsv;
            }
            set
            {
                outputiscsv = value;
                OnPropertyChanged("OutputIsCSV");
            }
        }

        private bool outputisfiseqs;
        public bool OutputIsFisEqs
        {
            get
            {
                return outputisfiseqs;
            }
            set
            {
                outputisfiseqs = value;
                OnPropertyChanged("OutputIsFisEqs");
            }
        }
        private bool outputislast;
        public bool OutputIsLastMeas
        {
            get
            {
                return outputislast;
            }
            set
            {
                outputislast = value;
                OnPropertyChanged("OutputIsLastMeas");
            }
        }
        private bool outputistxt;
        public bool OutputIsTxt
        {
            get
            {
                return outputistxt;
            }
            set
            {
                outputistxt = value;
                OnPropertyChanged("OutputIsTxt");
            }
        }
        private string group;
        public string Group
        {
            get
            {
                return group;
            }
            set
            {
                group = value;
                OnPropertyChanged("Group");
            }
        }

        private string processtext;
        public string ProcessText
        {
            get
            {
                return processtext;
            }
            set
            {
                processtext = value;
                OnPropertyChanged("ProcessText");
            }
        }

        private string inspectionplan;
        public string InspectionPlan
        {
            get
            {
                return inspectionplan;
            }
            set
            {
                inspectionplan = value;
                OnPropertyChanged("InspectionPlan");
            }
        }

        private string aisip;
        public string AisIP 
        {
            get
            {
                return aisip;
            }
            set
            {
                aisip = value;
                OnPropertyChanged("AisIP");
            }
        }

        private bool aisselected;
        /// <summary>
        /// Recomputed on every read as OutputIsAis or InputIsAis, so a value assigned through the
        /// setter lasts only until the next read.
        /// </summary>
        public bool AisSelected
        {
            get
            {
                if (OutputIsAis == true || InputIsAis == true)
                {
                    aisselected = true;
                }
                else
                {
                    aisselected = false;
                }
                return aisselected;
            }
            set
            {
                aisselected = value;
                OnPropertyChanged("AisSelected");
            }
        }
        private bool aisipselected;
        /// <summary>
        /// Same pattern as AisSelected, combining OutputIsAisIp and InputIsAisIp.
        /// </summary>
        public bool AisIpSelected
        {
            get
            {
                if (OutputIsAisIp == true || InputIsAisIp == true) aisipselected = true;
                else aisipselected = false;
                return aisipselected;
            }
            set
            {
                aisipselected = value;
                OnPropertyChanged("AisIpSelected");
            }
        }
        private bool _aisSendVehicleComplete;
        public bool AISSendVehicleComplete
        {
            get => _aisSendVehicleComplete;
            set
            {
                _aisSendVehicleComplete = value;
                OnPropertyChanged("AISSendVehicleComplete");
            }
        }

        private string _vehicleCompleteAISMessage;
        public string VehicleCompleteAISMessage
        {
            get => _vehicleCompleteAISMessage;
            set
            {
                _vehicleCompleteAISMessage = value;
                OnPropertyChanged("VehicleCompleteAISMessage");
            }
        }

        private bool serverselected;
        /// <summary>
        /// Same pattern, true when either InputIsServer or OutputIsServer is set.
        /// </summary>
        public bool ServerSelected
        {
            get
            {
                if (InputIsServer == true || OutputIsServer == true)
                {
                    serverselected = true;
                }
                else
                {
                    serverselected = false;
                }
                return serverselected;
            }
            set
            {
                serverselected = value;
                OnPropertyChanged("ServerSelected");
            }
        }
        private bool outputisnone;//to determine which from list box is selected for Output
        public bool OutputIsNone
        {
            get
            {
                return outputisnone;
            }
            set
            {
                outputisnone = value;
                OnPropertyChanged("OutputIsNone");
            }
        }
        private bool inputisserver;//to determine if list box is selected for Input
        public bool InputIsServer
        {
            get
            {
                return inputisserver;
            }
            set
            {
                inputisserver = value;
                OnPropertyChanged("InputIsServer");
                OnPropertyChanged("ServerSelected");
            }
        }
        private bool inputisais;//to determine which from list box is selected for Input
        public bool InputIsAis
        {
            get
            {
                return inputisais;
            }
            set
            {
                inputisais = value;
                OnPropertyChanged("InputIsAis");
                OnPropertyChanged("AisSelected");
            }
        }
        private bool inputisaisip;//to determine which from list box is selected for Input
        public bool InputIsAisIp
        {
            get
            {
                return inputisaisip;
            }
            set
            {
                inputisaisip = value;
                OnPropertyChanged("InputIsAisIp");
                OnPropertyChanged("AisIpSelected");
            }
        }
        private bool inputisbarcode;//to determine which from list box is selected for Input
        public bool InputIsBarcode
        {
            get
            {
                return inputisbarcode;
            }
            set
            {
                inputisbarcode = value;
                OnPropertyChanged("InputIsBarcode");
            }
        }
        private string sqlserver;
        public string SQLServer
        {
            get
            {
                return sqlserver;
            }
            set
            {
                sqlserver = value;
                OnPropertyChanged("SQLServer");
            }
        }
        private string sqlserverip;
        public string SQLServerIP
        {
            get
            {
                return sqlserverip;
            }
            set
            {
                sqlserverip = value;
                OnPropertyChanged("SQLServerIP");
            }
        }

        /// <summary>
        /// Each read runs a new WMI query for Plug and Play devices whose caption contains "(COM"
        /// and pairs the results with SerialPort.GetPortNames. It returns a new list in
        /// GetPortNames order, so indexes held in SelectedComPort can point at a different port
        /// after ports are added or removed.
        /// </summary>
        public List<string> ComPortsAvailable
        {
            get
            {
                List<string> results = new List<string>();
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Caption like '%(COM%'"))
                {
                    var portnames = SerialPort.GetPortNames();
                    // The WMI results are read into a list once; the caption projection over that
                    // list is re-evaluated for each port lookup but does not query again. Matching
                    // includes the closing parenthesis, so "COM1" matches a caption containing
                    // "(COM1)" but not one containing "(COM10)".
                    var ports = searcher.Get().Cast<ManagementBaseObject>().ToList().Select(p => p["Caption"].ToString());
                    // One entry per port name the serial API reports, in the form "COM3 - <device
                    // caption>". With no WMI match the caption part is empty.
                    var portList = portnames.Select(n => n + " - " + ports.FirstOrDefault(s => s.Contains("(" + n + ")"))).ToList();
                    foreach (string res in portList)
                    {
                        results.Add(res);
                    }
                }
                return results;
            }
        }

        private string numofplsvalues;
        public string NumOfPLSValues
        {
            get
            {
                return numofplsvalues;
            }
            set
            {
                numofplsvalues = value;
                OnPropertyChanged("NumOfPLSValues");
            }
        }

        private string _selectedDefaultProfile;
        public string DefaultSpeedPodProfile
        {
            get=> _selectedDefaultProfile;
            set
            {
                _selectedDefaultProfile = value;
                OnPropertyChanged("DefaultSpeedPodProfile");
            }
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread, including when a notification is
        /// raised from inside one of the getters above.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Every setter and side-effecting getter in the class passes a string literal here, so
        /// renaming a property means editing its string as well.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }


        public event PropertyChangedEventHandler PropertyChanged;
    }
}
