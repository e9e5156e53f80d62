/*
 * One<T> gives a single value the same fixed-length IList<T> shape as the larger tuple wrappers,
 * backed by a one-field ValueTuple. It converts implicitly both from and to T, so a plain value
 * can be passed where a One<T> is expected, and a One<T> can be passed where a T is expected.
 * Searching, copying, enumeration and array conversion go to Fixed<T>, and indexing goes through
 * At.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CalvoMex.Collections.FixedLength;
using CalvoMex.Delegates;
using CalvoMex.Extensions;

namespace CalvoMex.Collections
{
    public static class One
    {
        /// <summary>
        /// Repeat and Create give the same result, because in both the item becomes a One&lt;T&gt;
        /// through the implicit conversion from T.
        /// </summary>
        public static One<T> Repeat<T>(T item)
        {
            return item;
        }

        public static One<T> Create<T>(T item1)
        {
            return item1;
        }

        /// <summary>
        /// Only index 0 is valid, and it gives a reference to Item1. Index 1 or -1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static ref T At<T>(this ref One<T> one, int index)
        {
            if (index == 0)
            {
                return ref one.Tuple.Item1;
            }
            else
            {
                throw new ArgumentOutOfRangeException(paramName: nameof(index), actualValue: index, message: $"Index must be 0.");
            }
        }
    }

    public struct One<T> : IFixed<T>
    {
        public ValueTuple<T> Tuple;

        public int Count => 1;

        public T this[int index]
        {
            get
            {
                return One.At(ref this, index);
            }
            set
            {
                One.At(ref this, index) = value;
            }
        }

        public One(in T item1)
        {
            Tuple.Item1 = item1;
        }

        public One(in ValueTuple<T> tuple)
        {
            Tuple = tuple;
        }

        public One(in One<T> that)
        {
            this = that;
        }

        public static implicit operator One<T>(T item1)
        {
            return new One<T>(item1);
        }

        public static implicit operator One<T>(ValueTuple<T> tuple)
        {
            return new One<T>(tuple);
        }

        public static implicit operator ValueTuple<T>(One<T> one)
        {
            return one.Tuple;
        }

        public static implicit operator T(One<T> one)
        {
            return one.Tuple.Item1;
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
        /// Here this converts to T implicitly before the call, and the returned U converts to
        /// One&lt;U&gt; in the same way.
        /// </summary>
        public One<U> Convert<U>(Func<T, U> converter) => converter(this);

        public One<U>? ConvertOrNull<U>(Try<T, U> converter)
        {
            One<U> one = default;
            // The converter writes straight into the new value's field. On false, that value is
            // dropped and null is returned.
            if (converter(Tuple.Item1, out one.Tuple.Item1))
            {
                return one;
            }
            return null;
        }

        public bool TryConvert<U>(Try<T, U> converter, out One<U> one) 
        {
            return ConvertOrNull(converter).TryGet(out one);
        }

        public T[] ToArray() => Fixed<T>.ToArray(this);

        /// <summary>
        /// The length stays at one, so these members throw NotSupportedException, though the
        /// indexer can still set index 0.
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
