/*
 * Draws a trend chart of gap measurements for one door or a pair of doors, chosen by the ExtraData
 * string or, when that is null, by a GraphSettings entry. Every measurement passed in is kept, and
 * those for the current model are also copied into a second list. The constructor, AddMeasurements
 * and SetCurrentModel set RedrawGraph, and UpdateData redraws on the UI dispatcher only when that
 * flag is set, clearing it first. The first watched door feeds PrimarySeries and sets the
 * tolerance lines, the title and the Y range; a second door feeds SecondarySeries.
 */
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.Extensions;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.Summary
{
	/// <summary>
	/// Interaction logic for DoorTrendControl.xaml
	/// </summary>
	public partial class DoorTrendControl : UserControl, IExtensibleUI
	{
		List<Measurement> AllMeasurements = new List<Measurement>();
		/// <summary>
		/// Holds only measurements whose Model equals CurrentModel; SetCurrentModel rebuilds it
		/// from AllMeasurements.
		/// </summary>
		List<Measurement> CurrentModelMeasurements = new List<Measurement>();
		Model CurrentModel;
		private string PLSBasePath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\";
		private string PLSInstanceSettingPath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)Application.Current).StartupParam + @"\Settings\";
		string ExtraData;
		/// <summary>
		/// Set by anything that changes what is charted; UpdateData returns at once while it is
		/// false.
		/// </summary>
		bool RedrawGraph = false;
		MainViewModel mainVM;

		public DoorTrendControl()
		{
			this.InitializeComponent();
			// Kept for ConvertToUnit in UpdateData; it is read from DataContext only here, at
			// construction.
			mainVM = (MainViewModel)DataContext;

			// The second series is shown only when two doors are watched, such as "front" or
			// "rear".
			if (GetRelevantDoors().Count() == 1)
            {
				SecondarySeries.Visible = false;
            }
            else
            {
				SecondarySeries.Visible = true;
			}

			if (((MainViewModel)this.DataContext).CurrentLocation != null)
			{
				RedrawGraph = true;
				Location loc = ((MainViewModel)this.DataContext).CurrentLocation;
				CurrentModel = ((MainViewModel)this.DataContext).CurrentModel;
				SetCurrentLocation(loc);
			}
		}

		public void EmptyMeasurements()
		{

		}

		/// <summary>
		/// Takes in measurements, adds to list, and then runs UpdateData
		/// </summary>
		/// <param name="measurements"></param>
		public void AddMeasurements(List<Measurement> measurements)
		{
			foreach (Measurement m in measurements)
			{
				if (m == null) continue;

				AllMeasurements.Add(m);

				if (m.Model == CurrentModel)
				{
					CurrentModelMeasurements.Add(m);
					// Measurements for other doors are still stored, but only a watched door of
					// the current model triggers a redraw.
					if (GetRelevantDoors().Any(d => m.Location.Door == d))
					{
						RedrawGraph = true;
					}
				}
			}

			UpdateData();
		}

		public void ExtraDataHandler(string data)
		{
			ExtraData = data;

			// Same visibility rule as the constructor, rerun because the new string can change how
			// many doors are watched.
			if (GetRelevantDoors().Count() == 1)
			{
				SecondarySeries.Visible = false;
			}
			else
			{
				SecondarySeries.Visible = true;
			}
		}

		public void ExtraDataHandler(string extraData1, string extraData2)
		{
			// The second string is not used.
			ExtraDataHandler(extraData1);
		}

		public List<DoorLocation> GetRelevantDoors()
        {
			List<DoorLocation> watchedDoors = new List<DoorLocation>();

			// With no ExtraData, the "DoorTrendControl" setting is read from GraphSettings in the
			// instance Settings folder, with "Left Front" as the default. Only the first
			// comma-separated entry is used, and it is cached in ExtraData, so later calls skip
			// the settings read. Example: "rear,front" gives "rear", so LhRr and RhRr are watched.
			if (ExtraData == null)
			{
				List<string> controls = new List<string>();
				List<string> PaintPLSSettingsPath = new List<string>() { PLSInstanceSettingPath };
				CalvoMex.Data.Settings GraphSettings = new CalvoMex.Data.Settings(PaintPLSSettingsPath, "GraphSettings");

				string val = GraphSettings.GetSetting<string>("DoorTrendControl", "Left Front");

				foreach (string cont in val.Split(','))
				{
					controls.Add(cont);
				}
				ExtraData = controls[0];

			}
			// Matching ignores case. Any unrecognised string falls to the default, the front pair.
			// List order matters: index 0 drives the primary series and the tolerances.
			switch (ExtraData.ToLower())
			{
				case "lhfr":
				case "left front":
					watchedDoors.Add(DoorLocation.LhFr);
					break;
				case "lhrr":
				case "left rear":
					watchedDoors.Add(DoorLocation.LhRr);
					break;
				case "rhfr":
				case "right front":
					watchedDoors.Add(DoorLocation.RhFr);
					break;
				case "rhrr":
				case "right rear":
					watchedDoors.Add(DoorLocation.RhRr);
					break;
				case "hood":
				case "hd":
					watchedDoors.Add(DoorLocation.Hd);
					break;
				case "tk":
				case "trunk":
					watchedDoors.Add(DoorLocation.Tk);
					break;
				case "front":
					watchedDoors.Add(DoorLocation.LhFr);
					watchedDoors.Add(DoorLocation.RhFr);
					break;
				case "rear":
				case "back":
					watchedDoors.Add(DoorLocation.LhRr);
					watchedDoors.Add(DoorLocation.RhRr);
					break;
				default:
					watchedDoors.Add(DoorLocation.LhFr);
					watchedDoors.Add(DoorLocation.RhFr);
					break;
			}
			return watchedDoors;
		}

		public void SetCommandHandler(Action<string> command)
		{
			// Commands are not supported; calling this throws.
			throw new NotImplementedException();
		}

		public void HandleCommand(string command)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Sets the current location
		/// </summary>
		/// <param name="currentLocation"></param>
		public void SetCurrentLocation(Location currentLocation)
		{
			// The location argument is not stored; the call only runs UpdateData, which draws only
			// if RedrawGraph is already set.
			UpdateData();
		}

		/// <summary>
		/// Sets the current model
		/// </summary>
		/// <param name="currentModel"></param>
		public void SetCurrentModel(Model currentModel)
		{
			// A redraw is forced only when the model actually changes.
			if (currentModel != this.CurrentModel)
			{
				RedrawGraph = true;
				this.CurrentModel = currentModel;
				CurrentModelMeasurements.Clear();
				CurrentModelMeasurements.AddRange(AllMeasurements.Where(m => m.Model == CurrentModel));
			}
			UpdateData();
		}

		public void UpdateData()
		{
			//If there is no need to redraw, don't
			if (!RedrawGraph) return;
			// The flag is cleared before the dispatched work runs.
			RedrawGraph = false;

			//Dispatch
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{

				if (CurrentModel != null)
				{

					//Set the title
					List<DoorLocation> watchedDoors = GetRelevantDoors();

					if (watchedDoors.Count() == 1)
                    {
						ChartTitle.Content = CurrentModel.DoorDisplayName(watchedDoors[0]) + " Trend Line";
					}
                    else
                    {
                        // For two doors the title follows the first door; the default case yields
                        // LhFr, giving "Front Trend Lines".
                        switch (watchedDoors[0])
                        {
							case DoorLocation.LhRr:
								ChartTitle.Content = "Rear Trend Lines";
								break;
							case DoorLocation.LhFr:
								ChartTitle.Content = "Front Trend Lines";
								break;
						}
                    }
										

					//Choose the spec lines to display
					double upper = CurrentModel.UpperTolerance(watchedDoors[0]);
					double lower = CurrentModel.LowerTolerance(watchedDoors[0]);
					UpperToleranceLine.Value = upper;
					LowerToleranceLine.Value = lower;

					//Figure out what the minimum and maximum display value will be
					if (upper < 0)
					{
						// A negative upper tolerance hides its line, and the top of the axis then
						// comes from lower + 150 if lower is positive. Otherwise the top is upper
						// + 100; for example, upper 300 gives a maximum of 400.
						UpperToleranceLine.Visible = false;
						if (lower > 0)
						{
							axisYRange.MaxValue = lower + 150;
						}
					}
					else
					{
						UpperToleranceLine.Visible = true;
						axisYRange.MaxValue = upper + 100;
					}

					if (lower < 0)
					{
						// Mirror of the upper case: lower 100 gives a minimum of 0, and a negative
						// lower with upper 200 gives 50.
						LowerToleranceLine.Visible = false;
						if (upper > 0)
						{
							axisYRange.MinValue = upper - 150;
						}
					}
					else
					{
						LowerToleranceLine.Visible = true;
						axisYRange.MinValue = lower - 100;
					}


					//Clear the current data points
					PrimarySeries.Points.Clear();
					SecondarySeries.Points.Clear();

					for (int i = 0; i < watchedDoors.Count(); i++)
					{
						List<Measurement> DoorMeasurements = CurrentModelMeasurements.Where(m => m.Location.Door == watchedDoors[i]).ToList();

						// Gap measurements are ordered newest first before being reduced to one
						// per vehicle, then reordered oldest first so the chart runs
						// chronologically.
						DoorMeasurements = DoorMeasurements.Where(m => m.IsGapMeasurement)
							.OrderByDescending(m => m.TimeStamp)
							.DistinctBy(m => m.Location.Vehicle)
							.OrderBy(m => m.TimeStamp).ToList();

						// The X value is the position in this list, not the timestamp.
						for (int count = 0; count < DoorMeasurements.Count(); count++)
						{
							// The conversion radius comes from the charted door, watchedDoors[i],
							// on this control's current model.
							double value = mainVM.ConvertToUnit(DoorMeasurements[count].AverageValue, DoorMeasurements[count].Type, CurrentModel.GetDoorRadiusByDoorLocation(watchedDoors[i], 1));

							//Add that mean to all relevant graphs
							if (i == 0)
							{
								PrimarySeries.Points.Add(new DevExpress.Xpf.Charts.SeriesPoint(count, value));
							}
							else
							{
								SecondarySeries.Points.Add(new DevExpress.Xpf.Charts.SeriesPoint(count, value));
							}
						}
					}

					// A nonzero lower tolerance applies the computed range. Otherwise the axis
					// runs from 0 to 1.5 × upper; for example, upper 200 gives 0 to 300.
					if (lower != 0)
					{
						xyDiagram2D.ActualAxisY.ActualVisualRange.MinValue = axisYRange.MinValue;
						xyDiagram2D.ActualAxisY.ActualVisualRange.MaxValue = axisYRange.MaxValue;
						xyDiagram2D.ActualAxisY.VisualRange.MaxValue = axisYRange.MaxValue;
						xyDiagram2D.ActualAxisY.VisualRange.MinValue = axisYRange.MinValue;
					}
					else
					{
						int min = 0;
						double max = (upper) + (upper / 2);
						xyDiagram2D.ActualAxisY.ActualVisualRange.MinValue = min;
						xyDiagram2D.ActualAxisY.ActualVisualRange.MaxValue = max;
					}

				}
				else
				{
					//No model selected, clear things.
					UpperToleranceLine.Visible = false;
					LowerToleranceLine.Visible = false;
				}

			}));
		}

		/// <summary>
		/// Part of IExtensibleUI; this control has nothing to disable.
		/// </summary>
		public void DisableAllBoxes()
        {

        }

		public void DisableUselessButtons()
        {

        }
	}
}
