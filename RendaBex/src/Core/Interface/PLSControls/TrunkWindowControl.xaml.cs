/*
 * Trunk window entry that reuses the DoorControl picture. It matches the trunk and door entries
 * visually and differs only in its description, display name and ToString text.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class TrunkWindowControl : PlsControls
    {
        public TrunkWindowControl() : base()
        {
            Description = "For the trunk of the car, displays the window and door measurements in one control";
            DisplayName = "Trunk Window";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorControl.png"));
        }

        public override string ToString()
        {
            return "Trunk Window Control";
        }
    }
}
