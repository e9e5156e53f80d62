/*
 * Holds the main view model's bindable state for windows, sessions, export margins, language and
 * plant-link modes, and connects the app to the Rensaren, Bradeto and ControlStation clients, each
 * with its own timestamped log file. User-facing text flows through one shared stack,
 * messagesToShowUser, and one _permanentMessage. Client errors, scanner alerts and device battery
 * errors write to them, and the MessageCheckerTimer tick in DisplayNextMessage reads them. In this
 * code, the Bradeto and ControlStation clients are created and disposed only from the BradetoMode
 * setter, and Closing shuts them down by clearing that flag. InitiateUserFeedBack must run before
 * DisplayNextMessage or the battery handler, because both use MessageCheckerTimer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading.Tasks;
using CalvoMex.BarcodeInput.Scanner;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Errors.BatteryWarning;
using CalvoMex.EZAnything.Data.Errors.BatteryWarning.Info;
using CalvoMex.EZAnything.Data.Errors.Messaging.EventArgs;
using CalvoMex.EZAnything.Data.Errors.Messaging.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data.SettingProfiles;
using CalvoMex.EZAnything.Data.SettingProfiles.Persistence;
using CalvoMex.EZAnything.Utils;
using CalvoMex.MVVM;
using DRANERO;
using Microsoft.Win32;
using PLS.PLSSettings;
using PLS.Utils;
using System.IO;
using System.Windows;
using BatteryError = CalvoMex.EZAnything.Data.Errors.BatteryWarning.Error;

namespace PLS.ViewModels
{
    public partial class MainViewModel : BindableBase
    {
        #region Properties

        #region Normal public properties

        /// <summary>
        /// These hand-written setters raise PropertyChanged on every assignment, even when the
        /// value does not change, unlike the properties below that use SetValue.
        /// </summary>
        public bool HoodWindowEnabled
        {
            get { return _hoodWindowEnabled; }

            set { _hoodWindowEnabled = value; OnPropertyChanged(nameof(HoodWindowEnabled)); }
        }

        public bool TrunkWindowEnabled
        {
            get { return _trunkWindowEnabled; }

            set { _trunkWindowEnabled = value; OnPropertyChanged(nameof(TrunkWindowEnabled)); }
        }

        public bool SessionActive
        {
            get { return _sessionActive; }

            set { _sessionActive = value; OnPropertyChanged(nameof(SessionActive)); }
        }

        public bool EnableListView
        {
            get { return _enableListView; }

            set { _enableListView = value; OnPropertyChanged(nameof(EnableListView)); }
        }

        public Thickness PieExportMargin
        {
            get { return _pieExportMargin; }

            set { _pieExportMargin = value; OnPropertyChanged(nameof(PieExportMargin)); }
        }

        public Thickness HistogramExportMargin
        {
            get { return _histogramExportMargin; }

            set { _histogramExportMargin = value; OnPropertyChanged(nameof(HistogramExportMargin)); }
        }

        public Thickness TrendlineExportMargin
        {
            get { return _trendlineExportMargin; }

            set { _trendlineExportMargin = value; OnPropertyChanged(nameof(TrendlineExportMargin)); }
        }

        public Thickness ShiftBarExportMargin
        {
            get { return _shiftBarExportMargin; }

            set { _shiftBarExportMargin = value; OnPropertyChanged(nameof(ShiftBarExportMargin)); }
        }

        public int NumDynWindows
        {
            get { return _numDynWindows; }

            set { _numDynWindows = value; OnPropertyChanged(nameof(NumDynWindows)); }
        }

        /// <summary>
        /// ORs the four side values into a single DoorLocation value that covers every side.
        /// </summary>
        public DoorLocation DefaultDoorLocationByte => DoorLocation.Left | DoorLocation.Right | DoorLocation.Front | DoorLocation.Rear;
        public string AutomationButtonText
        {
            get
            {
                return _automationbuttontext;
            }
            set
            {
                _automationbuttontext = value;
                OnPropertyChanged(nameof(AutomationButtonText));
            }
        }
        /// <summary>
        /// True while an automated session runs (started and stopped by the automation button).
        /// </summary>
        public bool AutomatedSession { get; set; }

        /// <summary>
        /// Sets the flag and the button text before asking PLSConnect to start the session.
        /// AutomatedSession has no change notification, so AutomationButtonText is the only state
        /// here that a binding sees change.
        /// </summary>
        public void StartAuto()
        {
            AutomatedSession = true;
            AutomationButtonText = "Stop";
            PLSConnect.StartSession();
        }

        /// <summary>
        /// Mirrors StartAuto: the flag and text are reset first, then PLSConnect ends the session.
        /// </summary>
        public void StopAuto()
        {
            AutomatedSession = false;
            AutomationButtonText = "Start";
            PLSConnect.EndSession();
        }

        public bool AutoEnabled
        {
            get { return autoenabled; }
            set
            {
                autoenabled = value;
                OnPropertyChanged(nameof(AutoEnabled));
            }
        }
        /// <summary>
        /// Plain auto-property with no change notification, so bindings do not refresh when it is
        /// reassigned.
        /// </summary>
        public string SerialOfDeviceInSession { get; set; }
        public bool CanRebootDevice
        {
            get { return _canRebootDevice; }
            set { SetValue(ref _canRebootDevice, value); }
        }
        public bool TwoWindowMode
        {
            get { return _twoWindowMode; }
            set
            {
                SetValue(ref _twoWindowMode, value);
            }
        }

        public bool RecycleMode
        {
            get { return _recycleMode; }
            set
            {
                SetValue(ref _recycleMode, value);
            }
        }
        #endregion

        /*****************************************************************************************
         *
         *
         * Reboot Scheduler
         *
         *
        *****************************************************************************************/
        private void InitializeRebootSchedule()
        {
            // The cron text comes from settings, with an empty string as the default. The manager
            // receives RebootAllConnectedDevicesAsync as its callback, so any scheduled reboot
            // runs through that method.
            var scheduleCron = PLSSettings.GetSetting<string>("RebootSchedule", string.Empty);
            _rebootScheduleManager = new RebootScheduleManager(scheduleCron, RebootAllConnectedDevicesAsync);
        }
        /// <summary>
        /// Returns false without touching DeviceLoading when PLSConnect is null or no devices are
        /// connected. Otherwise it reboots every device concurrently and returns true only when all
        /// of the reboot tasks finish without throwing. DeviceLoading is reset whether or not a
        /// reboot throws.
        /// </summary>
        private async Task<bool> RebootAllConnectedDevicesAsync()
        {
            var devices = this.PLSConnect?.DevicesConnected;

            if (devices == null || devices.Count == 0)
            {
                Console.WriteLine("[RebootSchedule] No connected devices to reboot.");
                return false;
            }

            Console.WriteLine($"[RebootSchedule] Rebooting {devices.Count} device(s)...");

            // DeviceLoading is set through the application dispatcher, so the change is raised on
            // the UI thread whatever thread runs this method.
            await Application.Current.Dispatcher.InvokeAsync(() => DeviceLoading = true);

            try
            {
                // One task is started per device; for example, three connected devices give three
                // RebootDeviceAsync tasks awaited together. If any of them faults, the await
                // rethrows, the success line and return are skipped, and only the finally block
                // runs before the exception leaves.
                await Task.WhenAll(devices.Select(device => RebootDeviceAsync(device)));

                Console.WriteLine("[RebootSchedule] All scheduled reboots complete.");
                return true;
            }
            finally
            {
                await Application.Current.Dispatcher.InvokeAsync(() => DeviceLoading = false);
            }
        }
        /*****************************************************************************************
         *
         *
         * Language Setting
         *
         *
        *****************************************************************************************/
        public bool UseGerman
        {
            // The three language flags are independent booleans, and nothing here keeps more than
            // one of them from being true at the same time.
            get { return _useGerman; }

            set
            {
                SetValue(ref _useGerman, value);
            }
        }

        public bool UseSpanish
        {
            get { return _useSpanish; }

            set { SetValue(ref _useSpanish, value); }
        }

        public bool UseSlovak
        {
            get { return _useSlovak; }

            set
            {
                SetValue(ref _useSlovak, value);
            }
        }

        /*****************************************************************************************
         *
         *
         * Rensaren
         *
         *
        *****************************************************************************************/
        public bool RensarenMode
        {
            // Unlike BradetoMode, changing this flag only stores the value; it neither creates nor
            // disposes rensarenClient.
            get { return _rensarenMode; }
            set
            {
                SetValue(ref _rensarenMode, value);
            }
        }

        /// <summary>
        /// Writes the message to the console, then appends one timestamped line to Rensaren.log.
        /// The path is built by plain concatenation of PLSInstancebasepath and "Logging\\", so the
        /// base path needs a trailing separator. This logger neither creates the folder nor takes a
        /// lock, and a failed write is reported only on the console.
        /// </summary>
        private void RensarenConsoleLogger(object message)
        {
            Console.WriteLine(message?.ToString());

            // Add to file logger
            try
            {
                var filePath = Path.Combine(PLSInstancebasepath + "Logging\\", "Rensaren.log");
                var logMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [Rensaren] {message}";
                File.AppendAllText(filePath, logMessage + Environment.NewLine);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Failed to write Rensaren log: {ex.Message}");
            }
        }

        public void SendErrorToRensaren(string message)
        {
            // With the mode off or no client, nothing is sent and RensarenIsInErrorState keeps its
            // previous value.
            if (!RensarenMode || rensarenClient == null)
                return;

            Rensaren.Error error = new Rensaren.Error
            {
                Message = message
            };
            // The result is sent before the error state is updated, so the flag changes only after
            // the send call has returned.
            rensarenClient.SendResult(error);

            // An empty message is still sent and acts as the "no error" signal: it clears
            // RensarenIsInErrorState. Any other text sets it.
            if (message == String.Empty)
                this.RensarenIsInErrorState = false;
            else
                this.RensarenIsInErrorState = true;
        }

        /// <summary>
        /// The PLC has requests waiting: they are taken and handled in order.
        /// </summary>
        private void RensarenClient_RequestReceived(object sender, EventArgs e)
        {
            // A new StartupContext is built for each event, with this view model as its owner, and
            // it does the actual handling.
            new StartupContext { owner = this }.OnRensarenRequestAvailable(sender, e);
        }

        public void RensarenDispose()
        {
            // The client is disposed before the token source is cancelled and disposed; the fields
            // are left holding the disposed objects.
            rensarenClient?.Dispose();
            rensarenCts?.Cancel();
            rensarenCts?.Dispose();
        }

        /*****************************************************************************************
         *
         *
         * Bradeto
         *
         *
        *****************************************************************************************/
        public bool BradetoMode
        {
            get { return _bradetoMode; }
            set
            {
                // The body runs only when SetValue reports a change, so assigning the current
                // value again does not re-create or re-dispose the clients.
                if (SetValue(ref _bradetoMode, value))
                {
                    // Bradeto and ControlStation are always started and stopped together with
                    // this flag.
                    if (value)
                    {
                        InitializeBradeto();
                        InitializeControlStation();
                    }
                    else
                    {
                        BradetoDispose();
                        ControlStationDispose();
                    }
                }
            }
        }

        /// <summary>
        /// If any step throws, the error is logged and BradetoMode stays true while bradetoClient
        /// may still be null. SendResultsToBradeto then only logs that the client is not
        /// initialized. The token source created here is not passed to the client in this method.
        /// </summary>
        private void InitializeBradeto()
        {
            try
            {
                BradetoConsoleLogger("Initializing Bradeto...");
                bradetoCts = new System.Threading.CancellationTokenSource();

                // Stored in the checkPoint field. InitializeControlStation reads the same
                // "CheckPoint" setting into a local variable of its own, so both clients start
                // from the same value, with 0 as the default.
                checkPoint = new Bradeto.CheckpointNumber(PLSSettings.GetSetting<int>("CheckPoint", 0));
                bradetoClient = new Bradeto(checkPoint);
                bradetoClient.ErrorOccurred += BradetoClient_ErrorOccurred;
                bradetoClient.ConsoleWriteLine += BradetoClient_ConsoleWriteLine;

                BradetoConsoleLogger("Bradeto initialized.");
            }
            catch (Exception ex)
            {
                BradetoConsoleLogger("Failed to initialize Bradeto: " + ex.Message);
            }
        }

        /// <summary>
        /// A change event replaces the permanent message and shows it at once if nothing is on
        /// screen. Any non-blank text is also queued for the timer. For example, a change event
        /// with empty text empties _permanentMessage, and if no message was showing, the banner
        /// briefly shows empty text until the next tick hides it, as long as the stack is empty.
        /// </summary>
        private void BradetoClient_ErrorOccurred(object sender, Bradeto.ErrorEventArgs e)
        {
            if (e.IsChange)
            {
                _permanentMessage = e.Message;
                if (!ShowMessageTxt)
                {
                    UserMessageTxt = _permanentMessage;
                    ShowMessageTxt = true;
                }
            }

            if (!string.IsNullOrWhiteSpace(e.Message))
            {
                messagesToShowUser.Push(e.Message);
            }
        }

        /// <summary>
        /// Null messages are dropped; everything else goes to the Bradeto log.
        /// </summary>
        private void BradetoClient_ConsoleWriteLine(object message)
        {
            if (message == null)
                return;

            BradetoConsoleLogger(message.ToString());
        }

        private void BradetoConsoleLogger(string message)
        {
            // Client events may arrive on other threads. The lock keeps appends to Bradeto.log
            // from interleaving.
            lock (_consoleLock)
            {
                Console.WriteLine(message);

                // Write to file
                try
                {
                    // The folder is created on every call; CreateDirectory does nothing when the
                    // folder already exists.
                    var logDirectory = Path.Combine(PLSInstancebasepath, "Logging");
                    Directory.CreateDirectory(logDirectory); // Ensure the directory exists

                    var logFilePath = Path.Combine(logDirectory, "Bradeto.log");
                    var logMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [Bradeto] {message}";
                    File.AppendAllText(logFilePath, logMessage + Environment.NewLine);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Failed to write Bradeto log: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Results go out only when Bradeto mode is on, a client exists, and the current model has
        /// measurements. Every failure is logged and swallowed, so the caller never sees an
        /// exception.
        /// </summary>
        public void SendResultsToBradeto()
        {
            if (!BradetoMode || bradetoClient == null)
            {
                BradetoConsoleLogger("Bradeto not active or client not initialized.");
                return;
            }

            // Only the most recent measurements for CurrentModel are considered; a null or empty
            // result ends the method before any VIN parsing.
            var measurements = GetAllMostRecentMeasurementsForCurrentModel(CurrentModel);
            if (measurements == null || !measurements.Any())
            {
                BradetoConsoleLogger("No measurements found for current model.");
                return;
            }

            try
            {
                // The production number is the first eight characters of the first measurement's
                // VIN, parsed as an integer. For example, "12345678ABC" becomes "12345678" and
                // then 12345678. Text such as "AB123", or an empty VIN, fails the parse, and
                // nothing is sent.
                string vin = measurements.FirstOrDefault()?.Vin ?? string.Empty;
                if (vin.Length > 8)
                {
                    vin = vin.Substring(0, 8);
                }
                
                if (!int.TryParse(vin, out int productionNumber))
                {
                    BradetoConsoleLogger($"Invalid VIN for Bradeto: '{vin}' cannot be converted to an integer.");
                    return;
                }

                // Only closing-effort measurements are reported, and the unit mapping lookup below
                // uses this same type.
                var measurementType = MeasurementType.ClosingEffort;

                var vehicleResults = new Bradeto.VehicleResults
                {
                    ProductionNumber = new Bradeto.ProductionNumber(productionNumber)
                };

                // Each of the four door locations maps to the setter of its VehicleResults slot,
                // so the loop below can fill the slots by key.
                var doorLocationMapping = new Dictionary<DoorLocation, Action<Bradeto.Measurement>>
                    {
                        { DoorLocation.LHFR, m => vehicleResults.FrontLeft = m },
                        { DoorLocation.RHFR, m => vehicleResults.FrontRight = m },
                        { DoorLocation.LHRR, m => vehicleResults.RearLeft = m },
                        { DoorLocation.RHRR, m => vehicleResults.RearRight = m }
                    };

                foreach (var doorLocation in doorLocationMapping.Keys)
                {
                    // The first closing-effort measurement for each door is used. A missing door
                    // is logged and left unset, and the other doors are still filled.
                    var measurement = measurements.FirstOrDefault(m =>
                        m.DoorLocation == doorLocation && m.PLSMeasurementType == (byte)MeasurementType.ClosingEffort);

                    if (measurement == null)
                    {
                        BradetoConsoleLogger($"No measurement found for {doorLocation}.");
                        continue;
                    }

                    // The raw average is converted with the closing-effort unit mapping and the
                    // measurement radius. Only the converted value (Item1) is kept, and it is sent
                    // as ClosingSpeed.
                    var result = GetUnitStringAndConvertedValue(measurement.RawAverageValue, unitMappings[measurementType], measurementType, measurement.Radius).Item1;
                    var bradetoMeasurement = new Bradeto.Measurement
                    {
                        IsPass = measurement.Verdict == (byte)Verdict.Pass,
                        DateTime = Converter.ConvertUnixToDateTime(measurement.TimeStamp),
                        ClosingSpeed = result
                    };

                    doorLocationMapping[doorLocation](bradetoMeasurement);
                }

                // The results are sent even if some or all doors had no measurement; in that case
                // they carry the production number and only the slots that were filled.
                bradetoClient.Send(vehicleResults);
                BradetoConsoleLogger($"Sent vehicle {productionNumber} results to Bradeto successfully.");
            }
            catch (Exception ex)
            {
                BradetoConsoleLogger($"Error sending results to Bradeto: {ex.Message}");
            }
        }

        public void BradetoDispose()
        {
            try
            {
                BradetoConsoleLogger("Disposing Bradeto client...");
                bradetoClient?.Dispose();
                bradetoClient = null;

                // The token is cancelled before it is disposed, and each field is nulled right
                // after its object is released.
                bradetoCts?.Cancel();
                // The fields are nulled after disposal so SendResultsToBradeto sees the client as
                // inactive.
                bradetoCts?.Dispose();
                bradetoCts = null;

                BradetoConsoleLogger("Bradeto disposed.");
            }
            catch (Exception ex)
            {
                BradetoConsoleLogger("Error disposing Bradeto: " + ex.Message);
            }
        }

        /*****************************************************************************************
         *
         *
         * Control Station
         *
         *
        *****************************************************************************************/
        private void InitializeControlStation()
        {
            try
            {
                ControlStationConsoleLogger("Initializing ControlStation...");

                // The IP address defaults to loopback and the port to 6000. A setting that
                // IPAddress.Parse cannot read throws here; the exception is logged by the catch
                // block, and controlStationClient stays null.
                var checkPoint = new Bradeto.CheckpointNumber(PLSSettings.GetSetting<int>("CheckPoint", 0));
                var ipAddress = PLSSettings.GetSetting<string>("ControlStationIPAddress", System.Net.IPAddress.Loopback.ToString());
                var port = PLSSettings.GetSetting<int>("ControlStationPort", 6000);
                controlStationClient = new ControlStation(checkPoint, System.Net.IPAddress.Parse(ipAddress), port);

                controlStationClient.ErrorOccurred += ControlStationClient_ErrorOccurred;
                controlStationClient.ConsoleWriteLine += ControlStationClient_ConsoleWriteLine;
                // VehicleReported is a single callback that is assigned with "=", so it replaces
                // any earlier handler, whereas the two events above are added with "+=".
                controlStationClient.VehicleReported = ControlStationClient_VehicleReported;

                ControlStationConsoleLogger("ControlStation initialized.");
            }
            catch (Exception ex)
            {
                ControlStationConsoleLogger("Failed to initialize ControlStation: " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike Bradeto errors, ControlStation errors never become the permanent message; they
        /// are only queued for the timer.
        /// </summary>
        private void ControlStationClient_ErrorOccurred(object sender, ControlStation.ErrorEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(e.Message))
            {
                messagesToShowUser.Push(e.Message);
            }
        }

        private void ControlStationClient_ConsoleWriteLine(object message)
        {
            if (message == null)
                return;

            ControlStationConsoleLogger(message.ToString());
        }

        /// <summary>
        /// The callback logs the report and returns at once. ReconcileVehicleAsync then runs on the
        /// thread pool without being awaited, so its exceptions are not observed here.
        /// </summary>
        private void ControlStationClient_VehicleReported(string buildNumber, DateTime productionDateTime, string productionPoint)
        {
            ControlStationConsoleLogger($"Vehicle {buildNumber} reached final station (MFTV) at {productionDateTime}.");

            // Fire-and-forget
            _ = Task.Run(() => ReconcileVehicleAsync(buildNumber, productionDateTime, productionPoint));
        }

        /// <summary>
        /// Writes to ControlStation.log using the same format and folder handling as the Bradeto
        /// logger.
        /// </summary>
        private void ControlStationConsoleLogger(string message)
        {
            // ControlStation has its own lock, so its logging never waits on Bradeto logging.
            lock (_controlStationConsoleLock)
            {
                Console.WriteLine(message);

                // Write to file
                try
                {
                    var logDirectory = Path.Combine(PLSInstancebasepath, "Logging");
                    Directory.CreateDirectory(logDirectory); // Ensure the directory exists

                    var logFilePath = Path.Combine(logDirectory, "ControlStation.log");
                    var logMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [ControlStation] {message}";
                    File.AppendAllText(logFilePath, logMessage + Environment.NewLine);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Failed to write ControlStation log: {ex.Message}");
                }
            }
        }

        public void ControlStationDispose()
        {
            try
            {
                ControlStationConsoleLogger("Disposing ControlStation client...");
                // The field is nulled after disposal, so the next initialization starts from a
                // fresh client.
                controlStationClient?.Dispose();
                controlStationClient = null;

                ControlStationConsoleLogger("ControlStation disposed.");
            }
            catch (Exception ex)
            {
                ControlStationConsoleLogger("Error disposing ControlStation: " + ex.Message);
            }
        }

        /// <summary>
        /// When the main window closes: the alert timer and the reboot schedule stop and the
        /// Bradeto and control-station links are closed.
        /// </summary>
        public void Closing()
        {
            // Clearing BradetoMode disposes both the Bradeto and ControlStation clients, but only
            // if the mode was on, because the setter acts only when the value changes.
            alertTimer?.Stop();
            _rebootScheduleManager?.Dispose();
            BradetoMode = false;
        }
        /*****************************************************************************************
         *
         *
         * Messages to User
         *
         *
        *****************************************************************************************/


        public bool ShowMessageTxt
        {
            // DisplayNextMessage sets this and UserMessageTxt from the System.Timers.Timer Elapsed
            // event. With no SynchronizingObject set, that event runs on a thread-pool thread.
            get { return _showMessageTxt; }
            set
            {
                _showMessageTxt = value;
                OnPropertyChanged(nameof(ShowMessageTxt));
            }
        }


        public string UserMessageTxt
        {
            get { return _userMessageTxt; }
            set
            {
                _userMessageTxt = value;
                OnPropertyChanged(nameof(UserMessageTxt));
            }
        }

        /// <summary>
        /// Each call creates a new timer and attaches DisplayNextMessage to it. The timer repeats
        /// at DEFAULT_MESSAGE_INTERVAL until something else changes the interval.
        /// </summary>
        public void InitiateUserFeedBack()
        {
            MessageCheckerTimer = new System.Timers.Timer();
            MessageCheckerTimer.Elapsed += DisplayNextMessage;
            MessageCheckerTimer.Interval = DEFAULT_MESSAGE_INTERVAL;
            MessageCheckerTimer.Start();
        }
        /// <summary>
        /// Each tick shows at most one message, chosen in this order: the newest queued message,
        /// then the permanent message, and otherwise the banner is hidden. Because the queue is a
        /// stack, pushing A and then B shows B on the first tick, A on the second, and then the
        /// permanent text.
        /// </summary>
        public void DisplayNextMessage(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (messagesToShowUser.TryPop(out var message))
            {
                UserMessageTxt = message;
                ShowMessageTxt = true;
                Console.WriteLine("MESSAGE DISPLAYED TO USER : " + UserMessageTxt);
            }
            else if (!string.IsNullOrWhiteSpace(_permanentMessage))
            {
                UserMessageTxt = _permanentMessage;
                ShowMessageTxt = true;
            }
            else
            {
                ShowMessageTxt = false;
            }

            // Resetting the interval here means a longer battery-warning interval lasts for only
            // one tick.
            MessageCheckerTimer.Interval = DEFAULT_MESSAGE_INTERVAL;
        }

        /// <summary>
        /// Only battery errors are handled, and each one first clears the permanent message,
        /// including one set by Bradeto. A Level reading of 5% or lower becomes the new permanent
        /// message. Any other battery error, such as a 6% reading or a non-Level info, is shown at
        /// once and delays the next tick to BATTERY_WARNING_INTERVAL.
        /// </summary>
        private void Device_ReceivedErrorMessage(object sender, IErrorMessageEventArgs e)
        {
            if (e is ReceivedErrorEventArgs errorMessageEventArgs)
            {
                if (errorMessageEventArgs.Error is BatteryError error)
                {
                    _permanentMessage = string.Empty;

                    var device = sender as EZDevice;
                    // When the sender is an EZDevice, its name plus a space is added in front of
                    // the error text; otherwise the text is used as is.
                    var extra = device != null ? $"{device.Name} " : string.Empty;

                    if (error.Info is Level info && info.BatteryPercent <= 5)
                    {
                        _permanentMessage = extra + error;
                        if (!ShowMessageTxt)
                        {
                            UserMessageTxt = _permanentMessage;
                            ShowMessageTxt = true;
                        }
                    }
                    else
                    {
                        UserMessageTxt = extra + error;
                        ShowMessageTxt = true;
                        MessageCheckerTimer.Interval = BATTERY_WARNING_INTERVAL;
                    }
                }
            }
        }

        /// <summary>
        /// Moves all pending scanner messages onto the shared stack and then empties the scanner's
        /// list. PushRange leaves the last array element on top, so the newest scanner message is
        /// shown first.
        /// </summary>
        public void CheckErrorsForZebraScanner()
        {
            if (ScannerManager != null && ScannerManager.UserMessages.Any())
            {
                messagesToShowUser.PushRange(ScannerManager.UserMessages.ToArray());
                ScannerManager.UserMessages.Clear();
            }
        }

        #endregion

        public void ScannerManagerAlerts(object sender, NotifyUserEventArgs e)
        {
            // Scanner alerts skip the permanent slot and go straight onto the stack for the next
            // tick.
            messagesToShowUser.Push(e.Message);
        }

        /// <summary>
        /// A scanned barcode is the VIN of the next vehicle; it is handled on the UI thread, as
        /// manual entry is.
        /// </summary>
        public void OnBarcodeScanned(object sender, BarcodeScannedEventArgs e)
        {
            // The flags are set before dispatch, so the VIN handler sees a scanned source rather
            // than a VIN received from AIS.
            VinReceivedFromAis = false;
            barcode = true;
            var scan = new VinScanContext { nvin = e.Barcode, scope = new VinContext { owner = this, isScanned = true } };
            // Dispatcher.Invoke is synchronous, so the scanner's calling thread waits until the UI
            // thread has handled the VIN.
            Application.Current.Dispatcher.Invoke(new Action(scan.RaiseVinReceived));
        }

        /// <summary>
        /// Sends a barcode typed in code through the same path as a real scan, with this view model
        /// as the sender.
        /// </summary>
        public void SimulateBarcodeScan(string customBarcode)
        {
            BarcodeScannedEventArgs eventArgs = new BarcodeScannedEventArgs()
            {
                Barcode = customBarcode
            };

            OnBarcodeScanned(this, eventArgs);
        }

        public ProfileManager PLSInstance { get; set; }
    }
}
