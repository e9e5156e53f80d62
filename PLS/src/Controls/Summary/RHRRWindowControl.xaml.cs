/*
 * Summary panel implementing IExtensibleUI in which only SetCurrentLocation and SetCurrentModel
 * act. Each keeps its argument and calls UpdateData, which asks the current model for the door
 * image of the current door. Calls may arrive in any order, since UpdateData skips the request
 * while no model is set and uses the initial door value while no location is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Gauges;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for RHRRWindowControl.xaml 
    /// </summary>
    public partial class RHRRWindowControl : UserControl, IExtensibleUI
    {
        #region Properties

        /// <summary>
        /// The initial door is RHFR, and SetCurrentLocation overwrites it with the location's Door
        /// before UpdateData runs.
        /// </summary>
        private DoorLocation CurrentDoorLocation { get; set; } = DoorLocation.RHFR;

        private Model CurrentModel { get; set; }
        
        private Location CurrentLocation { get; set; }

        #endregion

        public RHRRWindowControl()
        {
            InitializeComponent();
        }

        #region Public Methods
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
            CurrentLocation = currentLocation;
            // The door is copied before UpdateData so the request uses the new location's door,
            // and a null location fails here.
            this.CurrentDoorLocation = currentLocation.Door;
            this.UpdateData();

        }

        public void SetCurrentModel(Model currentModel)
        {
            CurrentModel = currentModel;
            this.UpdateData();
        }
        #endregion

        #region Private Methods

        private void UpdateData()
        {
            if (CurrentModel != null)
            {
                CurrentModel.DoorImage(CurrentDoorLocation);
            }
        }

        #endregion
    }
}
