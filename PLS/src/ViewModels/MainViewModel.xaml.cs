/*
 * Nested helper classes of MainViewModel that hold state captured for callbacks and expose methods
 * used as delegates. They cover importing a stored measurement into its connected device and the
 * display, raising a received VIN, recording a vehicle that was never scanned along with its
 * incomplete measurements, reading inputs and outputs and starting a scanner at startup, and
 * dispatching Rensaren start and abandon requests onto the UI thread. Every context reaches the
 * owning view model, either through its own owner field or through a chain of scope, vehicle,
 * deviceMatch or startup fields. Some contexts cache a delegate in a field on first use so later
 * calls reuse it.
 */
using PLS.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CalvoMex;
using CalvoMex.BarcodeInput.Scanner;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.MVVM;
using DRANERO;

namespace PLS.ViewModels
{
    public partial class MainViewModel : BindableBase
    {
        partial class VinContext
        {
            /// <summary>
            /// Back-reference that supplies location creation, type and unit conversion, the
            /// connected device list and display updates to AddImportedMeasurement.
            /// </summary>
            public MainViewModel owner;
            public string vin;
            public bool isScanned;

            /// <summary>
            /// Builds a Location and MeasurementType, then looks for the connected device whose
            /// serial number matches. When a device is found, a Measurement is created with the raw
            /// average as both values and added to the device's session list, vehicle list,
            /// queryables and Measurements. The measurement control is updated whether or not a
            /// device was found.
            /// </summary>
            internal void AddImportedMeasurement(PLSMeasurements measurement)
            {
                var deviceMatch = new DeviceMatchContext { measurement = measurement, scope = this };
                Location location = owner.CreateLocation(vin, measurement.DoorLocation);
                MeasurementType measurementType = owner.ConvertToMeasurementType((PLSMeasurementType)measurement.PLSMeasurementType);
                EZSimpleDevice device = owner.PLSConnect.DevicesConnected.FirstOrDefault(deviceMatch.IsMeasurementDevice);
                if (device != null)
                {
                    var added = new NewMeasurementContext
                    {
                        deviceMatch = deviceMatch,
                        newMeasurement = new Measurement(measurement.RawAverageValue, measurement.RawAverageValue, measurementType, device, location, owner.CastDoubleToLEDState(measurement.LedState), measurement.Radius)
                    };
                    added.newMeasurement.Model = owner.CurrentModel;
                    device.CurSessionMeasurements.Add(added.newMeasurement);
                    device.CurVehicleMeasurements.Add(added.newMeasurement);
                    // Invoke blocks until the UI thread has handed the measurement to every
                    // queryable, so this happens before the measurement reaches
                    // device.Measurements.
                    Application.Current.Dispatcher.Invoke(new Action(added.AddToQueryables));
                    device.Measurements.Add(added.newMeasurement);
                }
                // The conversion takes the raw average, the unit mapped for this type and the
                // radius; Item1 is the converted value and Item2 is the unit text.
                var converted = owner.GetUnitStringAndConvertedValue(measurement.RawAverageValue, owner.unitMappings[measurementType], measurementType, measurement.Radius);
                double value = converted.Item1;
                string unit = converted.Item2;
                int decimals = owner.GetDecimalCount(measurementType, owner.unitMappings[measurementType]);
                // A negative count falls back by magnitude: a raw average of 12.5 gets 2 decimals
                // and 9.87 gets 3.
                if (decimals < 0)
                {
                    decimals = measurement.RawAverageValue >= 10d ? 2 : 3;
                }
                owner.UpdateMeasurementControl(measurement, value, unit, decimals);
            }
        }

        class VinScanContext
        {
            public string nvin;
            public VinContext scope;

            internal void RaiseVinReceived()
            {
                // Surrounding whitespace is trimmed from the VIN, the cycle is passed as an empty
                // string, and the scanned flag comes from the enclosing VinContext.
                scope.owner.OnVinReceived(nvin.Trim(), "", scope.isScanned);
            }
        }

