/*
 * Makes a lazily created Task directly awaitable: the factory runs on the first await or
 * ConfigureAwait, and every later await reuses that same task.
 */
namespace CalvoMex.Utils
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    public class LazyTask : Lazy<Task>
    {
        public LazyTask(Func<Task> taskFactory)
            : base(taskFactory)
        {
        }

        public TaskAwaiter GetAwaiter()
        {
            return Value.GetAwaiter();
        }

        public ConfiguredTaskAwaitable ConfigureAwait(bool continueOnCapturedContext)
        {
            return Value.ConfigureAwait(continueOnCapturedContext);
        }
    }
}
