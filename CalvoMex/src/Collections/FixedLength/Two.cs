/*
 * Two<T> stores a pair of same-typed values in a ValueTuple and presents them as a fixed-length
 * IList<T>. The static Two class builds pairs and offers At, which returns a reference to the
 * field picked by index, so the indexer can read and assign in place. Searching, copying,
 * enumeration and array conversion go to Fixed<T>. Conversion applies one converter to both fields
 * through tuple extension methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CalvoMex.Delegates;
using CalvoMex.Extensions;

namespace CalvoMex.Collections.FixedLength
{
    public static class Two
    {
        public static Two<T> Repeat<T>(T item)
        {
            return (item, item);
        }

        public static Two<T> Create<T>(T item1, T item2)
        {
            return (item1, item2);
        }

        /// <summary>
        /// Index 0 gives a reference to Item1 and 1 to Item2. Index 2 or any negative index throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static ref T At<T>(this ref Two<T> two, int index)
        {
            switch (index)
            {
                case 0: return ref two.Tuple.Item1;
                case 1: return ref two.Tuple.Item2;
                default: throw new ArgumentOutOfRangeException(paramName: nameof(index), actualValue: index, message: $"Index must be within 0 and 1.");
            }
        }
    }

    public struct Two<T> : IFixed<T>
    {
        public ValueTuple<T, T> Tuple;

        public int Count => 2;

        /// <summary>
        /// Because Two is a struct, assigning through the indexer on a copy leaves the original
        /// pair unchanged.
        /// </summary>
        public T this[int index] 
        {
            get 
            {
                return Two.At(ref this, index); 
            }
            set 
            { 
                Two.At(ref this, index) = value; 
            }
        }

        public Two(in ValueTuple<T, T> tuple)
        {
            Tuple = tuple;
        }

        public Two(in Two<T> that)
        {
            this = that;
        }

        public static implicit operator Two<T>(ValueTuple<T, T> tuple)
        {
            return new Two<T>(tuple);
        }

        public static implicit operator ValueTuple<T, T>(Two<T> two) 
        {
            return two.Tuple;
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

        public Two<U> Convert<U>(Func<T, U> converter) => Tuple.Convert(converter, converter);

        /// <summary>
        /// The single converter is passed for both positions, and the outcome is returned as a
        /// nullable Two&lt;U&gt;.
        /// </summary>
        public Two<U>? ConvertOrNull<U>(Try<T, U> converter) => Tuple.TryConvert(converter, converter);

        public bool TryConvert<U>(Try<T, U> converter, out Two<U> two) 
        {
            return ConvertOrNull(converter).TryGet(out two);
        }

        public T[] ToArray() => Fixed<T>.ToArray(this);

        /// <summary>
        /// The pair's size cannot change, so the members below throw NotSupportedException, though
        /// the indexer still accepts new values.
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
