/*
 * Returns the reference when the flag is true, and null otherwise.
 */
namespace CalvoMex.Extensions
{
    public static class ClassExtensions
    {
        public static T? If<T>(this T value, bool boolean) where T : class
            => boolean ? value : null;
    }
}
