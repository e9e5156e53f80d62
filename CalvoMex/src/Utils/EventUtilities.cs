/*
 * Turns waiting for an event into a blocking call. A temporary handler completes a
 * TaskCompletionSource with the first event args that pass the optional predicate. An optional
 * System.Timers.Timer cancels that source when the timeout elapses. Every public overload ends up
 * in the TimeSpan version of DoThenWaitForNext, where -1 milliseconds means wait forever. The
 * event is passed by ref, so the handler is added to and removed from the caller's own delegate.
 */
using System;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using ElapsedEventHandler = System.Timers.ElapsedEventHandler;

namespace CalvoMex.Utils
{
    /// <summary>
    /// Helpers for making our arcane event-driven interface more succinct
    /// </summary>
    public static class EventUtilities
    {
        /// <summary>
        /// Passes -1 milliseconds, for which no timer is created, so this waits indefinitely.
        /// </summary>
        public static TEventArgs DoThenWaitForNext<TEventArgs>(Action @do, ref EventHandler<TEventArgs> @event, Predicate<TEventArgs> predicate = null) => DoThenWaitForNext(@do, ref @event, TimeSpan.FromMilliseconds(-1), predicate);

        /// <inheritdoc cref="DoThenWaitForNext{TEventArgs}(Action, ref EventHandler{TEventArgs}, Predicate{TEventArgs})"/>
        public static TEventArgs DoThenWaitForNext<TEventArgs>(Action @do, ref EventHandler<TEventArgs> @event, int millisecondTimeout, Predicate<TEventArgs> predicate = null) => DoThenWaitForNext(@do, ref @event, TimeSpan.FromMilliseconds(millisecondTimeout), predicate);

        /// <summary>
        /// Runs the <paramref name="do"/> action after subscribing to <paramref name="event"/>, waits for
        /// first <paramref name="event"/> to raise that satisfies <paramref name="predicate"/> before 
        /// <paramref name="timeout"/>
        /// </summary>
        /// <returns>The event args of the raised event</returns>
        /// <exception cref="TimeoutException">Timeout was reached or cancelled before receipt of 
        /// a satisfactory event notification</exception>
        public static TEventArgs DoThenWaitForNext<TEventArgs>(Action @do, ref EventHandler<TEventArgs> @event, TimeSpan timeout, Predicate<TEventArgs> predicate = null) 
        {
            // Only exactly -1 may be zero or below; for example -1 disables the timer, while 0 or
            // -5 throws.
            if (timeout.TotalMilliseconds <= 0 && timeout.TotalMilliseconds != -1) throw new ArgumentOutOfRangeException(nameof(timeout), @"Must be greater-than zero; or ""-1"" for infinite timeout");
        
            var eventTCS = new TaskCompletionSource<TEventArgs>();
            var timer = (timeout.TotalMilliseconds != -1) ? new Timer(timeout.TotalMilliseconds) : null;
            // Try* calls let whichever comes first, a matching event or the timer, decide the
            // outcome; later calls are ignored.
            var timeoutHandler = new ElapsedEventHandler((sender, e) => eventTCS.TrySetCanceled());
            if (timer != null) timer.Elapsed += timeoutHandler;
            var eventFilter = new EventHandler<TEventArgs>((sender, args) => {
                // With no predicate, every raised event completes the wait.
                var predicateExit = predicate?.Invoke(args) ?? true;
                if (predicateExit) eventTCS.TrySetResult(args);
            });
            try
            {
                // Subscribing before running the action means an event raised synchronously inside
                // the action is still caught.
                @event += eventFilter;
                @do?.Invoke();
                // The timer starts after the action returns, so the action's own run time is not
                // counted against the timeout.
                timer?.Start();
                // Blocks the calling thread and throws TaskCanceledException if the timer
                // cancelled the source first.
                eventTCS.Task.GetAwaiter().GetResult();
                timer?.Stop();
                return eventTCS.Task.Result;
            }
            catch (TaskCanceledException ex)
            {
                throw new TimeoutException($"Event did not raise with {typeof(TEventArgs)} as determined by {nameof(predicate)} before {nameof(timeout)}.", ex);
            }
            finally
            {
                // Detaches on success, timeout or an exception from the action, so the handler
                // does not outlive this call.
                @event -= eventFilter;
                if (timer != null) timer.Elapsed -= timeoutHandler;
            }
        }

        /// <summary>
        /// -1 selects the infinite-wait path.
        /// </summary>
        public static TEventArgs WaitForNext<TEventArgs>(ref EventHandler<TEventArgs> @event, Predicate<TEventArgs> predicate = null) => WaitForNext(ref @event, -1, predicate);

        /// <inheritdoc cref="WaitForNext{TEventArgs}(ref EventHandler{TEventArgs}, Predicate{TEventArgs})"/>
        public static TEventArgs WaitForNext<TEventArgs>(ref EventHandler<TEventArgs> @event, int millisecondTimeout, Predicate<TEventArgs> predicate = null) => WaitForNext(ref @event, TimeSpan.FromMilliseconds(millisecondTimeout), predicate);

        /// <inheritdoc cref="DoThenWaitForNext{TEventArgs}(Action, ref EventHandler{TEventArgs}, TimeSpan, Predicate{TEventArgs})"/>
        public static TEventArgs WaitForNext<TEventArgs>(ref EventHandler<TEventArgs> @event, TimeSpan timeout, Predicate<TEventArgs> predicate = null) => DoThenWaitForNext((Action)null, ref @event, timeout, predicate);
    }
}
