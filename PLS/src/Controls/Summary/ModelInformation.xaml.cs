/*
 * Summarises gap-check results for one vehicle model in a user control. Callers add measurements
 * and set the current model, both are passed on to the embedded percentage graph, and each change
 * triggers a full recount on the UI thread. The recount finds the distinct vehicles measured for
 * the model and judges each door by its latest gap measurement. It then fills text blocks with the
 * vehicle count, the count of vehicles with a failing door, the passing percentage and the worst
 * door or doors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using CalvoMex;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.Extensions;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for ModelInformation.xaml
    /// </summary>
    public partial class ModelInformation : UserControl, IExtensibleUI
    {
        /// <summary>
        /// While null, UpdateData shows only the default strings.
        /// </summary>
        private Model TheModel;
        /// <summary>
        /// Grows with every AddMeasurements call and may hold measurements of other models;
        /// UpdateData filters by model when counting vehicles.
        /// </summary>
        private List<Measurement> Measurements = new List<Measurement>();
        /// <summary>
        /// These defaults fill the text blocks when no model is set or no vehicle of the model has
        /// been measured.
        /// </summary>
        private string DefaultModelString = "No Model Specified";
        private string DefaultVehiclesConsideredString = "0 Vehicles Considered";
        private string DefaultFailingVehiclesString = "0 Vehicles With Bad Doors";
        private string DefaultWorstDoorString = "No Worst Door";
        private string DefaultPercentageGraphString = "0%";

        public ModelInformation()
        {
            this.InitializeComponent();
        }

        public void EmptyMeasurements()
        {
        }

        /// <summary>
        /// Appends rather than replaces, so the summary always covers every batch received so far.
        /// </summary>
        public void AddMeasurements(List<Measurement> measurements)
        {
            Measurements.AddRange(measurements);
            PercentageGraph.AddMeasurements(measurements);
            UpdateData();
        }

        /// <summary>
        /// Setting a new model recounts the same accumulated measurements against that model.
        /// </summary>
        public void SetCurrentModel(Model currentModel)
        {
            this.TheModel = currentModel;
            PercentageGraph.SetCurrentModel(currentModel);
            UpdateData();
        }

        public void ExtraDataHandler(string data)
        {
        }

        /// <summary>
        /// The second argument is ignored and the first goes to the one-argument handler.
        /// </summary>
        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            this.ExtraDataHandler(extraData1);
        }

        private void UpdateData()
        {
            // Invoke runs the recount synchronously on the UI thread, so callers on other threads
            // can update the text blocks and wait until it finishes.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                Measurements = Measurements.Where(m => m != null).ToList();

                if (TheModel == null)
                {
                    ModelNameTxt.Text = DefaultModelString;
                    VehiclesConsideredTxt.Text = DefaultVehiclesConsideredString;
                    FailingVehiclesTxt.Text = DefaultFailingVehiclesString;
                    WorstDoorTxt.Text = DefaultWorstDoorString;
                    PercentageGraphTxt.Text = DefaultPercentageGraphString;
                    return;
                }

                ModelNameTxt.Text = TheModel.DisplayName;
                // Lazy query, evaluated anew by each Any, ForEach and Count below.
                IEnumerable<Vehicle> UniqueVehiclesInView = Measurements.Where(m => m.Model == TheModel).DistinctBy(m => m.Location.Vehicle).Select(m => m.Location.Vehicle);

                if (!(UniqueVehiclesInView.Any()))
                {
                    VehiclesConsideredTxt.Text = DefaultVehiclesConsideredString;
                    FailingVehiclesTxt.Text = DefaultFailingVehiclesString;
                    WorstDoorTxt.Text = DefaultWorstDoorString;
                    PercentageGraphTxt.Text = DefaultPercentageGraphString;
                    return;
                }

                // Every door starts at zero so ties include untouched doors; with no failures all
                // seven tie and the worst-door text falls back to the default.
                Dictionary<DoorLocation, int> doorFailCount = new Dictionary<DoorLocation, int>()
                {
                    { DoorLocation.FrontDriver, 0 },
                    { DoorLocation.MiddleDriver, 0 },
                    { DoorLocation.RearDriver, 0 },
                    { DoorLocation.FrontPassenger, 0 },
                    { DoorLocation.MiddlePassenger, 0 },
                    { DoorLocation.RearPassenger, 0 },
                    { DoorLocation.Unknown, 0 },
                };

                List<Vehicle> failVehicles = new List<Vehicle>();

                UniqueVehiclesInView.ForEach((v) =>
                {
                    bool vehicleFailed = false;

                    // Filters by vehicle only, not by model.
                    IEnumerable<Measurement> thisVehicleMeasurements = Measurements.Where(m => m.Location.Vehicle == v);

                    // ToList takes a snapshot so incrementing counts inside the loop does not
                    // change the dictionary being enumerated.
                    doorFailCount.ToList().ForEach((dict) =>
                    {
                        IEnumerable<Measurement> MeasurementsForFailedGaps = thisVehicleMeasurements.Where(m => m.Location.Door == dict.Key && m.IsGapMeasurement);

                        if (MeasurementsForFailedGaps.Any())
                        {
                            // Only the newest gap measurement of a door decides; an earlier fail
                            // followed by a later pass does not count.
                            if (MeasurementsForFailedGaps.MaxBy<Measurement, DateTime>(m => m.TimeStamp).Verdict == Verdict.Fail)
                            {
                                doorFailCount[dict.Key]++;
                                // A vehicle is added once per failing door, which is why the list
                                // is de-duplicated afterwards.
                                failVehicles.Add(v);
                                vehicleFailed = true;
                            }
                        }
                    });
                });

                failVehicles = failVehicles.ToList().Distinct().ToList();

                var mostFailedDoor = doorFailCount.MaxBy(d => d.Value);

                List<KeyValuePair<DoorLocation, int>> mostFailedDoors = doorFailCount.Where(d => d.Value == mostFailedDoor.Value).ToList();

                VehiclesConsideredTxt.Text = $"{UniqueVehiclesInView.Count()} Vehicles Considered";
                FailingVehiclesTxt.Text = $"{failVehicles.Count()} Vehicles with bad doors";
                // Shows the passing share, truncated by the int cast: 3 vehicles with 1 failing
                // gives 100 - 33.3 = 66.7, shown as 66%.
                PercentageGraphTxt.Text = $"{(int)(100 - ((double)failVehicles.Count() / (double)UniqueVehiclesInView.Count() * 100))}%";

                // More than two doors tied for the top count names no door.
                if (mostFailedDoors.Count() > 2)
                {
                    WorstDoorTxt.Text = DefaultWorstDoorString;
                }
                else if (mostFailedDoors.Count() == 2)
                {
                    // The two names appear in dictionary enumeration order.
                    WorstDoorTxt.Text = TheModel.DoorDisplayName(mostFailedDoors[0].Key) + " & " + TheModel.DoorDisplayName(mostFailedDoors[1].Key) + " are the worst.";
                }
                else
                    WorstDoorTxt.Text = $"The {TheModel.DoorDisplayName(mostFailedDoor.Key)} is terrible.";
            });

        }

        public void SetCurrentLocation(Location currentLocation)
        {
        }

        public void SetCommandHandler(Action<string> command)
        {
        }

        public void HandleCommand(string command)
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
