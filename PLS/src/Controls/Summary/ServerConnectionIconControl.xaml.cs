/*
 * Status control that shows server sync progress from the MainViewModel it takes as DataContext
 * and opens the server options dialog on click. The constructor subscribes to three view model
 * events, and Deregister, which is itself subscribed to ClearUI, removes all three. Both update
 * handlers go through the application dispatcher, so the label and bar are set on the UI thread
 * whichever thread raises the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PLS.ViewModels;
using PLS.Controls.CustomDialogs;
using PLS.Data;
using PLS.Data.Events;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for ServerConnectionIconControl.xaml 
    /// </summary>
    public partial class ServerConnectionIconControl : UserControl
    {
        public ServerConnectionIconControl()
        {
            // DataContext must already be a MainViewModel when InitializeComponent returns, or the
            // cast or the subscriptions that follow fail.
            InitializeComponent();
            ((MainViewModel)this.DataContext).ClearUI += Deregister;
            ((MainViewModel)this.DataContext).ProgressChanged += UpdateUI;
            ((MainViewModel)this.DataContext).ProgressBarChanged += UpdateProgressBar;
        }
        private void BtnServerConnection_Click(object sender, RoutedEventArgs e)
        {
            ServerOptionsWindow window = new ServerOptionsWindow();
            // ShowDialog blocks until the options window closes.
            window.ShowDialog();
        }
        public void UpdateUI(object sender, ExportChangedEvent e)
        {
            // When both strings are "0" the label is cleared; otherwise, for example, "3" and "10"
            // show "Day 3 out of 10".
            if (e.EventString == "0" && e.SecondString == "0")
            {
                Application.Current.Dispatcher.Invoke(() => lblProgress.Content = "");
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => lblProgress.Content = "Day " + e.EventString + " out of " + e.SecondString);

            }

        }
        public void UpdateProgressBar(object sender, ProgressUpdateEvent e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                connectionProgressBar.Maximum = e.Total;
                connectionProgressBar.Value = e.Current;
            });

        }
        public void Deregister(object sender, EventArgs e)
        {
            ((MainViewModel)this.DataContext).ClearUI -= Deregister;
            ((MainViewModel)this.DataContext).ProgressChanged -= UpdateUI;
            ((MainViewModel)this.DataContext).ProgressBarChanged -= UpdateProgressBar;
        }
    }
}
