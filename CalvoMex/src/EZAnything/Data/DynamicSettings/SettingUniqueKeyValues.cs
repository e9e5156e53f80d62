namespace CalvoMex.EZAnything.Data.DynamicSettings
{
    /// <summary>
    /// The settings PLS applies to a model's door, by setting number (a DynamicSettingInfo.Key):
    /// the radii and the perimeter tolerance values carry the numbers the device uses for them;
    /// the others have numbers of their own.
    /// </summary>
    public enum SettingUniqueKeyValues : ushort
    {
        WindowRadius = (ushort)DynamicSettingInfo.Key.WindowRadius,
        Radius = (ushort)DynamicSettingInfo.Key.DoorRadius,
        UpperPerimeterTolerance = 85,
        LowerPerimeterTolerance = 106,
        UpperWarning = 710,
        LowerWarning,
        DeviceSpeedUnits,
        DevicePositionUnits,
        WindowEnabled,
    }
}
