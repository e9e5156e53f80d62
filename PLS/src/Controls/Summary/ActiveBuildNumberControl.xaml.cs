/*
 * Shows the main view model's temporary build number in a text element. Of all the IExtensibleUI
 * members, only SetCurrentModel does any work. It reads TempBuildNumber from the DataContext, then
 * sets the text, tooltip and colour through the application dispatcher.
 */
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using PLS.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PLS.Controls.Summary
{
    public partial class ActiveBuildNumberControl : UserControl, IExtensibleUI
    {
        public ActiveBuildNumberControl()
        {
            InitializeComponent();
        }

        // IExtensibleUI members that this control does not use are left empty
        public void EmptyMeasurements() { }
        public void AddMeasurements(System.Collections.Generic.List<Measurement> measurements) { }
        public void ExtraDataHandler(string data) { }
        public void ExtraDataHandler(string extraData1, string extraData2) { }
        public Point GetDimensions() { return new Point(0, 0); }
        public void SetCommandHandler(Action<string> command) { }
        public void HandleCommand(string command) { }
        public void DisableAllBoxes() { }
        public void DisableUselessButtons() { }
        public void SetCurrentLocation(Location currentLocation) { }

        /// <summary>
        /// The currentModel argument is not used, because the value comes from the DataContext. The
        /// DataContext must be a MainViewModel, or the cast fails.
        /// </summary>
        public void SetCurrentModel(Model currentModel)
        {
            var viewModel = (MainViewModel)DataContext;
            var buildNumber = viewModel.TempBuildNumber;

            // The build number is read before dispatching. Invoke then runs the update
            // synchronously on the UI thread, so this method can be called from another thread and
            // returns only once the update is applied.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A blank build number only turns the text yellow. The previous text and tooltip
                // stay in place.
                if (string.IsNullOrWhiteSpace(buildNumber))
                {
                    BuildNumberText.Foreground = Brushes.LightGoldenrodYellow;
                    return;
                }

                BuildNumberText.Text = buildNumber;
                BuildNumberText.Foreground = Brushes.White;
                BuildNumberText.ToolTip = buildNumber;
            });
        }
    }
}
