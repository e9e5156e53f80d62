/*
 * Vehicle complete button entry that sets its own icon and a first additional attribute. The
 * attribute's prompt asks for the button text, which defaults to "Vehicle Complete".
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class VehicleCompleteControl : PlsControls
    {
        public VehicleCompleteControl() : base()
        {
            Description = "Displays the vehicle image for a control for the current model, or a default vehicle image";
            DisplayName = "Vehicle Complete Button";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/VehicleCompleteControl.png"));
            AddDes1 = "Complete button text : ";
            Additional1 = "Vehicle Complete";
            // Marks the first additional attribute as present, unlike entries that leave this flag
            // false.
            HasAdditional1 = true;
        }

        public override string ToString()
        {
            return "Vehicle Complete Control";
        }
    }
}
