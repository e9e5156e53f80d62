/*
 * Runs a callback on a WPF Dispatcher. On the dispatcher's own thread it runs synchronously; from
 * any other thread it is queued at Send priority and the caller does not wait.
 */
using System;
using System.Windows.Threading;

namespace CalvoMex.Extensions
{
    public static class DispatcherExtensions
    {
        public static void InvokeOrBegin(this Dispatcher dispatcher, Action callback)
        {
            if (dispatcher is null)
            {
                throw new ArgumentNullException(nameof(dispatcher));
            }

            // From another thread the call returns at once without waiting for the callback, and
            // any exception the callback throws is not raised to the caller here.
            if (dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                dispatcher.InvokeAsync(callback, DispatcherPriority.Send);
            }
            else
            {
                dispatcher.Invoke(callback);
            }
        }
    }
}
