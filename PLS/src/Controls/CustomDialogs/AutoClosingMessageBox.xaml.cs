/*
 * Shows a title and message in a window that closes itself after a timer elapses. The constructor
 * starts the timer, and the Elapsed handler moves the close onto the UI thread.
 */
using DevExpress.Xpf.Core;
using System;
using System.Timers;

namespace PLS.Controls.CustomDialogs
{
    /// <summary>
    /// Interaction logic for AutoClosingMessageBox.xaml
    /// </summary>
    public partial class AutoClosingMessageBox : DXWindow
    {
        Timer timeoutTimer;
        public AutoClosingMessageBox(string title, string message, int time)
        {
            InitializeComponent();

            Title = title;
            Message.Text = message;
            timeoutTimer = new Timer();
            // System.Timers.Timer reads the interval in milliseconds, so 3000 closes the window
            // after about three seconds. A value of zero or less throws.
            timeoutTimer.Interval = time;
            timeoutTimer.Elapsed += StartCloseWindow;
            timeoutTimer.Start();
        }
        private void StartCloseWindow(object sender, ElapsedEventArgs e)
        {
            timeoutTimer.Stop();
            // Stopping the timer and unsubscribing means the close request runs once.
            timeoutTimer.Elapsed -= StartCloseWindow;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.Close();
            }));
        }
    }
}
