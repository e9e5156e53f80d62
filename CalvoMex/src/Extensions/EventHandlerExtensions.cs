/*
 * Invokes an event handler only when it is not null, so raising an event with no subscribers does
 * nothing instead of throwing.
 */
using System;

namespace CalvoMex.Extensions
{
	public static class EventHandlerExtensions
	{
		public static void SafeInvoke (this EventHandler handler, object sender, EventArgs e)
		{
			if (handler is { })
			{
				handler(sender, e);
			}
		}

		public static void SafeInvoke<T> (this EventHandler<T> handler, object sender, T e)
			where T : EventArgs
		{
			if (handler is { })
			{
				handler(sender, e);
			}
		}
	}
}
