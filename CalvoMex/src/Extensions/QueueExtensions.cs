/*
 * Peeks at a queue's head without throwing on an empty queue. It returns null for struct elements,
 * or default(T) for any element type.
 */
using System.Collections.Generic;

namespace CalvoMex.Extensions
{
    public static class QueueExtensions
    {
        public static T? PeekOrNull<T>(this Queue<T> queue) where T : struct =>
            queue.Count > 0 ? queue.Peek() : default(T?);

        public static T PeekOrDefault<T>(this Queue<T> queue) =>
            queue.Count > 0 ? queue.Peek() : default;
    }
}