        class DeviceMatchContext
        {
            public PLSMeasurements measurement;
            public VinContext scope;

            internal bool IsMeasurementDevice(EZSimpleDevice d)
            {
                // Exact string equality; with FirstOrDefault, the first connected device with a
                // matching serial wins.
                return d.SerialNumber == measurement.DeviceSerialNumber;
            }
        }

        class NewMeasurementContext
        {
            public Measurement newMeasurement;
            public DeviceMatchContext deviceMatch;
            /// <summary>
            /// Filled with AddToQueryable on the first AddToQueryables call and reused after that.
            /// </summary>
            public Action<IExtensibleUI> addToQueryable;

            internal void AddToQueryables()
            {
                // Runs on the UI thread through the dispatcher call in AddImportedMeasurement.
                deviceMatch.scope.owner.MeasurementQueryables.ForEach(addToQueryable ?? (addToQueryable = AddToQueryable));
            }

            internal void AddToQueryable(IExtensibleUI mq)
            {
                // Each queryable receives its own single-item list.
                mq.AddMeasurements(new List<Measurement> { newMeasurement });
            }
        }

        class VehicleContext
        {
            public MainViewModel owner;
            public string buildNumber;
            public System.DateTime productionDateTime;
            /// <summary>
            /// Assigned lazily to IsSameVin by RecordMissedVehicle.
            /// </summary>
            public Func<PLSVinTracking, bool> vinMatches;

            internal bool IsSameVin(PLSVinTracking x)
            {
                // A tracking record matches only when its Vin equals the build number exactly.
                return x.Vin == buildNumber;
            }
        }

        class MissedVehicleContext
        {
            public Plus.AssemblyData assemblyData;
            public int expectedMeasurementCount;
            public Model model;
            public VehicleContext vehicle;

            internal bool IsAssemblyModel(Model x)
            {
                // Predicate for picking the model whose Id matches the assembly data.
                return x.Id == assemblyData.ModelId;
            }

            /// <summary>
            /// Does nothing beyond logging if a tracking record for the build number already
            /// exists. Otherwise it adds one marked as not scanned, passing the soft-close flag and
            /// expected count. For non-soft-close vehicles with a known model and operation list,
            /// it also records an incomplete measurement for every required measurement key. The
            /// closing "missed" log line is written whenever a record was added, including
            /// soft-close vehicles.
            /// </summary>
            internal void RecordMissedVehicle()
            {
                MainViewModel owner = vehicle.owner;
                // Only the locally held collection is searched for an existing record.
                ObservableCollection<PLSVinTracking> trackings = owner.dataContext.PLSVinTrackings.Local;
                if (trackings.Any(vehicle.vinMatches ?? (vehicle.vinMatches = vehicle.IsSameVin)))
                {
                    owner.ControlStationConsoleLogger($"Vehicle {vehicle.buildNumber} already has a VIN tracking record; no action needed.");
                    return;
                }
                // A null SoftClose counts as false here and in the check below.
                owner.AddVinToVinTrackingTable(vehicle.buildNumber, false, assemblyData.SoftClose.GetValueOrDefault(), expectedMeasurementCount);
                List<PLS.Data.Operation> operations;
                if (!assemblyData.SoftClose.GetValueOrDefault() && model != null && owner.OperationDict.TryGetValue(model, out operations) && operations != null)
                {
                    var incompleteMeasurements = new List<PLSMeasurements>();
                    // Null operations are skipped. For example, two operations with 3 and 1
                    // required keys produce 4 incomplete records.
                    foreach (PLS.Data.Operation operation in operations.Where(op => op != null))
                    {
                        foreach (var key in operation.RequiredMeasurements.Keys)
                        {
                            incompleteMeasurements.Add(owner.CreateIncompleteMeasurement(model, operation, key, vehicle.buildNumber, vehicle.productionDateTime.ToString(), 0));
                        }
                    }
                    if (incompleteMeasurements.Count > 0)
                    {
                        foreach (PLSMeasurements incomplete in incompleteMeasurements)
                        {
                            owner.dataContext.AddMeasToValues(incomplete);
                        }
                        // The save happens once, after all incomplete records are added.
                        owner.dataContext.SaveTodayOnly();
                        // The collection is reassigned and its change is raised so that bound
                        // views pick up the new rows.
                        owner.PLSValues = owner.dataContext.PLSValues.Local;
                        owner.OnPropertyChanged("PLSValues", false);
                    }
                    else
                    {
                        // No save happens on this path, only the warning.
                        owner.ControlStationConsoleLogger($"Vehicle {vehicle.buildNumber}: non-softClose but no required measurements found for model {model.Id}; check OperationDict/profile configuration.");
                    }
                }
                owner.ControlStationConsoleLogger($"Vehicle {vehicle.buildNumber} was not scanned; recorded as missed (MEASUREMENTCOUNT={expectedMeasurementCount}).");
            }
        }

