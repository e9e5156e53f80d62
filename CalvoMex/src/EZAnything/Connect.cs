using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalvoMex.DRM;
using CalvoMex.EZAnything.Communication;
using CalvoMex.EZAnything.Communication.Messages;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.DynamicSettings;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data.SettingProfiles;
using CalvoMex.EZAnything.Data.SettingProfiles.Lazy;
using CalvoMex.EZAnything.Data.SettingProfiles.Persistence;
using Newtonsoft.Json;

namespace CalvoMex.EZAnything
{
    /// <summary>
    /// The measuring devices of a program: the known ones (Devices, kept in the saved-devices
    /// file), the connected ones and the selected ones. Select picks the device the calls after
    /// it act on, as in Select(device).StartSession(). A device is connected once it answers on
    /// its link and the licence allows it: the licence holds the EZAnything Communication feature
    /// and gives the device one of its device slots (ProductChecker.SaveSerialBeforeInit); Error
    /// tells why a device was not connected. Every measurement added to the Measurements of a
    /// connected device is raised as Measurement. PropertyChanged names the steps: DeviceConnected,
    /// DeviceReady, DeviceDisconnected, SessionStart, SessionEnd, and Devices when the list of
    /// known devices changed.
    /// </summary>
    public class Connect : INotifyPropertyChanged
    {
        private const string SavedDevicesFileName = "SavedDevices.json";

        // The device settings of the tolerances: 84/85 upper enabled/value, 105/106 lower.
        private const DynamicSettingInfo.Key UpperToleranceEnabled = (DynamicSettingInfo.Key)84;
        private const DynamicSettingInfo.Key LowerToleranceEnabled = (DynamicSettingInfo.Key)105;

        private readonly bool bluetooth;
        private readonly bool wifi;
        private readonly bool serial;
        private readonly ProductChecker productChecker;
        /// <summary>
        /// The thread the lists are bound on (the program's UI); they are changed there.
        /// </summary>
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private string savedDevicesFolder;
        private ProfileManager profiles;

        /// <summary>
        /// Devices are reached over the links turned on (a simulated device always); the licence
        /// decides which may be connected. autoReconnect asks to connect a dropped device again,
        /// which no link of this build ever drops.
        /// </summary>
        public Connect(bool bluetooth, bool wifi, bool serial, ProductChecker productChecker, bool autoReconnect)
        {
            this.bluetooth = bluetooth;
            this.wifi = wifi;
            this.serial = serial;
            this.productChecker = productChecker;
            DevicesConnected.CollectionChanged += DevicesConnected_CollectionChanged;
        }

        public ObservableCollection<EZSimpleDevice> Devices { get; } = new ObservableCollection<EZSimpleDevice>();

        public ObservableCollection<EZSimpleDevice> DevicesConnected { get; } = new ObservableCollection<EZSimpleDevice>();

        public List<EZSimpleDevice> DevicesSelected { get; } = new List<EZSimpleDevice>();

        /// <summary>
        /// The setting profiles kept for the program, by kind of device (in its folder's
        /// "Pod Profiles").
        /// </summary>
        public ProfileManager Profiles => profiles ?? (profiles = new ProfileManager(Path.Combine(CalvoMex.Data.Settings.AppFullPath, "Pod Profiles")));

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<MeasurementEventArgs> Measurement;
        /// <summary>
        /// A change of a connected device's Measurements; the sender is the device.
        /// </summary>
        public event NotifyCollectionChangedEventHandler MeasurementsOnCollectionChanged;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<ReadyEventArgs> Ready;
        public event EventHandler<SessionEndEventArgs> SessionEnd;
        public event EventHandler<DisconnectedEventArgs> Disconnected;

        // Raised by a device over its link, which reaches no device in this build.
        public event EventHandler<DeviceUnexpectadlyDisconnectedArgs> DeviceDisconnectedEvent;
        public event EventHandler<DownloadDataEventArgs> DataDownloaded;
        public event EventHandler<DownloadDataReadyArgs> DataDownloadedReady;
        public event EventHandler<CurrentlySendingAndReceivingChangedArgs> CurrentlySendingAndReceivingChanged;

        /// <summary>
        /// Makes the device the one the following calls act on.
        /// </summary>
        public Connect Select(EZSimpleDevice device)
        {
            DevicesSelected.Clear();
            DevicesSelected.Add(device);
            return this;
        }

        #region Connecting

        /// <summary>
        /// Connects the selected device.
        /// </summary>
        public void PrepareDeviceToConnect()
        {
            foreach (var device in DevicesSelected.ToList())
                ConnectDevice(device, false);
        }

