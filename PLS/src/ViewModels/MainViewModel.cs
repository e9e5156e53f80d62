/*
 * Holds the state of MainViewModel as fields and bindable properties, with no logic beyond
 * assignment. Most display data comes in sets of six, one per location (LHFR, LHRR, RHFR, RHRR,
 * Trunk and Hood), with a parallel "Window" set. Each set covers text, brush, unit and enabled
 * flag. Bindable properties use one of two patterns: store the backing field and call
 * OnPropertyChanged, or pass the field by ref to SetValue. Plain public fields and auto-properties
 * raise no change notification. Other members hold database sets, chart sample counts, file paths,
 * timers, the serial port and the Rensaren, Bradeto and ControlStation clients.
 */
using CalvoMex.BarcodeInput.Scanner;
using CalvoMex.DRM;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using PLS.Data.Models;
using PLS.PLSSettings;
using PLS.Utils;
using DRANERO;
using AssemblyData = DRANERO.Plus.AssemblyData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Timer = System.Timers.Timer;

namespace PLS.ViewModels
{
    public partial class MainViewModel : CalvoMex.MVVM.BindableBase
    {
        #region Private backed properties

        /// <summary>
        /// Database data context for actionable operations (save, edit, delete...)
        /// </summary>
        public Data.PLSDataContext dataContext { get; set; }

        /// <summary>
        /// "Connection" to the PLS database (view table connected to)
        /// </summary>
        private DbSet<Measurement> measurements;

        /// <summary>
        /// Entity Framework set of PLSMeasurements rows, kept beside the Measurement set above; it
        /// is null until assigned because it has no initializer.
        /// </summary>
        private DbSet<PLSMeasurements> plsMeasurementsDbSet;

        /// <summary>
        /// Location and tolerance group currently selected; both start null.
        /// </summary>
        private Location currentLocation;
        private ToleranceGroup currentToleranceGroup;
        /// <summary>
        /// One summary Measurement per door location plus the lowest closed one; like every
        /// reference field without an initializer, each starts null.
        /// </summary>
        private Measurement hoodSummaryMeasurement;
        private Measurement lhfrSummaryMeasurement;
        private Measurement lhrrSummaryMeasurement;
        private Measurement lowestClosedMeasurement;
        private Measurement rhfrSummaryMeasurement;
        private Measurement rhrrSummaryMeasurement;
        /// <summary>
        /// Public counters that start at zero; any code may change them directly, and no
        /// notification is raised.
        /// </summary>
        public int count = 0;
        public int incomingcount = 0;
        public int IncomingWindowTrendCount = 0;
        /// <summary>
        /// Handles to the two scanner managers and the settings wrapper; all are null until set.
        /// </summary>
        public ZebraScannerManager ScannerManager;
        public ToughBookManager ToughScannerManager;
        public PLSSettingsWrapper PLSSettings;
        private Measurement trunkSummaryMeasurement;
        /// <summary>
        /// Per-location Measurement slots, one for each of the four doors and the trunk.
        /// </summary>
        private Measurement LeftFront;
        private Measurement LeftRear;
        private Measurement RightFront;
        private Measurement RightRear;
        private Measurement TrunkMeas;
        /// <summary>
        /// One number per location; each *Eval field below pairs one to one with a field here
        /// (LFDoor with LFEval, Hood with HoodEval), and all start at 0.0.
        /// </summary>
        public double LFDoor;
        public double RFDoor;
        public double LRDoor;
        public double RRDoor;
        public double Trunk;
        public double Hood;
        public double LFEval;
        public double RFEval;
        public double LREval;
        public double RREval;
        public double TrunkEval;
        public double HoodEval;

        public CalvoMex.EZAnything.Connect PLSConnect { get; set; }
        /// <summary>
        /// These three flags start false; UserInitDisconnect is private while the other two are
        /// public.
        /// </summary>
        public bool VinReceivedFromAis = false;
        public bool ReplaceSpec = false;
        private bool UserInitDisconnect = false;

        /// <summary>
        /// Status value of the key check; as a field it raises no notification when it changes.
        /// </summary>
        public CalvoMex.DRM.EzKey.EzKeyStatus KeyStatus;

        public DeviceType TargetDeviceType { get; set; }

        /// <summary>
        /// Backing fields for twenty VIN text slots, exposed one to one by the VinOneText to
        /// VinTwentyText properties below.
        /// </summary>
        private string _vinOneText;
        private string _vinTwoText;
        private string _vinThreeText;
        private string _vinFourText;
        private string _vinFiveText;
        private string _vinSixText;
        private string _vinSevenText;
        private string _vinEightText;
        private string _vinNineText;
        private string _vinTenText;
        private string _vinElevenText;
        private string _vinTwelveText;
        private string _vinThirteenText;
        private string _vinFourteenText;
        private string _vinFifteenText;
        private string _vinSixteenText;
        private string _vinSeventeenText;
        private string _vinEighteenText;
        private string _vinNineteenText;
        private string _vinTwentyText;

