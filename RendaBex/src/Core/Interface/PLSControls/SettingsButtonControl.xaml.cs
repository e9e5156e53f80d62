/*
 * Settings button entry that also exposes a first additional attribute. Its prompt asks for the
 * button text, and its value starts as "Settings".
 */
using System;
using System.Windows.Media.Imaging;

namespace RendaBex.Core.Interface.PLSControls
{
    public class SettingsButtonControl : PlsControls
    {
        public SettingsButtonControl() : base()
        {
            Description = "Gives you a button you can push to open the settings menu.";
            DisplayName = "Settings Button";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/SettingsButtonControl.png"));
            AddDes1 = "Button text for viewing settings button : ";
            Additional1 = "Settings";
            // The flag is set last, after the prompt and value are filled in.
            HasAdditional1 = true;
        }

        public override string ToString()
        {
            return "Settings Button Control";
        }
    }
}
