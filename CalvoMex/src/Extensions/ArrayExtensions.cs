/*
 * Helpers for System.Array of any rank and for typed one- and two-dimensional arrays. The any-rank
 * helpers share one index walker, ForEachRowMajor, which steps an index vector through every
 * element with the last dimension changing fastest. SetAll, ConvertAll and Resize build on that
 * walker together with GetLengths and GetLowerBounds, so their results keep the source's lower
 * bounds. Other methods convert between jagged and rectangular arrays, transpose and multiply
 * matrices, read and write with bounds checks, create ArraySegments, hand Cartesian products to
 * Utils.CartesianProduct, and zip several sequences while padding with a default.
 */
using CalvoMex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvoMex.Extensions
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Receives one index per dimension of the array being walked.
        /// </summary>
        public delegate void ArrayAction(int[] indices);

        public delegate object ArrayConverter(object value);

        /// <summary>
        /// Produces the value to store at the given index vector.
        /// </summary>
        public delegate object ArraySelector(int[] indices);

        public static void SetAll(this Array array, ArraySelector selector)
            => array.SetAllRowMajor(selector);

        public static void SetAllRowMajor(this Array array, ArraySelector selector)
            => array.ForEachRowMajor(indices => array.SetValue(selector(indices), indices));

        public static void ForEach(this Array array, ArrayAction action)
            => array.ForEachRowMajor(action);

        public static void ForEachRowMajor(this Array array, ArrayAction action)
        {
            // An array with any zero-length dimension returns without calling the action.
            // Otherwise the do-while below would run once with out-of-range indices.
            if (array.Length <= 0)
            {
                return;
            }

            // The last dimension is incremented first, which makes the walk row-major.
            var i = array.Rank - 1;
            var starts = new int[array.Rank];
            for (int j = 0; j < array.Rank; j++)
            {
                // Starting at the lower bounds supports arrays created with non-zero lower bounds.
                starts[j] = array.GetLowerBound(j);
            }

            do
            {
                // Each call gets a clone, so the callback can keep or change its vector without
                // disturbing the walk.
                action((int[])starts.Clone());

                // Odometer-style carry. In a 2x3 array with zero bounds, after [0,2] the last
                // index becomes 3, resets to 0 and carries, giving [1,0]. After [1,2] the carry
                // gives [2,0], and the loop stops because 2 exceeds dimension 0's upper bound of
                // 1.
                starts[i]++;
                // The carry stops at dimension 0; an overflow there is what ends the loop.
                for (int j = i; (j > 0) && (starts[j] > array.GetUpperBound(j)); j--)
                {
                    starts[j] = array.GetLowerBound(j);
                    starts[j - 1]++;
                }
            }
            while (starts[0] <= array.GetUpperBound(0));
        }

        public static Array ConvertAll(this Array array, Type elementType, ArrayConverter converter)
        {
            // Same lengths and lower bounds as the source, so every source index is valid in the
            // result.
            var converted = Array.CreateInstance(elementType, array.GetLengths(), array.GetLowerBounds());

            converted.SetAll(indices => converter(array.GetValue(indices)));

            return converted;
        }

        public static TOutput[] Convert<TInput, TOutput>(this TInput[] array, Converter<TInput, TOutput> converter)
        {
            return Array.ConvertAll(array, converter);
        }

        /// <summary>
        /// Like Array.ConvertAll, but the converter also receives each element's position.
        /// </summary>
        public static TOutput[] Convert<TInput, TOutput>(this TInput[] array, Func<TInput, int, TOutput> converter)
        {
            var converted = new TOutput[array.Length];

            for (var i = 0; i < array.Length; i++)
            {
                converted[i] = converter(array[i], i);
            }

            return converted;
        }

        public static int[] GetLengths(this Array array)
        {
            var results = new int[array.Rank];

            for (var i = 0; i < array.Rank; i++)
            {
                results[i] = array.GetLength(i);
            }

            return results;
        }

        public static int[] GetLowerBounds(this Array array)
        {
            var results = new int[array.Rank];

            for (var i = 0; i < array.Rank; i++)
            {
                results[i] = array.GetLowerBound(i);
            }

            return results;
        }

        /// <summary>
        /// A rank mismatch returns false instead of throwing.
        /// </summary>
        public static bool InBounds(this Array array, int[] indices)
        {
            if (array.Rank != indices.Length)
            {
                return false;
            }

            for (var i = 0; i < indices.Length; i++)
            {
                if ((indices[i] < array.GetLowerBound(i)) || (indices[i] > array.GetUpperBound(i)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a new array in which one dimension has a new length, copying elements whose
        /// indices exist in both arrays.
        /// </summary>
        public static Array Resize(this Array array, int dimension, int length)
        {
            if ((dimension < 0) || (dimension >= array.Rank))
            {
                throw new IndexOutOfRangeException(string.Format("{0} does not exist in array of rank {1}.", nameof(dimension), array.Rank));
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length), "Must be greater than or equal to 0.");
            }

            var lengths = array.GetLengths();
            var resizedLengths = (int[])lengths.Clone();

            resizedLengths[dimension] = length;

            // An unchanged length still returns a new array, a shallow clone, so callers always
            // get a distinct array.
            if (lengths[dimension] == length)
            {
                return (Array)array.Clone();
            }

            // Keeps the element type and lower bounds. The copy then walks whichever array is
            // smaller in the resized dimension, so every visited index exists in both. Shrinking 5
            // to 3 walks the new array; growing 3 to 5 walks the source and leaves the new slots
            // at default.
            var resized = Array.CreateInstance(array.GetType().GetElementType(), resizedLengths, array.GetLowerBounds());

            (lengths[dimension] > length ? resized : array).ForEach(indices => resized.SetValue(array.GetValue(indices), indices));

            return resized;
        }

        /// <summary>
        /// Each row becomes its own array of length GetLength(1); an empty matrix throws.
        /// </summary>
        public static T[][] ToJagged<T>(this T[,] array)
        {
            if (array.Length <= 0)
            {
                throw new ArgumentException("Two-dimensional array cannot be empty.");
            }

            var jagged = new T[array.GetLength(0)][];

            for (var i = 0; i < jagged.Length; i++)
            {
                jagged[i] = new T[array.GetLength(1)];

                for (var j = 0; j < jagged[i].Length; j++)
                {
                    jagged[i][j] = array[i, j];
                }
            }

            return jagged;
        }

        public static T[,] To2D<T>(this T[][] array)
        {
            if (array.Length == 0)
            {
                throw new ArgumentException("Jagged array cannot be empty.");
            }

            // The first row sets the column count, and any row of a different length throws
            // ArgumentException.
            var matrix = new T[array.Length, array[0].Length];

            for (var i = 0; i < array.Length; i++)
            {
                if (array[i].Length != matrix.GetLength(1))
                {
                    throw new ArgumentException("All sub-arrays must be the same length.");
                }

                for (var j = 0; j < array[i].Length; j++)
                {
                    matrix[i, j] = array[i][j];
                }
            }

            return matrix;
        }

        /// <summary>
        /// Element [j,i] moves to [i,j], so a 2x3 array becomes 3x2.
        /// </summary>
        public static T[,] Transpose<T>(this T[,] array)
        {
            var rows = array.GetLength(0);
            var columns = array.GetLength(1);

            T[,] transpose = new T[columns, rows];

            for (var i = 0; i < columns; i++)
            {
                for (var j = 0; j < rows; j++)
                {
                    transpose[i, j] = array[j, i];
                }
            }

            return transpose;
        }

        public static double[,] Multiply(this double[,] matrix1, double[,] matrix2)
        {
            int rows1 = matrix1.GetLength(0);
            int columns1 = matrix1.GetLength(1);

            int rows2 = matrix2.GetLength(0);
            int columns2 = matrix2.GetLength(1);

            // The inner dimensions must agree. For example, 2x3 times 3x4 gives a 2x4 product.
            if (columns1 != rows2)
            {
                throw new InvalidOperationException("Product is undefined. n columns of first matrix must equal to n rows of second matrix");
            }
            double[,] product = new double[rows1, columns2];

            // Not Parallel
            for (var i = 0; i < rows1; i++)
            {
                for (var j = 0; j < columns2; j++)
                {
                    for (var k = 0; k < columns1; k++)
                    {
                        // The product starts zero-filled, so each cell builds up the sum over k of
                        // row i times column j.
                        product[i, j] += matrix1[i, k] * matrix2[k, j];
                    }
                }
            }
            return product;
        }

        /// <summary>
        /// On an out-of-range index, value is set to default and the array is unchanged.
        /// </summary>
        public static bool TryGet<T>(this T[] array, int index, out T value)
        {
            if ((index >= 0) && (index < array.Length))
            {
                value = array[index];
                return true;
            }

            value = default;
            return false;
        }

        public static bool TrySet<T>(this T[] array, int index, T value)
        {
            if ((index >= 0) && (index < array.Length))
            {
                array[index] = value;
                return true;
            }

            return false;
        }

        public static ArraySegment<T> Segment<T>(this T[] array, int offset, int count) => new(array, offset, count);

        /// <summary>
        /// Covers the range from offset to the end; ArraySegment's constructor throws when offset
        /// is outside the array.
        /// </summary>
        public static ArraySegment<T> Segment<T>(this T[] array, int offset) => array.Segment(offset, array.Length - offset);

        public static ArraySegment<T> Segment<T>(this T[] array) => new(array);

        public static T[,] ToCartesianProduct<T>(this IEnumerable<T>[] collections) => Utils.CartesianProduct.Array(collections);

        public static IEnumerable<T[]> CartesianProduct<T>(this IEnumerable<T>[] collections) => Utils.CartesianProduct.Enumerable(collections);

        public static IEnumerable<TResult> CartesianProduct<TSource, TResult>(this IEnumerable<TSource>[] collections, Func<TSource[], TResult> resultSelector)
            => collections.CartesianProduct().Select(resultSelector);

        public static IEnumerable<T[]> Zip<T>(this IEnumerable<T>[] array, T @default)
        {
            var zipped = array.Convert(_ => @default);

            // A null sequence gives a null enumerator, which is skipped and leaves its slot at the
            // default.
            var enumerators = array.Convert(enumerable => enumerable?.GetEnumerator());

            try
            {
                while (true)
                {
                    var empty = true;

                    for (var i = 0; i < enumerators.Length; i++)
                    {
                        var enumerator = enumerators[i];

                        if (enumerator != null)
                        {
                            if (enumerator.MoveNext())
                            {
                                zipped[i] = enumerator.Current;
                                empty = false;
                            }
                            else
                            {
                                zipped[i] = @default;
                                // A finished enumerator is disposed and nulled, so it is not
                                // advanced again and the finally block does not dispose it twice.
                                enumerator.Dispose();
                                enumerators[i] = null;
                            }
                        }
                    }

                    // Ends when no enumerator produced an item in this round.
                    if (empty)
                    {
                        break;
                    }

                    // The shared buffer is cloned because the next round overwrites it.
                    yield return (T[])zipped.Clone();
                }
            }
            finally
            {
                // Runs when the consumer stops early or disposes the iterator, releasing any
                // enumerators still open.
                foreach (var enumerator in enumerators)
                {
                    enumerator?.Dispose();
                }
            }
        }
    }
}