        /// <summary>
        /// Each VIN setter stores the value, then raises the change notification on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public string VinOneText { get => _vinOneText; set { _vinOneText = value; OnPropertyChanged(); } }
        public string VinTwoText { get => _vinTwoText; set { _vinTwoText = value; OnPropertyChanged(); } }
        public string VinThreeText { get => _vinThreeText; set { _vinThreeText = value; OnPropertyChanged(); } }
        public string VinFourText { get => _vinFourText; set { _vinFourText = value; OnPropertyChanged(); } }
        public string VinFiveText { get => _vinFiveText; set { _vinFiveText = value; OnPropertyChanged(); } }
        public string VinSixText { get => _vinSixText; set { _vinSixText = value; OnPropertyChanged(); } }
        public string VinSevenText { get => _vinSevenText; set { _vinSevenText = value; OnPropertyChanged(); } }
        public string VinEightText { get => _vinEightText; set { _vinEightText = value; OnPropertyChanged(); } }
        public string VinNineText { get => _vinNineText; set { _vinNineText = value; OnPropertyChanged(); } }
        public string VinTenText { get => _vinTenText; set { _vinTenText = value; OnPropertyChanged(); } }
        public string VinElevenText { get => _vinElevenText; set { _vinElevenText = value; OnPropertyChanged(); } }
        public string VinTwelveText { get => _vinTwelveText; set { _vinTwelveText = value; OnPropertyChanged(); } }
        public string VinThirteenText { get => _vinThirteenText; set { _vinThirteenText = value; OnPropertyChanged(); } }
        public string VinFourteenText { get => _vinFourteenText; set { _vinFourteenText = value; OnPropertyChanged(); } }
        public string VinFifteenText { get => _vinFifteenText; set { _vinFifteenText = value; OnPropertyChanged(); } }
        public string VinSixteenText { get => _vinSixteenText; set { _vinSixteenText = value; OnPropertyChanged(); } }
        public string VinSeventeenText { get => _vinSeventeenText; set { _vinSeventeenText = value; OnPropertyChanged(); } }
        public string VinEighteenText { get => _vinEighteenText; set { _vinEighteenText = value; OnPropertyChanged(); } }
        public string VinNineteenText { get => _vinNineteenText; set { _vinNineteenText = value; OnPropertyChanged(); } }
        public string VinTwentyText { get => _vinTwentyText; set { _vinTwentyText = value; OnPropertyChanged(); } }

        /// <summary>
        /// Backing fields for histogram and trend settings and the front and rear door differences;
        /// numbers start at zero and the icon at null.
        /// </summary>
        private BitmapImage _deviceConnectionIcon;
        private double _histointerval;
        private int _histobars;
        private int _addedhistoauto ;
        private double _FrontDoorsDif;
        private double _RearDoorsDif;
        private int _trendreadin;
        private int _trendincoming;
        public Pl5Feature pLS { get; set; }
        /// <summary>
        /// Same store-then-notify pattern as the VIN properties; HistoBars and AddedHistoAuto are
        /// int, while HistoInterval and the two Dif values are double.
        /// </summary>
        public BitmapImage DeviceConnectionIcon { get => _deviceConnectionIcon; set { _deviceConnectionIcon = value; OnPropertyChanged(); } }
        public double HistoInterval { get => _histointerval; set { _histointerval = value; OnPropertyChanged(); } }
        public int HistoBars { get => _histobars; set { _histobars = value; OnPropertyChanged(); } }
        public int AddedHistoAuto { get => _addedhistoauto; set { _addedhistoauto = value; OnPropertyChanged(); } }
        public double FrontDoorsDif { get => _FrontDoorsDif; set { _FrontDoorsDif = value; OnPropertyChanged(); } }
        public double RearDoorsDif { get => _RearDoorsDif; set { _RearDoorsDif = value; OnPropertyChanged(); } }
        public int TrendReadIn { get => _trendreadin; set { _trendreadin = value; OnPropertyChanged(); } }
        public int TrendIncoming { get => _trendincoming; set { _trendincoming = value; OnPropertyChanged(); } }
        /// <summary>
        /// Auto-properties raise no change notification, so a binding reads their value once and
        /// misses later changes.
        /// </summary>
        public int DataPointAmount { get; set; }
        public bool RecentVehControlPresent { get; set; }
        private BitmapImage _serverConnectionIcon;
        public BitmapImage ServerConnectionIcon { get => _serverConnectionIcon; set { _serverConnectionIcon = value; OnPropertyChanged(); } }
        private string _serverConnectionText;
        /// <summary>
        /// Unlike most setters here, this one hands the backing field by ref to SetValue, which
        /// performs the store and the notification.
        /// </summary>
        public string ServerConnectionText { get => _serverConnectionText; set => SetValue(ref _serverConnectionText, value); }

