/*
 * Turns property-change notifications from PLSConnect, keyed by property name, into main view
 * model UI state and device setup steps. A device passes through DeviceConnected, where not-ready
 * devices get their initial configuration, and DeviceReady, where profiles are synced, the current
 * operation is applied and the error handler is attached. It then moves through SessionStart and
 * SessionEnd, where a Rensaren result may be sent, and ends with uninitialize or disconnect, where
 * the device status is polled until a deadline. Because the handler is async void, a later
 * notification can run while an earlier case is paused at an await. sesendcount, SessionActive,
 * CanRebootDevice and DeviceSerialNumber are shared between cases.
 */
#nullable enable
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CalvoMex.MVVM;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.DynamicSettings;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data.SettingProfiles;
using CalvoMex.EZAnything.Data.SettingProfiles.Persistence;
using CalvoMex.EZAnything.Data.Errors.Messaging.Interfaces;
using GalaSoft.MvvmLight;
using Completed = DRANERO.Rensaren.Completed;
using System.Net.WebSockets;
using PLS.Properties;
using System.Windows.Threading;

namespace PLS.ViewModels
{
    public partial class MainViewModel : BindableBase
    {
        private async void PLSConnectOnPLSConnectPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ReconnectDevice":
                    // Sets the searching flag; it stays set until the reconnect-failed or
                    // DeviceConnected case clears it.
                    DeviceConnectionString = "Attempting to reconnect";
                    CurrentlySearchingDevice = true;
                    break;
                case "ReconnectIfDisconnectedFailed":
                    CurrentlySearchingDevice = false;
                    // Only devices that are both Connected and Ready are reset to "Ready for use";
                    // any other device keeps its current message.
                    foreach (var device in PLSConnect.DevicesConnected)
                    {
                        if (device.Status == InitializationStatus.Connected && device.DeviceReady == DeviceReadyStatus.Ready)
                        {
                            PLSConnect.SetUserMessage(device, "Ready for use");
                        }
                    }
                    break;
                case "DeviceConnected":
                    // The wait screen is raised before the try, so the finally hides it even if
                    // InitialConfigureDevice throws.
                    WaitScreenShown = true;
                    try 
                    {
                        AutoEnabled = false;
                        EnableListView = false;
                        // The one-second await returns control to the dispatcher before "Connect"
                        // is raised, so other notifications can be handled in the meantime.
                        await Task.Delay(1000);
                        OnPropertyChanged("Connect");
                        foreach (EZSimpleDevice device in PLSConnect.DevicesConnected)
                        {
                            //Added status check to make sure it is actually connected
                            if (device.Status == InitializationStatus.Connected && device.DeviceReady == DeviceReadyStatus.NotReady)
                            {
                                // Only devices that are connected but NotReady are configured
                                // here; devices already Ready are left untouched.
                                PLSConnect.SetUserMessage(device, "Configuring device");
                                CurrentlySearchingDevice = false;
                                UpdateDeviceConnectionIcon();
                                PLSConnect.Select(device).InitialConfigureDevice(); //setting profiles, mmode, location info, etc.
                            }
                        }

                        // These two flags are reached only if every configuration call returns
                        // normally; if one throws, the finally hides the wait screen but the list
                        // stays disabled.
                        EnableListView = true;
                        DeviceConnectionStateCanChange = true;
                    }
                    finally
                    {
                        WaitScreenShown = false;
                    }
                    break;
                case "DeviceReady":
                    _permanentMessage = string.Empty;
                    ShowMessageTxt = false;
                    // ToList takes a snapshot, so changes to DevicesConnected during the awaits
                    // below do not affect this enumeration.
                    foreach (var i in PLSConnect.DevicesConnected.ToList())
                    {
                        // The wait screen is shown and hidden once per device, not once for the
                        // whole loop.
                        WaitScreenShown = true;
                        try
                        {
                                 Console.WriteLine($"Device Ready Status set for {i.Name}");
                                // Device types are matched by a lowercase substring test, so any
                                // type whose name contains "pod" in any casing enables rebooting.
                                if (i.Type.ToString().ToLower().Contains("pod"))
                                    CanRebootDevice = true;
                                //to be sure to turn on single step mode in Master.
                                if (i.GeneralSettings.ContainsKey(DynamicSettingInfo.Key.MeasurementMessageMode))
                                {
                                    // The mode is forced only when the device exposes this
                                    // setting; devices without the key are skipped.
                                    i.GeneralSettings[DynamicSettingInfo.Key.MeasurementMessageMode].Value = MeasurementMessageMode.SingleStep;
                                }
                                if (CurrentLocation != null)
                                {
                                    i.Location = CurrentLocation;
                                    // A door of 0 leaves the device's CurrentDoorLocation
                                    // unchanged.
                                    if (CurrentLocation.Door != 0) {
                                        i.CurrentDoorLocation = CurrentLocation.Door;
                                    }
                                }
                                if(i.HasSettingProfiles)
                                {
                                    // This call retrieves profiles from the device.
                                    await i.Profiles.InitializeNamesAsync();
                                    //common check for both POD and Master
                                    var profiles = PLSInstance[i.Type];
                                    // For each profile this instance defines for the device type,
                                    // the loop skips any profile the device already holds with the
                                    // same UniqueID and a matching identity. Otherwise it uploads
                                    // a clone.
                                    foreach (var profile in profiles)
                                    {
                                        SettingProfile profileSetting;
                                        if (i.Profiles.TryGetProfile(profile.Definition.UniqueID, out profileSetting) && profile.Definition
                                            .IdentityMatches(profileSetting))
                                            continue;
                                        var deviceCopy = profile.Definition.Clone();
                                        SplashScreenText = string.Format(strings.UploadingProfileText,
                                            profile.Definition.Name);
                                        if (i.Profiles.Any(x => x.UniqueID == profile.UniqueID))
                                        {
                                            // Replace or Add runs on a thread-pool task and is
                                            // awaited before the next profile, so uploads happen
                                            // one at a time without blocking the UI thread.
                                            await Task.Factory.StartNew(() => i.Profiles.Replace(deviceCopy));
                                        }
                                        else
                                            await Task.Factory.StartNew(() => i.Profiles.Add(deviceCopy));
                                    }
                                    SplashScreenText = strings.EmptyText; // text not displaying in wait screen after done uploading profiles
                                }
                                // Operation-specific configuration happens only when both a model
                                // and an operation are selected; TempVinHolder supplies the VIN.
                                if (CurrentModel != null && CurrentOperation != null && i != null)
                                {
                                    ConfigureDeviceForOperation(i, CurrentOperation, TempVinHolder);
                                }
                                // With no current operation, the device shows
                                // DefaultDoorLocationByte.
                                PLSConnect.Select(i).DisplayDoors(CurrentOperation != null ? CurrentOperation.DoorLocation : DefaultDoorLocationByte);
                            
                            AutoEnabled = true;
                            // Removing the handler before adding it keeps exactly one
                            // subscription, even when DeviceReady fires again for the same device.
                            i.ReceivedErrorMessage -= Device_ReceivedErrorMessage;
                            i.ReceivedErrorMessage += Device_ReceivedErrorMessage;
                            PLSConnect.SetUserMessage(i, "Ready for use");
                            
                            // One connected device shows its own serial; two or more show
                            // "Multi-Device"; none shows empty. The value is recomputed on each
                            // loop pass.
                            if (PLSConnect.DevicesConnected.Count == 1)
                                DeviceSerialNumber = PLSConnect.DevicesConnected[0].SerialNumber;
                            else if (PLSConnect.DevicesConnected.Count > 1)
                                DeviceSerialNumber = "Multi-Device";
                            else
                                DeviceSerialNumber = string.Empty;
                        }
                        finally
                        {
                            WaitScreenShown = false;
                        }

                    }
                    break;
                case "IsCurrentlySendingAndReceiving":
                    // All three send/receive flags only re-raise ConnectedDevices so that bindings
                    // on the device list refresh.
                    OnPropertyChanged("ConnectedDevices");
                    break;
                case "IsCurrentlySending":
                    OnPropertyChanged("ConnectedDevices");

