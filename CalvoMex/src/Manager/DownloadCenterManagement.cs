using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;

namespace CalvoMex.Manager
{
    /// <summary>
    /// Class exposes logic for the Download Center.
    /// <para> - Installing Download Center</para>
    /// <para> - Physically managing Download Center files</para>
    /// <para> - Handling Download Center state</para>
    /// </summary>
    public static class DownloadCenterManagement
    {
        private const int SW_RESTORE = 9;
        static readonly String DOWNLOAD_DIRECTORY = "DownloadCenterDownload";
        static readonly String BASE_DOWNLOAD_PATH = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), DOWNLOAD_DIRECTORY);
        static readonly String FILE_NAME = "DownloadCenter_Installer.exe";
        static readonly String DLC_DOWNLOAD_FILE_PATH = System.IO.Path.Combine(BASE_DOWNLOAD_PATH, FILE_NAME);
        static readonly String DLC_INSTALL_PATH_FILE = @"C:\Users\Public\Documents\CalvoMex\DownloadCenter\DownloadCenter\DownloadCenter.ini";

        [DllImport("User32.dll")]
        static extern bool SetForegroundWindow(IntPtr handle);

        [DllImport("User32.dll")]
        static extern bool ShowWindow(IntPtr handle, int nCmdShow);

        [DllImport("User32.dll")]
        static extern bool IsIconic(IntPtr handle);

        /// <summary>
        /// Determines if a compatible version of Download Center is installed.
        /// </summary>
        /// <returns>String of installed version of Download Center if installed, else empty String.</returns>
        public static String IsDLCInstalled()
        {
            String installPath = String.Empty;

            if (File.Exists(DLC_INSTALL_PATH_FILE))
            {
                string[] lines = File.ReadAllLines(DLC_INSTALL_PATH_FILE);
                string dlcPath = lines[1].Substring(lines[1].IndexOf('=') + 1) + @"\DownloadCenter.exe";
                if (File.Exists(dlcPath))
                    installPath = dlcPath;
            }

            return installPath;
        }

        /// <summary>
        /// Launches Download Center with the release notes for the given product and its executable path.
        /// </summary>
        /// <param name="installPath">The path to DownloadCenter.exe obtained from IsDLCInstalled().</param>
        /// <param name="startingAppProcess">The process of the application which is calling this method.</param>
        /// <returns>True if lauch is successful, false if already running.</returns>
        public static bool LaunchDownloadCenter(string installPath, Process startingAppProcess)
        {
            return DownloadCenterManagement.LaunchDownloadCenter(installPath, startingAppProcess.ProcessName, startingAppProcess.MainModule.FileName);
        }
        /// <summary>
        ///  Launches Download Center with release notes for the core application.
        /// </summary>
        /// <param name="installPath">The path to DownloadCenter.exe obtained from IsDLCInstalled().</param>
        /// <returns>True if lauch is successful, false if already running.</returns>
        public static bool LaunchDownloadCenter(string installPath)
        {
            return DownloadCenterManagement.LaunchDownloadCenter(installPath, null, null);
        }
        /// <summary>
        /// Launcher method which handles both other overloads.
        /// </summary>
        public static bool LaunchDownloadCenter(string installPath, string productName, string exePath = null)
        {
            bool launched = false;
            if (Process.GetProcessesByName("DownloadCenter").Length == 0)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = installPath;
                startInfo.Arguments = GetLaunchArguments(productName, exePath);
                Process.Start(startInfo);
                launched = true;
            }
            return launched;
        }

        /// <summary>
        /// Handles the built string parameters for Download Center launch.
        /// </summary>
        private static string GetLaunchArguments(string productName = null, string exePath = null)
        {
            var args = new List<String>();

            if (!String.IsNullOrWhiteSpace(productName))
            {
                args.Add("/n \"" + productName + "\"");
            }
            if (!String.IsNullOrWhiteSpace(exePath))
            {
                args.Add("/p \"" + exePath + "\"");
            }

            return String.Join(" ", args);
        }


        /// <summary>
        /// Executes remote file grab and local file
        /// iniitialization
        /// </summary>
        /// <returns>bool-true:Download Center downloaded, false:no downloadable version for current platform found</returns>
        public static bool Download()
        {
            WebClient webClient = new WebClient();
            Uri downloadCenteUri = new Uri(@"https://downloadcenter.example/SoftwareUpdates/LatestDLC/LatestDLC.exe");

            Directory.CreateDirectory(BASE_DOWNLOAD_PATH);
            try
            {
                webClient.DownloadFileAsync(downloadCenteUri, DLC_DOWNLOAD_FILE_PATH);
                webClient.DownloadProgressChanged += wc_DownloadProgressChanged;
                webClient.DownloadFileCompleted += wc_DownloadFileCompleted;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Event handler for progress notification of the
        /// current Download Center install.
        /// </summary>
        private static void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            OnDownloadChaned(sender, e);
        }

        /// <summary>
        /// Event handler for completion notification of the
        /// current Download Center install.
        /// </summary>
        private static void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            OnDownloadFinished(sender, e);
        }


        /// <summary>
        /// Executes the current installer program for
        /// this local machine's Download Center instance.
        /// </summary>
        /// <returns>The running installer process, or null if no installer is available.</returns>
        public static Process RunInstaller()
        {
            if (File.Exists(DLC_DOWNLOAD_FILE_PATH))
            {
                try
                {
                    return Process.Start(DLC_DOWNLOAD_FILE_PATH);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
            return null;
        }

        /// <summary>
        /// Checks for a running instance of Download Center.
        /// </summary>
        /// <returns>True if Download Center is running, else false.</returns>
        public static bool DownloadCenterIsRunning()
        {
            bool isRunning = false;
            try
            {
                if (Process.GetProcesses().ToList().FirstOrDefault(x => x.ProcessName == "DownloadCenter") != null)
                    isRunning = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            return isRunning;
        }

        /// <summary>
        /// Brings up the running instance of Download Center main window in front
        /// of the currently active application.
        /// </summary>
        public static void BringDLCForward()
        {
            try
            {
                Process downloadCenterProc = Process.GetProcesses().ToList().FirstOrDefault(x => x.ProcessName == "DownloadCenter");
                if (downloadCenterProc != null)
                {
                    IntPtr handle = downloadCenterProc.MainWindowHandle;
                    if (IsIconic(handle))
                        ShowWindow(handle, SW_RESTORE);
                    SetForegroundWindow(handle);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Occurs when the download is finished.
        /// </summary>
        public static event EventHandler<AsyncCompletedEventArgs> DownloadFinished;

        /// <summary>
        /// Raises the <see cref="DownloadFinished"/> event.
        /// </summary>
        /// <param name="sender">The object which raised the event.</param>
        /// <param name="e">The completion data of the download.</param>
        public static void OnDownloadFinished(object sender, AsyncCompletedEventArgs e)
        {
            EventHandler<AsyncCompletedEventArgs> handler = DownloadFinished;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Occurs when the download is in progress.
        /// </summary>
        public static event EventHandler<DownloadProgressChangedEventArgs> DownloadChanged;

        /// <summary>
        /// Raises the <see cref="DownloadChanged"/> event.
        /// </summary>
        /// <param name="sender">The object which raised the event.</param>
        /// <param name="e">The progress data of the download.</param>
        public static void OnDownloadChaned(object sender, DownloadProgressChangedEventArgs e)
        {
            EventHandler<DownloadProgressChangedEventArgs> handler = DownloadChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public static event EventHandler<EventArgs> CloseDownloadWindow;

        public static void OnCloseDownloadWindow(object sender, EventArgs e)
        {
            EventHandler<EventArgs> handler = CloseDownloadWindow;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
