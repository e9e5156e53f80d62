/*
 * Sets up the WPF application object for a named profile. The constructor registers QuickConverter
 * namespaces and turns logging on or off from that profile's settings folder. The startup handler
 * takes the profile from the first command-line argument, deals with a running wizard, and allows
 * one running instance per profile through a token file that holds the owning process ID. It then
 * hooks an app-domain handler for unhandled exceptions, plus class handlers that make TextBox
 * instances select their whole text when focused. On an unhandled exception, ExceptionLog gathers
 * the day's logs, an exception text and a screenshot into a scratch folder and zips it into an
 * Exceptions folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using CalvoMex.DRM;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.Debugging;
using PLS.Controls.Summary;
using Application = System.Windows.Application;
using MessageBox = System.Windows.Forms.MessageBox;
using TextBox = System.Windows.Controls.TextBox;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using PLS.Utils;
using PLS.PLSSettings;
using Screen = System.Windows.Forms.Screen;
using Point = System.Windows.Point;
using MessageBoxAlias = System.Windows.MessageBox;

namespace PLS
{
    public partial class App : Application
    {
        /// <summary>
        /// Built in the constructor, before OnStartup runs.
        /// </summary>
        public ProductChecker AppProductChecker;

        /// <summary>
        /// Each profile has its own folder, e.g. the default "PLS" gives
        /// C:\Users\Public\Documents\CalvoMex\PLS\. The token, the logs and the exception zips
        /// all sit under it.
        /// </summary>
        private string PLSInstancebasepath { get { return $@"C:\Users\Public\Documents\CalvoMex\{StartupParam}\"; } }

        /// <summary>
        /// Set when the wizard launched this instance
        /// </summary>
        public bool LaunchedFromWizard;

        /// <summary>
        /// Name of the token file used for singlular instance checking for processes
        /// </summary>
        private string PLSTokenTxt { get { return "Token.txt"; } }

        /// <summary>
        /// Selects the profile folder used by PLSInstancebasepath. OnStartup replaces it with a
        /// non-empty first argument, then maps "WizardOKRunPLS" back to "PLS".
        /// </summary>
        public string StartupParam
        {
            get => startupparam;
            set => startupparam = value;
        }
        private string startupparam = "PLS";

        public App()
        {
            // QuickConverter expressions can only name types whose namespaces are registered here;
            // object, decimal and double all add System.
            QuickConverter.EquationTokenizer.AddNamespace(typeof(object));
            QuickConverter.EquationTokenizer.AddNamespace(typeof(Visibility));
            QuickConverter.EquationTokenizer.AddNamespace(typeof(ToleranceGroup));
            QuickConverter.EquationTokenizer.AddNamespace(typeof(decimal));
            QuickConverter.EquationTokenizer.AddNamespace(typeof(double));

            // Application.Current is already this instance, but OnStartup has not read the
            // arguments yet, so StartupParam still holds its initial "PLS" here.
            var settingsPath = $@"C:\Users\Public\Documents\CalvoMex\{((App)Current).StartupParam}\Settings\";

            if (Directory.Exists(settingsPath))
            {
                var appSettings = new PLSSettingsWrapper(new CalvoMex.Data.Settings(new List<string> { settingsPath }, "Settings"));

                // Only the exact string "True" enables logging, so "true" or a missing setting
                // leaves it off; a missing settings folder also leaves it off.
                if (appSettings.GetSetting<string>("LoggingEnabled", "False") == "True")
                {
                    Utility.EnableLogging(true);
                }
                else
                {
                    Utility.EnableLogging(false);
                }
            }
            else
            {
                Utility.EnableLogging(false);
            }

            AppProductChecker = new ProductChecker(Product.PLS, 0);
        }

        /// <summary>
        /// Handles the startup event of the WPF App
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnStartup(object sender, StartupEventArgs e)
        {
            // An argument of "Lab", for example, makes every profile path end in \Lab\ instead of
            // \PLS\.
            if (e.Args.Length != 0 && e.Args[0] != "") // if we have a start-up parameter
            {
                StartupParam = e.Args[0];
            }

            //Instancing token check
            var runningProcesses = Process.GetProcesses();

            // Cannot launch PLS while the Wizard is active
            if (runningProcesses.Any(x => x.ProcessName == "PLS Wizard") && StartupParam != "WizardOKRunPLS")
            {
                // A wizard process blocks startup unless the wizard itself passed
                // "WizardOKRunPLS". OK kills every wizard process and carries on, while Cancel
                // ends this process with exit code 0.
                if (MessageBoxAlias.Show(
                        "You cannot run PLS while the wizard is active. \r\n\nClick 'OK' to close wizard \r\n\nClick 'Cancel' to close PLS. \r\n\nWarning: Unsaved changes to PLS Wizard will be lost. ",
                        "Attention", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                {
                    ShutDownRendaBex();
                }
                else
                {
                    // Closing this instance instead
                    Environment.Exit(0);
                }
            }

            //To allow for wizard to tell PLS to launch
            if (StartupParam == "WizardOKRunPLS")
            {
                // This mapping must come after the wizard check, or that check would see "PLS" and
                // block. It must also come before the token check, so the token lands in the PLS
                // folder rather than one named after the flag.
                StartupParam = "PLS";
                LaunchedFromWizard = true;
            }

            // The token file holds the process ID of the last instance that started with this
            // profile.
            if (File.Exists(Path.Combine(PLSInstancebasepath, PLSTokenTxt)))
            {
                var pID = File.ReadAllText(Path.Combine(PLSInstancebasepath, PLSTokenTxt));

                var instance = runningProcesses.FirstOrDefault(x => x.Id.ToString() == pID);

                // Matching on process name as well as ID keeps a stale token from blocking
                // startup. For example, if the token says 4120 but process 4120 is now some other
                // program, startup continues and the token is overwritten.
                if (instance != null && instance.ProcessName == "PLS")
                {
                    Environment.Exit(0);
                }
            }

            var token = Process.GetCurrentProcess().Id.ToString();
            // The profile folder may not exist on first run, and WriteAllText would fail without
            // it.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(PLSInstancebasepath, PLSTokenTxt)));
            File.WriteAllText(Path.Combine(PLSInstancebasepath, PLSTokenTxt), token);
            // End of singular instance checking

            Console.WriteLine(Environment.NewLine + "PLS Starting");

            // Registered before the splash screen and handlers, so failures in the rest of startup
            // are also logged and zipped.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomainOnUnhandledException);

            DXSplashScreen.Show<PLS.Controls.SplashScreen>();

            // Handle when the text box gets focus
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));

            // Passing true makes these handlers run even when another handler has already marked
            // the event handled.
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyHandleMouseButton), true);
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(SelectAllText), true);
        }

        /// <summary>
        /// Kill the Wizard
        /// </summary>
        private void ShutDownRendaBex()
        {
            try
            {
                var currentProcessName = Process.GetCurrentProcess().ProcessName;

                // Every process with the wizard's name is killed, not just the first one.
                Process[] runningWizards = Process.GetProcessesByName("PLS Wizard");

                if (runningWizards.Length > 0)
                {
                    foreach (Process singleInstance in runningWizards)
                    {
                        singleInstance.Kill();
                    }
                }
            }
            catch (Exception e)
            {
                // A failed kill, for example from access denied, only writes to the console and
                // startup continues.
                Console.WriteLine("Unable to shutdown wizard");
            }
        }

        /// <summary>
        /// Handles when a text box gets focus
        /// </summary>
        /// <param name="sender">The text box</param>
        /// <param name="e"></param>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Registered only as a TextBox class handler, so sender is expected to be a TextBox.
            var textBox = sender as TextBox;
            textBox.Focus();
            textBox.SelectAll();
        }

        private static void SelectivelyHandleMouseButton(object sender,
            MouseButtonEventArgs e)
        {
            var textBox = sender as TextBox;

            // Fires only for a click on the text area of a TextBox that does not yet have keyboard
            // focus. Clicks in an already focused box still place the caret normally.
            if (textBox != null &&
                !textBox.IsKeyboardFocusWithin &&
                e.OriginalSource.GetType().Name == "TextBoxView")
            {
                // Marking the click handled stops it from placing the caret, which would otherwise
                // clear the selection that focusing makes.
                e.Handled = true;
                textBox.Focus();
            }
        }

        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            // Uses OriginalSource, so a focus change that reaches the box from a child element
            // does not select its text.
            if (e.OriginalSource is TextBox textBox)
                textBox.SelectAll();
        }

        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The exception is logged first, then bundled by ExceptionLog, and only then shown to
            // the user.
            Logger.Log("CurrentDomainOnUnhandledException", LogType.ERROR, (Exception)e.ExceptionObject);
            ExceptionLog((Exception)e.ExceptionObject);

            Console.WriteLine($"PLS: UnhandledException {e.ExceptionObject}");

            // Invoke runs the message box on the UI thread because this handler can be raised on
            // any thread; the call blocks until the box is closed.
            Application.Current.Dispatcher.Invoke(() =>
            {
                DXMessageBox.Show(Current.MainWindow, e.ExceptionObject.ToString(),
                    "PLS Application Error", MessageBoxButton.OK, MessageBoxImage.Error);
            });

        }

        /// <summary>
        /// Generates the Log
        /// </summary>
        ///<param name="exception">The exception that can be logged</param>
        private void ExceptionLog(Exception exception)
        {
            //Create the Logs
            var logfilePath = $@"C:\Users\Public\Documents\CalvoMex\{((App)Current).StartupParam}\Logging\{"\\"}";
            // This scratch folder collects the files for one exception and is zipped at the end.
            var logFileTemp = logfilePath + @"\TempException" + "\\";

            // An existing scratch folder is emptied, so each zip holds only the current
            // exception's files; files that cannot be deleted are left in place.
            if (!Directory.Exists(logFileTemp))
            {
                Directory.CreateDirectory(logFileTemp);
            }
            else
            {
                try
                {
                    Array.ForEach(Directory.GetFiles(logFileTemp), File.Delete);
                }
                catch (Exception e)
                {
                    //Do nothing
                }
            }

            //Copying Log ,console and screen shot
            var EZAnythingLogPath = logfilePath + System.DateTime.Now.ToString("yyyy-MM-dd") + " EZAnythingLog.CSV";
            // Each source log is the day's file, named by date only. Its copy adds the time of
            // day, so repeated exceptions on one day do not overwrite each other.
            var EZAnythingLogDestination = logfilePath + @"TempException\" + System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + " EZAnythingLog.CSV";

            try
            {
                File.Copy(EZAnythingLogPath, EZAnythingLogDestination, true);
            }
            catch (Exception e)
            {
                //Do nothing
            }


            var EZConsolePath = logfilePath + System.DateTime.Now.ToString("yyyy-MM-dd") + " EZAnythingConsole.txt";
            var EZConsoleDestination = logfilePath + @"TempException\" + System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + " EZAnythingConsole.txt";

            try
            {
                File.Copy(EZConsolePath, EZConsoleDestination, true);
            }
            catch (Exception e)
            {
                //Do nothing
            }


            var PLSConsolePath = logfilePath + System.DateTime.Now.ToString("yyyy-MM-dd") + " PLSConsole.txt";
            var PLSConsoleDestination = logfilePath + @"TempException\" + System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + " PLSConsole.txt";

            try
            {
                File.Copy(PLSConsolePath, PLSConsoleDestination, true);
            }
            catch (Exception e)
            {
                //Do nothing
            }
            

            //Create an exception text file
            var exceptionFileStr = PLSInstancebasepath + @"Logging\TempException\" + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") +
                                   " Exception.txt";
            // Records the time and assembly version, then the full exception text and any inner
            // exception.
            var exceptionFileText = $@"{Environment.NewLine}@{DateTime.Now} v{Assembly.GetExecutingAssembly().GetName().Version} {Environment.NewLine}";
            exceptionFileText += "Exception Info: " + exception + Environment.NewLine + "Inner Exception: " + (exception?.InnerException?.ToString() ?? "No Inner Exception") + Environment.NewLine;
            try
            {
                File.WriteAllText(exceptionFileStr, exceptionFileText);
            }
            catch (Exception e)
            {
                //Do Nothing 
            }

            //Capture Screenshot
            var bitmap = new Bitmap(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // Captures only the primary screen, copying from its top-left corner into a bitmap of
            // the same size.
            Graphics.FromImage(bitmap).CopyFromScreen(System.Windows.Forms.Screen.PrimaryScreen.Bounds.X, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Y, 0, 0, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size, CopyPixelOperation.SourceCopy);
            // Unlike the other files, this path is built from Settings.AppFullPath rather than the
            // profile folder.
            var screenshotFilePath = Path.Combine(CalvoMex.Data.Settings.AppFullPath, "Logging\\TempException\\" + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + " Screenshot.png");

            try
            {
                bitmap.Save(screenshotFilePath, ImageFormat.Png);
            }
            catch (Exception)
            {
                //Do Nothing
            }


            //Zip logs and move zip to exception folder

            var logFromDirectory = PLSInstancebasepath + @"Logging\TempException\";
            // Zip names have one-second resolution.
            var exceptionZipPath = PLSInstancebasepath + @"\Logging\Exceptions\" + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + " Exception.Zip";


            try
            {
                //Move log to exception folder as zip
                if (!Directory.Exists(logfilePath + @"\Exceptions\"))
                {
                    Directory.CreateDirectory(logfilePath + @"\Exceptions\");
                }
                // Each step above sits in its own try block, so a failed copy, write or screenshot
                // still leaves the remaining files to be zipped here.
                ZipFile.CreateFromDirectory(logFromDirectory, exceptionZipPath);
            }
            catch (Exception e)
            {
                //Do Nothing 
            }
        }
    }
}
