/*
 * IMethod marks a type that carries its own exception context. Do forwards to Contextualize, so
 * any exception from the delegate gets the method's data before it propagates.
 */
using System;

namespace CalvoMex.Methods
{
	public interface IMethod<TMethod> : IExceptionData
		where TMethod : IMethod<TMethod>
	{ }
	public static class Method
	{
		public static void Do<TMethod>(this TMethod method, Action<TMethod> action)
			where TMethod : IMethod<TMethod>
		{ method.Contextualize(action); }

		public static TResult Do<TMethod, TResult>(this TMethod method, Func<TMethod, TResult> func)
			where TMethod : IMethod<TMethod>
		{ return method.Contextualize(func); }
	}
}
