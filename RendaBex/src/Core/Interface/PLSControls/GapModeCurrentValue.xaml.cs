/*
 * Describes the gap mode value display for the control picker. Unlike most entries, its ToString
 * returns the plain label "Gap Mode Current Value", and Name falls back to that label.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class GapModeCurrentValue: PlsControls
    {
        public GapModeCurrentValue() : base()
        {
            Description = "Mimics the display of an ezspeed in gap mode, show's the gap value, lowest closed, and highest unclosed values taken in the current session";
            DisplayName = "Gap Mode Current Value";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/GapModeCurrentValue.png"));
        }

        public override string ToString()
        {
            return "Gap Mode Current Value";
        }
    }
}
