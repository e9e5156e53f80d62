/*
 * Vehicle overview entry for the control picker. The description, display name and a dedicated
 * icon are set once, and ToString supplies the text that Name returns when no name is set.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class VehicleViewControl : PlsControls
    {
        public VehicleViewControl() : base()
        {
            Description = "Shows a complete overview of chosen vehicle";
            DisplayName = "Vehicle View";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/VehicleViewControl.png"));
        }

        public override string ToString()
        {
            return "Vehicle View Control";
        }
    }
}
