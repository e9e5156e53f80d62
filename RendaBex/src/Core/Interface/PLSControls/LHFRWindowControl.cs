/*
 * Defines the left front window entry, described as working with the speed pod; it sets
 * description, display name and a DoorControl.png Image, and ToString returns "LHFR Window
 * Control".
 */
using System;
using System.Windows.Media.Imaging;

namespace RendaBex.Core.Interface.PLSControls
{
    public class LHFRWindowControl : PlsControls
    {
        
        public LHFRWindowControl() 
        {
            Description = "Used with speed pod to display both the window and the door measurements in one operation";
            DisplayName = "Left Front Window";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorControl.png", UriKind.Absolute));
        }

        public override string ToString()
        {
            return "LHFR Window Control";
        }
    }
}
