/*
 * Appends log entries to files under the logging path and echoes each one to the console. Log
 * writes to a fixed Metrology.log with local time, and the ThreadLogger overloads write to a
 * per-UTC-day file and take exception details from a task. Every entry carries the level and the
 * executing assembly's version, and file write failures are swallowed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CalvoMex.Extensions;
using Timer = System.Threading.Timer;

namespace CalvoMex.Debugging
{
	public class Logger
	{
		#region Logging Properties
		/// <summary>
		/// Serializes file appends from Log and the Task&lt;object&gt; overload of ThreadLogger;
		/// the Task overload appends without it.
		/// </summary>
		public static object LogLock = new object();
		#endregion

		#region Logging Methods
		public static void Log(string message, LogType type = LogType.Info, Exception ex = null)
		{
			// Log Directory
			var logFilePath = Path.Combine(Data.Settings.CalvoMexLoggingPath, "Metrology.log");

			// Each entry begins with a blank line, then "@" and the local time, the level, "v"
			// plus the assembly version, and the message.
			string stringToLog = string.Format("{0}@{1}", Environment.NewLine, DateTime.Now) + string.Format(" - {0} v{1} ", type, Assembly.GetExecutingAssembly().GetName().Version) + message + Environment.NewLine;

			// Append exception if not null
			if (ex != null)
			{
				// A missing inner exception is written as "NULL" so the line always has both
				// parts.
				stringToLog += " - Exception Info: " + ex?.ToString() + Environment.NewLine + "Inner Exception: " + (ex?.InnerException?.ToString() ?? "NULL") + Environment.NewLine;
			}

			lock (Logger.LogLock)
			{
				try
				{
					Console.WriteLine(stringToLog);
					File.AppendAllText(logFilePath, stringToLog);
				}
				catch (Exception ex2)
				{
					Console.Write(ex2.ToString());
				}
			}
		}

		/// <summary>
		/// The file name is the UTC date as yyyy-MM-dd.log; the entry shows task.Exception or
		/// "None" when the task did not fault.
		/// </summary>
		public static void ThreadLogger(string message, LogType type, Task<object> task)
		{
			// Log Directory
			var logFilePath = Path.Combine(Data.Settings.CalvoMexLoggingPath, DateTime.UtcNow.ToString("yyyy-MM-dd") + ".log");

			string stringToLog = string.Format("{0} @ {3} - {1} v{4} - Exception Info: {2}" + Environment.NewLine, type, message, task.Exception?.ToString() ?? "None", DateTime.UtcNow, Assembly.GetExecutingAssembly().GetName().Version);
			Console.WriteLine(stringToLog);

			try
			{
				lock (LogLock)
				{
					File.AppendAllText(logFilePath, stringToLog);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// appName does not appear in the entry.
		/// </summary>
		public static void ThreadLogger(string message, string appName, LogType type, Task task)
		{
			// Log Directory
			var logFilePath = Path.Combine(Data.Settings.CalvoMexLoggingPath, DateTime.UtcNow.ToString("yyyy-MM-dd") + ".log");

			string stringToLog = string.Format("{0} @ {3} - {1} v{4} - Exception Info: {2}" + Environment.NewLine, type, message, task.Exception?.ToString() ?? "None", DateTime.UtcNow, Assembly.GetExecutingAssembly().GetName().Version);
			Console.WriteLine(stringToLog);

			try
			{
				File.AppendAllText(logFilePath, stringToLog);
			}
			catch (Exception)
			{
			}
		}
		#endregion
	}

	public class ErrorEventArgs : EventArgs
	{
		public string ErrorMessage;
		public string FunctionName;
		public string ErrorTitle;
		public Exception Exception;
		public ErrorEventArgs() { }
	}
}
