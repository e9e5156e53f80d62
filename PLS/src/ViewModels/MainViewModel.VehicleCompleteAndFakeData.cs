/*
 * Generates fake vehicle measurements for demos and testing, and exposes this view model's
 * commands and bindable status properties. The fill commands build random VINs from the models'
 * VIN masks. Each VIN becomes one measurement stamped with a random time whose timestamp is not
 * already in the database set, and each has a one-in-twenty chance of being zeroed. The
 * measurements are then queued on the data context, and a background save is started whose
 * continuation restarts the application. A shared time field carries the clock between generated
 * measurements, and UserTime, when set, seeds it. ConvertToMeasurementType and ConvertToBase
 * translate measurement types and door units, and SendSaveMeasurement forwards a save request to
 * connected CAN devices.
 */
using DevExpress.Xpf.Core;
using CalvoMex;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Communication.Messages;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Utils;
using CalvoMex.MVVM;
using GalaSoft.MvvmLight.CommandWpf;
using PLS.Data;
using PLS.PLSSettings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Data.SqlServerCe;
using System.Dynamic;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PLS.ViewModels
{
    public partial class MainViewModel : BindableBase
    {
        /// <summary>
        /// Each command property builds a new RelayCommand on every read, so a binding gets a fresh
        /// instance rather than a cached one.
        /// </summary>
        public RelayCommand<string> ConnectWifiCommand => new RelayCommand<string>(ConnectWifiDevice);
        public RelayCommand SearchForDevicesClick => new RelayCommand(SearchForDevicesAction);

        public RelayCommand<EZSimpleDevice> DeviceDoubleClickCommand =>
            new RelayCommand<EZSimpleDevice>(GetReadyToConnect);

        public RelayCommand<EZSimpleDevice> RebootDeviceCommand => new RelayCommand<EZSimpleDevice>(TryWaitRebootDevice);

        public RelayCommand VehicleCompleteCommand => new RelayCommand(VehicleComplete);

        public RelayCommand ExportCSV => new RelayCommand(NewManualDBExport);
        /// <summary>
        /// This command and ManualExportCommand run the same export with the argument true.
        /// </summary>
        public RelayCommand ExportCurrentMeasurements => new RelayCommand(() => { ExportMeasurements(true); });
        public RelayCommand ManualExportCommand => new RelayCommand(() => { ExportMeasurements(true); });

        public RelayCommand ExitWindow => new RelayCommand(CloseWindow);

        //demo stuff
        public RelayCommand FillFakeMeasurements250 => new RelayCommand(Fill250Fake);
        public RelayCommand FillFakeMeasurements50 => new RelayCommand(Fill50Fake);
        public RelayCommand FillFakeMeasurements100 => new RelayCommand(Fill100Fake);
        /// <summary>
        /// Passes the bound string to SendSaveMeasurement as the target file path.
        /// </summary>
        public RelayCommand<string> SendSaveMeasurementCommand => new RelayCommand<string>((string fileName) => { SendSaveMeasurement(fileName); });
        public int CustomAmount { get; set; } = 250;

        public bool WaitScreenShown
        {
            get => waitscreenshown;
            set => SetValue(ref waitscreenshown, value);
        }

        public string SplashScreenText
        {
            get => _splashScreenText;
            set => SetValue(ref _splashScreenText, value);
        }

        public bool MeasNoLicense
        {
            get => measnolicense;
            set => SetValue(ref measnolicense, value);
        }

        public bool ImportingMeas
        {
            get => importing;
            set => SetValue(ref importing, value);
        }

        public bool CanExport
        {
            get => canExport;
            set => SetValue(ref canExport, value);
        }

        public string AdditionalTopBarData
        {
            get => additionalTopBarData;
            set => SetValue(ref additionalTopBarData, value);
        }

        public string ClientLogoPath
        {
            get => clientLogoPath;
            set
            {
                // The path is stored first, so it keeps the value that was set even when no image
                // can be built from it below.
                SetValue(ref clientLogoPath, value, true);

                // A value that is not a valid absolute URI, such as null or a relative path, makes
                // the Uri constructor throw; the logo then falls back to the bundled default image
                // instead of failing the setter.
                try
                {
                    ClientLogo = new BitmapImage(new Uri(value));
                }
                catch (Exception e)
                {
                    ClientLogo = new BitmapImage(new Uri("pack://application:,,,/Resources/defaultClientLogo.png"));
                }
            }
        }

        /// <summary>
        /// Raises no change notification of its own; ClientLogoPath's setter is what assigns it
        /// here.
        /// </summary>
        public BitmapImage ClientLogo { get; set; }

        public ObservableCollection<string> WorkedVins
        {
            get => workedVins;
            set => SetValue(ref workedVins, value, true);
        }

        public DateTime DateTime
        {
            get => dateTime;
            set => SetValue(ref dateTime, value);
        }

        public bool ShowDevShiz
        {
            get => showDevShiz;
            set => SetValue(ref showDevShiz, value);
        }

        public ObservableCollection<DoorLocation> DoorMeasureOrder
        {
            get => doorMeasureOrder;
            set => SetValue(ref doorMeasureOrder, value);
        }

        public bool DeviceLoading
        {
            get => _deviceLoading;
            set => SetValue(ref _deviceLoading, value);
        }

        public string LoadingString
        {
            get => loadingString;
            set => SetValue(ref loadingString, value);
        }

        /// <summary>
        /// Maps the application's measurement type to the library's MeasurementType. Both EA211
        /// variants map to AirBag, and any value without a case throws ArgumentException naming
        /// that value.
        /// </summary>
        public MeasurementType ConvertToMeasurementType(PLSMeasurementType plsMeasurementType)
        {
            switch (plsMeasurementType)
            {
                case PLSMeasurementType.DoorChange:
                    return MeasurementType.LID;
                case PLSMeasurementType.RoofMount:
                    return MeasurementType.FCW;
                case PLSMeasurementType.UIM:
                    return MeasurementType.UIM;
                case PLSMeasurementType.Disabled:
                    return MeasurementType.None;
                case PLSMeasurementType.SteeringAssist:
                    return MeasurementType.SAC;
                case PLSMeasurementType.FormFit:
                    return MeasurementType.FF;
                case PLSMeasurementType.Gap:
                    return MeasurementType.GAP;
                case PLSMeasurementType.Flush:
                    return MeasurementType.FLUSH;
                case PLSMeasurementType.Heigth:
                    return MeasurementType.HEIGHT;
                case PLSMeasurementType.Module:
                    return MeasurementType.Module;
                case PLSMeasurementType.OverrideSettings:
                    return MeasurementType.OverrideSettings;
                case PLSMeasurementType.EA211_AirBag:
                case PLSMeasurementType.EA211_RevA:
                    return MeasurementType.AirBag;
                case PLSMeasurementType.AT_UT_Force:
                    return MeasurementType.PWD;
                case PLSMeasurementType.AT_UT_Force___BaseG:
                    return MeasurementType.PWDg;
                case PLSMeasurementType.ARVN:
                    return MeasurementType.ARVN;
                case PLSMeasurementType.CapoClosure:
                    return MeasurementType.CapoClosure;
                case PLSMeasurementType.ChildGate:
                    return MeasurementType.ChildGate;
                default:
                    throw new ArgumentException(string.Format("No mapping exists for {0}", plsMeasurementType));
            }
        }

        #region Public Functions

        public void VehicleComplete()
        {
        }

        /// <summary>
        /// Raises OnExitMain with this view model as sender; closing the window is left to whoever
        /// handles that event.
        /// </summary>
        public async void CloseWindow()
        {
            OnExitMain(this, new EventArgs());
        }

        #region DEV tools

        /// <summary>
        /// Test for making fake 250 time pack of data
        /// </summary>
        public async void Fill250Fake()
        {
            // Generates 250 VINs; by the time FillWithMeasurements returns, the measurements are
            // queued and the background save with its restart may already be running.
            List<string> fakeVins = CreateVins(250);

            List<PLSMeasurements> allmeasurements = new List<PLSMeasurements>();

            allmeasurements = FillWithMeasurements(fakeVins);

            // Reports every pair of generated measurements that share a timestamp. Each pair is
            // found from both sides, so it prints twice, and IndexOf reports the first position
            // holding that item.
            Console.Write("DUPLICATE FAKEMEAS CHECK");
            int itemIndex;
            int duplicateIndex;
            foreach (var item in allmeasurements)
            {
                itemIndex = allmeasurements.IndexOf(item);
                foreach (var item2 in allmeasurements.Where(n => item.TimeStamp == n.TimeStamp && item != n))
                {
                    duplicateIndex = allmeasurements.IndexOf(item2);
                    Console.WriteLine($"Duplicate: [{itemIndex}] ({item.CreatedDate}) and [{duplicateIndex}] ({item2.CreatedDate})");
                }
            }

            dataContext.SaveChanges();

            int j;
            int x;
            // Walks the last 20 measurements backwards, x going from Count-1 down to Count-20, so
            // the list needs at least 20 entries.
            for (j = 0, x = allmeasurements.Count - 1; j < 20; j++, x--)
            {
                ImportPriorVins(allmeasurements[x]);
            }

            // Unlike the 50 and 100 variants, this one hides the wait screen before asking the UI
            // to refresh.
            WaitScreenShown = false;

            OnUpdateUI(this, new EventArgs());

        }

        /// <summary>
        /// Test for making fake 50 time pack of data
        /// </summary>
        public async void Fill50Fake()
        {
            // Same flow as Fill250Fake for 50 VINs, without the duplicate-timestamp report and
            // without touching WaitScreenShown.
            List<string> Vins = CreateVins(50);

            List<PLSMeasurements> allmeasurements = new List<PLSMeasurements>();

            allmeasurements = FillWithMeasurements(Vins);

            dataContext.SaveChanges();

            int j;
            int x;
            for (j = 0, x = allmeasurements.Count - 1; j < 20; j++, x--)
            {
                ImportPriorVins(allmeasurements[x]);
            }

            OnUpdateUI(this, new EventArgs());
        }

        /// <summary>
        /// Test for making fake 100 time pack of data
        /// </summary>
        public async void Fill100Fake()
        {
            // Same flow as Fill250Fake for 100 VINs, without the duplicate report and without
            // touching WaitScreenShown.
            List<string> Vins = CreateVins(100);

            List<PLSMeasurements> allmeasurements = new List<PLSMeasurements>();

            allmeasurements = FillWithMeasurements(Vins);

            dataContext.SaveChanges();

            int j;
            int x;
            for (j = 0, x = allmeasurements.Count - 1; j < 20; j++, x--)
            {
                ImportPriorVins(allmeasurements[x]);
            }

            OnUpdateUI(this, new EventArgs());
        }

        public void SendSaveMeasurement(string path)
        {
            // Sends an END save request carrying the path to each connected CAN device; other
            // device types are skipped, and nothing is sent when
            // SaveMeasurementHolder.FilePathValid rejects the path.
            foreach (var device in PLSConnect.DevicesConnected)
            {
                if (device.Type == DeviceType.CAN && SaveMeasurementHolder.FilePathValid(path))
                {
                    PLSConnect.Select(device).SendSaveMeasurement(new SaveMeasurementHolder(SaveMeasurementIdentifier.END, path));
                }
            }
        }

        //create 250 or whatever amount fake vins
        public List<string> CreateVins(int amount)
        {
            int amount2 = 0;

            List<string> fakeVins = new List<string>();
            // One Random instance serves the whole call so successive picks differ; Models must
            // hold at least one entry, or the index below throws.
            Random rnd = new Random();

            for (int i = 0; i < amount; i++)
            {
                //remove unknown vins
                if (Models.Count() > 1)
                {
                    // When more than one model exists, the model with the all-question-mark mask
                    // is removed from the shared Models collection itself, so it cannot be picked
                    // and stays removed after this call.
                    if (Models.Any(x => x.VinMask == "?????????????????"))
                    {
                        Model unknownModel = Models.Where(x => x.VinMask == "?????????????????").FirstOrDefault();
                        if (unknownModel != null)
                            Models.Remove(unknownModel);
                    }
                }

                //pick random model
                int rndModelPlucker = rnd.Next(0, Models.Count());
                string CurrentModelVin = Models[rndModelPlucker].VinMask;

                // The mask is read as dash-separated segments, and the VIN gets one character per
                // dash: a mask with n dashes yields an n-character string.
                int length = CurrentModelVin.Split('-').Count() - 1;

                List<string> stringchangesplit = CurrentModelVin.Split('-').ToList();
                char[] charsRNG = new char[length];

                // Every position starts as a random uppercase letter or digit.
                string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                for (int k = 0; k < length; k++)
                {
                    charsRNG[k] = chars[rnd.Next(chars.Length)];
                }

                string rngstring = new String(charsRNG);
                int index = 20;
                char c = 'a';
                //detect where the ?'s are and replace those and only those characters with the actual correct characters for this model
                for (int j = 0; j < stringchangesplit.Count() - 1; j++)
                {
                    // For each segment except the last, a segment that is neither "?" nor a space
                    // fixes its position to one character drawn at random from that segment.
                    // Example: mask "A-?-XY-" splits into A, ?, XY and an empty tail, giving
                    // length 3; position 0 becomes A, position 1 stays random, position 2 becomes
                    // X or Y.
                    if (stringchangesplit[j] != "?" && stringchangesplit[j] != " ")
                    {
                        index = j;
                        string random1 = stringchangesplit[j];
                        int i1 = rnd.Next(random1.Length);
                        c = random1[i1];
                        var sb = new StringBuilder(rngstring);
                        sb[index] = c;
                        rngstring = sb.ToString();
                    }
                }

                amount2++;
                Console.WriteLine(amount2 + "Vins Added");
                fakeVins.Add(rngstring);
            }
            return fakeVins;
        }

        //filling database with the VINs in the arguement
        public List<PLSMeasurements> FillWithMeasurements(List<string> vins)
        {
            int amount = 0;
            List<PLSMeasurements> measlist = new List<PLSMeasurements>();

            // A UserTime in year 1 is the default DateTime and means none was chosen: time then
            // keeps its current value, or becomes now if it is also unset. A chosen UserTime
            // resets time to it on every call.
            if (UserTime.Year == 1)
            {
                if (time.Year == 1)
                {
                    time = DateTime.Now;
                }
            }
            else
            {
                time = UserTime;
            }

            foreach (var vin in vins)
            {
                // The VIN is trimmed only for the model lookup; the untrimmed VIN is stored on the
                // measurement.
                Model curModel = GetModel(vin.Trim());

                PLSMeasurements meas = CreateFakeMeasurementFromModel(curModel, vin);

                amount++;
                Console.WriteLine(amount + "Fake Measurements Done");
                measlist.Add(meas);
            }

            foreach (var meas in measlist)
            {
                // NextDouble returns a value in [0, 1), so each measurement independently has
                // about a 5 percent chance of being zeroed and marked red.
                double randModifier = rand.NextDouble() * (1) + (0);
                if (randModifier <= 0.05)
                {
                    ZeroOutMeasurements(meas);
                }
            }

            // Zeroing is finished before any measurement is handed to AddFakeMeasToValues.
            foreach (var meas in measlist)
            {
                dataContext.AddFakeMeasToValues(meas);
            }

            // CurrentlySaving keeps a later call from starting a second save while one runs. The
            // save runs on a worker task, and its continuation runs on the UI thread whether or
            // not the save threw: it clears the flag, restarts the application and exits the
            // current process with code 1.
            if (CurrentlySaving == false)
            {
                CurrentlySaving = true;

                Task.Factory.StartNew(() => { dataContext.SaveAllFakeOverrideExisting(); }).ContinueWith(Task =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CurrentlySaving = false;

                        //Reboot System.
                        System.Windows.Forms.Application.Restart();
                        System.Environment.Exit(1);
                    });
                });
            }
            // Returned without waiting for the background save, so callers keep working with the
            // list while the save and the restart are still pending.
            return measlist;
        }

        /// <summary>
        /// Marks a measurement as a failed reading: raw value zero and LED red.
        /// </summary>
        public void ZeroOutMeasurements(PLSMeasurements meas)
        {
            meas.RawAverageValue = 0;
            meas.LedState = (int)LedState.Red;
        }
        /// <summary>
        /// Year 1, the default DateTime, means no user-chosen day; FillWithMeasurements then falls
        /// back to the running time or to now.
        /// </summary>
        public DateTime UserTime { get; set; }

        public DateTime RandomHourMinSecMilliGenerator(DateTime day)
        {
            if (day.Year == 1)
            {
                day = DateTime.Now;
            }
            // Keeps the date of day, or today for a default DateTime, and draws a random time.
            // Random.Next excludes its upper bound, so hours run 1 to 23, minutes and seconds 1 to
            // 58 and milliseconds 1 to 998; hour 0 and zero minutes or seconds never occur.
            return new DateTime(day.Year, day.Month, day.Day, rand.Next(1, 24), rand.Next(1, 59), rand.Next(1, 59), rand.Next(1, 999));
        }

        /// <summary>
        /// A value in the unit shown for the model's door back to the base unit: speed doors as a
        /// closing speed over the door radius, force doors as a force, energy unchanged.
        /// </summary>
        public double ConvertToBase(double value, Model model, DoorLocation location)
        {
            // Every door mode other than Energy and Force is treated as closing speed.
            MeasurementType measurementType;
            switch (GetDoorModeByModelAndLocation(model, location))
            {
                case DoorMode.Energy:
                    measurementType = MeasurementType.ENERGY;
                    break;
                case DoorMode.Force:
                    measurementType = MeasurementType.PUSH;
                    break;
                default:
                    measurementType = MeasurementType.CLOSING_SPEED;
                    break;
            }
            return ConvertToBaseUnit(value, GetUnitByModelLocationMode(model, location), measurementType, model.GetDoorRadiusByDoorLocation(location, 1));
        }

        public PLSMeasurements CreateFakeMeasurementFromModel(Model model, string vin)
        {
            PLSMeasurements meas = new PLSMeasurements();

            // Replaces the shared time with a random time of day on its current date. The whole
            // time is redrawn until its Unix timestamp matches no row in plsMeasurementsDbSet, so
            // the loop ends only once a free value comes up.
            time = RandomHourMinSecMilliGenerator(time);
            bool conflict;
            double unixtime = Converter.ConvertDateTimeToUnix(time);
            if (plsMeasurementsDbSet.Where(x => x.TimeStamp == unixtime).FirstOrDefault() != null)
            {
                conflict = true;
            }
            else
            {
                conflict = false;
            }

            while (conflict == true)
            {
                time = RandomHourMinSecMilliGenerator(time);
                double secondconvert = Converter.ConvertDateTimeToUnix(time);
                if (plsMeasurementsDbSet.Where(x => x.TimeStamp == secondconvert).FirstOrDefault() != null)
                {
                    conflict = true;
                }
                else
                {
                    conflict = false;
                }
            }

            // The timestamp and created date are fixed here; the per-door time steps below change
            // only the shared time that later calls start from.
            meas.TimeStamp = Converter.ConvertDateTimeToUnix(time);
            meas.CarModel = model.DisplayName;
            meas.ModelId = model.Id;
            meas.Vin = vin;
            meas.CreatedDate = time.ToString();
            // The setting is read as an int, with 0 when it is absent.
            meas.GapTolerance = PLSSettings.GetSetting<int>("Gap Tolerance", 0);

            List<double> measurements = new List<double>();

            #region wave 2 measurement creation
            // Random values for all six doors in a fixed order: index 0 LF, 1 LR, 2 RF, 3 RR, 4
            // Hood, 5 Trunk. The door blocks below read these positions.
            measurements.Add(GetRandomValue(model, DoorLocation.LF));
            measurements.Add(GetRandomValue(model, DoorLocation.LR));
            measurements.Add(GetRandomValue(model, DoorLocation.RF));
            measurements.Add(GetRandomValue(model, DoorLocation.RR));
            measurements.Add(GetRandomValue(model, DoorLocation.Hood));
            measurements.Add(GetRandomValue(model, DoorLocation.Trunk));
            #endregion

            double gapTolerance;
            try
            {
                gapTolerance = Math.Floor(Convert.ToDouble(PLSSettings.GetSetting("Gap Tolerance", 0)) / 2);
            }
            catch { }

            //create measurement
            meas.PLSMeasurementType = (int)PLSMeasurementType.Gap;
            #region wave 2 creation logic
            // Each enabled door overwrites the same fields, so the measurement holds the last
            // enabled door in the order LF, LR, RF, RR, Hood, Trunk, and a model with no enabled
            // door keeps the defaults. Each enabled door also moves time 4 to 6 seconds forward,
            // since Next excludes 7. The stored value is converted to base units, while the LED
            // state is judged on the unconverted value.
            if (model.IsLHFREnabled)
            {
                time = time.AddSeconds(rand.Next(4, 7));
                meas.RawAverageValue = ConvertToBase(measurements[0], model, DoorLocation.LF);
                meas.LedState = (int)IdentifyLEDState(DoorLocation.LF, measurements[0], model);
                meas.UpperTolerance = model.UpperTolerance(DoorLocation.LF, 0.0);
                meas.UpperWarning = model.UpperWarning(DoorLocation.LF, 0.0);
                meas.LowerWarning = model.LowerWarning(DoorLocation.LF, 0.0);
                meas.LowerTolerance = model.LowerTolerance(DoorLocation.LF, 0.0);
                meas.DoorLocation = DoorLocation.LF;
            }

            if (model.IsLHRREnabled)
            {
                time = time.AddSeconds(rand.Next(4, 7));
                meas.RawAverageValue = ConvertToBase(measurements[1], model, DoorLocation.LR);
                meas.LedState = (int)IdentifyLEDState(DoorLocation.LR, measurements[1], model);
                meas.UpperTolerance = model.UpperTolerance(DoorLocation.LR, 0.0);
                meas.UpperWarning = model.UpperWarning(DoorLocation.LR, 0.0);
                meas.LowerTolerance = model.LowerTolerance(DoorLocation.LR, 0.0);
                meas.LowerWarning = model.LowerWarning(DoorLocation.LR, 0.0);
                meas.DoorLocation = DoorLocation.LR;
            }

            if (model.IsRHFREnabled)
            {
                time = time.AddSeconds(rand.Next(4, 7));
                meas.RawAverageValue = ConvertToBase(measurements[2], model, DoorLocation.RF);
                meas.LedState = (int)IdentifyLEDState(DoorLocation.RF, measurements[2], model);
                meas.UpperTolerance = model.UpperTolerance(DoorLocation.RF, 0.0);
                meas.UpperWarning = model.UpperWarning(DoorLocation.RF, 0.0);
                meas.LowerWarning = model.LowerWarning(DoorLocation.RF, 0.0);
                meas.LowerTolerance = model.LowerTolerance(DoorLocation.RF, 0.0);
                meas.DoorLocation = DoorLocation.RF;
            }

            if (model.IsRHRREnabled)
            {
                time = time.AddSeconds(rand.Next(4, 7));
                meas.RawAverageValue = ConvertToBase(measurements[3], model, DoorLocation.RR);
                meas.LedState = (int)IdentifyLEDState(DoorLocation.RR, measurements[3], model);
                meas.UpperTolerance = model.UpperTolerance(DoorLocation.RR, 0.0);
                meas.UpperWarning = model.UpperWarning(DoorLocation.RR, 0.0);
                meas.LowerWarning = model.LowerWarning(DoorLocation.RR, 0.0);
                meas.LowerTolerance = model.LowerTolerance(DoorLocation.RR, 0.0);
                meas.DoorLocation = DoorLocation.RR;
            }

            if (model.IsHoodEnabled)
            {
                time = time.AddSeconds(rand.Next(4, 7));
                meas.RawAverageValue = ConvertToBase(measurements[4], model, DoorLocation.Hood);
                meas.LedState = (int)IdentifyLEDState(DoorLocation.Hood, measurements[4], model);
                meas.UpperTolerance = model.UpperTolerance(DoorLocation.Hood, 0.0);
                meas.UpperWarning = model.UpperWarning(DoorLocation.Hood, 0.0);
                meas.LowerWarning = model.LowerWarning(DoorLocation.Hood, 0.0);
                meas.LowerTolerance = model.LowerTolerance(DoorLocation.Hood, 0.0);
                meas.DoorLocation = DoorLocation.Hood;
            }

            if (model.IsTrunkEnabled)
            {
                time = time.AddSeconds(rand.Next(4, 7));
                meas.RawAverageValue = ConvertToBase(measurements[5], model, DoorLocation.Trunk);
                meas.LedState = (int)IdentifyLEDState(DoorLocation.Trunk, measurements[5], model);
                meas.UpperTolerance = model.UpperTolerance(DoorLocation.Trunk, 0.0);
                meas.UpperWarning = model.UpperWarning(DoorLocation.Trunk, 0.0);
                meas.LowerWarning = model.LowerWarning(DoorLocation.Trunk, 0.0);
                meas.LowerTolerance = model.LowerTolerance(DoorLocation.Trunk, 0.0);
                meas.DoorLocation = DoorLocation.Trunk;
            }
            #endregion

            return meas;
        }

        public Measurement CreateFakeMeasFromModelDemo(Model model, string vin, double measurement, bool closed = false)
        {
            // The unit comes from CurrentModel and the current door, not from the model argument,
            // which is used for the door radius, the LED state and the result.
            UnitsOfMeasurement_Legacy convertedUnit = GetUnitByModelLocationMode(CurrentModel, currentLocation.Door);

            double lowertol;
            double uppertol = 0;
            // Each demo measurement moves the shared time five minutes on.
            time = time.AddMinutes(5);
            double totest;

            DeviceType devtype;
            // An unset Device setting counts as "Speed"; any other value selects HBKLVDT.
            if (PLSSettings.GetSetting<string>("Device", "Speed") == "Speed")
            {
                devtype = DeviceType.Speed;
            }
            else
            {
                devtype = DeviceType.HBKLVDT;
            }

            MeasurementType measurementType;

            // A speed device always maps to LID. Otherwise the unit decides: IN, MM or FEET give
            // LID, RPM or DEG_S give GAP, TQ gives UIM, and anything else gives FCW.
            if (devtype == DeviceType.Speed)
            {
                measurementType = MeasurementType.LID;
            }
            else if (convertedUnit == UnitsOfMeasurement_Legacy.IN || convertedUnit == UnitsOfMeasurement_Legacy.MM || convertedUnit == UnitsOfMeasurement_Legacy.FEET)
            {
                measurementType = MeasurementType.LID;
            }
            else if (convertedUnit == UnitsOfMeasurement_Legacy.RPM || convertedUnit == UnitsOfMeasurement_Legacy.DEG_S)
            {
                measurementType = MeasurementType.GAP;
            }
            else if (convertedUnit == UnitsOfMeasurement_Legacy.TQ)
            {
                measurementType = MeasurementType.UIM;
            }
            else
            {
                measurementType = MeasurementType.FCW;
            }

            UnitsOfMeasurement_Legacy unit;
            unit = GetUnitByModelLocationMode(CurrentModel, CurrentLocation.Door);

            // GAP converts angular speed using the door radius, LID converts linear speed, FCW
            // converts force, and UIM, the only remaining type, keeps the raw value.
            if (measurementType == MeasurementType.GAP)
                totest = Converter.ConvertAngularSpeedUnitsToBase(measurement, unit, model.GetDoorRadius(CurrentLocation));
            else if (measurementType == MeasurementType.LID)
                totest = Converter.ConvertLinearSpeedUnitsToBase(measurement, unit);
            else if (measurementType == MeasurementType.FCW)
            {
                totest = Converter.ConvertForceUnitsToBase(measurement, unit);
            }
            else
                totest = measurement;

            var firstDevice = PLSConnect.DevicesConnected.FirstOrDefault();
            // With no connected device, the tolerance is 0.
            double gapTolerance = firstDevice?.GapTolerance ?? 0d; //HACK
            // To Safeguard against people putting odd gap tolerances, we will define it as something that creates
            //Two warnings, one is above one below, therefore we have to use Floor rather than round to match the Measurement Class
            if (gapTolerance > 0)
            {
                // Example: a gap tolerance of 5 gives Floor(2.5) = 2, so a base value of 10 gets
                // lower 8 and, when closed, upper 12; an open measurement keeps upper at 0.
                double tolerance = Math.Floor(gapTolerance / 2);
                lowertol = totest - tolerance;
                if (closed)
                    uppertol = totest + tolerance;
            }
            else
            {
                lowertol = totest;
                if (closed)
                    uppertol = totest;
            }

            // The LED state is judged on the measurement in display units, before conversion.
            var ledState = IdentifyLEDState(CurrentLocation.Door, measurement, model);
            var location = new CalvoMex.EZAnything.Data.Models.Location(CurrentLocation);

            // The converted value is passed both as the measured value and as the reference value,
            // and firstDevice is null when no device is connected.
            Measurement meas = new Measurement(totest, lowertol, uppertol, totest, measurementType, firstDevice, location, ledState: ledState) { IsClosed = closed, Model = model };
            return meas;
        }
        #endregion
        #endregion
    }
}
