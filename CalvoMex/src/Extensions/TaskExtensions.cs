/*
 * Copies the outcome of one task onto a separate TaskCompletionSource task: its result, its inner
 * exceptions or its cancellation. ToCompletionSource builds the source with the original's
 * AsyncState and AttachedToParent option. A synchronous continuation then completes the source as
 * soon as the original finishes. AsResultTask does this for a task with no result, giving it
 * VoidTaskResult.Default, while AsHotTask goes through ForwardResult.
 */
using CalvoMex.Tasks;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CalvoMex.Extensions
{
	public static class TaskExtensions
	{
		#region AsResultTask methods.

		public static Task<VoidTaskResult> AsResultTask(this Task task)
		{
			var tcs = task.ToCompletionSource();

			task.ContinueWith (antecedent =>
			{
				switch (antecedent.Status)
				{
					case TaskStatus.RanToCompletion:
						{
							tcs.SetResult(VoidTaskResult.Default);
							break;
						}
					case TaskStatus.Faulted:
						{
							// Passing InnerExceptions rather than the AggregateException keeps the
							// new task's exceptions nested the same way as the original's.
							tcs.SetException(antecedent.Exception.InnerExceptions);
							break;
						}
					case TaskStatus.Canceled:
						{
							tcs.SetCanceled();
							break;
						}
					default:
						{
							throw new System.ArgumentException("Task not finished as expected.", nameof(antecedent));
						}
				}
			}, TaskContinuationOptions.ExecuteSynchronously);

			return tcs.Task;
		}

		#endregion // AsResultTask methods.

		#region AsHotTask methods.

		public static Task<TResult> AsHotTask<TResult> (this Task<TResult> task)
		{
			var tcs = task.ToCompletionSource();

			task.ForwardResult(tcs);

			return tcs.Task;
		}

		#endregion // AsHotTask methods.

		#region ForwardResult methods.

		/// <summary>
		/// The returned task's bool is the TrySet result, which is false if the source was already
		/// completed elsewhere.
		/// </summary>
		public static Task<bool> ForwardResult<TResult> (this Task<TResult> task, TaskCompletionSource<TResult> source)
		{
			return task.ContinueWith(antecedent =>
			{
				switch (antecedent.Status)
				{
					case TaskStatus.RanToCompletion:
					{
						return source.TrySetResult(antecedent.Result);
					}
					case TaskStatus.Faulted:
					{
						return source.TrySetException(antecedent.Exception.InnerExceptions);
					}
					case TaskStatus.Canceled:
					{
						// Takes the token from an OperationCanceledException if one is found. When
						// Exception is null, the empty sequence gives the default token.
						return source.TrySetCanceled((antecedent.Exception?.InnerExceptions ?? Enumerable.Empty<System.Exception>())
							.OfType<System.OperationCanceledException>()
							.Select(a => a.CancellationToken)
							.FirstOrDefault());
					}
					default:
					{
						throw new System.ArgumentException("Task not finished as expected.", nameof(antecedent));
					}
				}
			}, TaskContinuationOptions.ExecuteSynchronously);
		}

		#endregion // ForwardResult methods.

		#region ToCompletionSource methods.

		public static TaskCompletionSource<TResult> ToCompletionSource<TResult> (this Task task)
		{
			// Only the AttachedToParent bit of the original's creation options is kept.
			return new TaskCompletionSource<TResult>(
				task.AsyncState,
				task.CreationOptions & TaskCreationOptions.AttachedToParent);
		}

		public static TaskCompletionSource<VoidTaskResult> ToCompletionSource(this Task task)
		{
			return task.ToCompletionSource<VoidTaskResult>();
		}

		public static TaskCompletionSource<TResult> ToCompletionSource<TResult> (this Task<TResult> task)
		{
			return ((Task)task).ToCompletionSource<TResult>();
		}

		#endregion // ToCompletionSource methods.
	}
}
