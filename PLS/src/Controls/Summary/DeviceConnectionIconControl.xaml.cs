/*
 * Hosts connection buttons that each open the settings window as a modal dialog over the control's
 * MainViewModel.
 */
using PLS.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;


namespace PLS.Controls.Summary
{
    public partial class DeviceConnectionIconControl : UserControl
    {
        public DeviceConnectionIconControl()
        {
            InitializeComponent();

        }

        private void BtnReconnectConnection_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the dialog closes; DataContext must be a MainViewModel or
            // the cast throws.
            SettingsWindow setWin = new SettingsWindow((MainViewModel)DataContext);
            setWin.ShowDialog();
        }

        private void BtnDeviceConnection_Click(object sender, RoutedEventArgs e)
        {
            // Opens the same dialog, but any exception from building or showing it is printed to
            // the console instead of propagating.
            try
            {
                SettingsWindow setWin = new SettingsWindow((MainViewModel)DataContext);
                setWin.ShowDialog();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
           
        }
    }
 }
