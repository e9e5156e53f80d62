using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class ServerConnectionIconControl: PlsControls
    {
        /// <summary>
        /// creates a new blank Server Connection Icon Control
        /// </summary>
        public ServerConnectionIconControl():base()
        {
            Description = "Button that displays current status of your server.  Can be used to export data.";
            DisplayName = "Server Icon Button";
            // The preview shares SettingsButtonControl.png with the settings button entry.
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/SettingsButtonControl.png"));
        }
        /// <summary>
        /// returns a string representation of the Server Connection Icon Control
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // This text becomes the Name of any instance whose Name was left null or empty.
            return "Server Connection Icon Control";
        }
    }
}