                    break;
                case "IsCurrentlyReceiving":
                    OnPropertyChanged("ConnectedDevices");
                    break;
                case "Devices":
                    // Every open SettingsWindow refreshes its list when the device collection
                    // changes.
                    foreach (Window window in Application.Current.Windows)
                    {
                        if (window is { } && window.GetType() == typeof(SettingsWindow))
                        {
                            ((SettingsWindow)(object)window).UpdateList();
                        }
                    }
                    OnPropertyChanged("ConnectedDevices");

                    break;
                case "SessionStart":
                    // Resetting the counter lets the next SessionEnd do its one-time work again.
                    sesendcount = 0;
                    SessionActive = true;
                    foreach (var device in PLSConnect.DevicesConnected)
                    {
                        device.SessionActive = true;
                        PLSConnect.SetUserMessage(device, "In session");
                    }
                    break;
                case "SessionEnd":
                    foreach (var device in PLSConnect.DevicesConnected)
                    {
                        try
                        {
                            // Devices that are connected but not yet ready are skipped, unless
                            // line simulation mode is on.
                            if (device.DeviceReady == DeviceReadyStatus.NotReady && device.Status == InitializationStatus.Connected && !LineSimulationMode)
                                continue;
                            // The counter lets only the first eligible device in the first
                            // SessionEnd after a SessionStart clear SessionActive and get "Ready
                            // for use". With two ready devices, only the first gets the message; a
                            // repeated SessionEnd changes nothing here.
                            if (sesendcount == 0)
                            {
                                sesendcount++;
                                WaitScreenShown = true;
                                SessionActive = false;
                                PLSConnect.SetUserMessage(device, "Ready for use");
                                PreviouslySavedToDB = false;
                            }
                        }
                        finally
                        {
                            // No await sits between setting and clearing the wait screen, so the
                            // finally clears it within the same iteration.
                            WaitScreenShown = false;
                        }
                    }

