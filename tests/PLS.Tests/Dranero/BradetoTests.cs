/*
 * Drives a Bradeto over loopback, with the test as the Integra peer that connects to Integra.PORT.
 * The test opens the session, then takes a vehicle-results telegram and checks its fixed-width
 * fields. It then answers an assembly-data request and checks the parsed reply. Each data telegram
 * is acknowledged by the other side with a Q frame that echoes its counter and type.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using DRANERO;
using Xunit;

namespace PLS.Tests.Dranero
{
    public class BradetoTests
    {
        [Fact]
        public void LineSystemGetsResultsAndAnswersAssemblyData()
        {
            using (var bradeto = new Bradeto(new Bradeto.CheckpointNumber(42)))
            using (var peer = Peer.Connect(Integra.PORT))
            {
                // Same handshake as IntegraTests.StartSession: the test sends SYNR, the Bradeto
                // answers with SYNS 'N', and the test confirms with SYNS 'A'; sync frames carry
                // counter 0000.
                peer.Send("000000020IRSSYNR0000");
                Assert.Equal("Q00000000IRSSYNR", peer.Read());
                Assert.Equal("000000020NSRSYNS0000", peer.Read());
                peer.Send("Q00000000NSRSYNS");
                peer.Send("000000020ARSSYNS0000");
                Assert.Equal("Q00000000ARSSYNS", peer.Read());

                var when = new DateTime(2024, 1, 2, 3, 4, 5);
                // A station whose culture writes "1,23" and "03.04.05" sends the wire's "1.23" and "03:04:05".
                CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
                bradeto.Send(new Bradeto.VehicleResults
                {
                    ProductionNumber = new Bradeto.ProductionNumber(12345678),
                    FrontLeft = new Bradeto.Measurement { IsPass = true, DateTime = when, ClosingSpeed = 1.234 },
                    RearRight = new Bradeto.Measurement { IsPass = false, DateTime = when, ClosingSpeed = 2 },
                });
                // CurrentCulture is per thread, and restoring it keeps fi-FI from reaching the
                // rest of this test.
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                // Builds one door's group with every field padded to a fixed width: FrontLeft
                // becomes DCE_1L with IO for a pass, RearRight becomes DCE_2R with NIO, and speeds
                // 1.234 and 2 are written as 1.23 and 2.00.
                string Group(string door, string verdict, string speed) =>
                    "QI" + door.PadRight(24) + "QA" + verdict.PadRight(4) + "FE0000QS00US00000000DA2024-01-02ZT03:04:05AP01PITAPW" + speed.PadRight(12);
                // The Bradeto's first data telegram is counted 0001 and checkpoint 42 is written
                // as FP000042; only the two doors that were set produce groups.
                Assert.Equal("000100296ISRMQDVFP000042IT" + "PNR".PadRight(12) + "IW" + "12345678".PadRight(48) + "TLJ TN01AASDAW02"
                    + Group("DCE_1L", "IO", "1.23") + Group("DCE_2R", "NIO", "2.00"), peer.Read());
                peer.Send("Q00000001ISRMQDV");

                Task<Plus.AssemblyData> request = bradeto.RequestAssemblyDataAsync(new Bradeto.ProductionNumber(12345678), "42", TimeSpan.FromSeconds(20));
                var amdv = peer.Read();
                // Only the prefix up to DA is checked, so what follows is not pinned by this test;
                // this is the Bradeto's second data telegram, 0002.
                Assert.StartsWith("000200110NSRAMDVFP000042IT" + "PNR".PadRight(12) + "IW" + "12345678".PadRight(48) + "DA", amdv);
                peer.Send("Q00000002NSRAMDV");
                var blank = "IT" + "".PadRight(12) + "IW" + "".PadRight(48);
                // The test's own data telegrams are counted from 0001 too, apart from the
                // Bradeto's, as the acknowledgement Q00000001NRSEMDV shows.
                peer.Send("000100295NRSEMDVFP000042IT" + "PNR".PadRight(12) + "IW" + "12345678".PadRight(48) + blank + blank
                    + "BM" + "".PadRight(12) + "TK" + "".PadRight(10) + "B025TP" + "0101".PadRight(25, '0') + "DA2024-01-02ZT03:04:05");
                Assert.Equal("Q00000001NRSEMDV", peer.Read());

                // The wait is shorter than the 20 s given to the request, so the task has to
                // complete from the reply.
                Assert.True(request.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal("C167", request.Result.ModelId);
                Assert.True(request.Result.SoftClose);
            }
        }
    }
}
