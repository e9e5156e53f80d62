/*
 * Appends text padded on the right with a fill character up to a fixed width.
 */
using System.Text;

namespace CalvoMex.Extensions
{
    public static class StringBuilderExtensions
    {
        public static void AppendLeftJustify(this StringBuilder sb, string text, int width, char pad)
        {
            sb.Append(text);
            // Example: "ab" at width 5 gets three pads. Text longer than width makes the repeat
            // count negative, which Append rejects with ArgumentOutOfRangeException.
            sb.Append(pad, width - text.Length);
        }

        public static void AppendLeftJustify(this StringBuilder sb, string text, int width) => sb.AppendLeftJustify(text, width, ' ');
    }
}
