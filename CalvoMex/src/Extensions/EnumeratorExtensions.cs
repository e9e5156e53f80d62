/*
 * Adapts a bare IEnumerator<T> three ways: a try-style MoveNext, a sequence that can be enumerated
 * only once, and a sequence that caches pulled items so it can be enumerated repeatedly. Each
 * wrapper captures the enumerator in a local iterator's closure and disposes it when the source
 * runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace CalvoMex.Extensions
{
    public static class EnumeratorExtensions
    {
        public static bool MoveNext<T>(this IEnumerator<T> enumerator, out T next)
        {
            if (enumerator.MoveNext())
            {
                next = enumerator.Current;
                return true;
            }

            next = default;
            return false;
        }

        public static IEnumerable<T> AsOneShotEnumerable<T>(this IEnumerator<T> enumerator)
        {
            int state = 0;
            return Go();

            IEnumerable<T> Go()
            {
                // This check runs on an enumeration's first MoveNext, not when AsOneShotEnumerable
                // is called.
                if (Interlocked.Exchange(ref state, 1) == 1)
                {
                    throw new InvalidOperationException("One-shot enumerable already enumerated!");
                }

                using (enumerator)
                {
                    while (enumerator.MoveNext())
                    {
                        yield return enumerator.Current;
                    }
                }
            }
        }

        public static IEnumerable<T> AsMemoizedEnumerable<T>(this IEnumerator<T> enumerator)
        {
            List<T> memo = new List<T>();
            return Go();

            IEnumerable<T> Go()
            {
                // Each enumeration keeps its own position i. It replays memo first, then pulls new
                // items from the shared enumerator under the lock.
                int i = 0;
                while (true)
                {
                    T current;
                    lock (memo)
                    {
                        if (i < memo.Count)
                        {
                            current = memo[i];
                        }
                        else if (enumerator?.MoveNext() == true)
                        {
                            memo.Add(current = enumerator.Current);
                        }
                        else
                        {
                            // Nulling the captured enumerator before disposing it means later
                            // passes that reach the end stop without another MoveNext or Dispose.
                            Interlocked.Exchange(ref enumerator, null)?.Dispose();
                            yield break;
                        }
                    }

                    yield return current;

                    ++i;
                }
            }
        }
    }
}
