/*
 * Static logging helper that prints each entry to the console and also appends it to a file. The
 * shared LogLock serialises writers within this process, and any file error is printed instead of
 * thrown.
 */
using System;
using System.IO;

using System.Reflection;

using CalvoMex.Data;
using ClosedXML.Excel;

namespace CalvoMex.BarcodeInput.Scanner
{
    /// <summary>
    /// Writes scanner log lines to ZebraScanner.log under Settings.CalvoMexLoggingPath.
    /// </summary>
    public class ZebraScannerLogging
    {
        public static object LogLock = new object();

        public static void Log(string message, ScannerLogType type = ScannerLogType.Debug, Exception ex = null)
        {
            string path = Path.Combine(Settings.CalvoMexLoggingPath, "ZebraScanner.log");

            // Each entry starts with a blank line, then "@", the local time, the level, "v" with
            // the executing assembly's version, and the message.
            string line = Environment.NewLine + "@" + DateTime.Now + $" - {type} v{Assembly.GetExecutingAssembly().GetName().Version} " + message + Environment.NewLine;
            if (ex != null)
            {
                // A missing inner exception is written as "NULL".
                line += " - Exception Info: " + ex?.ToString() + Environment.NewLine + "Inner Exception: " + (ex?.InnerException?.ToString() ?? "NULL") + Environment.NewLine;
            }

            lock (LogLock)
            {
                try
                {
                    Console.WriteLine(line);
                    // Creates and closes an empty file first, so the append that follows has a
                    // target.
                    if (!File.Exists(path))
                    {
                        File.Create(path).Close();
                    }
                    if (File.Exists(path))
                    {
                        File.AppendAllText(path, line);
                    }
                }
                catch (Exception eSecondary)
                {
                    Console.WriteLine(eSecondary.ToString());
                }
            }
        }
    }
}
