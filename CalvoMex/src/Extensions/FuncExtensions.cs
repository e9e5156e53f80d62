/*
 * Negates a boolean function, giving a new function that returns the opposite result.
 */
using System;

namespace CalvoMex.Extensions
{
    public static class FuncExtensions
    {
        public static Func<T, bool> Inverse<T>(this Func<T, bool> func) => a => !func(a);
    }
}
