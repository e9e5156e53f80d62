/*
 * Simulates a measuring device inside the summary screen so that measurements can be produced
 * without real hardware. A session is started with the start/end button, then each "Send Meas"
 * click turns the typed (or randomly prefilled) number into a measurement, optionally marked "Door
 * closed" with the setup/closed button, and the session is finished with the same start/end
 * button. Each new measurement inherits a highest-unclosed and lowest-closed bound from the
 * previous one, and an average is derived when the two bounds are within a connected device's gap
 * tolerance. Finished measurements get LED state, verdict and evaluation and are appended to the
 * first compatible connected device. The DataContext must be the MainViewModel throughout, and the
 * current/previous/saved measurement fields are shared by every handler.
 */
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EZMeasurement = CalvoMex.EZAnything.Data.Models.Measurement;
using EZModel = CalvoMex.EZAnything.Data.Models.Model;
using EZLoc = CalvoMex.EZAnything.Data.Models.Location;
using EZLights = CalvoMex.EZAnything.Data.LedState;
using EZSimpleDevice = CalvoMex.EZAnything.EZSimpleDevice;
using PLS.ViewModels;
using DevExpress.Xpf.Core;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for FakeDeviceControl.xaml
    /// </summary>
    public partial class FakeDeviceControl : UserControl, IExtensibleUI
    {
        // To know if the fake device is at the end of a session
        private bool endButtonMode;
        /// <summary>
        /// When true, the setup/closed button shows "Closed" and a click runs closedButton_Clicked;
        /// when false a click on that button does nothing.
        /// </summary>
        private bool closedButtonMode;

        // To know the last fake measurement has been taken
        private EZMeasurement currentFakeMeasurement = null;
        /// <summary>
        /// The measurement sent before the current one; its bounds seed the next measurement and
        /// the closed handler. Cleared whenever the start/end button state is changed and when a
        /// session ends.
        /// </summary>
        private EZMeasurement previousFakeMeasurement = null;
        /// <summary>
        /// Reference to the last measurement actually added to a device, so
        /// saveCurrentFakeMeasurement never adds the same object twice, for example when a
        /// measurement is saved on "Closed" and again before the next send.
        /// </summary>
        private EZMeasurement savedFakeMeasurement = null;
        private string currentVin;

        /// <summary>
        /// Captions written into the two button text blocks; the start/end button toggles between
        /// the first two, the setup/closed button between the last two.
        /// </summary>
        private const string startButtonText = "Start";
        private const string endButtonText = "End";
        private const string closedButtonText = "Closed";
        private const string setupButtonText = "Setup";


        private EZModel currentModel;
        /// <summary>
        /// Set through SetCurrentLocation; its Door is read when LED state is identified and when
        /// the random value range is built, so it must be set before either runs.
        /// </summary>
        private EZLoc currentLocation;
        private Action<string> Command;
        private DeviceType currentDeviceType;

        /// <summary>
        /// Sets up the initial look: splash image, both buttons gray, "Start" caption, no
        /// measurement in progress.
        /// </summary>
        public FakeDeviceControl()
        {
             InitializeComponent();
            // The returned task is not awaited; the method only swaps an image and finishes
            // synchronously.
            this.changeDevice(DeviceType.EZ_SPEED);
            // Important to do after intitializecompnent, because stuff in there referrs to it (deadlock)
            changeStartEndButtonAblity(false, false);
            // Relies on the DataContext already being the MainViewModel at construction;
            // Deregister undoes both subscriptions made here.
            var mvm = DataContext as MainViewModel; mvm.PropertyChanged += DeviceConnectionChanged;
            mvm.ClearUI += Deregister;
        }
        #region TO CLEAN PROPERTY
        /// <summary>
        /// Deregister from NotifyPropertyChanged when MainViewModel is detroyed.
        /// </summary>
        public void Deregister(object sender, EventArgs e)
        {
            // Must detach exactly the handlers attached in the constructor so the view model no
            // longer keeps this control alive.
            var mvm = DataContext as MainViewModel; mvm.PropertyChanged -= DeviceConnectionChanged;
            mvm.ClearUI -= Deregister;
        }

        /// <summary>
        /// Event handling when a device is host connected (or when it is closed).
        /// </summary>
        private async void DeviceConnectionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every listed property name, and any other, leaves the control unchanged.
            switch (e.PropertyName)
            {
                case "DeviceConnectionIcon":
                case "SessionActive":
                case "ConnectionStatus":
                case "Status":
                    break;

                case "ServerConnectionIcon":
                    // Upload server changed
                    break;
            }
        }
        #endregion

        public void EmptyMeasurements()
        {
        }

        public void AddMeasurements(List<EZMeasurement> measurements)
        {

        }


        public void SetCurrentModel(EZModel _currentModel)
        {
            // Stored for the interface; measurement creation and random values read the model from
            // the view model instead.
            currentModel = _currentModel;
            TryToActivateFakeEZSpeedDevice();
            InitializeButtons();
        }

        /// <summary>
        /// Shows/hides according to model (or lack of model)
        /// </summary>
        public void InitializeButtons()
        {
        }

        /// <summary>
        /// If not receiving enzea's measurement (because fake dvice is in another panel)
        /// then set it to fake mode
        /// </summary>
        public void TryToActivateFakeEZSpeedDevice()
        {
        }

        /// <summary>
        /// Changing the start/end state always drops both the current and previous measurement, so
        /// bound tracking starts fresh. Enabled shows white text and the home screen; disabled
        /// shows gray text and the splash of the selected device. Example: (true, true) after a
        /// start gives "End" with the send button enabled; (false, false) in the constructor gives
        /// a gray "Start" with sending disabled, because the send button is forced off whenever end
        /// mode is false.
        /// </summary>
        private void changeStartEndButtonAblity(bool _buttonIsEnabled, bool _endButtonMode)
        {
            startEndButton.IsEnabled = _buttonIsEnabled;
            previousFakeMeasurement = null;
            currentFakeMeasurement = null;
            if (_buttonIsEnabled == true)
            {
                startEndButtonText.Foreground = Brushes.White;
                this.deviceScreen.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/HomeScreen.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                startEndButtonText.Foreground = Brushes.DimGray;
                this.changeDevice(this.currentDeviceType);
            }
            changeFakeMeasurementButtonAblity(_buttonIsEnabled);
            endButtonMode = _endButtonMode;

            if (_endButtonMode == true)
            {
                startEndButtonText.Text = endButtonText;
            }
            else
            {
                startEndButtonText.Text = startButtonText;
                changeFakeMeasurementButtonAblity(false);
            }
        }

        /// <summary>
        /// Toggles the viewbox together with the button so the whole send area appears enabled or
        /// disabled at once.
        /// </summary>
        private void changeFakeMeasurementButtonAblity(bool _buttonIsEnabled)
        {
            fakeMeasurementButton.IsEnabled = _buttonIsEnabled;
            fakeMeasurementViewbox.IsEnabled = _buttonIsEnabled;
            if (_buttonIsEnabled == true)
            {
                fakeMeasurementButtonText.Foreground = Brushes.White;
            }
            else
            {
                fakeMeasurementButtonText.Foreground = Brushes.DimGray;
            }
        }

        /// <summary>
        /// The caption follows the mode flag independently of the enabled flag, so the button can
        /// show a gray "Closed" while waiting for the next send.
        /// </summary>
        private void changeSetupClosedButtonAblity(bool _buttonIsEnabled, bool _closedButtonMode)
        {
            setupClosedButton.IsEnabled = _buttonIsEnabled;
            if (_buttonIsEnabled == true)
            {
                setupClosedButtonText.Foreground = Brushes.White;
            }
            else
            {
                setupClosedButtonText.Foreground = Brushes.DimGray;
            }
            closedButtonMode = _closedButtonMode;

            if (_closedButtonMode == true)
            {
                setupClosedButtonText.Text = closedButtonText;
            }
            else
            {
                setupClosedButtonText.Text = setupButtonText;
            }
        }


        public void SetCurrentLocation(EZLoc _currentLocation)
        {
            // Finishes the pending measurement before the location changes; it is saved only if it
            // yields a positive average, and because currentLocation is replaced afterwards, its
            // LEDs are identified with the door where it was taken.
            if (currentFakeMeasurement != null) // activates if there is a previous measurement
            {
                calculateAverageValue();
                if (currentFakeMeasurement.RawAverageValue > 0)
                {
                    saveCurrentFakeMeasurement();
                }
            }
            currentLocation = _currentLocation;
            InitializeButtons();
        }

        public void ExtraDataHandler(string data)
        {
        }

        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            // The second value is dropped; only the first is forwarded.
            ExtraDataHandler(extraData1);
        }

        public void SetCommandHandler(Action<string> command)
        {
            // Kept for the host; no handler in this control invokes it.
            Command = command;
        }

        public void HandleCommand(string command)
        {
            throw new System.NotImplementedException();
        }

        // IExtensible imports a vin wehre it possibly should start doing what they wanted to do, i.e. calling a measurement
        public void Import(string vin)
        {
            // If there is a need to perform another function upon importing, we can use this
        }

        private void startEndButton_Clicked(object sender, RoutedEventArgs e)
        {
            // One physical button serves both roles; the flag, not the caption, decides which
            // handler runs.
            if (endButtonMode == true)
            {
                endButton_Clicked();
            }
            else
            {
                startButton_Clicked();
            }
        }

        private void fakeMeasurementButton_Clicked(object sender, RoutedEventArgs e)
        {
            MainViewModel viewModel = DataContext as MainViewModel;

            // A measurement needs an active model, which the view model holds once a VIN has been
            // submitted.
            if (viewModel.CurrentModel == null) // if there isn't a current model
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    DXMessageBox.Show("Please submit VIN before taking measurement", "No active VIN", MessageBoxButton.OK, MessageBoxImage.Asterisk));
                return;
            }
            double value;
            // Parsed with the current culture; anything non-numeric stops the send with a message
            // and leaves the current measurement untouched.
            if (!double.TryParse(MeasurementTextBox.Text, out value))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    DXMessageBox.Show("Please enter a numeric measurement value", "Invalid value", MessageBoxButton.OK, MessageBoxImage.Asterisk));
                return;
            }
            // The measurement being replaced is finalised first and saved only if its average is
            // positive.
            if (currentFakeMeasurement != null)
            {
                calculateAverageValue();
                if (currentFakeMeasurement.RawAverageValue > 0)
                {
                    saveCurrentFakeMeasurement();
                }
            }
            // Shifts the pair so the new measurement can read its starting bounds from the one
            // just finished.
            previousFakeMeasurement = currentFakeMeasurement;
            currentFakeMeasurement = null;
            Console.WriteLine("--- value  = " + value.ToString() + " ---");
            // Only EZ_SPEED produces GAP; every other selected type, including EZ_ENERGY, produces
            // FLUSH, which maps only to DR250IET devices.
            MeasurementType measurementType = currentDeviceType == DeviceType.EZ_SPEED ? MeasurementType.GAP : MeasurementType.FLUSH;
            // Find a compatible device from the `DevicesConnected` list based on the measurement type.
            List<DeviceType> compatibleDeviceTypes = GetDeviceTypesForMeasurement(measurementType);
            // The first connected device whose type is compatible; may be null, in which case the
            // measurement is still created but cannot be saved later.
            EZSimpleDevice currentTargetDevice = viewModel.PLSConnect.DevicesConnected.FirstOrDefault(device =>
                                                device != null && compatibleDeviceTypes.Contains(device.Type));

            currentFakeMeasurement = new EZMeasurement(value, viewModel.CurrentModel, measurementType, currentTargetDevice, viewModel.CurrentLocation);

            // 9999 acts as "no closed reading yet" for the first measurement of a sequence.
            currentFakeMeasurement.RawLowestClosedValue = previousFakeMeasurement?.RawLowestClosedValue ?? 9999;
            // A value strictly between the previous bounds raises the unclosed bound. Example with
            // previous bounds 300/450: sending 350 makes the highest unclosed 350; sending 500
            // keeps 300 and marks the measurement assumed closed because 500 exceeds 450; sending
            // 250 keeps 300 without that mark.
            if (previousFakeMeasurement == null // first measurment
                || (value > previousFakeMeasurement.RawHighestUnclosedValue && value < previousFakeMeasurement.RawLowestClosedValue)) // in the range
            {
                currentFakeMeasurement.RawHighestUnclosedValue = value;
            }
            else
            {
                currentFakeMeasurement.RawHighestUnclosedValue = previousFakeMeasurement.RawHighestUnclosedValue;
                if (value > previousFakeMeasurement.RawLowestClosedValue) // assume already closed
                {
                    currentFakeMeasurement.IsAssumedClosed = true;
                    Console.WriteLine("--- The door is assumed to be closed ---");
                }
            }
            // Recomputed here so the logged average and any later save reflect the new bounds.
            calculateAverageValue();
            // Enables "Closed" now that there is a measurement it can apply to.
            changeSetupClosedButtonAblity(true, true);

            Console.WriteLine("LowestClosedValue = " + currentFakeMeasurement.RawLowestClosedValue.ToString());
            Console.WriteLine("HighestUnclosedValue = " + currentFakeMeasurement.RawHighestUnclosedValue.ToString());
            Console.WriteLine("AverageValue = " + currentFakeMeasurement.RawAverageValue.ToString());
            // Prefills the text box with the next simulated reading.
            RandomNextValue();
        }

        // setup - closed
        private void setupClosedButton_Clicked(object sender, RoutedEventArgs e)
        {
            // In setup mode a click is ignored.
            if (closedButtonMode == true)
            {
                closedButton_Clicked();
            }
        }

        private void send_X_MeasButton_Clicked(object sender, RoutedEventArgs e)
        {

        }

        private void closedButton_Clicked()
        {
            // "Closed" applies only to a measurement that has been sent.
            if (currentFakeMeasurement == null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    DXMessageBox.Show("Please press \"Send Meas\" before marking the measurement as \"Door closed\"", "No measurement", MessageBoxButton.OK, MessageBoxImage.Asterisk));

                return;
            }
            currentFakeMeasurement.IsClosed = true;
            Console.WriteLine("--- Door is closed ---");
            // The value is now a closed reading, so the unclosed bound falls back to what was
            // known before it, or 0 with no previous measurement.
            currentFakeMeasurement.RawHighestUnclosedValue = previousFakeMeasurement?.RawHighestUnclosedValue ?? 0;
            // A closed value below the known lowest closed value becomes the new lowest closed
            // bound.
            if (currentFakeMeasurement.RawValue < currentFakeMeasurement.RawLowestClosedValue)
            {
                currentFakeMeasurement.RawLowestClosedValue = currentFakeMeasurement.RawValue;
                // If the new closed bound falls below the unclosed bound the pair is inconsistent.
                // Example: previous highest unclosed 400, this value 350 closed, so lowest closed
                // becomes 350 while unclosed is 400; the unclosed bound and the average are then
                // reset to 0.
                if (currentFakeMeasurement.RawHighestUnclosedValue > currentFakeMeasurement.RawLowestClosedValue)
                {
                    if ((previousFakeMeasurement?.RawHighestUnclosedValue ?? 0) > 0
                        && (previousFakeMeasurement?.RawHighestUnclosedValue ?? 0) < currentFakeMeasurement.RawLowestClosedValue)
                    {
                        currentFakeMeasurement.RawHighestUnclosedValue = previousFakeMeasurement.RawHighestUnclosedValue;
                    }
                    else
                    {
                        currentFakeMeasurement.RawHighestUnclosedValue = 0;
                        currentFakeMeasurement.RawAverageValue = 0;
                    }
                }
            }
            // Example with previous unclosed 300, closed value 351 and a device gap tolerance of
            // 60: the spread 51 is within 60, so the average is ceil(651 / 2) = 326 and the
            // measurement is saved immediately.
            calculateAverageValue();
            // for saving the first measurement if only one measurement is taken then closd
            if (currentFakeMeasurement.RawAverageValue > 0)
            {
                saveCurrentFakeMeasurement();
            }
            // Stays in closed mode but disabled until the next send re-enables it.
            changeSetupClosedButtonAblity(false, true);

            Console.WriteLine("LowestClosedValue = " + currentFakeMeasurement.RawLowestClosedValue.ToString());
            Console.WriteLine("HighestUnclosedValue = " + currentFakeMeasurement.RawHighestUnclosedValue.ToString());
            Console.WriteLine("AverageValue = " + currentFakeMeasurement.RawAverageValue.ToString());
        }

        private void endButton_Clicked()
        {
            endButtonMode = false;
            startEndButtonText.Text = setupClosedButtonText.Text = startButtonText;
            changeFakeMeasurementButtonAblity(false);
            changeSetupClosedButtonAblity(false, false);
            this.deviceScreen.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/HomeScreen.png", UriKind.RelativeOrAbsolute));
            Console.WriteLine("=== The session of all fake devices is finished ===");
            // The last measurement is saved here regardless of its average; the save itself skips
            // a null or already saved measurement.
            saveCurrentFakeMeasurement(); //saving current session at reset/end session of fake device
            previousFakeMeasurement = null;
            currentFakeMeasurement = null;
            // Marks every connected device inactive so a new start is not blocked by the
            // active-session check.
            foreach (EZSimpleDevice device in (DataContext as MainViewModel).PLSConnect.DevicesConnected)
            {
                if (device != null)
                {
                    device.SessionActive = false;
                }
            }
        }

        private void saveCurrentFakeMeasurement()
        {
            // Reference comparison, not value comparison, is what prevents the same object being
            // stored twice.
            if (currentFakeMeasurement != null && !ReferenceEquals(currentFakeMeasurement, savedFakeMeasurement))
            {
                var mainViewModel = DataContext as MainViewModel;
                MeasurementType measurementType = currentFakeMeasurement.Type;
                List<DeviceType> compatibleDeviceTypes = GetDeviceTypesForMeasurement(measurementType);
                // Found again from the measurement's own type; if nothing compatible is connected
                // nothing is stored and savedFakeMeasurement is left as is, so a later call can
                // still store it.
                EZSimpleDevice currentTargetDevice = mainViewModel.PLSConnect.DevicesConnected.FirstOrDefault(device =>
                                                    device != null && compatibleDeviceTypes.Contains(device.Type));
                if (currentTargetDevice != null)
                {
                    // Gap-tolerant devices judge the derived average; others judge the lowest
                    // closed value. Both use currentLocation, which must be non-null here.
                    if (currentTargetDevice.GapTolerance > 0)
                    {
                        currentFakeMeasurement.Leds = mainViewModel.IdentifyLEDState(currentLocation.Door, currentFakeMeasurement.RawAverageValue);
                    }
                    else
                    {
                        currentFakeMeasurement.Leds = mainViewModel.IdentifyLEDState(currentLocation.Door, currentFakeMeasurement.RawLowestClosedValue);
                    }

                    // GOOD_GAP gives GOOD, BAD_GAP and BAD_FLUSH give BAD, and every other LED
                    // state gives NONE.
                    currentFakeMeasurement.Verdict = currentFakeMeasurement.Leds == EZLights.OUT_OF_TOLERANCE_GOOD_GAP ? Verdict.GOOD :
                    currentFakeMeasurement.Leds == EZLights.OUT_OF_TOLERANCE_BAD_GAP ? Verdict.BAD :
                    currentFakeMeasurement.Leds == EZLights.OUT_OF_TOLERANCE_BAD_FLUSH ? Verdict.BAD :
                    currentFakeMeasurement.Leds == EZLights.REGULAR_TOLERANCE ? Verdict.NONE : Verdict.NONE;
                    // Any of the three out-of-tolerance LED states gives OUT_OF_TOLERANCE,
                    // REGULAR_TOLERANCE keeps that name, and anything else is INITIAL.
                    currentFakeMeasurement.Evaluation = currentFakeMeasurement.Leds == EZLights.OUT_OF_TOLERANCE_GOOD_GAP ? Evaluation.OUT_OF_TOLERANCE :
                    currentFakeMeasurement.Leds == EZLights.OUT_OF_TOLERANCE_BAD_GAP ? Evaluation.OUT_OF_TOLERANCE :
                    currentFakeMeasurement.Leds == EZLights.OUT_OF_TOLERANCE_BAD_FLUSH ? Evaluation.OUT_OF_TOLERANCE :
                    currentFakeMeasurement.Leds == EZLights.REGULAR_TOLERANCE ? Evaluation.REGULAR_TOLERANCE : Evaluation.INITIAL;

                    Console.WriteLine($"Verdict for device {currentTargetDevice.Name} = {currentFakeMeasurement.Verdict}");

                    // The same object is added to the session, vehicle and overall lists of that
                    // one device.
                    currentTargetDevice.CurSessionMeasurements.Add(currentFakeMeasurement);
                    currentTargetDevice.CurVehicleMeasurements.Add(currentFakeMeasurement);
                    currentTargetDevice.Measurements.Add(currentFakeMeasurement); //WE CHOSE TO ADD MEASUREMENT TO DEVICE CLASS MEASUREMENT,Added for egt reset
                    savedFakeMeasurement = currentFakeMeasurement;
                }
                else
                {
                    Console.WriteLine("No compatible device found for the given measurement type.");
                }
            }

        }

        // Mapping of device types based on measurement type
        private List<DeviceType> GetDeviceTypesForMeasurement(MeasurementType measurementType)
        {
            // Unmapped measurement types get an empty list, so no device matches and the
            // measurement is not saved. EZ Speed gap readings go to an EZ Speed device.
            var measurementToDeviceMapping = new Dictionary<MeasurementType, List<DeviceType>>
            {
                {MeasurementType.GAP, new List<DeviceType> {DeviceType.EZ_SPEED } },
                {MeasurementType.GAP_FLUSH, new List<DeviceType> {DeviceType.DR250, DeviceType.DR250IET } },
                {MeasurementType.GAP_X, new List<DeviceType> {DeviceType.DR250, DeviceType.DR250IET } },
                {MeasurementType.SPU, new List<DeviceType> {DeviceType.DR250, DeviceType.DR250IET } },
                {MeasurementType.GAP_Y, new List<DeviceType> {DeviceType.DR250, DeviceType.DR250IET } },
                {MeasurementType.SURF, new List<DeviceType> {DeviceType.DR250, DeviceType.DR250IET } },
                {MeasurementType.CG, new List<DeviceType> {DeviceType.DR250, DeviceType.DR250IET } },

                {MeasurementType.FLUSH, new List<DeviceType> { DeviceType.DR250IET } },
                {MeasurementType.B_UNIT, new List<DeviceType> {DeviceType.DR250IET} },


                {MeasurementType.GUN, new List<DeviceType> {DeviceType.EZ_GUN } },
                {MeasurementType.EGT, new List<DeviceType> {DeviceType.EZ_EGT} },
                {MeasurementType.ENERGY, new List<DeviceType> {DeviceType.EZ_EGT} },
            };

            // The dictionary is rebuilt on every call, so the returned list belongs to that call
            // alone.
            if (!measurementToDeviceMapping.TryGetValue(measurementType, out var compatibleDeviceTypes))
            {
                return new List<DeviceType>();
            }

            return compatibleDeviceTypes;
        }


        private void startButton_Clicked()
        {
            // Start acts on all connected devices together.
            System.Collections.ObjectModel.ObservableCollection<EZSimpleDevice> devices = (DataContext as MainViewModel).PLSConnect.DevicesConnected;

            if (devices == null || !devices.Any()) // if no device is connnected
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    DXMessageBox.Show("Please press start button before taking measurement", "No active mode", MessageBoxButton.OK, MessageBoxImage.Asterisk));
                return; // DO NOTHING
            }

            // Refuses to start while any device already has an active session that is up or has
            // data available.
            if (devices.Any(device => device.SessionActive && (device.ConnectionStatus == ConnectionStatuses.DATA_AVAILABLE || device.ConnectionStatus == ConnectionStatuses.UP)))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    DXMessageBox.Show($"Another device session is active", "Another device session is active", MessageBoxButton.OK, MessageBoxImage.Asterisk));
                return; // DO NOTHING
            }

            // Every connected device is forced into an initialized, data-available, active state,
            // which is what the other handlers then look for.
            foreach (EZSimpleDevice device in devices)
            {
                device.Status = InitializationStatus.INITIALIZED;
                device.ConnectionStatus = ConnectionStatuses.DATA_AVAILABLE;
                device.SessionActive = true;
            }

            // Order matters: this call clears any measurement, shows "End", enables sending and
            // sets the home screen, which the screen assignment below then replaces; "Closed"
            // stays disabled until the first send.
            changeStartEndButtonAblity(true, true);
            changeSetupClosedButtonAblity(false, true);
            setupClosedButtonText.Text = closedButtonText;
            changeFakeMeasurementButtonAblity(true);
            this.deviceScreen.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/MeasurementBlank.png", UriKind.RelativeOrAbsolute));
            Console.WriteLine("=== All fake devices are started ===");
            // Gives the user a value ready to send as soon as the session starts.
            RandomNextValue();
        }

        private void RandomNextValue()
        {
            var mainViewModel = DataContext as MainViewModel;
            // The first device with an active session decides which tolerance branch applies.
            EZSimpleDevice device = mainViewModel.PLSConnect.DevicesConnected.FirstOrDefault(d => d != null && d.SessionActive);
            if (device != null)
            {
                int rndValue;
                // With a positive lower tolerance the range spans 100 below it to 100 above the
                // upper tolerance, e.g. 300/500 gives values 200 to 599 since Next excludes its
                // upper bound; otherwise it spans from 400 below to 100 above the upper tolerance.
                // The model must be set and currentLocation non-null.
                if (mainViewModel.CurrentModel.LowerTolerance(device.CurrentDoorLocation) > 0) // if there is complete tolerance // gap type results
                {
                    rndValue = new Random().Next((int)mainViewModel.CurrentModel.LowerTolerance(currentLocation.Door) - 100, (int)(mainViewModel.CurrentModel.UpperTolerance(device.CurrentDoorLocation) + 100));
                }
                else
                {
                    rndValue = new Random().Next((int)mainViewModel.CurrentModel.UpperTolerance(currentLocation.Door) - 400, (int)mainViewModel.CurrentModel.UpperTolerance(currentLocation.Door) + 100);
                }
                // Padded to four digits, e.g. 75 becomes "0075".
                MeasurementTextBox.Text = rndValue.ToString().PadLeft(4, '0');
                return;
            }
            Console.WriteLine("No active device found to generate random value.");

        }

        /// <summary>
        /// Each connected device with a positive gap tolerance sets the average, so the last such
        /// device wins; with none, the average is left unchanged. Example: bounds 300 and 351,
        /// tolerance 60, spread 51 within it, so the average is ceil(651 / 2) = 326; a first
        /// measurement with lowest closed 9999 normally gets 0. The caller must ensure a current
        /// measurement exists.
        /// </summary>
        private void calculateAverageValue()
        {
            var mainViewModel = DataContext as MainViewModel;
            System.Collections.ObjectModel.ObservableCollection<EZSimpleDevice> devices = mainViewModel.PLSConnect?.DevicesConnected;
            if (devices != null && devices.Any())
            {
                foreach (EZSimpleDevice device in devices)
                {
                    if (device.GapTolerance > 0)
                    {
                        if (currentFakeMeasurement.RawLowestClosedValue - currentFakeMeasurement.RawHighestUnclosedValue <= device.GapTolerance)
                        {
                            currentFakeMeasurement.RawAverageValue = Math.Ceiling((currentFakeMeasurement.RawLowestClosedValue + currentFakeMeasurement.RawHighestUnclosedValue) / 2);
                        }
                        else
                        {
                            currentFakeMeasurement.RawAverageValue = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the flag makes the next start/end click take the start path; the caption is not
        /// changed here.
        /// </summary>
        private void eZSpeed_selected(object sender, RoutedEventArgs e)
        {
            this.currentDeviceType = DeviceType.EZ_SPEED;
            this.changeDevice(this.currentDeviceType);
            this.endButtonMode = false;
        }
        private void eZEnergy_selected(object sender, RoutedEventArgs e)
        {
            this.currentDeviceType = DeviceType.EZ_ENERGY;
            this.changeDevice(this.currentDeviceType);
            this.endButtonMode = false;
        }

        /// <summary>
        /// Completes synchronously; only EZ_SPEED and EZ_ENERGY swap the splash image, other types
        /// leave it as is, and any exception while loading the image is caught and ignored.
        /// </summary>
        public async Task changeDevice(DeviceType _deviceType)
        {
            try
            {
                if (_deviceType == DeviceType.EZ_SPEED)
                {
                    this.deviceScreen.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/SplashSpeed.png", UriKind.RelativeOrAbsolute));
                }
                else if (_deviceType == DeviceType.EZ_ENERGY)
                {
                    this.deviceScreen.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/SplashEnergy.png", UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception)
            {
            }
        }

        // Use the given methods regardless if there needs to be disabled

        public void DisableAllBoxes()
        {
        }

        public void DisableUselessButtons()
        {
        }
    }
}
