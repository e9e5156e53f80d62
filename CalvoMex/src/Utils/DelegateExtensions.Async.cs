using System;
using System.Linq;
using System.Threading.Tasks;

namespace CalvoMex.Utils
{
    public static partial class DelegateExtensions
    {
        /// <summary>
        /// Starts invokeAsync for each handler of the invocation list and completes when all have.
        /// </summary>
        public static Task InvokeAsync<TDelegate>(TDelegate delegates, Func<TDelegate, Task> invokeAsync)
            where TDelegate : Delegate
            => Task.WhenAll(delegates.GetInvocationList().Cast<TDelegate>().Select(invokeAsync));
    }
}
