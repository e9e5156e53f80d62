namespace CalvoMex.EZAnything.Data.Errors.BatteryWarning.Info
{
    /// <summary>
    /// The charge left, in percent.
    /// </summary>
    public class Level
    {
        public int BatteryPercent { get; }

        public Level(int batteryPercent)
        {
            BatteryPercent = batteryPercent;
        }
    }
}
