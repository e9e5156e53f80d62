/*
 * Writes timestamped log lines to the process console and to a text file. The file path is fixed
 * once from the app's startup parameter. Each WriteLine overload builds the same prefix and passes
 * the finished line to LogToFile. LogToFile appends only to a file that already exists and
 * swallows any I/O error, so logging never throws into the caller.
 */
using System;
using System.IO;

namespace PLS
{
    class Console
    {
        /// <summary>
        /// This is a static initializer, so App.Current must already be the running App with
        /// StartupParam set before any member of this class is first touched. Later changes to
        /// StartupParam do not affect this path.
        /// </summary>
        static string PLSConsolePath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)App.Current).StartupParam + @"\Logging\PLSLog.txt";


        public static bool AdvancedLogging = true;
        public static void Write(string message)
        {
        }

        public static void WriteLine(string message)
        {
            // hh is the 12-hour hour and FFF drops trailing zero fraction digits, so 14:05:07.120
            // prints its time part as 02:05:07.12.
            System.Console.WriteLine("PLS---: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToString("hh:mm:ss.FFF", System.Globalization.CultureInfo.InvariantCulture) + " " + message);
            LogToFile("PLS---: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToString("hh:mm:ss.FFF", System.Globalization.CultureInfo.InvariantCulture) + " " + message + Environment.NewLine);
        }

        public static void WriteLine(string message, object obj1, object obj2, object obj3)
        {
            // On the console write, the object arguments fill {0}-style placeholders in the
            // message through composite formatting.
            System.Console.WriteLine("PLS---: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToString("hh:mm:ss.FFF", System.Globalization.CultureInfo.InvariantCulture) + " " + message, obj1, obj2, obj3);
            LogToFile("PLS---: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToString("hh:mm:ss.FFF", System.Globalization.CultureInfo.InvariantCulture) + " " + message + Environment.NewLine);
        }

        public static void WriteLine(string message, object obj1, object obj2)
        {
            System.Console.WriteLine("PLS---: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToString("hh:mm:ss.FFF", System.Globalization.CultureInfo.InvariantCulture) + " " + message, obj1, obj2);
            LogToFile("PLS---: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToString("hh:mm:ss.FFF", System.Globalization.CultureInfo.InvariantCulture) + " " + message + Environment.NewLine);
        }

        public static void WriteLine(string message, object obj1)
        {
            System.Console.WriteLine("PLS---: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToString("hh:mm:ss.FFF", System.Globalization.CultureInfo.InvariantCulture) + " " + message, obj1);
            LogToFile("PLS---: " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToString("hh:mm:ss.FFF", System.Globalization.CultureInfo.InvariantCulture) + " " + message + Environment.NewLine);
        }

        public static void LogToFile(string message)
        {
            try
            {
                if (!Directory.Exists(CalvoMex.Data.Settings.AppFullPath + @"\Logging\"))
                    Directory.CreateDirectory(CalvoMex.Data.Settings.AppFullPath + @"\Logging\");
                // File.AppendAllText would create a missing file, but this Exists check drops
                // every line until a file is present at PLSConsolePath.
                if (File.Exists(PLSConsolePath))
                {
                    File.AppendAllText(PLSConsolePath, "");
                    File.AppendAllText(PLSConsolePath, message);
                }
            }
            catch (Exception)
            {

            }
        }
}
}
