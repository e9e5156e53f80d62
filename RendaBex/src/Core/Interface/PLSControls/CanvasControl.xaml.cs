/*
 * Defines the catalogue entry for the gap-measurement canvas. Description, DisplayName and Image
 * are set once in the constructor, and ToString supplies the default Name.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class CanvasControl : PlsControls
    {
        public CanvasControl() : base()
        {
            Description = "Unfinished number line control. A graphic control for visualizing gap measurements";
            DisplayName = "Canvas Control";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/CanvasControl.png"));

        }

        public override string ToString()
        {
            return "Canvas Control";
        }
    }
}
