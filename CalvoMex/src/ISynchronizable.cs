/*
 * Exposes an object's SynchronizationContext through one read-only property.
 */
using System.Threading;

namespace CalvoMex
{
    public interface ISynchronizable
    {
        SynchronizationContext SynchronizationContext { get; }
    }
}
