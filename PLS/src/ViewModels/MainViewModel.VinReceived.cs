/*
 * Handles a newly received VIN. VinRecieved resets the per-vehicle state, optionally awaits a
 * pending assembly-data request for soft close and model id, and drops stored values for the same
 * VIN unless KeepOldData is "Yes". It then rebuilds PLSLinked newest first, clears measurements
 * and sets the new location on devices and screen through the UI dispatcher, and in its finally
 * block records the expected measurement count in the VIN tracking record. ReconcileVehicleAsync
 * fetches assembly data for a build number and records the vehicle as missed on the UI thread.
 * RebootDeviceAsync reboots one device and waits for its reboot tasks.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Net.Sockets;
using System.Timers;
using System.Windows;
using DevExpress.Xpf.Core;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.Extensions;
using CalvoMex.MVVM;
using GalaSoft.MvvmLight.CommandWpf;
using Newtonsoft.Json;
using DRANERO;
using ProductionNumber = DRANERO.Bradeto.ProductionNumber;
using System.Windows.Controls;
using System.Management;
using Measurement = CalvoMex.EZAnything.Data.Models.Measurement;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Application = System.Windows.Application;
using DevExpress.XtraPrinting;

namespace PLS.ViewModels
{
    public partial class MainViewModel : BindableBase
    {

        /// <summary>
        /// Callers cannot await this method: it returns to them at its first await and the rest
        /// runs later, so shared fields such as PrevModel, TempVinHolder and CurrentModel keep
        /// changing after the caller has moved on; isScanned is only passed to the tracking-table
        /// call.
        /// </summary>
        public async void VinRecieved(string vin, string rensarenCycle=null,bool isScanned = true)
        {         
            // A null VIN returns before the tracking row and the finally block; an empty string
            // goes through the whole sequence.
            if (vin == null)
                return;
            // Captured before HandleVinChange and ClearMeasurements can replace
            // CurrentModel.
            PrevModel = CurrentModel;               
            // Called before the try, so the tracking call happens even when a later step throws,
            // and the finally block then updates the record for this VIN.
            AddVinToVinTrackingTable(vin, isScanned);
            // Stays null unless the pending assembly-data task supplies a model id; it is handed
            // to ClearMeasurements and both completion methods.
            string mercedesModelId = null;
            try
            {
                HandleVinChange();
                // Outside Bradeto mode, or without a client, CurrentVehicleSoftClose is not
                // touched here, so the finally block uses whatever value it already holds.
                if (BradetoMode && bradetoClient != null)
                {
                    // If the upcoming-VIN dispatch already kicked off an AMDV request for this
                    // exact vin, await that task and consume its result.
                    if (pendingAssemblyDataTask != null)
                    {
                        try
                        {
                            // If the request failed or timed out, awaiting rethrows its exception
                            // into the catch below.
                            Plus.AssemblyData assemblyData = await pendingAssemblyDataTask;
                            CurrentVehicleSoftClose = assemblyData.SoftClose;
                            mercedesModelId = assemblyData.ModelId;
                        }
                        catch (Exception ex) {

                            // A null soft close reads as false through GetValueOrDefault, so the
                            // expected count falls back to the model's MeasurementCount.
                            CurrentVehicleSoftClose = null;
                            mercedesModelId = null;
                            BradetoConsoleLogger($"AMDV/EMDV query failed for vin '{vin}': {ex.Message}. Falling back to model's default measurement count.");
                        }
                        finally
                        {
                            // Cleared whether the await succeeded or failed, so a later VIN never
                            // consumes this result.
                            pendingAssemblyDataTask = null;
                        }
                    }
                    else
                    {
                       
                        // With no pending request the soft-close state is unknown, which again
                        // means the model's count is expected.
                        CurrentVehicleSoftClose = null;
                    }
                }
                // During an import the vehicle age already set is kept.
                if (!onImport)
                    CurrentVehicleAge = 1;
                _locationFinishedHolder.ResetAllLocation();
                IsRetry = false;
                ResetOperationsToInitialState(CurrentModel);
                MeasurementControls.ForEach(x => x.Reset());
                UniqueMeasurementToPLSMeasurements.Clear();
                DisplayedMeasurementsFromImport.Clear();
                // PrevVin takes the VIN of the previous call before TempVinHolder is overwritten
                // with the new one.
                PrevVin = TempVinHolder;
                TempVinHolder = vin;
                if (!string.IsNullOrEmpty(vin))
                {
                    if (CurrentModel?.Id != null)
                    {
                        // Example: model Id "AB" and VIN "AB1234" with an output named "tina" in
                        // any letter case give TempBuildNumber "1234"; otherwise TempBuildNumber
                        // keeps its earlier value.
                        if (vin.StartsWith(CurrentModel.Id))
                        {
                            if (Outputs.Any(o => o.ToLower() == "tina"))
                            {
                                TempBuildNumber = vin.Substring(CurrentModel.Id.Length);
                            }
                            
                        }
                       
                    }
                }

                string id = "";
                UsedLocationsOnVin =
                    new List<DoorLocation>(); // List to keep track of locations uses on the current VIN
                RescannedVin = false;
                // A missing setting counts as "Yes" and keeps old data; any other text, including
                // "yes" in lower case, deletes earlier values for this VIN.
                if (PLSSettings.GetSetting("KeepOldData", "Yes") != "Yes")
                {
                    bool deletePrevValues = false;
                    // Matches are collected first and removed afterwards, because changing a
                    // collection while a foreach is enumerating it throws.
                    List<PLSMeasurements> idToRemove = new List<PLSMeasurements>();
                    foreach (var measure in PLSLinked)
                    {
                        if (vin == measure.Vin)
                        {
                            // When several linked entries match, the last one's ModelId wins.
                            id = measure.ModelId;
                            deletePrevValues = true;
                            idToRemove.Add(measure);
                        }
                    }
                    List<PLSMeasurements> valueToRemove = new List<PLSMeasurements>();
                    foreach (var measure in PLSValues)
                    {
                        if (vin == measure.Vin)
                        {
                            deletePrevValues = true;
                            valueToRemove.Add(measure);
                        }
                    }

                    // True exactly when either collection held at least one entry for this VIN.
                    if (deletePrevValues)
                    {
                        foreach (var measure in idToRemove)
                        {
                            PLSLinked.Remove(measure);
                        }

                        foreach (var measure in valueToRemove)
                        {
                            PLSValues.Remove(measure);
                        }
                    }

                }

                Console.WriteLine("Vin received");
                if (barcode)
                    barcode = false;
                WaitScreenShown = true;
                if (SessionActive)
                    SessionActive = false;
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                CurrentMeasurementQuantity = 0;
                OnlyNew_CurVehicleMeasurements = new List<Measurement>();
                // PLSValues is replaced by the data context's local view, so the removals above
                // only affected the collection it held before.
                PLSValues = dataContext.PLSValues.Local;
                PLSLinked.Clear();
                // Ordering oldest first and then inserting each entry at the front leaves
                // PLSLinked newest first: timestamps 1, 2, 3 end up as 3, 2, 1.
                foreach (var measure in PLSValues.OrderBy(m => m.TimeStamp))
                {
                    PLSLinked.AddFirst(measure);
                }

                // Invoke runs ClearMeasurements on the UI thread and returns its awaitable, which
                // is awaited so measurements are cleared before the operation is chosen and
                // devices are configured.
                await Application.Current.Dispatcher.Invoke(() => ClearMeasurements(vin, rensarenCycle, mercedesModelId));

                // For a null or "Unknown" model CurrentOperation keeps its previous value, and the
                // devices are still configured with it below.
                if (CurrentModel != null && CurrentModel.Id != "Unknown")
                    CurrentOperation = GetCurrentOperation(CurrentModel);
                if (CurrentOperation != null)
                {
                    foreach (EZSimpleDevice device in PLSConnect.DevicesConnected)
                    {
                        ConfigureDeviceForOperation(device, CurrentOperation, TempVinHolder);
                    }
                }

                await Task.Delay(600);
                stopwatch.Stop();
                // Invoke blocks until CompleteVinReceived has set the new location on every
                // connected device.
                Application.Current.Dispatcher.Invoke(() => CompleteVinReceived(vin, rensarenCycle, mercedesModelId));
                // Imports skip the screen update and leave hiding the wait screen to the finally
                // block.
                if (!onImport)
                {
                    Application.Current.Dispatcher.Invoke(() => CompleteVinReceivedOnScreen(vin, rensarenCycle, mercedesModelId));
                    WaitScreenShown = false;
                }
            }
            finally
            {
                // Example: soft close true gives 0; false or null gives the model's
                // MeasurementCount, say 12; with no current model it gives 0.
                int expectedCount = CurrentVehicleSoftClose.GetValueOrDefault() ? 0 : CurrentModel?.MeasurementCount ?? 0;
                UpdateVinTrackingMeasurementRecord(vin, CurrentVehicleSoftClose, expectedCount);
                // Repeated here so the wait screen is hidden even when a step above throws.
                WaitScreenShown = false;
            }
        }

        /// <summary>
        /// Skips build numbers that are not integers, such as "A123", and gives up when no assembly
        /// data arrives within 10 seconds; every other exception is caught by the outer handler and
        /// logged, so nothing is recorded for that vehicle.
        /// </summary>
        private async Task ReconcileVehicleAsync(string buildNumber, DateTime productionDateTime, string productionPoint)
        {
            try
            {
                if (!int.TryParse(buildNumber, out int productionNumber))
                {
                    ControlStationConsoleLogger($"MFTV build number '{buildNumber}' is not a valid production number; skipping reconciliation.");
                    return;
                }
                ProductionNumber number = new ProductionNumber(productionNumber);

                Plus.AssemblyData assemblyData;
                try
                {
                    assemblyData = await bradetoClient.RequestAssemblyDataAsync(number, productionPoint, TimeSpan.FromSeconds(10));
                }
                catch (TimeoutException)
                {
                    BradetoConsoleLogger($"Timed out waiting for EMDV response for vehicle {buildNumber}; skipping reconciliation for now.");
                    return;
                }

                // An unknown model id leaves model null, which makes the expected count 0.
                Model model = Models.FirstOrDefault(x => x.Id == assemblyData.ModelId);
                // The ?? binds tighter than ?:, so soft close true gives 0, otherwise the model's
                // count or 0 when no model matched.
                int expectedMeasurementCount = assemblyData.SoftClose.GetValueOrDefault() ? 0 : model?.MeasurementCount ?? 0;
                ControlStationConsoleLogger($"Vehicle {buildNumber}: model={assemblyData.ModelId}, softClose={assemblyData.SoftClose}, expectedCount={expectedMeasurementCount}.");
                // Recording the missed vehicle runs on the UI thread and blocks this task until it
                // finishes.
                Application.Current.Dispatcher.Invoke(() => ApplyReconciledVehicle(buildNumber, productionDateTime, assemblyData, model, expectedMeasurementCount));
            }
            catch (Exception ex)
            {
                ControlStationConsoleLogger($"Error reconciling vehicle {buildNumber}: {ex.Message}");
            }
        }

        /// <summary>
        /// The new vehicle becomes the current location (VIN, model, age, the doors being measured)
        /// and the connected devices measure at it.
        /// </summary>
        private void CompleteVinReceived(string vin, string rensarenCycle, string modelId)
        {
            // Every connected device receives the same Location object built from the VIN and the
            // active component system.
            CurrentLocation = CreateLocation(vin, ActiveComponentSystem);
            foreach (EZSimpleDevice device in PLSConnect.DevicesConnected)
            {
                device.Location = CurrentLocation;
            }
        }

        /// <summary>
        /// The views show the new vehicle and its recent-vehicle button is lit.
        /// </summary>
        private void CompleteVinReceivedOnScreen(string vin, string rensarenCycle, string modelId)
        {
            SetCurrentLocationOnUIItems();
            TurnGreen(vin);
        }

        /// <summary>
        /// Records the reconciled vehicle as missed (tracking row and placeholder measurements).
        /// </summary>
        private void ApplyReconciledVehicle(string buildNumber, DateTime productionDateTime, Plus.AssemblyData assemblyData, Model model, int expectedMeasurementCount)
        {
            // The vehicle context carries this view model as owner along with the build number and
            // production time.
            new MissedVehicleContext
            {
                assemblyData = assemblyData,
                expectedMeasurementCount = expectedMeasurementCount,
                model = model,
                vehicle = new VehicleContext { owner = this, buildNumber = buildNumber, productionDateTime = productionDateTime }
            }.RecordMissedVehicle();
        }

        /// <summary>
        /// A null device is ignored.
        /// </summary>
        private async Task RebootDeviceAsync(EZSimpleDevice device)
        {
            if (device == null)
                return;
            try
            {
                Task[] rebootTasks = null;
                // RebootDevice fills rebootTasks through the ref argument; awaiting WhenAll waits
                // for all of them.
                PLSConnect.Select(device).RebootDevice(ref rebootTasks, null);
                await Task.WhenAll(rebootTasks);
            }
            catch (TimeoutException ex)
            {
                Console.WriteLine($"[RebootSchedule] Timeout rebooting {device.Name}: {ex.Message}");
            }
        }
    }
}