        private string _lhfrgap;
        /// <summary>
        /// The property name is passed as a literal string, so renaming LHFRGap without changing
        /// the string breaks the notification for bindings.
        /// </summary>
        public string LHFRGap { get => _lhfrgap; set { _lhfrgap = value; OnPropertyChanged("LHFRGap"); } }

        /// <summary>
        /// One brush per location, declared in one statement; each has a notifying property below.
        /// </summary>
        private Brush _LHFRcolor, _LHRRcolor, _RHFRcolor,_RHRRcolor,_trunkcolor, _hoodcolor;
        public Brush LHFRColor { get => _LHFRcolor; set { _LHFRcolor = value; OnPropertyChanged(); } }
        public Brush LHRRColor { get => _LHRRcolor; set { _LHRRcolor = value; OnPropertyChanged(); } }
        public Brush RHFRColor { get => _RHFRcolor; set { _RHFRcolor = value; OnPropertyChanged(); } }
        public Brush RHRRColor { get => _RHRRcolor; set { _RHRRcolor = value; OnPropertyChanged(); } }
        public Brush TrunkColor { get => _trunkcolor; set { _trunkcolor = value; OnPropertyChanged(); } }
        public Brush HoodColor { get => _hoodcolor; set { _hoodcolor = value; OnPropertyChanged(); } }

        private Brush _lhfrWindowColor;
        /// <summary>
        /// Window brushes use the SetValue pattern, while the door brushes above call
        /// OnPropertyChanged directly.
        /// </summary>
        public Brush LHFRWindowColor { get => _lhfrWindowColor; set => SetValue(ref _lhfrWindowColor, value); }
        private Brush _lhrrWindowColor;
        public Brush LHRRWindowColor { get => _lhrrWindowColor; set => SetValue(ref _lhrrWindowColor, value); }
        private Brush _rhfrWindowColor;
        public Brush RHFRWindowColor { get => _rhfrWindowColor; set => SetValue(ref _rhfrWindowColor, value); }
        private Brush _rhrrWindowColor;
        public Brush RHRRWindowColor { get => _rhrrWindowColor; set => SetValue(ref _rhrrWindowColor, value); }
        private Brush _hoodWindowColor;
        public Brush HoodWindowColor { get => _hoodWindowColor; set => SetValue(ref _hoodWindowColor, value); }
        private Brush _trunkWindowColor;
        public Brush TrunkWindowColor { get => _trunkWindowColor; set => SetValue(ref _trunkWindowColor, value); }

        /// <summary>
        /// Unit strings, six for the doors and six for the windows, in the same location order as
        /// the brushes.
        /// </summary>
        private string _lhfrUnit, _lhrrUnit, _rhfrUnit, _rhrrUnit, _trunkUnit, _hoodUnit;
        private string _lhfrWindowUnit, _lhrrWindowUnit, _rhfrWindowUnit, _rhrrWindowUnit, _hoodWindowUnit, _trunkWindowUnit;
        public string LHFRUnit { get => _lhfrUnit; set { _lhfrUnit = value; OnPropertyChanged(); } }
        public string LHRRUnit { get => _lhrrUnit; set { _lhrrUnit = value; OnPropertyChanged(); } }
        public string RHFRUnit { get => _rhfrUnit; set { _rhfrUnit = value; OnPropertyChanged(); } }
        public string RHRRUnit { get => _rhrrUnit; set { _rhrrUnit = value; OnPropertyChanged(); } }
        public string TrunkUnit { get => _trunkUnit; set { _trunkUnit = value; OnPropertyChanged(); } }
        public string HoodUnit { get => _hoodUnit; set { _hoodUnit = value; OnPropertyChanged(); } }
        public string LHFRWindowUnit { get => _lhfrWindowUnit; set { _lhfrWindowUnit = value; OnPropertyChanged(); } }
        public string LHRRWindowUnit { get => _lhrrWindowUnit; set { _lhrrWindowUnit = value; OnPropertyChanged(); } }
        public string RHFRWindowUnit { get => _rhfrWindowUnit; set { _rhfrWindowUnit = value; OnPropertyChanged(); } }
        public string RHRRWindowUnit { get => _rhrrWindowUnit; set { _rhrrWindowUnit = value; OnPropertyChanged(); } }
        public string HoodWindowUnit { get => _hoodWindowUnit; set { _hoodWindowUnit = value; OnPropertyChanged(); } }
        public string TrunkWindowUnit { get => _trunkWindowUnit; set { _trunkWindowUnit = value; OnPropertyChanged(); } }

