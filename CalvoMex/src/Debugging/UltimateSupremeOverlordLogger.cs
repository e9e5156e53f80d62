/*
 * Buffers log lines in a shared queue and flushes them from a timer, 5 seconds after first use and
 * then every 2 seconds. Each log name's lines go to Logging/<name>_YY_MM_DD.log under AppFullPath,
 * and each line is stamped with the flush time, not the time it was queued.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CalvoMex.Data;
using CalvoMex.Extensions;

namespace CalvoMex.Debugging
{
	public static class UltimateSupremeOverlordLogger
	{
		public static List<KeyValuePair<string, string>> Queue = new List<KeyValuePair<string, string>>();
		/// <summary>
		/// Keeping the timer in a static field starts it when the class is first used and keeps it
		/// from being collected.
		/// </summary>
		private static Timer FileWriteTimer = new Timer(WriteQueueToFile, null, 5000, 2000);

		private static void WriteQueueToFile(object state)
		{
			try
			{
				// The queue lock is held for the whole flush, file writes included, so Log callers
				// wait until it ends.
				lock (Queue)
				while (Queue.Any())
				{
					string logName = Queue.First().Key;
					// Substring(2) keeps the last two year digits; for the log "General" on day 7
					// of month 3 this gives General_YY_03_07.log.
					string filename = logName + "_" + DateTime.Now.Year.ToString().Substring(2) + "_" + DateTime.Now.Month.ToString().PadLeft(2, '0') + "_" + DateTime.Now.Day.ToString().PadLeft(2, '0') + ".log";
					List<string> ActuallyWritten = new List<string>();
					Queue.Where(k => k.Key == logName).Select(k => k.Value).ForEach(s =>
					{
						s = s + " - " + DateTime.Now.Hour.ToString().PadLeft(2, '0') + ":" +
						    DateTime.Now.Minute.ToString().PadLeft(2, '0') + ":" + DateTime.Now.Second.ToString().PadLeft(2, '0');
						ActuallyWritten.Add(s);
					});
					Queue.RemoveAll(k => k.Key == logName);

					try
					{
						// A failed append is dropped, and its lines are already removed from the
						// queue.
						System.IO.File.AppendAllLines(Path.Combine(Settings.AppFullPath, "Logging", filename), ActuallyWritten);
					}
					catch
					{
						//ignored
					}

				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The queue is shared with the timer thread under a lock on the queue.
		/// </summary>
		public static void Log(string stringToLog, string logFile = "General")
		{
			KeyValuePair<string, string> toLog = new KeyValuePair<string, string>(logFile, stringToLog);
			lock (Queue) Queue.Add(toLog);
		}
	}
}
