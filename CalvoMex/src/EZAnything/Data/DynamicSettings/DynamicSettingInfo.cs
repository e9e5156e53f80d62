namespace CalvoMex.EZAnything.Data.DynamicSettings
{
    public class DynamicSettingInfo
    {
        /// <summary>
        /// The number of a device setting. The numbers are the device's own: the profile readers
        /// map 50, 51, 102, 103, 104, 2, 1, 116, 600 and 609 to the names below, and PLS reads
        /// 84/85 (upper tolerance enabled/value) and 105/106 (lower) by number.
        /// </summary>
        public enum Key : ushort
        {
            WindowRadius = 1,
            DoorRadius = 2,
            ClosingSpeed = 50,
            WindowDisplacement = 51,
            DoorAngle = 102,
            Hingetip = 103,
            Friction = 104,
            Spring = 116,
            Energy = 600,
            Push = 609,
            window_Nominals = 700,
            MeasurementMessageMode = 701,
        }
    }
}
