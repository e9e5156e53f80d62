/*
 * Defines the reset vehicle age button entry with a description and display name only, so it keeps
 * the base warning icon.
 */
namespace RendaBex.Core.Interface.PLSControls
{
    public class ResetVehicleAgeControl : PlsControls
    {
        public ResetVehicleAgeControl() :base()
        {
            Description = "Button used to reset age of current vehicle back to 0th age.";
            DisplayName = "Reset Vehicle Age";
        }

        public override string ToString()
        {
            return "Reset Vehicle Age Control";
        }
    }
}
