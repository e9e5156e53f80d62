/*
 * Defines the model based door graph entry for a stacked bar chart of measurements against
 * tolerance; it sets description, display name and a pack URI Image, and ToString matches
 * DisplayName.
 */
using System;
using System.Windows.Media.Imaging;

namespace RendaBex.Core.Interface.PLSControls
{
    public class ModelBasedDoorGraph : PlsControls
    {
        public ModelBasedDoorGraph()
        {
            Description = "Stacked bar chart that displays the percentage of the current model's location measurements relative to tolerance";
            DisplayName = "Model Based Door Graph";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/ModelBasedDoorGraph.png", UriKind.Absolute));
        }
        public override string ToString()
        {
            return "Model Based Door Graph";
        }
    }
}
