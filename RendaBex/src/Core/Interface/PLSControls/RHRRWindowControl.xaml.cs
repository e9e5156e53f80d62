/*
 * Right rear window entry. It shares the DoorControl picture, so in the list it differs from the
 * door entries only by its texts, and ToString supplies the fallback Name.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class RHRRWindowControl : PlsControls
    {
        public RHRRWindowControl() : base()
        {
            Description = "For the right rear of the car, displays both window and door in one control";
            DisplayName = "Right Rear Window";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorControl.png"));
        }

        public override string ToString()
        {
            return "RHRR Window Control";
        }
    }
}
