/*
 * Shows a vehicle-complete message and forwards a button press to the main view model. The
 * single-argument ExtraDataHandler writes its text into the VehicleComplete text block, and the
 * click handler calls VehicleComplete on the MainViewModel in DataContext. The other IExtensibleUI
 * members have empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data.Interfaces;
using PLS.ViewModels;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for VehicleCompleteControl.xaml
    /// </summary>
    public partial class VehicleCompleteControl : UserControl, IExtensibleUI
    {
        public VehicleCompleteControl()
        {
            InitializeComponent();
        }


        public void AddMeasurements(List<Measurement> measurements)
        {
            
        }

        public void EmptyMeasurements()
        {
           
        }

        public void ExtraDataHandler(string data)
        {
            // Each call overwrites the displayed text.
            VehicleComplete.Text = data;
        }

        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            
        }

        public void HandleCommand(string command)
        {
            
        }

        public void SetCommandHandler(Action<string> command)
        {
           
        }

        public void SetCurrentLocation(Location currentLocation)
        {
            
        }

        public void SetCurrentModel(Model currentModel)
        {
           
        }

        private void VehicleCompleteButton_Click(object sender, RoutedEventArgs e)
        {
            // A DataContext of another type makes this cast throw InvalidCastException, and a null
            // one makes the next call throw.
            var vm = (MainViewModel)DataContext;
            vm.VehicleComplete();
        }

        public void DisableAllBoxes()
        {
            
        }

        public void DisableUselessButtons()
        {
            
        }
    }
}
