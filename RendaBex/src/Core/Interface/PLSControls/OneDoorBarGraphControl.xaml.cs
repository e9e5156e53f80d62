/*
 * Sets nothing beyond the base defaults: a null description and display name, the warning icon,
 * and the ToString text as Name.
 */
using System.Windows.Controls;
namespace RendaBex.Core.Interface.PLSControls
{
    public class OneDoorBarGraphControl : PlsControls
    {
        public OneDoorBarGraphControl() : base()
        {
        }

        public override string ToString()
        {
            return "One Door Bar Graph Control";
        }
    }
}
