using System;
using System.Collections.Generic;
using CalvoMex.Extensions;

namespace CalvoMex.Collections.FixedLength
{
    public static class Five
    {
        public static Five<T> Repeat<T>(T item)
        {
            // Builds a five-item tuple that is converted into Five<T>.
            return (item, item, item, item, item);
        }

        public static Five<T> Create<T>(T item1, T item2, T item3, T item4, T item5)
        {
            return (item1, item2, item3, item4, item5);
        }

        /// <summary>
        /// Index must be from 0 to 4; the returned reference writes into the struct in place, and
        /// any other index throws.
        /// </summary>
        public static ref T At<T>(this ref Five<T> five, int index)
        {
            switch (index)
            {
                case 0: return ref five.Tuple.Item1;
                case 1: return ref five.Tuple.Item2;
                case 2: return ref five.Tuple.Item3;
                case 3: return ref five.Tuple.Item4;
                case 4: return ref five.Tuple.Item5;
                default: throw new ArgumentOutOfRangeException(paramName: nameof(index), actualValue: index, message: $"Index must be within 0 and 4.");
            }
        }
    }

    /// <summary>
    /// A fixed length Five element collection, similar in functionality to Tuple&lt;T1, T2, T3, T4, T5&gt;.
    /// </summary>
    ///
    /// <typeparam name="T">
    /// The type of collection objects.
    /// </typeparam>
    public struct Five<T> : IFixed<T>
    {
        /// <summary>
        /// The wrapped Tuple.
        /// </summary>
        public ValueTuple<T, T, T, T, T> Tuple;

        /// <summary>
        /// Gets the number of elements in this Five.
        /// </summary>
        ///
        /// <value>
        /// The number of element in this Five.
        /// </value>
        public int Count => 5;

        /// <summary>
        /// Gets or sets an element of this Five by its array index.
        /// </summary>
        ///
        /// <param name="index">
        /// Zero-based index of the element to get or set.
        /// </param>
        ///
        /// <returns>
        /// An element of this Five.
        /// </returns>
        public T this[int index]
        {
            // Reads go through the same reference accessor as writes, so a get and a set of one
            // index always touch the same tuple field.
            get
            {
                // Five.At works on a reference to this struct, so on a copied Five the indexer
                // reads and writes that copy, not the original.
                return Five.At(ref this, index);
            }
            set
            {
                // Assigns through the returned reference, which writes into Tuple in place; on a
                // readonly field or an rvalue this changes only a temporary copy.
                Five.At(ref this, index) = value;
            }
        }

        /// <summary>
        /// Constructs this Five from a Tuple.
        /// </summary>
        ///
        /// <param name="tuple">
        /// The Tuple.
        /// </param>
        public Five(in ValueTuple<T, T, T, T, T> tuple)
        {
            // The tuple is a value type, so this copies all five elements; later changes to the
            // argument do not reach this Five.
            Tuple = tuple;
        }

        /// <summary>
        /// Constructs this Five from another Five.
        /// </summary>
        ///
        /// <param name="that">
        /// The other.
        /// </param>
        public Five(in Five<T> that)
            => this = that;

        /// <summary>
        /// Convert-operator converting a Tuple to Five.
        /// </summary>
        ///
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static implicit operator Five<T>(ValueTuple<T, T, T, T, T> tuple)
        {
            // Both conversions are implicit and lossless, so a Five and a five-element ValueTuple
            // can be used in place of each other.
            return new Five<T>(in tuple);
        }

        /// <summary>
        /// Convert-operator converting a Five to Tuple.
        /// </summary>
        ///
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static implicit operator ValueTuple<T, T, T, T, T>(Five<T> five)
        {
            return five.Tuple;
        }

        /// <summary>
        /// Gets the index of the item if it is contained in this Five.
        /// </summary>
        ///
        /// <param name="item">
        /// The item.
        /// </param>
        ///
        /// <returns>
        /// An int.
        /// </returns>
        public int IndexOf(T item)
        {
            // Goes through the shared Fixed helper, so every fixed-length collection searches in
            // index order from 0 to Count - 1.
            return Fixed<T>.IndexOf(in this, item);
        }

