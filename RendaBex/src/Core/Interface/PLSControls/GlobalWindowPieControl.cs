/*
 * Defines the global window pie entry: description, display name and a pack URI Image, plus one
 * ControllerAttributes entry named "Number Of Windows" added to the inherited Attributes
 * collection with three string arguments.
 */
using System;
using System.Windows.Media.Imaging;

namespace RendaBex.Core.Interface.PLSControls
{
    public class GlobalWindowPieControl : PlsControls
    {
        public GlobalWindowPieControl()
        {
            Description = "Displays the pass and fail rate of all windows in a pie chart";
            DisplayName = "Global Window Pie";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/GlobalPieControl.png", UriKind.Absolute));
            Attributes.Add(new ControllerAttributes("Number Of Windows", "0", "10000", "0"));
        }
        public override string ToString()
        {
            return "Global Window Pie Control";
        }
    }
}
