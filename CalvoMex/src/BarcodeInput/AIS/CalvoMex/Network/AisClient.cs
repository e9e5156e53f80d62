/*
 * Exchanges carriage-return-terminated text with an AIS device over a serial port. ReadVinAsync
 * collects bytes until a line ends, and SendDoorResultAsync writes a short pass/fail code. Both
 * use the port's BaseStream directly and echo the traffic to the console through ToLiteral.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Text;
using System.Threading.Tasks;

using System.IO.Ports;
using System.IO;

namespace CalvoMex.BarcodeInput.AIS.CalvoMex.Network
{
    public class AisClient
    {
        private SerialPort Port { get; }

        /// <summary>
        /// Sets 9600 baud, 8 data bits, no parity and one stop bit; NewLine is the terminator that
        /// both reading and writing use.
        /// </summary>
        public AisClient(SerialPort port)
        {
            Port = port;
            Port.BaudRate = 9600;
            Port.DataBits = 8;
            Port.Parity = Parity.None;
            Port.StopBits = StopBits.One;
            Port.NewLine = "\r";
        }

        public async Task<string> ReadVinAsync()
        {
            // Bytes accumulate at offset, and a line ends only when the last byte of a chunk is
            // CR. For example, chunks of 10 and 8 bytes, the second ending in CR, give offset 18
            // and return the first 17 bytes.
            var buffer = new byte[32];
            var offset = 0;

            while (true)
            {
                var available = await Port.BaseStream
                                          .ReadAsync(buffer, offset, buffer.Length - offset)
                                          .ConfigureAwait(false);

                // A zero-byte read means the stream ended, so this throws instead of looping.
                if (available == 0) throw new Exception();

                Console.WriteLine(ToLiteral(string.Format("Read from     AIS: {0}", Encoding.UTF8.GetString(buffer, offset, available))));

                offset += available;

                var lastChar = Convert.ToChar(buffer[offset - 1]);

                if (lastChar.ToString() == Port.NewLine)
                    return Encoding.UTF8.GetString(buffer, 0, offset - Port.NewLine.Length);
            }
        }

        public async Task SendDoorResultAsync(bool isRight, bool isFront, bool passed)
        {
            var side = isRight ? "p" : "d";
            var location = isFront ? "f" : "r";
            var status = passed ? "pass" : "fail";
            // Right, rear and passed give "prpass" followed by CR.
            var message = Encoding.UTF8.GetBytes($"{side}{location}{status}{Port.NewLine}");

            await Port.BaseStream.WriteAsync(message, 0, message.Length).ConfigureAwait(false);
            Console.WriteLine(ToLiteral(string.Format("Writing to    AIS: {0}", $"{side}{location}{status}{Port.NewLine}")));
        }

        /// <summary>
        /// Turns text into a C# string literal so that CR and other control characters print as
        /// escapes.
        /// </summary>
        static string ToLiteral(string source)
        {
            using (var writer = new StringWriter())
            {
                using (var codeProvider = CodeDomProvider.CreateProvider("CSharp"))
                {
                    codeProvider.GenerateCodeFromExpression(new CodePrimitiveExpression(source), writer, null);
                    return writer.ToString();
                }
            }
        }
    }
}
