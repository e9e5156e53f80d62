/*
 * Right rear door entry for the control picker, set up like the other door entries with the shared
 * DoorControl icon and a door-specific description and display name.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class RHRRControl : PlsControls
    {
        /// <summary>
        /// Constructor For Right Rear Control
        /// Displays the lowest closed and highest gap values
        /// </summary>
        public RHRRControl () : base()
        {
            Description = "For the right rear door of the car, displays the lowest closed value or the gap value once it has been acheived.  If the customer has started a session on the door and taken a measurement at all";
            DisplayName = "Right Rear Door";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorControl.png"));
        }

        public override string ToString()
        {
            // Name returns this string whenever its stored value is null or empty.
            return "RHRR Control";
        }
    }
}
