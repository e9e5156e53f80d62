/*
 * Registers the manual VIN entry with text only, so its icon remains the base warning bitmap.
 */
namespace RendaBex.Core.Interface.PLSControls
{
    public class ManualVinControl : PlsControls
    {
        public ManualVinControl() : base()
        {
            Description = "Allows the user to manually set a vin";
            DisplayName = "Manual Vin";
        }

        public override string ToString()
        {
            return "Manual Vin Control";
        }
    }
}
