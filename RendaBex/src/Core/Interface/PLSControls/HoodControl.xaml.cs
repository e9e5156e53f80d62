/*
 * Catalogue entry for the hood reading. It shares the DoorControl picture with the door, trunk and
 * window entries, so those entries look alike in the list and differ only in their text.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class HoodControl : PlsControls
    {
        public HoodControl() : base()
        {
            Description = "For the hood of the car, Displays the lowest closed value or the gap value once it has been acheived. If the customer has started a session on the door and taken a measurement at all";
            DisplayName = "Hood";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorControl.png"));
        }

        public override string ToString()
        {
            return "Hood Control";
        }
    }
}
