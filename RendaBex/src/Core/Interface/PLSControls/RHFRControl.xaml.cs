/*
 * Describes the right front door entry. The constructor sets the text and the shared DoorControl
 * picture, and ToString gives "RHFR Control" as Name when none is stored.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class RHFRControl : PlsControls
    {
        /// <summary>
        /// Constructor For Right Front Control
        /// Displays the lowest closed and highest gap values
        /// </summary>
        public RHFRControl () : base()
        {
            Description = "For the right front door of the car, displays the lowest closed value or the gap value once it has been acheived. If the customer has started a session on the door and taken a measurement at all";
            DisplayName = "Right Front Door";
            // Assigning Image replaces the warning bitmap that the base field initializer loaded
            // before this constructor body ran.
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorControl.png"));        
        }

        public override string ToString()
        {
            return "RHFR Control";
        }
    }
}