        /// <summary>
        /// Image paths are public fields, not properties, so changing them raises no notification
        /// to bindings.
        /// </summary>
        public string LFDoorImage, LRDoorImage, RFDoorImage, RRDoorImage, HoodImage, TrunkImage;
        public string LFWindowImage, LRWindowImage, RFWindowImage, RRWindowImage, HoodWindowImage, TrunkWindowImage;

        /// <summary>
        /// Display texts per location, twelve backing fields with twelve notifying properties.
        /// </summary>
        private string _lhfrtext, _lhrrtext, _rhfrtext, _rhrrtext, _trunktext, _hoodtext;
        private string _lhfrWindowText, _lhrrWindowText, _rhfrWindowText, _rhrrWindowText, _hoodWindowText, _trunkWindowText;
        public string LHFRText { get => _lhfrtext; set { _lhfrtext = value; OnPropertyChanged(); } }
        public string LHRRText { get => _lhrrtext; set { _lhrrtext = value; OnPropertyChanged(); } }
        public string RHFRText { get => _rhfrtext; set { _rhfrtext = value; OnPropertyChanged(); } }
        public string RHRRText { get => _rhrrtext; set { _rhrrtext = value; OnPropertyChanged(); } }
        public string TrunkText { get => _trunktext; set { _trunktext = value; OnPropertyChanged(); } }
        public string HoodText { get => _hoodtext; set { _hoodtext = value; OnPropertyChanged(); } }
        public string LHFRWindowText { get => _lhfrWindowText; set { _lhfrWindowText = value; OnPropertyChanged(); } }
        public string LHRRWindowText { get => _lhrrWindowText; set { _lhrrWindowText = value; OnPropertyChanged(); } }
        public string RHFRWindowText { get => _rhfrWindowText; set { _rhfrWindowText = value; OnPropertyChanged(); } }
        public string RHRRWindowText { get => _rhrrWindowText; set { _rhrrWindowText = value; OnPropertyChanged(); } }
        public string HoodWindowText { get => _hoodWindowText; set { _hoodWindowText = value; OnPropertyChanged(); } }
        public string TrunkWindowText { get => _trunkWindowText; set { _trunkWindowText = value; OnPropertyChanged(); } }

        /// <summary>
        /// Enabled flags per location; all start false, so every location starts disabled until
        /// set.
        /// </summary>
        private bool _lhfrenabled, _lhrrenabled, _rhfrenabled, _rhrrenabled, _hoodenabled, _trunkenabled;
        private bool _lhfrWindowEnabled, _lhrrWindowEnabled, _rhfrWindowEnabled, _rhrrWindowEnabled, _hoodWindowEnabled, _trunkWindowEnabled;
        public bool LHFREnabled { get => _lhfrenabled; set { _lhfrenabled = value; OnPropertyChanged(); } }
        public bool LHRREnabled { get => _lhrrenabled; set { _lhrrenabled = value; OnPropertyChanged(); } }
        public bool RHFREnabled { get => _rhfrenabled; set { _rhfrenabled = value; OnPropertyChanged(); } }
        public bool RHRREnabled { get => _rhrrenabled; set { _rhrrenabled = value; OnPropertyChanged(); } }
        public bool HoodEnabled { get => _hoodenabled; set { _hoodenabled = value; OnPropertyChanged(); } }
        public bool TrunkEnabled { get => _trunkenabled; set { _trunkenabled = value; OnPropertyChanged(); } }
        public bool LHFRWindowEnabled { get => _lhfrWindowEnabled; set { _lhfrWindowEnabled = value; OnPropertyChanged(); } }
        public bool LHRRWindowEnabled { get => _lhrrWindowEnabled; set { _lhrrWindowEnabled = value; OnPropertyChanged(); } }
        public bool RHFRWindowEnabled { get => _rhfrWindowEnabled; set { _rhfrWindowEnabled = value; OnPropertyChanged(); } }
        public bool RHRRWindowEnabled { get => _rhrrWindowEnabled; set { _rhrrWindowEnabled = value; OnPropertyChanged(); } }

        /// <summary>
        /// Base paths for the instance, settings, images, graph settings and export; only the first
        /// two are public, and all start null.
        /// </summary>
        public string PLSInstancebasepath;
        public string SettingsBaseFilePath;
        private string SettingsDataFilePath;
        private string ImagesBaseFilePath;
        private string GraphSettingsFilePath;
        private string ExportBasePath;


        /// <summary>
        /// Session and mode flags; all bool fields start false and _numDynWindows starts at 0.
        /// </summary>
        private bool autoenabled;
        private bool _sessionActive;
        private int _numDynWindows;
        public bool BigHistoMode;
        public bool BigMBDG;
        public bool LineSimulationMode;
        private bool _attemptingAisConnection;

        public PLSProfileManager PLSProfileManager;