        /// <summary>
        /// Connects the device at the connection string (an address, a COM port); a device that
        /// connects joins Devices. silent: a device that does not connect raises no Error.
        /// </summary>
        public EZSimpleDevice CreateAndConnectToUnknownDevice(string connectionString, ConnectionType connectionType, bool silent)
        {
            var ezDevice = new EZDevice(connectionString) { ConnectionString = connectionString, ConnectionType = connectionType };
            var device = new EZSimpleDevice(ref ezDevice);
            if (ConnectDevice(device, silent))
            {
                OnContext(() => Devices.Add(device));
                OnPropertyChanged(nameof(Devices));
            }
            return device;
        }

        /// <summary>
        /// Adds the devices that answer a Bluetooth search to Devices.
        /// </summary>
        public async Task SearchForBluetoothDevices()
        {
            if (!bluetooth)
                return;
            var found = await Task.Run(() => MessagingService.Search(ConnectionType.Bluetooth).ToList());
            foreach (var ezDevice in found.Where(f => Devices.All(d => d.SerialNumber != f.SerialNumber)))
            {
                var newDevice = ezDevice;
                var device = new EZSimpleDevice(ref newDevice);
                OnContext(() => Devices.Add(device));
            }
            OnPropertyChanged(nameof(Devices));
        }

        /// <summary>
        /// Reports the selected connected device configured and ready for use.
        /// </summary>
        public void InitialConfigureDevice()
        {
            foreach (var device in DevicesSelected.ToList())
            {
                device.Status = InitializationStatus.Initialized;
                device.DeviceReady = DeviceReadyStatus.Ready;
                Ready?.Invoke(this, new ReadyEventArgs());
                OnPropertyChanged("DeviceReady");
            }
        }

        /// <summary>
        /// Disconnects the selected device; one the user disconnects is not connected again at
        /// the next start.
        /// </summary>
        public void DisconnectFromDevice(bool userRequested)
        {
            foreach (var device in DevicesSelected.ToList())
            {
                if (userRequested)
                    device.PreviouslyConnected = false;
                DisconnectDevice(device);
            }
        }

        /// <summary>
        /// Disconnects the selected device as the program closes: it is connected again at the
        /// next start. It stays in DevicesConnected, which the closing program walks to
        /// disconnect each device.
        /// </summary>
        public void OnCloseDisconnect()
        {
            foreach (var device in DevicesSelected.ToList())
                DisconnectDevice(device, false);
        }

        private bool ConnectDevice(EZSimpleDevice device, bool silent)
        {
            device.ConnectionStatus = ConnectionStatuses.Connecting;
            var link = device.Device.messagingService = new MessagingService(device.ConnectionType);
            ErrorEventArgs error = null;
            if (!LinkTurnedOn(device.ConnectionType) || !link.IsOpen)
            {
                error = device.ConnectionType == ConnectionType.Serial
                    ? new ErrorEventArgs($"{device.COMPortAddress} could not be opened.", "Failed to open COM port", nameof(Connect), null, device)
                    : new ErrorEventArgs($"No device answered at {device.Device.ConnectionString ?? device.Name}.", "No EZDevice found", nameof(Connect), null, device);
            }
            else if (!productChecker.EnabledEZAFeatures.Contains((int)EZAnythingFeature.Communication)
                || !productChecker.SaveSerialBeforeInit(device.SerialNumber))
            {
                error = new ErrorEventArgs($"The license allows no connection to device {device.SerialNumber}.", "Invalid License", nameof(Connect), null, device);
            }
            if (error != null)
            {
                device.ConnectionStatus = ConnectionStatuses.Disconnected;
                if (!silent)
                    Error?.Invoke(this, error);
                return false;
            }

            device.ConnectionStatus = ConnectionStatuses.Connected;
            device.Status = InitializationStatus.Connected;
            device.DeviceReady = DeviceReadyStatus.NotReady;
            device.PreviouslyConnected = true;
            device.Device.Profiles = new LazySettingProfiles(link);
            OnContext(() =>
            {
                if (!DevicesConnected.Contains(device))
                    DevicesConnected.Add(device);
            });
            OnPropertyChanged("DeviceConnected");
            return true;
        }

        private void DisconnectDevice(EZSimpleDevice device, bool removeFromDevicesConnected = true)
        {
            Send(device, "Disconnect");
            // An EZAnything licence counts the devices: the device's slot is given back.
            if (productChecker.MyProduct == Product.EZAnything)
                productChecker.RemoveRecordFromKey(device.SerialNumber);
            device.SessionActive = false;
            device.DeviceReady = DeviceReadyStatus.NotReady;
            device.Status = InitializationStatus.Uninitialized;
            device.ConnectionStatus = ConnectionStatuses.Disconnected;
            if (removeFromDevicesConnected)
                OnContext(() => DevicesConnected.Remove(device));
            Disconnected?.Invoke(this, new DisconnectedEventArgs());
            OnPropertyChanged("DeviceDisconnected");
        }

