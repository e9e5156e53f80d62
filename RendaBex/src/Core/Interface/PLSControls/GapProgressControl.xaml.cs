/*
 * Registers the gap progress graphic in the catalogue. The constructor fills in the description,
 * display name and a dedicated icon, and ToString returns the label that Name uses until one is
 * assigned.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class GapProgressControl : PlsControls
    {
        public GapProgressControl () : base()
        {
            Description = "Graphic that displays the current models tolerance and warning values, and the measurements taken in the current sessions' values with the color of the points being that of the LED state on the device";
            DisplayName = "Gap Progress";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/GapProgressControl.png"));
        }

        public override string ToString()
        {
            return "Gap Progress Control";
        }

        
    }
}
