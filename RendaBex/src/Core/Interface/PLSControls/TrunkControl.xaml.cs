/*
 * Trunk entry, set up like the door entries: the shared DoorControl picture, a trunk-specific
 * description and display name, and "Trunk Control" from ToString, which Name returns until a name
 * is assigned.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class TrunkControl : PlsControls
    {
        public TrunkControl() : base()
        {
            Description = "For the trunk of the car, displays the lowest closed value or the gap value once it has been acheived.  If the customer has started a session on the door and taken a measurement at all";
            DisplayName = "Trunk";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorControl.png"));
        }

        public override string ToString()
        {
            return "Trunk Control";
        }
    }
}
