using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace CalvoMex
{
    /// <summary>
    /// Tells when serial ports come or go (a scanner or a device plugged in or out). It watches
    /// from its first use on, comparing the port names of the machine once a second.
    /// </summary>
    public static class SerialPortService
    {
        public enum EventType
        {
            Insertion,
            Removal
        }

        public class PortsChangedArgs : EventArgs
        {
            public EventType EventType { get; }
            /// <summary>
            /// The ports that came or went.
            /// </summary>
            public string[] SerialPorts { get; }

            public PortsChangedArgs(EventType eventType, string[] serialPorts)
            {
                EventType = eventType;
                SerialPorts = serialPorts;
            }
        }

        public static event EventHandler<PortsChangedArgs> PortsChanged;

        private static string[] _serialPorts = SerialPort.GetPortNames();
        private static readonly Timer _portsTimer = new Timer(CheckPorts, null, 1000, 1000);

        private static void CheckPorts(object state)
        {
            string[] serialPorts = SerialPort.GetPortNames();
            string[] added = serialPorts.Except(_serialPorts).ToArray();
            string[] removed = _serialPorts.Except(serialPorts).ToArray();
            _serialPorts = serialPorts;
            if (added.Length > 0)
            {
                PortsChanged?.Invoke(null, new PortsChangedArgs(EventType.Insertion, added));
            }
            if (removed.Length > 0)
            {
                PortsChanged?.Invoke(null, new PortsChangedArgs(EventType.Removal, removed));
            }
        }
    }
}
