/*
 * Lazy task whose factory runs once, on first access. A synchronous factory runs on the thread
 * pool, and GetAwaiter lets callers await the instance directly, with every await sharing one
 * task.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace CalvoMex.Utils
{
    public class AsyncLazy<T> : Lazy<Task<T>>
    {
        public AsyncLazy(Func<T> valueFactory)
            : base(() => Task.Run(valueFactory))
        {

        }

        public AsyncLazy(Func<Task<T>> taskFactory)
            : base(taskFactory)
        {

        }

        public TaskAwaiter<T> GetAwaiter() => Value.GetAwaiter();
    }
}
