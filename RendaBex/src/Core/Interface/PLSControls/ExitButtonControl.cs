/*
 * Describes the exit button entry, enabling one extra setting whose prompt asks for the button
 * text and whose default is "Exit".
 */
namespace RendaBex.Core.Interface.PLSControls
{
    public class ExitButtonControl : PlsControls
    {
        public ExitButtonControl()
        {
            Description = "Button to close the software, must have if you are in borderless mode";
           DisplayName = "Exit Button";
            AddDes1 = "Button Text : ";
            Additional1 = "Exit";
            HasAdditional1 = true;
        }
        public override string ToString()
        {
            return "Exit Button Control";
        }
    }
}
