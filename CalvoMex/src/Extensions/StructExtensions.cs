/*
 * Turns a struct into a nullable that holds the value only when the flag is true.
 */
namespace CalvoMex.Extensions
{
    public static class StructExtensions
    {
        public static T? If<T>(this T value, bool boolean) where T : struct => boolean ? value : (T?)null;
    }
}