        /// <summary>
        /// Reboot-related state: reboots start disallowed, two-window and recycle modes start off,
        /// and the schedule manager starts null.
        /// </summary>
        private bool _canRebootDevice = false;
        private bool _twoWindowMode = false;
        private bool _recycleMode = false;
        private RebootScheduleManager _rebootScheduleManager;

        #region Localize
        /// <summary>
        /// The three language flags are read once from the app settings when the instance is built,
        /// so a later change to LangSet does not update them. The string == comparison is
        /// case-sensitive. Any value other than "DE", "ES" or "SVK" leaves all three false.
        /// </summary>
        private bool _useGerman = Properties.Settings.Default.LangSet == "DE";
        private bool _useSpanish = Properties.Settings.Default.LangSet == "ES";
        private bool _useSlovak = Properties.Settings.Default.LangSet == "SVK";

        #region Rensaren
        /// <summary>
        /// Rensaren mode flag, cancellation source and client; the source is what stops the
        /// client's work.
        /// </summary>
        private bool _rensarenMode;
        private CancellationTokenSource rensarenCts;
        private Rensaren rensarenClient;
        private bool RensarenIsAbandoned = false;

        /// <summary>
        /// Default false until set.
        /// </summary>
        private bool RensarenIsInErrorState;

        #endregion

        #region Bradeto
        /// <summary>
        /// Bradeto state: the mode flag and cancellation source are private, while the client and
        /// checkpoint are public.
        /// </summary>
        private bool _bradetoMode;
        private CancellationTokenSource bradetoCts;
        public Bradeto bradetoClient;
        public Bradeto.CheckpointNumber checkPoint;
        /// <summary>
        /// Nullable, so it can hold a third state, null, beside true and false.
        /// </summary>
        public bool? CurrentVehicleSoftClose;
        /// <summary>
        /// Holds an AssemblyData request that is still running; awaiting it more than once returns
        /// the same completed result.
        /// </summary>
        private Task<AssemblyData> pendingAssemblyDataTask;
        /// <summary>
        /// Fixed model id string; being const, its value is copied into each place that uses it at
        /// compile time.
        /// </summary>
        private const string SoftCloseModelId = "SoftClose";
        #endregion

        #region WERUM

        /// <summary>
        /// ControlStation client; null until set.
        /// </summary>
        public ControlStation controlStationClient;

        #endregion


        /// <summary>
        /// System.Timers.Timer intervals are in milliseconds, so 5000 is 5 seconds between message
        /// checks and 60000 is one minute between battery warnings.
        /// </summary>
        private const double DEFAULT_MESSAGE_INTERVAL = 5000;
        private const double BATTERY_WARNING_INTERVAL = 60000;
        private Timer MessageCheckerTimer;
        #region Periodic Messages
        /// <summary>
        /// Permanent message text, the show flag and the user message text; the strings start null
        /// and the flag false.
        /// </summary>
        private string _permanentMessage;
        private bool _showMessageTxt;

        private string _userMessageTxt;
        #endregion
        /// <summary>
        /// False at start.
        /// </summary>
        private bool scannerfoundafterstartup;

        #endregion

        #region Properties
        /// <summary>
        /// Public flag; nothing here guards it, so any code can set or clear it.
        /// </summary>
        public bool CurrentlySaving;
        /// <summary>
        /// The reconnect timer and the counters and attempt number that go with it; all ints start
        /// at 0.
        /// </summary>
        private Timer ReconnectTimer;
        private int totalintervals;
        private int trackedintervals;
        private int countdown;
        private int tracked;
        private int sesendcount;
        private int reconnectattemptnum;
        /// <summary>
        /// 3000 ms is a 3-second refresh period.
        /// </summary>
        private const int refreshRateMS = 3000;

        #region Summary Measurements
        /// <summary>
        /// Summary measurement per window location, the window counterpart of the door summary
        /// fields above.
        /// </summary>
        private Measurement _lhfrWindowSummaryMeasurement;
        private Measurement _lhrrWindowSummaryMeasurement;
        private Measurement _rhfrWindowSummaryMeasurement;
        private Measurement _rhrrWindowSummaryMeasurement;
        private Measurement _hoodWindowSummaryMeasurement;
        private Measurement _trunkWindowSummaryMeasurement;
        /// <summary>
        /// Current vehicle model; null until set.
        /// </summary>
        private Model currentModel;
        /// <summary>
        /// The last N PLSMeasurements rows; null until a list is assigned.
        /// </summary>
        public List<PLSMeasurements> LastN_PLSValues;

        #endregion

        /// <summary>
        /// Separate result lists for the window pie chart, trend line, window trend line and
        /// histogram, so each view can hold its own sample set.
        /// </summary>
        public List<PLSMeasurements> LastN_PLSValuesWPie;
        public List<PLSMeasurements> LastN_PLSValues_TrendLine;
        public List<PLSMeasurements> LastN_PLSValues_WindowTrendLine;
        public List<PLSMeasurements> LastN_PLSValues_Histogram;

