/*
 * Displays the active VIN in VinText and colors it by state read from the MainViewModel in
 * DataContext. SetCurrentLocation moves onto the UI thread, shows the location's vehicle VIN or
 * the localized placeholder, and turns the text red when the view model reports a rescanned VIN.
 * SetCurrentModel instead copies the view model's TempVinHolder into the text and tints it light
 * yellow when no model is set. Whichever of the two methods ran last decides what is shown. Both
 * methods need DataContext to hold a MainViewModel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PLS.Controls.Summary
{
    using CalvoMex.EZAnything.Data.Interfaces;
    using CalvoMex.EZAnything.Data.Models;
    using Properties;

    /// <summary>
    ///     Interaction logic for ActiveVinControl.xaml
    /// </summary>
    public partial class ActiveVinControl : UserControl, IExtensibleUI
    {
        public ActiveVinControl()
        {
            this.InitializeComponent();
            // Placeholder shown until a location or model arrives.
            this.VinText.Text = strings.NoActiveVINText;
        }

        public void EmptyMeasurements()
        {
        }

        public void AddMeasurements(List<Measurement> measurements)
        {
        }

        public void ExtraDataHandler(string data)
        {
        }

        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            this.ExtraDataHandler(extraData1);
        }

        public Point GetDimensions()
        {
            throw new NotImplementedException();
        }

        public void SetCommandHandler(Action<string> command)
        {
            throw new NotImplementedException();
        }

        public void HandleCommand(string command)
        {
            throw new NotImplementedException();
        }

        public void SetCurrentLocation(Location currentLocation)
        {
            // Invoke blocks the caller until the UI thread has applied the update, so this method
            // may be called from a background thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.VinText.Text = currentLocation?.Vehicle?.Vin ?? strings.NoActiveVINText;
                // A DataContext that is not a MainViewModel throws InvalidCastException here; a
                // null one throws NullReferenceException on the next line.
                var viewModel = (ViewModels.MainViewModel) this.DataContext;
                if (viewModel.RescannedVin)
                {
                    VinText.Foreground = (Brush) Brushes.Red;
                    VinText.ToolTip = "Measurement is being repeated";
                }
                else
                {
                    VinText.Foreground = (Brush) Brushes.White;
                    VinText.ToolTip = "New VIN entered";
                    
                }
            });
        }

        public void SetCurrentModel(Model currentModel)
        {
            var viewModel = (ViewModels.MainViewModel) this.DataContext;
            // This runs on the calling thread without the dispatcher, so callers must already be
            // on the UI thread.
            this.VinText.Text = viewModel.TempVinHolder;
            if (currentModel == null)
            {
                VinText.Foreground = Brushes.LightGoldenrodYellow;
                VinText.ToolTip = strings.NoActiveModelText;
            }
            else
            {
                VinText.Foreground = Brushes.White;
                VinText.ToolTip = "New VIN entered";
            }
        }

        public void DisableAllBoxes()
        {
        }

        public void DisableUselessButtons()
        {
        }
    }
}
