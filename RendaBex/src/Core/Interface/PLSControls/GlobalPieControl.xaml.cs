/*
 * Defines the all-models pie chart entry, which, unlike the other entries, seeds the Attributes
 * collection with a configurable value.
 */
using System;
using System.Drawing;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class GlobalPieControl : PlsControls
    {
        public GlobalPieControl() : base()
        {
            Description = "Displays the pass and fail rate of all models in a pie chart";
            DisplayName = "Global Pie";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/GlobalPieControl.png"));
            // The arguments are name, value, maximum and minimum, so Value is "0" within "0" to
            // "10000". All of them are strings, not numbers.
            Attributes.Add(new ControllerAttributes("Number Of Cars", "0", "10000", "0"));
        }

        public override string ToString()
        {
            return "Global Pie Control";
        }
    }
}
