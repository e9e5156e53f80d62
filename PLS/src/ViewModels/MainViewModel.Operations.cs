/*
 * Keeps one ordered operation sequence per vehicle model and tracks which step of it is current.
 * It switches the current step when a measurement has to be repeated and pushes each step's
 * settings to the connected devices. It also builds the models and their sequences from the spec
 * workbook. OperationDict holds each model's operations and CurrentOperationListIndex holds its
 * position, and both are filled together by AddModelOperations. GetCurrentOperation,
 * MoveToNextOperation, SwitchOperationAction and ResetOperationsToInitialState all read or move
 * that position, so a model must be registered before any of them can act on it. Tolerance groups
 * read per worksheet feed the model built from that sheet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.Sql;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

using DevExpress.Xpf.Core;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using PLS.Data;

using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data.DynamicSettings;

using CalvoMex.Enums;
using CalvoMex.Utils;
using CalvoMex.MVVM;

using ClosedXML.Excel;

using DevExpress.Mvvm;
using System.IO.Compression;
using System.Windows.Media.Animation;
using System.Net.NetworkInformation;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using CalvoMex.EZAnything.Data.SettingProfiles.Persistence;
using PLS.Data.Models;


namespace PLS.ViewModels
{
    /// <summary>
    /// Main View Model
    /// </summary>
    public partial class MainViewModel : CalvoMex.MVVM.BindableBase
    {

        /// <summary>
        /// Collects the latest measurement keys from each of the model's operations, in sequence
        /// order, and expands each key into its PLSMeasurements through
        /// UniqueMeasurementToPLSMeasurements. Keys are not de-duplicated, so a key returned by two
        /// operations adds its list twice.
        /// </summary>
        public List<PLSMeasurements> GetAllMostRecentMeasurementsForCurrentModel(Model currentModel)
        {
            // A null model gives an empty list rather than null, so callers can always enumerate
            // the result.
            if (currentModel == null)
            {
                return new List<PLSMeasurements>();
            }

            // A model that was never registered through AddModelOperations has no entry here and
            // also yields an empty list.
            if (!OperationDict.TryGetValue(currentModel, out var operations))
            {
                return new List<PLSMeasurements>();
            }

            // An operation that returns null is treated as having no measurements, so SelectMany
            // does not throw on it.
            var uniqueMeasurementKeys = operations
                .SelectMany(operation => operation.GetMostRecentMeasurements() ?? new List<Measurement>())
                .ToList();

            var mostRecentPLSMeasurements = new List<PLSMeasurements>();

            foreach (var measurementKey in uniqueMeasurementKeys)
            {
                // Keys with no mapping are logged and skipped, so the result can hold fewer groups
                // than there are keys.
                if (UniqueMeasurementToPLSMeasurements.TryGetValue(measurementKey, out var plsMeasurementsList))
                {
                    mostRecentPLSMeasurements.AddRange(plsMeasurementsList);
                }
                else
                {
                    Console.WriteLine($"Warning: Measurement key '{measurementKey}' not found in UniqueMeasurementToPLSMeasurements.");
                }
            }

            return mostRecentPLSMeasurements;
        }


        /// <summary>
        /// Switch the current operation to one that requires the measurement that was just take.
        /// This is how repeat measurements are triggered.
        /// </summary>
        /// <param name="clickedControl">Measurement control that was clicked</param>
        public void SwitchOperationAction(MeasurementControlViewModel clickedControl)
       {
            // With no clicked control there is nothing to match against, and the current operation
            // stays as it is.
            if (clickedControl == null)
                return;

            // The model and the control's door, type, point and operation name are read once, so
            // every operation in the loop is compared against the same values.
            Model model = CurrentModel;
            DoorLocation door = clickedControl.DoorLocation;
            MeasurementType measurementType = ConvertToMeasurementType(clickedControl.PLSMeasurementType);
            string pointName = clickedControl.PointName;
            string operationName = clickedControl.OperationName;

            if (model != null && OperationDict.TryGetValue(model, out var operations))
            {
                // Operations are scanned in sequence order and the first one that matches wins,
                // even if later operations would also match.
                for (int i = 0; i < operations.Count; i++)
                {
                    var operation = operations[i];

                    //If the OperationName is not empty, match it first.
                    bool nameMatches = !string.IsNullOrEmpty(operationName) &&
                        string.Equals(operation.Name, operationName, StringComparison.OrdinalIgnoreCase);

                    // If the OperationName is empty, check against the parameters.
                    bool parametersMatch = string.IsNullOrEmpty(operationName) &&
                        operation.RequiredMeasurements.ContainsKey((door, measurementType, 0, pointName));

                    // When the control carries an operation name, only a case-insensitive name
                    // match counts. Only a control with an empty name is matched through the
                    // RequiredMeasurements key made of door, type, 0 and point.
                    if (nameMatches || parametersMatch)
                    {
                        // The retry flag is raised before the early return, so it is set even when
                        // the matching operation is already current.
                        IsRetry = true;

                        if (CurrentOperation == operation)
                            return; // Already the current operation

                        // The stored index is moved before CurrentOperation is assigned, so
                        // GetCurrentOperation and MoveToNextOperation continue from the switched
                        // step.
                        CurrentOperationListIndex[model] = i;
                        CurrentOperation = operation;

                        // Configure devices
                        foreach (var device in PLSConnect.DevicesConnected)
                        {
                            // Every connected device is reconfigured for the new operation and
                            // given the VIN held in TempVinHolder.
                            ConfigureDeviceForOperation(device, CurrentOperation, TempVinHolder);
                        }
                        return;
                    }
                }
            }
        }

        public void ConfigureDeviceForOperation(EZSimpleDevice device, Operation operation, string vin)
        {
            // Without a device or an operation nothing is sent, and the device keeps its previous
            // door and profile.
            if (device == null || operation == null)
                return;

            // Profile settings apply only to devices that support profiles and only when the
            // operation names a profile for this device type.
            if (device.HasSettingProfiles && operation.ProfilesInUsed.ContainsKey(device.Type))
            {
                var selectedProfile = operation.ProfilesInUsed[device.Type];

                var profiles = PLSInstance[device.Type];

                // The operation's profile is matched by name against the profiles that PLSInstance
                // holds for the device type.
                var matchingProfile = profiles.FirstOrDefault(x => x.Name == selectedProfile.Name);

                // If no profile of that name exists, activation is skipped, but the radius values
                // below are still sent from the operation's profile.
                if (matchingProfile != null)
                    PLSConnect.Select(device).ActivateProfile(matchingProfile.Definition, null);

                // Both radii are scaled by 0.001 before sending. For example, a stored value of
                // 1500 is sent as 1.5.
                PLSConnect.Select(device).SetRadiusofCurvature(selectedProfile.Radius * 0.001);
                PLSConnect.Select(device).SetWidowRadius(selectedProfile.WindowRadius * 0.001);

            }

            // The VIN display is skipped when no VIN is known.
            if (!string.IsNullOrEmpty(vin))
            {
                //does VinStart exist in the PLSSettings?
                int vinStart = PLSSettings.GetSetting<int>("VinStart", 11);
                // A start position that is not inside the VIN falls back to 11. For example, a
                // setting of 20 on a 17-character VIN becomes 11.
                vinStart = vinStart < vin.Length ? vinStart : 11;

                // The count of trailing characters is 17 minus the start, and it is capped at the
                // VIN length. With the default of 11 on a 17-character VIN, the last 6 characters
                // are shown. With a 4-character VIN the start stays 11, the count is capped to 4,
                // and the whole VIN is shown.
                int vinChars = 17 - vinStart; //17 digit vin
                vinChars = vinChars > vin.Length ? vin.Length : vinChars;
                string shortVin = vin.Substring(vin.Length - vinChars);

                PLSConnect.Select(device).DisplayVin(shortVin);

            }

            // The operation's door is stored on the device and on its location, if it has one,
            // before the device is told to activate that door.
            device.CurrentDoorLocation = operation.DoorLocation;
            if (device.Location != null)
            {
                device.Location.Door = operation.DoorLocation;
            }

            // Door activation is sent last, after any profile, radius and VIN updates.
            PLSConnect.Select(device).ActivateDoor(operation.DoorLocation);
        }



        /// <summary>
        /// Returns the model to the start of its sequence: it clears the values held by every
        /// operation, sets the index back to 0 and makes the first operation current.
        /// </summary>
        public void ResetOperationsToInitialState(Model model)
        {
            try
            {
                if (model == null)
                    return;

                // Check if OperationDict and CurrentOperationListIndex contain the key
                if (!OperationDict.ContainsKey(model) || !CurrentOperationListIndex.ContainsKey(model))
                {
                    Console.WriteLine("Model not found or no operations available for this model.");
                    return;
                }

                foreach (var operation in OperationDict[model])
                {
                    operation.ClearValuesInRequiredMeasurements();
                }

                // Reset the index for the current model
                CurrentOperationListIndex[model] = 0;

                // Set the current operation to the first operation
                CurrentOperation = GetCurrentOperation(model);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Dispatcher.Invoke shows the error box on the UI thread, so this catch can report
                // failures raised on any thread.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    DXMessageBox.Show(ex.Message, "Reset Operations Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                });
            }
        }
        /// <summary>
        /// The operation at the model's current index, or null when the model has none or the
        /// sequence has run past its end.
        /// </summary>
        public Operation GetCurrentOperation(Model model)
        {
            if (model == null || !OperationDict.TryGetValue(model, out var operations) || !CurrentOperationListIndex.TryGetValue(model, out int index))
                return null;
            // A negative index, or one at or past the end, gives null instead of throwing.
            return index >= 0 && index < operations.Count ? operations[index] : null;
        }

        /// <summary>
        /// Steps the model's index to its next operation: 1 when there is one, 0 when the current
        /// operation is the last (the index is then left as it is).
        /// </summary>
        public int MoveToNextOperation(Model model)
        {
            if (model == null || !OperationDict.TryGetValue(model, out var operations) || !CurrentOperationListIndex.TryGetValue(model, out int index))
                return 0;
            // With three operations and the index at 2, 3 is not below 3, so 0 is returned and the
            // index stays at 2.
            if (index + 1 >= operations.Count)
                return 0;
            CurrentOperationListIndex[model] = index + 1;
            return 1;
        }

        /// <summary>
        /// True when every operation of the model has its required measurements; false for no
        /// model or a model without operations.
        /// </summary>
        public bool AreAllOperationsFinished(Model model)
        {
            // All is true over no elements, so a model registered with an empty list counts as
            // finished. Only an unregistered model or a null list gives false.
            return model != null && OperationDict.TryGetValue(model, out var operations) && operations != null && operations.All(op => op.IsFinished());
        }

        /// <summary>
        /// Registers the spec's operation sequence of a model, starting at its first operation.
        /// </summary>
        public void AddModelOperations(Model model, List<Operation> operations)
        {
            // Any earlier sequence for the model is replaced and its position reset to the first
            // step, and the list passed in is stored as it is.
            OperationDict[model] = operations;
            CurrentOperationListIndex[model] = 0;
        }

        /// <summary>
        /// Loads every worksheet of spec.xlsx under PLSInstancebasepath into a Model and registers
        /// that model's operation sequence. If the file is missing, it first writes the bundled
        /// example spec in its place.
        /// </summary>
        public void NewLoadSpec()
        {
            string PLSInstMeasFol = (PLSInstancebasepath + "spec.xlsx");
            // Holds only the model name that is added to the error text if loading fails.
            string models = "";
            if (!File.Exists(PLSInstMeasFol))
            {
                try
                {
                    File.WriteAllBytes(PLSInstancebasepath + "spec.xlsx", PLS.Properties.Resources.ExampleSpec);
                }
                catch
                {
                    // A failed write is reported but loading continues. Opening the missing file
                    // then fails and leads into the retry prompt below.
                    DXMessageBox.Show("Error Saving Example Spec", "Spec Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                }
            }
            try
            {
                XLWorkbook workbook = null;
                try
                {
                    // Opening fails while the workbook cannot be read, for instance while another
                    // program has it open. That case is handled by the prompt below.
                    workbook = new XLWorkbook(PLSInstMeasFol);
                }
                catch
                {
                    bool retry = true;
                    while (retry)
                    {
                        // The splash screen is closed first so the prompt is not hidden behind it.
                        if (DXSplashScreen.IsActive)
                        {
                            DXSplashScreen.Close();
                        }
                        MessageBoxResult dialogFeatures = DXMessageBox.Show("Please close the spreadsheet and click ok when finished, pressing cancel will shutdown PLS", "Close Spreadsheet", MessageBoxButton.OKCancel, MessageBoxImage.Hand);
                        // OK starts a full new load attempt through recursion and then returns,
                        // and Cancel exits the process. Each answer therefore leaves the loop on
                        // its first pass.
                        if (dialogFeatures == MessageBoxResult.OK)
                        {
                            retry = false;
                            NewLoadSpec();
                            return;
                        }
                        else
                        {
                            Environment.Exit(0);
                        }
                    }
                }
                // Each worksheet except the one named ReadMe describes one model.
                foreach (var ws1 in workbook.Worksheets)
                {
                    if (ws1.Name != "ReadMe")
                    {
                        // These readers fill the instance properties that the Model initializer
                        // below reads. All of them must run for this sheet before the model is
                        // built.
                        ReadInTabName(ws1);
                        ReadInCarname(ws1);
                        ReadInCarImagePath(ws1);

                        ReadInVinMask(ws1);
                        ReadInDoorDisplayNames(ws1);
                        ReadInVehicleImage(ws1);
                        ReadInCustomMessages(ws1);
                        ReadInCustomMessages2(ws1);
                        ReadInSymSettings(ws1);
                        ReadInDoorEnabled(ws1);
                        ReadInWindowEnabled(ws1);
                        ReadInDoorImagePath(ws1);
                        ReadInWindowImagePath(ws1);

                        ReadInDoorRadius(ws1);
                        ReadInDoorMode(ws1);

                        //Default Tolerance Group Tab
                        ReadInTols(ws1);

                        ReadInAisString(ws1);

                        // The sheet's operation sequence is read before the model exists and is
                        // registered with it once the model is added.
                        List<Operation> measOps = ReadOperationSequence(ws1);

                        // A sheet is skipped only when its display name and car image path are
                        // both empty and its model name is Sheet1. If any one of those differs,
                        // the sheet becomes a model.
                        if (DisplayName != "" || CarImagePath != "" || ModelName != "Sheet1")
                        {
                            Model model = new Model
                            {
                                Id = ModelName,
                                DisplayName = DisplayName,
                                VehicleImageString = CarImagePath,
                                Custom1 = Custom1,
                                Custom2 = Custom2,
                                Custom3 = Custom3,
                                LHFRRadius = LFDoorRadius,
                                LHRRRadius = LRDoorRadius,
                                RHFRRadius = RFDoorRadius,
                                RHRRRadius = RRDoorRadius,
                                HoodRadius = HDDoorRadius,
                                TrunkRadius = TKDoorRadius,
                                LHFRMode = CalvoMex.EZAnything.Utils.Converter.StringToDoorModeConverter(LFDoorMode),
                                LHRRMode = CalvoMex.EZAnything.Utils.Converter.StringToDoorModeConverter(LRDoorMode),
                                RHFRMode = CalvoMex.EZAnything.Utils.Converter.StringToDoorModeConverter(RFDoorMode),
                                RHRRMode = CalvoMex.EZAnything.Utils.Converter.StringToDoorModeConverter(RRDoorMode),
                                HoodMode = CalvoMex.EZAnything.Utils.Converter.StringToDoorModeConverter(HoodDoorMode),
                                TrunkMode = CalvoMex.EZAnything.Utils.Converter.StringToDoorModeConverter(TrunkDoorMode),

                                LFAisPass = LFAisPass,
                                LRAisPass = LRAisPass,
                                RFAisPass = RFAisPass,
                                RRAisPass = RRAisPass,
                                HoodAisPass = HoodAisPass,
                                TrunkAisPass = TrunkAisPass,
                                LFAisFail = LFAisFail,
                                LRAisFail = LRAisFail,
                                RFAisFail = RFAisFail,
                                RRAisFail = RRAisFail,
                                HoodAisFail = HoodAisFail,
                                TrunkAisFail = TrunkAisFail,
                                LFWAisPass = LFWAisPass,
                                LRWAisPass = LRWAisPass,
                                RFWAisPass = RFWAisPass,
                                RRWAisPass = RRWAisPass,
                                TrunkWAisPass = TrunkWAisPass,
                                HoodWAisPass = HoodWAisPass,
                                LFWAisFail = LFWAisFail,
                                LRWAisFail = LRWAisFail,
                                RFWAisFail = RFWAisFail,
                                RRWAisFail = RRWAisFail,
                                HoodWAisFail = HoodWAisFail,
                                TrunkWAisFail = TrunkWAisFail,

                                //door extras
                                VinMask = VinMask,
                                LHFRDisplayName = LFDName,
                                LHFRToleranceGroup = LHFRToleranceGroup,
                                RHFRDisplayName = RFDName,
                                RHFRToleranceGroup = RHFRToleranceGroup,
                                RHRRDisplayName = RRDName,
                                RHRRToleranceGroup = RHRRToleranceGroup,
                                LHRRDisplayName = LRDName,
                                LHRRToleranceGroup = LHRRToleranceGroup,
                                HoodDisplayName = HDName,
                                HoodToleranceGroup = HoodToleranceGroup,
                                TrunkDisplayName = TKName,
                                TrunkToleranceGroup = TrunkToleranceGroup,

                                IsHoodEnabled = HDEnabled,
                                IsTrunkEnabled = TKEnabled,
                                IsLHFREnabled = LFEnabled,
                                IsLHRREnabled = LREnabled,
                                IsRHFREnabled = RFEnabled,
                                IsRHRREnabled = RREnabled,
                                IsLHFRWindowEnabled = LHFRWindowEnabled,
                                IsLHRRWindowEnabled = LHRRWindowEnabled,
                                IsRHFRWindowEnabled = RHFRWindowEnabled,
                                IsRHRRWindowEnabled = RHRRWindowEnabled,
                                IsTrunkWindowEnabled = TrunkWindowEnabled,
                                IsHoodWindowEnabled = HoodWindowEnabled,

                                LHFRImageString = LFDoorImage,
                                LHRRImageString = LRDoorImage,
                                RHFRImageString = RFDoorImage,
                                RHRRImageString = RRDoorImage,
                                TrunkImageString = TrunkImage,
                                HoodImageString = HoodImage,

                                LHFRWindowImageString = LFWindowImage,
                                LHRRWindowImageString = LRWindowImage,
                                RHFRWindowImageString = RFWindowImage,
                                RHRRWindowImageString = RRWindowImage,
                                TrunkWindowImageString = TrunkWindowImage,
                                HoodWindowImageString = HoodWindowImage,

                                LHFRSpeedPodProfile = _lfProfileName,
                                LHRRSpeedPodProfile = _lrProfileName,
                                RHFRSpeedPodProfile = _rfProfileName,
                                RHRRSpeedPodProfile = _rrProfileName,
                                HoodSpeedPodProfile = _hoodProfileName,
                                TrunkSpeedPodProfile = _trunkProfileName
                            };

                            // For dynamic devices, the six door profile names are passed with an
                            // empty DynamicSettingSet to OverwriteModelWithProfiles, and the model
                            // it returns replaces the one built above.
                            if (TargetDeviceType == CalvoMex.EZAnything.Data.DeviceType.DynamicDevice)
                            {
                                var profileList = new List<string>
                                {
                                    _lfProfileName, _lrProfileName, _rfProfileName,
                                    _rrProfileName, _trunkProfileName, _hoodProfileName
                                };

                                DynamicSettingSet overrideSettings = new DynamicSettingSet();

                                model = PLSSettings.OverwriteModelWithProfiles(profileList, model, overrideSettings);

                            }

                            // The count is the total of required measurements across all
                            // operations. For example, operations with 4, 2 and 5 required
                            // measurements give 11.
                            model.MeasurementCount = measOps.Sum(x => x.RequiredMeasurements.Count);

                            // The model is added to Models before its sequence is registered, and
                            // both steps happen only for sheets that pass the check above.
                            Models.Add(model);
                            AddModelOperations(model, measOps);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops processing of the remaining sheets. Models already added stay
                // loaded, and the message names the ModelName that was current when the failure
                // happened.
                models = models + " " + ModelName;
                if (DXSplashScreen.IsActive)
                {
                    DXSplashScreen.Close();
                }
                DXMessageBox.Show("Error loading spec for model" + models + ": " + ex.Message, "Spec Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                Debugger.Break();
            }
        }
        /// <summary>
        /// Builds the six tolerance groups for the current sheet from four dictionaries. In each
        /// dictionary, every value array holds one number per door in the order LHFR, RHFR, LHRR,
        /// RHRR, Hood, Trunk.
        /// </summary>
        public void ReadInTols(IXLWorksheet ws1)
        {

            // New groups are created on each call, so one sheet's entries never accumulate into
            // the next model's groups.
            LHFRToleranceGroup = new ToleranceGroup();
            LHRRToleranceGroup = new ToleranceGroup();
            RHFRToleranceGroup = new ToleranceGroup();
            RHRRToleranceGroup = new ToleranceGroup();
            TrunkToleranceGroup = new ToleranceGroup();
            HoodToleranceGroup = new ToleranceGroup();


            // The four dictionaries are paired by position, not by key. Entry x of each is matched
            // with entry x of the first one.
            var tempDictDor = ReadInUTs(ws1);
            var tempDictDor2 = ReadInLTs(ws1);
            var tempDictWin = ReadInUWs(ws1);
            var tempDictWin2 = ReadInLWs(ws1);

            // create tolerance groups from the dictionaries
            int count = tempDictDor.Count();
            // The loop count comes from the first dictionary, so each of the others must have at
            // least that many entries. Each value array needs six elements.
            for (int x = 0; x < count; x++)
            {
                LHFRToleranceGroup.UpperTolerances.Add(tempDictDor.ElementAt(x).Key, tempDictDor.ElementAt(x).Value[0]);
                RHFRToleranceGroup.UpperTolerances.Add(tempDictDor.ElementAt(x).Key, tempDictDor.ElementAt(x).Value[1]);
                LHRRToleranceGroup.UpperTolerances.Add(tempDictDor.ElementAt(x).Key, tempDictDor.ElementAt(x).Value[2]);
                RHRRToleranceGroup.UpperTolerances.Add(tempDictDor.ElementAt(x).Key, tempDictDor.ElementAt(x).Value[3]);
                HoodToleranceGroup.UpperTolerances.Add(tempDictDor.ElementAt(x).Key, tempDictDor.ElementAt(x).Value[4]);
                TrunkToleranceGroup.UpperTolerances.Add(tempDictDor.ElementAt(x).Key, tempDictDor.ElementAt(x).Value[5]);
            }
            for (int x = 0; x < count; x++)
            {
                // Lower tolerances use the second dictionary's own keys, while both warning loops
                // below reuse the first dictionary's keys at the same position.
                LHFRToleranceGroup.LowerTolerances.Add(tempDictDor2.ElementAt(x).Key, tempDictDor2.ElementAt(x).Value[0]);
                RHFRToleranceGroup.LowerTolerances.Add(tempDictDor2.ElementAt(x).Key, tempDictDor2.ElementAt(x).Value[1]);
                LHRRToleranceGroup.LowerTolerances.Add(tempDictDor2.ElementAt(x).Key, tempDictDor2.ElementAt(x).Value[2]);
                RHRRToleranceGroup.LowerTolerances.Add(tempDictDor2.ElementAt(x).Key, tempDictDor2.ElementAt(x).Value[3]);
                HoodToleranceGroup.LowerTolerances.Add(tempDictDor2.ElementAt(x).Key, tempDictDor2.ElementAt(x).Value[4]);
                TrunkToleranceGroup.LowerTolerances.Add(tempDictDor2.ElementAt(x).Key, tempDictDor2.ElementAt(x).Value[5]);
            }
            for (int x = 0; x < count; x++)
            {
                // Upper warnings take their values from the third dictionary but file them under
                // the first dictionary's key at the same position.
                LHFRToleranceGroup.UpperWarnings.Add(tempDictDor.ElementAt(x).Key, tempDictWin.ElementAt(x).Value[0]);
                RHFRToleranceGroup.UpperWarnings.Add(tempDictDor.ElementAt(x).Key, tempDictWin.ElementAt(x).Value[1]);
                LHRRToleranceGroup.UpperWarnings.Add(tempDictDor.ElementAt(x).Key, tempDictWin.ElementAt(x).Value[2]);
                RHRRToleranceGroup.UpperWarnings.Add(tempDictDor.ElementAt(x).Key, tempDictWin.ElementAt(x).Value[3]);
                HoodToleranceGroup.UpperWarnings.Add(tempDictDor.ElementAt(x).Key, tempDictWin.ElementAt(x).Value[4]);
                TrunkToleranceGroup.UpperWarnings.Add(tempDictDor.ElementAt(x).Key, tempDictWin.ElementAt(x).Value[5]);
            }
            for (int x = 0; x < count; x++)
            {
                // Lower warnings take their values from the fourth dictionary, also filed under
                // the first dictionary's keys by position.
                LHFRToleranceGroup.LowerWarnings.Add(tempDictDor.ElementAt(x).Key, tempDictWin2.ElementAt(x).Value[0]);
                RHFRToleranceGroup.LowerWarnings.Add(tempDictDor.ElementAt(x).Key, tempDictWin2.ElementAt(x).Value[1]);
                LHRRToleranceGroup.LowerWarnings.Add(tempDictDor.ElementAt(x).Key, tempDictWin2.ElementAt(x).Value[2]);
                RHRRToleranceGroup.LowerWarnings.Add(tempDictDor.ElementAt(x).Key, tempDictWin2.ElementAt(x).Value[3]);
                HoodToleranceGroup.LowerWarnings.Add(tempDictDor.ElementAt(x).Key, tempDictWin2.ElementAt(x).Value[4]);
                TrunkToleranceGroup.LowerWarnings.Add(tempDictDor.ElementAt(x).Key, tempDictWin2.ElementAt(x).Value[5]);
            }
        }

    }
}
