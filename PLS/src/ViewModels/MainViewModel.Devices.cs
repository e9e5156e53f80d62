/*
 * Connects the device library to the main view model and turns incoming readings into stored,
 * displayed and exported results. CreatePLSConnect loads the saved devices, subscribes the event
 * handlers and reconnects previously connected devices whose connection type matches the setting;
 * GetConnectionType writes that setting when it is missing. Connect_OnMeasurement filters each
 * reading, builds one or two PLSMeasurements records from it, updates the displays, moves the
 * current model's operation list forward when an operation finishes, sends outputs and saves the
 * records. Other helpers refresh the barcode and device icons through the dispatcher, build AIS
 * result strings, and open and close a drive tray with mciSendStringA.
 */
using CalvoMex.DRM;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.DynamicSettings;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PLS.ViewModels
{
    public partial class MainViewModel : BindableBase
    {
/// <summary>
/// Runs up to attempt scanner checks one after another, because each thread-pool task is awaited
/// before the next starts. The UI work goes through Dispatcher.Invoke. Once a scanner is found,
/// scannerfoundafterstartup makes each remaining task return at once. When no scanner is found, the
/// icon is reset only if it currently shows the barcode image, so an icon set by other code is left
/// alone. Being async void, callers cannot await it.
/// </summary>
public async void CheckAndUpdateBarcodeIcon(int attempt = 1)
{
// Cleared here so that a success from an earlier call does not skip this call's checks.
scannerfoundafterstartup = false;
for (int x = 0; x < attempt; x++)
{
await Task.Run(() =>
{
if (scannerfoundafterstartup)
{
return;
}
// ScannerManager takes precedence; ToughScannerManager is asked only when ScannerManager is null.
if (ScannerManager != null || ToughScannerManager != null)
{
Application.Current.Dispatcher.Invoke(() =>
{
int scannerCount = 0;
try
{
if (ScannerManager != null)
{
scannerCount = ScannerManager.GetScanners().Count();
}
else
{
scannerCount = ToughScannerManager.GetScannerCount();
}
}
catch (Exception e)
{
// A failure while counting is treated as no scanner, so the code goes on to the reset check below.
scannerCount = 0;
}

if (scannerCount > 0)
{
ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/barcodeconnected.png"));
ServerConnectionText = "Barcode";
scannerfoundafterstartup = true;
// This return leaves only the dispatcher lambda; the flag set above is what stops the later
// attempts.
return;
}
else if (scannerCount == 0 && ServerConnectionIcon.UriSource != null && ServerConnectionIcon.UriSource.ToString() == "pack://application:,,,/resources/barcodeconnected.png")
{
ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/serverdisconnected.png"));
ServerConnectionText = "";
}

});
}
else
{
Application.Current.Dispatcher.Invoke(() =>
{
// With neither scanner manager present, the same rule applies: only a barcode icon is replaced by
// the disconnected one.
if (ServerConnectionIcon.UriSource != null && ServerConnectionIcon.UriSource.ToString() == "pack://application:,,,/resources/barcodeconnected.png")
{
ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/serverdisconnected.png"));
ServerConnectionText = "";
}
});

}
});
}
}

        /// <summary>
        /// Connects again the saved devices of the target device type that were connected when PLS
        /// last ran.
        /// </summary>
        private void ConnectPLSDevices()
        {
            // ToList copies the matching devices first, so the loop does not enumerate the live
            // Devices collection while GetReadyToConnect works on it.
            foreach (EZSimpleDevice device in PLSConnect.Devices.Where(d => d.PreviouslyConnected && d.Type == TargetDeviceType).ToList())
            {
                GetReadyToConnect(device);
            }
        }

        public void CreatePLSConnect()
        {
            // The saved devices must be loaded first, because the connection-type lookup and the
            // reconnect filter below both read PLSConnect.Devices.
            PLSConnect.SavedDevicesLoad("C:\\Users\\Public\\Documents\\CalvoMex\\" + ((App)System.Windows.Application.Current).StartupParam + "\\");
            // Each call adds these handlers again, so calling CreatePLSConnect twice would make
            // every event run its handler twice.
            PLSConnect.CurrentlySendingAndReceivingChanged += Connect_CurrentlySendingAndReceivingChanged;
            PLSConnect.DataDownloaded += Connect_DataDownloaded;
            PLSConnect.PropertyChanged += Connect_OnPropertyChanged;
            PLSConnect.DataDownloadedReady += Connect_DownloadDataReady;
            PLSConnect.Measurement += Connect_OnMeasurement;
            PLSConnect.MeasurementsOnCollectionChanged += Connect_MeasurementsOnCollectionChanged;
            PLSConnect.Error += Connect_OnError;
            PLSConnect.Ready += Connect_Ready;
            PLSConnect.SessionEnd += Connect_SessionEnd;
            PLSConnect.DeviceDisconnectedEvent += Connect_DeviceDisconnected;
            PLSConnect.Disconnected += Connect_Disconnected;

            // GetConnectionType also writes a default setting when none exists, so the read below
            // always finds a value. A Bluetooth type starts a device search before the reconnect
            // loop.
            if (GetConnectionType() == "bluetooth")
            {
                SearchForDevicesAction();
            }
            IEnumerable<EZSimpleDevice> devicesPlugin = PLSConnect.Devices.Where(x=>x.PreviouslyConnected);

            // The setting is lowercased, so a stored "Wi-Fi" becomes "wi-fi" and "COMPort" becomes
            // "comport".
            string configuredConnectionType = PLSSettings.GetSetting<string>("DeviceConnectionType", "Bluetooth").ToString().ToLower();

            foreach (EZSimpleDevice device in devicesPlugin)
            {
                DeviceType deviceType = device.Type;
                List<string> connectionTypes = new List<string>();
                // A Wifi device accepts both lowercased spellings of the setting. Any other type
                // is matched by its lowercased enum name; for example, Comport gives "comport" and
                // matches a "COMPort" setting.
                if ( device.ConnectionType == ConnectionType.Wifi)
                {
                    connectionTypes.Add("wifi");
                    connectionTypes.Add("wi-fi");
                } else
                {
                    connectionTypes.Add(device.ConnectionType.ToString().ToLower());
                }
                if (device != null && connectionTypes.Contains(configuredConnectionType) && device.Type == deviceType)
                {
                    Console.WriteLine("Attempting auto reconnect to device " + device.SerialNumber);
                    GetReadyToConnect(device);
                }
            }
        }

/// <summary>
/// Returns the DeviceConnectionType setting in lowercase. When the setting is absent, it picks the
/// type of the first previously connected device, else of the first device, else Bluetooth, then
/// stores a fixed spelling and returns a lowercase form. Example: no setting, with devices
/// [Comport, Wifi] where only the Wifi device was previously connected, stores "Wi-Fi" and returns
/// "wifi". A value that was already stored is only lowercased, so a stored "Wi-Fi" comes back as
/// "wi-fi".
/// </summary>
public string GetConnectionType()
{
            string retval = PLSSettings.GetSetting<string>("DeviceConnectionType", "notfound").ToLower();
            if (retval == "notfound") //Since Settings Dont Exist, Lets Set them with HARDCODED Values
            {
                // Check if there are any devices with PreviouslyConnected == true
                ConnectionType conType = ConnectionType.Bluetooth;
                if (PLSConnect.Devices.Count > 0)
                {
                    var previouslyConnectedDevice = PLSConnect.Devices.Where(x => x.PreviouslyConnected).FirstOrDefault();
                    if (previouslyConnectedDevice != null)
                    {
                        conType = PLSConnect.Devices.Where(x => x.PreviouslyConnected).FirstOrDefault().ConnectionType;
                    }
                    else
                    {
                        conType = PLSConnect.Devices[0].ConnectionType;
                    }
                }
                else
                {
                    conType = ConnectionType.Bluetooth;
                }
                // Any enum value other than these three is stored and returned as Bluetooth.
                switch (conType)
                {
                    case ConnectionType.Bluetooth:
                        {
                            PLSSettings.SetSetting<string>("DeviceConnectionType", "BlueTooth");
                            retval = "bluetooth";
                            break;
                        }
                    case ConnectionType.Comport:
                        {
                            PLSSettings.SetSetting<string>("DeviceConnectionType", "COMPort");
                            retval = "comport";
                            break;
                        }
                    case ConnectionType.Wifi:
                        {
                            PLSSettings.SetSetting<string>("DeviceConnectionType", "Wi-Fi");
                            retval = "wifi";
                            break;
                        }
                    default:
                        {
                            PLSSettings.SetSetting<string>("DeviceConnectionType", "BlueTooth");
                            retval = "bluetooth";
                            break;
                        }
                }
            }
    return retval;
}


//Selected Units of Measurement

public UnitsOfMeasurement_Legacy Units {get; set;}
public UnitsOfMeasurement_Legacy DefaultSpeed {get; set;}
public UnitsOfMeasurement_Legacy DefaultEnergy {get; set;}
public UnitsOfMeasurement_Legacy DefaultForce {get; set;}
/// <summary>
/// Runs the session-end handler, then raises a "SessionEnd" property change through
/// Connect_OnPropertyChanged so that property listeners also see the event.
/// </summary>
public void FireSessionEnd(object sender, SessionEndEventArgs e)
{
    Connect_SessionEnd(sender, e);
    Connect_OnPropertyChanged(this, new PropertyChangedEventArgs("SessionEnd"));
}
/// <summary>
/// Raises a "SessionStart" property change through the same handler that receives the library's
/// property changes.
/// </summary>
public void FireSessionStart()
{
    Connect_OnPropertyChanged(this, new PropertyChangedEventArgs("SessionStart"));

}
/// <summary>
/// Events whose sender is a LineSimulationControl are skipped; for other senders the device status
/// is only read into a local.
/// </summary>
private void Connect_SessionEnd(object sender, SessionEndEventArgs e)
    {
        if (sender.GetType() != typeof(PLS.Controls.Summary.LineSimulationControl))
        {
            if ((e.Device.Name == "EZ Speed 1234" && e.Device.Name.Contains("1234")) || e.Device.DeviceReady != DeviceReadyStatus.DeviceOff)
            {
                if (!(e.Device.Name == "EZ Speed 1234" && e.Device.Name.Contains("1234")))
                {
                    var val = e.Device.Status;
                }
            }
        }
    }
    private void Connect_DeviceDisconnected(object sender, DeviceUnexpectadlyDisconnectedArgs e)
    {
        // Only logs the unexpected disconnect; no state is changed.
        Console.WriteLine("Detected ComPort Closed by an outside source. ");
    }
    private void Connect_Disconnected(object sender, DisconnectedEventArgs e)
    {

    }

    private void Connect_Ready(object sender, ReadyEventArgs e)
    {
        
    }

    /// <summary>
    /// Sets MeasNoLicense, waits refreshRateMS milliseconds and clears it again. This runs on a
    /// background task so the sleep does not block the caller, and both changes go through the
    /// dispatcher.
    /// </summary>
    private void MeasRecievedNoLicense()
        {

            Task.Run(() =>
            {

                Application.Current.Dispatcher.Invoke(() =>
                {
                    MeasNoLicense = true;
                });

                Thread.Sleep(refreshRateMS);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    MeasNoLicense = false;
                });
            });

        }

