/*
 * Tests a ControlStation that connects out to the test's listener. After its SYNR is acknowledged,
 * the station takes an MFTV telegram, confirms it with an EFTV carrying the same fields and only
 * then acknowledges the MFTV, before reporting the vehicle.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using DRANERO;
using Xunit;

namespace PLS.Tests.Dranero
{
    public class ControlStationTests
    {
        [Fact]
        public void VehiclePassedIsConfirmedWithEftvAndReported()
        {
            var reports = new BlockingCollection<(string Build, DateTime When, string Checkpoint)>();
            var listener = Peer.Listen(out var port);
            using (var station = new ControlStation(new Bradeto.CheckpointNumber(42), IPAddress.Loopback, port))
            {
                station.VehicleReported = (build, when, checkpoint) => reports.Add((build, when, checkpoint));
                using (var peer = Peer.Accept(listener))
                {
                    Assert.Equal("000000020IRSSYNR0000", peer.Read());
                    peer.Send("Q00000000IRSSYNR");
                    var fields = "FP000042" + "IT" + "PNR".PadRight(12) + "IW" + "12345678".PadRight(48) + "DA2024-01-02" + "ZT03:04:05";
                    // 110 is the whole telegram: 16 characters of header, ISR-style tag and type,
                    // plus 94 of fields (8 + 14 + 50 + 12 + 10).
                    peer.Send("000100110NSRMFTV" + fields);

                    Assert.Equal("000100110ARSEFTV" + fields, peer.Read());
                    peer.Send("Q00000001ARSEFTV");
                    Assert.Equal("Q00000001NSRMFTV", peer.Read());
                }
                // The build arrives without the padding of its 48-wide IW field, and the
                // checkpoint as FP's six digits.
                Assert.True(reports.TryTake(out var report, 5000));
                Assert.Equal(("12345678", new DateTime(2024, 1, 2, 3, 4, 5), "000042"), report);
            }
            listener.Stop();
        }
    }
}
