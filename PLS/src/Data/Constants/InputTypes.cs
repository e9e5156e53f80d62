namespace PLS.Data.Constants
{
    /// <summary>
    /// Names of the inputs listed in Settings.Data ("Input...=Barcode") that MainViewModel.Inputs holds.
    /// </summary>
    public static class InputTypes
    {
        public const string BARCODE = "Barcode";
    }
}