        /// <summary>
        /// Global pie chart settings and sample counts; all start at 0 until filled.
        /// </summary>
        public int GlobalPieChartSamplesNumber;
        public int GlobalPieChartStartingSamples;
        public int GlobalPieChartModels;
        public int GlobalPieChartDoors;
        public int GlobalPieSamplesToGetFromDB;

        /// <summary>
        /// Per-status counts for the global pie: not finished, good, warning and out of tolerance.
        /// </summary>
        public int GlobalPieChartNotFinishedSamplesNumber;
        public int GlobalPieChartGoodSamplesNumber;
        public int GlobalPieChartWarningSamplesNumber;
        public int GlobalPieChartOutOfToleranceSamplesNumber;

        /// <summary>
        /// The same settings and counts as the global pie, kept separately for the window pie
        /// chart.
        /// </summary>
        public int WindowPieChartSamplesNumber;
        public int WindowPieChartStartingSamples;
        public int WindowPieChartModels;
        public int WindowPieChartDoors;
        public int WindowPieSamplesToGetFromDB;

        public int WindowPieChartNotFinishedSamplesNumber;
        public int WindowPieChartGoodSamplesNumber;
        public int WindowPieChartWarningSamplesNumber;
        public int WindowPieChartOutOfToleranceSamplesNumber;


        /// <summary>
        /// The shift bar chart keeps its four status counts as double, while the pie charts above
        /// use int.
        /// </summary>
        public int ShiftBarChartSamplesNumber;
        public int ShiftBarChartModels;
        public int ShiftBarChartDoors;

        public double ShiftBarChartNotFinishedSamplesNumber;
        public double ShiftBarChartGoodSamplesNumber;
        public double ShiftBarChartWarningSamplesNumber;
        public double ShiftBarChartOutOfToleranceSamplesNumber;

        /// <summary>
        /// Sample counts for the trend lines, with separate values for the big screen; they start
        /// at 0.
        /// </summary>
        public int TrendLineSamplesNumber;
        public int WindowTrendLineSamplesNumber;

        public int TrendLineSamplesNumberForBigScreen;
        public int WindowTrendLineSamplesNumberForBigScreen;
        public int SampleForTrendlineToMatchOnScreen;

        /// <summary>
        /// Maximum samples, scope range and down-sample setting for the window trend line, and the
        /// same three for the main trend line below.
        /// </summary>
        public int WindowTrendLineMaxSamplesNumber;
        public int WindowTrendLineScopeRange;
        public int WindowTrendLineDownSample;

        public int TrendLineMaxSamplesNumber;
        public int TrendLineScopeRange;
        public int TrendLineDownSample;

        /// <summary>
        /// Histogram sample count, big-screen count and scope range.
        /// </summary>
        public int HistogramSamplesNumber;
        public int HistogramSamplesNumberForBigScreen;
        public int HistogramScopeRange;


        /// <summary>
        /// The current dynamic window selection in string form. 
        /// Used to select the dynamic window from <see cref="DynamicWindowModels"/>
        /// </summary>
        public string CurrentDynamicWindow;
        /// <summary>
        /// Dates per location are kept as strings, not DateTime, so any comparison between them is
        /// textual.
        /// </summary>
        private string LHFRDate;
        private string LHRRDate;
        private string RHFRDate;
        private string RHRRDate;
        private string TrunkDate;
        private string HoodDate;
        /// <summary>
        /// Starts false; set after a save to the database.
        /// </summary>
        private bool PreviouslySavedToDB = false;
        public bool DeviceOnPropertyChangedProcess;
        public bool Importing;
        /// <summary>
        /// Public state for the device and import flow; the list and MeasurementId start null.
        /// </summary>
        public int CurrentMeasurementQuantity;
        public List<Measurement> OnlyNew_CurVehicleMeasurements;
        public bool onImport;
        public string MeasurementId = null;
        public bool RescannedVin;
        public int UsedLocationsOnVinCount = 0;
        /// <summary>
        /// Maps each MeasurementType to a legacy unit; null until assigned, so a lookup before then
        /// throws NullReferenceException.
        /// </summary>
        public Dictionary<MeasurementType, UnitsOfMeasurement_Legacy> unitMappings;

        #endregion

        #endregion
        #region VM Methodology

        /// <summary>
        /// Loading flag and text for the device.
        /// </summary>
        private bool _deviceLoading;
        private string loadingString;
        /// <summary>
        /// Captured once in local time when the instance is built; it does not advance by itself.
        /// </summary>
        private DateTime time = DateTime.Now;

        /// <summary>
        /// The previous VIN, null before any VIN has been seen.
        /// </summary>
        public string PrevVin = null;

