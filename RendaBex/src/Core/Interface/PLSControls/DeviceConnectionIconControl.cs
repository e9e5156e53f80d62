/*
 * Defines the device status button entry: the constructor sets the inherited Description and
 * DisplayName and loads its Image from an absolute WPF pack URI naming an application resource;
 * ToString returns a fixed label.
 */
using System;
using System.Windows.Media.Imaging;

namespace RendaBex.Core.Interface.PLSControls
{
    public class DeviceConnectionIconControl : PlsControls
    {
        public DeviceConnectionIconControl()
        {
            Description = "Button that displays current status of your device.  Can be used to manage connections.";
            DisplayName = "Device Icon Button"; 
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/SettingsButtonControl.png", UriKind.Absolute));
        }
        public override string ToString()
        {
            return "Device Connection Icon Control";
        }
    }
}