        private bool LinkTurnedOn(ConnectionType connectionType)
        {
            switch (connectionType)
            {
                case ConnectionType.Bluetooth:
                    return bluetooth;
                case ConnectionType.Wifi:
                    return wifi;
                case ConnectionType.Serial:
                    return serial;
                default:
                    return true;
            }
        }

        #endregion

        #region Sessions and measurements

        /// <summary>
        /// Starts a session on the selected device; its session measurements start empty.
        /// </summary>
        public void StartSession()
        {
            foreach (var device in DevicesSelected.ToList())
            {
                if (!Send(device, "StartSession"))
                    continue;
                device.CurSessionMeasurements.Clear();
                device.SessionActive = true;
                OnPropertyChanged("SessionStart");
            }
        }

        public void EndSession()
        {
            foreach (var device in DevicesSelected.ToList())
            {
                if (!Send(device, "EndSession"))
                    continue;
                device.SessionActive = false;
                SessionEnd?.Invoke(this, new SessionEndEventArgs(device));
                OnPropertyChanged("SessionEnd");
            }
        }

        private void DevicesConnected_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (EZSimpleDevice device in e.OldItems ?? new EZSimpleDevice[0])
                device.Measurements.CollectionChanged -= Measurements_CollectionChanged;
            foreach (EZSimpleDevice device in e.NewItems ?? new EZSimpleDevice[0])
                device.Measurements.CollectionChanged += Measurements_CollectionChanged;
        }

