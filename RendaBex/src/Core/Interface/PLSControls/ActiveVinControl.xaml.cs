/*
 * Sets up the picker entry for the active VIN display. The constructor overwrites the base
 * defaults, and ToString gives the text that Name falls back to.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class ActiveVinControl : PlsControls
    {
        public ActiveVinControl() : base()
        {
            Description = "Displays the most recently scanned vehicle's vin.";
            DisplayName = "Active Vin";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/ActiveVinControl.png"));
        }

        public override string ToString()
        {
            return "Active Vin Control";
        }
    }
}
