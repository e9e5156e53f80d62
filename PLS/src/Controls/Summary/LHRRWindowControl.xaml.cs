/*
 * Implements IExtensibleUI while keeping only the current model and door; every other member of
 * the interface has an empty body. SetCurrentLocation and SetCurrentModel each store their
 * argument and then call UpdateData. UpdateData asks the model for the image of the stored door,
 * and does nothing until a model has been set.
 */
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Location = CalvoMex.EZAnything.Data.Models.Location;

namespace PLS.Controls.Summary
{
  /// <summary>
  /// Interaction logic for LHRRWindowControl.xaml
  /// </summary>
  public partial class LHRRWindowControl : UserControl, IExtensibleUI
  {
    private CalvoMex.EZAnything.Data.Models.Model CurrentModel;
    private Location CurrentLocation;
    /// <summary>
    /// Starts as RightRear and keeps that value until SetCurrentLocation copies the location's
    /// Door.
    /// </summary>
    private CalvoMex.EZAnything.Data.DoorLocation CurrentDoorLocation = CalvoMex.EZAnything.Data.DoorLocation.RightRear;

    public LHRRWindowControl() => this.InitializeComponent();

    public void AddMeasurements(List<CalvoMex.EZAnything.Data.Models.Measurement> measurements)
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
      this.CurrentLocation = currentLocation;
      // A null location throws here, before UpdateData runs.
      this.CurrentDoorLocation = currentLocation.Door;
      this.UpdateData();
    }

    public void SetCurrentModel(CalvoMex.EZAnything.Data.Models.Model currentModel)
    {
      this.CurrentModel = currentModel;
      this.UpdateData();
    }

    private void UpdateData()
    {
      if (this.CurrentModel == null)
        return;
      this.CurrentModel.DoorImage(this.CurrentDoorLocation);
    }
  }
}
