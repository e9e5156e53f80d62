namespace CalvoMex.EZAnything.Data.DynamicSettings
{
    /// <summary>
    /// One device setting: its number, its current value and the device's default.
    /// </summary>
    public class DynamicSetting
    {
        public DynamicSettingInfo.Key UniqueKey { get; set; }

        public object Value { get; set; }

        public object Default { get; set; }
    }
}
