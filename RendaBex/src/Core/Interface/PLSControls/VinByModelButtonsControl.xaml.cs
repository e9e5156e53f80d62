/*
 * Model VIN buttons entry. The class has no access modifier, so it is internal to its assembly,
 * and its icon reuses the HistogramControl picture.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    class VinByModelButtonsControl : PlsControls
    {
        public VinByModelButtonsControl() : base()
        {
            Description = "Provides buttons of all available models that will create and set 1 random vin of that model";
            DisplayName = "Model Vin Buttons";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/HistogramControl.png"));
        }

        public override string ToString()
        {
            // Name returns this text while no name is set.
            return "Vin By Model Buttons Control";
        }
    }
}
