/*
 * Builds a window-displacement measurement from three entered numbers and delivers it through an
 * EZSpeed device, as if that device had measured it. Before each send it makes sure a fake EZSpeed
 * wrapper is in PLSConnect.DevicesConnected. It then looks up the first EZSpeed in that list, adds
 * the measurement to its lists and passes it to the view model's measurement handler.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using PLS.ViewModels;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for FakeWindowMeasurementControl.xaml
    /// </summary>
    public partial class FakeWindowMeasurementControl : UserControl
    {
        private MainViewModel MainVM;
        private EZSimpleDevice FakeEZSpeedDevice;
        /// <summary>
        /// Static, so every instance of the control builds its fake wrapper around this same
        /// EZDevice.
        /// </summary>
        private static EZDevice tempDev = new EZDevice("1234");
 

    public FakeWindowMeasurementControl()
        {
            FakeEZSpeedDevice = new EZSimpleDevice(ref tempDev);
            InitializeComponent();
            // DataContext can still be null while the constructor runs, so CheckandSetDeviceIfNull
            // reads it again before use.
            MainVM = (MainViewModel)this.DataContext;

        }


        private void btnSendMeas_Click(object sender, RoutedEventArgs e)
        {
            var windowdisplaceval = Convert.ToDouble(txtMeasurement.Value);
            var doorOpeningSpeed = Convert.ToDouble(txtOpeningSpeed.Value);
            var nominalVal = Convert.ToDouble(txtNominalValue.Value);
 

            CheckandSetDeviceIfNull();
            
            // Any EZSpeed earlier in the list, including a real one, is picked ahead of the fake
            // wrapper.
            var EZSpeed = MainVM.PLSConnect.DevicesConnected.FirstOrDefault(device =>
            device != null && device.Type == DeviceType.EZSpeed);

            if (EZSpeed == null)
            {
                // No EZSpeed device found, show error message and return early
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DevExpress.Xpf.Core.DXMessageBox.Show("No SpeedPod device connected.",
                        "Device Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                });
                return;
            }

            // The fixed fields mark it as a closed measurement with a red LED and a warning
            // verdict and evaluation, tied to the current location; only the three entered values
            // vary.
            Measurement meas = new Measurement();
            meas.Id = System.Guid.NewGuid();
            meas.TimeStamp = DateTime.Now;
            meas.IsClosed = true;
            meas.Location = MainVM.CurrentLocation;
            meas.Device = EZSpeed;
            meas.EZDevice_Type = DeviceType.EZSpeed;
            meas.Leds = LedState.Red;
            meas.Verdict = Verdict.Warning;
            meas.Evaluation = Evaluation.Warning;
            meas.WindowDisplacement = windowdisplaceval;
            meas.DoorOpeningSpeed = doorOpeningSpeed;
            meas.Nominal = nominalVal;

            // As from the emulation control, the measurement goes into the device's lists and
            // then to the view model, which handles it as a device reading.
            EZSpeed.CurSessionMeasurements.Add(meas);
            EZSpeed.CurVehicleMeasurements.Add(meas);
            EZSpeed.Measurements.Add(meas);
            MainVM.Connect_OnMeasurement(this, new MeasurementEventArgs(meas, "Add", EZSpeed));
        }

        /// <summary>
        /// Adds the fake wrapper only once, because later calls find it through Contains and leave
        /// the list alone. Its type is set to EZSpeed here so that the lookup in the send handler
        /// matches it.
        /// </summary>
        private void CheckandSetDeviceIfNull()
        {
            if (MainVM == null)
            {
                MainVM = (MainViewModel)this.DataContext;
            }
            
                if (!MainVM.PLSConnect.DevicesConnected.Contains(FakeEZSpeedDevice))
                {
                    FakeEZSpeedDevice.Type = DeviceType.EZSpeed;
                    MainVM.PLSConnect.DevicesConnected.Add(FakeEZSpeedDevice);
                }
        }
    }
}