        class StartupContext
        {
            public MainViewModel owner;
            public CalvoMex.Data.Settings loadedSettings;
            public Action cachedAction;

            internal void OnPortsChanged(object sender, SerialPortService.PortsChangedArgs changedArgs)
            {
                // Forwards the event type and current port list to the owner.
                owner.UpdateCOMPorts(changedArgs.EventType, changedArgs.SerialPorts);
            }

            /// <summary>
            /// A line containing "Input" or "Output" contributes the text after its last '='. A
            /// line containing both words is added to both lists, and a line without '=' is added
            /// whole. Afterwards it sets up the scanner, runs software validation, connects the AIS
            /// box and reads the vehicle-complete message.
            /// </summary>
            internal void LoadInputsAndOutputs()
            {
                foreach (string line in File.ReadAllLines(owner.SettingsDataFilePath))
                {
                    if (line.Contains("Input"))
                    {
                        owner.Inputs.Add(line.Split('=').Last());
                    }
                    if (line.Contains("Output"))
                    {
                        owner.Outputs.Add(line.Split('=').Last());
                    }
                }
                if (owner.Inputs.Contains("Barcode"))
                {
                    // Lowercasing lets "Zebra Scanner" and "ZEBRASCANNER" both match; when the
                    // setting is absent, Zebra is used.
                    string scannerType = owner.PLSSettings.GetSetting<string>("ScannerType", "Zebra Scanner").ToLower();
                    if (scannerType == "zebra scanner" || scannerType == "zebrascanner")
                    {
                        try
                        {
                            // Scanner creation runs on the thread pool. Exceptions thrown inside
                            // it reach only this fault-only continuation, while the catch below
                            // sees only synchronous failures from starting the task.
                            Task.Run(new Action(StartZebraScanner)).ContinueWith(t =>
                            {
                                Console.WriteLine($"Error Finding ZebraScanner :  Make sure it's plugged in and turned on ({t.Exception?.GetBaseException().Message})");
                                owner.messagesToShowUser.Push("Error Finding ZebraScanner :  Make sure it's plugged in and turned on");
                            }, TaskContinuationOptions.OnlyOnFaulted);
                        }
                        catch (Exception)
                        {
                            Console.WriteLine("Error Finding ZebraScanner :  Make sure it's plugged in and turned on");
                            owner.messagesToShowUser.Push("Error Finding ZebraScanner :  Make sure it's plugged in and turned on");
                        }
                    }
                    else if (scannerType == "toughbook scanner" || scannerType == "toughbookscanner")
                    {
                        // Both handlers are attached before InitateScanners is called.
                        owner.ToughScannerManager = new ToughBookManager();
                        owner.ToughScannerManager.PanasonicBarcodeScanned += owner.OnBarcodeScanned;
                        owner.ToughScannerManager.OnNotifyUser += owner.ScannerManagerAlerts;
                        owner.ToughScannerManager.InitateScanners();
                        owner.CheckAndUpdateBarcodeIcon(1);
                    }
                    else if (scannerType == "com scanner" || scannerType == "comscanner")
                    {
                        // The port is read from loadedSettings rather than PLSSettings and
                        // defaults to COM1; an empty value skips the connection.
                        string comPort = loadedSettings.GetSetting<string>("ScannerCOM", "COM1");
                        if (!string.IsNullOrEmpty(comPort))
                        {
                            owner.ConnectToComScanner(comPort);
                        }
                    }
                }
                owner.SoftwareValidation();
                // Only the first entry of the list is used; the default single empty entry means
                // no AIS connection.
                string aisPort = owner.PLSSettings.GetSettingList<string>("AisBoxSerialPort", new List<string> { "" })?[0].ToString();
                if (aisPort != "")
                {
                    owner.AisSerialPort = owner.AisConnect(aisPort);
                }
                // An empty string is used when no vehicle-complete message is configured.
                owner.AisVehicleCompleteString = owner.PLSSettings.GetSetting<string>("VehicleCompleteMessage", "");
            }