/// <summary>
/// Checks run in a fixed order: switched-off device, finished model, no current operation or an
/// abandoned one, a duplicate Id, the retry reset, then the license check. A reading that passes
/// becomes PLSMeasurements records, is converted and displayed, is added to the current operation
/// and, if that finishes the operation, moves the model on. Saving comes last. Being async void,
/// the method can be re-entered by other events while it awaits.
/// </summary>
public async void Connect_OnMeasurement(object sender, MeasurementEventArgs e)
{
    // Readings from the library's Connect sender are dropped when their device reports DeviceOff;
    // readings raised by other senders pass this check.
    if(sender.GetType() == typeof(CalvoMex.EZAnything.Connect) && e.Device.DeviceReady == DeviceReadyStatus.DeviceOff)
    {
        return;
    }
    // When every operation of the model is finished, a new reading restarts the list in
    // RecycleMode and is dropped otherwise; IsRetry skips this check.
    if (AreAllOperationsFinished(CurrentModel) && !IsRetry)
    {
        if (RecycleMode)
        {
            ResetOperationsToInitialState(CurrentModel);
        }
        else
        {
            return;
        }
    }

    if (CurrentOperation == null || RensarenIsAbandoned)
    {
        return;
    }


    // Readings are matched by Id here, so a second event carrying an Id that has already been
    // mapped is ignored even if it is a different object.
    if (UniqueMeasurementToPLSMeasurements.Keys.Any(m => m.Id == e.Measurement.Id))
        {
        return;
    }




    // A retry clears the operation's required values once and drops the flag, so the next reading
    // is handled normally.
    if (IsRetry)
    {
        CurrentOperation.ClearValuesInRequiredMeasurements();
        IsRetry = false;
    }


    // Any of these key states stops processing: the user sees MeasNoLicense briefly, and nothing
    // is mapped, displayed or saved.
    if (KeyStatus == EzKey.EzKeyStatus.Invalid ||
        KeyStatus == EzKey.EzKeyStatus.KeySecureMemoryCorrupt ||
        KeyStatus == EzKey.EzKeyStatus.KeyTimeMemoryCorrupt ||
        KeyStatus == EzKey.EzKeyStatus.KeyUserMemoryCorrupt ||
        KeyStatus == EzKey.EzKeyStatus.MissingKey ||
        KeyStatus == EzKey.EzKeyStatus.TimeOut)
    {
        MeasRecievedNoLicense();
        return;
    }

    
    LastIncoming = e.Measurement;


        List<PLSMeasurements> plsMeasurementsList = new List<PLSMeasurements>();
        
        // The location is set on the incoming measurement before the PLSMeasurements records are
        // built from it.
        e.Measurement.Location = CreateLocation(TempVinHolder, CurrentOperation.DoorLocation);
        PLSMeasurements plsMeasurement = new PLSMeasurements(e.Measurement, TempVinHolder, CreatedDate, CurrentModel,CurrentOperation.Name) { Age = CurrentVehicleAge };

        // Flush readings give two records: the original, and a Flush-typed copy whose raw value is
        // the lowest closed value, with tolerances taken from the device settings. Friction
        // readings use FinalFriction. Force and dwell readings use the value chosen by
        // ForceMetric. Every other type is kept as built.
        switch (e.Measurement.Type)
        {
            case CalvoMex.EZAnything.Data.MeasurementType.FlushMeasurement: // Handle Flush to Flush_2D
                PLSMeasurements flush2DPls = new PLSMeasurements(e.Measurement, TempVinHolder, CreatedDate, CurrentModel, CurrentOperation.Name)
                {
                    PLSMeasurementType = (int)PLSMeasurementType.Flush,
                    RawAverageValue = e.Measurement.RawLowestClosedValue,
                    Age = CurrentVehicleAge
                };



                // Preload tolerance from device settings
                var settings = e.Measurement.Device.GeneralSettings;
                // A tolerance pair is copied only when both of its keys exist, and its value
                // becomes 0 when it is disabled. The boxed value is unboxed as float before
                // widening, because unboxing a boxed float directly to double throws
                // InvalidCastException.
                if (settings.ContainsKey((DynamicSettingInfo.Key)106) && settings.ContainsKey((DynamicSettingInfo.Key)105)) // Lower tolerance
                {
                    flush2DPls.LowerToleranceEnabled = (bool)settings[(DynamicSettingInfo.Key)105].Value; // Key 105: Lower enabled (bool), 106: Lower value (float)
                    flush2DPls.LowerTolerance = flush2DPls.LowerToleranceEnabled ? (double)(float)settings[(DynamicSettingInfo.Key)106].Value : 0;
                }
                if (settings.ContainsKey((DynamicSettingInfo.Key)85) && settings.ContainsKey((DynamicSettingInfo.Key)84)) // Upper tolerance
                {
                    flush2DPls.UpperToleranceEnabled = (bool)settings[(DynamicSettingInfo.Key)84].Value; // Key 84: Upper enabled (bool), 85: Upper value (float)
                    flush2DPls.UpperTolerance = flush2DPls.UpperToleranceEnabled ? (double)(float)settings[(DynamicSettingInfo.Key)85].Value : 0;
                }


                // Add both records
                plsMeasurementsList.Add(plsMeasurement);  // Original Flush
                plsMeasurementsList.Add(flush2DPls);      // Flush_2D
                break;
            case CalvoMex.EZAnything.Data.MeasurementType.FrictionMeasurement:
                plsMeasurement.RawAverageValue=e.Measurement.FinalFriction;
                plsMeasurementsList.Add(plsMeasurement); // Add original
                break;
            case CalvoMex.EZAnything.Data.MeasurementType.DwellTime:
            case CalvoMex.EZAnything.Data.MeasurementType.ForceMeasurement:
                // A ForceMetric outside these three cases leaves RawAverageValue as the
                // constructor set it.
                switch (e.Measurement.ForceMetric)
                {
                    case CalvoMex.EZAnything.Data.ForceMetric.Maximum:
                        plsMeasurement.RawAverageValue = e.Measurement.MaximumForce;
                        break;
                    case CalvoMex.EZAnything.Data.ForceMetric.Minimum:
                        plsMeasurement.RawAverageValue = e.Measurement.MinimumForce;
                        break;
                    case CalvoMex.EZAnything.Data.ForceMetric.Median:
                        plsMeasurement.RawAverageValue = e.Measurement.MedianForce;
                        break;
                }
                plsMeasurementsList.Add(plsMeasurement); // Add original measurement
                break; 
            default:
                plsMeasurementsList.Add(plsMeasurement); // Add the new measurement to the list
                break;
        }


        // Guards Add, which throws for a key that is already present; the key is the Measurement
        // object itself.
        if (!UniqueMeasurementToPLSMeasurements.ContainsKey(e.Measurement))
        {
            UniqueMeasurementToPLSMeasurements.Add(e.Measurement, plsMeasurementsList);
        }

         


        if (LastIncoming == null)
        {
            return;
        }
        // SuperRawValue is filled from the average only while it is still 0 and the reading is not
        // being imported, so a value that is already set is never overwritten.
        if (!Importing&&e.Measurement.RawAverageValue != 0 && e.Measurement.SuperRawValue == 0)
        {
            e.Measurement.SuperRawValue = e.Measurement.RawAverageValue;
        }

        #region LineSimulationMode
        // In line simulation the reading is treated as closed, and its LEDs come from the door and
        // the raw value. GreenFlash maps to Pass/OK, LiteGreen and LiteRed to Fail/OK, LiteOff to
        // None/NOK, and any other state to None/None.
        if (LineSimulationMode)
        {
            TrendIncoming++;
            AddedHistoAuto++;
            e.Measurement.IsClosed = true;
            e.Measurement.RawLowestClosedValue = e.Measurement.RawValue;
            e.Measurement.Leds = IdentifyLEDState(CurrentLocation.Door, e.Measurement.RawValue);
            e.Measurement.Verdict = e.Measurement.Leds == LedState.GreenFlash ? Verdict.Pass :
                                    e.Measurement.Leds == LedState.LiteGreen ? Verdict.Fail :
                                    e.Measurement.Leds == LedState.LiteRed ? Verdict.Fail :
                                    e.Measurement.Leds == LedState.LiteOff ? Verdict.None : 
                                    Verdict.None;

            e.Measurement.Evaluation = e.Measurement.Leds == LedState.GreenFlash ? Evaluation.OK :
                e.Measurement.Leds == LedState.LiteGreen ? Evaluation.OK :
                e.Measurement.Leds == LedState.LiteRed ? Evaluation.OK :
                e.Measurement.Leds == LedState.LiteOff ? Evaluation.NOK :
                Evaluation.None;
        }
        #endregion

        // Every record is converted with the unit mapping of the incoming measurement's type, so
        // the Flush-typed copy shares the Flush mapping. An incoming type with no entry in
        // unitMappings makes the indexer throw KeyNotFoundException.
        foreach (var plsM in plsMeasurementsList)
        {
            MeasurementType k = e.Measurement.Type;
            var retVal = GetUnitStringAndConvertedValue(plsM.RawAverageValue, unitMappings[k], k, plsM.Radius); 

            double valueInUnit = retVal.Item1;
            string unitString = retVal.Item2;
            int decimalCount = GetDecimalCount(k,unitMappings[k]);

            // A negative decimal count means automatic precision: 12.5 shows 2 decimals, and 9.87
            // shows 3.
            if (decimalCount < 0)
            {
                decimalCount = valueInUnit >= 10 ? 2 : 3;
            }

            UpdateMeasurementControl(plsM, valueInUnit, unitString, decimalCount);
        }

        if (LastIncoming == null)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                MeasurementQueryables.ForEach(mq => mq.AddMeasurements(new List<Measurement>() { }));
            });
        } 
        else
        {
            // Each queryable receives the latest reading on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                MeasurementQueryables.ForEach(mq => mq.AddMeasurements(new List<Measurement>() { LastIncoming }));
            });
        }
        #region LineSimulationMode
        WaitScreenShown = false;
        // Imported readings do not raise the collection-changed notification.
        if (!Importing)
        {
            OnCurrentDeviceMeasurementsCollectionChanged(e);
        }
        if (LineSimulationMode)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only the first LineSimulationControl among the queryables is notified.
                PLS.Controls.Summary.LineSimulationControl ls = (PLS.Controls.Summary.LineSimulationControl)MeasurementQueryables.Where(x => x.GetType() == typeof(PLS.Controls.Summary.LineSimulationControl)).FirstOrDefault();
                if (ls != null)
                    ls.MeasurementTaken();
            });

        }
        #endregion
        if (CurrentOperation != null)
        {
            CurrentOperation.AddMeasurement(e.Measurement);

            if (CurrentOperation.IsFinished())
            {
                // When the operation finishes, each of its latest readings sends one AIS line per
                // record, but only if the outputs list contains "ais" or "aisip" in any letter
                // case.
                foreach (var measurement in CurrentOperation.GetMostRecentMeasurements())
                {
                    if (UniqueMeasurementToPLSMeasurements.TryGetValue(measurement, out var plsMeasurements))
                    {
                        foreach (var plsM in plsMeasurements)
                        {
                            if (Outputs.Any(o => o.ToLower() == "ais" || o.ToLower() == "aisip"))
                            {
                                SendCommandToAis(GenerateAISResultString(plsM));
                            }
                        }
                    }
                    else
                    {
                        // Log or handle the case where the dictionary key does not exist
                        Console.WriteLine($"Warning: Measurement key '{measurement}' not found in UniqueMeasurementToPLSMeasurements.");
                    }
                }


                // The finished door goes to the outputs (server, QDA, Inspect, FIS, text files)
                // and to the site's client action; neither reads a tolerance group.
                List<Measurement> doorMeasurements = CurrentOperation.GetMostRecentMeasurements();
                ExportDoor(doorMeasurements, null);
                clientAction.ExportDoor(doorMeasurements, null);

                // The operation index moves only after this two-second await, so other events
                // handled in the meantime still see the finished operation as CurrentOperation.
                await Task.Delay(2000);
                // A return of 1 leads to reconfiguring every connected device for the new
                // operation; 0 leads to either completing the model or going back to its first
                // operation; any other value changes nothing further.
                int retVal = MoveToNextOperation(CurrentModel);
                CurrentOperation = GetCurrentOperation(CurrentModel);

                // When everything is finished, the index is set to the list's count and
                // CurrentOperation to null, and retVal is forced to 0 so the completion branch
                // runs.
                if (AreAllOperationsFinished(CurrentModel))
                {
                    retVal = 0;
                    CurrentOperationListIndex[CurrentModel] = OperationDict[CurrentModel].Count;
                    CurrentOperation = null;
                }

                if (retVal == 1)
                {
                    foreach (var devicePLs in PLSConnect.DevicesConnected)
                    {
                        ConfigureDeviceForOperation(devicePLs, CurrentOperation, TempVinHolder);
                    }
                }

                if (retVal == 0)
                {
                    // Completion sends the AIS vehicle-complete line, sends results to the client
                    // when BradetoMode has a client, and exports the measurements.
                    if (AreAllOperationsFinished(CurrentModel))
                    {
                        if (Outputs.Any(o => o.ToLower() == "ais" || o.ToLower() == "aisip"))
                        {
                            SendCommandToAis(AisVehicleCompleteString);
                        }
                        if (BradetoMode && bradetoClient != null)
                        {
                            SendResultsToBradeto();
                        }
                        ExportMeasurements(false);
                        WaitScreenShown = false;
                    }
                    else
                    {
                        // Not every operation is finished but none follows, so the model goes back
                        // to its first operation and the devices are reconfigured for it.
                        CurrentOperationListIndex[CurrentModel] = 0;
                        CurrentOperation = OperationDict[CurrentModel].First();
                        foreach (var devicePLs in PLSConnect.DevicesConnected)
                        {
                            ConfigureDeviceForOperation(devicePLs, CurrentOperation, TempVinHolder);
                        }

                    }
                }
            }
        }
        // Saving runs for every reading that passes the checks, whether or not an operation
        // finished. A failure is only logged, and PLSValues is then not refreshed.
        try
        {
            SaveToDatabase(plsMeasurementsList);
            Console.WriteLine("SaveToDatabase succeeded for " + plsMeasurementsList.Count.ToString() + " measurements.");
            PLSValues = dataContext.PLSValues.Local;
            OnPropertyChanged("PLSValues",false);
        }
        catch (Exception e_)
        {
            Console.WriteLine("SaveToDatabase failed: " + e_.ToString());
        }


    }
        /// <summary>
        /// Stores the readings of a measurement: each goes to the day's data and the day is saved.
        /// </summary>
        private void SaveToDatabase(List<PLSMeasurements> measurements)
        {
            foreach (PLSMeasurements measurement in measurements)
            {
                dataContext.AddMeasToValues(measurement);
            }
            dataContext.SaveTodayOnly();
        }

        /// <summary>
        /// Writes one line (CR-terminated) to the AIS box on its serial port; nothing is sent while
        /// the port is closed.
        /// </summary>
        private void SendCommandToAis(string command)
        {
            try
            {
                if (AisSerialPort?.IsOpen ?? false)
                {
                    AisSerialPort.WriteLine(command);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error sending to AIS: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds "&lt;door&gt;_&lt;type&gt;_&lt;verdict&gt;", where the verdict is Pass, Fail or,
        /// for any other value, Incomplete. For example, a Flush record that passed gives
        /// "&lt;door&gt;_Flush_Pass". SillPointProfile records also put the point name before the
        /// verdict.
        /// </summary>
        public string GenerateAISResultString(PLSMeasurements plsM)
        {
            string retVal;

            PLSMeasurementType plsMeasT = (PLSMeasurementType)plsM.PLSMeasurementType;



            string evalString;
            if (plsM.Verdict == (int)Verdict.Pass)
                evalString = "Pass";
            else if (plsM.Verdict == (int)Verdict.Fail)
                evalString = "Fail";
            else
                evalString = "Incomplete";

            if (plsMeasT != PLSMeasurementType.SillPointProfile)
            {
                retVal = plsM.DoorLocation.ToString() + "_" + plsMeasT.ToString() + "_" + evalString;
            }
            else
            {
                retVal = plsM.DoorLocation.ToString() + "_" + plsMeasT.ToString() + "_" + plsM.PointName + "_" +  evalString;
            }
            return retVal;
        }
        /// <summary>
        /// A failed license state shows the license icon and skips the connection check. Otherwise
        /// the icon follows the lowercased DeviceConnectionType setting and whether any device is
        /// connected; "wi fi" is accepted as a Wi-Fi spelling, and unknown values show the
        /// Bluetooth disconnected icon. Each lambda returns the assigned image, and Invoke's result
        /// is discarded.
        /// </summary>
        public void UpdateDeviceConnectionIcon()
        {

            if (KeyStatus == EzKey.EzKeyStatus.Invalid ||
                KeyStatus == EzKey.EzKeyStatus.KeySecureMemoryCorrupt ||
                KeyStatus == EzKey.EzKeyStatus.KeyTimeMemoryCorrupt ||
                KeyStatus == EzKey.EzKeyStatus.KeyUserMemoryCorrupt ||
                KeyStatus == EzKey.EzKeyStatus.MissingKey ||
                KeyStatus == EzKey.EzKeyStatus.TimeOut)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    return DeviceConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/License_RedFeather.png"));
                });
                return;
            }

            string connectionType = PLSSettings.GetSetting<string>("DeviceConnectionType", "BlueTooth");
            // A null DevicesConnected list counts as no connected device.
            bool isDeviceConnected = PLSConnect.DevicesConnected != null && PLSConnect.DevicesConnected.Count > 0;

            switch (connectionType.ToLower())
            {
                case "bluetooth":
                    {
                        if (isDeviceConnected)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                return DeviceConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/bluetoothconnected.png"));
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                return DeviceConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/bluetoothdisconnected.png"));
                            });
                        }
                        break;
                    }
                case "wifi":
                case "wi fi":
                case "wi-fi":
                    {
                        if (isDeviceConnected)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                return DeviceConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/wificonnected.png"));
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                return DeviceConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/wifidisconnected.png"));
                            });
                        }
                        break;
                    }
                case "comport":
                    {
                        if (isDeviceConnected)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                return DeviceConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/USBConnected.png"));
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                return DeviceConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/USBDisconnected.png"));
                            });
                        }
                        break;
                    }
                default:
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            return DeviceConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/bluetoothdisconnected.png"));
                        });
                        break;

                    }
            }
        }

        /// <summary>
        /// TrayCanOpen stays false for the whole open, wait and close cycle. The open timer is
        /// stopped before the refreshRateMS wait, so the wait is not part of the logged open time.
        /// </summary>
        public async void OpenCloseTrayForReading()
        {
            TrayCanOpen = false;
            trayOpenTimer.Start();
            OpenTray();
            Console.WriteLine("It Took " + trayOpenTimer.Elapsed.ToString() + " To Open the tray");
            trayOpenTimer.Stop();
            await TrayDelay();
            trayCloseTimer.Start();
            CloseTray();
            Console.WriteLine("It Took " + trayCloseTimer.Elapsed.ToString() + " To Close the tray");
            TimeSpan totalTime = trayOpenTimer.Elapsed + trayCloseTimer.Elapsed;
            Console.WriteLine("Total Time took " + totalTime.ToString());
            TrayCanOpen = true;
        }

        public async Task TrayDelay()
        {
            await Task.Delay(refreshRateMS);
        }

        public void OpenTray()
        {
            // For driveLetter "D", this sends "open D: type CDaudio alias driveD" and then "set
            // driveD door open"; the MCI return values are ignored.
            mciSendStringA("open " + driveLetter + ": type CDaudio alias drive" + driveLetter, returnString, 0, 0);
            mciSendStringA("set drive" + driveLetter + " door open", returnString, 0, 0);
        }

        public void CloseTray()
        {
            // Opens the same alias as OpenTray, so this works whether or not OpenTray ran first,
            // then closes the door.
            mciSendStringA("open " + driveLetter + ": type CDaudio alias drive" + driveLetter, returnString, 0, 0);
            mciSendStringA("set drive" + driveLetter + " door closed", returnString, 0, 0);
        }





        /// <summary>
        /// Shows the error title as the device's user message when a device is given. For the two
        /// titles below, which must match exactly, every open SettingsWindow is alerted.
        /// </summary>
        private void Connect_OnError(object sender, ErrorEventArgs e)
        {
            if (e.Device != null)
            {
                PLSConnect.SetUserMessage(e.Device, e.ErrorTitle);
            }
            switch (e.ErrorTitle)
            {
                case "Failed to open COM port":
                case "No EZDevice found":
                    // Dispatcher.Invoke is synchronous, so at SystemIdle priority the calling
                    // thread waits until the dispatcher is idle and the alerts have run.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        foreach(Window w in Application.Current.Windows)
                        {
                            if(w.GetType() == typeof(SettingsWindow))
                            {
                                ((SettingsWindow)w).FireUserAlert(e);
                            }
                        }
                       
                    }, DispatcherPriority.SystemIdle);
                    break;
                default:
                    break;
            }

        }

        private void Connect_MeasurementsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private void Connect_DownloadDataReady(object sender, DownloadDataReadyArgs e)
        {
            
        }
    }
}