        private void Measurements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var device = DevicesConnected.FirstOrDefault(d => d.Measurements == sender);
            MeasurementsOnCollectionChanged?.Invoke(device, e);
            if (e.Action != NotifyCollectionChangedAction.Add)
                return;
            foreach (Measurement measurement in e.NewItems)
                Measurement?.Invoke(this, new MeasurementEventArgs(measurement, e.Action.ToString(), device));
        }

        #endregion

        #region What devices show and use

        public void SetUserMessage(EZSimpleDevice device, string message)
        {
            device.UserMessage = message;
            Send(device, "UserMessage", message);
        }

        public void ActivateDoor(DoorLocation door)
        {
            foreach (var device in DevicesSelected.ToList())
                Send(device, "ActivateDoor", door);
        }

        public void DisplayDoors(DoorLocation doors)
        {
            foreach (var device in DevicesSelected.ToList())
                Send(device, "DisplayDoors", doors);
        }

        public void DisplayVin(string vin)
        {
            foreach (var device in DevicesSelected.ToList())
                Send(device, "DisplayVin", vin);
        }

        /// <summary>
        /// Makes the profile the selected device's active one; activated is told whether the
        /// device took it.
        /// </summary>
        public void ActivateProfile(SettingProfile profile, Action<bool> activated)
        {
            foreach (var device in DevicesSelected.ToList())
            {
                bool taken = Send(device, "ActivateProfile", profile);
                if (taken)
                    device.Device.ActiveProfile = profile;
                activated?.Invoke(taken);
            }
        }

        public void SetRadiusofCurvature(double radius)
        {
            foreach (var device in DevicesSelected.ToList())
                SendSetting(device, DynamicSettingInfo.Key.DoorRadius, (float)radius);
        }

        public void SetWidowRadius(double radius)
        {
            foreach (var device in DevicesSelected.ToList())
                SendSetting(device, DynamicSettingInfo.Key.WindowRadius, (float)radius);
        }

        // The tolerances go to every connected device; a tolerance of 0 is off.

        public void SetUpperTolerance(double value) => SetTolerance(UpperToleranceEnabled, SettingUniqueKeyValues.UpperPerimeterTolerance, value);

        public void SetLowerTolerance(double value) => SetTolerance(LowerToleranceEnabled, SettingUniqueKeyValues.LowerPerimeterTolerance, value);

        public void SetUpperWarning(double value) => SetAll((DynamicSettingInfo.Key)SettingUniqueKeyValues.UpperWarning, (float)value);

        public void SetLowerWarning(double value) => SetAll((DynamicSettingInfo.Key)SettingUniqueKeyValues.LowerWarning, (float)value);

        private void SetTolerance(DynamicSettingInfo.Key enabledKey, SettingUniqueKeyValues valueKey, double value)
        {
            SetAll(enabledKey, value != 0);
            SetAll((DynamicSettingInfo.Key)valueKey, (float)value);
        }

        private void SetAll(DynamicSettingInfo.Key key, object value)
        {
            foreach (var device in DevicesConnected.ToList())
                SendSetting(device, key, value);
        }

        public void SendSaveMeasurement(SaveMeasurementHolder saveMeasurement)
        {
            foreach (var device in DevicesSelected.ToList())
                Send(device, "SaveMeasurement", saveMeasurement);
        }

        /// <summary>
        /// Reboots the selected device: rebootTasks gets a task for it, rebooted is told of it
        /// once it is back.
        /// </summary>
        public void RebootDevice(ref Task[] rebootTasks, Action<EZSimpleDevice> rebooted)
        {
            rebootTasks = DevicesSelected.ToList().Select(device => Task.Run(() =>
            {
                if (Send(device, "Reboot"))
                    rebooted?.Invoke(device);
            })).ToArray();
        }

        /// <summary>
        /// Restarts the Wi-Fi of the selected device; true while it is still restarting (a
        /// simulated device is back at once, and no other device is reached here).
        /// </summary>
        public bool RestartWifiDevice()
        {
            foreach (var device in DevicesSelected.ToList())
                Send(device, "RestartWifi");
            return false;
        }

        private void SendSetting(EZSimpleDevice device, DynamicSettingInfo.Key key, object value)
        {
            if (device.GeneralSettings.TryGetValue(key, out var setting))
                setting.Value = value;
            else
                device.GeneralSettings.Add(setting = new DynamicSetting { UniqueKey = key, Value = value });
            Send(device, "Setting", setting);
        }

        private static bool Send(EZSimpleDevice device, string command, object value = null)
        {
            var link = device.Device.messagingService ?? (device.Device.messagingService = new MessagingService(device.ConnectionType));
            return link.Send(command, value);
        }

        #endregion

        #region Saved devices

        /// <summary>
        /// Reads the known devices from the saved-devices file in the folder, where
        /// SavedDevicesSave writes them.
        /// </summary>
        public void SavedDevicesLoad(string folder)
        {
            savedDevicesFolder = folder;
            string file = Path.Combine(folder, SavedDevicesFileName);
            if (!File.Exists(file))
                return;
            foreach (var saved in JsonConvert.DeserializeObject<List<SavedDevice>>(File.ReadAllText(file)))
            {
                var ezDevice = saved.ToEZDevice();
                var device = new EZSimpleDevice(ref ezDevice) { PreviouslyConnected = saved.PreviouslyConnected };
                OnContext(() => Devices.Add(device));
            }
            OnPropertyChanged(nameof(Devices));
        }

        public void SavedDevicesSave()
        {
            Directory.CreateDirectory(savedDevicesFolder);
            File.WriteAllText(Path.Combine(savedDevicesFolder, SavedDevicesFileName),
                JsonConvert.SerializeObject(Devices.Select(d => new SavedDevice(d)).ToList(), Formatting.Indented));
        }

        /// <summary>
        /// Forgets the selected device: it is taken out of Devices and the saved-devices file.
        /// </summary>
        public void SavedDevicesRemove()
        {
            foreach (var device in DevicesSelected.ToList())
                OnContext(() => Devices.Remove(device));
            SavedDevicesSave();
            OnPropertyChanged(nameof(Devices));
        }

        private class SavedDevice
        {
            public string SerialNumber { get; set; }
            public string Name { get; set; }
            public DeviceType Type { get; set; }
            public int FirmwareVersion { get; set; }
            public string MacAddress { get; set; }
            public string ConnectionString { get; set; }
            public string ConnectionName { get; set; }
            public ConnectionType ConnectionType { get; set; }
            public bool PreviouslyConnected { get; set; }

            public SavedDevice()
            {
            }

            public SavedDevice(EZSimpleDevice device)
            {
                SerialNumber = device.SerialNumber;
                Name = device.Name;
                Type = device.Type;
                FirmwareVersion = device.Device.FirmwareVersion;
                MacAddress = device.Device.MacAddress;
                ConnectionString = device.Device.ConnectionString;
                ConnectionName = device.Device.ConnectionName;
                ConnectionType = device.ConnectionType;
                PreviouslyConnected = device.PreviouslyConnected;
            }

            public EZDevice ToEZDevice() => new EZDevice(SerialNumber, Type, FirmwareVersion, MacAddress)
            {
                Name = Name,
                ConnectionString = ConnectionString,
                ConnectionName = ConnectionName,
                ConnectionType = ConnectionType,
            };
        }

        #endregion

        private void OnContext(Action change)
        {
            if (context == null || SynchronizationContext.Current == context)
                change();
            else
                context.Send(_ => change(), null);
        }

        private void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
