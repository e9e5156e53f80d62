/*
 * Defines the device emulation entry, which sets the inherited Description and DisplayName and
 * loads its Image from a pack URI resource; ToString returns the same text as DisplayName.
 */
using System;
using System.Windows.Media.Imaging;

namespace RendaBex.Core.Interface.PLSControls
{
    public class DeviceEmulationControl : PlsControls
    {
        public DeviceEmulationControl()
        {
            Description = "Emulation for sending commands and measurements to the software";
           DisplayName = "Device Emulation Control";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/ActiveVinControl.png", UriKind.Absolute));
        }
        public override string ToString()
        {
            return "Device Emulation Control";
        }
    }
}
