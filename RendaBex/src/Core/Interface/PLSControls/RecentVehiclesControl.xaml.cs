/*
 * Registers the recent vehicles list in the catalogue. The constructor sets the text fields and a
 * dedicated icon, and each setter raises PropertyChanged before any listener can be attached.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class RecentVehiclesControl : PlsControls
    {
        public RecentVehiclesControl() : base()
        {
            Description = "Displays the 20 most recently scanned vins in a verticle list, can be clicked on to retrieve values";
            DisplayName = "Recent Vehicles";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/RecentVehiclesControl.png"));
        }

        public override string ToString()
        {
            return "Recent Vehicles Control";
        }
    }
}
