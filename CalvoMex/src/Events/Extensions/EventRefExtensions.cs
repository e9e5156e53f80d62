/*
 * Blocks the calling thread until an event reached through an EventRef fires with arguments that
 * pass an optional predicate. It can also run an action after subscribing, so an event raised by
 * that action is still caught. Every overload ends in the core CancellationToken version. Timeout
 * overloads link a timer-based token source with the caller's token and turn a timer-caused
 * cancellation into a TimeoutException. TimeSpan overloads validate and convert to milliseconds,
 * and WaitForNext overloads pass a null action. The handler is attached before the action runs and
 * detached in a finally block on every path.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CalvoMex.Events.Extensions
{
    public static class EventRefExtensions
    {
        /// <summary>
        /// Message used by the millisecond overload's range check, where -1 means wait without a
        /// time limit.
        /// </summary>
        public const string MILLISECOND_TIMEOUT_OUTOFRANGE_MESSAGE = "Must be greater-than zero; or \"-1\" for infinite timeout";

        public const string TIMESPAN_TIMEOUT_OUTOFRANGE_MESSAGE = "TimeSpan.TotalMilliseconds must be greater-than zero and less-than int.MaxValue; or \"-1\" for infinite timeout";

        /// <exception cref="OperationCanceledException" />
        public static TEventArgs CallThenWaitForNext<TEventArgs>(this EventRef<TEventArgs> eventRef, Action? action, CancellationToken cancellationToken, Predicate<TEventArgs>? predicate = null)
        {
            // Completed by the handler with the matching event args, or cancelled by the token
            // registration; the caller blocks on its task.
            TaskCompletionSource<TEventArgs> eventTCS = new();

            try
            {
                // Disposing the registration at the end of the block removes the callback. If the
                // token is already cancelled, Register runs the callback at once, so the wait ends
                // immediately.
                using (cancellationToken.Register(() => eventTCS.TrySetCanceled(cancellationToken)))
                {
                    // Subscribing before the action runs means an event raised synchronously
                    // inside the action is not missed.
                    eventRef.Handler += HandleEvent;

                    action?.Invoke();
                    // GetAwaiter().GetResult() rethrows the TaskCanceledException itself rather
                    // than wrapping it in an AggregateException, which lets the catch below match
                    // it.
                    eventTCS.Task.GetAwaiter().GetResult();
                }
            }
            catch (TaskCanceledException exception)
            {
                // Rethrown as an OperationCanceledException that carries the token. The timeout
                // overload catches it and checks its own timer to decide between timeout and
                // caller cancellation.
                throw new OperationCanceledException($"Event did not raise with {typeof(TEventArgs)} as determined by {nameof(predicate)} before cancellation.", exception, cancellationToken);
            }
            finally
            {
                // Runs on success, on cancellation and when the action or predicate throws, so the
                // handler never stays attached after the call.
                eventRef.Handler -= HandleEvent;
            }

            // The task has already completed successfully here, so Result returns without
            // blocking.
            return eventTCS.Task.Result;

            void HandleEvent(object? sender, TEventArgs args) 
            {
                // A null predicate accepts the first event. TrySetResult ignores every event after
                // the first, so repeated raises before unsubscribing are harmless.
                if (predicate?.Invoke(args) ?? true)
                {
                    _ = eventTCS.TrySetResult(args);
                }
            }
        }

        /// <exception cref="TimeoutException" />
        /// <exception cref="OperationCanceledException" />
        public static TEventArgs CallThenWaitForNext<TEventArgs>(this EventRef<TEventArgs> eventRef, Action? action, int millisecondTimeout, CancellationToken cancellationToken, Predicate<TEventArgs>? predicate = null)
        {
            // -1 is accepted because the CancellationTokenSource(int) constructor treats it as an
            // infinite delay, so only the caller's token can end the wait.
            if (millisecondTimeout < -1) 
            {
                throw new ArgumentOutOfRangeException(nameof(millisecondTimeout), MILLISECOND_TIMEOUT_OUTOFRANGE_MESSAGE);
            }

            using CancellationTokenSource timeoutSource = new(millisecondTimeout);

            try
            {
                // The linked source cancels when either the timer or the caller's token does, and
                // that single token is passed to the core overload.
                using var composedSource = CancellationTokenSource.CreateLinkedTokenSource(timeoutSource.Token, cancellationToken);
                return eventRef.CallThenWaitForNext(action, composedSource.Token, predicate);
            }
            catch (OperationCanceledException exception) when (timeoutSource.IsCancellationRequested)
            {
                // Reached only when the timer has fired. For example, with a 500 ms timeout and no
                // matching event, the timer cancels the wait and this TimeoutException is thrown.
                // A cancellation from the caller's token alone passes through unchanged.
                throw new TimeoutException($"Event did not raise with {typeof(TEventArgs)} as determined by {nameof(predicate)} before timeout.", exception);
            }
        }

        /// <exception cref="TimeoutException" />
        /// <exception cref="OperationCanceledException" />
        public static TEventArgs CallThenWaitForNext<TEventArgs>(this EventRef<TEventArgs> eventRef, Action? action, int millisecondTimeout, Predicate<TEventArgs>? predicate = null)
            => eventRef.CallThenWaitForNext(action, millisecondTimeout, CancellationToken.None, predicate);

        /// <exception cref="ArgumentOutOfRangeException"/>
        /// <exception cref="TimeoutException"/>
        /// <exception cref="OperationCanceledException"/>
        public static TEventArgs CallThenWaitForNext<TEventArgs>(this EventRef<TEventArgs> eventRef, Action? action, TimeSpan timeout, CancellationToken cancellationToken, Predicate<TEventArgs>? predicate = null)
        {
            // Checked on the double value before the cast, so an oversized span is rejected
            // instead of wrapping around. TimeSpan.FromMilliseconds(-1) passes and becomes the
            // infinite timeout.
            if (timeout.TotalMilliseconds < -1 || timeout.TotalMilliseconds > int.MaxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(timeout), TIMESPAN_TIMEOUT_OUTOFRANGE_MESSAGE);
            }

            // The cast truncates toward zero, so 1.9 ms becomes a 1 ms timeout.
            return eventRef.CallThenWaitForNext(action, (int)timeout.TotalMilliseconds, cancellationToken, predicate);
        }

        /// <exception cref="ArgumentOutOfRangeException"/>
        /// <exception cref="TimeoutException"/>
        /// <exception cref="OperationCanceledException"/>
        public static TEventArgs CallThenWaitForNext<TEventArgs>(this EventRef<TEventArgs> eventRef, Action? action, TimeSpan timeout, Predicate<TEventArgs>? predicate = null)
            => eventRef.CallThenWaitForNext(action, timeout, CancellationToken.None, predicate);

        /// <exception cref="OperationCanceledException" />
        public static TEventArgs CallThenWaitForNext<TEventArgs>(this EventRef<TEventArgs> eventRef, Action? action, Predicate<TEventArgs>? predicate = null)
            => eventRef.CallThenWaitForNext(action, CancellationToken.None, predicate);


        #region Effectful Overloads

        /// <exception cref="OperationCanceledException" />
        public static TEventArgs WaitForNext<TEventArgs>(this EventRef<TEventArgs> eventRef, CancellationToken cancellationToken, Predicate<TEventArgs>? predicate = null)
            => eventRef.CallThenWaitForNext(null, cancellationToken, predicate);

        /// <exception cref="TimeoutException" />
        /// <exception cref="OperationCanceledException" />
        public static TEventArgs WaitForNext<TEventArgs>(this EventRef<TEventArgs> eventRef, int millisecondTimeout, CancellationToken cancellationToken, Predicate<TEventArgs>? predicate = null)
            => eventRef.CallThenWaitForNext(null, millisecondTimeout, cancellationToken, predicate);

        /// <exception cref="TimeoutException" />
        /// <exception cref="OperationCanceledException" />
        public static TEventArgs WaitForNext<TEventArgs>(this EventRef<TEventArgs> eventRef, int millisecondTimeout, Predicate<TEventArgs>? predicate = null)
            => eventRef.CallThenWaitForNext(null, millisecondTimeout, predicate);

        /// <exception cref="ArgumentOutOfRangeException"/>
        /// <exception cref="TimeoutException"/>
        /// <exception cref="OperationCanceledException"/>
        public static TEventArgs WaitForNext<TEventArgs>(this EventRef<TEventArgs> eventRef, TimeSpan timeout, CancellationToken cancellationToken, Predicate<TEventArgs>? predicate = null)
            => eventRef.CallThenWaitForNext(null, timeout, cancellationToken, predicate);

        /// <exception cref="ArgumentOutOfRangeException"/>
        /// <exception cref="TimeoutException"/>
        /// <exception cref="OperationCanceledException"/>
        public static TEventArgs WaitForNext<TEventArgs>(this EventRef<TEventArgs> eventRef, TimeSpan timeout, Predicate<TEventArgs>? predicate = null)
            => eventRef.CallThenWaitForNext(null, timeout, predicate);

        /// <exception cref="OperationCanceledException" />
        public static TEventArgs WaitForNext<TEventArgs>(this EventRef<TEventArgs> eventRef, Predicate<TEventArgs>? predicate = null)
            => eventRef.CallThenWaitForNext(null, predicate);

        #endregion
    }
}
