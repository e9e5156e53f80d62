/*
 * Shows a clock in TimeBlock, refreshed once a second by a System.Timers.Timer whose ticks are
 * passed to the UI thread. The constructor subscribes Deregister to the MainViewModel's ClearUI
 * event. Deregister stops the timer and detaches both handlers, so the clock stops updating once
 * the UI is cleared.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.Summary
{
    using System.Timers;
    using CalvoMex.EZAnything.Data;
    using CalvoMex.EZAnything.Data.Models;
    using ViewModels;

    /// <summary>
    /// Interaction logic for CurrentDateTimeControl.xaml
    /// </summary>
    public partial class CurrentDateTimeControl : UserControl
    {
        private System.Timers.Timer myTimer;

        public CurrentDateTimeControl()
        {
            InitializeComponent();
            // The first tick fires after one second, so TimeBlock shows its XAML text until then.
            this.myTimer = new System.Timers.Timer(1000);
            this.myTimer.Elapsed += this.TimerElapsed;
            // The subscription below needs DataContext to hold a MainViewModel during
            // construction, otherwise the cast throws.
            this.myTimer.Start();

            ((MainViewModel)DataContext).ClearUI += Deregister;
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                // A comma decimal separator selects day-first, 24-hour output; any other culture
                // gets month-first output with a 12-hour clock and no AM/PM marker.
                if (Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                {
                    this.TimeBlock.Text = DateTime.Now.ToString("dd/MM/yyyy") + " " + DateTime.Now.ToString("HH:mm");
                }
                else
                {
                    this.TimeBlock.Text = DateTime.Now.ToString("MM/dd/yyyy") + " " + DateTime.Now.ToString("hh:mm");
                }
            });
        }

        public void ExtraDataHandler(string data)
        {
        }

        public void Deregister(object sender, EventArgs e)
        {
            this.myTimer.Stop();
            this.myTimer.Elapsed -= this.TimerElapsed;

            ((MainViewModel) this.DataContext).ClearUI -= Deregister;
        }
    }
}
