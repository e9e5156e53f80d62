/*
 * Lets an operator emulate device activity from the summary screen: buttons start or end a session
 * and post a typed or generated measurement as if a connected device had sent it. Every handler
 * reads the MainViewModel from DataContext and works through PLSConnect.DevicesConnected. The
 * session buttons choose, device by device, between firing the view model's session events and
 * calling the PLSConnect session methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using PLS.ViewModels;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for DeviceEmulationControl.xaml
    /// </summary>
    public partial class DeviceEmulationControl : UserControl
    {
        public DeviceEmulationControl()
        {
            InitializeComponent();
        }

        private bool TxtCheckForNum()
        {
            const string error = "You must enter a number";
            const string header = "Invalid Input";

            if (!double.TryParse(txtMeas.Text, out _))
            {
                DXMessageBox.Show(error, header, 
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Walks the connected devices in order. A device whose name contains "1234" fires the view
        /// model's session start and ends the loop at once; any other attached device calls
        /// PLSConnect.StartSession, and a device in any other status fires the event. With an
        /// attached device followed by a detached one, StartSession runs once and FireSessionStart
        /// runs once.
        /// </summary>
        private void btnSendSessionStart(object sender, RoutedEventArgs e)
        {
            var viewModel = (MainViewModel) DataContext;
            if (viewModel == null)
                return;

            var pls = viewModel.PLSConnect;
            if (pls != null)
            {
                foreach (var dev in pls.DevicesConnected)
                {
                    if (dev != null)
                    {
                        if (dev.Name == "EZ Speed 1234" || dev.Name.Contains("1234"))
                        {
                            viewModel.FireSessionStart();
                            return;
                        }

                        else if (dev.ConnectionStatus == ConnectionStatuses.Attached)
                        {
                            viewModel.PLSConnect.StartSession();
                        }

                        else
                        {
                            viewModel.FireSessionStart();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the start handler, except that a "1234" device does not stop the loop: it is
        /// marked inactive, an end event naming it is fired, and the remaining devices are still
        /// visited.
        /// </summary>
        private void btnSendSessionEnd(object sender, RoutedEventArgs e)
        {
            var viewModel = (MainViewModel) DataContext;
            if (viewModel == null)
                return;

            var pls = viewModel.PLSConnect;
            if (pls != null)
            {
                foreach (var dev in pls.DevicesConnected)
                {
                    if (dev != null)
                    {
                        if (dev.Name == "EZ Speed 1234" || dev.Name.Contains("1234"))
                        {
                            dev.SessionActive = false;
                            viewModel.FireSessionEnd(this, new SessionEndEventArgs(dev));
                        }
                        else if (dev.ConnectionStatus == ConnectionStatuses.Attached)
                        {
                            viewModel.PLSConnect.EndSession();
                        }
                        else
                        {
                            viewModel.FireSessionEnd(this, new SessionEndEventArgs(dev));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Posts one emulated measurement: it checks or generates the value, builds a fake
        /// measurement for the current model and vehicle, and routes it to the first connected
        /// device that can take it.
        /// </summary>
        private void btnClosed(object sender, RoutedEventArgs e)
        {
            MainViewModel viewModel = (MainViewModel)this.DataContext;
            // Without a model there is nothing to build a measurement from, so the handler stops
            // here and leaves the text box as it is.
            if (viewModel.CurrentModel == null)
            {
                DXMessageBox.Show("No Active Model", "No Model", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // An empty box asks for a generated value for the current model and door; it is
            // written back into the box so that the same parse below handles it.
            if (string.IsNullOrEmpty(txtMeas.Text))
            {
                txtMeas.Text = viewModel.GetRandomValue(viewModel.CurrentModel, viewModel.CurrentLocation.Door).ToString();
            }
            else
            {
                if (!TxtCheckForNum()) return;
            }

            double val = Convert.ToDouble(txtMeas.Text);
            Measurement meas = viewModel.CreateFakeMeasFromModelDemo(viewModel.CurrentModel, viewModel.CurrentLocation.Vehicle.Vin, val, false);

            // Determine the appropriate device type for this measurement
            List<DeviceType> compatibleDeviceTypes = GetDeviceTypesForMeasurement(meas.Type);
    
            // Takes the first connected device whose type is in the compatible list; an empty
            // list, as for an unmapped measurement type, always yields null.
            EZSimpleDevice device = viewModel.PLSConnect.DevicesConnected
                .FirstOrDefault(dev => compatibleDeviceTypes.Contains(dev.Type));

            if (device != null)
            {
                // The measurement goes into the device's session, vehicle and overall lists before
                // Connect_OnMeasurement handles it as a device reading with the "Add" action.
                device.CurSessionMeasurements.Add(meas);
                device.CurVehicleMeasurements.Add(meas);
                device.Measurements.Add(meas);
                viewModel.Connect_OnMeasurement(this, new MeasurementEventArgs(meas, "Add", device));
            }
            else
            {
                DXMessageBox.Show("No compatible device found for this measurement type.", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            // Cleared whether or not a device was found, so the next click generates a fresh value
            // unless the user types one.
            txtMeas.Text = "";
        }

        /// <summary>
        /// Maps a measurement type to the device types that can report it, for example
        /// DoorGapHeight to EZSpeed or EZFit and Angular to EZHood only. The table is rebuilt on
        /// each call, and a type not in it gets an empty list rather than null.
        /// </summary>
        private List<DeviceType> GetDeviceTypesForMeasurement(MeasurementType measurementType)
        {
            var deviceMap = new Dictionary<MeasurementType, List<DeviceType>>
            {
                { MeasurementType.DoorGapFlush, new List<DeviceType> { DeviceType.EZSpeed, DeviceType.EZFit } },
                { MeasurementType.DoorGapDrivenFlush, new List<DeviceType> { DeviceType.EZSpeed, DeviceType.EZFit } },
                { MeasurementType.DoorGapHeight, new List<DeviceType> { DeviceType.EZSpeed, DeviceType.EZFit } },
                { MeasurementType.DoorGapDrivenHeight, new List<DeviceType> { DeviceType.EZSpeed, DeviceType.EZFit } },
                { MeasurementType.DoorGapAdjusted, new List<DeviceType> { DeviceType.EZSpeed, DeviceType.EZFit } },
                { MeasurementType.DoorGapDrivenAdjusted, new List<DeviceType> { DeviceType.EZSpeed, DeviceType.EZFit } },
                { MeasurementType.FrontDoorWindowGap, new List<DeviceType> { DeviceType.EZFit } },
                { MeasurementType.RearDoorWindowGap, new List<DeviceType> { DeviceType.EZFit } },
                { MeasurementType.Angular, new List<DeviceType> { DeviceType.EZHood } },
                { MeasurementType.HoodFenderFlush, new List<DeviceType> { DeviceType.EZFlush } },
                { MeasurementType.HoodFenderHeight, new List<DeviceType> { DeviceType.EZFlush } }
            };

            return deviceMap.TryGetValue(measurementType, out var deviceTypes) ? deviceTypes : new List<DeviceType>();
        }

    }
}
