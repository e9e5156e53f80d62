/*
 * Keeps a row of twenty VIN slot buttons in step with a shared MainViewModel, which holds each
 * slot's label text and a one-entry dictionary of stored values. AddMeasurements copies the newest
 * measurement's reading into the view model's per-door fields and its shared temp array.
 * SetCurrentLocation then either pushes a new VIN into slot one, shifting older slots down, or
 * highlights the slot that already holds it, and may call the view model's import. Clicking a slot
 * button re-imports that slot's dictionary and highlights it, after adding a placeholder device
 * when none is connected. Most methods read and write state through DataContext cast to
 * MainViewModel, and the onImport, barcode, WaitScreenShown and TurnThisGreenYo flags in that view
 * model decide which paths run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using CalvoMex.DRM;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using GalaSoft.MvvmLight.Messaging;
using PLS.ViewModels;

namespace PLS.Controls.Summary
{
    public partial class RecentVehiclesControl : UserControl, IExtensibleUI
    {
        /// <summary>
        /// Placeholder device that CheckForDeviceAndAssignFakeDevice adds to
        /// PLSConnect.DevicesConnected when that list is empty. The same object is added on each
        /// such call, and its Type may be switched to EZForce there.
        /// </summary>
        public EZSimpleDevice FakeEZSpeedDevice;
        /// <summary>
        /// Static, so every RecentVehiclesControl instance builds its FakeEZSpeedDevice from this
        /// one EZDevice object and not from its own.
        /// </summary>
        private static EZDevice tempDev = new EZDevice("1234", DeviceType.EZSpeed, 0, "");

        /// <summary>
        /// Sets up the placeholder device, then loads the XAML that declares the twenty slot
        /// buttons, TextBlockOne to TextBlockTwenty, used throughout the class.
        /// </summary>
        public RecentVehiclesControl()
        {
            FakeEZSpeedDevice = new EZSimpleDevice(ref tempDev);
            InitializeComponent();
        }

        /// <summary>
        /// Part of the IExtensibleUI contract. The body is empty, so calling it has no effect on
        /// this control or the view model.
        /// </summary>
        public void EmptyMeasurements()
        {
        }

        /// <summary>
        /// Only the last measurement in the list is used. Its door picks which pair of view model
        /// fields (reading and LED evaluation) is updated, and the other doors keep their earlier
        /// values. An empty list changes nothing, not even the temp array.
        /// </summary>
        public void AddMeasurements(List<Measurement> measurements)
        {
            if (measurements.Count > 0)
            {
                // Need to guarantee the "Last" one has a location
                if (measurements.Last().Location == null)
                {
                    // Along with the measurement, every active device that still lacks a location
                    // receives the view model's CurrentLocation. Active devices that already have
                    // a location keep it.
                    foreach (var device in ((MainViewModel)DataContext).Devices)
                    {
                        if (device.IsActive)
                        {
                            if (device.Location == null)
                            {
                                device.Location = ((MainViewModel)DataContext).CurrentLocation;
                            }
                        }
                    }

                    measurements.Last().Location = ((MainViewModel)DataContext).CurrentLocation;
                }

                // The five door checks are separate ifs, but a measurement has one Door, so at
                // most one block runs. A Door value other than these five updates no door field,
                // though the temp array is still refreshed afterwards.
                if (measurements.Last().Location.Door == DoorLocation.LeftFront)
                {
                    // Gap measurements store RawAverageValue. Other measurements store
                    // LowestClosedValue only when an LED state was reported, and otherwise reset
                    // both reading and evaluation to 0. For example, a non-gap reading with Leds
                    // == LedState.None sets LFDoor = 0 and LFEval = 0.
                    if (measurements.Last().IsGapMeasurement)
                    {
                        ((MainViewModel)DataContext).LFDoor = measurements.Last().RawAverageValue;
                        ((MainViewModel)DataContext).LFEval = (int)measurements.Last().Leds;
                    }
                    else
                    {
                        // With LedState.None the door's reading and evaluation are set to 0
                        // instead of keeping the previous values. The evaluation field is the
                        // LedState cast to int.
                        if (measurements.Last().Leds != LedState.None)
                        {
                            ((MainViewModel)DataContext).LFDoor = measurements.Last().LowestClosedValue;
                            ((MainViewModel)DataContext).LFEval = (int)measurements.Last().Leds;
                        }
                        else
                        {
                            ((MainViewModel)DataContext).LFDoor = 0;
                            ((MainViewModel)DataContext).LFEval = 0;
                        }
                    }
                }

                // Same rule as the left-front block, writing LRDoor and LREval.
                if (measurements.Last().Location.Door == DoorLocation.LeftRear)
                {
                    if (measurements.Last().IsGapMeasurement)
                    {
                        ((MainViewModel)DataContext).LRDoor = measurements.Last().RawAverageValue;
                        ((MainViewModel)DataContext).LREval = (int)measurements.Last().Leds;
                    }
                    else
                    {
                        if (measurements.Last().Leds != LedState.None)
                        {
                            ((MainViewModel)DataContext).LRDoor = measurements.Last().LowestClosedValue;
                            ((MainViewModel)DataContext).LREval = (int)measurements.Last().Leds;
                        }
                        else
                        {
                            ((MainViewModel)DataContext).LRDoor = 0;
                            ((MainViewModel)DataContext).LREval = 0;
                        }
                    }
                }

                // Same rule again, writing RFDoor and RFEval.
                if (measurements.Last().Location.Door == DoorLocation.RightFront)
                {
                    if (measurements.Last().IsGapMeasurement)
                    {
                        ((MainViewModel)DataContext).RFDoor = measurements.Last().RawAverageValue;
                        ((MainViewModel)DataContext).RFEval = (int)measurements.Last().Leds;
                    }
                    else
                    {
                        if (measurements.Last().Leds != LedState.None)
                        {
                            ((MainViewModel)DataContext).RFDoor = measurements.Last().LowestClosedValue;
                            ((MainViewModel)DataContext).RFEval = (int)measurements.Last().Leds;
                        }
                        else
                        {
                            ((MainViewModel)DataContext).RFDoor = 0;
                            ((MainViewModel)DataContext).RFEval = 0;
                        }
                    }
                }

                // Same rule again, writing RRDoor and RREval.
                if (measurements.Last().Location.Door == DoorLocation.RightRear)
                {
                    if (measurements.Last().IsGapMeasurement)
                    {
                        ((MainViewModel)DataContext).RRDoor = measurements.Last().RawAverageValue;
                        ((MainViewModel)DataContext).RREval = (int)measurements.Last().Leds;
                    }
                    else
                    {
                        if (measurements.Last().Leds != LedState.None)
                        {
                            ((MainViewModel)DataContext).RRDoor = measurements.Last().LowestClosedValue;
                            ((MainViewModel)DataContext).RREval = (int)measurements.Last().Leds;
                        }
                        else
                        {
                            ((MainViewModel)DataContext).RRDoor = 0;
                            ((MainViewModel)DataContext).RREval = 0;
                        }
                    }
                }

                // Same rule for Trunk and TrunkEval. After the door blocks, the fields are copied
                // into the shared temp array in the order LF, RF, LR, RR, Trunk, Hood, so RFDoor
                // lands at index 1 even though it is handled third. Hood is copied as it stands,
                // since nothing in this method writes it.
                if (measurements.Last().Location.Door == DoorLocation.Trunk)
                {
                    if (measurements.Last().IsGapMeasurement)
                    {
                        ((MainViewModel)DataContext).Trunk = measurements.Last().RawAverageValue;
                        ((MainViewModel)DataContext).TrunkEval = (int)measurements.Last().Leds;
                    }
                    else
                    {
                        if (measurements.Last().Leds != LedState.None)
                        {
                            ((MainViewModel)DataContext).Trunk = measurements.Last().LowestClosedValue;
                            ((MainViewModel)DataContext).TrunkEval = (int)measurements.Last().Leds;
                        }
                        else
                        {
                            ((MainViewModel)DataContext).Trunk = 0;
                            ((MainViewModel)DataContext).TrunkEval = 0;
                        }
                    }
                }

               ((MainViewModel)DataContext).temp[0] = ((MainViewModel)DataContext).LFDoor;
               ((MainViewModel)DataContext).temp[1] = ((MainViewModel)DataContext).RFDoor;
                ((MainViewModel)DataContext).temp[2] = ((MainViewModel)DataContext).LRDoor;
                ((MainViewModel)DataContext).temp[3] = ((MainViewModel)DataContext).RRDoor;
                ((MainViewModel)DataContext).temp[4] = ((MainViewModel)DataContext).Trunk;
                ((MainViewModel)DataContext).temp[5] = ((MainViewModel)DataContext).Hood;

            }
        }

        /// <summary>
        /// Throws NotSupportedException, so callers of the IExtensibleUI interface must not ask
        /// this control for its size.
        /// </summary>
        public Point GetDimensions()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uses the VIN of the location's vehicle to choose one of three outcomes: push it into
        /// slot one, reselect the slot that holds it, or only update the highlight. The slot texts
        /// are snapshotted into a list first, so the shifting below does not change what the later
        /// checks in this call compare against.
        /// </summary>
        public void SetCurrentLocation(Location currentLocation)
        {
            // Index i of this list matches slot i + 1 and button index i in TurnGreen. Empty slots
            // contribute null entries.
            List<string> list = new List<string> { ((MainViewModel)DataContext).VinOneText, ((MainViewModel)DataContext).VinTwoText, ((MainViewModel)DataContext).VinThreeText, ((MainViewModel)DataContext).VinFourText, ((MainViewModel)DataContext).VinFiveText, ((MainViewModel)DataContext).VinSixText, ((MainViewModel)DataContext).VinSevenText, ((MainViewModel)DataContext).VinEightText, ((MainViewModel)DataContext).VinNineText, ((MainViewModel)DataContext).VinTenText, ((MainViewModel)DataContext).VinElevenText, ((MainViewModel)DataContext).VinTwelveText, ((MainViewModel)DataContext).VinThirteenText, ((MainViewModel)DataContext).VinFourteenText, ((MainViewModel)DataContext).VinFifteenText, ((MainViewModel)DataContext).VinSixteenText, ((MainViewModel)DataContext).VinSeventeenText, ((MainViewModel)DataContext).VinEighteenText, ((MainViewModel)DataContext).VinNineteenText, ((MainViewModel)DataContext).VinTwentyText};
            // alreadyImported is set when the VIN is already shown in a slot. hasMeasurements is
            // set when PLSValues holds at least one measurement for the VIN.
            bool alreadyImported = false, hasMeasurements = false;


            // Scans all twenty entries without stopping. A VIN present in more than one slot still
            // only sets the flag once.
            for (int i = 0; i < list.Count; i++)
            {
                if (currentLocation.Vehicle.Vin == list[i]) { alreadyImported = true; }

            }
            MainViewModel viewModel = (MainViewModel)DataContext;
            // Stops at the first PLSValues entry with this VIN. Only its existence matters here,
            // because the values are gathered again further down.
            foreach (PLSMeasurements m in viewModel.PLSValues)
            {
                if (currentLocation.Vehicle.Vin == m.Vin)
                {
                    hasMeasurements = true;
                    break;
                }
            }
            // A VIN with stored measurements that is not yet in any slot becomes the newest slot.
            // Each step copies slot n into slot n + 1, starting with nineteen into twenty and
            // ending with one into two, so every slot is read before it is overwritten. Slot
            // twenty's previous contents are dropped. Example: slots A, B, C with the new VIN D
            // become D, A, B, C.
            if (hasMeasurements && !alreadyImported)
            {
                ((MainViewModel)DataContext).VinTwentyText = ((MainViewModel)DataContext).VinNineteenText;
                ((MainViewModel)DataContext).vinTwenty.Clear();
                // Each slot dictionary is treated as holding at most one VIN. Only its first key
                // and value move, and an empty source leaves the target empty after Clear. The
                // moved value is the same array reference, not a new array.
                if (((MainViewModel)DataContext).vinNineteen.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinTwenty.Add(((MainViewModel)DataContext).vinNineteen.Keys.First(), ((MainViewModel)DataContext).vinNineteen.First().Value);
                }
                ((MainViewModel)DataContext).VinNineteenText = ((MainViewModel)DataContext).VinEighteenText;
                ((MainViewModel)DataContext).vinNineteen.Clear();
                if (((MainViewModel)DataContext).vinEighteen.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinNineteen.Add(((MainViewModel)DataContext).vinEighteen.Keys.First(), ((MainViewModel)DataContext).vinEighteen.First().Value);
                }
                ((MainViewModel)DataContext).VinEighteenText = ((MainViewModel)DataContext).VinSeventeenText;
                ((MainViewModel)DataContext).vinEighteen.Clear();
                if (((MainViewModel)DataContext).vinSeventeen.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinEighteen.Add(((MainViewModel)DataContext).vinSeventeen.Keys.First(), ((MainViewModel)DataContext).vinSeventeen.First().Value);
                }
                ((MainViewModel)DataContext).VinSeventeenText = ((MainViewModel)DataContext).VinSixteenText;
                ((MainViewModel)DataContext).vinSeventeen.Clear();
                if (((MainViewModel)DataContext).vinSixteen.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinSeventeen.Add(((MainViewModel)DataContext).vinSixteen.Keys.First(), ((MainViewModel)DataContext).vinSixteen.First().Value);
                }
                ((MainViewModel)DataContext).VinSixteenText = ((MainViewModel)DataContext).VinFifteenText;
                ((MainViewModel)DataContext).vinSixteen.Clear();
                if (((MainViewModel)DataContext).vinFifteen.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinSixteen.Add(((MainViewModel)DataContext).vinFifteen.Keys.First(), ((MainViewModel)DataContext).vinFifteen.First().Value);
                }
                ((MainViewModel)DataContext).VinFifteenText = ((MainViewModel)DataContext).VinFourteenText;
                ((MainViewModel)DataContext).vinFifteen.Clear();
                if (((MainViewModel)DataContext).vinFourteen.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinFifteen.Add(((MainViewModel)DataContext).vinFourteen.Keys.First(), ((MainViewModel)DataContext).vinFourteen.First().Value);
                }
                ((MainViewModel)DataContext).VinFourteenText = ((MainViewModel)DataContext).VinThirteenText;
                ((MainViewModel)DataContext).vinFourteen.Clear();
                if (((MainViewModel)DataContext).vinThirteen.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinFourteen.Add(((MainViewModel)DataContext).vinThirteen.Keys.First(), ((MainViewModel)DataContext).vinThirteen.First().Value);
                }
                ((MainViewModel)DataContext).VinThirteenText = ((MainViewModel)DataContext).VinTwelveText;
                ((MainViewModel)DataContext).vinThirteen.Clear();
                if (((MainViewModel)DataContext).vinTwelve.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinThirteen.Add(((MainViewModel)DataContext).vinTwelve.Keys.First(), ((MainViewModel)DataContext).vinTwelve.First().Value);
                }
                ((MainViewModel)DataContext).VinTwelveText = ((MainViewModel)DataContext).VinElevenText;
                ((MainViewModel)DataContext).vinTwelve.Clear();
                if (((MainViewModel)DataContext).vinEleven.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinTwelve.Add(((MainViewModel)DataContext).vinEleven.Keys.First(), ((MainViewModel)DataContext).vinEleven.First().Value);
                }
                ((MainViewModel)DataContext).VinElevenText = ((MainViewModel)DataContext).VinTenText;
                ((MainViewModel)DataContext).vinEleven.Clear();
                if (((MainViewModel)DataContext).vinTen.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinEleven.Add(((MainViewModel)DataContext).vinTen.Keys.First(), ((MainViewModel)DataContext).vinTen.First().Value);
                }
                ((MainViewModel)DataContext).VinTenText = ((MainViewModel)DataContext).VinNineText;
                ((MainViewModel)DataContext).vinTen.Clear();
                if (((MainViewModel)DataContext).vinNine.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinTen.Add(((MainViewModel)DataContext).vinNine.Keys.First(), ((MainViewModel)DataContext).vinNine.First().Value);
                }
                ((MainViewModel)DataContext).VinNineText = ((MainViewModel)DataContext).VinEightText;
                ((MainViewModel)DataContext).vinNine.Clear();
                if (((MainViewModel)DataContext).vinEight.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinNine.Add(((MainViewModel)DataContext).vinEight.Keys.First(), ((MainViewModel)DataContext).vinEight.First().Value);
                }
                ((MainViewModel)DataContext).VinEightText = ((MainViewModel)DataContext).VinSevenText;
                ((MainViewModel)DataContext).vinEight.Clear();
                if (((MainViewModel)DataContext).vinSeven.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinEight.Add(((MainViewModel)DataContext).vinSeven.Keys.First(), ((MainViewModel)DataContext).vinSeven.First().Value);
                }
                ((MainViewModel)DataContext).VinSevenText = ((MainViewModel)DataContext).VinSixText;
                ((MainViewModel)DataContext).vinSeven.Clear();
                if (((MainViewModel)DataContext).vinSix.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinSeven.Add(((MainViewModel)DataContext).vinSix.Keys.First(), ((MainViewModel)DataContext).vinSix.First().Value);
                }
                ((MainViewModel)DataContext).VinSixText = ((MainViewModel)DataContext).VinFiveText;
                ((MainViewModel)DataContext).vinSix.Clear();
                if (((MainViewModel)DataContext).vinFive.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinSix.Add(((MainViewModel)DataContext).vinFive.Keys.First(), ((MainViewModel)DataContext).vinFive.First().Value);
                }
                ((MainViewModel)DataContext).VinFiveText = ((MainViewModel)DataContext).VinFourText;
                ((MainViewModel)DataContext).vinFive.Clear();
                if (((MainViewModel)DataContext).vinFour.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinFive.Add(((MainViewModel)DataContext).vinFour.Keys.First(), ((MainViewModel)DataContext).vinFour.First().Value);
                }
                ((MainViewModel)DataContext).VinFourText = ((MainViewModel)DataContext).VinThreeText;
                ((MainViewModel)DataContext).vinFour.Clear();
                if (((MainViewModel)DataContext).vinThree.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinFour.Add(((MainViewModel)DataContext).vinThree.Keys.First(), ((MainViewModel)DataContext).vinThree.First().Value);
                }
                ((MainViewModel)DataContext).VinThreeText = ((MainViewModel)DataContext).VinTwoText;
                ((MainViewModel)DataContext).vinThree.Clear();
                if (((MainViewModel)DataContext).vinTwo.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinThree.Add(((MainViewModel)DataContext).vinTwo.Keys.First(), ((MainViewModel)DataContext).vinTwo.First().Value);
                }
                ((MainViewModel)DataContext).VinTwoText = ((MainViewModel)DataContext).VinOneText;
                ((MainViewModel)DataContext).vinTwo.Clear();
                // This last shift moves slot one's entry into slot two, which frees slot one for
                // the new VIN written next.
                if (((MainViewModel)DataContext).vinOne.Keys.Count != 0)
                {
                    ((MainViewModel)DataContext).vinTwo.Add(((MainViewModel)DataContext).vinOne.Keys.First(), ((MainViewModel)DataContext).vinOne.First().Value);
                }
                // A fresh array of twelve zeros, used only as the comparison baseline in the loop
                // below.
                double[] temp = new double[12];
                ((MainViewModel)DataContext).VinOneText = currentLocation.Vehicle.Vin;
                ((MainViewModel)DataContext).vinOne.Clear();
                // All PLSValues for this VIN, oldest first by TimeStamp, so the last pass of the
                // loop writes the newest measurement. The hasMeasurements check above guarantees
                // at least one entry.
                List<PLSMeasurements> OrderedList = ((MainViewModel)DataContext).PLSValues.Where(m => m.Vin == currentLocation.Vehicle.Vin).OrderBy(m => m.TimeStamp).ToList();

                // Stays true only if, at every pass, the first twelve entries of the shared temp
                // array are all 0. Any nonzero entry flips it, and that is what triggers the
                // import below.
                bool same = true;
                // Each pass writes into the same shared temp array and stores a copy of it under
                // the VIN, replacing the previous copy. The last measurement's values are therefore the ones kept.
                foreach (PLSMeasurements m in OrderedList)
                {
                    ((MainViewModel)DataContext).temp[0] = m.RawAverageValue;
                    ((MainViewModel)DataContext).temp[1] = m.LedState;
                    ((MainViewModel)DataContext).vinOne[currentLocation.Vehicle.Vin] = (double[])((MainViewModel)DataContext).temp.Clone();

                    // Compares the shared temp array with the zero baseline entry by entry and
                    // stops at the first difference. Example: a RawAverageValue of 2.5 in temp[0]
                    // sets same to false at j = 0.
                    for (int j = 0; j < temp.Count(); j++)
                    {
                        if (((MainViewModel)DataContext).temp[j] != temp[j])
                        {
                            same = false;
                            break;
                        }
                    }
                }
                // Only a nonzero reading is imported. Because onImport is set before import, the
                // click handlers and the reselect branch, which both require !onImport, stay idle
                // while it remains true.
                if (!same)
                { 
                ((MainViewModel)DataContext).onImport = true;

                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinOne, false);

                }
                // Slot one always gets the highlight here, and count = 1 records it as the
                // selected slot. Clearing barcode keeps the next call out of the reselect branch
                // below.
                TurnGreen(0);
                ((MainViewModel)DataContext).barcode = false;
                ((MainViewModel)DataContext).count = 1;
                
            }
            else if (alreadyImported && ((MainViewModel)DataContext).barcode && !((MainViewModel)DataContext).onImport)
            {

                // Holds a single entry for this VIN, built from its measurements and not from the
                // slot's stored dictionary.
                Dictionary<string, double[]> importer = new Dictionary<string, double[]>();

                // The first slot whose text matches wins. j is 0-based, so count becomes j + 1.
                // Example: a VIN in slot four gives j = 3, TurnGreen(3) and count = 4.
                for (int j = 0; j < list.Count; j++)
                {
                    // Oldest first by TimeStamp, so the entry left in importer comes from the
                    // newest measurement. With no measurements for this VIN, importer stays empty
                    // and import is still called with it.
                    List<PLSMeasurements> OrderedList = ((MainViewModel)DataContext).PLSValues.Where(m => m.Vin == currentLocation.Vehicle.Vin).OrderBy(m => m.TimeStamp).ToList();
                    if (currentLocation.Vehicle.Vin == list[j])
                    {
                        TurnGreen(j);
                        ((MainViewModel)DataContext).count = j+1;
                        foreach (PLSMeasurements m in OrderedList)
                        {
                            ((MainViewModel)DataContext).temp[0] = m.RawAverageValue;
                            ((MainViewModel)DataContext).temp[1] = m.LedState;
                            // Every entry is stored under the same VIN key as a copy of the shared
                            // temp array, so the last one is kept.
                            importer[currentLocation.Vehicle.Vin] = (double[])((MainViewModel)DataContext).temp.Clone();
                        }

                        ((MainViewModel)DataContext).onImport = true;
                        ((MainViewModel)DataContext).import(importer, false);
                        // Setting onImport before import, as in the first branch, keeps later
                        // calls out of this branch while the flag stays true.
                        break;
                    }
                }

            }
            else if (!((MainViewModel)DataContext).TurnThisGreenYo)
            {
                // vinShown records whether the current VIN is shown in any slot. This branch runs only
                // when TurnThisGreenYo is false, and it resets that flag to false when it ends.
                bool vinShown = false;

                // Highlights the first slot holding this VIN. If no slot matches, every button is
                // cleared instead.
                for (int j = 0; j < list.Count; j++)
                {
                    if (currentLocation.Vehicle.Vin == list[j])
                    {
                        vinShown = true;
                        TurnGreen(j);
                        break;
                    }
                }
                if (vinShown == false)
                {
                    // ClearAll resets the backgrounds whatever the pLS feature is, unlike
                    // TurnGreen.
                    ClearAll();
                }
                ((MainViewModel)DataContext).TurnThisGreenYo = false;
            }


        }

        /// <summary>
        /// Enables each slot button exactly when its VIN text is not null. The work is run on the
        /// UI thread through Dispatcher.Invoke, which blocks the caller until it finishes, so this
        /// can be called from a background thread.
        /// </summary>
        public void DisableUselessButtons()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // A null DataContext leaves every button unchanged. Casting null to MainViewModel
                // passes null through.
                if (((MainViewModel)DataContext) == null)
                    return;

                // The pairs run from TextBlockOne with VinOneText through TextBlockTwenty with
                // VinTwentyText. Each check sets IsEnabled both ways, so a slot that becomes null
                // is disabled again.
                if (((MainViewModel)DataContext).VinOneText == null)
                {
                    TextBlockOne.IsEnabled = false;
                }
                else
                {
                    TextBlockOne.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinTwoText == null)
                {
                    TextBlockTwo.IsEnabled = false;
                }
                else
                {
                    TextBlockTwo.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinThreeText == null)
                {
                    TextBlockThree.IsEnabled = false;
                }
                else
                {
                    TextBlockThree.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinFourText == null)
                {
                    TextBlockFour.IsEnabled = false;
                }
                else
                {
                    TextBlockFour.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinFiveText == null)
                {
                    TextBlockFive.IsEnabled = false;
                }
                else
                {
                    TextBlockFive.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinSixText == null)
                {
                    TextBlockSix.IsEnabled = false;
                }
                else
                {
                    TextBlockSix.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinSevenText == null)
                {
                    TextBlockSeven.IsEnabled = false;
                }
                else
                {
                    TextBlockSeven.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinEightText == null)
                {
                    TextBlockEight.IsEnabled = false;
                }
                else
                {
                    TextBlockEight.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinNineText == null)
                {
                    TextBlockNine.IsEnabled = false;
                }
                else
                {
                    TextBlockNine.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinTenText == null)
                {
                    TextBlockTen.IsEnabled = false;
                }
                else
                {
                    TextBlockTen.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinElevenText == null)
                {
                    TextBlockEleven.IsEnabled = false;
                }
                else
                {
                    TextBlockEleven.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinTwelveText == null)
                {
                    TextBlockTwelve.IsEnabled = false;
                }
                else
                {
                    TextBlockTwelve.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinThirteenText == null)
                {
                    TextBlockThirteen.IsEnabled = false;
                }
                else
                {
                    TextBlockThirteen.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinFourteenText == null)
                {
                    TextBlockFourteen.IsEnabled = false;
                }
                else
                {
                    TextBlockFourteen.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinFifteenText == null)
                {
                    TextBlockFifteen.IsEnabled = false;
                }
                else
                {
                    TextBlockFifteen.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinSixteenText == null)
                {
                    TextBlockSixteen.IsEnabled = false;
                }
                else
                {
                    TextBlockSixteen.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinSeventeenText == null)
                {
                    TextBlockSeventeen.IsEnabled = false;
                }
                else
                {
                    TextBlockSeventeen.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinEighteenText == null)
                {
                    TextBlockEighteen.IsEnabled = false;
                }
                else
                {
                    TextBlockEighteen.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinNineteenText == null)
                {
                    TextBlockNineteen.IsEnabled = false;
                }
                else
                {
                    TextBlockNineteen.IsEnabled = true;
                }

                if (((MainViewModel)DataContext).VinTwentyText == null)
                {
                    TextBlockTwenty.IsEnabled = false;
                }
                else
                {
                    TextBlockTwenty.IsEnabled = true;
                }
            }));
        }

        /// <summary>
        /// Ignores its input.
        /// </summary>
        public void ExtraDataHandler(string data) { }
        /// <summary>
        /// Forwards only the first string to the one-argument overload, so extraData2 is never used
        /// and the call has no effect.
        /// </summary>
        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            ExtraDataHandler(extraData1);
        }

        /// <summary>
        /// Empty, so the current model is not used by this control.
        /// </summary>
        public void SetCurrentModel(Model currentModel)
        {
        }

        /// <summary>
        /// Throws NotSupportedException, so no command handler can be registered with this control.
        /// </summary>
        public void SetCommandHandler(Action<string> command)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws NotSupportedException, so commands must not be routed to this control.
        /// </summary>
        public void HandleCommand(string command)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Slot one's handler does extra work before re-importing. It compares slot one's stored
        /// array with the first array of every other filled slot. If one matches at indices 0 to 3
        /// and 5 to 8 (index 4 is not compared), slot one's array is replaced with ten zeros. It
        /// then ensures a device, selects slot one and imports vinOne.
        /// </summary>
        private void Button_ClickOne(object sender, RoutedEventArgs e)
        {
            // Set on every click, before the guard, so even an ignored click leaves the button
            // unable to take keyboard focus.
            TextBlockOne.Focusable = false;
            // Clicks are ignored while the slot has no content, an import is running (onImport) or
            // the wait screen is shown.
            if (TextBlockOne.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                MainViewModel viewModel = (MainViewModel)DataContext;
                // Collects the dictionaries of slots two to twenty whose VIN text is not null, in
                // slot order.
                List<Dictionary<string, double[]>> filledSlots = new List<Dictionary<string, double[]>>();

                if (viewModel.VinTwoText != null)
                    filledSlots.Add(viewModel.vinTwo);

                if (viewModel.VinThreeText != null)
                    filledSlots.Add(viewModel.vinThree);

                if (viewModel.VinFourText != null)
                    filledSlots.Add(viewModel.vinFour);

                if (viewModel.VinFiveText != null)
                    filledSlots.Add(viewModel.vinFive);

                if (viewModel.VinSixText != null)
                    filledSlots.Add(viewModel.vinSix);

                if (viewModel.VinSevenText != null)
                    filledSlots.Add(viewModel.vinSeven);

                if (viewModel.VinEightText != null)
                    filledSlots.Add(viewModel.vinEight);

                if (viewModel.VinNineText != null)
                    filledSlots.Add(viewModel.vinNine);

                if (viewModel.VinTenText != null)
                    filledSlots.Add(viewModel.vinTen);

                if (viewModel.VinElevenText != null)
                    filledSlots.Add(viewModel.vinEleven);

                if (viewModel.VinTwelveText != null)
                    filledSlots.Add(viewModel.vinTwelve);

                if (viewModel.VinThirteenText != null)
                    filledSlots.Add(viewModel.vinThirteen);

                if (viewModel.VinFourteenText != null)
                    filledSlots.Add(viewModel.vinFourteen);

                if (viewModel.VinFifteenText != null)
                    filledSlots.Add(viewModel.vinFifteen);

                if (viewModel.VinSixteenText != null)
                    filledSlots.Add(viewModel.vinSixteen);

                if (viewModel.VinSeventeenText != null)
                    filledSlots.Add(viewModel.vinSeventeen);

                if (viewModel.VinEighteenText != null)
                    filledSlots.Add(viewModel.vinEighteen);

                if (viewModel.VinNineteenText != null)
                    filledSlots.Add(viewModel.vinNineteen);

                if (viewModel.VinTwentyText != null)
                    filledSlots.Add(viewModel.vinTwenty);

                // Ten zeros, placed into slot one when a matching slot is found.
                double[] temp = new double[10];
                // Stops at the first matching slot, so at most one replacement happens. Example:
                // if vinOne holds [1,2,3,4,9,5,6,7,8] and vinThree holds [1,2,3,4,0,5,6,7,8], they
                // agree at every compared index (index 4 differs but is skipped), so vinOne's
                // value becomes ten zeros.
                for (int i = 0; i < filledSlots.Count; i++)
                {
                    if (viewModel.vinOne.First().Value[0] == filledSlots[i].First().Value[0])
                    {
                        if (viewModel.vinOne.First().Value[1] == filledSlots[i].First().Value[1])
                        {
                            if (viewModel.vinOne.First().Value[2] == filledSlots[i].First().Value[2])
                            {
                                if (viewModel.vinOne.First().Value[3] == filledSlots[i].First().Value[3])
                                {
                                    if (viewModel.vinOne.First().Value[5] == filledSlots[i].First().Value[5])
                                    {
                                        if (viewModel.vinOne.First().Value[6] == filledSlots[i].First().Value[6])
                                        {
                                            if (viewModel.vinOne.First().Value[7] == filledSlots[i].First().Value[7])
                                            {
                                                if (viewModel.vinOne.First().Value[8] == filledSlots[i].First().Value[8])
                                                {
                                                    // Writing through the existing first key keeps the
                                                    // VIN and replaces only its array.
                                                    viewModel.vinOne[viewModel.vinOne.First().Key] = temp;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
                // Ensures the connected-device list is not empty before import runs.
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 1;
                // count is 1-based and TurnGreen takes a 0-based index, so slot one maps to button
                // index 0. Here the highlight happens before import, while the other slot handlers
                // highlight after it.
                TurnGreen(((MainViewModel)DataContext).count - 1);
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinOne, false);
            }
        }

        /// <summary>
        /// Each slot n from two to twenty follows the same pattern: check the guard, ensure a
        /// device, set count = n, mark onImport, import that slot's dictionary, then highlight
        /// button n - 1.
        /// </summary>
        private void TextBlockTwo_Click(object sender, RoutedEventArgs e)
        {
            TextBlockTwo.Focusable = false;
            if (TextBlockTwo.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 2;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinTwo, false);
                // Example: count = 2 gives TurnGreen(1), which highlights TextBlockTwo.
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot three: count = 3, imports vinThree and highlights index 2.
        /// </summary>
        private void TextBlockThree_Click(object sender, RoutedEventArgs e)
        {
            TextBlockThree.Focusable = false;
            if (TextBlockThree.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 3;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinThree, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot four: count = 4, imports vinFour and highlights index 3.
        /// </summary>
        private void TextBlockFour_Click(object sender, RoutedEventArgs e)
        {
            TextBlockFour.Focusable = false;
            if (TextBlockFour.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 4;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinFour, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot five: count = 5, imports vinFive and highlights index 4.
        /// </summary>
        private void TextBlockFive_Click(object sender, RoutedEventArgs e)
        {
            TextBlockFive.Focusable = false;
            if (TextBlockFive.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 5;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinFive, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot six: count = 6, imports vinSix and highlights index 5.
        /// </summary>
        private void TextBlockSix_Click(object sender, RoutedEventArgs e)
        {
            TextBlockSix.Focusable = false;
            if (TextBlockSix.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 6;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinSix, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot seven: count = 7, imports vinSeven and highlights index 6.
        /// </summary>
        private void TextBlockSeven_Click(object sender, RoutedEventArgs e)
        {
            TextBlockSeven.Focusable = false;
            if (TextBlockSeven.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 7;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinSeven, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot eight: count = 8, imports vinEight and highlights index 7.
        /// </summary>
        private void TextBlockEight_Click(object sender, RoutedEventArgs e)
        {
            TextBlockEight.Focusable = false;
            if (TextBlockEight.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 8;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinEight, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot nine: count = 9, imports vinNine and highlights index 8.
        /// </summary>
        private void TextBlockNine_Click(object sender, RoutedEventArgs e)
        {
            TextBlockNine.Focusable = false;
            if (TextBlockNine.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 9;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinNine, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot ten: count = 10, imports vinTen and highlights index 9.
        /// </summary>
        private void TextBlockTen_Click(object sender, RoutedEventArgs e)
        {
            TextBlockTen.Focusable = false;
            if (TextBlockTen.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 10;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinTen, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot eleven: count = 11, imports vinEleven and highlights index 10.
        /// </summary>
        private void TextBlockEleven_Click(object sender, RoutedEventArgs e)
        {
            TextBlockEleven.Focusable = false;
            if (TextBlockEleven.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 11;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinEleven, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot twelve: count = 12, imports vinTwelve and highlights index 11.
        /// </summary>
        private void TextBlockTwelve_Click(object sender, RoutedEventArgs e)
        {
            TextBlockTwelve.Focusable = false;
            if (TextBlockTwelve.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 12;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinTwelve, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot thirteen: count = 13, imports vinThirteen and highlights index 12.
        /// </summary>
        private void TextBlockThirteen_Click(object sender, RoutedEventArgs e)
        {
            TextBlockThirteen.Focusable = false;
            if (TextBlockThirteen.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 13;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinThirteen, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot fourteen: count = 14, imports vinFourteen and highlights index 13.
        /// </summary>
        private void TextBlockFourteen_Click(object sender, RoutedEventArgs e)
        {
            TextBlockFourteen.Focusable = false;
            if (TextBlockFourteen.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 14;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinFourteen, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot fifteen: count = 15, imports vinFifteen and highlights index 14.
        /// </summary>
        private void TextBlockFifteen_Click(object sender, RoutedEventArgs e)
        {
            TextBlockFifteen.Focusable = false;
            if (TextBlockFifteen.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 15;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinFifteen, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot sixteen: count = 16, imports vinSixteen and highlights index 15.
        /// </summary>
        private void TextBlockSixteen_Click(object sender, RoutedEventArgs e)
        {
            TextBlockSixteen.Focusable = false;
            if (TextBlockSixteen.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 16;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinSixteen, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot seventeen: count = 17, imports vinSeventeen and highlights index 16.
        /// </summary>
        private void TextBlockSeventeen_Click(object sender, RoutedEventArgs e)
        {
            TextBlockSeventeen.Focusable = false;
            if (TextBlockSeventeen.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 17;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinSeventeen, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot eighteen: count = 18, imports vinEighteen and highlights index 17.
        /// </summary>
        private void TextBlockEighteen_Click(object sender, RoutedEventArgs e)
        {
            TextBlockEighteen.Focusable = false;
            if (TextBlockEighteen.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 18;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinEighteen, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot nineteen: count = 19, imports vinNineteen and highlights index 18.
        /// </summary>
        private void TextBlockNineteen_Click(object sender, RoutedEventArgs e)
        {
            TextBlockNineteen.Focusable = false;
            if (TextBlockNineteen.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 19;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinNineteen, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Slot twenty: count = 20, imports vinTwenty and highlights index 19, the last valid
        /// TurnGreen index.
        /// </summary>
        private void TextBlockTwenty_Click(object sender, RoutedEventArgs e)
        {
            TextBlockTwenty.Focusable = false;
            if (TextBlockTwenty.Content != null && !((MainViewModel)DataContext).onImport && !((MainViewModel)DataContext).WaitScreenShown)
            {
                CheckForDeviceAndAssignFakeDevice();
                ((MainViewModel)DataContext).count = 20;
                ((MainViewModel)DataContext).onImport = true;
                ((MainViewModel)DataContext).import(((MainViewModel)DataContext).vinTwenty, false);
                TurnGreen(((MainViewModel)DataContext).count - 1);
            }
        }

        /// <summary>
        /// Empty and takes no parameters, so calling it does nothing.
        /// </summary>
        private void UserControl_Loaded()
        {

        }

        /// <summary>
        /// Highlights one slot button by index 0 to 19 after setting all twenty backgrounds to
        /// transparent, so at most one slot is coloured at a time. An index outside that range
        /// makes the list indexer throw. When pLS is not Pl5Feature.On nothing changes, not even
        /// the clearing.
        /// </summary>
        private void TurnGreen(int count)
        {
            List<Button> buttons = new List<Button>
            {
               TextBlockOne, TextBlockTwo, TextBlockThree, TextBlockFour, TextBlockFive, TextBlockSix, TextBlockSeven, TextBlockEight, TextBlockNine, TextBlockTen, TextBlockEleven, TextBlockTwelve, TextBlockThirteen, TextBlockFourteen, TextBlockFifteen, TextBlockSixteen, TextBlockSeventeen, TextBlockEighteen, TextBlockNineteen, TextBlockTwenty
            };
            if (((MainViewModel)DataContext).pLS == Pl5Feature.On)
            {
                for (int i = 0; i < buttons.Count(); i++)
                {
                    buttons[i].Background = new SolidColorBrush(Colors.Transparent);
                }

                // A new brush is parsed from the hex colour string on each call and assigned only
                // to the selected button.
                buttons[count].Background = (SolidColorBrush)(new BrushConverter().ConvertFrom("#99CC33"));
            }
        }

        /// <summary>
        /// When the view model has no connected devices, adds FakeEZSpeedDevice so the device list
        /// is not empty when import runs. Every slot click handler calls this before importing.
        /// </summary>
        private void CheckForDeviceAndAssignFakeDevice()
        {
            MainViewModel viewModel = (MainViewModel)DataContext;

            // No devices?  Assign the fake one to simplify debugging
            if (viewModel?.PLSConnect?.DevicesConnected == null || !viewModel.PLSConnect.DevicesConnected.Any())
            {
                // When the Device/Speed setting reads "Energy", the placeholder's Type becomes
                // EZForce before it is added. The change stays on the shared object for later
                // calls.
                if (viewModel.PLSSettings.GetSetting<string>("Device", "Speed") == "Energy")
                {
                    FakeEZSpeedDevice.Type = DeviceType.EZForce;
                }

                viewModel.PLSConnect.DevicesConnected.Add(FakeEZSpeedDevice);
            }
        }

        /// <summary>
        /// Resets all twenty slot backgrounds to transparent without checking the pLS feature, so
        /// it also clears highlights in cases where TurnGreen would do nothing.
        /// </summary>
        private void ClearAll()
        {
            List<Button> buttons = new List<Button> {
               TextBlockOne, TextBlockTwo, TextBlockThree, TextBlockFour, TextBlockFive, TextBlockSix, TextBlockSeven, TextBlockEight, TextBlockNine, TextBlockTen, TextBlockEleven, TextBlockTwelve, TextBlockThirteen, TextBlockFourteen, TextBlockFifteen, TextBlockSixteen, TextBlockSeventeen, TextBlockEighteen, TextBlockNineteen, TextBlockTwenty
            };

            for (int i = 0; i < buttons.Count(); i++)
            {
                buttons[i].Background = new SolidColorBrush(Colors.Transparent);
            }
        }
        /// <summary>
        /// Disables all twenty slot buttons. DisableUselessButtons later re-enables those whose VIN
        /// text is set.
        /// </summary>
        public void DisableAllBoxes()
        {
            TextBlockOne.IsEnabled = false;
            TextBlockTwo.IsEnabled = false;
            TextBlockThree.IsEnabled = false;
            TextBlockFour.IsEnabled = false;
            TextBlockFive.IsEnabled = false;
            TextBlockSix.IsEnabled = false;
            TextBlockSeven.IsEnabled = false;
            TextBlockEight.IsEnabled = false;
            TextBlockNine.IsEnabled = false;
            TextBlockTen.IsEnabled = false;
            TextBlockEleven.IsEnabled = false;
            TextBlockTwelve.IsEnabled = false;
            TextBlockThirteen.IsEnabled = false;
            TextBlockFourteen.IsEnabled = false;
            TextBlockFifteen.IsEnabled = false;
            TextBlockSixteen.IsEnabled = false;
            TextBlockSeventeen.IsEnabled = false;
            TextBlockEighteen.IsEnabled = false;
            TextBlockNineteen.IsEnabled = false;
            TextBlockTwenty.IsEnabled = false;

        }
    }
}
