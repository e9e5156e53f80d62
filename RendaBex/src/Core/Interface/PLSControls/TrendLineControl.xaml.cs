/*
 * Trend line entry for the picker. The window trend entry also uses the TrendLineControl picture,
 * so the two share an icon and differ only in their texts.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class TrendLineControl : PlsControls
    {
        public TrendLineControl() : base()
        {
            Description = "Shows the trend values on the line";
            DisplayName = "Trend Line";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/TrendLineControl.png"));
        }

        public override string ToString()
        {
            return "Trend Line Control";
        }
    }
}
