/*
 * Wraps a byte array in a reader that decodes it as text in the given encoding.
 */
using System.IO;
using System.Text;

namespace CalvoMex.Extensions
{
    public static class BufferExtensions
    {
        public static TextReader ReadText(this byte[] buffer, Encoding encoding) => new StreamReader(new MemoryStream(buffer), encoding);
    }
}