        /// <summary>
        /// Vehicle age starts at 0; the build number is kept as a string.
        /// </summary>
        public int CurrentVehicleAge = 0;
        private string tempBuildNumber;

        /// <summary>
        /// Starts false, like the other bool fields without an initializer.
        /// </summary>
        private bool deviceconnectionstatecanchange;
        #endregion

        #region P2 stuff! = (

        /// <summary>
        /// COM port list and the selected port name; both start null.
        /// </summary>
        private List<string> availablecomport;
        private string comport;
        /// <summary>
        /// Public and private flags for sessions, the tray and barcode input; all start false.
        /// </summary>
        public bool StartedAutoSession = false;
        private bool TrayCanOpen;
        public bool barcode;
        /// <summary>
        /// Three custom strings, all starting null.
        /// </summary>
        private string Custom1;
        private string Custom2;
        private string Custom3;
        /// <summary>
        /// Profile name per location, in the same six-location order as the other sets.
        /// </summary>
        private string _lfProfileName;
        private string _lrProfileName;
        private string _rfProfileName;
        private string _rrProfileName;
        private string _hoodProfileName;
        private string _trunkProfileName;
        /// <summary>
        /// Public flag; it starts false.
        /// </summary>
        public bool TurnThisGreenYo;
        /// <summary>
        /// These flags mark export and device search in progress; they start false.
        /// </summary>
        private bool currentlyexporting;
        private bool currentlysearchingdevice;
        /// <summary>
        /// Device serial number; null until read.
        /// </summary>
        private string _deviceSerialNumber;

        /// <summary>
        /// Public flag; it starts false.
        /// </summary>
        public bool NOTREADIN;
        #endregion

        public Dictionary<Model, List<Data.Operation>> OperationDict; // a dictionary with model and operations.
        public Dictionary<Model, int> CurrentOperationListIndex; // the index of each model's current operation in OperationDict.
        /// <summary>
        /// Backing fields for CurrentOperation and IsRetry; the operation starts null and the retry
        /// flag false.
        /// </summary>
        private Data.Operation currentOperation;
        private bool _isRetry;

        /// <summary>
        /// Setter goes through SetValue, so bindings see each new current operation.
        /// </summary>
        public Data.Operation CurrentOperation
        {
            get { return currentOperation; }
            set { SetValue(ref currentOperation, value); }
        }

        /// <summary>
        /// Set when the user picks an operation again; the next reading then replaces its values.
        /// </summary>
        public bool IsRetry
        {
            // Read returns the backing field directly; the write goes through SetValue.
            get { return _isRetry; }
            set { SetValue(ref _isRetry, value); }
        }

        // Front and rear left-versus-right tolerances of each model, keyed by model name (spec "FrontDif"/"RearDif").
        public Dictionary<string, double> ModelFrontDifValue = new Dictionary<string, double>();
        /// <summary>
        /// Both dictionaries start empty and use case-sensitive string keys. Reading a model name
        /// not yet added through the indexer throws KeyNotFoundException; TryGetValue avoids this.
        /// </summary>
        public Dictionary<string, double> ModelRearDifValue = new Dictionary<string, double>();

        /// <summary>
        /// Tolerance group per location, declared with the full namespace; each starts null.
        /// </summary>
        public CalvoMex.EZAnything.Data.Models.ToleranceGroup LHFRToleranceGroup;
        public CalvoMex.EZAnything.Data.Models.ToleranceGroup LHRRToleranceGroup;
        public CalvoMex.EZAnything.Data.Models.ToleranceGroup RHFRToleranceGroup;
        public CalvoMex.EZAnything.Data.Models.ToleranceGroup RHRRToleranceGroup;
        public CalvoMex.EZAnything.Data.Models.ToleranceGroup TrunkToleranceGroup;
        public CalvoMex.EZAnything.Data.Models.ToleranceGroup HoodToleranceGroup;

        /// <summary>
        /// Pass strings per door location for AIS; the fail strings and the window (W) versions
        /// follow in the same order.
        /// </summary>
        private string LFAisPass;
        private string LRAisPass;
        private string RFAisPass;
        private string RRAisPass;
        private string HoodAisPass;
        private string TrunkAisPass;
        /// <summary>
        /// Fail strings per door location, matching the pass strings above one to one.
        /// </summary>
        private string LFAisFail;
        private string LRAisFail;
        private string RFAisFail;
        private string RRAisFail;
        private string HoodAisFail;
        private string TrunkAisFail;
        /// <summary>
        /// Window pass strings, with the W prefix on each location name.
        /// </summary>
        private string LFWAisPass;
        private string LRWAisPass;
        private string RFWAisPass;
        private string RRWAisPass;
        private string HoodWAisPass;
        private string TrunkWAisPass;
        /// <summary>
        /// Window fail strings, in the same order.
        /// </summary>
        private string LFWAisFail;
        private string LRWAisFail;
        private string RFWAisFail;
        private string RRWAisFail;
        private string HoodWAisFail;
        private string TrunkWAisFail;

