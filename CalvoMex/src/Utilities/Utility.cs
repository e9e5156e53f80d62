/*
 * Starts the external update program with elevated rights and shows any launch failure in a dialog
 * instead of letting it propagate.
 */
using CalvoMex.UI.Windows;
using System;
using System.Windows;

namespace CalvoMex.Utilities
{
    class Utility
    {
        public static void CheckVersion()
        {
            // Invoke the Update utility exe in order to check for the -
            // newest version and update if necessary.
            try
            {
                System.Diagnostics.ProcessStartInfo procInfo = new System.Diagnostics.ProcessStartInfo();
                procInfo.UseShellExecute = true;
                procInfo.WorkingDirectory = System.Environment.CurrentDirectory;
                procInfo.FileName = "Update Utility.exe";
                // With UseShellExecute on, the runas verb asks for administrator rights; declining
                // the prompt throws, and the catch handles it.
                procInfo.Verb = "runas";
                // Start returns without waiting for the update to finish.
                System.Diagnostics.Process.Start(procInfo);
            }
            catch (Exception ex)
            {
                EZMDialogView.Show(ex.ToString(), "Failed to run update process. Please contact support.", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
