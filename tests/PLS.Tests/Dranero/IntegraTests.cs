/*
 * Tests an Integra as the passive side on a free loopback port, whose handler records each
 * telegram's code and user data. StartSession runs the handshake that every test needs before
 * sending data. The tests then check acknowledgements, the reassembly of a telegram that arrives
 * in pieces, and the refusal of a wrong block counter.
 */
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using DRANERO;
using Xunit;

namespace PLS.Tests.Dranero
{
    public class IntegraTests
    {
        /// <summary>
        /// The test is the active side: SYNR, the passive side's SYNS 'N', the confirming SYNS 'A'.
        /// </summary>
        static Peer StartSession(int port)
        {
            var peer = Peer.Connect(port);
            peer.Send("000000020IRSSYNR0000");
            Assert.Equal("Q00000000IRSSYNR", peer.Read());
            Assert.Equal("000000020NSRSYNS0000", peer.Read());
            peer.Send("Q00000000NSRSYNS");
            peer.Send("000000020ARSSYNS0000");
            Assert.Equal("Q00000000ARSSYNS", peer.Read());
            return peer;
        }

        [Fact]
        public void SessionStartsAndDataTelegramReachesTheHandler()
        {
            var received = new BlockingCollection<string>();
            var port = Peer.FreePort();
            using (var integra = new Integra((code, data) => { received.Add(code + Encoding.ASCII.GetString(data)); return Integra.UserDataResponse.Ok; }, port))
            using (var peer = StartSession(port))
            {
                // 21 is the whole telegram's length: 9 header characters, ISR, the code TEST and
                // the 5 bytes of hello. The handler gets TEST and hello, and the acknowledgement
                // echoes counter 0001 with 0000.
                peer.Send("000100021ISRTESThello");
                Assert.Equal("Q00000001ISRTEST", peer.Read());
                Assert.True(received.TryTake(out var item, 5000));
                Assert.Equal("TESThello", item);

                // A telegram whose header and user data arrive in parts is read whole.
                peer.Write("00020002");
                Thread.Sleep(200);
                peer.Write("1ISRTESTwo");
                Thread.Sleep(200);
                peer.Send("rld");
                Assert.Equal("Q00000002ISRTEST", peer.Read());
                Assert.True(received.TryTake(out item, 5000));
                Assert.Equal("TESTworld", item);
            }
        }

        [Fact]
        public void WrongBlockCounterIsRefusedWith302AndNotHandled()
        {
            var received = new BlockingCollection<string>();
            var port = Peer.FreePort();
            using (var integra = new Integra((code, data) => { received.Add(code); return Integra.UserDataResponse.Ok; }, port))
            using (var peer = StartSession(port))
            {
                // The first data telegram must carry 0001. A telegram sent with 0005 is answered
                // with 1302 in place of 0000, still echoing 0005, and the handler is not called.
                peer.Send("000500021ISRTESThello");
                Assert.Equal("Q13020005ISRTEST", peer.Read());
                Assert.Empty(received);
            }
        }
    }
}
