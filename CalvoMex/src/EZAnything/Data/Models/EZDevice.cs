using System;
using System.Collections.ObjectModel;
using CalvoMex.EZAnything.Communication;
using CalvoMex.EZAnything.Data.DynamicSettings;
using CalvoMex.EZAnything.Data.Errors.Messaging.Interfaces;
using CalvoMex.EZAnything.Data.SettingProfiles;
using CalvoMex.EZAnything.Data.SettingProfiles.Lazy;

namespace CalvoMex.EZAnything.Data.Models
{
    /// <summary>
    /// A measuring device as stored (table EZDevices): what it is and how it is reached, with its
    /// live state beside it (which the database contexts keep out of the table).
    /// </summary>
    public class EZDevice
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string SerialNumber { get; set; }

        public DeviceType Type { get; set; }

        public int FirmwareVersion { get; set; }

        public string MacAddress { get; set; }

        public string ConnectionString { get; set; }

        public string ConnectionName { get; set; }

        public ConnectionType ConnectionType { get; set; }

        public bool IsActive { get; set; }

        public string Name { get; set; }

        public Location Location { get; set; }

        public bool SessionActive { get; set; }

        public InitializationStatus Status { get; set; }

        public ConnectionStatuses ConnectionStatus { get; set; }

        public ObservableCollection<Measurement> CurSessionMeasurements { get; set; } = new ObservableCollection<Measurement>();

        public ObservableCollection<Measurement> CurVehicleMeasurements { get; set; } = new ObservableCollection<Measurement>();

        public bool GapModeEnabled { get; set; }

        public bool DoorClosed { get; set; }

        public bool CanReceiveData { get; set; }

        public LedState Leds { get; set; }

        public CurveData LastCurveData { get; set; }

        public DoorMode Mode { get; set; }

        public Measurement MostRecentMeas { get; set; }

        public Measurement MeasThatMatters { get; set; }

        public byte LaserStatusByte { get; set; }

        public DynamicSettingSet GeneralSettings { get; set; } = new DynamicSettingSet();

        public DynamicSettingSet FactorySettings { get; set; } = new DynamicSettingSet();

        public SettingProfile ActiveProfile { get; set; }

        public SettingProfile DefaultProfile { get; set; }

        /// <summary>
        /// The link to the device.
        /// </summary>
        public MessagingService messagingService { get; set; }

        /// <summary>
        /// The profiles the device holds; null for a device that holds none (or is not connected).
        /// </summary>
        public LazySettingProfiles Profiles { get; set; }

        /// <summary>
        /// An error message the device sent (e.g. a battery warning); the sender is this device.
        /// </summary>
        public event EventHandler<IErrorMessageEventArgs> ReceivedErrorMessage;

        public EZDevice(string serialNumber, DeviceType devType = DeviceType.Unknown, int firmwareVersion = 0, string macAddress = "")
        {
            SerialNumber = serialNumber;
            Name = serialNumber;
            Type = devType;
            FirmwareVersion = firmwareVersion;
            MacAddress = macAddress;
        }

        /// <summary>
        /// A device with the details of its link; the link objects themselves (router, evaluator,
        /// builder, context triplet) belong to the connection and are not kept here.
        /// </summary>
        public EZDevice(string serialNumber, DeviceType type, int firmwareVersion, string macAddress, string connectionString, string connectionName,
            ConnectionType connectionType, object router, object evaluator, object builder, object contextTriplet)
            : this(serialNumber, type, firmwareVersion, macAddress)
        {
            ConnectionString = connectionString;
            ConnectionName = connectionName;
            ConnectionType = connectionType;
        }
    }
}
