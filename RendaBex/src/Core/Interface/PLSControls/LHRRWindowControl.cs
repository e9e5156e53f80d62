/*
 * Defines the left rear window entry; apart from its text and ToString label "LHRR Window
 * Control", it matches the left front entry, including the DoorControl.png pack Image.
 */
using System;
using System.Windows.Media.Imaging;

namespace RendaBex.Core.Interface.PLSControls
{
    public class LHRRWindowControl : PlsControls
    {
        
        public LHRRWindowControl()
        {
            Description = "for the left rear of hte car, displays the window measurement and the door measurement in one control";
            DisplayName = "Left Rear Window"; 
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorControl.png", UriKind.Absolute));
        }
        public override string ToString()
        {
            return "LHRR Window Control";
        }
    }
}
