/*
 * Registers the connection icon in the control catalogue by setting the inherited text and icon.
 * Each assignment raises PropertyChanged, but no handler can be attached yet inside the
 * constructor.
 */
using System;
using System.Windows.Media.Imaging;
namespace RendaBex.Core.Interface.PLSControls
{
    public class ConnectionIconControl : PlsControls
    {
        public ConnectionIconControl() : base()
        {
            Description = "Updates the connection state of the device and any local server.";
            DisplayName = "Connection Icon";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/ConnectioniconControl.png"));
            
        }

        public override string ToString()
        {
            return "Connection Icon Control";
        }

        
    }
}
