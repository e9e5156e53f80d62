using System;
using System.IO.Ports;
using System.Linq;
using System.Management;

namespace RendaBex.Model
{
    public class ComPortManager
    {
        public ComPortManager(string name)
        {
            PortName = name;
            SetDeviceName();
        }
        public string PortName { get; set; }
        public string DeviceName { get; set; }

        public void SetDeviceName()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM WIN32_SerialPort"))
            {
                var portnames = SerialPort.GetPortNames();
                // Materialized while the searcher is still open.
                var ports = searcher.Get().Cast<ManagementBaseObject>().ToList();
                // Only ports reported both by the OS and by WMI with a matching DeviceID are
                // considered; the caption of this port becomes the device name.
                var names = (from n in portnames
                             join p in ports on n equals p["DeviceID"].ToString()
                             where n == PortName
                             select p["Caption"]?.ToString()).ToList();

                DeviceName = names.FirstOrDefault();
            }
        }
        public override string ToString()
        {
            return PortName + " - " + DeviceName;
        }
    }
}
