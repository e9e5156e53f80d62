// Stand-in: the link to a measuring device. The devices are hosts reached over Bluetooth, Wi-Fi or
// a serial port, which this build has no link to: a search finds none, no device answers and no
// message reaches one. A device of ConnectionType.FakeConnection is simulated: it is always
// there and takes every message. Connect keeps the state of each device itself.
using System.Collections.Generic;
using System.Linq;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;

namespace CalvoMex.EZAnything.Communication
{
    public class MessagingService
    {
        public ConnectionType ConnectionType { get; }

        public MessagingService(ConnectionType connectionType)
        {
            ConnectionType = connectionType;
        }

        /// <summary>
        /// Whether the device answers on its link.
        /// </summary>
        public bool IsOpen => ConnectionType == ConnectionType.FakeConnection;

        /// <summary>
        /// Sends a command (with its value) to the device; false when it did not reach it.
        /// </summary>
        public bool Send(string command, object value = null) => IsOpen;

        /// <summary>
        /// The devices that answer a search over the given kind of link.
        /// </summary>
        public static IEnumerable<EZDevice> Search(ConnectionType connectionType) => Enumerable.Empty<EZDevice>();
    }
}
