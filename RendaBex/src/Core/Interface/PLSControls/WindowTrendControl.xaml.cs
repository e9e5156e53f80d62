/*
 * Window trend entry. It loads the same TrendLineControl picture as the trend line entry and
 * differs from it in its description, display name and ToString text.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class WindowTrendControl : PlsControls
    {
        public WindowTrendControl() : base()
        {
            Description = "Shows the window trend values on the line";
            DisplayName = "Window Trend Line";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/TrendLineControl.png")); 
        }

        public override string ToString()
        {
            return "Window Trend Control";
        }
    }
}
