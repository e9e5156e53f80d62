/*
 * Defines the hood window entry; it loads the same DoorControl.png pack resource as the left front
 * and left rear window entries, so all three share one Image source.
 */
using System;
using System.Windows.Media.Imaging;

namespace RendaBex.Core.Interface.PLSControls
{
    public class HoodWindowControl : PlsControls
    {
       
        public HoodWindowControl()
        {
            Description = "For the hood of the car, displays the measurements of the window and door in one control";
           DisplayName = "Hood Window";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorControl.png", UriKind.Absolute));
        }
        public override string ToString()
        {
            return "Hood Window Control";
        }
    }
}
