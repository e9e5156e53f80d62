/*
 * Lets a KeyValuePair be taken apart with tuple syntax, as in foreach (var (key, value) in
 * dictionary).
 */
using System.Collections.Generic;

namespace CalvoMex.Extensions
{
    public static class KeyValuePairExtensions
    {
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> keyValuePair, out TKey key, out TValue value)
        {
            key = keyValuePair.Key;
            value = keyValuePair.Value;
        }
    }
}
