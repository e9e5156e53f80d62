/*
 * Describes the left front door entry, which reuses the shared DoorControl picture. DisplayName
 * reads "Left Front Door", while ToString returns "LHFR Control", the text Name yields until a
 * name is set.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class LHFRControl: PlsControls
    {
        public LHFRControl () : base()
        {
            Description = "For the left front of the car, displays the lowest closed value or the gap value once ihas been acheived. If the customer has started a session on the door and taken a measurement at all";
            DisplayName = "Left Front Door";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorControl.png"));
        }

        public override string ToString()
        {
            return "LHFR Control";
        }
    }
}
