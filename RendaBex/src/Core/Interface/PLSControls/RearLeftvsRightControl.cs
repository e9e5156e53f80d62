/*
 * Defines the rear symmetry graph entry, the rear counterpart of the front one: internal by
 * default, with description, display name and a RearLVRControl.png pack Image.
 */
using System;
using System.Windows.Media.Imaging;

namespace RendaBex.Core.Interface.PLSControls
{
    class RearLeftvsRightControl : PlsControls
    {
        public RearLeftvsRightControl()
        {
            Description = "Displays the relationship between the left and right rear doors";
            DisplayName = "Rear Symmetry Graph";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/RearLVRControl.png", UriKind.Absolute));
           
        }
        public override string ToString()
        {
            return "Rear Left vs Right Control";
        }
    }
}
