/*
 * Extension helpers that wrap any value as a one-element sequence or pass it to a function.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace CalvoMex.Extensions
{
    public static class GenericExtensions
    {
        public static IEnumerable<T> Yield<T>(this T value)
        {
            // Deferred iterator: each enumeration yields exactly one element, even when value is
            // null.
            yield return value;
        }

        /// <summary>
        /// The debugger steps over this wrapper and goes straight into func.
        /// </summary>
        [DebuggerStepThrough]
        public static TResult Let<T, TResult>(this T arg, Func<T, TResult> func)
        {
            return func(arg);
        }
    }
}
