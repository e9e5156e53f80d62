/*
 * Lets an object attach its own context to any exception thrown while a delegate runs on it.
 * Contextualize runs the delegate and, on failure, calls the object's SetData with the exception
 * before rethrowing it.
 */
using System;

namespace CalvoMex.Methods
{
	public interface IExceptionData
	{
		void SetData(Exception exception);
	}
	public static class ExceptionData
	{
		public static void SetData<TExceptionData>(this Exception e, TExceptionData data)
			where TExceptionData : IExceptionData
		{ data.SetData(e); }

		public static void Contextualize<TContext>(this TContext context, Action<TContext> action)
			where TContext : IExceptionData
		{
			try { action(context); }
			catch (Exception e) when (!e.Data.IsReadOnly) { context.SetData(e); throw; }
		}
		public static TResult Contextualize<TContext, TResult>(this TContext context, Func<TContext, TResult> func)
			where TContext : IExceptionData
		{
			try { return func(context); }
			catch (Exception e) when (!e.Data.IsReadOnly) { context.SetData(e); throw; }
		}
	}
}
