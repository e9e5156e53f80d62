/*
 * Simulates a barcode scanner that feeds a VIN-like text into the shared MainViewModel as if it
 * had been scanned. The text box starts with a random value, and pressing the button or Return
 * submits it. Submission proceeds only under the Pro license feature while no wait screen is
 * shown; a non-Pro license gets an error message instead. If no device is connected, the control's
 * simulated device is added so later steps have one to read. The text "1234" goes to the handler
 * set through SetCommandHandler rather than being imported, so that handler must be set first.
 */
using CalvoMex.DRM;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for FakeScannerControl.xaml
    /// </summary>
    public partial class FakeScannerControl : UserControl, IExtensibleUI
    {
        public FakeScannerControl()
        {
            // The static tempDev field is initialised before this constructor runs, so the
            // simulated device always starts from the EZDevice with id "1234" and type JVCE.
            FakeEZSpeedDevice = new EZSimpleDevice(ref tempDev);
            InitializeComponent();
            Random r = new Random();
            // Random.Next excludes its upper bound, so c is always ten digits (1000000000 to
            // 1999999998), and the text is the seven-character prefix plus those digits.
            int c = r.Next(1000000000, 1999999999);
            VinTextBox.Text =$"1NG1ABC{c}".PadLeft(10, '0');
        }

        public EZSimpleDevice FakeEZSpeedDevice;

        private async void SubmitButton_Click(object sender = null, RoutedEventArgs e = null)
        {
             // DataContext must be a MainViewModel or this cast throws.
             MainViewModel VM = (MainViewModel)DataContext;

            // The button stays disabled while the method awaits, so a second click cannot start
            // another run until the end re-enables it.
            Application.Current.Dispatcher.Invoke(() => SubmitButton.IsEnabled = false);

            // When the license is Pro but the wait screen is shown, neither branch runs and the
            // method only re-enables the button.
            if (VM.pLS == Pl5Feature.Pro && !VM.WaitScreenShown)
            {
                // When no device is connected, the simulated device is added, if the collection
                // exists, so the later steps have a device to read.
                if (VM.PLSConnect.DevicesConnected == null || !VM.PLSConnect.DevicesConnected.Any())
                {
                    // With Device/Speed set to "Energy" the simulated device becomes ENMU;
                    // otherwise it keeps JVCE. The change stays on this shared field for later
                    // submissions.
                    if (VM.PLSSettings.GetSetting<string>("Device", "Speed") == "Energy")
                        FakeEZSpeedDevice.Type = CalvoMex.EZAnything.Data.DeviceType.ENMU;

                    VM.PLSConnect.DevicesConnected?.Add(FakeEZSpeedDevice);
                }

                if (VinTextBox.Text == "1234")
                {
                    System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                    sw.Start();
                    // Command must already be set through SetCommandHandler; this text is not
                    // imported as a VIN.
                    Command(VinTextBox.Text); //Send cheatcode in, so we can do fake patches
                    VinTextBox.Text = "CHEAT CODE ENTERED";
                    // The spin runs on a pool thread until 750 ms have passed since sw started, so
                    // the UI stays responsive while the button is disabled.
                    await Task.Run(() =>
                    {
                        while (sw.ElapsedMilliseconds < 750) { }; //This is done to simulate how the actual VIN detection works
                    });
                }
                else
                {
                    // Cleared before matching, since this VIN comes from the simulated scan.
                    VM.VinReceivedFromAis = false;
                    foreach (PLSMeasurements measurement in VM.PLSValues)
                    {
                        // The match uses the untrimmed text, while GetModel below receives it
                        // trimmed.
                        if (VinTextBox.Text == measurement.Vin)
                        {
                            //We have found our vin in the file
                            if ((VM.CurrentModel == null))//no current model
                            {
                                VM.CurrentModel = VM.GetModel(VinTextBox.Text.Trim());
                            }
                            if (VM.CurrentLocation == null)
                            {
                                VM.CurrentLocation = new Location();
                            }
                            // DoorMeasureOrder must not be empty, or First throws. The vehicle's
                            // Age is taken from the view model's current vehicle, not from the
                            // measurement.
                            Application.Current.Dispatcher.Invoke(() => VM.CurrentLocation = new Location(measurement.CarModel, new CalvoMex.EZAnything.Data.Models.Vehicle() { 
                                Name = measurement.CarModel, 
                                Vin = measurement.Vin, 
                                Description = measurement.Vin, 
                                Age = VM.GetVehicle().Age,
                            }, VM.DoorMeasureOrder.First()));

                            // Without a recent-vehicle control a match is handled completely here:
                            // imported, a new VIN generated and the method exits early, skipping
                            // the device-model step at the end. With that control present, the
                            // loop goes on, and the import happens after it.
                            if (!VM.RecentVehControlPresent)
                            {
                                VM.ImportFromImport(VinTextBox.Text);
                                Random r = new Random();
                                int c = r.Next(1000000000, 1999999999);
                                VinTextBox.Text = $"1NG1ABC{c}".PadLeft(10, '0');
                                VM.barcode = true;
                                Application.Current.Dispatcher.Invoke(() => SubmitButton.IsEnabled = true);
                                return;
                            }
                        }
                    }
                    // Reached when no stored measurement matched, or when the recent-vehicle
                    // control is present.
                    VM.ImportFromImport(VinTextBox.Text);
                }
                Random random = new Random();
                int vinDigits = random.Next(1000000000, 1999999999);
                // A fresh random VIN is shown after every submission, so the next press simulates
                // a different vehicle.
                VinTextBox.Text = "1NG1ABC" + vinDigits.ToString().PadLeft(10, '0');
                VM.barcode = true;

                // The first connected device's model is copied into this control; with no devices,
                // or a null collection, nothing changes.
                EZSimpleDevice sim = VM.PLSConnect.DevicesConnected?.FirstOrDefault();
                if(sim != null)
                SetCurrentModel(sim.CurrentModel);
            }
            else if(VM.pLS != Pl5Feature.Pro)
            {
                if (VM.startup == false)
                {
                    // Which message is shown depends on VM.startup: false means the license lacks
                    // the feature, true means it is still loading.
                    VM.OnError(this, new ErrorEventArgs("License does not support scanning new vins", "Invalid License", "BarcodeScanned", new System.Exception()));
                }
                else
                {
                    VM.OnError(this, new ErrorEventArgs("License has not finished loading. Please wait a few seconds before scanning again.", "Invalid License", "BarcodeScanned", new System.Exception()));
                }
            }

            Application.Current.Dispatcher.Invoke(() => SubmitButton.IsEnabled = true);
        }
        /// <summary>
        /// Static, so every instance builds its simulated device from this one EZDevice.
        /// </summary>
        private static CalvoMex.EZAnything.Data.Models.EZDevice tempDev = new EZDevice("1234", devType: CalvoMex.EZAnything.Data.DeviceType.JVCE);


        public void EmptyMeasurements() { }

        public void AddMeasurements(List<Measurement> measurements) { }

        Model currentModel;

        Location currentLocation;


        /// <summary>
        /// Set by the host and by the submit handler from the first connected device.
        /// </summary>
        public void SetCurrentModel(Model _currentModel) { currentModel = _currentModel; }

        public void SetCurrentLocation(Location _currentLocation) { currentLocation = _currentLocation; }

        public void ExtraDataHandler(string data) { }

        /// <summary>
        /// Only the first value is passed on, and that overload ignores it.
        /// </summary>
        public void ExtraDataHandler(string extraData1, string extraData2)
        { ExtraDataHandler(extraData1); }

        /// <summary>
        /// Supplied by the host through SetCommandHandler; invoked only for the "1234" text.
        /// </summary>
        Action<string> Command;

        public void SetCommandHandler(Action<string> command) {
            Command = command;
        }

        public void HandleCommand(string command) { throw new NotImplementedException(); }

        public void DisableAllBoxes()
        {
            //do nothing
        }

        public void DisableUselessButtons()
        {
            //do nothing
        }

        /// <summary>
        /// Return goes through the same click handler, so keyboard and button submissions behave
        /// the same.
        /// </summary>
        private void EnterPress(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SubmitButton_Click(sender, new RoutedEventArgs());
            }
        }
    }
}
