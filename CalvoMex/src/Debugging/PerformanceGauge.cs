using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace CalvoMex.Debugging
{
	/// <summary>
	/// Times named sections with stopwatches held in two parallel static lists, where one index
	/// pairs a label with its stopwatch.
	/// </summary>
	public class PerformanceGauge
	{
		private static readonly List<Stopwatch> Timers = new List<Stopwatch>();
		private static readonly List<string> TimerText = new List<string>();

		public static void Start(string text)
		{
			var gauge = new Stopwatch();
			Timers.Add(gauge);
			TimerText.Add(text);
			gauge.Start();
		}

		/// <summary>
		/// A repeated label stops the earliest started timer; an unknown label gives index -1, and
		/// the list access throws.
		/// </summary>
		public static void Stop(string text)
		{
			int index = TimerText.IndexOf(text);
			Timers[index].Stop();
			Console.WriteLine("{0}: {1}", TimerText[index], Timers[index].Elapsed);
			Timers.RemoveAt(index);
			TimerText.RemoveAt(index);
		}
	}
}
