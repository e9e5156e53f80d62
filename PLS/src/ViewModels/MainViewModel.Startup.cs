/*
 * Builds the main view model's runtime state when the application starts. SetUpMain derives
 * per-instance folders from the App startup parameter and moves older loose data and image files
 * into Settings and Images subfolders. It seeds a graph settings file, then loads settings and
 * uses them to pick the client action, units, language, export targets and an optional Rensaren
 * client. The exe config's connection strings are rewritten before the EF data context is created,
 * so the context opens the instance's own database files. Stored measurements are replayed newest
 * first through ImportPriorVins, and device connection, last-measurement lookup and scheduled
 * export start as background tasks. Power and session events reset the barcode scanner when
 * barcode input is configured.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;
using System.Collections;
using System.Data.Entity;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Configuration;
using System.Data.SqlServerCe;
using System.Reflection;
using System.Data.Common;
using System.Collections.Concurrent;

using PLS.Extensions;
using PLS.Data;
using PLS.Data.Events;
using PLS.Data.Constants;

using CalvoMex;
using CalvoMex.DRM;
using CalvoMex.EZAnything;
using CalvoMex.Data;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.MVVM;
using DRANERO;
using PLS;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Media.Media3D;
using PLS.Data.Models;
using ProfileManager = CalvoMex.EZAnything.Data.SettingProfiles.Persistence.ProfileManager;
using DevExpress.XtraPrinting;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.SettingProfiles.Persistence;
using System.IO.MemoryMappedFiles;
using CalvoMex.EZAnything.Data.SettingProfiles;
using System.Windows.Controls;
using System.Linq.Expressions;
using System.Windows.Media.TextFormatting;
using System.Security.Cryptography;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Resources;
using System.Windows.Ink;
using GalaSoft.MvvmLight;

namespace PLS.ViewModels
{
    public partial class MainViewModel : CalvoMex.MVVM.BindableBase
    {
        #region Member Variables

        // PLS Instance specific things
        public ObservableCollection<MeasurementControlViewModel> MeasurementControls { get; set; } = new ObservableCollection<MeasurementControlViewModel>();
        /// <summary>
        /// Public list of message strings; nothing in this part of the class adds to it.
        /// </summary>
        public List<string> UserMessages = new List<string>();
        /// <summary>
        /// Column names of the PLSMeasurements table, each wrapped in $$ markers, filled by
        /// ConnectDatabase from GetColumnNames.
        /// </summary>
        private List<String> DBHeaders = new List<String>();
        /// <summary>
        /// Fixed path, unlike the database paths SetUpMain builds from the startup parameter.
        /// </summary>
        private string _DBPath = @"C:\Users\Public\Documents\CalvoMex\PLS\data.mdf";


        /// <summary>
        /// Speed units as length per second, two imperial and three metric.
        /// </summary>
        private List<UnitsOfMeasurement_Legacy> _speedUnitsList
        = new List<UnitsOfMeasurement_Legacy>()
        {

            UnitsOfMeasurement_Legacy.FOOTsec,
            UnitsOfMeasurement_Legacy.INCHsec,
            UnitsOfMeasurement_Legacy.METERsec,
            UnitsOfMeasurement_Legacy.CENTIMETERsec,
            UnitsOfMeasurement_Legacy.MILLIMETERsec,
    
        };

        /// <summary>
        /// Force units: kilogram-force, newton and ounce-force.
        /// </summary>
        private List<UnitsOfMeasurement_Legacy> _forceUnitsList
        = new List<UnitsOfMeasurement_Legacy>()
        {
            UnitsOfMeasurement_Legacy.KILOGRAM_FORCE,
            UnitsOfMeasurement_Legacy.NEWTON,
            UnitsOfMeasurement_Legacy.OUNCE_FORCE ,

        };
        /// <summary>
        /// Starts at DoorOne until other code changes it.
        /// </summary>
        public DoorLocation enabledDoorEnum = CalvoMex.EZAnything.Data.DoorLocation.DoorOne;
        private int numchecks = 1;
        /// <summary>
        /// Filled by startupContext.LoadInputsAndOutputs. Until then it is empty, so the power and
        /// session handlers below find no BARCODE entry and do nothing.
        /// </summary>
        private List<string> Inputs = new List<string>();
        /// <summary>
        /// Tested below with string.Equals, an exact, case-sensitive match, so an entry of "tina"
        /// does not turn on the TINA settings.
        /// </summary>
        public List<string> Outputs = new List<string>();
        // The site's client action (setting clientAction), which adds its own exports to a door's.
        public ClientAction clientAction;
        /// <summary>
        /// True when the object is created; nothing in this part of the class clears it.
        /// </summary>
        public bool startup = true;
        /// <summary>
        /// Stays empty unless CheckExportPaths finds a DailyPath setting.
        /// </summary>
        private string PerMeasExportPath = "";
        /// <summary>
        /// Stays empty unless CheckExportPaths finds a LastMeasPath setting.
        /// </summary>
        private string LastMeasExportPath = "";
        /// <summary>
        /// Rebuilt from scratch by UpdateLicense(List&lt;int&gt;) each time new license features
        /// arrive.
        /// </summary>
        public List<Pl5Feature> PLSFeatures = new List<Pl5Feature>();
        /// <summary>
        /// Cleared in SetUpMain only when the stored CycleDoors setting is exactly "False".
        /// </summary>
        public bool CycleDoors = true;

        /// <summary>
        /// Maps each Measurement key to a list of PLSMeasurements.
        /// </summary>
        public Dictionary<Measurement, List<PLSMeasurements>> UniqueMeasurementToPLSMeasurements = new Dictionary<Measurement, List<PLSMeasurements>>();
        public List<PLSMeasurements> DisplayedMeasurementsFromImport = new List<PLSMeasurements>();
        /// <summary>
        /// Holds the stored measurements newest first. SetUpMain builds it with AddFirst over a
        /// date-ascending sequence.
        /// </summary>
        private LinkedList<PLSMeasurements> PLSLinked = new LinkedList<PLSMeasurements>();

        
        public List<PLS.Data.Models.HistoBarProps> SavedHistogramProperties = new List<PLS.Data.Models.HistoBarProps>();
        // A temp array to initially hold probe values before passing them along to stations
       
        public double[] temp = new double[12];
        /// <summary>
        /// vinOne through vinTwenty are twenty separate tables, each mapping a string key to an
        /// array of doubles.
        /// </summary>
        public Dictionary<string, double[]> vinOne = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinTwo = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinThree = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinFour = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinFive = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinSix = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinSeven = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinEight = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinNine = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinTen = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinEleven = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinTwelve = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinThirteen = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinFourteen = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinFifteen = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinSixteen = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinSeventeen = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinEighteen = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinNineteen = new Dictionary<string, double[]>();
        public Dictionary<string, double[]> vinTwenty = new Dictionary<string, double[]>();
        private CalvoMex.EZAnything.Data.Models.Model TempModel = new CalvoMex.EZAnything.Data.Models.Model();
        private bool _enableListView = true;
        /// <summary>
        /// Only the pie export starts with an offset, 85 on the left; the other three export
        /// margins start at zero.
        /// </summary>
        private Thickness _pieExportMargin = new Thickness(85, 0, 0, 0);
        private Thickness _histogramExportMargin = new Thickness(0, 0, 0, 0);
        private Thickness _trendlineExportMargin = new Thickness(0, 0, 0, 0);
        private Thickness _shiftBarExportMargin = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// Text of the automation button, starting as "Start".
        /// </summary>
        private string _automationbuttontext = "Start";
        public List<string> ProfileNamesUsedByPLSModels = new List<string>();

        private readonly object _consoleLock = new object();
        private readonly object _controlStationConsoleLock = new object();

        //Concurrent stack for messages pushed from treads that need to be shown to the user on the UI thread.
        private readonly ConcurrentStack<String> messagesToShowUser = new ConcurrentStack<String>();

        private System.Timers.Timer timer = new System.Timers.Timer();
        private Stopwatch DBSaveTime = new Stopwatch();
        public Measurement LastIncoming = new Measurement();
        private Stopwatch trayOpenTimer = new Stopwatch();
        private Stopwatch trayCloseTimer = new Stopwatch();
        public string driveLetter = "E";
        public string returnString = "";
        private bool _continueCheckingServer = true;
        public List<IExtensibleUI> MeasurementQueryables = new List<IExtensibleUI>();
        private ObservableCollection<CalvoMex.EZAnything.Data.Models.Model> modelCol = new ObservableCollection<CalvoMex.EZAnything.Data.Models.Model>();
        private ObservableCollection<PLSMeasurements> plsValues = new ObservableCollection<PLSMeasurements>();
        public List<Measurement> UnUsedMeasAtTimeOfBigScreenOpen = new List<Measurement>();
        public List<Measurement> UnUsedWindowMeasAtTimeOfBigScreenOpen = new List<Measurement>();
        public ObservableCollection<EZDevice> Devices { get; } = new ObservableCollection<EZDevice>();
        public List<DoorLocation> UsedLocationsOnVin = new List<DoorLocation>();
        private ObservableCollection<PLSMeasurements> TempMeasurements = new ObservableCollection<PLSMeasurements>();
        private Dictionary<string, double> modelfromfront = new Dictionary<string, double>();
        private Dictionary<string, double> modelfromrear = new Dictionary<string, double>();
        private ObservableCollection<string> workedVins = new ObservableCollection<string>();
        public Queue<AlertInfo> AlertQueue = new Queue<AlertInfo>();
        private PLS.Data.Models.LocationFinishedHolder _locationFinishedHolder = new PLS.Data.Models.LocationFinishedHolder();
        /// <summary>
        /// One shared Random, so values don't repeat the way instances created in quick succession
        /// with time-based seeds can.
        /// </summary>
        private Random rand = new Random();
        private readonly object deviceLock = new object();
        private string CreatedDate = "";
        public string TempVinHolder = "";
        private System.Timers.Timer automationTimer = new System.Timers.Timer();
        private string deviceconnectionstring = "";
        private string deviceconnectionsecondstring = "";
        public string TINAExportPath = "";
        public string TINAPassString = "";
        public string TINAFailString = "";
        public string TINANoneString = "";
        public bool TINAManualExport = true;
        public string PiWebExportPath = "";
        public bool PiWebManualExport = true;
        public string PiWebLIEFERANT = "";
        /// <summary>
        /// Starts at DateTime.MinValue, so any real date compares as later.
        /// </summary>
        private DateTime lastExportDate = DateTime.MinValue;
        /// <summary>
        /// Characters Windows forbids in file names: backslash, slash, colon, asterisk, question
        /// mark, angle brackets and pipe.
        /// </summary>
        private List<string> illegalCharList = new List<string>(new string[] { "\\", "/", ":", "*", "?", "<", ">", "|" });
        /// <summary>
        /// Starts empty, so any scanned VIN differs from it at first.
        /// </summary>
        private string lastVin = "";

        #endregion

        #region Constructor(s)
        /// <summary>
        /// Does no setup of its own. SetUpMain must run before members that rely on the settings,
        /// paths or data context.
        /// </summary>
        public MainViewModel() : base()
        {
        }

        #endregion

        #region Startup Method

        /// <summary>
        /// The order of steps matters. Paths come before settings, settings before anything that
        /// reads them, and the connection strings are saved and refreshed before the data context
        /// is built. Inputs and outputs load before the server check and the output-specific
        /// settings, and the background tasks start near the end.
        /// </summary>
        public void SetUpMain()
        {
            //register to some system events
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(OnPowerChanged);
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(OnSessionSwitch);
            // The Zebra scanner manager joins the port changes once it is started (StartZebraScanner).
            var startupContext = new StartupContext { owner = this };
            // startupContext keeps a back-reference to this view model through owner. Port-change
            // notifications go to it rather than to a method of this class.
            SerialPortService.PortsChanged += startupContext.OnPortsChanged;

            //Assign file paths for PLSInstance specific things

            PLSInstancebasepath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\";
            // Each path embeds the startup parameter, so instances started with different
            // parameters keep separate folders. For example, a parameter of PLS gives
            // ...\PLS\Settings\Settings.Data.
            SettingsBaseFilePath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\Settings\";
            SettingsDataFilePath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\Settings\Settings.Data";
            ImagesBaseFilePath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\Images";
            GraphSettingsFilePath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\Settings\GraphSettings.data";
            ExportBasePath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\Export\";
            // Runs before any folder work.
            PopulateComPorts();

            // Runs only when the Settings folder is missing, so the move below happens once per
            // instance folder.
            if (!Directory.Exists(SettingsBaseFilePath))
            {
                // CreateDirectory also creates the missing instance folder, so the GetFiles call
                // below has a folder to read.
                Directory.CreateDirectory(SettingsBaseFilePath);
                //Move data files to the new settings folder
                string[] paths = Directory.GetFiles(PLSInstancebasepath);
                // GetFiles returns only top-level files of the instance folder, not files in
                // subfolders.
                foreach (string path in paths)
                {
                    // A case-sensitive substring test on the full path: "Settings.Data" matches,
                    // but "GraphSettings.data" does not.
                    if (path.Contains(".Data"))
                    {
                        // File.Move throws an IOException if a file with that name already exists
                        // in the target folder.
                        File.Move(path, Path.Combine(SettingsBaseFilePath, Path.GetFileName(path)));
                    }
                }
            }
            // Same one-time migration for images; only paths containing lowercase ".png" move.
            if (!Directory.Exists(ImagesBaseFilePath))
            {
                Directory.CreateDirectory(ImagesBaseFilePath);
                //Move image files to the new images folder
                string[] paths = Directory.GetFiles(PLSInstancebasepath);
                foreach (string path in paths)
                {
                    // Case-sensitive, so "logo.PNG" stays where it is.
                    if (path.Contains(".png"))
                    {
                        File.Move(path, Path.Combine(ImagesBaseFilePath, Path.GetFileName(path)));
                    }
                }
            }
            // Seeded only when missing, so edited graph settings are never overwritten here.
            if (!File.Exists(GraphSettingsFilePath))
            {
                // File.Create returns an open FileStream. Closing it releases the handle so
                // AppendAllLines can open the file.
                File.Create(GraphSettingsFilePath).Close();
                List<string> gs = new List<string>();
                // Three default key=value lines, one per graph control; the values are
                // comma-separated numbers.
                gs.Add("GlobalPieControl=100");
                gs.Add("HistogramControl=100,8,2");
                gs.Add("TrendLineControl=500,15");
                File.AppendAllLines(GraphSettingsFilePath, gs);

            }


            // Settings.Data file creation is handled by the settings constructor if it does not exist, then a default file is created
            var ls = new CalvoMex.Data.Settings(new List<string>(new string[] { SettingsBaseFilePath }), "Settings");
            // Given to startupContext before any of its methods are called further down.
            startupContext.loadedSettings = ls;
            // The wrapper is the settings object every later GetSetting call here goes through.
            PLSSettings = new PLS.PLSSettings.PLSSettingsWrapper(ls);

            PLSConnect = new Connect(true, true, true, ((App)Application.Current).AppProductChecker, false);
            // Assign PLS connect to the settings wrapper

            PLSSettings.EZAConnect = PLSConnect;
            // Pod profiles live under the shared CalvoMex path and not under the instance
            // folder, so all instances share them.
            PLSInstance = new ProfileManager(Path.Combine(CalvoMex.Data.Settings.CalvoMexFullPath, "PLS\\Pod Profiles"));
            // The same ProfileManager instance goes to the settings wrapper and to
            // PLSProfileManager, so both see one set of pod profiles.
            PLSSettings.PLSInstance = PLSInstance;

            // Built from the shared PLSInstance so profile changes through either path stay in one
            // place.
            PLSProfileManager = new PLSProfileManager(PLSInstance);

            // Both dictionaries start empty here and are keyed by Model.
            OperationDict = new Dictionary<Model, List<PLS.Data.Operation>>();
            CurrentOperationListIndex = new Dictionary<Model, int>();

            // Called after PLSSettings exists, because CheckExportPaths reads settings through it.
            InitializeRebootSchedule();
            CheckExportPaths();
            // The site's client action, as the wizard sets it.
            switch (PLSSettings.GetSetting<string>("clientAction", "Demo"))
            {
                // The match is exact and case-sensitive. Any other value, including the default
                // "Demo", selects DemoCA.
                case "AisBox":
                    // Each client action receives this view model as its constructor argument.
                    clientAction = new AisBoxCA(this);
                    break;
                case "DrabetixMexico":
                    clientAction = new DrabetixMexicoCA(this);
                    break;
                default:
                    clientAction = new DemoCA(this);
                    break;
            }

            #region Client Logo Loading
            // Empty when the ClientImage setting is absent.
            ClientLogoPath = PLSSettings.GetSetting<string>("ClientImage", "");
            #endregion
            string noOfDatateg = PLSSettings.GetSetting<string>("NumberOfDataPoints", "350"); ;
            // An empty stored value also falls back to "350".
            if (String.IsNullOrEmpty(noOfDatateg))
            {
                noOfDatateg = "350";
            }
            
            // A non-numeric value such as "abc" sets DataPointAmount to 0. The raw string, not the
            // parsed number, still goes to StartReadDaily below.
            if (!int.TryParse(noOfDatateg, out int converted))
            {
                DataPointAmount = 0;
            }
            else
            {
                DataPointAmount = converted;
            }
            //Configure Export DB
            System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Reads the section from the exe's own config file, opened above with
            // ConfigurationUserLevel.None.
            ConnectionStringsSection section = (ConnectionStringsSection)configuration.GetSection("connectionStrings");
            // The name indexer returns null for an unknown name, so all five names must already
            // exist in the config or this throws. With a parameter of PLS this gives data
            // source=...\PLS\data.mdf.
            section.ConnectionStrings["DataBase"].ConnectionString = @"data source=C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\data.mdf";
            section.ConnectionStrings["Temp"].ConnectionString = @"data source=C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\Tempdata.mdf";
            section.ConnectionStrings["Export"].ConnectionString = @"data source=C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\Export.mdf";
            section.ConnectionStrings["DummyExport"].ConnectionString = @"data source=C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\DummyExport.mdf";
            // Unlike the others, this one points into the DailyDB subfolder.
            section.ConnectionStrings["ConvertTest"].ConnectionString = @"data source=C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam  + @"\DailyDB\data.mdf";
            
            // Writes the changed strings back to the exe's .config file, which needs write access
            // to the program folder.
            configuration.Save();

            // Drops ConfigurationManager's cached section, so the data context created below reads
            // the new strings instead of the ones loaded at startup.
            ConfigurationManager.RefreshSection("connectionStrings");

            ConnectionStringsSection test = (ConnectionStringsSection)configuration.GetSection("connectionStrings");

            //Initialize EF on PLS data persistence
            dataContext = new PLSDataContext("Database", true, false);
            // Receives the setting string as stored, even when it is empty or non-numeric.
            dataContext.StartReadDaily(noOfDatateg);
            
            
            // Subscribed after the context exists.
            dataContext.ImportProgressChanged += FireImportProgresschanged;

            UpdateDeviceConnectionIcon();
            // Starts with the disconnected image from the application's resources.
            ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/serverdisconnected.png"));

            DeviceConnectionStateCanChange = true;
            RecentVehControlPresent = false;
            // Not awaited, so device connection runs alongside the rest of setup, and any
            // exception stays inside the returned task.
            Task.Run(() => ConnectPLSDevices());
            // Determine target device type
            var TargetDeviceType01 = PLSSettings.GetSetting<string>("Device", "Speed");
            // The default "Speed" matches none of these names, so TargetDeviceType keeps its
            // previous value. "SensorPod" maps to PositionPod.
            if (TargetDeviceType01 == "EnergyPod")
            {
                TargetDeviceType = CalvoMex.EZAnything.Data.DeviceType.EnergyPod;
            }
            else if (TargetDeviceType01 == "SpeedPod")
            {
                TargetDeviceType = CalvoMex.EZAnything.Data.DeviceType.SpeedPod;
            }
            else if (TargetDeviceType01 == "PressurePod")
            {
                TargetDeviceType = CalvoMex.EZAnything.Data.DeviceType.PressurePod;
            }

            else if (TargetDeviceType01 == "ForcePod")
            {
                TargetDeviceType = CalvoMex.EZAnything.Data.DeviceType.ForcePod;
            }
            else if (TargetDeviceType01 == "SensorPod")
            {
                TargetDeviceType = CalvoMex.EZAnything.Data.DeviceType.PositionPod;
            }
            // Only the exact string "False" turns cycling off; "false" or "0" leaves CycleDoors
            // true.
            if (PLSSettings.GetSetting<string>("CycleDoors", Boolean.TrueString) == Boolean.FalseString)
            {
                CycleDoors = false;
            }


            #region Loading Make/Model Information
            NewLoadSpec();
            #endregion

            #region Load PLS Values from DB

            // Holds the DbSet that Load() fills below.
            plsMeasurementsDbSet = dataContext.PLSValues;

            // Load() pulls every row into the context, and Local then exposes them as an
            // ObservableCollection that tracks later adds and removes.
            plsMeasurementsDbSet.Load();
            PLSValues = plsMeasurementsDbSet.Local;

            // Ascending by DateTime, then AddFirst puts each newer item in front. Times 1, 2, 3
            // give the list 3, 2, 1.
            ObservableCollection<PLSMeasurements> ordered = new ObservableCollection<PLSMeasurements>(PLSValues.OrderBy(PLS => PLS.DateTime));
            foreach (PLSMeasurements pls in ordered)
            {
                PLSLinked.AddFirst(pls);
            }

            // Walks newest first and skips rows with a null Vin.
            foreach (PLSMeasurements item in PLSLinked)
            {
                if (!(item.Vin == null))
                {
                    // Only the first two slots of temp are overwritten per row before
                    // ImportPriorVins runs; the rest keep earlier values.
                    temp[0] = item.RawAverageValue;
                    temp[1] = item.LedState;


                    ImportPriorVins( item);
                }
            }
            #endregion
            // Inputs and Outputs from Settings.data, the barcode scanner, software validation and
            // the AIS box port; CheckServerStatus and the outputs below read them.
            startupContext.LoadInputsAndOutputs();
            // Sets the placeholder location before the server check and the timers start.
            AssignAutoLocation();
            CheckServerStatus();

            // Interval of 1000 ms. AutoReset defaults to true, and with no SynchronizingObject,
            // Elapsed fires each second on a thread-pool thread, not the UI thread.
            alertTimer = new System.Timers.Timer(1000);

            alertTimer.Elapsed += CheckAlerts;
            alertTimer.Start();

            

            // The stored int is cast to the enum without a range check, so an undefined number
            // becomes an undefined enum value. Defaults are millimetre per second, joule and
            // newton.
            DefaultSpeed = (UnitsOfMeasurement_Legacy)(PLSSettings.GetSetting<int>("SpeedUnits", (int)UnitsOfMeasurement_Legacy.MILLIMETERsec));
            DefaultEnergy = (UnitsOfMeasurement_Legacy)(PLSSettings.GetSetting<int>("EnergyUnits", (int)UnitsOfMeasurement_Legacy.JOULE)); //Joule
            DefaultForce = (UnitsOfMeasurement_Legacy)(PLSSettings.GetSetting<int>("ForceUnits", (int)UnitsOfMeasurement_Legacy.NEWTON)); //Newton
            // Runs after the three defaults are set.
            LoadUnitSettings();

            // Reads the TINA settings only when that output is configured; otherwise the fields
            // keep their initial values.
            if (Outputs.Any(x => x.Equals("TINA")))
            {
                // The default path lies under the common documents folder. TINA defaults to manual
                // export, while PiWeb below defaults to automatic.
                TINAExportPath = PLSSettings.GetSetting<string>("TINAExportPath", Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Export\TINA");
                TINAManualExport = PLSSettings.GetSetting<bool>("TINAManualExport", true);

                TINAPassString = PLSSettings.GetSetting<string>("TINAPassString", "Pass");
                TINAFailString = PLSSettings.GetSetting<string>("TINAFailString", "Fail");
                TINANoneString = PLSSettings.GetSetting<string>("TINANoneString", "None");
            }

            // Reads the PiWeb settings only when that output is configured.
            if (Outputs.Any(x => x.Equals("PiWeb")))
            {
                PiWebExportPath = PLSSettings.GetSetting<string>("PiWebExportPath", Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Export\PiWeb");
                PiWebManualExport = PLSSettings.GetSetting<bool>("PiWebManualExport", false);
                PiWebLIEFERANT = PLSSettings.GetSetting<string>("PiWebLIEFERANT", "Plant 1");
            }

            // Each of these flags defaults to false when its setting is absent.
            UseLegacyDatabaseExportFormat = PLSSettings.GetSetting<bool>("UseLegacyDatabaseExportFormat", false);

            TwoWindowMode = PLSSettings.GetSetting<bool>("TwoWindowMode", false);
            RecycleMode = PLSSettings.GetSetting<bool>("RecycleMode", false);
            RensarenMode = PLSSettings.GetSetting<bool>("RensarenMode", false);
            // The property and its setting key have different names, so renaming either one loses
            // the stored value.
            BradetoMode = PLSSettings.GetSetting<bool>("MercedesMode", false);

            UseGerman = PLSSettings.GetSetting<bool>("UseGerman", false);
            UseSpanish = PLSSettings.GetSetting<bool>("UseSpanish", false);
            UseSlovak = PLSSettings.GetSetting<bool>("UseSlovak", false);

            // German wins if several language flags are true, then Spanish, then Slovak; with none
            // set the culture is en-US.
            if (UseGerman)
            {
                TranslationSource.Instance.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            }
            else if (UseSpanish)
            {
                TranslationSource.Instance.CurrentCulture = new System.Globalization.CultureInfo("es-ES");
            }
            else if (UseSlovak)
            {
                TranslationSource.Instance.CurrentCulture = new System.Globalization.CultureInfo("sk-SK");
            }
            else
            {
                TranslationSource.Instance.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            }

            // Everything for Rensaren is set up only when RensarenMode is on.
            if (RensarenMode)
            {
                // Defaults to the loopback address and port 38102 when the settings are absent.
                string tempIP = PLSSettings.GetSetting<string>("RensarenIPAddress", IPAddress.Loopback.ToString());
                int port = PLSSettings.GetSetting<int>("RensarenPort", 38102);
                IPAddress ip;
                // An unparsable address reports an error and leaves rensarenClient and rensarenCts
                // unassigned, so later code must handle them being null.
                if (!IPAddress.TryParse(tempIP, out ip))
                {
                    // Reported through OnError with a "Rensaren Mode" source, and startup
                    // continues.
                    OnError(this, new CalvoMex.EZAnything.ErrorEventArgs("Invalid IP Address.", "Rensaren Mode", null));
                }
                else
                {
                    // The cancellation source is created together with the client, so both are set
                    // or both stay unassigned.
                    rensarenCts = new CancellationTokenSource();
                    rensarenClient = new Rensaren(ip, port);
                    // Console output and incoming requests from the client go to handlers on this
                    // view model.
                    rensarenClient.ConsoleWriteLine += RensarenConsoleLogger;
                    rensarenClient.RequestReceived += RensarenClient_RequestReceived;

                }

            }

            PLSSettings.GetSetting<int>("PositionUnits", 0);
            // Discarded task, so nothing waits for it and a failure is not observed here.
            _ = Task.Run(async () => await GetLastMeasurement());
            // The daily auto-export (settings AutoExport, ExportTime) checks the time from now on.
            _ = Task.Run(startupContext.ExportAsync);

            // Checked last, so the message appears only after the rest of setup has run.
            if (ReplaceSpec)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("Your spec file has been replaced with a default one", "Replaced File", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            
        }
        #endregion
        #region Homemade DB Functions (Not used)
        /// <summary>
        /// Loads the SQL Server Compact 4.0 assembly by strong name through reflection, builds a
        /// connection from GetConnectionString and reads the table's headers into DBHeaders.
        /// Returns false on any exception, including when the assembly cannot be found.
        /// </summary>
        private bool ConnectDatabase(string file, string password)
        {
            DbConnection connection = null;
            string connectionString = GetConnectionString(file, password);

            try
            {
                // The full strong name loads only that exact version and public key token.
                Assembly a = Assembly.Load("System.Data.SqlServerCe, Version=4.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                if (a != null)
                {
                    // Calls the constructor that takes the connection string. The `as` cast yields
                    // null if the result is not a DbConnection.
                    connection = a.CreateInstance("System.Data.SqlServerCe.SqlCeConnection", false, BindingFlags.CreateInstance, null,
                        new object[] { connectionString }, null, null) as DbConnection;
                  
                    if (connection == null)
                    {
                        return false;
                    }

                    // GetColumnNames opens the connection itself; it is closed right after.
                    IEnumerable<string> headers = GetColumnNames(connection);
                    connection.Close();
                    // The cast holds because GetColumnNames always returns a List<string>.
                    DBHeaders = (List<string>)headers;

                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the column names of PLSMeasurements, read from the reader's schema rather than
        /// from any row, each wrapped as "$$Name$$".
        /// </summary>
        private IEnumerable<string> GetColumnNames(DbConnection connection)
        {
            var columnNames = new List<string>();
            connection.Open();
            var command = connection.CreateCommand();
            // The "1=0" condition returns no rows but still gives a reader with the table's full
            // schema.
            command.CommandText = "select * from PLSMeasurements where 1=0";
            var reader = command.ExecuteReader();
            // With zero rows this loop exits at once.
            while (reader.Read())
            {
            }
            // GetSchemaTable returns one row per column, with its name under "ColumnName".
            var columns = reader.GetSchemaTable();
            foreach (DataRow dataRow in columns.Rows)
            {
                // A column named Vin becomes "$$Vin$$".
                columnNames.Add("$$" + dataRow.Field<string>("ColumnName") + "$$");
            }
            return columnNames;
        }
        /// <summary>
        /// Builds a SQL Server Compact connection string. Path "C:\x.sdf" with password "p" gives:
        /// Data Source=C:\x.sdf; Max Database Size=4091; Password="p".
        /// </summary>
        private string GetConnectionString(string path, string password)
        {
            // Max Database Size is given in megabytes; 4091 is the largest value that engine
            // accepts.
            var builder = "Data Source=" + path + "; Max Database Size=4091";
            if (!string.IsNullOrEmpty(password))
            {
                builder += "; Password=\"" + password + "\"";
            }
            var isReadOnly = false;
            // Any error reading the attributes, such as a missing file, is swallowed and the file
            // is treated as writable.
            try
            {
                var fileInfo = new FileInfo(path);
                isReadOnly = (fileInfo.Attributes & FileAttributes.ReadOnly) != 0;
            }
            catch (Exception)
            {
            }
            // A read-only file opens in read-only mode, with temp files sent to the user's temp
            // folder.
            if (isReadOnly)
            {
                builder += "; Mode=Read Only; Temp Path=\"" + System.IO.Path.GetTempPath() + "\"";
            }
            return builder;
        }
        #endregion
        #region Export Setup

        /// <summary>
        /// Attempts to determine if the export paths are valid, and if so uses them. Otherwise,
        /// create paths in failsafe location (same folder as current PLSInstance files).
        /// </summary>
        private void CheckExportPaths()
        {
            // An empty or missing setting leaves LastMeasExportPath as its initial empty string.
            if (PLSSettings.GetSetting<string>("LastMeasPath", "") != "")
            {
                LastMeasExportPath = PLSSettings.GetSetting<string>("LastMeasPath", "");

                // If CreateDirectory throws (bad drive, no access), the path falls back to the
                // instance's Logging folder. That folder is not created here.
                try
                {
                    if (!Directory.Exists(LastMeasExportPath))
                    {
                        Directory.CreateDirectory(LastMeasExportPath);
                    }
                }
                catch (Exception e)
                {
                    LastMeasExportPath = PLSInstancebasepath + @"Logging\";
                    Console.WriteLine("LastMeas Path could not be created " + e.ToString());
                    Console.WriteLine("Changed LastMeas path to " + LastMeasExportPath);
                }
            }

            // Same pattern for the per-measurement path, read from the DailyPath setting.
            if (PLSSettings.GetSetting<string>("DailyPath", "") != "")
            {
                PerMeasExportPath = PLSSettings.GetSetting<string>("DailyPath", "");

                try
                {
                    if (!Directory.Exists(PerMeasExportPath))
                    {
                        Directory.CreateDirectory(PerMeasExportPath);
                    }
                }
                catch (Exception e)
                {
                    PerMeasExportPath = PLSInstancebasepath + @"Logging\";
                    Console.WriteLine("PerMeas Path could not be created " + e.ToString());
                    Console.WriteLine("Changed PerMeas path to " + PerMeasExportPath);
                }
            }
        }
        #endregion
        #region Addit/ Remove Location to/ from PLS meas collection plus auto logic

        /// <summary>
        /// Assigns a placeholder location with a blank vehicle as the current location.
        /// </summary>
        public void AssignAutoLocation()
        {
            // Replaces any current location with a Hood location on a vehicle whose three values
            // are zero strings.
            CurrentLocation = new Location("randomLocation", new Vehicle("00000000000000000", "00000000000000000", "00000000000000000"), DoorLocation.Hood);
        }

        /// <summary>
        /// Stores the key status and refreshes the connection icon.
        /// </summary>
        public void UpdateLicense(EzKey.EzKeyStatus keyStatus)
        {
           KeyStatus = keyStatus;
           UpdateDeviceConnectionIcon();
        }
        /// <summary>
        /// Same effect as UpdateLicense(EzKeyStatus), plus a console line.
        /// </summary>
        public void ForceCheckFinished(EzKey.EzKeyStatus keyStatus)
        {
            Console.WriteLine("Updated ui and checked the license so we don't have to wait untill continuouschecker checks itself");
            KeyStatus = keyStatus;
            UpdateDeviceConnectionIcon();
        }
        /// <summary>
        /// Clearing first keeps repeated calls from adding duplicates. PerformWeld is always
        /// present; a list containing (int)Pl5Feature.POUpload gives PerformWeld then POUpload.
        /// </summary>
        public void UpdateLicense(List<int> NewFeatures)
        {
            Console.WriteLine("Updating PLS License features");
            PLSFeatures.Clear();
            PLSFeatures.Add(Pl5Feature.PerformWeld);
            if (NewFeatures.Contains((int)Pl5Feature.POUpload))
            {
                Console.WriteLine("License contains VIN");
                PLSFeatures.Add(Pl5Feature.POUpload);
            }
        }

        #endregion

        #region Scanner/Data Collection Systems - Read/Write Conditions - Counts and Scan Check



        #region SystemEvents Code To Handle Power Changes ect
        // Attempts to find the barcode scanner after a resume or unlock, as after a port change.
        private const int NoConnectionRetries = 10;

        /// <summary>
        /// Only Resume does anything. The reset, delay and icon check all sit inside the try, so
        /// any failure there is swallowed; being async void, the handler has no caller to report to
        /// anyway.
        /// </summary>
        [SuppressMessage("Usage", "IDE0059: Unnecessary assignment of a value", Justification = "<Pending>")]
        private async void OnPowerChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case Microsoft.Win32.PowerModes.Resume:
                    try
                    {
                        if (this.Inputs.Contains(InputTypes.BARCODE))
                        {
                            ScannerManager.Reset();
                            // Waits refreshRateMS after the reset before checking the connection.
                            await Task.Delay(refreshRateMS);
                            CheckAndUpdateBarcodeIcon(NoConnectionRetries);
                        }

                    }
                    catch
                    {
                        // Do Nothing
                    }
                    break;
                case Microsoft.Win32.PowerModes.StatusChange:
                    break;
                case Microsoft.Win32.PowerModes.Suspend:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Acts only on logon and unlock, and returns early when no scanner manager exists yet.
        /// </summary>
        private async void OnSessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            switch (e.Reason)
            {
                case Microsoft.Win32.SessionSwitchReason.SessionLogon:
                case Microsoft.Win32.SessionSwitchReason.SessionUnlock:
                    if (this.Inputs.Contains(InputTypes.BARCODE))
                    {
                        if (ScannerManager is null)
                        {
                            return;
                        }

                        // Only Reset is guarded; its failure is logged and the delay and icon
                        // check still run.
                        try
                        {
                            ScannerManager.Reset();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Scanner Manager failed to reconnect : " + ex.ToString());
                        }

                        // Same wait-then-check sequence as after a resume.
                        await Task.Delay(refreshRateMS);
                        CheckAndUpdateBarcodeIcon(NoConnectionRetries);
                    }
                    break;
            }
        }
        #endregion


        #endregion
    }
}
