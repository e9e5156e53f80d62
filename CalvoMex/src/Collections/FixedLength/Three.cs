/*
 * Three<T> holds three values of one type in a ValueTuple and exposes them as a fixed-length
 * IList<T>. The static Three class creates instances and provides At, which turns an index into a
 * reference to the matching tuple field; the indexer uses it for both get and set. Lookup,
 * copying, enumeration and array conversion are handed to Fixed<T>. Element conversion runs
 * through the tuple's Convert and TryConvert extensions, with one converter given for all
 * positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CalvoMex.Delegates;
using CalvoMex.Extensions;

namespace CalvoMex.Collections.FixedLength
{
    public static class Three
    {
        public static Three<T> Repeat<T>(T item)
        {
            return (item, item, item);
        }

        public static Three<T> Create<T>(T item1, T item2, T item3)
        {
            return (item1, item2, item3);
        }

        /// <summary>
        /// The result is a reference into the tuple, so writes land in the caller's Three. Index 1
        /// gives Item2, while 3 or any negative index throws ArgumentOutOfRangeException.
        /// </summary>
        public static ref T At<T>(this ref Three<T> three, int index)
        {
            switch (index)
            {
                case 0: return ref three.Tuple.Item1;
                case 1: return ref three.Tuple.Item2;
                case 2: return ref three.Tuple.Item3;
                default: throw new ArgumentOutOfRangeException(paramName: nameof(index), actualValue: index, message: $"Index must be within 0 and 2.");
            }
        }
    }

    public struct Three<T> : IFixed<T>
    {
        public ValueTuple<T, T, T> Tuple;

        public int Count => 3;

        /// <summary>
        /// Three is a value type, so a set on a copy, for example an element read out of a list,
        /// does not reach the original.
        /// </summary>
        public T this[int index] 
        {
            get 
            {
                return Three.At(ref this, index); 
            }
            set 
            { 
                Three.At(ref this, index) = value; 
            }
        }

        public Three(in ValueTuple<T, T, T> tuple)
        {
            Tuple = tuple;
        }

        public Three(in Three<T> that)
        {
            this = that;
        }

        public static implicit operator Three<T>(ValueTuple<T, T, T> tuple)
        {
            return new Three<T>(tuple);
        }

        public static implicit operator ValueTuple<T, T, T>(Three<T> three) 
        {
            return three.Tuple;
        }

        public int IndexOf(T item)
        {
            return Fixed<T>.IndexOf(this, item);
        }

        public bool Contains(T item)
        {
            return Fixed<T>.Contains(this, item);
        }

        public void CopyTo(T[] array, int index)
        {
            Fixed<T>.CopyTo(this, array, index);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Fixed<T>.Enumerator(this);
        }

        /// <summary>
        /// The one converter is passed once for each of the three positions.
        /// </summary>
        public Three<U> Convert<U>(Func<T, U> converter) => Tuple.Convert(converter, converter, converter);

        public Three<U>? ConvertOrNull<U>(Try<T, U> converter) => Tuple.TryConvert(converter, converter, converter);

        public bool TryConvert<U>(Try<T, U> converter, out Three<U> three)
        {
            return ConvertOrNull(converter).TryGet(out three);
        }

        public T[] ToArray() => Fixed<T>.ToArray(this);

        /// <summary>
        /// Insert, RemoveAt, Add, Clear and Remove all throw NotSupportedException because the
        /// length cannot change, but elements can be replaced through the indexer.
        /// </summary>
        bool ICollection<T>.IsReadOnly => true;

        void IList<T>.Insert(int index, T item) => throw new NotSupportedException();

        void IList<T>.RemoveAt(int index) => throw new NotSupportedException();

        void ICollection<T>.Add(T item) => throw new NotSupportedException();

        void ICollection<T>.Clear() => throw new NotSupportedException();

        bool ICollection<T>.Remove(T item) => throw new NotSupportedException();
        
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    }
}
