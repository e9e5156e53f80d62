/*
 * Shows device and server state in the main view model and turns raw readings into display units.
 * A once-a-second timer counts down to a reconnect and writes the remaining seconds into
 * DeviceConnectionString. A pause of ten seconds blocks the connect and disconnect button between
 * toggles. A loop polls the server for the first model's VIN mask and sets the server icon, the
 * label and CanExport. Unit settings are loaded into unitMappings, and a chain of helpers picks
 * the unit, converts the value, names the unit and chooses the decimals for the measurement tiles
 * and export texts.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Utils;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PLS.ViewModels
{
    public partial class MainViewModel : CalvoMex.MVVM.BindableBase
    {
        #region Reconnect Countdown Timer
        /*
         * Reconnect Countdown Timer
         */


        private void StartReconnectCountDownTimer()
        {
            // Any exception from closing the previous timer is swallowed, so a new countdown
            // always starts from a fresh timer.
            try
            {
                ReconnectTimer.Close();

            }
            catch (Exception e)
            {

            }
            // countdown is in milliseconds and each tick is one second, so a countdown of 5000
            // gives tracked and totalintervals of 5.
            trackedintervals = 0;
            tracked = countdown / 1000;
            totalintervals = countdown / 1000;
            // The constructor's interval is overwritten on the next line, so the timer fires every
            // second, not once after the whole countdown.
            ReconnectTimer = new System.Timers.Timer(countdown);
            ReconnectTimer.Interval = 1000;
            ReconnectTimer.Elapsed += new System.Timers.ElapsedEventHandler(TimerElapsed);
            ReconnectTimer.Start();
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread-pool thread, so the bound string and the counters are
            // changed through the UI dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The text shows tracked minus one before the decrement, so with 5 seconds the
                // ticks read 4, 3, 2, 1 and 0.
                DeviceConnectionString = "Attempting Reconnect In " + ((tracked - 1).ToString());
                tracked--;
                trackedintervals++;
                // After totalintervals ticks the timer stops firing. With 5 seconds this happens
                // on the fifth tick, the same tick that brings tracked to 0.
                if (trackedintervals == totalintervals)
                {
                    ReconnectTimer.Stop();
                }
                // The timer is closed once the count reaches zero. The next
                // StartReconnectCountDownTimer call closes it again and replaces it.
                if (tracked == 0)
                {
                    ReconnectTimer.Close();
                }
            });

        }
        #endregion
        #region OnPropertyChanged
        /*
         * OnPropertyChanged... For when your device status changes.
         */

        private void Connect_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The connection object may raise this event off the UI thread, so the real handler is
            // run through the dispatcher.
            Application.Current.Dispatcher.Invoke(()=>PLSConnectOnPLSConnectPropertyChanged(sender, e));
        }

        #endregion
        private bool _deviceConnectionStateCanChange;

        /// <summary>
        /// False while a connect or disconnect is in progress, so the device state is not toggled
        /// again meanwhile.
        /// </summary>
        public bool DeviceConnectionStateCanChange
        {
            get { return _deviceConnectionStateCanChange; }
            set { SetValue(ref _deviceConnectionStateCanChange, value); }
        }

        #region Starts clicking button disabled timer
        /*
         * Starts the connect/disconnect button disabled timer.
         */
     
        public async void StartDeviceConnectionButtonBlockOut()
        {
            // The flag is cleared at once and set again after ten seconds. Because the method is
            // async void, callers cannot await the end of the block-out.
            Application.Current.Dispatcher.Invoke(() => { DeviceConnectionStateCanChange = false; });
            // The delay does not hold the thread, so the UI stays responsive while the button is
            // disabled.
            await Task.Delay(10000);
            Application.Current.Dispatcher.Invoke(() => { DeviceConnectionStateCanChange = true; });
        }
        #endregion

        #region Gets Units of Measurment
        /*
         * Gets Units of Measurment
         */

        private UnitsOfMeasurement_Legacy GetUnitsOfMeasurementbyModel(Model model, CalvoMex.EZAnything.Data.DoorLocation location)
        {
            // ENERGY is the mode for every mode setting other than "Speed". A location that none
            // of the cases below covers keeps that mode.
            DoorMode mode = DoorMode.SPEED;
            // With the "Speed" setting the model and the location are ignored, and only this path
            // also stores the result in Units.
            if (PLSSettings.GetSetting<string>("Device", "Energy") == "Speed")
            {
                mode = DoorMode.SPEED;
                Units = DefaultSpeed;
                return Units;
            }
            else
            {
                mode = DoorMode.ENERGY;
            }


            // This starting unit is returned only if mode matches none of the cases in the final
            // switch.
            UnitsOfMeasurement_Legacy units = UnitsOfMeasurement_Legacy.MILLIMETERS_PER_SECOND;
            if (model != null)
            {
                
                    // Each roof, hood and trunk location reads its own mode from the model. For
                    // example, HOOD with HoodMode FORCE selects DefaultForce.
                    switch (location)
                    {
                        case DoorLocation.LEFT_FRONT_ROOF:
                            mode = model.LHFRMode;
                            break;

                        case DoorLocation.LEFT_REAR_ROOF:
                            mode = model.LHRRMode;
                            break;

                        case DoorLocation.RIGHT_FRONT_ROOF:
                            mode = model.RHFRMode;
                            break;

                        case DoorLocation.RIGHT_REAR_ROOF:
                            mode = model.RHRRMode;
                            break;

                        case DoorLocation.HOOD:
                            mode = model.HoodMode;
                            break;

                        case DoorLocation.TRUNK:
                            mode = model.TrunkMode;
                            break;
                    }
            }

            // TIME shares the speed units. With a null model the mode stays ENERGY, so
            // DefaultEnergy is returned.
            switch (mode)
            {
                case DoorMode.SPEED:
                case DoorMode.TIME:
                    units = DefaultSpeed;
                    break;
                case DoorMode.FORCE:
                    units = DefaultForce;
                    break;
                case DoorMode.ENERGY:
                    units = DefaultEnergy;
                    break;
            }
            return units;
        }

        #endregion

        #region Unused Events
        private void Connect_DataDownloaded(object sender, DownloadDataEventArgs e)
        {

        }

        private void Connect_CurrentlySendingAndReceivingChanged(object sender, CurrentlySendingAndReceivingChangedArgs e)
        {

        }
   
       
        #endregion
        #region CheckServerStatus
        // Checks if the server is online and working!
        public async void CheckServerStatus()
        {
            System.Globalization.DateTimeFormatInfo dlinfo = new System.Globalization.DateTimeFormatInfo();
            // The pattern becomes yyyy-MM-dd. It is used for the date in the backup file name.
            dlinfo.ShortDatePattern = "yyyy/MM/dd".Replace("/", "-");


            Model x = new Model();
            // The loop ends when _continueCheckingServer is cleared or "Server" is removed from
            // Inputs. Apart from the 100 ms pauses it polls without delay.
            while (_continueCheckingServer && Inputs.Contains("Server"))//Let's do background API hits....
            {
                try //The API methods commonly just throw errors to prevent hanging things up.
                {
                    try //The API methods commonly just throw errors to prevent hanging things up.
                    {
                        
                        // GetModel runs on a thread-pool thread. Models.First() throws when Models
                        // is empty, and that exception goes to the handler below.
                        x = await Task.Run(() => { return GetModel(Models.First().VinMask.Trim()); });
                    }


                    catch (Exception e)
                    {
                        // Only when no models are loaded and NOTREADIN is false is the spec
                        // treated as corrupted. Any other failure is rethrown to the outer
                        // handler, which shows the disconnected state.
                        if (Models.Count() == 0 && !NOTREADIN)
                        {
                            string path = PLSInstancebasepath + "CorruptedBackup";
                            // The backup name is "Corruptedspec", then the date, then "--", then
                            // the 12-hour time as hh-mm, then ".xlsx".
                            string backupFileName = "Corruptedspec" + DateTime.Now.ToString(dlinfo.ShortDatePattern, System.Globalization.CultureInfo.InvariantCulture) + "--" + DateTime.Now.ToString("hh-mm").Replace('/', '-') + ".xlsx";
                            // Doubled backslashes in the joined path are collapsed to single ones.
                            string filepath = (path + backupFileName).Replace(@"\\", @"\");
                            string oldfilepath = PLSInstancebasepath + "spec.xlsx";
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }
                            // The current spec is moved aside and the embedded example spec is
                            // written in its place. Nothing is moved or written if spec.xlsx does
                            // not exist.
                            if (File.Exists(oldfilepath))
                            {

                                File.Move(oldfilepath, filepath);
                                File.WriteAllBytes(PLSInstancebasepath + "spec.xlsx", Properties.Resources.ExampleSpec);
                            }
                            // ReplaceSpec is set even when no spec file was found.
                            ReplaceSpec = true;
                            // The lookup is retried once. If it throws again, the outer handler
                            // shows the disconnected state for this pass.
                            x = await Task.Run(() => { return GetModel(Models.First().VinMask.Trim()); });
                        }
                        else
                        {
                            throw;
                        }
                    }

                        // When another server check has cleared the flag, this pass changes
                        // nothing in the UI, and the loop ends at its condition.
                        if (_continueCheckingServer == false)
                        {
                            //Server has been disabled by a newer server-ing task.
                        }
                        else
                        {
                            // An Id of "?" counts as no usable answer from the server. Any other
                            // Id shows the server as connected and allows export.
                            if (x.Id != "?")
                            {
                                Application.Current.Dispatcher.Invoke(() => { return ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/server.png")); });
                                Application.Current.Dispatcher.Invoke(() => { return ServerConnectionText = "Server"; });
                                // The pause is awaited: after the first await this loop runs on
                                // the UI thread, since this method resumes on the captured context.
                                await Task.Delay(100);
                                CanExport = true;
                            }
                            else
                            {
                                // The disconnected icon, an empty label and a disabled export are
                                // the same state the outer handler sets when the lookup throws.
                                Application.Current.Dispatcher.Invoke(() => { return ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/serverdisconnected.png")); });
                                Application.Current.Dispatcher.Invoke(() => { return ServerConnectionText = ""; });
                                System.Threading.Thread.Sleep(100);
                                CanExport = false;
                            }
                        }
                }
                catch (Exception)
                {
                    // Every failure in this pass, including a rethrow from the inner handler, ends
                    // here, and the loop then continues with the next poll.
                    Application.Current.Dispatcher.Invoke(() => { return ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/serverdisconnected.png")); });
                    Application.Current.Dispatcher.Invoke(() => { return ServerConnectionText = ""; }); //The UI needs to be on the main thread.
                    System.Threading.Thread.Sleep(100);
                    CanExport = false;
                }
            }
        }

        #endregion
        #region Light EZreporting Model

        /*
         *
         * The Light EZReporting Model is a lite wrapper for seeing LF and LS friction values and presenting them in the UI.
         * It's simply an object to store numbers and a model to update the UI. 
         * 
         */
        public Measurement LHFRSummaryMeasurement
        {
            get { return lhfrSummaryMeasurement; }
            set { SetValue(ref lhfrSummaryMeasurement, value); }
        }

        public Measurement LHRRSummaryMeasurement
        {
            get { return lhrrSummaryMeasurement; }
            set { SetValue(ref lhrrSummaryMeasurement, value); }
        }

        public Measurement RHFRSummaryMeasurement
        {
            get { return rhfrSummaryMeasurement; }
            set { SetValue(ref rhfrSummaryMeasurement, value); }
        }

        public Measurement RHRRSummaryMeasurement
        {
            get { return rhrrSummaryMeasurement; }
            set { SetValue(ref rhrrSummaryMeasurement, value); }
        }

        public Measurement TrunkSummaryMeasurement
        {
            get { return trunkSummaryMeasurement; }
            set { SetValue(ref trunkSummaryMeasurement, value); }
        }

        public Measurement HoodSummaryMeasurement
        {
            get { return hoodSummaryMeasurement; }
            set { SetValue(ref hoodSummaryMeasurement, value); }
        }
        #endregion
        #region Custom Light EZReporting Model
        //Same thing but for window.

        public Measurement LHFRWindowSummaryMeasurement
        {
            get { return _lhfrWindowSummaryMeasurement; }
            set { SetValue(ref _lhfrWindowSummaryMeasurement, value); }
        }

        public Measurement LHRRWindowSummaryMeasurement
        {
            get { return _lhrrWindowSummaryMeasurement; }
            set { SetValue(ref _lhrrWindowSummaryMeasurement, value); }
        }

        /// <summary>
        /// The property name is spelled "Measurment", and bindings must use it exactly as it is
        /// spelled.
        /// </summary>
        public Measurement RHFRWindowSummaryMeasurment
        {
            get { return _rhfrWindowSummaryMeasurement; }
            set { SetValue(ref _rhfrWindowSummaryMeasurement, value); }
        }

        public Measurement RHRRWindowSummaryMeasurement
        {
            get { return _rhrrWindowSummaryMeasurement; }
            set { SetValue(ref _rhrrWindowSummaryMeasurement, value); }
        }

        public Measurement HoodWindowSummaryMeasurement
        {
            get { return _hoodWindowSummaryMeasurement; }
            set { SetValue(ref _hoodWindowSummaryMeasurement, value); }
        }

        public Measurement TrunkWindowSummaryMeasurement
        {
            get { return _trunkWindowSummaryMeasurement; }
            set { SetValue(ref _trunkWindowSummaryMeasurement, value); }
        }

        #endregion
        #region General Properties Described

        // Generic properties that were made public to model locations and measurement objects. All other custom made properties are private and map against the public one

        public ObservableCollection<Model> Models
        {
            get { return modelCol; }
            // The setter is private, so only this class can replace the collection. Other code can
            // change only its contents.
            private set { SetValue(ref modelCol, value); }
        }

        /// <summary>
        /// This is a plain auto-property and raises no change notification.
        /// </summary>
        public Model PrevModel { get; set; }

        public Model CurrentModel
        {
            get { return currentModel; }
            set
            {
                SetValue(ref currentModel, value);
                // CurrentOperation depends on the current model, so its change is raised as well,
                // or views bound to it would go stale.
                OnPropertyChanged(nameof(CurrentOperation));
            }
        }

        public ToleranceGroup CurrentToleranceGroup
        {
            get { return currentToleranceGroup; }
            set
            {
                SetValue(ref currentToleranceGroup, value);
            }
        }

        public ObservableCollection<PLSMeasurements> PLSValues
        {
            get { return plsValues; }
            set { SetValue(ref plsValues, value); }
        }

        /// <summary>
        /// The three field names below are worked out from the current location's door each time
        /// they are read.
        /// </summary>
        public string CurrentDoorValueFieldName => GetDoorValueFieldName(CurrentLocation.Door);

        public string CurrentDoorLowestClosedValueFieldName => GetLowestClosedValueFieldName(CurrentLocation.Door);

        public string CurrentDoorHighestNotClosedValueFieldName => GetHighestNotClosedValueFieldName(CurrentLocation.Door);

        public Location CurrentLocation
        {
            get { return currentLocation; }
            set
            {
                // The location is stored before it is pushed out, so the handlers below read the
                // new value through CurrentLocation.
                SetValue(ref currentLocation, value);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Every measurement queryable gets the new location. A null location is stored
                    // but not pushed to any of them.
                    MeasurementQueryables.ForEach(i =>
                    {
                        try
                        {
                            if (CurrentLocation != null)
                            {
                                // A vehicle with a description but no VIN gets the description
                                // copied into Vin. This changes the shared vehicle object, not a
                                // copy.
                                if (CurrentLocation.Vehicle.Description != null && CurrentLocation.Vehicle.Vin == null)
                                {
                                    CurrentLocation.Vehicle.Vin = CurrentLocation.Vehicle.Description;
                                }
                                i.SetCurrentLocation(CurrentLocation);
                            }
                        }
                        catch (Exception e)
                        {
                            // An exception is logged for that one item, so a failing item does not
                            // stop the others from getting the location.
                            Console.WriteLine("Exception Thrown in UI Object: " + i.ToString() + "\n" + e);
                        }
                    });
                });
            }
        }
        #endregion
        #region CurrentDevice Changed
        /// <summary>
        /// Subscribers receive the view model and the measurement arguments of a change in the
        /// current device's measurements.
        /// </summary>
        public delegate void CurrentDeviceMeasurementsCollectionChangedDelegate(MainViewModel target, MeasurementEventArgs e);
        public event CurrentDeviceMeasurementsCollectionChangedDelegate CurrentDeviceMeasurementsCollectionChanged;
        /*
         *  Called by the Delegate
         * 
         */
        protected virtual void OnCurrentDeviceMeasurementsCollectionChanged(MeasurementEventArgs e)
        {
            // Without a list to compare against, no event is raised.
            if (OnlyNew_CurVehicleMeasurements == null) { return; }

            // An empty list is replaced by a new empty list and the event is always raised, so the
            // first measurement is never filtered.
            if (OnlyNew_CurVehicleMeasurements?.Count == 0) { OnlyNew_CurVehicleMeasurements = new List<Measurement>(); CurrentDeviceMeasurementsCollectionChanged?.Invoke(this, e); return; }
          
            // The event is skipped when a measurement with the same RawValue and IsClosed is
            // already listed. This method only reads the list and never adds to it.
            if (!OnlyNew_CurVehicleMeasurements.Exists(m => (m.RawValue == e.Measurement.RawValue && m.IsClosed == e.Measurement.IsClosed)))
            {
                CurrentDeviceMeasurementsCollectionChanged?.Invoke(this, e);
            }
        }
        #endregion
        #region Notifies User of Reuse
        /*
         * Notifies the user if the vin is reused. Still a C# relic.
         * 
         */
        void NotifyReusedVin()
        {
            // The system exclamation sound plays, and RescannedVin is set so the UI can show the
            // reuse.
            System.Media.SystemSounds.Exclamation.Play();
            this.RescannedVin = true;
        }
        #endregion
        #region Update Measurement Controls
        /*
         * This function is super important as it's one of the only funcitons that updates the metrics
         * The Best part about this funciton is that it is also doing a unit conversion and then providing that to the UI.
         */
        private void UpdateMeasurementControl(CalvoMex.EZAnything.Data.Models.PLSMeasurements measurement, double convertedValue, string displayedUnit, int decimalCount)
        {

            // A null measurement leaves every control unchanged.
            if (measurement == null) { return; }

            // A control without a location receives every measurement. Other controls receive it
            // only when both UUID and door match. ToList takes a snapshot before the controls are
            // changed.
            foreach (var mcvm in MeasurementControls.Where(c => c.Location == null || (c.Location.UUID == measurement.Location.UUID && c.Location.Door == measurement.Location.Door)).ToList())
            {
                // NaN is shown as zero, and midpoints round away from zero, so 1.25 with one
                // decimal shows "1.3". decimalCount must be between 0 and 15 because Math.Round
                // throws otherwise.
                string displayedValue = Math.Round(double.IsNaN(convertedValue) ? 0 : convertedValue, decimalCount, MidpointRounding.AwayFromZero).ToString(string.Format("F{0}", decimalCount)); ;

                // A description that is already defined is kept. Otherwise it is rebuilt only for
                // controls with door location 0 or those that allow any measurement type.
                if (!mcvm.IsMeasurementDescriptionDefined)
                {
                    if (mcvm.DoorLocation == 0 || mcvm.IsAnyMeasurementTypeAllowed) //Reset Name fixed, measurement type change.
                    {
                        // A measurement with door location 0 shows only the measurement type name.
                        // Other measurements show the door location followed by the type name.
                        mcvm.MeasurementDescription = (byte)measurement.DoorLocation == 0 ? string.Format("{0}", (PLSMeasurementType)measurement.PLSMeasurementType) : string.Format("{0} {1}", measurement.DoorLocation, (PLSMeasurementType)measurement.PLSMeasurementType);
                        // Seal point force readings also add the point name, so readings from
                        // different points can be told apart.
                        if (measurement.PLSMeasurementType == (int)PLSMeasurementType.SEALPOINT_FORCE)
                        {
                            mcvm.MeasurementDescription = mcvm.MeasurementDescription + " " + measurement.PointName; 
                        }
                    }
                }

                // The value, the whole measurement and the unit label are set together, so the
                // tile never mixes a new number with an old unit.
                mcvm.Value = displayedValue;
                mcvm.SummaryMeasurement = measurement;
                mcvm.Unit = displayedUnit;
                
            }
        }

        #endregion
        #region Load Unit Settings
        /*
         *
         * When user apps are loaded (configured) they are handed a settings object to hold.
         * this function is going to load those settings into that object.
         * The object then fires an event that loads those settings more and making them usable on a setting by setting basis
         */
        public void LoadUnitSettings()
        {
            // The mappings are rebuilt from scratch, so any unit set earlier is dropped before the
            // settings are read again.
            unitMappings = new Dictionary<MeasurementType, UnitsOfMeasurement_Legacy>();
            // Each of these eleven types has both a setting name and a base unit, so neither
            // lookup below throws for them.
            MeasurementType[] measurementTypes = {
        MeasurementType.CLOSING_SPEED,
        MeasurementType.SPRING,
        MeasurementType.FRICTION,
        MeasurementType.DISPLACEMENT,
        MeasurementType.WINDOWPENETRATION,
        MeasurementType.HINGETIP,
        MeasurementType.DOOR_ANGLE,
        MeasurementType.FORCE,
        MeasurementType.PUSH,
        MeasurementType.ENERGY,
        MeasurementType.PRESSURE
            };

            foreach (var measurementType in measurementTypes)
            {
                var defaultBaseUnit = GetBaseUnitType(measurementType);
                var settingName = GetSettingName(measurementType);
                // The stored unit is read as an integer. When the setting is absent, the base unit
                // of the type is the default.
                int unit = PLSSettings.GetSetting(settingName, (int)defaultBaseUnit);

                // A number that is not a defined unit is logged and skipped, and that type is then
                // left with no mapping at all.
                if (Enum.IsDefined(typeof(UnitsOfMeasurement_Legacy), unit))
                {
                    unitMappings[measurementType] = (UnitsOfMeasurement_Legacy)unit;
                }
                else
                {
                    Console.WriteLine($"Invalid unit value {unit} for {measurementType}");
                }
            }
        }

        #endregion
        #region Setting Name Pull

        public string GetSettingName(MeasurementType measurementType)
        {
            // These names are the setting keys that LoadUnitSettings reads.
            switch (measurementType)
            {
                case MeasurementType.CLOSING_SPEED:
                    return "ClosingSpeedUnit";
                case MeasurementType.SPRING:
                    return "SpringUnit";
                case MeasurementType.FRICTION:
                    return "FrictionUnit";
                case MeasurementType.DISPLACEMENT:
                    return "WindowDisplacementUnit";
                case MeasurementType.WINDOWPENETRATION:
                    return "WindowPenetrationUnit";
                case MeasurementType.HINGETIP:
                    return "HingetipUnit";
                case MeasurementType.DOOR_ANGLE:
                    return "DoorAngleUnit";
                case MeasurementType.FORCE:
                    return "ForceUnit";
                case MeasurementType.PUSH:
                    return "PushUnit";
                case MeasurementType.ENERGY:
                    return "EnergyUnit";
                case MeasurementType.PRESSURE:
                    return "PressureUnit";
                // Any type that is not listed, such as NONE, throws instead of returning an empty
                // key.
                default:
                    throw new ArgumentException($"No setting name found for {measurementType}");
            }
        }
        #endregion
        #region Unit Conversion
        /// <summary>
        /// A reading as the export texts show it: converted to the unit and rounded as on the
        /// measurement tiles, with the unit after it when includeUnit is set.
        /// </summary>
        public string FormatGaugeString(double value, MeasurementType measurementType, UnitsOfMeasurement_Legacy unit, bool includeUnit, double? radiusInMillimeters)
        {
            // A null radius counts as 0 mm. Only the closing speed, friction and spring
            // conversions use it.
            var converted = GetUnitStringAndConvertedValue(value, unit, measurementType, radiusInMillimeters ?? 0);
            int decimalCount = GetDecimalCount(measurementType, unit);
            // A negative count means the type and unit pair has no fixed precision, so the
            // precision is chosen from the size of the value.
            if (decimalCount < 0)
            {
                // Values of 10 or more get two decimals and smaller ones get three. For example,
                // 4.5 becomes "4.500" and 12.3456 becomes "12.35". Negative values always get
                // three.
                decimalCount = converted.value >= 10 ? 2 : 3;
            }
            // This uses the same rounding as the measurement tiles: NaN becomes 0 and midpoints
            // round away from zero.
            string text = Math.Round(double.IsNaN(converted.value) ? 0 : converted.value, decimalCount, MidpointRounding.AwayFromZero).ToString("F" + decimalCount);
            return includeUnit ? text + " " + converted.unit : text;
        }

        public double ConvertToBaseUnit(double value, UnitsOfMeasurement_Legacy fromUnit, MeasurementType measurementType, double radiusInMillimeters)
        {
            // The radius arrives in millimetres and is passed on in metres, so 500 mm becomes 0.5
            // m.
            double radiusInMeters = radiusInMillimeters / 1000;

            // This runs in the opposite direction to GetUnitStringAndConvertedValue. It turns a
            // value in the chosen unit back into the base unit, using the same three groups of
            // types.
            switch (measurementType)
            {
                case MeasurementType.CLOSING_SPEED:
                case MeasurementType.FRICTION:
                case MeasurementType.SPRING:
                    return Converter.ConvertAngularSpeedUnitsToBase(value, fromUnit, radiusInMeters);
                case MeasurementType.DISPLACEMENT:
                    return Converter.ConvertDisplacementUnitsToBase(value, fromUnit);
                case MeasurementType.PUSH:
                    return Converter.ConvertForceUnitsToBase(value, fromUnit);
                // All other types, including energy, force and pressure, are returned unchanged.
                default:
                    return value;
            }
        }

        public (double value, string unit) GetUnitStringAndConvertedValue(double value, UnitsOfMeasurement_Legacy unit, MeasurementType measurementType, double radiusInMillimeters)
        {
            double radiusInMeters = radiusInMillimeters / 1000;
            // The unit label is built before the switch, so a unit outside the listed ones throws
            // even for types that ignore it.
            string unitString = ConvertUnitsOfMeasurementToString(unit);

            switch (measurementType)
            {
                case MeasurementType.CLOSING_SPEED:
                case MeasurementType.FRICTION:
                case MeasurementType.SPRING:
                    return (Converter.ConvertAngularSpeedUnits(value, unit, radiusInMeters), unitString);
                case MeasurementType.DISPLACEMENT:
                    return (Converter.ConvertDisplacementUnits(value, unit), unitString);
                case MeasurementType.PUSH:
                    return (Converter.ConvertForceUnits(value, unit), unitString);
                // For the remaining types the value is not converted and the label is that of the
                // base unit, whatever unit was asked for.
                default:
                    return HandleDefaultCase(value, measurementType);
            }
        }

        public (double value, string unit) HandleDefaultCase(double value, MeasurementType measurementType)
        {
            // The base unit lookup throws for types it does not list, so a type such as NONE fails
            // here.
            UnitsOfMeasurement_Legacy baseUnit = GetBaseUnitType(measurementType);
            return (value, ConvertUnitsOfMeasurementToString(baseUnit));
        }

        public UnitsOfMeasurement_Legacy GetBaseUnitType(MeasurementType measurementType)
        {
            // These base units are also the defaults that LoadUnitSettings uses when a unit
            // setting is absent.
            switch (measurementType)
            {
                case MeasurementType.CLOSING_SPEED:
                case MeasurementType.SPRING:
                    return UnitsOfMeasurement_Legacy.DEGREES_PER_SECOND;
                case MeasurementType.FRICTION:
                    return UnitsOfMeasurement_Legacy.METERS_PER_SECOND;
                case MeasurementType.DISPLACEMENT:
                case MeasurementType.WINDOWPENETRATION:
                    return UnitsOfMeasurement_Legacy.MILLIMETER;
                case MeasurementType.DOOR_ANGLE:
                case MeasurementType.HINGETIP:
                    return UnitsOfMeasurement_Legacy.DEGREES;
                case MeasurementType.FORCE:
                case MeasurementType.PUSH:
                    return UnitsOfMeasurement_Legacy.NEWTON;
                case MeasurementType.ENERGY:
                    return UnitsOfMeasurement_Legacy.JOULE;
                case MeasurementType.PRESSURE:
                    return UnitsOfMeasurement_Legacy.MBAR;
                default:
                    throw new NotImplementedException($"Base unit for {measurementType} is not defined.");
            }
        }

        public string ConvertUnitsOfMeasurementToString(UnitsOfMeasurement_Legacy unit)
        {
            // These labels are the unit text shown on the tiles and written to the export texts.
            switch (unit)
            {
                case UnitsOfMeasurement_Legacy.MILLIMETERS_PER_SECOND:
                    return "mm/s";
                case UnitsOfMeasurement_Legacy.METERS_PER_SECOND:
                    return "m/s";
                case UnitsOfMeasurement_Legacy.FEET_PER_SECOND:
                    return "ft/s";
                case UnitsOfMeasurement_Legacy.DEGREES:
                    return "deg";
                case UnitsOfMeasurement_Legacy.MBAR:
                    return "mbar";
                case UnitsOfMeasurement_Legacy.PA:
                    return "Pa";
                case UnitsOfMeasurement_Legacy.MILLIMETER_MERCURY:
                    return "mmHg";
                case UnitsOfMeasurement_Legacy.MILLIMETER_WATER_COLUMN:
                    return "mmH2O";
                case UnitsOfMeasurement_Legacy.POUNDS_PER_SQUARE_INCH:
                    return "psi";
                case UnitsOfMeasurement_Legacy.JOULE:
                    return "J";
                case UnitsOfMeasurement_Legacy.NEWTON:
                    return "N";
                case UnitsOfMeasurement_Legacy.POUNDS_FORCE:
                    return "lbs";
                case UnitsOfMeasurement_Legacy.KILOGRAMS_FORCE:
                    return "kgf";
                case UnitsOfMeasurement_Legacy.DEGREES_PER_SECOND:
                    return "deg/s";
                case UnitsOfMeasurement_Legacy.MILLIDEGREES_PER_SECOND:
                    return "mdeg/s";
                case UnitsOfMeasurement_Legacy.MILLIG:
                    return "mG";
                case UnitsOfMeasurement_Legacy.G:
                    return "G";
                case UnitsOfMeasurement_Legacy.MILLIMETER:
                    return "mm";
                case UnitsOfMeasurement_Legacy.METER:
                    return "m";
                case UnitsOfMeasurement_Legacy.IN:
                    return "in";
                case UnitsOfMeasurement_Legacy.MILLIVOLT:
                    return "mV";
                case UnitsOfMeasurement_Legacy.VOLT:
                    return "V";
                // Any unit not listed throws instead of returning an empty label.
                default:
                    throw new ArgumentOutOfRangeException(nameof(unit), unit, null);
            }
        }

        public int GetDecimalCount(MeasurementType measurementType, UnitsOfMeasurement_Legacy unit)
        {
            // A return value of -1 means "no fixed precision". FormatGaugeString then picks two or
            // three decimals by the size of the value.
            switch (measurementType)
            {
                // NONE shares the speed precision, so a reading with no type shows like a closing
                // speed.
                case MeasurementType.NONE:
                case MeasurementType.CLOSING_SPEED:
                case MeasurementType.FRICTION:
                case MeasurementType.SPRING:
                    switch (unit)
                    {
                        case UnitsOfMeasurement_Legacy.MILLIMETERS_PER_SECOND:
                            return 0;
                        case UnitsOfMeasurement_Legacy.METERS_PER_SECOND:
                            return 3;
                        case UnitsOfMeasurement_Legacy.FEET_PER_SECOND:
                            return 2;
                        case UnitsOfMeasurement_Legacy.DEGREES_PER_SECOND:
                            return 2;
                        default:
                            return -1;
                    }
                case MeasurementType.DISPLACEMENT:
                    switch (unit)
                    {
                        case UnitsOfMeasurement_Legacy.MILLIMETER:
                            return 1;
                        case UnitsOfMeasurement_Legacy.METER:
                            return 4;
                        case UnitsOfMeasurement_Legacy.IN:
                            return 2;
                        default:
                            return -1;
                    }
                // Door angle, hinge tip and energy have a fixed precision whatever the unit.
                case MeasurementType.DOOR_ANGLE:
                    return 1;
                case MeasurementType.HINGETIP:
                    return 2;
                case MeasurementType.ENERGY:
                    return 2;
                case MeasurementType.PUSH:
                    switch (unit)
                    {
                        case UnitsOfMeasurement_Legacy.NEWTON:
                            return 1;
                        case UnitsOfMeasurement_Legacy.KILOGRAMS_FORCE:
                            return 2;
                        case UnitsOfMeasurement_Legacy.POUNDS_FORCE:
                            return 2;
                        default:
                            return -1;
                    }
                // Force, pressure and window penetration fall through to here and get precision
                // chosen by the size of the value.
                default:
                    return -1;
            }
        }
        #endregion
    }
}
