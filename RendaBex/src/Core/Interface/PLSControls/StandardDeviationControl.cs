/*
 * Catalogue entry for the standard deviation display, set with text only. Its icon is the base
 * warning bitmap, and its Attributes list stays empty.
 */
namespace RendaBex.Core.Interface.PLSControls
{
    public class StandardDeviationControl : PlsControls
    {
        public StandardDeviationControl() : base()
        {
            Description = "Unfinished control for displaying the standard deviation of gap values. very unfinished";
            DisplayName = "Standard Deviation";
        }

        public override string ToString()
        {
            return "Standard Deviation Control";
        }
    }
}
