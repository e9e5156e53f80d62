/*
 * Small fluent helpers for any value: wrap it as a one-item sequence, pipe it into a function, run
 * an action and return the value, or pair the value with itself.
 */
using System;
using System.Collections.Generic;

namespace CalvoMex.Extensions
{
    public static class Generic
    {
        public static IEnumerable<T> Yield<T>(this T value)
        {
            yield return value;
        }

        public static TResult Let<T, TResult>(this T arg, Func<T, TResult> func) => func(arg);

        public static T Let<T>(this T obj, Action<T> action)
        {
            action(obj);
            return obj;
        }

        public static (T, T) Diagonal<T>(this T value) => (value, value);
    }
}
