using System;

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
}
