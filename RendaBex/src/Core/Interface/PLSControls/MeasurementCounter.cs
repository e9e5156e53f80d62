/*
 * Describes the measurement counter entry with description and display name only; no Image or
 * extra settings are set, and ToString matches DisplayName.
 */
namespace RendaBex.Core.Interface.PLSControls
{
    public class MeasurementCounter : PlsControls
    {
        public MeasurementCounter()
        {
            Description = "Displays how many measurements have been taken in a session.  Also has ability to start a new session";
            DisplayName = "Measurement Counter";

        }
        public override string ToString()
        {
            return "Measurement Counter";
        }
    }
}
