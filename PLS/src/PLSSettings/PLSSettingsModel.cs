namespace PLS.PLSSettings
{
    /// <summary>
    /// Names of PLS settings in Settings.Data; the INSPECT SQL server is read by these names.
    /// </summary>
    public class PLSSettingsModel
    {
        public string sqlServerIP { get; set; }
        public string sqlServerPort { get; set; }
    }
}
