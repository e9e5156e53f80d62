/*
 * Supplies the catalogue entry for the date and time display. The constructor sets the descriptive
 * text and replaces the base warning icon with this entry's own picture.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class CurrentDateTimeControl : PlsControls
    {
        public CurrentDateTimeControl() : base()
        {
            Description = "Displays the current date and time";
            DisplayName = "Current Date Time";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/CurrentDateTimeControl.png"));
        }

        public override string ToString()
        {
            return "Current Date Time Control";
        }
    }
}