        /// <summary>
        /// Export header for the legacy format: columns split by "; " (semicolon then space). There
        /// are 15 columns: Timestamp, Vin and Model, then an Average and an Eval pair for each of
        /// six locations, so 3 + 6 × 2 = 15.
        /// </summary>
        private const string LegacyHeader = "Timestamp; Vin; Model; LHFR Average; LHFR Eval; LHRR Average; LHRR Eval; RHFR Average; RHFR Eval; RHRR Average; RHRR Eval; Trunk Average; Trunk Eval; Hood Average; Hood Eval";
        /// <summary>
        /// Starts false.
        /// </summary>
        public bool UseLegacyDatabaseExportFormat = false;

        /// <summary>
        /// Starts false.
        /// </summary>
        public bool AutoExport;

        #region AIS Serial Port
        /// <summary>
        /// Serial port for AIS; null until created.
        /// </summary>
        private SerialPort aisSerialPort;
        #endregion

        /// <summary>
        /// See <see cref="UpdateToleranceGroups"/> for use.
        /// </summary>
        private Model lastModel = null;

        /// <summary>
        /// See <see cref="UpdateToleranceGroups"/> for use.
        /// </summary>
        private int lastAge = -1;

        // For split model. 
        public string ModelName;
        /// <summary>
        /// Model data: display name, car image path and VIN mask, all strings that start null.
        /// </summary>
        public string DisplayName;
        public string CarImagePath;
        public string VinMask;

        /// <summary>
        /// Display name per location; RFD, RRD, LFD and LRD are door names, while HD and TK are
        /// kept as named.
        /// </summary>
        public string RFDName;
        public string RRDName;
        public string LFDName;
        public string LRDName;
        public string HDName;
        public string TKName;

        /// <summary>
        /// First custom string per location, with the second set below in the same order.
        /// </summary>
        public string LFCustom;
        public string LRCustom;
        public string RFCustom;
        public string RRCustom;
        public string HDCustom;
        public string TKCustom;

        public string LFCustom2;
        public string LRCustom2;
        public string RFCustom2;
        public string RRCustom2;
        public string HDCustom2;
        public string TKCustom2;

        /// <summary>
        /// Enabled flag per location, separate from the notifying LHFREnabled-style properties
        /// above.
        /// </summary>
        public bool LFEnabled;
        public bool LREnabled;
        public bool RFEnabled;
        public bool RREnabled;
        public bool TKEnabled;
        public bool HDEnabled;

        /// <summary>
        /// One radius per location, starting at 0.0.
        /// </summary>
        public double LFDoorRadius;
        public double LRDoorRadius;
        public double RFDoorRadius;
        public double RRDoorRadius;
        public double HDDoorRadius;
        public double TKDoorRadius;

        /// <summary>
        /// Mode string per location; the order here differs from the radius list, with RF before
        /// LR.
        /// </summary>
        public string LFDoorMode;
        public string RFDoorMode;
        public string LRDoorMode;
        public string RRDoorMode;
        public string TrunkDoorMode;
        public string HoodDoorMode;
        /// <summary>
        /// Flags for the wait screen, measurement licensing, import and export; all start false.
        /// </summary>
        private bool waitscreenshown;
        private bool measnolicense;
        private bool importing;
        private bool canExport;

        /// <summary>
        /// Imports the Win32 MCI command-string function from winmm.dll. With the default ANSI
        /// character set, the name mciSendString binds to the exported mciSendStringA, and strings
        /// are marshaled as ANSI. The result is an MCI error code, where zero means success.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "mciSendString")]
        public static extern int mciSendStringA(string lpstrCommand, string lpstrReturnString, int uReturnLength, int hwndCallback);
        /// <summary>
        /// Top bar text, logo path, a date value and the alert timer.
        /// </summary>
        private string additionalTopBarData;
        private string clientLogoPath;
        private DateTime dateTime;
        private Timer alertTimer;
        /// <summary>
        /// Starts false.
        /// </summary>
        private bool showDevShiz = false;

        private string _splashScreenText = "";
        /// <summary>
        /// Vehicle record and door measuring order; ObservableCollection raises collection-changed
        /// events on add, remove and move, so a bound list follows changes in order.
        /// </summary>
        private CalvoMex.EZAnything.Data.Models.Vehicle vehicle;
        private ObservableCollection<DoorLocation> doorMeasureOrder;
        /// <summary>
        /// Message box reference; null until a box is created.
        /// </summary>
        private DevExpress.Xpf.Core.DXMessageBox box;
    }
}
