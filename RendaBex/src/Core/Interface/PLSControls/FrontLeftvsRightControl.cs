/*
 * Defines the front symmetry graph entry, setting its description, display name and a pack URI
 * Image; the class has no access modifier, so it is internal to its assembly.
 */
using System;
using System.Windows.Media.Imaging;

namespace RendaBex.Core.Interface.PLSControls
{
    class FrontLeftvsRightControl : PlsControls
    {
        public FrontLeftvsRightControl()
        {
            Description = "Displays the relationship between the left and right front doors";
            DisplayName = "Front Symmetry Graph"; 
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/FrontlVRControl.png", UriKind.Absolute));
        }

        public override string ToString()
        {
            return "Front Left vs Right Control";
        }
    }
}
