/*
 * An IList<T> that redeclares its indexer and Count with the new modifier.
 */
using System.Collections.Generic;

namespace CalvoMex.Collections.FixedLength
{
    public interface IFixed<T> : IList<T>
    {
        new T this[int index] { get; set; }
        new int Count { get; }
    }
}
