/*
 * Turns a nullable struct into a zero- or one-element array, or into a try-pattern result.
 */
using System;

namespace CalvoMex.Extensions
{
    public static class NullableExtensions
    {
        public static T[] ToArray<T>(this in T? nullable)
            where T : struct
            => nullable.HasValue
            ? new[] { nullable.GetValueOrDefault() }
            : Array.Empty<T>();

        public static bool TryGet<T>(this in T? nullable, out T value)
            where T : struct
        {
            // When the nullable has no value, value is default(T) and the method returns false.
            value = nullable.GetValueOrDefault();
            return nullable.HasValue;
        }
    }
}