                    // Only the first mapping's first measurement is sent, and only in Rensaren
                    // mode with a client present.
                    if (UniqueMeasurementToPLSMeasurements.Count > 0)
                    {
                        var firstMapping = UniqueMeasurementToPLSMeasurements.FirstOrDefault();
                        var measurement = firstMapping.Value.FirstOrDefault();
                        if (measurement != null && RensarenMode && rensarenClient != null)
                        {
                            var type = ConvertToMeasurementType((PLSMeasurementType)measurement.PLSMeasurementType);
                            var unitMapping = unitMappings[type];
                            // The raw average is converted straight to the display unit. The
                            // tolerances are first turned from Raw into the base unit, then
                            // converted, and only the string (Item1) is kept.
                            var (value, convertedUnit) = GetUnitStringAndConvertedValue(measurement.RawAverageValue, unitMapping, type, measurement.Radius);
                            var baseLowerTol = ConvertToBaseUnit(measurement.LowerTolerance, UnitsOfMeasurement_Legacy.Raw, type, measurement.Radius);
                            var lowerTol = GetUnitStringAndConvertedValue(baseLowerTol, unitMapping, type, measurement.Radius).Item1;
                            var baseUpperTol = ConvertToBaseUnit(measurement.UpperTolerance, UnitsOfMeasurement_Legacy.Raw, type, measurement.Radius);
                            var upperTol = GetUnitStringAndConvertedValue(baseUpperTol, unitMapping, type, measurement.Radius).Item1;
                            var completedMeasurement = new Completed()
                            {
                                Type = type.ToString(),
                                IsPass = measurement.Verdict == (int)Verdict.Pass,
                                Value = value,
                                LowerTolerance = lowerTol,
                                UpperTolerance = upperTol,
                                Unit = convertedUnit,
                            };
                            rensarenClient.SendResult(completedMeasurement);
                        }
                    }
                    break;
                case "DeviceUninitialized":
                    // This case walks a snapshot of the selected devices, not the connected ones.
                    foreach (var device in PLSConnect.DevicesSelected.ToList())
                    {
                        try
                        {
                            if (device != null)
                            {
                                Console.WriteLine($"Device Uninitialized {device.Name}");
                                if (device.Type.ToString().ToLower().Contains("pod"))
                                    CanRebootDevice = false;
                                WaitScreenShown = true;
                                await Task.Delay(1000);
                                // The five-second delay task serves as a deadline. Status is
                                // polled every 200 ms, about 25 checks, so with the initial
                                // one-second pause each device can take roughly six seconds.
                                var cancelationToken = Task.Delay(5000);
                                while (device?.Status != InitializationStatus.Uninitialized)
                                {
                                    if (cancelationToken.IsCompleted)
                                    {
                                        Console.WriteLine("Timeout waiting for device to uninitialize.");
                                        break;
                                    }
                                    await Task.Delay(200);
                                }
                                UpdateDeviceConnectionIcon();
                                try
                                {

                                    // Any exception from setting the device's SessionActive is
                                    // swallowed, so the view model state below is still reset.
                                    device.SessionActive = false;
                                }
                                catch
                                {
                                }
                                SessionActive = false;
                                EnableListView = true;
                            }
                    }
                    finally
                    {
                        WaitScreenShown = false;
                    }
                }

                break;
                case "DeviceDisconnect":
                case "DeviceDisconnected":
                case "Disconnected":
                    // All three disconnect notifications are handled the same way; the wait screen
                    // is hidden at once.
                    WaitScreenShown = false;
                    EnableListView = true;
                    foreach (var device in PLSConnect.DevicesSelected.ToList())
                    {
                        device.ReceivedErrorMessage -= Device_ReceivedErrorMessage;                            
                        // The flag is cleared after the first device, so only the first selected
                        // device gets its message blanked.
                        if (UserInitDisconnect)
                        {
                            device.UserMessage = "";
                            UserInitDisconnect = false;
                        }
                        if (device.Type.ToString().ToLower().Contains("pod"))
                            CanRebootDevice = false;
                        // The same five-second deadline with 200 ms polling waits for each device
                        // to report Disconnected; on timeout the loop moves on anyway.
                        var cancelationToken = Task.Delay(5000);
                        while (device?.ConnectionStatus != ConnectionStatuses.Disconnected)
                        {
                            if (cancelationToken.IsCompleted)
                            {
                                Console.WriteLine("Timeout waiting for device to disconnect.");
                                break;
                            }
                            await Task.Delay(200);
                        }
                    }
                    UpdateDeviceConnectionIcon();
                    DeviceConnectionStateCanChange = true;
                    EnableListView = true;
                    // The serial number rule matches the DeviceReady case but runs once, after all
                    // devices are processed.
                    if (PLSConnect.DevicesConnected.Count == 1)
                        DeviceSerialNumber = PLSConnect.DevicesConnected[0].SerialNumber;
                    else if (PLSConnect.DevicesConnected.Count > 1)
                        DeviceSerialNumber = "Multi-Device";
                    else
                        DeviceSerialNumber = string.Empty;
                    break;
                case "UpdateDatabase":
                    // A database update only re-raises "Connect" so that dependent bindings
                    // refresh.
                    OnPropertyChanged("Connect");

                    break;
            }
        }
    }
}
