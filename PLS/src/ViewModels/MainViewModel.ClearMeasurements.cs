/*
 * Prepares the view model for a newly received VIN by clearing every connected device and
 * measurement view. It then works out which Model applies, on a background task that sends each UI
 * change to the dispatcher. Earlier PLSLinked records for the VIN come first, then the previous
 * VIN (VinOneText) with the cached TempModel, then a fresh GetModel lookup. Failures are recorded
 * in the shared invalidmodel flag, which is read after the await. When it is set, the previous
 * VIN's stored values are re-imported. Otherwise the Bradeto override is applied and the model is
 * pushed to the queryables and devices.
 */
using DevExpress.Xpf.Core;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.MVVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using PLSMeasurements = CalvoMex.EZAnything.Data.Models.PLSMeasurements;

namespace PLS.ViewModels
{
    public partial class MainViewModel : BindableBase
    {
        #region Actions

        /// <summary>
        /// Resets every connected device and measurement view for a new VIN, then resolves
        /// CurrentModel in this order: earlier records for the same VIN, the previous VIN, then a
        /// VIN lookup. Rensaren and Bradeto overrides are applied after that. If no model resolves,
        /// the previous VIN's values are re-imported and the method returns before the model is
        /// pushed to devices.
        /// </summary>
        public async Task ClearMeasurements(string vin, string rensarenCycle, string mercedesModelId)
        {
            // Filled with the ModelId of matching PLSLinked records; because each match overwrites
            // it, the last matching record wins.
            string Id = null;

            // Each connected device loses its measurements and its active session before any model
            // is chosen, so readings from the last vehicle cannot carry over.
            foreach (EZSimpleDevice d in PLSConnect.DevicesConnected)
            {
                d.CurVehicleMeasurements?.Clear();
                d.SessionActive = false;
                d.Measurements?.Clear();
            }

            // Every measurement view is emptied as well, so views and devices start from the same
            // blank state.
            MeasurementQueryables.ForEach(mq => mq.EmptyMeasurements());

            // Set from inside dispatcher lambdas when no model can be found, and read once the
            // background task has been awaited.
            bool invalidmodel = false;
            bool exists = false;

            Console.WriteLine("Vin Received: " + vin);

            // Dispatcher.Invoke is synchronous, so the VIN is at the top of WorkedVins (index 0,
            // newest first) before resolution starts.
            Application.Current.Dispatcher.Invoke(
                new Action(() => WorkedVins.Insert(0, vin)));

            // Resolution runs on the thread pool. Every change that touches the UI goes back
            // through Application.Current.Dispatcher.Invoke.
            await Task.Run(async () =>
            {
                foreach (PLSMeasurements m in PLSLinked) // Check to find same vin
                {
                    if (vin == m.Vin)
                    {
                        Id = m.ModelId;

                        // CreatedDate is taken only from the first matching record in PLSLinked
                        // order, while Id keeps being overwritten by later matches.
                        if (!exists) // Gets first inspection time
                        {
                            CreatedDate = m.CreatedDate;
                        }

                        exists = true;
                    }
                }

                if (exists)
                {
                    // An unknown Id falls back to Models[0] when the list is non-empty.
                    Model x = Models.FirstOrDefault(m => m.Id == Id);
                    if (x == null && Models.Count() != 0) // If model not found use the default one
                    {
                        x = Models[0];
                    }

                    // A result equal to the default entry is checked again with a VIN lookup. The
                    // lookup's model replaces it only if it differs from Models[0].
                    if (x.Id == Models[0].Id)
                    {
                        Model n = GetModel(vin.Trim());
                        if (n != Models[0])
                        {
                            x = n;
                        }
                    }

                    CurrentModel = x;

                    Application.Current.Dispatcher.Invoke(() => // Operation on UI thread
                    {
                        try
                        {
                            // A null x or an unusable VehicleImageString throws here. The catch
                            // then replaces a null x with UnknownModel.
                            x.VehicleImage = new BitmapImage(new Uri(x.VehicleImageString));
                        }
                        catch (Exception)
                        {
                            if (x == null)
                            {
                                x = UnknownModel();
                            }

                            if (!(x is null) || x.VehicleImageString != null)
                            {
                                // When a model is present, the image packaged in the executing
                                // assembly under Resources/DefaultVehicle.png is used instead.
                                x.VehicleImage =
                                    new BitmapImage(new Uri("pack://application:,,,/" +
                                                             Assembly.GetExecutingAssembly().GetName().Name +
                                                             ";component/Resources/DefaultVehicle.png"));
                            }
                            else
                            {
                                // The message is shown and invalidmodel is set. The return leaves
                                // only this dispatcher lambda, so the assignment, Rensaren
                                // override and queryable updates below are skipped.
                                onImport = false;
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    System.Windows.MessageBoxResult mbr = DevExpress.Xpf.Core.DXMessageBox.Show("No Model Found. Make sure this model ID exists in spec file"
                                                                                                 , "No Model Found", MessageBoxButton.OK, MessageBoxImage.Hand);
                                });
                                invalidmodel = true;
                                return;
                            }
                        }

                        // Assigned again because the catch may have replaced x with UnknownModel.
                        CurrentModel = x;
                        // In Rensaren mode the rensarenCycle id replaces the resolved model whenever
                        // it matches an entry. When it does not match, an error is sent and the
                        // resolved model is kept.
                        if (RensarenMode && rensarenClient != null)
                        {
                            var model = Models.FirstOrDefault(m => m.Id == rensarenCycle);
                            if (model == null)
                            {
                                SendErrorToRensaren("No Model Found. Please make sure PpPartNumber and PpPset are correct.");
                            }
                            else
                            {
                                CurrentModel = model;
                            }

                        }
                        // Each queryable gets the model separately, and exceptions are ignored so
                        // one failing view does not stop the rest.
                        MeasurementQueryables.ForEach(m =>
                                    {
                                        try
                                        {
                                            m.SetCurrentModel(CurrentModel);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    });
                    });
                }
                else if (vin == VinOneText) // Perevious Vin case
                {
                    // Branch for a VIN equal to VinOneText. GetModel is tried first; if it throws,
                    // the TempModel cached by the last fresh lookup is used.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            CurrentModel = GetModel(vin.Trim());
                        }
                        catch
                        {
                            CurrentModel = TempModel;
                        }

                        if (RensarenMode && rensarenClient != null)
                        {
                            var model = Models.FirstOrDefault(m => m.Id == rensarenCycle);
                            if (model == null)
                            {
                                SendErrorToRensaren("No Model Found. Please make sure PpPartNumber and PpPset are correct.");
                            }
                            else
                            {
                                CurrentModel = model;
                            }

                        }

                        MeasurementQueryables.ForEach((m) =>
                        {
                            try
                            {
                                m.SetCurrentModel(CurrentModel);
                            }
                            catch (Exception)
                            {

                            }
                        });
                    });
                }
                else
                {
                    // GetModel runs as its own awaited task, and its result is then handled on the
                    // UI thread.
                    var x = await Task.Run(() => GetModel(vin.Trim()));

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        try
                        {
                            x.VehicleImage = new BitmapImage(new Uri(x.VehicleImageString));
                        }
                        catch (Exception)
                        {
                            // A present model gets the packaged default image. A null result shows
                            // the VIN-mask message, sets invalidmodel and leaves this lambda
                            // before CurrentModel or TempModel change.
                            if (x != null)
                            {
                                x.VehicleImage = new BitmapImage(new Uri("pack://application:,,,/" +
                                                                         Assembly.GetExecutingAssembly().GetName().Name +
                                                                         ";component/Resources/DefaultVehicle.png"));
                            }
                            else
                            {
                                onImport = false;
                                Application.Current.Dispatcher.Invoke(() =>
                                {

                                    System.Windows.MessageBoxResult mbr = DevExpress.Xpf.Core.DXMessageBox.Show("No Model Found. Make sure VIN mask exists for this vehicle"
                                                                                 , "No Model Found", MessageBoxButton.OK, MessageBoxImage.Hand);

                                });
                                invalidmodel = true;
                                return;
                            }
                        }

                        CurrentModel = x;
                        if (RensarenMode && rensarenClient != null)
                        {
                            var model = Models.FirstOrDefault(m => m.Id == rensarenCycle);
                            if (model == null)
                            {
                                SendErrorToRensaren("No Model Found. Please make sure PpPartNumber and PpPset are correct.");
                            }
                            else
                            {
                                CurrentModel = model;
                            }

                        }
                        // The model chosen by a fresh lookup (after any Rensaren override) is
                        // cached so the previous-VIN branch can reuse it.
                        TempModel = CurrentModel;

                        // When no location exists yet, a placeholder is created with 17-zero VIN
                        // strings and door R1, so the Age and Vin writes below have an object to
                        // work on.
                        if (CurrentLocation == null)
                        {
                            CurrentLocation = new Location("randomLocation",
                                new Vehicle("00000000000000000", "00000000000000000",
                                    "00000000000000000"),
                                DoorLocation.R1);
                        }

                        // The age comes from GetVehicle when the vehicle field is set, and is 0
                        // otherwise.
                        if (this.vehicle != null)
                        {
                            CurrentLocation.Vehicle.Age = GetVehicle().Age;
                        }
                        else
                        {
                            currentLocation.Vehicle.Age = 0;
                        }

                        CurrentLocation.Vehicle.Vin = vin;

                        // The inspection time is moved back by the age in hours. For example, Age
                        // 5 at 14:00 gives 09:00, stored as a string.
                        CreatedDate = DateTime.Now
                            .AddHours(-CurrentLocation.Vehicle.Age).ToString();

                        MeasurementQueryables.ForEach(m =>
                            {
                                try
                                {
                                    m.SetCurrentModel(CurrentModel);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        );
                    });
                }
            });

            // When invalidmodel is set, nothing below this block runs: no Bradeto override, no
            // model pushed to devices, and no button or export updates.
            if (invalidmodel)
            {
                try
                {
                    // Only a real previous VIN is re-imported: not empty, not the all-zero
                    // placeholder, and not null.
                    if (PrevVin != "" && PrevVin != "00000000000000000" && PrevVin != null)
                    {
                        var dict = new Dictionary<string, double[]>();
                        var plses = PLSValues.Where(m => m.Vin == PrevVin).ToList();
                        // Two slots per stored record, average then LED state. For example, three
                        // records fill [avg0, led0, avg1, led1, avg2, led2].
                        var values = new double[plses.Count * 2];
                        for (int i = 0; i < plses.Count; i++)
                        {
                            values[i * 2] = plses[i].RawAverageValue;
                            values[i * 2 + 1] = plses[i].LedState;
                        }
                        dict.Add(PrevVin, values);
                        // onImport is raised and there is a one-second wait before import runs on
                        // the UI thread with the single PrevVin entry.
                        onImport = true;
                        await Task.Delay(1000);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            import(dict, false);
                        });

                        if (RecentVehControlPresent)
                        {
                            // The dictionary holds only PrevVin, so First() marks that VIN.
                            TurnGreen(dict.Keys.First());
                        }
                    }
                    else
                    {
                        // Without a usable previous VIN, the newly received VIN is marked instead
                        // after the same one-second delay.
                        if (RecentVehControlPresent)
                        {
                            TurnThisGreenYo = true;
                        }
                        await Task.Delay(1000);
                        if (RecentVehControlPresent)
                        {
                            TurnGreen(vin);
                        }
                    }
                }
                catch { }

                // Any exception in this recovery path is swallowed, and the method ends here.
                return;
            }

            // The Bradeto override runs after the VIN-based resolution and takes precedence over
            // it. A soft-close vehicle uses SoftCloseModelId before the id reported for the VIN.
            // When neither applies, CurrentModel is left as already resolved.
            if (BradetoMode && bradetoClient != null)
            {
                // A null soft-close value counts as false.
                if (CurrentVehicleSoftClose.GetValueOrDefault())
                {
                    var model = Models.FirstOrDefault(m => m.Id == SoftCloseModelId);
                    if (model != null)
                    {
                        CurrentModel = model;
                    }
                    else
                    {
                        BradetoConsoleLogger($"Vin '{vin}' is soft close but no model with Id 'SoftClose' found in Models; falling back to Unknown.");
                        CurrentModel = UnknownModel();
                    }
                }
                else if (mercedesModelId != null)
                {
                    var model = Models.FirstOrDefault(m => m.Id == mercedesModelId);
                    if (model != null)
                    {
                        CurrentModel = model;
                    }
                    else
                    {
                        BradetoConsoleLogger($"AMDV/EMDV returned ModelId '{mercedesModelId}' but no matching entry found in Models.");
                        CurrentModel = UnknownModel();
                    }
                }
                else
                {
                    BradetoConsoleLogger($"Could not determine model via AMDV/EMDV for vin '{vin}'.");
                }
            }

            // After the override, every queryable and every connected device gets the same
            // CurrentModel, both in one dispatcher call.
            Application.Current.Dispatcher.Invoke(() =>
            {
                MeasurementQueryables.ForEach(m =>
                {
                    try
                    {
                        m.SetCurrentModel(CurrentModel);
                    }
                    catch (Exception)
                    {
                    }
                });

                foreach (EZSimpleDevice device in PLSConnect.DevicesConnected)
                {
                    device.CurrentModel = CurrentModel;
                }
            });

            Application.Current.Dispatcher.Invoke(() =>
            {
                // Runs after the model has been pushed, so each view adjusts its buttons to the
                // model now set.
                MeasurementQueryables.ForEach(m => m.DisableUselessButtons());
            });

            Application.Current.Dispatcher.Invoke(() =>
            {
                if ((ServerConnectionIcon == new BitmapImage(new Uri("pack://application:,,,/resources/serverdisconnected.png"))))
                {
                    ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/server.png"));
                    ServerConnectionText = "Server";

                }

                // Export is enabled only on this path, which is reached only when a model was
                // resolved and pushed.
                CanExport = true;
            });
        }
        #endregion
    }
}
