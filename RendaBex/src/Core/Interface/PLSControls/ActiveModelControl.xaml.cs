/*
 * Fills in the picker entry for the active model display. The constructor sets the inherited
 * description, display name and icon, which replaces the base warning bitmap.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class ActiveModelControl : PlsControls
    {
        public ActiveModelControl() : base()
        {
            Description = "Active Model Control - Shows the most recent scanned model's name.";
            DisplayName = "Active Model";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/ActiveModelControl.png"));
        }

        public override string ToString()
        {
            // Name also returns this text while no name is set.
            return "Active Model Control";
        }
    }
}
