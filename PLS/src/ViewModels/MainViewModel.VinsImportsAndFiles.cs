/*
 * Handles the vehicle change, device connection, COM port listing, data import and file export
 * work of the main view model. A VIN enters through OnVinReceived, either directly or by way of
 * ImportFromImport, and a background task then updates the soft-close flag, the can't-gage
 * counters, the model lookup and the location before calling VinRecieved, TurnGreen and the VIN
 * tracking table. HandleVinChange closes out the previous vehicle by sending AIS strings, saving
 * zero-valued readings for missing points and exporting. Import replays stored readings into the
 * views while the shared onImport flag is set. Much of the work runs in Task.Run, so UI changes go
 * through Application.Current.Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CalvoMex;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Charts;
using PLS.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using System.Management;
using System.IO;
using System.IO.Ports;
using System.ComponentModel;
using DevExpress.Xpf.Core;
using PLS.Data.Models;
using System.Threading;
using CalvoMex.MVVM;
using System.Diagnostics;
using DevExpress.Xpf.Bars;
using Newtonsoft.Json;
using CalvoMex.EZAnything.Utils;
using PLS.Properties;
using PLS.AIApplication;
using PLS.ResultRow;
using System.Runtime.Remoting.Messaging;

namespace PLS.ViewModels
{
    public partial class MainViewModel : BindableBase
    {

        //Randomized measurement value for simulation device use only
        public double GetRandomValue(Model model, DoorLocation location)
        {
            // Subtracting one from the sum of two uniform draws gives noise between -1 and 1 that
            // is most likely near 0. The value is therefore 0.9 times the upper tolerance at index
            // 0, plus or minus up to 0.3 times it, so an upper tolerance of 10 gives readings from
            // 6 to 12.
            double GaussianNoise;
            double Value = 0.0;

            //Determine Gaussian noise using uniform random number generator - random is from 0 to 1
            GaussianNoise = -1 + rand.NextDouble() + rand.NextDouble();

            // In speed mode, mm/s values round to a whole number and the other units round to two
            // decimals. For an upper tolerance of 10 with noise 0.5 the raw value is 10.5: mm/s
            // gives 10, because Math.Round without a mode rounds halves to even, while in/s gives
            // 10.5.
            if(PLSSettings.GetSetting("Device","Speed")=="Speed")
            {
                // If DefaultSpeed is none of the three listed units, Value stays 0.0 and falls
                // through to the fallback below.
                switch (DefaultSpeed)
                {
                    case UnitsOfMeasurement_Legacy.mmps:
                        Value = Math.Round((0.9 * model.UpperTolerance(location, 0)) + (GaussianNoise * (0.3 * model.UpperTolerance(location, 0))));
                        break;
                    case UnitsOfMeasurement_Legacy.inps:
                        Value = Math.Round((0.9 * model.UpperTolerance(location, 0)) + (GaussianNoise * (0.3 * model.UpperTolerance(location, 0))), 2, MidpointRounding.AwayFromZero);
                        break;
                    case UnitsOfMeasurement_Legacy.Custom:
                        Value = Math.Round((0.9 * model.UpperTolerance(location, 0)) + (GaussianNoise * (0.3 * model.UpperTolerance(location, 0))), 2, MidpointRounding.AwayFromZero);
                        break;
                }
            }
            else
            {
                Value = Math.Round((0.9 * model.UpperTolerance(location, 0)) + (GaussianNoise * (0.3 * model.UpperTolerance(location, 0))), 2, MidpointRounding.AwayFromZero);
            }          

            // A value rounded to zero is replaced by the upper tolerance. For example, an upper
            // tolerance of 0.4 in mm/s spans 0.24 to 0.48, which rounds to 0, so 0.4 is returned.
            if (Value == 0)
                Value = model.UpperTolerance(location, 0);

            return Value;
        }

        public event EventHandler<EventArgs> ExitMain;

        /// <summary>
        /// Raises ExitMain with the caller's sender and arguments; nothing happens when there are
        /// no subscribers.
        /// </summary>
        public void OnExitMain(object sender, EventArgs e)
        {
            ExitMain?.Invoke(sender, e);
        }

        #region Connection Handling

        /// <summary>
        /// Prepares the view for a connect or disconnect, rejects a device whose connection type
        /// differs from the DeviceConnectionType setting, and then hands the work to
        /// ConnectOrDisconnectDevice. Being async void, callers cannot await it: it returns at the
        /// first await.
        /// </summary>
        public async void GetReadyToConnect(EZSimpleDevice device)
        {
            // A null device only restores the list and loading flags;
            // DeviceConnectionStateCanChange is left as it was.
            if(device==null)
            {
                Console.WriteLine("GetReadyToConnect to a null device, not attempting the connect anymore");
                DeviceLoading = false;
                EnableListView = true;
                return;
            }

            // The list stays disabled and the loading indicator stays shown until this method
            // reaches its end or the type-mismatch return below.
            DeviceConnectionStateCanChange = false;
            DeviceLoading = true;
            EnableListView = false;
            if (device.ConnectionStatus == ConnectionStatuses.Disconnected)
            {
                //attempting to connect
                LoadingString = Properties.strings.AttemptingConnectionText;
            }
            else
            {
                //attempting to disconnect
                LoadingString = Properties.strings.AttemptingToDisconnectText;
            }

            Console.WriteLine("GetReadyToConnect Triggered for " + device.Name + " with a current connection status of " + device.ConnectionStatus.ToString());

            //Don't try to connect to a device that isn't the correct type. This should (in theory) never happen
            string connectionType = PLSSettings.GetSetting("DeviceConnectionType", "BlueTooth").ToLower();
            // The setting is compared with the lowercased name of the device's ConnectionType, so
            // a setting written "Wi-Fi" is folded to "wifi" to match. The default "BlueTooth"
            // becomes "bluetooth".
            if (connectionType == "wi-fi")
                connectionType = "wifi";

            // On a type mismatch no connect or disconnect is attempted; the flags set above are
            // undone before returning.
            if (device.ConnectionType.ToString().ToLower() != connectionType)
            {
                // Dispatcher.Invoke shows the box on the UI thread and blocks this method until
                // the user closes it.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DXMessageBox.Show("PLS is not set up to connect to " + device.ConnectionType.ToString() + " type devices. \r\n\nContact a manager to change your settings in PLS Wizard","Device Type Mismatch",MessageBoxButton.OK,MessageBoxImage.Exclamation);
                });

                DeviceLoading = false;
                EnableListView = true;
                DeviceConnectionStateCanChange = true;

                return;
            }
            else
            {
                LoadingString = Properties.strings.EmptyText;
            }

            // A device that is already initialized, or in error, is being disconnected by this
            // request, so UserInitDisconnect marks the disconnect as user-started rather than a
            // dropped link.
            if (device.Status == InitializationStatus.Initialized || device.Status == InitializationStatus.Error)
            {
                Console.WriteLine("A disconnect event was initiated by the user in PLS for device " + device.Name.ToString());
                UserInitDisconnect = true;
            }

            // Any exception from the connect or disconnect is swallowed here, leaving only the
            // wait screen to be hidden; ConnectOrDisconnectDevice reports its own failures to the
            // user.
            try
            {
                WaitScreenShown = true;
                await ConnectOrDisconnectDevice(device);
                WaitScreenShown = false;
                // This one-second pause keeps the loading state up briefly after the device call
                // returns, before the list is enabled again.
                await Task.Delay(1000);
            }
            catch
            {
                WaitScreenShown = false;
                //ignored
            }

            DeviceLoading = false;

            EnableListView = true;
        }
        /// <summary>
        /// Asks the device to restart over Wi-Fi and keeps asking until RestartWifiDevice returns
        /// false, showing an estimated percentage in LoadingString. DeviceLoading stays true for
        /// the whole wait.
        /// </summary>
        public async void TryWaitRebootDevice(EZSimpleDevice device)
        {
            if(device==null)
            {
                return;
            }
            Dictionary<string, Stopwatch> progress = null;
            DeviceLoading = true;
            await Task.Run(async () =>
            {
                if (progress == null)
                {
                    progress = new Dictionary<string, Stopwatch>();
                }
                if (!progress.ContainsKey(device.Name.Trim()))
                {
                    progress.Add(device.Name.Trim(), new Stopwatch());
                    // The first call starts the restart, and its result decides whether the
                    // polling loop runs at all.
                    var restarting = PLSConnect.Select(device).RestartWifiDevice();
                    progress[device.Name.Trim()].Start();
                    var progressPercent = 0;
                    
                    while (restarting)
                    {
                        await Task.Delay(30000);
                        // The percentage is whole elapsed seconds divided by 2.25. After the first
                        // 30 s wait it reads 13, after 225 s it would read 100, but it is capped
                        // at 99 so the display never claims completion while restarting is still
                        // true.
                        progressPercent = (int)((progress[device.Name.Trim()].ElapsedMilliseconds / 1000) / 2.25);
                        progressPercent = progressPercent < 100 ? progressPercent : 99;
                        LoadingString = "Restarting device, please wait..." + progressPercent.ToString() + " %";

                        restarting = PLSConnect.Select(device).RestartWifiDevice();
                    }
                    progress[device.Name.Trim()].Stop();
                    progress.Remove(device.Name.Trim());

                    return true;
                }
                return false;
            });
            DeviceLoading = false;
        }
        /// <summary>
        /// Sends OnCloseDisconnect to the connector of each connected device; a null device list is
        /// skipped.
        /// </summary>
        public void DeviceShutDownProcedure()
        {
            if (PLSConnect.DevicesConnected != null)
            {
                foreach (var d in PLSConnect.DevicesConnected)
                {
                    PLSConnect.Select(d).OnCloseDisconnect();
                }
            }
        }
        /// <summary>
        /// Runs one connect or disconnect on a thread-pool task. A device that is Connected or
        /// Connecting is disconnected; any other status is connected. Failures end in a Yes/No
        /// prompt offering to reconnect.
        /// </summary>
        Task ConnectOrDisconnectDevice(EZSimpleDevice device)
        {
            //Updated to perform on a background thread
            return Task.Run(() =>
            {
                // deviceLock serializes connect and disconnect work, so two requests cannot drive
                // devices at the same time.
                lock (deviceLock)
                {
                    try
                    {

                        if (device == null)
                        {
                            return;
                        }
                        if (device.ConnectionStatus == ConnectionStatuses.Connected || device.ConnectionStatus == ConnectionStatuses.Connecting)
                        {
                            //disconnect!
                            LoadingString = PLS.Properties.strings.DisconnectingDeviceText;//"Disconnecting device, please wait...";
                            // The disconnect runs on the UI thread through the dispatcher while
                            // this task still holds deviceLock, whereas PrepareDeviceToConnect
                            // below runs on the background thread.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                PLSConnect.Select(device).DisconnectFromDevice(true);
                            });
                        }
                        else
                        {
                            //connect!
                            LoadingString = PLS.Properties.strings.ConnectingDeviceText; //"Connecting device, please wait...";
                            PLSConnect.Select(device).PrepareDeviceToConnect();
                        }
                        WaitScreenShown = false;
                    }
                    catch (Exception)
                    {

                        // The prompt is shown on the UI thread. Answering No hides the wait
                        // screen; answering Yes disconnects a still-connected device with false
                        // and may start a new attempt.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (DXMessageBox.Show(string.Format("{0} did not respond. Reconnect?", device), "Connection Failed", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                if (device.ConnectionStatus == ConnectionStatuses.Connected)
                                {
                                    PLSConnect.Select(device).DisconnectFromDevice(false);
                                }
                                //try to connect in this case, but not if we clicked to disconnect
                                if (device.ConnectionType.ToString().Equals(PLSSettings.GetSetting("DeviceConnectionType","BlueTooth"), StringComparison.OrdinalIgnoreCase))
                                {
                                    // The new attempt is only made when the device's type matches
                                    // the setting, compared case-insensitively. GetReadyToConnect
                                    // returns at its first await, and its own task then waits on
                                    // deviceLock until this task has left it.
                                    GetReadyToConnect(device);
                                }
                            }
                            else
                            {
                                WaitScreenShown = false;
                            }
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Shows the searching state while the Bluetooth search runs. A TaskCanceledException,
        /// raised when the app closes mid-search, still lets DeviceLoading be reset.
        /// </summary>
        async void SearchForDevicesAction()
        {
            LoadingString = PLS.Properties.strings.SearchingForDevicesText;// "Searching for devices...";
            DeviceLoading = true;
            try
            {
                await PLSConnect.SearchForBluetoothDevices();
            }
            catch (TaskCanceledException)
            {
                //do nothing, we simply closed the app while searching for device
            }
            DeviceLoading = false;
        }
        async void ConnectWifiDevice(string obj)
        {
            LoadingString = PLS.Properties.strings.ConnectingToWifiDeviceText;
            DeviceLoading = true;
            DeviceLoading = false;
        }
        #endregion
        #region Explicit InitializeOperations Heavy Lifting
        /// <summary>
        /// Closes out the previous vehicle (PrevModel) when its operations are not all finished. It
        /// sends AIS result strings for their most recent readings, saves zero-valued placeholder
        /// readings for missing points unless the vehicle is soft close, then exports and sends
        /// results to the integration client when that mode is on.
        /// </summary>
        void HandleVinChange()
        {
            Model model = PrevModel;
            

            // Nothing is sent or saved for a null model or one whose operations are all finished;
            // the export below is skipped too.
            if (model == null || AreAllOperationsFinished(model))
            {
                return;
            }

            if (!OperationDict.TryGetValue(model, out var operations) || operations == null)
            {
                return;
            }

            // Output names are lowercased into a set, so "AIS" or "AisIp" in any case turns AIS
            // sending on.
            var outputMap = new HashSet<string>(Outputs.Select(o => o.ToString().ToLower()));

            //clean it up to prevent duplicates
            bool doAis = outputMap.Contains("ais") || outputMap.Contains("aisip");

            var incompleteMeasurements = new List<PLSMeasurements>();

            // Null operations and finished operations are both passed over.
            var unfinishedOperations = operations.Where(op => op != null && !op.IsFinished());
            foreach (Operation op in unfinishedOperations)
            {
                List<Measurement> measurements = op.GetMostRecentMeasurements();
                if (measurements != null)
                {
                    foreach (Measurement measurement in measurements)
                    {
                        // Only measurements that have an entry in
                        // UniqueMeasurementToPLSMeasurements produce AIS strings. Each mapped PLS
                        // reading sends one string, in list order.
                        if (UniqueMeasurementToPLSMeasurements.TryGetValue(measurement, out var plsMeasurements))
                        {
                            if (plsMeasurements != null)
                            {
                                if (doAis)
                                {
                                    foreach (PLSMeasurements pls in plsMeasurements)
                                    {
                                        SendCommandToAis(GenerateAISResultString(pls));
                                    }
                                }
                            }
                        }
                    }
                }

                //incomplete value saving is turned off for Soft-Close
                if (CurrentVehicleSoftClose.GetValueOrDefault())
                {
                    // A soft-close vehicle has already had its AIS strings sent above; only the
                    // placeholder readings are skipped.
                    continue;
                }
                // One placeholder reading is made for each missing key of the operation, so an
                // operation missing three points adds three readings.
                var missingKeys = op.GetMissingMeasurementKeys();
                foreach (var key in missingKeys)
                {
                    incompleteMeasurements.Add(CreateIncompleteMeasurement(model, op, key));
                }
            }

            //This handles saving incomplete measurements
            if (incompleteMeasurements.Count > 0)
            {
                // The readings are added first and then saved in one SaveTodayOnly call; PLSValues
                // is reassigned afterwards so the bound views see the new rows.
                foreach (var m in incompleteMeasurements)
                {
                    dataContext.AddMeasToValues(m);
                }
                dataContext.SaveTodayOnly();
                PLSValues = dataContext.PLSValues.Local; // refresh main view
                OnPropertyChanged(nameof(PLSValues));
            }

            // Export runs whether or not any placeholders were added, with false passed as its
            // argument.
            ExportMeasurements(false);

            //send the results when the integration mode is active
            if (BradetoMode && bradetoClient != null)
            {
                SendResultsToBradeto();
            }
        }
        /// <summary>
        /// Builds a reading for a point that was never measured. The point comes from the key
        /// tuple, and every result field (RawAverageValue, LedState, Evaluation, Verdict) is zero.
        /// VIN, created date and age fall back to TempVinHolder, CreatedDate and CurrentVehicleAge
        /// when no override is given. Each call gets a new Guid, so repeating a key gives two
        /// separate rows.
        /// </summary>
        private PLSMeasurements CreateIncompleteMeasurement(Model model, Operation operation, (DoorLocation location, MeasurementType type, int pointNumber, string pointName) key, string vinOverride = null, string createdDateOverride = null, int? ageOverride = null) => new PLSMeasurements
        {
            Id = Guid.NewGuid(),
            Vin = vinOverride ?? TempVinHolder,
            TimeStamp = Converter.ConvertDateTimeToUnix(DateTime.Now),
            CreatedDate = createdDateOverride ?? CreatedDate,
            ModelId = model.Id,
            CarModel = model.DisplayName,
            Age = ageOverride ?? CurrentVehicleAge,
            OperationName = operation.Name,
            DoorLocation = key.location,
            PLSMeasurementType = PLSMeasurements.ConvertToPLSMeasurementType(key.type),
            PointName = key.pointName,
            PointNumber = key.pointNumber,
            RawAverageValue = 0.0,
            LedState = 0,
            Evaluation = 0,
            Verdict = 0,
        };
        /// <summary>
        /// Adds a tracking entry and saves it at once. A failure is written to the console and not
        /// rethrown, so a VIN change goes on even if tracking fails.
        /// </summary>
        private void AddVinToVinTrackingTable(string vin, bool isScanned, bool isSoftClose = false, int measurementCount = 0)
        {
            try
            {
                dataContext.AddVinTrackingEntry(vin, isScanned, isSoftClose, measurementCount);
                dataContext.SaveTodayOnly();
            }
            catch (Exception ex)
            {
                Console.WriteLine("AddVinToVinTrackingTable failed: " + ex.Message);
            }
        }
        /// <summary>
        /// Passes only the values given to UpdateVinTrackingRecord and saves them. A blank VIN, or
        /// a call with neither value, returns before the data context is touched; failures are
        /// logged and not rethrown.
        /// </summary>
        private void UpdateVinTrackingMeasurementRecord(string vin, bool? isSoftClose = null, int? measurementCount = null)
        {
            if (string.IsNullOrWhiteSpace(vin))
            {
                return;
            }
            if (!measurementCount.HasValue && !isSoftClose.HasValue)
            {
                return;
            }
            try
            {
                dataContext.UpdateVinTrackingRecord(vin, isSoftClose, measurementCount);
                dataContext.SaveTodayOnly();
            }
            catch (Exception ex)
            {
                Console.WriteLine("UpdateVinTrackingMeasurementCount failed: " + ex.Message);
            }
        }
        
        public string TempBuildNumber
        {
            get { return tempBuildNumber; }
            set
            {                
                SetValue(ref tempBuildNumber, value);
            }
        }
        #endregion
        #region Vin Events
        /// <summary>
        /// The Rensaren cycle of the current vehicle as sent by the PLC, and as shown (five digits).
        /// </summary>
        public string CurrentRensarenCycle { get; set; }
        /// <summary>
        /// Starts empty rather than null, so the case-insensitive Equals in OnVinReceived can be
        /// called before any cycle arrives.
        /// </summary>
        public string RensarenCycle { get; set; } = "";

        // The "Area Scan" placeholder VIN, which no can't-gage counts against.
        private const string AreaScanText = "Area Scan";
        /// <summary>
        /// Set once a can't-gage has been handled for the vehicle in PrevVin; while it is set, a
        /// repeat of the same VIN counts up instead of sending again.
        /// </summary>
        private bool AlreadyCantGage;
        /// <summary>
        /// Counts repeat arrivals of the same VIN after its can't-gage; it goes back to 0 whenever
        /// a different VIN arrives.
        /// </summary>
        private int CantGageCounter;
        /// <summary>
        /// True between a new VIN arriving and its can't-gage being handled; it gates the
        /// once-per-change report.
        /// </summary>
        private bool ischangingvin;

        /// <summary>
        /// The record of the current vehicle; no lookup record is kept until one is set.
        /// </summary>
        public ModelLookup CurrentModelLookup { get; set; }

        /// <summary>
        /// True when the AI inspection application runs beside PLS.
        /// </summary>
        public bool AiisInstalled { get; set; }

        /// <summary>
        /// The option (setting CERCas1Enabled) to report a can't-gage once per vehicle change.
        /// </summary>
        public bool CERCas1Enabled => PLSSettings.GetSetting<bool>("CERCas1Enabled", false);

        /// <summary>
        /// The door system the gauge works on: the current operation's doors, else all four doors.
        /// </summary>
        public DoorLocation ActiveComponentSystem => CurrentOperation != null ? CurrentOperation.DoorLocation : DefaultDoorLocationByte;

        /// <summary>
        /// Raised to close an open widget when a Rensaren cycle starts.
        /// </summary>
        public event Action CloseWidget;

        // Input from the COM scanner is taken only while enabled (see ConnectToComScanner).
        private bool comInputEnabled = true;

        /// <summary>
        /// OnVinReceived turns COM input back on for every non-empty VIN, and turns it off again
        /// only for a soft-close vehicle.
        /// </summary>
        private void COMEnable()
        {
            comInputEnabled = true;
        }

        private void COMDisable()
        {
            comInputEnabled = false;
        }

        /// <summary>
        /// Takes the soft-close flag of the VIN from its tracking record (a vehicle recorded as
        /// soft close stays so); a VIN without a record is not soft close.
        /// </summary>
        private void CheckVinForSoftClose(string vin)
        {
            // Only entities already loaded in the Local view are searched, and VINs are compared
            // exactly, so a record differing only in letter case is not found.
            CurrentVehicleSoftClose = dataContext.PLSVinTrackings.Local.FirstOrDefault(t => t.Vin == vin)?.IsSoftClose ?? false;
        }

        /// <summary>
        /// Reports that the current vehicle can't be gauged. No link for this report is part of these
        /// sources, so it goes to the log.
        /// </summary>
        private void SendCasCantGage()
        {
            // OnVinReceived calls this before it updates PrevVin, so the VIN logged is the
            // previous vehicle's VIN, or empty on the first vehicle.
            Console.WriteLine("CAS can't gage: " + PrevVin);
        }

        /// <summary>
        /// Empty strings are usually OCR misreads.
        /// </summary>
        /// <param name="vin"></param>
        public async void OnVinReceived(string vin, string rensarenCycle = "", bool isScanned = false)
        {

            // A null or empty VIN returns before the Rensaren cycle or the COM state is touched.
            if (string.IsNullOrEmpty(vin))
            {
                //add vin at manual vin receive  
                return;
            }

            //w500 only
            if (Inputs.Contains("Rensaren"))
            {
                // A new, non-blank cycle is stored as received in CurrentRensarenCycle, while
                // RensarenCycle holds its integer value padded to five digits, so "42" is kept as
                // "00042". A cycle equal to the stored one, ignoring case, changes nothing.
                if (!string.IsNullOrWhiteSpace(rensarenCycle) && !RensarenCycle.Equals(rensarenCycle, StringComparison.OrdinalIgnoreCase))
                {

                    //TECK-2035 
                    //Rensaren Cycle change increments, not sets
                    RensarenCycle = (CurrentRensarenCycle = rensarenCycle).ToInt().Value.ToString("00000");
                }
            }
            
            // COM input is re-enabled before the length check, so even a VIN too short to process
            // turns it back on.
            COMEnable();
            // VINs of four characters or fewer, such as "1234", stop here with no vehicle change.
            if (vin.Length <= 4)
            {
                return;
            }

            //try to close widget if open
            if (Inputs.Contains("Rensaren"))
            {
                // Widgets are switched to Rensaren mode and closed unless this VIN came from AIS.
                // The AIS flag is then cleared for the next VIN.
                if(VinReceivedFromAis==false)
                {
                    // The lambda runs once for each measurement control, so CloseWidget is raised
                    // once per control, right after that control's ChangeToRensarenMode.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MeasurementControls.ToList().ForEach(c =>
                        {
                            c.ChangeToRensarenMode?.Invoke(vin);
                            CloseWidget?.Invoke();
                        });
                    });
                }

                // Clearing the flag after the check means only the VIN right after an AIS VIN is
                // spared the widget close.
                VinReceivedFromAis = false; //Address AIS bug that closes widgets
            }

            // The vehicle change runs on a thread-pool task; the UI is reached through the
            // dispatcher inside the methods it calls.
            await Task.Run(() =>
            {
                // A VIN equal to TempVinHolder is the vehicle already being handled, so nothing
                // after this point runs for it.
                if(vin==TempVinHolder)
                {
                    return;
                }

                // CreatedDate is filled in with the current time in Converter.PLSdatePattern only
                // when no date has been set yet.
                if (CreatedDate == null)
                {
                    CreatedDate = DateTime.Now.ToString(Converter.PLSdatePattern);
                }
                // During an import, a vehicle already marked soft close keeps the flag. Otherwise
                // the flag is cleared and read again from the VIN tracking records.
                if(onImport && CurrentVehicleSoftClose==true)
                {
                    CurrentVehicleSoftClose = true;
                }
                else
                {
                    CurrentVehicleSoftClose = false;
                    CheckVinForSoftClose(vin);
                }

                // A soft-close vehicle turns COM scanner input off until the next VIN re-enables
                // it.
                if (CurrentVehicleSoftClose == true)
                {
                    COMDisable();
                }


                // The lookup record, can't-gage bookkeeping and location are only rebuilt after a
                // lookup record has been set once; before that, a VIN goes straight to VinRecieved
                // below. The new lookup records the soft-close answer and the current model's
                // name, number, year, server id and version.
                if (CurrentModelLookup != null && vin != TempVinHolder)
                {
                    //ModelLookup is the saveable var for each vehicle
                    var tempModelLookup = new ModelLookup
                    {
                        SoftCloseCycle = CurrentVehicleSoftClose.GetValueOrDefault() ? Properties.ModelLookupResources.Yes : Properties.ModelLookupResources.No,
                        VehicleAge = false,
                        GageCCErrors = new List<Helper.GageCCErrors>(),
                        GageFCErrors = new List<Helper.GageFCErrors>(),
                        VehicleDataPreparationEventArgs = null,
                        Measurements = new List<Helper.MeasurementResult>(),
                        ModelInfo = new Helper.ModelInfo { Name = CurrentModel.DisplayName, ModelNumber = CurrentModel.ModelNumber, ModelYear = CurrentModel.Year, ServerId = CurrentModel.ServerId, Version = CurrentModel.Version },
                        VIN = vin
                    };

                    //save these off for staleness
                    //if this is the same as the previous vehicle, increase count
                    if (vin == PrevVin)
                    {
                        // The same VIN arriving again clears ischangingvin only if no can't-gage
                        // has been handled for it yet.
                        if (!AlreadyCantGage)
                        {
                            ischangingvin = false;
                        }
                    }
                    else
                    {
                        //new vehicle in
                        CantGageCounter = 0;
                        // For example, after "A" a new VIN "B" resets the counter and marks a
                        // change, so the branch below reports a can't-gage for "B" once.
                        ischangingvin = true;
                    }

                    //if we can't gage, increment counter and keep track    
                    if (vin != AreaScanText)
                    {
                        // With "A" already handled, a second "A" adds one to CantGageCounter. The
                        // first "A", or any new VIN, takes the else branch, which marks the
                        // can't-gage as handled and ends the change. The "Area Scan" VIN skips
                        // both.
                        if (AlreadyCantGage && (PrevVin?.Equals(vin, StringComparison.OrdinalIgnoreCase) ?? false))
                        {
                            CantGageCounter++;
                        }
                        else
                        {
                            //send a can't gage here
                            if(ischangingvin && CERCas1Enabled) //send Can't gage once on vin change
                            {
                                // The report is only made when CERCas1Enabled is on and the VIN is
                                // new, which gives at most one report per vehicle change.
                                SendCasCantGage();
                            }
                            AlreadyCantGage = true;
                            ischangingvin = false;
                        }
                    }

                    // PrevVin is updated only after the comparisons above, which need the old
                    // value.
                    PrevVin = vin;

                    // The location holds the current model, a vehicle whose name is the model's
                    // display name and whose VIN and description are both this VIN, and the door
                    // system from ActiveComponentSystem.
                    CurrentLocation = new Location(CurrentModel.ToString(), new Vehicle()
                    {
                        Name = CurrentModel.DisplayName,
                        Vin = vin,
                        Description = vin,
                        Age = CurrentVehicleAge
                    }, ActiveComponentSystem);

                    if (CreatedDate != null)
                    {
                        // The stored created date is parsed with Convert.ToDateTime and reduced to
                        // its date part in yyyy-MM-dd form.
                        CurrentLocation.CreationDate = Convert.ToDateTime(CreatedDate).ToString("yyyy-MM-dd");
                    }


                    CurrentModelLookup = tempModelLookup;
                }


                // With barcode input, this polls every 125 ms until TempVinHolder differs from
                // this VIN.
                while (Inputs.Contains("Barcode") && vin == TempVinHolder)
                {
                    Thread.Sleep(125);
                }
                // The vehicle change itself: the previous vehicle's results, the model and
                // operations of this VIN and its location on the devices.
                VinRecieved(vin, rensarenCycle, isScanned);
                // VinRecieved runs first, so TurnGreen can set the VIN on the location the vehicle
                // change produced.
                TurnGreen(vin);
                //add vin tracking entry
                AddVinToVinTrackingTable(vin, isScanned, CurrentVehicleSoftClose.GetValueOrDefault());

                // Rensaren input sets the model id, and pushes cycle, VIN and modification flag to
                // the AI application only when it is installed.
                if (Inputs.Contains("Rensaren") == true)
                {
                    // With Rensaren input the AI application gets the model name on every VIN. The
                    // cycle, the VIN and a cleared modification flag are sent only when
                    // AiisInstalled is true.
                    AiisApp.Application.ModelId = CurrentModel.ModelNumber.ModelName;
                    if (AiisInstalled)
                    {
                        Console.WriteLine("Sending Rensaren Cycle: " + rensarenCycle);
                        AiisApp.Instance.SetPointCycle = rensarenCycle;
                        AiisApp.Instance.VinNumber = vin;
                        AiisApp.Instance.SetModFlag = false;
                    }
                }
            });
        }
        #endregion

        #region Imports
        public List<string> AvailableComPort
        {
            get { return availablecomport; }
            set
            {
                availablecomport = value;
                OnPropertyChanged(nameof(AvailableComPort));
            }
        }
        public string ComPort
        {
            get { return comport; }
            set
            {
                // A null value is ignored, so the previous port stays selected and no change is
                // raised.
                if (value == null)
                {
                    return;
                }

                // Only the text before the first space is kept, so a list entry "COM3 - USB Serial
                // Device" selects "COM3".
                if (value.Contains(' '))
                {
                    value = value.Substring(0, value.IndexOf(" "));
                }

                comport = value;
                OnPropertyChanged(nameof(ComPort));
            }
        }
        /// <summary>
        /// Lists the system's COM ports through a WMI query on Plug and Play entities whose caption
        /// contains "(COM". Each port becomes a "port - description" string; Bluetooth ports are
        /// left out.
        /// </summary>
        public void PopulateComPorts()
        {
            //prevents errors here
            try
            {
                //setup sscanner if installed
                List<string> temporaryComPortList = new List<string>();
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity WHERE Caption like '%(COM%'");
                foreach (ManagementObject portetc in searcher.Get())
                {
                    // The port is the text inside the first parentheses of the Name, so "USB
                    // Serial Device (COM3)" gives "COM3". A Name without "(" throws, which lands
                    // in the catch below.
                    var caption = portetc["Name"].ToString().Split('(')[1].TrimEnd(')');
                    var deviceId = portetc["Description"].ToString();
                    var comPortFriendlyName = caption + " - " + portetc["Description"].ToString();
                    // Entries whose text contains "bluetooth" in any case are dropped from the
                    // list.
                    if (!comPortFriendlyName.ToLower().Contains("bluetooth"))
                    {
                        temporaryComPortList.Add(comPortFriendlyName);
                    }
                    // The list uses the default string order, so "COM10 - ..." sorts before "COM3
                    // - ...".
                    temporaryComPortList.Sort();
                }

                // The list is replaced as a whole, which raises the change for the bound port
                // list; after a failure the old list stays.
                AvailableComPort = temporaryComPortList;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error populating COM Ports List not refreshed. " + e.ToString());
            }
        }

        /// <summary>
        /// Called when serial ports change. It rebuilds the port list and, with barcode input,
        /// waits refreshRateMS before CheckAndUpdateBarcodeIcon(10) refreshes the scanner icon.
        /// </summary>
        public async void UpdateCOMPorts(SerialPortService.EventType type, string[] portschanged)
        {
            try
            {
                PopulateComPorts();
            }
            catch (Exception w)
            {
                Console.WriteLine(w.ToString());
            }
            if (Inputs.Contains("Barcode"))
            {
                await Task.Delay(refreshRateMS);
                CheckAndUpdateBarcodeIcon(10);
            }
        }
        #endregion

        #region Files
        /// <summary>
        /// Replays a vehicle's stored readings into the views. The first key of q is taken as the
        /// VIN. Most of the replay runs only while onImport is true; otherwise the loops stop at
        /// their first reading. onImport is always false when this method ends.
        /// </summary>
        public async void import(Dictionary<string, double[]> q, bool isScanned = false)
        {
           
            try
            {
                // With KeepOldData set to "No" no readings are replayed. Gaging is reset, old
                // readings are dropped, and each queryable view gets a fresh location for the VIN
                // before returning.
                if (PLSSettings.GetSetting("KeepOldData", "Yes") == "No")
                {
                    

                    string nvin = q.First().Key;
                    // The cut-off is DaysToKeepLocalData months before now, so the default of 12
                    // drops readings older than twelve months.
                    await Task.Run(() =>
                    {
                        //this would normally kill all the active gagings - reset them for clean measurements
                        ModelInteractions.ResetGaging();

                        //delete measurements older than the configured limit
                        DeleteOlderMeasurementsAction(System.DateTime.Now.AddMonths(DaysToKeepLocalData * -1));

                        //reset meas graph
                        foreach (IExtensibleUI u in MeasurementQueryables)
                        {
                            u.SetCurrentLocation(CreateLocation(nvin, ActiveComponentSystem));
                        }
                    });
                    // This path clears onImport itself, because it returns before the end of the
                    // method.
                    onImport = false;
                    WaitScreenShown = false;
                    return;
                }
                WaitScreenShown = true;

                //set this
                VinReceivedFromAis = false;
                Importing = true;
                
                var vin = q.First().Key;
                await Task.Run( () =>
                {
                    // The "Area Scan" VIN ends only this task; the age grouping and button updates
                    // below still run for it.
                    if (vin == "Area Scan")
                    {
                        return;
                    }

                    //Update all led lights and numbers 
                    foreach (var m in PLSValues.Where(m => m.Vin == vin))
                    {
                        // Without onImport the loop stops at its first reading, so nothing is
                        // replayed.
                        if(onImport == false)
                        {
                            //we're on an add scan - we don't want to update leds
                            break;
                        }
                        // A reading with no bubble angle id takes the first element of the first
                        // non-empty array in q as the import bubble angle, and copies its own id
                        // into the matching type result.
                        if (m.BubbleAngleMeasurementId == Guid.Empty)
                        {
                            //if bubble angle is requested, get it from data and store it in the angle variable accessible in model interactions
                            var result = q.Select(kvp => kvp.Value)
                                          .Where(arr => arr.Length > 0)
                                          .Select(arr => arr[0])
                                          .FirstOrDefault();
                            ModelInteractions.importBubbleAngle = result;
                            var cvgKey = CVGKey(m.PLSMeasurementType, m.DoorLocation);
                            if (PLSMeasurementTypeResult.TryGetValue(cvgKey, out MeasurementTypeResult val))
                            {
                                val.BubbleAngle = m.BubbleAngleMeasurementId;
                            }
                        }
                        // Each reading is added through a VinContext bound to this view model and
                        // the VIN.
                        new VinContext { owner = this, vin = vin }.AddImportedMeasurement(m);
                    }
                });

                WaitScreenShown = true;
                // The pause lets the views take the imported readings before verdicts and
                // evaluation strings are worked out below.
                await Task.Delay(1500);

                // Readings are grouped by Age in ascending order, so each visit of the vehicle is
                // handled as its own group.
                var measurementsAges = PLSValues
                    .Where(m => m.Vin == vin) // Show measurements for import on VIN
                    .OrderBy(m => m.Age)
                    .ToList()
                    .GroupBy(m => m.Age)
                    .ToList();


                //update the values of each imported age group
                for (int i = 0; i < measurementsAges.Count; i++)
                {

                    foreach (var m in measurementsAges[i])
                    {
                        //Update values
                        if (onImport == false)
                        {
                            //we're on an add scan - we don't want to update numbers
                            break;
                        }

                        // The listed types update their type and door result; Emissions is skipped
                        // with no result. Any other type falls through with no change.
                        switch ((PLSMeasurementType)m.PLSMeasurementType)
                        {
                            case PLSMeasurementType.Detection:
                            case PLSMeasurementType.Appearance:
                            case PLSMeasurementType.Start:
                            case PLSMeasurementType.End:
                            case PLSMeasurementType.Minimum:
                            case PLSMeasurementType.Maximum:
                            case PLSMeasurementType.Speed:
                            case PLSMeasurementType.DeltaD:
                            case PLSMeasurementType.Angle:
                            case PLSMeasurementType.Effort:
                            case PLSMeasurementType.Clickup:
                            case PLSMeasurementType.Clickdown:
                            case PLSMeasurementType.Lock:              
                            case PLSMeasurementType.SoftClose:
                            case PLSMeasurementType.HoldTime:
                            case PLSMeasurementType.HoldLeftover:
                            case PLSMeasurementType.HoldForce:
                            case PLSMeasurementType.Presence:
                            case PLSMeasurementType.Enter:
                            case PLSMeasurementType.Exit:
                            case PLSMeasurementType.AmbientLimit:
                            case PLSMeasurementType.Temperature:
                            case PLSMeasurementType.MINTime:

                                var cvgKey = CVGKey(m.PLSMeasurementType, m.DoorLocation);

                                if (PLSMeasurementTypeResult.TryGetValue(cvgKey, out MeasurementTypeResult value))
                                {
                                    {
                                        // With more than one measurement, the verdict becomes the
                                        // worse of the rounded average and the current verdict; a
                                        // single measurement takes the reading's verdict directly.
                                        if (value.TotalMeasurements > 1)
                                        {
                                            value.Verdict = GetWorstInt(value.Average(), value.Verdict);
                                        }
                                        else
                                        {
                                            value.Verdict = m.Verdict;
                                        }

                                        try
                                        {
                                            // In Stem mode a failed reading shows the tolerance it
                                            // broke: the lower one if the raw value is below it,
                                            // otherwise the upper one. A passing reading shows its
                                            // lower tolerance. In any other mode the raw average
                                            // is shown in the display unit.
                                            if (ActiveMode == Enums.ApplicationMode.Stem)
                                            {
                                                if (m.Verdict == (int)Verdict.Fail)
                                                {
                                                    double? tempval;

                                                    // A failing value of 3 with tolerances 5 and 10
                                                    // shows 5; a failing 12 shows 10. A null tolerance
                                                    // throws on .Value and is swallowed by the catch,
                                                    // leaving the old string.
                                                    if (m.RawAverageValue < m.LowerTolerance)
                                                    {
                                                        tempval = m.LowerTolerance;
                                                    }
                                                    else
                                                    {
                                                        tempval = m.UpperTolerance;
                                                    }

                                                    m.EvaluationString = ConvertToUnit(tempval.Value, ConvertToMeasurementType((PLSMeasurementType)m.PLSMeasurementType), m.Radius);
                                                }
                                                else
                                                {
                                                    m.EvaluationString = ConvertToUnit(m.LowerTolerance, ConvertToMeasurementType((PLSMeasurementType)m.PLSMeasurementType), m.Radius);
                                                }
                                            }
                                            else
                                            {
                                                m.EvaluationString = ConvertToUnit(m.RawAverageValue, ConvertToMeasurementType((PLSMeasurementType)m.PLSMeasurementType), m.Radius);
                                            }
                                        }
                                        catch
                                        {
                                            //ignored
                                        }
                                    }
                                }

                                break;
                            case PLSMeasurementType.Emissions:
                                continue;// skip this and do not print empty value

                        }
                    }
                }

                //after importing values, update the max age to keep multiple visits from overcounting age
                if (measurementsAges.Any())
                {
                    // The next visit's age is one past the highest imported age, so ages 0, 1 and
                    // 2 give a CurrentVehicleAge of 3.
                    CurrentVehicleAge = measurementsAges.Max(g => g.Key) + 1;
                }

                // The summary measurement of every control that has one is appended to
                // DisplayedMeasurementsFromImport.
                foreach (var graph in MeasurementControls)
                {
                    if (graph.SummaryMeasurement != null)
                    {
                        DisplayedMeasurementsFromImport.Add(graph.SummaryMeasurement);
                    }
                }

                // Importing is reset only on a real import. The half-second pause comes before
                // DisableUselessButtons runs on every queryable.
                if (onImport)
                {
                    Importing = false;

                    WaitScreenShown = true;
                    await Task.Delay(500);
                    MeasurementQueryables.ForEach(m =>
                    {
                        m.DisableUselessButtons();
                    });
                    WaitScreenShown = false;
                }
                onImport = false;
            }
            finally
            {
                WaitScreenShown = false;
            }
        }
        /// <summary>
        /// A VIN from the AIS line, the VIN buttons or the fake scanner: a vehicle with stored
        /// readings is imported again (as the recent-vehicle buttons do), any other VIN, or one
        /// added anew, goes through OnVinReceived.
        /// </summary>
        public void ImportFromImport(string vin, bool added = false)
        {
            // A new VIN (added is true), or one with no stored readings, goes through
            // OnVinReceived as a new vehicle instead of being replayed.
            var stored = PLSValues.Where(m => m.Vin == vin).ToList();
            if (added || stored.Count == 0)
            {
                OnVinReceived(vin, "", false);
                return;
            }
            // Pairs of [RawAverageValue, LedState] per stored reading, as the recent-vehicle
            // slots hold them.
            var values = new double[stored.Count * 2];
            // Three stored readings give {v0, led0, v1, led1, v2, led2}, with the values and LED
            // states in PLSValues order.
            for (int i = 0; i < stored.Count; i++)
            {
                values[i * 2] = stored[i].RawAverageValue;
                values[i * 2 + 1] = stored[i].LedState;
            }
            // onImport must be set before import is called, or import's loops stop at their first
            // reading. import is not awaited, so this method returns while the replay is still
            // running.
            onImport = true;
            import(new Dictionary<string, double[]> { { vin, values } }, false);
        }

        /// <summary>
        /// Fills the recent-vehicle slots from stored readings given newest first: a VIN that is not
        /// listed yet takes the first empty slot (slot one is the newest) with the values in temp.
        /// </summary>
        public void ImportPriorVins(PLSMeasurements item)
        {
            // The twenty slot VINs in order; the first null one is the free slot.
            string[] vins = { VinOneText, VinTwoText, VinThreeText, VinFourText, VinFiveText, VinSixText, VinSevenText, VinEightText, VinNineText, VinTenText,
                VinElevenText, VinTwelveText, VinThirteenText, VinFourteenText, VinFifteenText, VinSixteenText, VinSeventeenText, VinEighteenText, VinNineteenText, VinTwentyText };
            int slot = Array.IndexOf(vins, null);
            // Nothing changes for a null reading or VIN, a VIN already in a slot, or when all
            // twenty slots are taken (IndexOf gives -1).
            if (item?.Vin == null || vins.Contains(item.Vin) || slot < 0)
            {
                return;
            }
            // setVin, vins and slots are parallel arrays, so the same index writes a slot's VIN
            // text and its value dictionary.
            Action<string>[] setVin = { v => VinOneText = v, v => VinTwoText = v, v => VinThreeText = v, v => VinFourText = v, v => VinFiveText = v,
                v => VinSixText = v, v => VinSevenText = v, v => VinEightText = v, v => VinNineText = v, v => VinTenText = v,
                v => VinElevenText = v, v => VinTwelveText = v, v => VinThirteenText = v, v => VinFourteenText = v, v => VinFifteenText = v,
                v => VinSixteenText = v, v => VinSeventeenText = v, v => VinEighteenText = v, v => VinNineteenText = v, v => VinTwentyText = v };
            Dictionary<string, double[]>[] slots = { vinOne, vinTwo, vinThree, vinFour, vinFive, vinSix, vinSeven, vinEight, vinNine, vinTen,
                vinEleven, vinTwelve, vinThirteen, vinFourteen, vinFifteen, vinSixteen, vinSeventeen, vinEighteen, vinNineteen, vinTwenty };
            setVin[slot](item.Vin);
            // temp is cloned so later changes to temp do not alter the values stored for this
            // slot.
            slots[slot][item.Vin] = (double[])temp.Clone();
        }

        /// <summary>
        /// Imports the databases listed as DatabasePath in Settings.Data (kept by FilePathManager):
        /// every database file in each folder is opened through the export copy and its readings
        /// that are not stored yet, taken at or after the time chosen in the ImportWindow, are
        /// added and saved.
        /// </summary>
        public async void NewImportDBClick()
        {
            // Closing the dialog without confirming does nothing; its Result is the earliest
            // reading time to import.
            var importWindow = new ImportWindow();
            if (importWindow.ShowDialog() != true)
            {
                return;
            }
            DateTime from = importWindow.Result;
            // A settings line such as "DatabasePath=D" gives the text after its last '=', here
            // "D". Folders that do not exist are dropped.
            var folders = File.ReadAllLines(SettingsDataFilePath)
                .Where(line => line.Contains("DatabasePath"))
                .Select(line => line.Split('=').Last())
                .Where(Directory.Exists)
                .ToList();
            WaitScreenShown = true;
            try
            {
                await Task.Run(() =>
                {
                    // known holds the ids of readings already loaded. Because HashSet.Add returns
                    // false for a repeat, a reading seen locally, or in an earlier file, is not
                    // added twice.
                    var known = new HashSet<Guid>(dataContext.PLSValues.Local.Select(m => m.Id));
                    foreach (string folder in folders)
                    {
                        foreach (string file in Directory.GetFiles(folder, "*.mdf"))
                        {
                            FireImportProgresschanged(this, new PLS.Data.Events.ImportProgressChanged("Importing " + file));
                            // Each database file is copied over the same DummyExport.mdf before it
                            // is opened, so files are read one at a time, and the previous copy is
                            // overwritten.
                            File.Copy(file, Path.Combine(PLSInstancebasepath, "DummyExport.mdf"), true);
                            using (var source = new PLSDataContext("DummyExport", false, true))
                            {
                                source.Database.Initialize(true);
                                // The time test comes first, so readings older than from are
                                // neither added nor recorded in known.
                                foreach (PLSMeasurements measurement in source.PLSValues.ToList().Where(m => Converter.ConvertUnixToDateTime(m.TimeStamp) >= from && known.Add(m.Id)))
                                {
                                    dataContext.AddMeasToValues(measurement);
                                }
                            }
                        }
                    }
                    // One save covers every file; if any step throws, nothing added so far is
                    // saved and the error is logged.
                    dataContext.SaveTodayOnly();
                });
                PLSValues = dataContext.PLSValues.Local;
                OnPropertyChanged(nameof(PLSValues));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Database import failed: " + ex.Message);
            }
            finally
            {
                // The progress text is cleared and the wait screen hidden whether the import
                // succeeded or not.
                FireImportProgresschanged(this, new PLS.Data.Events.ImportProgressChanged(""));
                WaitScreenShown = false;
            }
        }

        /// <summary>
        /// At start the newest stored vehicle's readings are put back on the views, as an import
        /// adds them.
        /// </summary>
        public async Task GetLastMeasurement()
        {
            // The first reading in PLSLinked that has a VIN picks the vehicle; with none, nothing
            // is restored.
            PLSMeasurements last = PLSLinked.FirstOrDefault(m => m.Vin != null);
            if (last == null)
            {
                return;
            }
            var scope = new VinContext { owner = this, vin = last.Vin };
            // Taking a list first means the loop does not enumerate PLSValues while readings are
            // being added.
            foreach (PLSMeasurements measurement in PLSValues.Where(m => m.Vin == last.Vin).ToList())
            {
                scope.AddImportedMeasurement(measurement);
            }
        }

        // The results of the vehicle by measurement type and door (see CVGKey).
        public Dictionary<string, MeasurementTypeResult> PLSMeasurementTypeResult = new Dictionary<string, MeasurementTypeResult>();

        public Enums.ApplicationMode ActiveMode { get; set; }

        /// <summary>
        /// The key is the type's enum name, an underscore and the door's name, so a Speed reading
        /// on door D gets "Speed_D".
        /// </summary>
        private string CVGKey(int plsMeasurementType, DoorLocation doorLocation)
        {
            return (PLSMeasurementType)plsMeasurementType + "_" + doorLocation;
        }

        /// <summary>
        /// The worse of two verdicts (Fail before Warning before Pass before none); the average is
        /// rounded to a verdict first.
        /// </summary>
        private int GetWorstInt(double averageVerdict, int verdict)
        {
            // Position in this array is the rank; a higher index is worse.
            int[] severity = { (int)Verdict.None, (int)Verdict.Pass, (int)Verdict.Warning, (int)Verdict.Fail };
            // Math.Round rounds halves to even, so an average of 2.5 becomes 2 before the
            // comparison.
            int average = (int)Math.Round(averageVerdict);
            // The current verdict is kept unless the rounded average ranks strictly worse. An
            // average outside the four verdicts gets index -1 and never wins.
            return Array.IndexOf(severity, average) > Array.IndexOf(severity, verdict) ? average : verdict;
        }

        /// <summary>
        /// How long readings are kept (setting DaysToKeepLocalData).
        /// </summary>
        public int DaysToKeepLocalData => PLSSettings.GetSetting<int>("DaysToKeepLocalData", 12);

        /// <summary>
        /// Drops the readings taken before the given time from the readings held here.
        /// </summary>
        private void DeleteOlderMeasurementsAction(DateTime olderThan)
        {
            // Old readings are collected into a list first, so removals do not disturb the
            // enumeration. Each removal runs on the UI thread because this is called from a
            // background task.
            foreach (PLSMeasurements old in PLSValues.Where(m => m.TimeStamp.ConvertUnixToDateTime() < olderThan).ToList())
            {
                Application.Current.Dispatcher.Invoke(() => PLSValues.Remove(old));
            }
        }

        public Location CreateLocation(string vinNumber, DoorLocation doorLocation)
        {
            // With no current model the location name is a single space and the vehicle name is
            // empty.
            return new Location(CurrentModel?.ToString() ?? " ", new Vehicle()
            {
                Name = CurrentModel?.DisplayName ?? "",
                Vin = vinNumber,
                Description = vinNumber,
                Age = CurrentVehicleAge
            }, doorLocation);
        }
#endregion

        //Already Scanned VIN buttons
        private void TurnGreen(string scannedVin)
        {
            // The twenty recent-vehicle slot VINs, in slot order.
            List<string> MyVins = new List<string>();
            MyVins.Add(VinOneText);
            MyVins.Add(VinTwoText);
            MyVins.Add(VinThreeText);
            MyVins.Add(VinFourText);
            MyVins.Add(VinFiveText);
            MyVins.Add(VinSixText);
            MyVins.Add(VinSevenText);
            MyVins.Add(VinEightText);
            MyVins.Add(VinNineText);
            MyVins.Add(VinTenText);
            MyVins.Add(VinElevenText);
            MyVins.Add(VinTwelveText);
            MyVins.Add(VinThirteenText);
            MyVins.Add(VinFourteenText);
            MyVins.Add(VinFifteenText);
            MyVins.Add(VinSixteenText);
            MyVins.Add(VinSeventeenText);
            MyVins.Add(VinEighteenText);
            MyVins.Add(VinNineteenText);
            MyVins.Add(VinTwentyText);

            // TurnThisGreenYo stays true unless the scanned VIN is found in a slot; a match sets
            // it back to false.
            TurnThisGreenYo = true;

            foreach (string vin in MyVins)
            {

                // Only the first matching slot is used. Its VIN is written to the current
                // location, which is then pushed to every queryable view on the UI thread.
                if (vin == scannedVin)
                {
                    CurrentLocation.Vehicle.Vin = vin;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MeasurementQueryables.ForEach(m =>
                        {
                            // Each view is updated separately, so one that throws does not stop
                            // the others.
                            try
                            {
                                m.SetCurrentLocation(CurrentLocation);
                            }
                            catch
                            {
                                //ignore
                            }

                        });
                    });
                    TurnThisGreenYo = false;
                    break;
                }
            }
        }
        
        #region Unit Conversion
        /// <summary>
        /// Converts a stored value to the display units. Angular speed needs the radius and throws
        /// if it is null; linear speed uses DefaultSpeed; linear force uses DefaultForce. Any other
        /// type is returned unchanged.
        /// </summary>
        public double ConvertToUnit(double importval, MeasurementType type, double? radius)
        {
            if (type == MeasurementType.AngularSpeed)
            {
                return Converter.ConvertAngularSpeedUnits(importval, DefaultSpeed, radius.Value);
            }
            else if (type == MeasurementType.LinearSpeed)
                return Converter.ConvertLinearSpeedUnits(importval, DefaultSpeed);
            else if (type == MeasurementType.LinearForce)
                return Converter.ConvertForceUnits(importval, DefaultForce);
            else
            {
                return importval;
            }
        }
        /// <summary>
        /// Raises the change on every assignment, whether or not the value differs.
        /// </summary>
        public bool CurrentlyExporting
        {
            get { return currentlyexporting; }
            set
            {
                currentlyexporting = value;
                OnPropertyChanged(nameof(CurrentlyExporting));
            }
        }
        public bool CurrentlySearchingDevice
        {
            get { return currentlysearchingdevice; }
            set
            {
                currentlysearchingdevice = value;
                OnPropertyChanged(nameof(CurrentlySearchingDevice));
            }
        }
        public string DeviceConnectionString
        {
            get { return deviceconnectionstring; }
            set
            {
                deviceconnectionstring = value;
                OnPropertyChanged(nameof(DeviceConnectionString));
            }
        }
        public string DeviceConnectionSecondString
        {
            get { return deviceconnectionsecondstring; }
            set
            {
                deviceconnectionsecondstring = value;
                OnPropertyChanged(nameof(DeviceConnectionSecondString));
            }
        }
        public string DeviceSerialNumber
        {
            get { return _deviceSerialNumber; }
            set
            {
                SetValue(ref _deviceSerialNumber, value);
            }
        }
        #endregion
        #region Device Deseralization

        /// <summary>
        /// A manual export always goes ahead. An automatic export is blocked for "TINA" or "PiWeb"
        /// when that type's manual-export flag is set. Any other name, including those names in
        /// another letter case, is exported.
        /// </summary>
        public bool ShouldExport(string outputType, bool isManualExport)
        {
            if (isManualExport)
            {
                return true;
            }
            switch (outputType)
            {
                case ("TINA"):
                    return !TINAManualExport;
                case ("PiWeb"):
                    return !PiWebManualExport;
                default:
                    return true;
            }
        }
        #endregion
        /// <summary>
        /// Writes a vehicle's readings as one semicolon-separated file. The first reading supplies
        /// the date, VIN and model for the header and the file name. A null or empty list, or an
        /// unparsable CreatedDate, writes nothing.
        /// </summary>
        public void ExportMeasurementsToCsv_TINAFormat(string directoryPath, List<PLSMeasurements> measurements)
        {
            if (measurements == null || measurements.Count == 0)
            {
                return;
            }

            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            var firstMeasurement = measurements[0];

            // Convert CreatedDate string to DateTime object
            if (!DateTime.TryParse(firstMeasurement.CreatedDate, out DateTime tempCreateDateTime))
            {
                Console.WriteLine("Invalid date format: " + firstMeasurement.CreatedDate);
                return;
            }

            string formattedDate = tempCreateDateTime.ToString("yyyyMMdd"); // yyyyMMdd
            string dateHeaderFormat = tempCreateDateTime.ToString("yyyy-MM-ddTHH:mm:ss"); // "2024-09-24T05:02:58"

            // Remove model from VIN if needed
            string vin = firstMeasurement.Vin.StartsWith(firstMeasurement.CarModel)
                ? firstMeasurement.Vin.Substring(firstMeasurement.CarModel.Length)
                : firstMeasurement.Vin;

            // The file is named "<model> <VIN> <yyyyMMdd>.csv". A VIN starting with the model text
            // loses that prefix in the name only, so model "M1" with VIN "M1ABC" names the file
            // after "ABC", while the VIN header keeps "M1ABC".
            string fileName = $"{firstMeasurement.CarModel} {vin} {formattedDate}.csv";
            string filePath = Path.Combine(directoryPath, fileName);

            StringBuilder csvContent = new StringBuilder();

            // Write header (single-line format)
            csvContent.AppendLine("SEP=;");
            csvContent.AppendLine($"Date;{dateHeaderFormat}");
            csvContent.AppendLine($"VIN;{firstMeasurement.Vin}");
            csvContent.AppendLine($"Model;{firstMeasurement.CarModel}");

            // Process each measurement
            foreach (var measurement in measurements)
            {
                var measurementType = ConvertToMeasurementType((PLSMeasurementType)measurement.PLSMeasurementType);
                // A type with no unit mapping keeps the raw value with an empty unit string.
                var (convertedValue, measurementUnitString) = unitMappings.TryGetValue(measurementType, out var unit)
                    ? GetUnitStringAndConvertedValue(measurement.RawAverageValue, unit, measurementType, measurement.Radius)
                    : (measurement.RawAverageValue, "");

                // The value is rounded to three decimals and written times 1000, so 2.25 is
                // written as 2250.
                convertedValue = Math.Round(convertedValue, 3, MidpointRounding.AwayFromZero);

                // A disabled tolerance is written as an empty field, which keeps the column count
                // the same for every row.
                string minTolerance = measurement.LowerToleranceEnabled ? measurement.LowerTolerance.ToString() : string.Empty;
                string maxTolerance = measurement.UpperToleranceEnabled ? measurement.UpperTolerance.ToString() : string.Empty;

                // Only Pass, Fail and None map to the configured strings; Warning, or any other
                // verdict, gives an empty field.
                var verdict = ConvertVerdictToString((Verdict)measurement.Verdict, TINAPassString, TINAFailString, TINANoneString);
                string tempFixCharOperation = (measurement.OperationName ?? "").Replace(" ", "");

                // Spaces are removed from the operation name, so "Front Left" adds "-FrontLeft"
                // after type and door in the name field. With no operation the suffix is left off.
                string operationString = tempFixCharOperation.Length > 0 ? "-" + tempFixCharOperation : "";

                // Append measurement data
                csvContent.AppendLine($"Measurement;" +
                    $"{measurement.DeviceSerialNumber};" +
                    $"{(PLSMeasurementType)measurement.PLSMeasurementType}-{measurement.DoorLocation}{operationString};" +
                    $"{measurement.ActiveProfileName};" +
                    $"{convertedValue * 1000};" + // mm -> micrometer
                    $"{measurementUnitString};" +
                    $"{minTolerance};" +
                    $"{maxTolerance};" +
                    $"{verdict}");
            }

            try
            {
                // An existing file of the same name is overwritten. Write errors are logged and
                // not rethrown.
                File.WriteAllText(filePath, csvContent.ToString());
            }
            catch (UnauthorizedAccessException ex)
            {
                Console.WriteLine($"Access denied to path: {filePath}. Error: {ex.Message}");
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
            }
        }
        public string ConvertVerdictToString(Verdict verdict, string passStr, string failStr, string noneStr)
        {
            switch (verdict)
            {
                case Verdict.Pass:
                    return passStr;
                case Verdict.Fail:
                    return failStr;
                case Verdict.None:
                    return noneStr;
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Writes a vehicle's readings as a tab-and-colon text file with a fixed header and one
        /// line per point code. The first reading supplies the date, model and VIN, and the same
        /// early returns apply as for the CSV export.
        /// </summary>
        public void ExportMeasurementsToTxt_PiWebFormat(string directoryPath, List<PLSMeasurements> measurements)
        {
            if (measurements == null || measurements.Count == 0)
            {
                return;
            }

            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            var firstMeasurement = measurements[0];

            // Convert CreatedDate string to DateTime object
            if (!DateTime.TryParse(firstMeasurement.CreatedDate, out DateTime measurementDate))
            {
                Console.WriteLine("Invalid date format: " + firstMeasurement.CreatedDate);
                return;
            }

            string carModel = firstMeasurement.CarModel ?? "";
            // The model is cut to its first four characters and the VIN to its first eight.
            // Shorter values are used whole, and the file is named "<VIN
            // part>_<yyyyMMddHHmmss>.txt".
            string modelPrefix = carModel.Length >= 4 ? carModel.Substring(0, 4) : carModel;
            string vinShort = firstMeasurement.Vin.Length >= 8 ? firstMeasurement.Vin.Substring(0, 8) : firstMeasurement.Vin;
            string formattedDate = measurementDate.ToString("MM.dd.yyyy");
            string formattedTime = measurementDate.ToString("HH:mm:ss");
            string fileName = $"{vinShort}_{measurementDate:yyyyMMddHHmmss}.txt";
            string filePath = Path.Combine(directoryPath, fileName);

            StringBuilder fileContent = new StringBuilder();

            // Write header
            fileContent.AppendLine("$TYPE\t:\tBR167");
            fileContent.AppendLine("$SECTION\t:\tDoor Closing");
            fileContent.AppendLine("$BLDLEVEL\t:\tOnline_DCE");
            fileContent.AppendLine($"$MODEL\t:\t{modelPrefix}");
            fileContent.AppendLine("$VARIANT\t:\t");
            fileContent.AppendLine("$PARTNUM\t:\t");
            fileContent.AppendLine($"$JOBNUM\t:\t{vinShort}_{modelPrefix}");
            fileContent.AppendLine($"$PRODNUM\t:\t{vinShort}");
            fileContent.AppendLine("$TOOL\t:\t");
            fileContent.AppendLine("$OPERATOR\t:\t");
            fileContent.AppendLine("$INSPTYPE\t:\tAUDIT");
            fileContent.AppendLine("$TEXT\t:\t");
            fileContent.AppendLine($"$DATE\t:\t{formattedDate}");
            fileContent.AppendLine($"$TIME\t:\t{formattedTime}");
            fileContent.AppendLine($"$LIEFERANT\t:\t{PiWebLIEFERANT}");
            // Six blank lines separate the header block from the point table.
            fileContent.AppendLine();
            fileContent.AppendLine();
            fileContent.AppendLine();
            fileContent.AppendLine();
            fileContent.AppendLine();
            fileContent.AppendLine();
            fileContent.AppendLine($"$POINT\t:\tDEV X\t:\tDEV Y\t:\tDEV Z\t:\tDEV N\t:\tDEV D\t:\tDEV A\t:\tDEV L\t:\tDEV L2\t:\tDEV F\t:\tDEV G");

            // Only these four point codes are written, in this order; a reading whose door maps to
            // any other code is collected but never written.
            string[] points = new string[] { "A_1L", "A_1R", "A_2L", "A_2R" };
            Dictionary<string, double> pointValues = new Dictionary<string, double>();
            foreach (var measurement in measurements)
            {
                // NaN readings are skipped, so their point shows as missing unless another reading
                // fills it.
                if (!double.IsNaN(measurement.RawAverageValue))
                {
                    string point = GetPointCode(measurement.DoorLocation);

                    var measurementType = ConvertToMeasurementType((PLSMeasurementType)measurement.PLSMeasurementType);
                    var (convertedValue, _) = unitMappings.TryGetValue(measurementType, out var unit)
                        ? GetUnitStringAndConvertedValue(measurement.RawAverageValue, unit, measurementType, measurement.Radius)
                        : (measurement.RawAverageValue, "");

                    // Values are rounded to two decimals, and a later reading for the same point
                    // replaces an earlier one.
                    pointValues[point] = Math.Round(convertedValue, 2, MidpointRounding.AwayFromZero);
                }
            }

            foreach (var point in points)
            {
                if (pointValues.TryGetValue(point, out double value))
                {
                    // The value goes in the fifth field, under the "DEV N" column; the three
                    // fields before it and the later ones stay empty.
                    fileContent.AppendLine($"{point}\t:\t\t:\t\t:\t\t:\t{value:F2}\t:\t\t:\t\t:\t\t:\t\t:");
                }
                else
                {
                    // A point with no reading is written as a bare "\t:" line.
                    fileContent.AppendLine("\t:");
                }
            }

            try
            {
                // Encoding.UTF8 writes a byte-order mark at the start of the file, and an existing
                // file of the same name is overwritten.
                File.WriteAllText(filePath, fileContent.ToString(), Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred while writing file: " + ex.Message);
            }
        }
    }
}
