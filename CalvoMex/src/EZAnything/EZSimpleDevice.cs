using System;
using System.Collections.ObjectModel;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.DynamicSettings;
using CalvoMex.EZAnything.Data.Errors.Messaging.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data.SettingProfiles;
using CalvoMex.EZAnything.Data.SettingProfiles.Lazy;

namespace CalvoMex.EZAnything
{
    /// <summary>
    /// A device as the program sees it: the EZDevice it wraps (what the device is, how it is
    /// reached, its live state), what the program shows and sets for it, and the measurements it
    /// took. Connect raises Measurement for each measurement added to Measurements.
    /// </summary>
    public class EZSimpleDevice
    {
        internal EZDevice Device { get; }

        public EZSimpleDevice(ref EZDevice device)
        {
            Device = device;
        }

        public string Name => Device.Name;

        public string SerialNumber => Device.SerialNumber;

        public DeviceType Type
        {
            get => Device.Type;
            set => Device.Type = value;
        }

        public ConnectionType ConnectionType => Device.ConnectionType;

        /// <summary>
        /// The port of a device on a serial link (its connection string), else null.
        /// </summary>
        public string COMPortAddress => ConnectionType == ConnectionType.Serial ? Device.ConnectionString : null;

        public ConnectionStatuses ConnectionStatus
        {
            get => Device.ConnectionStatus;
            set => Device.ConnectionStatus = value;
        }

        public InitializationStatus Status
        {
            get => Device.Status;
            set => Device.Status = value;
        }

        public bool SessionActive
        {
            get => Device.SessionActive;
            set => Device.SessionActive = value;
        }

        public DeviceReadyStatus DeviceReady { get; set; }

        /// <summary>
        /// Whether the device was connected when the program last closed or saved it; such a
        /// device is connected again at the next start.
        /// </summary>
        public bool PreviouslyConnected { get; set; }

        /// <summary>
        /// The message shown for the device (e.g. "Ready for use").
        /// </summary>
        public string UserMessage { get; set; }

        public int GapTolerance { get; set; }

        public Model CurrentModel { get; set; }

        public DoorLocation CurrentDoorLocation { get; set; }

        public Location Location
        {
            get => Device.Location;
            set => Device.Location = value;
        }

        public DynamicSettingSet GeneralSettings => Device.GeneralSettings;

        public SettingProfile ActiveProfile => Device.ActiveProfile;

        public LazySettingProfiles Profiles => Device.Profiles;

        public bool HasSettingProfiles => Device.Profiles != null;

        public ObservableCollection<Measurement> Measurements { get; } = new ObservableCollection<Measurement>();

        public ObservableCollection<Measurement> CurSessionMeasurements => Device.CurSessionMeasurements;

        public ObservableCollection<Measurement> CurVehicleMeasurements => Device.CurVehicleMeasurements;

        public event EventHandler<IErrorMessageEventArgs> ReceivedErrorMessage
        {
            add => Device.ReceivedErrorMessage += value;
            remove => Device.ReceivedErrorMessage -= value;
        }

        public override string ToString() => Name;
    }
}
