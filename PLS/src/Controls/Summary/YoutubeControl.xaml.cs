/*
 * Turns a command into an embedded web page in the summary area through IExtensibleUI.
 * HandleCommand shows a valid web address in the browser control and hides the address box and
 * submit button. The measurement, location, model and button members are empty.
 */
using CalvoMex.EZAnything.Data.Models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;


namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for YoutubeControl.xaml
    /// </summary>
    public partial class YoutubeControl : UserControl, CalvoMex.EZAnything.Data.Interfaces.IExtensibleUI
    {
        /// <summary>
        /// Holds the callback passed to SetCommandHandler.
        /// </summary>
        private Action<string> commandHandler;

        public YoutubeControl()
        {
            InitializeComponent();
        }
        public void EmptyMeasurements()
        {

        }
        public void AddMeasurements(List<Measurement> measurements)
        {
        }
        public void ExtraDataHandler(string data) { }
        /// <summary>
        /// Forwards to the one-argument overload and drops the second value.
        /// </summary>
        public void ExtraDataHandler(string extraData1, string extraData2)
        => ExtraDataHandler(extraData1);

        public void SetCommandHandler(Action<string> command)
        {
            this.commandHandler = command;
        }
        public void HandleCommand(string command)
        {
            if (Uri.TryCreate(command, UriKind.Absolute, out Uri uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps))
            {
                UrlBox.Visibility = Visibility.Collapsed;
                SubmitButton.Visibility = Visibility.Collapsed;
                Browser.Source = uriResult;
                Browser.Visibility = Visibility.Visible;
            }
           

        }

        public void SetCurrentLocation(Location currentLocation)
        {

        }

        public void SetCurrentModel(Model currentModel)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        public void DisableAllBoxes()
        {
        
        }

        public void DisableUselessButtons()
        {
        
        }
    }
}
