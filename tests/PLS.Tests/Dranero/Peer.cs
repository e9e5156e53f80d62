using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PLS.Tests.Dranero
{
    /// <summary>
    /// The test's own side of a plant link on 127.0.0.1: reads and writes NUL-terminated Integra
    /// frames, or the length-prefixed tag frames of the Rensaren PLC.
    /// </summary>
    sealed class Peer : IDisposable
    {
        readonly TcpClient client;
        readonly NetworkStream stream;

        /// <summary>
        /// The wire formats follow the culture (time separator, decimal point): pinned for every thread.
        /// </summary>
        static Peer()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        Peer(TcpClient client)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.stream.ReadTimeout = 15000;
        }

        public static TcpListener Listen(out int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            return listener;
        }

        public static int FreePort()
        {
            Listen(out var port).Stop();
            return port;
        }

        /// <summary>Connects to a side that listens, retrying until it does.</summary>
        public static Peer Connect(int port)
        {
            for (var attempt = 0; ; attempt++)
            {
                var client = new TcpClient();
                try
                {
                    client.Connect(IPAddress.Loopback, port);
                    return new Peer(client);
                }
                catch (SocketException) when (attempt < 100)
                {
                    client.Close();
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>Waits for the side under test to connect to the listener.</summary>
        public static Peer Accept(TcpListener listener)
        {
            var accept = listener.AcceptTcpClientAsync();
            if (!accept.Wait(TimeSpan.FromSeconds(15)))
                throw new TimeoutException("Nothing connected.");
            return new Peer(accept.Result);
        }

        public void Send(string frame)
        {
            var bytes = Encoding.ASCII.GetBytes(frame + "\0");
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Writes part of a frame, with no terminator.</summary>
        public void Write(string part)
        {
            var bytes = Encoding.ASCII.GetBytes(part);
            stream.Write(bytes, 0, bytes.Length);
        }

        public string Read()
        {
            var bytes = new List<byte>();
            for (int b; (b = stream.ReadByte()) != 0;)
            {
                if (b < 0)
                    throw new EndOfStreamException(Encoding.ASCII.GetString(bytes.ToArray()));
                bytes.Add((byte)b);
            }
            return Encoding.ASCII.GetString(bytes.ToArray());
        }

        public void SendTag(string name, byte[] value)
        {
            var frame = new List<byte>();
            var text = Encoding.ASCII.GetBytes(name + ":");
            frame.AddRange(BitConverter.GetBytes((short)(text.Length + value.Length)));
            frame.AddRange(text);
            frame.AddRange(value);
            stream.Write(frame.ToArray(), 0, frame.Count);
        }

        /// <summary>One tag frame: its name and the bytes of its value.</summary>
        public (string Name, byte[] Value) ReadTag()
        {
            var reader = new BinaryReader(stream, Encoding.ASCII, leaveOpen: true);
            var data = reader.ReadBytes(reader.ReadInt16());
            var colon = Array.IndexOf(data, (byte)':');
            var value = new byte[data.Length - colon - 1];
            Array.Copy(data, colon + 1, value, 0, value.Length);
            return (Encoding.ASCII.GetString(data, 0, colon), value);
        }

        public void Dispose() => client.Close();
    }
}
