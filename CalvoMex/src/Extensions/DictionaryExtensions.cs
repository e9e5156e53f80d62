/*
 * A read-only wrapper and lookup helpers for IDictionary that return a default instead of throwing
 * on a missing key.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalvoMex.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// ReadOnlyDictionary wraps the dictionary instead of copying it, so later changes to the
        /// source show through.
        /// </summary>
        public static ReadOnlyDictionary<TKey, TValue> AsReadOnly<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
            => new(dictionary);

        /// <summary>
        /// Reads and then removes the entry. On a miss, value is TValue's default and the
        /// dictionary is unchanged.
        /// </summary>
        public static bool TryTakeValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, out TValue value)
        {
            if (dictionary.TryGetValue(key, out value!))
            {
                dictionary.Remove(key);
                return true;
            }

            return false;
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
            => dictionary.TryGetValue(key, out var value) ? value : default!;

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
            => dictionary.TryGetValue(key, out var value) ? value : defaultValue;
    }
}