        /// <summary>
        /// Gets a value indicating whether this Five contains the specified item.
        /// </summary>
        ///
        /// <param name="item">
        /// The item.
        /// </param>
        ///
        /// <returns>
        /// True if it contains the specified item, false if not.
        /// </returns>
        public bool Contains(T item)
        {
            return Fixed<T>.Contains(in this, item);
        }

        /// <summary>
        /// Copies this Five to a destination array, starting at specified index.
        /// </summary>
        ///
        /// <param name="array">Destination array.</param>
        /// <param name="index">Zero-based start index.</param>
        public void CopyTo(T[] array, int index)
        {
            Fixed<T>.CopyTo(in this, array, index);
        }

        /// <summary>
        /// Gets an enumerator of the elements of this Five.
        /// </summary>
        ///
        /// <returns>
        /// An enumerator that allows iteration of this Five.
        /// </returns>
        public IEnumerator<T> GetEnumerator()
        {
            // Passes this by value, so the enumerator walks a snapshot taken at the call, and
            // later writes through the indexer do not show up in it.
            return Fixed<T>.Enumerator(this);
        }

        /// <summary>
        /// Converts this Five to a new Five by applying the converter to each item.
        /// </summary>
        ///
        /// <typeparam name="U">
        /// The type of the new Five's elements.
        /// </typeparam>
        /// <param name="converter">
        /// The converter.
        /// </param>
        ///
        /// <returns>
        /// The converted Five.
        /// </returns>
        public Five<U> Convert<U>(Func<T, U> converter)
        {
            // The same converter runs once per element, in tuple order from the first item to the
            // fifth.
            return Tuple.Convert(converter, converter, converter, converter, converter);
        }

        /// <summary>
        /// Tries to convert this Five to a new Five by applying the converter to each item.
        /// </summary>
        ///
        /// <typeparam name="U">
        /// The type of the new Five's elements.
        /// </typeparam>
        /// <param name="converter">
        /// The converter.
        /// </param>
        ///
        /// <returns>
        /// The conversion if all invocations of the converter succeeded, null otherwise.
        /// </returns>
        public Five<U>? ConvertOrNull<U>(Delegates.Try<T, U> converter)
        {
            var converted = Tuple.TryConvert(converter, converter, converter, converter, converter);
            // A failed conversion gives null rather than a partly converted Five.
            return converted is ValueTuple<U, U, U, U, U> tuple ? tuple : default(Five<U>?);
        }

        /// <summary>
        /// Tries to convert this Five to a new Five by applying the converter to each item.
        /// </summary>
        ///
        /// <typeparam name="U">
        /// The type of the new Five's elements.
        /// </typeparam>
        /// <param name="converter">
        /// The converter.
        /// </param>
        /// <param name="five">
        /// When this method returns, contains the converted Five if all invocations of the converter
        /// succeeded, the default of Five if one did not. This parameter is passed uninitialized.
        /// </param>
        ///
        /// <returns>
        /// False if an attempt to convert failed, True if all conversions succeeded.
        /// </returns>
        public bool TryConvert<U>(Delegates.Try<T, U> converter, out Five<U> five)
        {
            // On failure five is left as default(Five<U>), with every element default(U).
            return ConvertOrNull(converter).TryGet(out five);
        }

        /// <summary>
        /// Converts this Five to an array.
        /// </summary>
        ///
        /// <returns>
        /// Array of T.
        /// </returns>
        public T[] ToArray()
        {
            return Fixed<T>.ToArray(in this);
        }

        /// <summary>
        /// IsReadOnly is true because the length is fixed: the indexer can still set elements, but
        /// Insert, RemoveAt, Add, Clear and Remove all throw NotSupportedException.
        /// </summary>
        bool ICollection<T>.IsReadOnly => true;

        void IList<T>.Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        void IList<T>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        void ICollection<T>.Add(T item)
        {
            throw new NotSupportedException();
        }

        void ICollection<T>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<T>.Remove(T item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The non-generic enumerator is the same snapshot enumerator as the generic one.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
