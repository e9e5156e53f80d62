using DevExpress.Xpf.Core;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.Summary
{
	/// <summary>
	/// Interaction logic for FailGraph.xaml
	/// </summary>
	public partial class FailGraph : UserControl, IExtensibleUI
	{
		/// <summary>
		/// Everything received, for all models; filtering by model happens in UpdateData.
		/// </summary>
		List<Measurement> Measurements = new List<Measurement>();

		Model CurrentModel;

		public FailGraph()
		{
			InitializeComponent();
		}


		public void EmptyMeasurements()
		{

		}

		/// <summary>
		/// Takes in measurements and runs UpdateData
		/// </summary>
		/// <param name="measurements"></param>

		public void AddMeasurements(List<Measurement> measurements)
		{

			Measurements.AddRange(measurements);
			UpdateData();
		}


		public void SetCurrentModel(Model currentModel)
		{
			CurrentModel = currentModel;
			UpdateData();
		}

		public Point GetDimensions()//Returns dimensions for contained contentControl to use MainWindow if needed
		{
			return new Point(1, 1);
		}

		#region
		//Percent of all vehicles that have passed and failed
		public void UpdateData()
		{
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				// With no model or no measurements both slices are zero, which then shows the
				// NoPoint slice.
				if (CurrentModel == null)
				{
					PassingPoint.Value = 0;
					FailingPoint.Value = 0;
				}
				else if (Measurements.Any())
				{
					//Dictionary saving fails by each door location scanned in
					Dictionary<DoorLocation, int> doorFailCount = new Dictionary<DoorLocation, int>();
					doorFailCount.Add(DoorLocation.LhFr, 0);
					doorFailCount.Add(DoorLocation.LhRr, 0);
					doorFailCount.Add(DoorLocation.RhFr, 0);
					doorFailCount.Add(DoorLocation.RhRr, 0);
					doorFailCount.Add(DoorLocation.Tk, 0);
					doorFailCount.Add(DoorLocation.Hd, 0);
					doorFailCount.Add(DoorLocation.Unknown, 0);

					List<Vehicle> failVehicles = new List<Vehicle>();

					//For each vehicle
					IEnumerable<Vehicle> AllTheVehicles = Measurements.Where(m => m.Model == CurrentModel)
					.DistinctBy(m => m.Location.Vehicle)
					.Select(m => m.Location.Vehicle);

					AllTheVehicles.ForEach(v =>
					{
						Boolean vehicleFailed = false;
						//Go through vehicle measurements
						IEnumerable<Measurement> thisVehicleMeasurements = Measurements.Where(m => m.Location.Vehicle == v);

						//for each of the doors
						doorFailCount.ToList().ForEach(dict =>//Enumerating the Dictionary
						{
							//Get measurement
							IEnumerable<Measurement> thisVehicleDoorMeasurement = thisVehicleMeasurements
							.Where(m => m.Location.Door == dict.Key && m.IsGapMeasurement);

							// A door counts only when it has a gap measurement, and only its
							// newest one decides pass or fail.
							if (thisVehicleDoorMeasurement.Any())
							{
								//are they pass or fail
								if (thisVehicleDoorMeasurement.MaxBy(m => m.TimeStamp).Verdict == Verdict.Fail)
								{
									//Add them
									doorFailCount[dict.Key]++;


									// A vehicle with several failing doors is added once per door;
									// the Distinct below reduces it to one entry.
									failVehicles.Add(v);
									vehicleFailed = true;
								}
							}

						}
						);
						return;
					});
					failVehicles = failVehicles.ToList().Distinct().ToList();
					//Now average the value and store it //Dispatch it as well, so user input can occur
					Application.Current?.Dispatcher.Invoke(new Action(() =>
					{
						// AllTheVehicles is re-enumerated here against the current Measurements
						// list.
						int vehicleCount = AllTheVehicles.Count();
						if (vehicleCount == 0)
						{
							PassingPoint.Value = 0;
							FailingPoint.Value = 0;
							return;
						}
						// Percentages are truncated to whole numbers, so the two slices can total
						// 99, e.g. 1 fail in 3 vehicles gives 66 and 33.
						PassingPoint.Value = (int)(100 - ((double)failVehicles.Count() / (double)vehicleCount * 100));
						FailingPoint.Value = (int)(((double)failVehicles.Count() / (double)vehicleCount * 100));
					}));

				}
				else
				{
					PassingPoint.Value = 0;
					FailingPoint.Value = 0;
				}
				// NoPoint fills the whole pie only when there is nothing to show.
				if (PassingPoint.Value == 0 && FailingPoint.Value == 0)
				{
					NoPoint.Value = 100;
				}
				else
				{
					NoPoint.Value = 0;
				}
			}));
		}
		#endregion


		public void ExtraDataHandler(string data)
		{

		}

		public void ExtraDataHandler(string extraData1, string extraData2)
		{
			ExtraDataHandler(extraData1);
		}

		public void SetCurrentLocation(Location currentLocation)
		{
		}

		public void SetCommandHandler(Action<string> command)
		{
			throw new NotImplementedException();
		}

		public void HandleCommand(string command)
		{
		}

		/// <summary>
		/// N/A
		/// </summary>
		public void DisableAllBoxes()
        {

        }

		/// <summary>
		/// N/A
		/// </summary>
		public void DisableUselessButtons()
        {

        }
	}
}