            internal void StartZebraScanner()
            {
                owner.ScannerManager = new ZebraScannerManager();
                owner.ScannerManager.OnBarcodeScanned += owner.OnBarcodeScanned;
                owner.ScannerManager.OnNotifyUser += owner.ScannerManagerAlerts;
                SerialPortService.PortsChanged += owner.ScannerManager.SerialPortService_PortsChanged;
                owner.CheckAndUpdateBarcodeIcon(1);
            }

            internal void OnRensarenRequestAvailable(object sender, EventArgs args)
            {
                // Drains every pending request in one event. Each request gets its own context so
                // that the queued handler sees its own request, and InvokeAsync queues handling on
                // the UI thread without waiting.
                while (true)
                {
                    var context = new RensarenRequestContext { startup = this };
                    // The request is written directly into the new context's field.
                    if (!owner.rensarenClient.TryGetRequest(out context.request))
                    {
                        break;
                    }
                    Console.WriteLine($"Received Rensaren request: {context.request}");
                    Application.Current.Dispatcher.InvokeAsync(new Action(context.HandleRequest));
                }
            }

            internal Task ExportAsync()
            {
                // Returns the owner's export task unchanged so the caller can await it.
                return owner.CheckTimeAndExport();
            }
        }

        class RensarenRequestContext
        {
            public Rensaren.Request request;
            public StartupContext startup;

            internal void HandleRequest()
            {
                MainViewModel owner = startup.owner;
                // A valid Start passes its cycle with the scanned flag false, then clears the
                // abandoned state.
                if (request is Rensaren.Start start)
                {
                    // A VIN with any character other than a letter or digit is rejected before any
                    // state changes, and the error is reported to Rensaren.
                    if (!start.VIN.All(char.IsLetterOrDigit))
                    {
                        owner.SendErrorToRensaren("Invalid VIN type. VIN must only contain letters and numbers.");
                        return;
                    }
                    owner.OnVinReceived(start.VIN, start.Cycle, false);
                    owner.RensarenIsAbandoned = false;
                    // A successful start sends an empty error string when Rensaren is in its error
                    // state.
                    if (owner.RensarenIsInErrorState)
                    {
                        owner.SendErrorToRensaren(string.Empty);
                    }
                    return;
                }
                // Requests other than Start and Abandon are ignored.
                if (!(request is Rensaren.Abandon))
                {
                    return;
                }
                Console.WriteLine("Rensaren Abandon request received");
                // Operations are reset for the current model before CurrentModel is cleared, since
                // the reset receives that model as its argument.
                owner.ResetOperationsToInitialState(owner.CurrentModel);
                owner.CurrentModel = null;
                owner.TempVinHolder = "";
                // As with Start, an empty error string is sent afterwards if Rensaren is in its
                // error state.
                owner.RensarenIsAbandoned = true;
                if (owner.RensarenIsInErrorState)
                {
                    owner.SendErrorToRensaren(string.Empty);
                }
            }
        }

        partial class PropertyChangedContext
        {
            /// <summary>
            /// Property-change arguments paired with the owning view model.
            /// </summary>
            public System.ComponentModel.PropertyChangedEventArgs e;
            public MainViewModel owner;
        }
    }
}
