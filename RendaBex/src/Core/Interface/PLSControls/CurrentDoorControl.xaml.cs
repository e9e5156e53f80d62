/*
 * Describes the current-door entry for the control picker. The constructor sets text and icon, and
 * ToString returns the label used as Name until a name is assigned.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class CurrentDoorControl : PlsControls
    {
        public CurrentDoorControl() : base()
        {
            Description = "Displays the active door and the tolerances for that door";
            DisplayName = "Current Door";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/CurrentDoorControl.png"));
        }

        public override string ToString()
        {
            return "Current Door Control";
        }
    }
}
