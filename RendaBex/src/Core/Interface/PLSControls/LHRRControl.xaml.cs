/*
 * Left rear door entry for the picker, built like the other door entries. It has the shared
 * DoorControl icon, a door-specific description and display name, and "LHRR Control" from ToString
 * as the fallback Name.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class LHRRControl : PlsControls
    {
        public LHRRControl () : base()
        {
            Description = "For the left rear door of the car, displays the lowst closed value or the gap value once it has been acheived.  If the customer has started a session on the door and taken a measurement at all";
            DisplayName = "Left Rear Door";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorControl.png"));
        }

        public override string ToString ()
        {
            return "LHRR Control";
        }
    }
}
