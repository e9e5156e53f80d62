/*
 * Hosts a button that opens the settings window as a modal dialog over the control's
 * MainViewModel, plus a text box that shows text supplied by the host. Measurement, model,
 * location and disabling calls do nothing, and the command members throw NotImplementedException.
 */
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for SettingsButtonControl.xaml
    /// </summary>
    public partial class SettingsButtonControl : UserControl, IExtensibleUI
    {
        public SettingsButtonControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // DataContext must be a MainViewModel or the cast throws. ShowDialog blocks this
            // handler until the window closes.
            SettingsWindow settingsWindow = new((MainViewModel)DataContext);
            settingsWindow.ShowDialog();
        }

        public void EmptyMeasurements() { }

        public void AddMeasurements(List<Measurement> measurements) { }

        public void SetCurrentModel(Model currentModel) { }

        public void SetCurrentLocation(Location currentLocation) { }

        /// <summary>
        /// Shows the host's value as given; the two-argument overload passes on only the first one.
        /// </summary>
        public void ExtraDataHandler(string data) { MyTextBox.Text = data; }

        public void ExtraDataHandler(string extraData1, string extraData2)
        { ExtraDataHandler(extraData1); }

        public void SetCommandHandler(System.Action<string> command) { throw new NotImplementedException(); }

        public void HandleCommand(string command) { throw new NotImplementedException(); }

        public void DisableAllBoxes()
        {
            //do nothing
        }

        public void DisableUselessButtons()
        {
            //do nothing
        }
    }
}
