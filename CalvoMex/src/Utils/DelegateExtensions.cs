/*
 * Invokes a delegate that may be null and returns a task. A null delegate gives a completed task,
 * and a null invokeAsync always throws first.
 */
using System;
using System.Threading.Tasks;

namespace CalvoMex.Utils
{
    public static partial class DelegateExtensions
    {
        public static Task SafeInvokeAsync<TDelegate>(this TDelegate delegates, Func<TDelegate, Task> invokeAsync)
            where TDelegate : Delegate
        {
            if (invokeAsync == null)
                throw new ArgumentNullException(nameof(invokeAsync));

            return delegates == null ? Task.CompletedTask : InvokeAsync(delegates, invokeAsync);
        }
    }
}
