using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using DataLocation = CalvoMex.EZAnything.Data.Models.Location;
using Model = CalvoMex.EZAnything.Data.Models.Model;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for LHFRWindowControl.xaml
    /// </summary>
    public partial class LHFRWindowControl : UserControl, IExtensibleUI
    {
        /// <summary>
        /// The control starts on the left front door until SetCurrentLocation supplies a location.
        /// </summary>
        private DoorLocation CurrentDoorLocation = DoorLocation.LeftFront;
        private CalvoMex.EZAnything.Data.Models.Model CurrentModel;
        private DataLocation CurrentLocation;

        public LHFRWindowControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="measurements">The list of measurements from the trailer</param>
        public void AddMeasurements(List<Measurement> measurements)
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        public void DisableAllBoxes()
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        public void DisableUselessButtons()
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        public void EmptyMeasurements()
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="data">The data to be handled</param>
        public void ExtraDataHandler(string data)
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="extraData1">The data to be handled</param>
        /// <param name="extraData2">The data to be handled</param>
        public void ExtraDataHandler(string extraData1, string extraData2)
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="command">The command to be handled</param>
        public void HandleCommand(string command)
        {

        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="command">The function to add to command event</param>
        public void SetCommandHandler(Action<string> command)
        {
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="currentLocation">The location to be handled</param>
        public void SetCurrentLocation(DataLocation currentLocation)
        {
            // currentLocation must not be null, because its Door is read directly.
            CurrentLocation = currentLocation;
            // The door from this location selects which image UpdateData requests.
            CurrentDoorLocation = currentLocation.Door;
            UpdateData();
        }

        /// <summary>
        /// The IExtensibleUI function
        /// </summary>
        /// <param name="currentModel">The current model</param>
        public void SetCurrentModel(Model currentModel)
        {
            // A null model is accepted. UpdateData then does nothing.
            CurrentModel = currentModel;
            UpdateData();
        }

        /// <summary>
        /// Requests the door image of the current model for the current door location
        /// </summary>
        private void UpdateData()
        {
            // Nothing is requested until a model has been set. The result of DoorImage is not kept
            // by this control.
            CurrentModel?.DoorImage(CurrentDoorLocation);
        }
    }
}
