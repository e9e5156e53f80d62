/*
 * Four<T> wraps a four-element ValueTuple in a struct that acts as a fixed-length IList<T>. The
 * static Four class builds instances and supplies At, which maps an index to a reference to one
 * tuple field; the indexer reads and writes through that reference. Searching, copying,
 * enumeration and array conversion are passed to Fixed<T>. Conversion of the elements to another
 * type goes through the tuple's Convert and TryConvert extensions, with the same converter given
 * for every position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CalvoMex.Delegates;
using CalvoMex.Extensions;

namespace CalvoMex.Collections.FixedLength
{
    public static class Four
    {
        public static Four<T> Repeat<T>(T item)
        {
            // The tuple literal becomes a Four through the implicit conversion operator declared
            // on the struct.
            return (item, item, item, item);
        }

        public static Four<T> Create<T>(T item1, T item2, T item3, T item4)
        {
            return (item1, item2, item3, item4);
        }

        /// <summary>
        /// Returns a reference to the field itself, so assigning to the result changes the tuple in
        /// place. Index 2 gives Item3, and any index outside 0 to 3, such as 4 or -1, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static ref T At<T>(this ref Four<T> four, int index)
        {
            switch (index)
            {
                case 0: return ref four.Tuple.Item1;
                case 1: return ref four.Tuple.Item2;
                case 2: return ref four.Tuple.Item3;
                case 3: return ref four.Tuple.Item4;
                default: throw new ArgumentOutOfRangeException(paramName: nameof(index), actualValue: index, message: $"Index must be within 0 and 3.");
            }
        }
    }

    public struct Four<T> : IFixed<T>
    {
        public ValueTuple<T, T, T, T> Tuple;

        public int Count => 4;

        /// <summary>
        /// Since Four is a struct, setting an element on a copy, such as one read from a property,
        /// changes only that copy.
        /// </summary>
        public T this[int index] 
        {
            get 
            {
                return Four.At(ref this, index); 
            }
            set 
            { 
                Four.At(ref this, index) = value; 
            }
        }

        public Four(in ValueTuple<T, T, T, T> tuple)
        {
            Tuple = tuple;
        }

        public Four(in Four<T> that)
        {
            this = that;
        }

        public static implicit operator Four<T>(ValueTuple<T, T, T, T> tuple)
        {
            return new Four<T>(tuple);
        }

        public static implicit operator ValueTuple<T, T, T, T>(Four<T> four) 
        {
            return four.Tuple;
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

        public Four<U> Convert<U>(Func<T, U> converter) => Tuple.Convert(converter, converter, converter, converter);

        public Four<U>? ConvertOrNull<U>(Try<T, U> converter) => Tuple.TryConvert(converter, converter, converter, converter);

        public bool TryConvert<U>(Try<T, U> converter, out Four<U> four)
        {
            return ConvertOrNull(converter).TryGet(out four);
        }

        public T[] ToArray() => Fixed<T>.ToArray(this);

        /// <summary>
        /// The length is fixed, so the members below throw NotSupportedException, while the indexer
        /// can still replace elements.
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
