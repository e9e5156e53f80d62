/*
 * Tests a Rensaren against the test acting as the PLC, which listens on loopback and exchanges
 * length-prefixed name:value tag frames through Peer. Each test first reads the 17 tags written on
 * connecting. PpState 1 after the request tags queues a Start built from them, and SendResult
 * writes result tags up to PlcComplete 1. PpState dropping straight back to 0 queues an Abandon
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using DRANERO;
using Xunit;

namespace PLS.Tests.Dranero
{
    public class RensarenTests
    {
        [Fact]
        public void PlcCycleGivesStartRequestAndCompletedResult()
        {
            var listener = Peer.Listen(out var port);
            using (var received = new ManualResetEventSlim())
            using (var rensaren = new Rensaren(IPAddress.Loopback, port))
            using (var plc = Peer.Accept(listener))
            {
                // Subscribed before the PLC writes any request tag, so the signal can't be missed.
                rensaren.RequestReceived += (sender, args) => received.Set();
                var tags = new Dictionary<string, byte[]>();
                for (var i = 0; i < 17; i++)
                {
                    var (name, value) = plc.ReadTag();
                    tags[name] = value;
                }
                Assert.Contains("PpSerialNumber", tags.Keys);
                Assert.Contains("Error", tags.Keys);

                // PpState is written last, after the tags the Start is built from; PpRequestID
                // goes without a NUL.
                plc.SendTag("PpSerialNumber", System.Text.Encoding.ASCII.GetBytes("WDD1234567890ABCD"));
                plc.SendTag("PpPset", System.Text.Encoding.ASCII.GetBytes("7"));
                plc.SendTag("PpRequestID", System.Text.Encoding.ASCII.GetBytes("R1"));
                plc.SendTag("PpState", new byte[] { 1 });

                Assert.True(received.Wait(TimeSpan.FromSeconds(10)));
                Assert.True(rensaren.TryGetRequest(out var request));
                var start = Assert.IsType<Rensaren.Start>(request);
                Assert.Equal("WDD1234567890ABCD", start.VIN);
                Assert.Equal("7", start.Cycle);

                rensaren.SendResult(new Rensaren.Completed { Type = "Door", IsPass = true, Value = 1.5, LowerTolerance = 1, UpperTolerance = 2, Unit = "J" });
                var written = new Dictionary<string, byte[]>();
                // Each name keeps its last value, and tags written after PlcComplete 1 are never
                // read, so the asserted tags must come before it.
                while (true)
                {
                    var (name, value) = plc.ReadTag();
                    written[name] = value;
                    if (name == "PlcComplete" && value[0] == 1)
                        break;
                }
                // A passing result gives 2 as a 32-bit integer and the value comes as an 8-byte
                // double. The request id returns with a trailing NUL, and PpState is reset to 0.
                Assert.Equal(2, BitConverter.ToInt32(written["PlcOverallResult"], 0));
                Assert.Equal(1.5, BitConverter.ToDouble(written["PlcValue"], 0));
                Assert.Equal("R1\0", System.Text.Encoding.ASCII.GetString(written["PpRequestID"]));
                Assert.Equal(0, written["PpState"][0]);
            }
            listener.Stop();
        }

        [Fact]
        public void CycleCancelledWithinTheStartDelayLeavesTheAbandon()
        {
            var listener = Peer.Listen(out var port);
            using (var rensaren = new Rensaren(IPAddress.Loopback, port))
            using (var plc = Peer.Accept(listener))
            {
                for (var i = 0; i < 17; i++)
                    plc.ReadTag();
                plc.SendTag("PpState", new byte[] { 1 });
                plc.SendTag("PpState", new byte[] { 0 });

                // After the 2 s wait, the request taken is an Abandon rather than a Start.
                Thread.Sleep(TimeSpan.FromSeconds(2));
                Assert.True(rensaren.TryGetRequest(out var request));
                Assert.IsType<Rensaren.Abandon>(request);
            }
            listener.Stop();
        }
    }
}
