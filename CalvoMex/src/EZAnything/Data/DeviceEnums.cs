/*
 * Enums that describe a device's kind, how it is linked, the stages of its connection,
 * initialization and readiness, and which force figure is kept. Several members are second names
 * for the same value, and members after an alias keep counting from the alias's value, so later
 * values are unchanged.
 */
namespace CalvoMex.EZAnything.Data
{
    /// <summary>
    /// The kind of a measuring device.
    /// </summary>
    public enum DeviceType
    {
        Unknown,
        EZSpeed,
        /// <summary>
        /// EZ_SPEED equals EZSpeed (1), so EZ_ENERGY takes 2; ToString of 1 may give either name.
        /// </summary>
        EZ_SPEED = EZSpeed,
        EZ_ENERGY,
        EZForce,
        EZFit,
        EZFlush,
        EZHood,
        EZ_EGT,
        EZ_GUN,
        DR250,
        DR250IET,
        ENMU,
        JVCE,
        Speed,
        Energy,
        SpeedPod,
        EnergyPod,
        ForcePod,
        PressurePod,
        PositionPod,
        SensorPod,
        RainRailPod,
        CoriolisPod,
        UltrasonicPod2,
        BrakeTempPack,
        InertiaPack,
        SealScan,
        WheelScan,
        SpeedBay,
        WindowSetter,
        WindowTrimOnOutboundConveyor,
        Speed_Legacy,
        Energy_Legacy,
        Pressure_Legacy,
        SpeedUsingBus,
        EZAnythingDoors,
        DynamicDevice,
        MVS16,
        CAN,
        HBKLVDT,
    }

    /// <summary>
    /// How a device is linked.
    /// </summary>
    public enum ConnectionType
    {
        Bluetooth,
        Wifi,
        /// <summary>
        /// WiFi and Comport are second names for Wifi (1) and Serial (2), so FakeConnection is 3.
        /// </summary>
        WiFi = Wifi,
        Serial,
        Comport = Serial,
        FakeConnection,
    }

    public enum ConnectionStatuses
    {
        Disconnected,
        Connecting,
        Connected,
        Attached,
        UP,
        DATA_AVAILABLE,
    }

    public enum InitializationStatus
    {
        Uninitialized,
        Initialized,
        /// <summary>
        /// INITIALIZED equals Initialized (1), so Connected is 2 and Error is 3.
        /// </summary>
        INITIALIZED = Initialized,
        Connected,
        Error,
    }

    public enum DeviceReadyStatus
    {
        NotReady,
        Ready,
        DeviceOff,
    }

    /// <summary>
    /// Which force figure of a force reading PLS keeps.
    /// </summary>
    public enum ForceMetric
    {
        Maximum,
        Minimum,
        Median,
    }
}
