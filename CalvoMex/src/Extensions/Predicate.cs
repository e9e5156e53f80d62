/*
 * Negates a Predicate<T>, giving one that matches exactly what the original rejects.
 */
using System;

namespace CalvoMex.Extensions
{
    public static class Predicate
    {
        public static Predicate<T> Inverse<T>(this Predicate<T> predicate) => obj => !predicate(obj);
    }
}
