/*
 * Right front window entry. It uses the same DoorControl picture as the right front door entry and
 * differs from it only in its texts; ToString gives the fallback Name.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class RHFRWindowControl : PlsControls
    {
        public RHFRWindowControl() : base()
        {
            Description = "For the right front of the car, displays both the window and door measurement on one control ";
            DisplayName = "Right Front Window";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorControl.png"));
        }

        public override string ToString()
        {
            return "RHFR Window Control";
        }
    }
}
