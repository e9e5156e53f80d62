using System;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Core;

namespace PLS.Controls.CustomDialogs;

/// <summary>
/// Interaction logic for UserPasswordPrompt.xaml.
/// </summary>
public partial class UserPasswordPrompt : DXWindow
{
    #region Import User32.dll
    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);


    const int SW_HIDE = 0;
    const int SW_SHOWNORMAL = 1;
    const int SW_SHOWMINIMIZED = 2;
    const int SW_SHOWMAXIMIZED = 3;
    const int SW_SHOWNOACTIVATE = 4;
    const int SW_RESTORE = 9;
    const int SW_SHOWDEFAULT = 10;


    [DllImport("User32.dll")]
    private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

    [DllImport("User32.dll")]
    private static extern bool IsIconic(IntPtr hWnd);
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="UserPasswordPrompt"/> class.
    /// </summary>
    public UserPasswordPrompt()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Validates password then opens the PLS Wizard.
    /// </summary>
    /// <param name="sender">WPF event sender.</param>
    /// <param name="e">WPF event arguments.</param>
    private void btnSubmit_Click(object sender, RoutedEventArgs e)
    {
        if (bxpass.Password == "PASSWORD_PLACEHOLDER")
        {
            try
            {
                string location = Assembly.GetEntryAssembly().Location;
                // Removes the last seven characters of the entry assembly path, which assumes the
                // file name is exactly seven characters long, so the wizard folder resolves next
                // to it.
                location = location.Substring(0, location.Length - 7);
                location += "PLS Wizard\\PLS Wizard.exe";

                if (File.Exists(location))
                {
                    // CheckIfWizardRunning returns true when no wizard process exists, so this
                    // branch starts a new one.
                    if (CheckIfWizardRunning())
                    {
                        // If the wizard file is missing, nothing is started, no message is shown,
                        // and the prompt still closes.
                        Process proc = new();
                        proc.StartInfo.FileName = location;
                        proc.Start();
                    }
                    else
                    {
                        //Get all processes running on the local computer.
                        Process[] localByName = Process.GetProcessesByName("PLS Wizard");
                        if (localByName.Length > 0)
                        {
                            Process currentProc = Process.GetCurrentProcess();

                            // Skips the first matching process when it is this process, so that
                            // its window is not the one brought forward.
                            int num = 0;
                            //These are needed because two instances of PLS Wizard are running even after startup is complete
                            if (localByName[0].Id == currentProc.Id)
                            {
                                num = 1;
                            }

                            // MainWindowHandle can be zero for a process that has no main window
                            // yet.
                            IntPtr hWnd = localByName[num].MainWindowHandle;

                            // A minimized window is restored first, because bringing it to the
                            // foreground alone would leave it minimized.
                            if (IsIconic(hWnd))
                                ShowWindowAsync(hWnd, SW_RESTORE);
                            SetForegroundWindow(hWnd);

                        }
                    }

                }
            }
            catch
            {
                // Any exception in locating or starting the wizard ends here, and the prompt still
                // closes afterwards.
                DXMessageBox.Show("We encountered a problem trying to locate PLS Wizard.  Please get in touch with Northwind Instruments.", "Error Locating File", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            Close();
        }
        else
        {
            DXMessageBox.Show("Incorrect Password", "Invalid Password", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            // The box is cleared on a wrong password so the next attempt starts empty.
            bxpass.Clear();
        }

    }

    /// <summary>
    /// Closes the <see cref="UserPasswordPrompt"/> popup.
    /// </summary>
    /// <param name="sender">WPF event sender.</param>
    /// <param name="e">WPF event arguments.</param>
    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Checks for existing processes running under the name "PLS Wizard".
    /// </summary>
    /// <returns>True if no processes are found, false if any are found.</returns>
    private bool CheckIfWizardRunning()
    {
        Process[] localByName = Process.GetProcessesByName("PLS Wizard");
        return localByName.Length == 0;
    }

    /// <summary>
    /// Opens the on-screen touch keyboard when the password box is touched.
    /// </summary>
    private void TouchDown_Down(object sender, TouchEventArgs e)
    {
        ProcessStartInfo startInfo = new();
        startInfo.FileName = @"C:\Program Files\Common Files\Microsoft Shared\ink\TabTip.exe";

        try
        {
            Process.Start(startInfo);
        }
        catch
        {
            // The execution of the keyboard will fail if the path does not exist.
        }
    }

    /// <summary>
    /// Makes it so you no longer have to click the submit button when you are done entering a password.
    /// </summary>
    private void EnterPress(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
            btnSubmit_Click(sender, new RoutedEventArgs { });
    }
}
