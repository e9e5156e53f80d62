/*
 * Defines the chart window button entry. It fills in a prompt and a default value for the first
 * additional attribute but leaves HasAdditional1 false.
 */
namespace RendaBex.Core.Interface.PLSControls
{
    public class PopupChartsButtonControl : PlsControls
    {
        public PopupChartsButtonControl() : base()
        {
            Description = "Brings up a new predefined window of charts";
            DisplayName = "Graph UI Button";
            HasAdditional1 = false;
            AddDes1 = "Enter name for graph UI Button : ";
            Additional1 = "Graph Window";
        }

        public override string ToString()
        {
            // Name returns this text until one is assigned.
            return "Popup Charts Button Control";
        }
    }
}
