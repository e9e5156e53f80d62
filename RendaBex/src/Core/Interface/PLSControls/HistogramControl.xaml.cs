/*
 * Sets up the histogram chart entry for the picker. Only the description, display name and icon
 * are set, so Attributes stays empty and HasAdditional1 and HasAdditional2 stay false.
 */
using System;
using System.Drawing;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class HistogramControl : PlsControls
    {
        public HistogramControl() : base()
        {
            Description = "Creates a histogram based on parameters set by the user.  It will group up and show where all measured vehicles fall on the tolerance scale.";
            DisplayName = "Histogram Chart";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/HistogramControl.png"));
        }

        public override string ToString()
        {
            return "Histogram Control";
        }
    }
}
