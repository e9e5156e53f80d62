/*
 * Tracks the model and door location given by its host and, when either changes, calls the model's
 * DoorImage for that door. The door starts as TrunkWindow and is replaced by the door of any
 * location set later. The measurement, command and data members of IExtensibleUI have empty
 * bodies.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using PLS.Controls.Summary;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for TrunkWindowControl.xaml
    /// </summary>
    public partial class TrunkWindowControl : UserControl, IExtensibleUI
    {
        Model CurrentModel;
        Location CurrentLocation;
        /// <summary>
        /// Door used until SetCurrentLocation supplies one.
        /// </summary>
        DoorLocation CurrentDoorLocation = DoorLocation.TrunkWindow;

        public TrunkWindowControl()
        {
            InitializeComponent();
        }

        public void AddMeasurements(List<Measurement> measurements)
        {
            
        }

        public void DisableAllBoxes()
        {
            
        }

        public void DisableUselessButtons()
        {
            
        }

        public void EmptyMeasurements()
        {
            
        }

        public void ExtraDataHandler(string data)
        {
            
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
            // currentLocation must not be null; its Door replaces the stored door before the
            // refresh.
            CurrentLocation = currentLocation;
            CurrentDoorLocation = currentLocation.Door;

            UpdateData();
        }

        public void SetCurrentModel(Model currentModel)
        {
            CurrentModel = currentModel;

            UpdateData();
        }

        private void UpdateData()
        {
            // Nothing happens until a model has been set, so a location set first is only stored.
            if (CurrentModel != null)
            {
                CurrentModel.DoorImage(CurrentDoorLocation);
            }
        }
    }
}
