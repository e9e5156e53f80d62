/*
 * Describes the automation start and stop buttons as a selectable PLS control, with a fixed
 * description, display name and ToString label.
 */
namespace RendaBex.Core.Interface.PLSControls
{
    public class AutomationControl : PlsControls
    {
        public AutomationControl()
        {
            Description = "A set of buttons to start and stop a fully automated pls session.";
            DisplayName = "Automation Buttons";
        }
        public override string ToString()
        {
            return "Automation Control";
        }
    }
}
