/*
 * Tracks the license on an EzKey for one product, turns it into a list of enabled feature numbers,
 * and raises OnKeyChanged when that list or the instance-slot status changes. Each running app
 * claims a slot in the key's tracing lists: by AppStartTime in WorkingApps, or by device serial in
 * ConnectedDevices for EZAnything. When every slot is taken, a newcomer writes its id into the
 * matching waiting-line entry and waits. It takes the slot only if the owner has not written its
 * own id back. CheckKeyAtStart must run before StartContinuousCheck, whose loop re-reads the key,
 * follows key switches and defends the slot.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using CalvoMex.Data;
using CalvoMex.Debugging;
using CalvoMex.Utils;
using DevExpress.Xpf.Core;
using System.Windows;

namespace CalvoMex.DRM
{
    /// <summary>
    /// Every field is per instance except SerialNumbers, which is static and so shared by every
    /// ProductChecker in the process.
    /// </summary>
    public class ProductChecker
    {
        /// <summary>
        /// Selects which entry of the key's license dictionary GetProductFeatures reads. It also
        /// decides whether slots are claimed per app (any product but EZAnything) or per device
        /// serial (EZAnything).
        /// </summary>
        public Product MyProduct;
        /// <summary>
        /// Identifies this running app inside WorkingApps and WaitingLineApps and as the Key of
        /// device entries. It is the UTC time as a Windows file time taken at construction, unless
        /// a nonzero value is passed in, so copies built with the same value claim the same slot.
        /// </summary>
        public long AppStartTime { get; private set; }
        /// <summary>
        /// Passed by ref to EzKey.ReadDataFromKey on every polling pass, which may change it, and
        /// handed to each EzKey built here; it is still false when the constructor uses it.
        /// </summary>
        public bool DrmIsStarted;
        /// <summary>
        /// Read only by CheckProductLicense, where true skips the TooManyInstances check; set only
        /// through the four-argument constructor and not carried over by MakeCopy.
        /// </summary>
        private readonly bool keyBurnerMode;

        /// <summary>
        /// Raised with a null sender and the old and new feature lists; several members invoke it
        /// from worker tasks rather than the UI thread.
        /// </summary>
        public EventHandler<LicenseChangedEventArgs> OnKeyChanged;
        /// <summary>
        /// Continuation of the polling task started by StartContinuousCheck; it completes, after a
        /// log line, once the loop exits, so awaiting it after StopContinuousCheck waits for the
        /// current pass and its sleep.
        /// </summary>
        public Task CheckingTaskFinished;
        /// <summary>
        /// Continuation of the latest SaveInstanceInKey task; each call replaces it, so it tracks
        /// only the most recent registration attempt.
        /// </summary>
        public Task KeySavingingTaskFinished;
        /// <summary>
        /// Counts polling passes, including passes that found no key data.
        /// </summary>
        private int checkerIteration;

        /// <summary>
        /// Serials this process has registered in an EZAnything key: SaveSerialBeforeInit adds
        /// them, RemoveRecordFromKey removes them, and UpdateOwnKeyRecord uses them to defend the
        /// process's device slots.
        /// </summary>
        private static List<string> SerialNumbers = new List<string>();
        private EzKey.InstancesNumberVerificationStatus _instancesNumberStatus;

        private bool _productStatusChecked;
        /// <summary>
        /// Loop flag for the polling task: set true only by CheckKeyAtStart, cleared by
        /// StopContinuousCheck and the finalizer. If StartContinuousCheck is called without
        /// CheckKeyAtStart first, it finds the flag false and the loop body never runs.
        /// </summary>
        private bool _continueCheckingHasp;

        /// <summary>
        /// The key wrapper that every property and query reads. The second constructor and
        /// SaveSerialBeforeInit's re-read replace it whole, and the polling loop swaps its KeyData
        /// when the key type or id changes.
        /// </summary>
        private EzKey myKey { get; set; }

        private readonly bool debugMode;

        #region Public Properties

        /// <summary>
        /// Falls back to Default when there is no key object; most properties below dereference
        /// myKey without such a guard.
        /// </summary>
        public EzKey.EzKeyType KeyType
        {
            get
            {
                if (myKey == null)
                    return EzKey.EzKeyType.Default;
                return myKey.KeyType;
            }
        }

        /// <summary>
        /// Like KeyType, reports 0 instead of reading a missing key.
        /// </summary>
        public int DeviceId
        {
            get
            {
                if (myKey == null)
                    return 0;
                return myKey.DeviceId;
            }
        }

        /// <summary>
        /// This and the properties down to Key_ExpirationDate_string pass values straight through
        /// from myKey.
        /// </summary>
        public string DeviceId_string
        {
            get { return myKey.DeviceId_string; }
        }

        public int Key_CustomerId
        {
            get { return myKey.Key_CustomerId; }
        }
        
        public int Key_InstancesNumber
        {
            get { return myKey.Key_InstancesNumber; }
        }

        public int Key_AppUsages
        {
            get { return myKey.Key_AppUsages; }
        }
        public int Key_CurrentAppUsages
        {
            get { return myKey.Key_CurrentAppUsages; }
        }

        public int Key_DevicesNumber
        {
            get { return myKey.Key_DevicesNumber; }
        }

        public string Key_FactorySettingsDeviceCode
        {
            get { return myKey.Key_FactorySettingsDeviceCode; }
        }

        public string Key_OrgName
        {
            get { return myKey.Key_OrgName; }
        }

        public string Key_UserName
        {
            get { return myKey.Key_UserName; }
        }

        public string Key_Email
        {
            get { return myKey.Key_Email; }
        }

        public string Key_ExpirationDate_string
        {
            get { return myKey.Key_ExpirationDate_string; }
        }


        /// <summary>
        /// Whole days between the expiration date and the last time recorded in the key, both cut
        /// to midnight, so Round has nothing to drop. An expiration ten days after the recorded
        /// time gives "10", and an expired key gives a negative number. The count starts from the
        /// key's recorded time, not the current clock.
        /// </summary>
        public string Key_DaysLeft_string
        {
            get
            {
                return Math.Round((myKey.KeyData.LicenseData.ExpirationDate.Date - myKey.KeyData.TracingInfo.LastKnownTime.Date).TotalDays, 0).ToString();
            }
        }

        /// <summary>
        /// Allowed uses minus uses counted so far, e.g. 100 allowed and 93 counted gives "7". It
        /// turns negative once the count passes the limit.
        /// </summary>
        public string Key_RemainingUsages_string
        {
            get
            {
                return (myKey.KeyData.LicenseData.AppUsages - myKey.KeyData.TracingInfo.CurrentAppUsages).ToString();
            }
        }

        public Dictionary<Product, List<int>> Key_Licenses
        {
            get { return myKey.Key_Licenses; }
        }

        public string Key_Licenses_string
        {
            get { return myKey.Key_Licenses_string; }
        }

        public string Key_LicType_string
        {
            get { return myKey.Key_LicType_string; }
        }

        public LicenseType Key_LicType
        {
            get
            {
                return myKey.Key_LicType;
            }
        }

        /// <summary>
        /// Status of the wrapped key; GetProductFeatures and UpdateOwnKeyRecord treat only Ok,
        /// TimeNearExpire and UseNearExpired as usable.
        /// </summary>
        public EzKey.EzKeyStatus ProductStatus
        {
            get { return myKey.KeyStatus; }
        }

        public DateTime Key_ExpirationDate
        {
            get { return myKey.Key_ExpirationDate; }
        }

        public DateTime Key_LastKnownTime
        {
            get { return myKey.Key_LastKnownTime; }
        }

        /// <summary>
        /// Whether this app's slot is confirmed: Undefined while registration is pending or after a
        /// key switch, Checked once a slot is held, Failed when none could be taken.
        /// CheckProductLicense reports TooManyInstances only when this is not Undefined.
        /// </summary>
        public EzKey.InstancesNumberVerificationStatus InstancesNumberStatus
        {
            get { return _instancesNumberStatus; }
            set
            {
                // Assigning the current value does nothing; only a real change notifies.
                if (_instancesNumberStatus != value)
                {
                    _instancesNumberStatus = value;
                    // Reading EnabledFeatures here can itself load features and raise OnKeyChanged
                    // when the cache is empty.
                    var oldEnabledFeatures = EnabledFeatures;
                    
                    // On Failed the cache is emptied through the setter, which raises OnKeyChanged
                    // if features were present, and the invoke below raises it again, so listeners
                    // can see two events. Building the args reads EnabledFeatures, which reloads
                    // from the key because an empty cache is never kept.
                    if (_instancesNumberStatus == EzKey.InstancesNumberVerificationStatus.Failed)
                    {
                        EnabledFeatures = new List<int>();
                    }
                    // Raised for every status change, including to Undefined and Checked, not only
                    // for Failed.
                    OnKeyChanged?.Invoke(null, new LicenseChangedEventArgs(oldEnabledFeatures, EnabledFeatures));
                }
            }
        }

        /// <summary>
        /// Cache behind EnabledFeatures. An empty list counts as not loaded, so a product with no
        /// licensed features is re-queried from the key on every read.
        /// </summary>
        private List<int> enabledFeatures = new List<int>();
        public List<int> EnabledFeatures
        {
            get
            {
                // A read with an empty cache goes through the setter, so merely reading the
                // property can notify listeners.
                if (enabledFeatures.Count == 0)
                {
                    EnabledFeatures = GetProductFeatures();
                }
                return enabledFeatures;
            }

            set
            {
                // Lists that SeveralUtils.ScrambledEquals reports as equal are ignored, so
                // reassigning the same features raises nothing.
                if (!SeveralUtils.ScrambledEquals(value, enabledFeatures))
                {
                    // The event fires before the field is updated, so a handler that reads
                    // EnabledFeatures still sees the old list.
                    OnKeyChanged?.Invoke(null, new LicenseChangedEventArgs(enabledFeatures, value));
                    enabledFeatures = value;
                }
            }
        }
        /// <summary>
        /// Same lazy cache and notify-on-change scheme as EnabledFeatures, but always for the
        /// EZAnything entry of the license dictionary, whatever product this checker serves.
        /// </summary>
        private List<int> enabledEZAFeature = new List<int>();
        public List<int> EnabledEZAFeatures
        {
            get
            {
                if (enabledEZAFeature.Count == 0)
                {
                    EnabledEZAFeatures = GetEZAFeatures();
                }
                return enabledEZAFeature;
            }

            set
            {
                if (!SeveralUtils.ScrambledEquals(value, enabledEZAFeature))
                {
                    OnKeyChanged?.Invoke(null, new LicenseChangedEventArgs(enabledEZAFeature, value));
                    enabledEZAFeature = value;
                }
            }
        }
        #endregion

        #region Constructors & Destructors
        /// <summary>
        /// An _appStartTime of 0 means the current UTC time, as a file time, becomes this app's
        /// identity in the key.
        /// </summary>
        public ProductChecker(Product _product = Product.EZAnything, long _appStartTime = 0)
        {
            MyProduct = _product;
            myKey = new EzKey(DrmIsStarted);
            if (_appStartTime == 0)
            {
                AppStartTime = DateTime.UtcNow.ToFileTime();
            }
            else
            {
                AppStartTime = _appStartTime;
            }
        }

        /// <summary>
        /// Runs the first constructor and then replaces the key it built with _key; only this
        /// overload sets keyBurnerMode.
        /// </summary>
        public ProductChecker(Product _product, EzKey _key, long _appStartTime = 0, bool pKeyBurnerMode = false) : this(_product, _appStartTime)
        {
            myKey = _key;
            keyBurnerMode = pKeyBurnerMode;
        }

        /// <summary>
        /// Keeps the product, AppStartTime and a copy of the key, so the copy claims the same slot.
        /// keyBurnerMode, cached features, event subscribers and status fields start fresh.
        /// </summary>
        public ProductChecker MakeCopy()
        {
            return new ProductChecker(MyProduct, myKey.MakeCopy(), AppStartTime);
        }

        /// <summary>
        /// Builds a new EzKey from the type, device id and current KeyData without carrying over
        /// key status; returns null when there is no key.
        /// </summary>
        public EzKey KeyCopyWoStatus()
        {
            if (myKey == null)
            {
                return null; 
            }
            else
            {
                return new EzKey(KeyType, DeviceId, myKey.KeyData);
            }
        }

        /// <summary>
        /// If the object is finalized, the polling loop stops at its next flag check.
        /// </summary>
        ~ProductChecker()
        {
            _continueCheckingHasp = false;
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Loads new data into myKey and then recomputes features, so OnKeyChanged fires if the
        /// import changed them; the returned status comes straight from EzKey.ImportKeyData.
        /// </summary>
        public EzKey.UpdateStatus ImportKeyData( EzKeyData _keyData)
        {
            var oldEnabledFeatures = EnabledFeatures;
            var status = myKey.ImportKeyData(_keyData);
            EnabledFeatures = GetProductFeatures();
            var newEnabledFeatures = EnabledFeatures;
            return status;
        }

        /// <summary>
        /// Refreshes the key status, applies the expiry rules and the instance rule, and returns
        /// the resulting status. The first expiry rule that matches sets the status and returns, so
        /// a near-expiry key skips the instance check and the empty-feature check.
        /// </summary>
        public EzKey.EzKeyStatus CheckProductLicense()
        {
            // A missing key is returned as it is, without UpdateKeyStatus.
            if (myKey.KeyStatus == EzKey.EzKeyStatus.KeyMissing)
            {
                return myKey.KeyStatus;
            }
            myKey.UpdateKeyStatus();
            // Features are read before the checks below, so they reflect the status from
            // UpdateKeyStatus, not any status this method sets later.
            List<int> licenses = GetProductFeatures();
            if (Key_LicType == LicenseType.Time)
            {
                // Compared by UTC date only: a license that expires today is not yet expired.
                if ( DateTime.UtcNow.Date > myKey.KeyData.LicenseData.ExpirationDate.Date )
                {
                    myKey.SetEzKeyStatus(EzKey.EzKeyStatus.TimeExpired);
                    return myKey.KeyStatus;
                }
                // Near expiry means less than 30 days left. An expiration 20 days ahead is before
                // today plus 30, so TimeNearExpire; one exactly 30 or more days ahead passes.
                if (DateTime.UtcNow.AddDays(30).Date > myKey.KeyData.LicenseData.ExpirationDate.Date)
                {
                    myKey.SetEzKeyStatus(EzKey.EzKeyStatus.TimeNearExpire);
                    return myKey.KeyStatus;
                }
            }
            else if (Key_LicType == LicenseType.Use)
            {
                // Strictly greater: with AppUsages 100, a count of 100 is still allowed and 101 is
                // UseExpired.
                if (myKey.KeyData.TracingInfo.CurrentAppUsages > myKey.KeyData.LicenseData.AppUsages )
                {
                    myKey.SetEzKeyStatus(EzKey.EzKeyStatus.UseExpired);
                    return myKey.KeyStatus;
                }
                // The last ten uses are a warning band. With AppUsages 100, counts 91 to 100 give
                // UseNearExpired (91 + 10 = 101 > 100), while 90 gives exactly 100 and passes.
                if(myKey.KeyData.TracingInfo.CurrentAppUsages + 10 > myKey.KeyData.LicenseData.AppUsages)
                {
                    myKey.SetEzKeyStatus(EzKey.EzKeyStatus.UseNearExpired);
                    return myKey.KeyStatus;
                }
            }
            // Outside key-burner mode, an app of any product but EZAnything is marked
            // TooManyInstances when its registration has settled (status not Undefined) and its
            // AppStartTime is not in WorkingApps. EZAnything counts devices, not apps, so this
            // check does not apply to it.
            if (!keyBurnerMode)
            {
                if ((myKey.KeyStatus != EzKey.EzKeyStatus.KeyMissing) &&
                    (MyProduct != Product.EZAnything) &&
                    (InstancesNumberStatus != EzKey.InstancesNumberVerificationStatus.Undefined) &&
                    !myKey.KeyData.TracingInfo.WorkingApps.Contains(AppStartTime))
                {
                    myKey.SetEzKeyStatus(EzKey.EzKeyStatus.TooManyInstances);
                }
            }

            // An empty feature list returns EmptyKey without storing it on the key, so
            // ProductStatus can still show another status.
            if (licenses.Count == 0)
            {
                return EzKey.EzKeyStatus.EmptyKey;
            }
            else
            {
                return myKey.KeyStatus;
            }
        }

        /// <summary>
        /// Reads the features and retries once after Settings.ShorterRefreshRate if none came back,
        /// blocking the caller during the wait. When causeEvent is true it publishes them through
        /// the EnabledFeatures setter.
        /// </summary>
        public void CheckLicense( bool causeEvent = true)
        {
            List<int> tmpEnabledFeatures = GetProductFeatures();
            if(tmpEnabledFeatures.Count == 0)
            {
                Thread.Sleep(Settings.ShorterRefreshRate);
                tmpEnabledFeatures = GetProductFeatures();
            }

            if (causeEvent)
            {
                EnabledFeatures = tmpEnabledFeatures;
            }
        }

        /// <summary>
        /// Same single retry as CheckLicense but returns the list; with causeEvent false the cache
        /// and listeners are left alone.
        /// </summary>
        public List<int> GetLicenses(bool causeEvent = true)
        {
            List<int> licenses = GetProductFeatures();
            if (licenses.Count() == 0)
            {
                //// пробуем перечитать лицензии. Может быть, обновление ключа не успело завершиться...
                Thread.Sleep(Settings.ShorterRefreshRate);
                licenses = GetProductFeatures();
            }
            if (causeEvent)
            {
                EnabledFeatures = licenses;
            }
            return licenses;
        }

        /// <summary>
        /// Returns this product's feature numbers from the key. The list is empty when there is no
        /// key data, or when the key's last recorded time is more than Settings.DefaultTimeSpan
        /// ahead of the clock. It is also empty when the key status is anything but Ok,
        /// TimeNearExpire or UseNearExpired.
        /// </summary>
        public List<int> GetProductFeatures()
        {
            List<int> licenses = new List<int>();
            if (myKey.KeyData == null)
            {
                Console.WriteLine("Key is empty !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                Logger.Log("is empty !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!", LogType.Warning);
                return licenses;
            }
            // A recorded time beyond now plus the allowed span means the system clock is behind
            // what the key has seen, and features are withheld.
            if (myKey.KeyData.TracingInfo.LastKnownTime > (DateTime.UtcNow + Settings.DefaultTimeSpan))
            {
                Console.WriteLine($"System time error {myKey.KeyData.TracingInfo.LastKnownTime } > { DateTime.UtcNow} !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                Logger.Log($"System time error {myKey.KeyData.TracingInfo.LastKnownTime} > {DateTime.UtcNow} !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!", LogType.Warning);
                return licenses;
            }

            var allLicenses = myKey.KeyData.LicenseData.Licenses;
            if (allLicenses != null && allLicenses.ContainsKey(MyProduct))
            {
                licenses = allLicenses[MyProduct];
            }
            // Status is checked after the lookup: a usable key yields its stored list, and any
            // other status yields a new empty list whatever the key holds.
            if (ProductStatus != EzKey.EzKeyStatus.Ok && ProductStatus != EzKey.EzKeyStatus.TimeNearExpire && ProductStatus != EzKey.EzKeyStatus.UseNearExpired)
            {
                licenses = new List<int>(0);
            }
            return licenses;
        }

        /// <summary>
        /// Same as GetProductFeatures except that the product to look up is passed in; the clock
        /// and status checks still use this checker's key.
        /// </summary>
        public List<int> GetProductFeaturesFor(Product targetProduct)
        {
            List<int> licenses = new List<int>();
            if (myKey.KeyData == null)
            {
                Console.WriteLine("Key is empty !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                Logger.Log("is empty !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!", LogType.Warning);
                return licenses;
            }
            if (myKey.KeyData.TracingInfo.LastKnownTime > (DateTime.UtcNow + Settings.DefaultTimeSpan))
            {
                Console.WriteLine($"System time error {myKey.KeyData.TracingInfo.LastKnownTime } > { DateTime.UtcNow} !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                Logger.Log($"System time error {myKey.KeyData.TracingInfo.LastKnownTime} > {DateTime.UtcNow} !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!", LogType.Warning);
                return licenses;
            }

            var allLicenses = myKey.KeyData.LicenseData.Licenses;
            if (allLicenses != null && allLicenses.ContainsKey(targetProduct))
            {
                licenses = allLicenses[targetProduct];
            }
            if (ProductStatus != EzKey.EzKeyStatus.Ok && ProductStatus != EzKey.EzKeyStatus.TimeNearExpire && ProductStatus != EzKey.EzKeyStatus.UseNearExpired)
            {
                licenses = new List<int>(0);
            }
            return licenses;
        }

        /// <summary>
        /// Same checks as GetProductFeatures, fixed to the EZAnything entry; this is what
        /// EnabledEZAFeatures loads.
        /// </summary>
        public List<int> GetEZAFeatures()
        {
            List<int> licenses = new List<int>();
            if (myKey.KeyData == null)
            {
                Console.WriteLine("Key is empty !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                Logger.Log("is empty !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!", LogType.Warning);
                return licenses;
            }
            if (myKey.KeyData.TracingInfo.LastKnownTime > (DateTime.UtcNow + Settings.DefaultTimeSpan))
            {
                Console.WriteLine($"System time error {myKey.KeyData.TracingInfo.LastKnownTime } > { DateTime.UtcNow} !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                Logger.Log($"System time error {myKey.KeyData.TracingInfo.LastKnownTime} > {DateTime.UtcNow} !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!", LogType.Warning);
                return licenses;
            }

            var allLicenses = myKey.KeyData.LicenseData.Licenses;
            if (allLicenses != null && allLicenses.ContainsKey(Product.EZAnything))
            {
                licenses = allLicenses[Product.EZAnything];
            }
            if (ProductStatus != EzKey.EzKeyStatus.Ok && ProductStatus != EzKey.EzKeyStatus.TimeNearExpire && ProductStatus != EzKey.EzKeyStatus.UseNearExpired)
            {
                licenses = new List<int>(0);
            }
            return licenses;
        }

        /// <summary>
        /// Maps feature numbers to a channel limit, and the highest one present wins: [1, 2] gives
        /// 20, [3] gives int.MaxValue, and a list without 1, 2 or 3 gives 0.
        /// </summary>
        public int GetIOManagerChannelCount()
        {
            var licenses = GetProductFeatures();

            if (licenses.Contains(3))
            {
                return int.MaxValue;
            }
            else if (licenses.Contains(2))
            {
                return 20;
            }
            else if (licenses.Contains(1))
            {
                return 5;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Startup step that must come before StartContinuousCheck, because it arms the loop flag.
        /// It refreshes the status, marks a key with no features as EmptyKey, and starts background
        /// registration of this app for usable statuses. It returns the loop flag, which is true
        /// unless StopContinuousCheck or the finalizer ran in between.
        /// </summary>
        public bool CheckKeyAtStart()
        {
            _productStatusChecked = true;
            _continueCheckingHasp = true;

            myKey.UpdateKeyStatus();
            // On a fresh checker the cache is empty, so the getter reloads from the key. That
            // reload is empty for every status except Ok and the two near-expiry ones, so an
            // unusable key also reaches this branch.
            if (EnabledFeatures.Count == 0)
            {
                myKey.SetEzKeyStatus(EzKey.EzKeyStatus.EmptyKey);
            }
            switch (ProductStatus)
            {
                // EmptyKey neither closes the splash screen nor registers the app.
                case EzKey.EzKeyStatus.EmptyKey:
                    break;
                // Error statuses only close the DevExpress splash screen. They do so only when a
                // main window exists, a splash is showing, and the upper-cased text of the
                // application object contains SLAM.
                case EzKey.EzKeyStatus.KeyMissing:
                    if (Application.Current.MainWindow != null && DXSplashScreen.IsActive && Application.Current.ToString().ToUpper().Contains("SLAM"))
                    {
                        DXSplashScreen.Close();
                    }
                    break;
                case EzKey.EzKeyStatus.DataCorrupt:
                    if (Application.Current.MainWindow != null && DXSplashScreen.IsActive && Application.Current.ToString().ToUpper().Contains("SLAM"))
                    {
                        DXSplashScreen.Close();
                    }
                    break;
                case EzKey.EzKeyStatus.InvalidLicense:
                    if (Application.Current.MainWindow != null && DXSplashScreen.IsActive && Application.Current.ToString().ToUpper().Contains("SLAM"))
                    {
                        DXSplashScreen.Close();
                    }
                    break;
                case EzKey.EzKeyStatus.TimeExpired:
                    if (Application.Current.MainWindow != null && DXSplashScreen.IsActive && Application.Current.ToString().ToUpper().Contains("SLAM"))
                    {
                        DXSplashScreen.Close();
                    }
                    break;
                case EzKey.EzKeyStatus.UseExpired:
                    if (Application.Current.MainWindow != null && DXSplashScreen.IsActive && Application.Current.ToString().ToUpper().Contains("SLAM"))
                    {
                        DXSplashScreen.Close();
                    }
                    break;
                case EzKey.EzKeyStatus.TimeNearExpire:
                    if (Application.Current.MainWindow != null && DXSplashScreen.IsActive && Application.Current.ToString().ToUpper().Contains("SLAM"))
                    {
                        DXSplashScreen.Close();
                    }
                    // Near-expiry keys get a fresh LastKnownTime before registration, so the clock
                    // check in GetProductFeatures measures from now.
                    myKey.KeyData.TracingInfo.LastKnownTime = DateTime.UtcNow;
                    // SaveInstanceInKey returns at once; the slot is claimed on a worker task
                    // whose end KeySavingingTaskFinished tracks.
                    SaveInstanceInKey(myKey.KeyData.TracingInfo);
                    break;
                case EzKey.EzKeyStatus.UseNearExpired:
                    if (Application.Current.MainWindow != null && DXSplashScreen.IsActive && Application.Current.ToString().ToUpper().Contains("SLAM"))
                    {
                        DXSplashScreen.Close();
                    }
                    myKey.KeyData.TracingInfo.LastKnownTime = DateTime.UtcNow;
                    SaveInstanceInKey(myKey.KeyData.TracingInfo);
                    break;
                default:
                    // Every other status, Ok included, registers this app without touching
                    // LastKnownTime.
                    SaveInstanceInKey(myKey.KeyData.TracingInfo);
                    break;
            }
            Logger.Log("CheckKeyAtStart finished.", LogType.Info);
            return _continueCheckingHasp;
        }

        /// <summary>
        /// Claims a device slot for _serialNumber in an EZAnything key and returns whether it got
        /// one. For other products it only reports whether AppStartTime is already in WorkingApps.
        /// It runs on the caller's thread and can block for Settings.DoubleRefreshRate per
        /// contested slot.
        /// </summary>
        public bool SaveSerialBeforeInit(string _serialNumber)
        {
            bool result = false;
            if (string.IsNullOrEmpty(_serialNumber))
            {
                return result; ;
            }
            if (this.MyProduct != Product.EZAnything)
            {
                if (myKey.KeyData.TracingInfo.WorkingApps.Contains(AppStartTime))
                {
                    return true;
                }
                return false;
            }
            // Works on a copy of the tracing info; changes reach the key only through WriteToKey.
            var _tracingInfo = new TracingInformation(myKey.KeyData);
            // syncronize list size:
            if (_tracingInfo.ConnectedDevices.Count != _tracingInfo.WaitingLineDevices.Count)
            {
                _tracingInfo.ConnectedDevices.Clear();
                _tracingInfo.WaitingLineDevices.Clear();
            }

            //  нужно обеспечить очистку мусора:
            if (_tracingInfo.ConnectedDevices?.Count > 0)
            {
                _tracingInfo.ConnectedDevices.RemoveAll(
                    delegate (KeyValuePair<long, string> d)
                    {
                        return d.Value == "";
                    }
                   );
                _tracingInfo.ConnectedDevices.RemoveAll(
                    delegate (KeyValuePair<long, string> d)
                    {
                        return d.Value == _serialNumber;
                    }
                   );

            }
            if (_tracingInfo.WaitingLineDevices?.Count > 0)
            {
                _tracingInfo.WaitingLineDevices.RemoveAll(
                    delegate (KeyValuePair<long, string> d)
                    {
                        return d.Value == "";
                    }
                    );
                _tracingInfo.WaitingLineDevices.RemoveAll(
                    delegate (KeyValuePair<long, string> d)
                    {
                        return d.Value == _serialNumber;
                    }
                    );
            }
            
            // Free capacity: with DevicesNumber 3 and two devices listed, this serial is appended
            // to both lists at index 2 and written at once.
            if (_tracingInfo.ConnectedDevices.Count < myKey.KeyData.LicenseData.DevicesNumber)
            {
                // Просто записываем себя как прибор, использующий метрологическую программу
                _tracingInfo.ConnectedDevices.Add(new KeyValuePair<long, string>(AppStartTime, _serialNumber));
                _tracingInfo.WaitingLineDevices.Add(new KeyValuePair<long, string>(AppStartTime, _serialNumber));
                myKey.WriteToKey(_tracingInfo);
                result = true;
            }
            else
            {
                // Нужно дожидаться освобождения одного из мест для прибора
                long removeApp = 0;
                // No free capacity, so the loop bids for each occupied slot in turn. It writes
                // this serial into the slot's waiting entry, waits, and re-reads the key. A
                // running owner's UpdateOwnKeyRecord puts its own serial back during the wait, so
                // finding our serial still there means the slot can be taken.
                for (int i = 0; i < _tracingInfo.ConnectedDevices.Count; i++)
                {
                    // помещаем себя в очередь для соответствующей позиции
                    _tracingInfo.WaitingLineDevices[i] = new KeyValuePair<long, string>(AppStartTime , _serialNumber);
                    myKey.WriteToKey(_tracingInfo);
                    Thread.Sleep(Settings.DoubleRefreshRate);
                    //now we need to reread key again to make sure that we were blocked - for other instances are able to overwrite this one 
                    myKey = new EzKey(DrmIsStarted);
                    _tracingInfo = new TracingInformation(myKey.KeyData);
                    // проверяем себя:
                    if (_tracingInfo.WaitingLineDevices[i].Value == _serialNumber)
                    {
                        // занятую ранее позицию занимаем для себя, а неответившее приложение пишем как удаляемое:
                        removeApp = _tracingInfo.ConnectedDevices[i].Key;
                        _tracingInfo.ConnectedDevices[i] = new KeyValuePair<long, string>(AppStartTime, _serialNumber);
                        Console.WriteLine("An app '" + removeApp.ToString() + "' has been deleted from the key and this one '" + AppStartTime.ToString() + "' is set there.");
                        Logger.Log("An app " + removeApp.ToString() + " has been deleted from the key and this one " + AppStartTime.ToString() + " is saved there.", LogType.Info);
                        break;
                    }
                }

                // removeApp stays 0 when every owner defended its slot; then nothing more is
                // written and the bid fails.
                if (removeApp != 0)
                {
                    // Removes every entry of the displaced app from both lists; the slot just
                    // taken now carries AppStartTime, so it stays.
                    _tracingInfo.ConnectedDevices.RemoveAll(
                        delegate (KeyValuePair<long, string> d)
                        {
                            return d.Key == removeApp;
                        });
                    _tracingInfo.WaitingLineDevices.RemoveAll(
                        delegate (KeyValuePair<long, string> d)
                        {
                            return d.Key == removeApp;
                        });
                    myKey.WriteToKey(_tracingInfo);
                    _tracingInfo = new TracingInformation(myKey.KeyData);
                    result = true;
                }
            }

            // A failed bid marks the key TooManyInstances; a success records the serial in the
            // static list that UpdateOwnKeyRecord defends.
            if (!result)
            {
                myKey.SetEzKeyStatus( EzKey.EzKeyStatus.TooManyInstances);
            }
            else
            {
                Logger.Log("New device " + _serialNumber + " has been set into the key.", LogType.Info);
                SerialNumbers.Add(_serialNumber);
            }
            return result;
        }

        /// <summary>
        /// Starts the background polling loop and returns at once. The loop ends only when
        /// _continueCheckingHasp turns false, so CheckKeyAtStart must have set the flag first.
        /// </summary>
        public void StartContinuousCheck()
        {
            int myKeyAppUsages = 0;
            if (myKey.KeyData != null)
            {
                myKeyAppUsages = myKey.KeyData.LicenseData.AppUsages;
            }
            EzKeyData tmpKeyData = null;
            if (myKey.KeyData != null)
            {
                tmpKeyData = new EzKeyData(myKey.KeyData);
            }
            // Captured by the task and advanced after each notification, so each event reports the
            // change since the one before.
            var oldEnabledFeatures = EnabledFeatures;

            var continuousCheckingTask = Task.Run(() =>
            {
                EzKey.EzKeyType myKeyType = EzKey.EzKeyType.Default;
                EzKey.EzKeyType newKeyType = myKey.KeyType;
                while (_continueCheckingHasp)
                {
                    // Each pass, sleep included, runs while holding the static EzKey.AllKeysLock,
                    // which serializes key access with other code that takes the same lock.
                    lock (EzKey.AllKeysLock)
                    {
                        newKeyType = EzKey.EzKeyType.Default;
                        tmpKeyData = null;
                        int newKeyId;
                int myKeyInstancesNumber = myKey?.KeyData?.LicenseData?.InstancesNumber ?? 0;

                        // Reads whichever key is present now into newKeyType, tmpKeyData and
                        // newKeyId, and may update DrmIsStarted; login status and key status are
                        // refreshed from it before any comparison.
                        EzKey.ReadDataFromKey(ref newKeyType, out tmpKeyData, out newKeyId, out EzKey.LoginStatusType newKeyLoginStatus, ref DrmIsStarted);
                        myKey.LoginStatus = newKeyLoginStatus;
                        myKey.UpdateKeyStatus();
                        // When neither the fresh read nor the held key has data, features are
                        // cleared and listeners notified on every pass until data appears.
                        if (tmpKeyData == null && myKey.KeyData == null)
                        {
                            myKey.KeyType = newKeyType;
                            myKey.DeviceId = 0;
                            EnabledFeatures = new List<int>();
                            OnKeyChanged?.Invoke(null, new LicenseChangedEventArgs(oldEnabledFeatures, EnabledFeatures));
                            checkerIteration++;
                            Thread.Sleep(Settings.RefreshRate);
                            // The continue skips everything below, so the status and slot checks
                            // run only when some key data exists.
                            continue;
                        }
                        // если мы перескочили с "железного" ключа на программный: myKeyType указывает, с какого типа ключа мы перескочили;
                        // если ключа нет: myKeyType == EzKey.EzKeyType.Default
                        // если ключ программный: myKeyType == EzKey.EzKeyType.Software
                        // если ключ "железный": myKeyType == EzKey.EzKeyType.Hardware

                        // переходы:
                        //     hw -> sw		+
                        //     sw -> hw     +
                        //     df -> sw     +
                        //     df -> hw		+
                        // ещё пары ( типы ):
                        //     df -> df (sw -> sw)      +
                        //     sw -> sw		            +
                        //     hw -> hw		            +
                        if (myKey.KeyType == EzKey.EzKeyType.Hardware && myKeyType == EzKey.EzKeyType.Default && newKeyType == EzKey.EzKeyType.Software)
                        {
                            // Hardware key replaced by a software one. The switch runs on the UI
                            // thread through Dispatcher.Invoke, which blocks this task until it
                            // finishes.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                myKeyType = EzKey.EzKeyType.Default;
                                myKey.KeyType = EzKey.EzKeyType.Software;
                                // Status goes back to Undefined first, so CheckProductLicense does
                                // not report TooManyInstances while the new registration is
                                // pending.
                                InstancesNumberStatus = EzKey.InstancesNumberVerificationStatus.Undefined;
                                if (tmpKeyData != null)
                                {
                                    tmpKeyData.TracingInfo.LastKnownTime = DateTime.UtcNow;
                                    myKey.DeviceId = tmpKeyData.LicenseData.KeyId;
                                    myKey.KeyData = tmpKeyData;
                                    // A working list longer than the allowed count is emptied
                                    // together with its waiting list: InstancesNumber 3 and five
                                    // recorded apps leave both lists empty before this app
                                    // registers.
                                    if (tmpKeyData.TracingInfo.WorkingApps.Count > tmpKeyData.LicenseData.InstancesNumber)
                                    {
                                        tmpKeyData.TracingInfo.WorkingApps.Clear();
                                        tmpKeyData.TracingInfo.WaitingLineApps.Clear();
                                    }
                                    // Registers only when this app is not listed yet; if it is
                                    // listed, the slot is confirmed without a write.
                                    if (!tmpKeyData.TracingInfo.WorkingApps.Contains(AppStartTime))
                                    {
                                        SaveInstanceInKey(tmpKeyData.TracingInfo);
                                    }
                                    else
                                    {
                                        InstancesNumberStatus = EzKey.InstancesNumberVerificationStatus.Checked;
                                    }
                                }
                            else
                            {
                                    // With no data read, myKey receives a new default EzKeyData.
                                    myKey.KeyData = new EzKeyData();
                            }
                            EnabledFeatures = GetProductFeatures();
                            OnKeyChanged?.Invoke(null, new LicenseChangedEventArgs(oldEnabledFeatures, EnabledFeatures));
                            oldEnabledFeatures = EnabledFeatures;
                            });
                        }
                        else if (myKey.KeyType == EzKey.EzKeyType.Hardware && newKeyType == EzKey.EzKeyType.Hardware && newKeyId != myKey.KeyData.LicenseData.KeyId)
                        {
                            // Another hardware key with a different id: its data is adopted on the
                            // UI thread and this app registers in it, as in the software case but
                            // without the null check on tmpKeyData.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                InstancesNumberStatus = EzKey.InstancesNumberVerificationStatus.Undefined;
                                myKeyType = EzKey.EzKeyType.Default;
                                tmpKeyData.TracingInfo.LastKnownTime = DateTime.UtcNow;
                                myKey.KeyType = EzKey.EzKeyType.Hardware;
                                myKey.DeviceId = tmpKeyData.LicenseData.KeyId;
                                myKey.KeyData = tmpKeyData;
                                if (tmpKeyData.TracingInfo.WorkingApps.Count > tmpKeyData.LicenseData.InstancesNumber)
                                {
                                    tmpKeyData.TracingInfo.WorkingApps.Clear();
                                    tmpKeyData.TracingInfo.WaitingLineApps.Clear();
                                }
                                if (!tmpKeyData.TracingInfo.WorkingApps.Contains(AppStartTime))
                                {
                                    SaveInstanceInKey(tmpKeyData.TracingInfo);
                                }
                                else
                                {
                                    InstancesNumberStatus = EzKey.InstancesNumberVerificationStatus.Checked;
                                }
                                EnabledFeatures = GetProductFeatures();
                                OnKeyChanged?.Invoke(null, new LicenseChangedEventArgs(oldEnabledFeatures, EnabledFeatures));
                                oldEnabledFeatures = EnabledFeatures;
                            });
                        }
                        else if (myKey.KeyType == EzKey.EzKeyType.Software && myKeyType == EzKey.EzKeyType.Default && newKeyType == EzKey.EzKeyType.Hardware)
                        {
                            // Software key replaced by a hardware one, handled on the UI thread.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                InstancesNumberStatus = EzKey.InstancesNumberVerificationStatus.Undefined;
                                myKeyType = EzKey.EzKeyType.Default;
                                // Runs while myKey still holds the software key data, so this
                                // app's entry is removed from the software key before the hardware
                                // data is adopted.
                                RemoveRecordFromKey();
                                tmpKeyData.TracingInfo.LastKnownTime = DateTime.UtcNow;
                                myKey.KeyType = EzKey.EzKeyType.Hardware;
                                myKey.DeviceId = tmpKeyData.LicenseData.KeyId;
                                myKey.KeyData = tmpKeyData;
                                if (tmpKeyData.TracingInfo.WorkingApps.Count > tmpKeyData.LicenseData.InstancesNumber)
                                {
                                    tmpKeyData.TracingInfo.WorkingApps.Clear();
                                    tmpKeyData.TracingInfo.WaitingLineApps.Clear();
                                }
                                if (!tmpKeyData.TracingInfo.WorkingApps.Contains(AppStartTime))
                                {
                                    SaveInstanceInKey(tmpKeyData.TracingInfo);
                                }
                                else
                                {
                                    InstancesNumberStatus = EzKey.InstancesNumberVerificationStatus.Checked;
                                }
                                EnabledFeatures = GetProductFeatures();
                                OnKeyChanged?.Invoke(null, new LicenseChangedEventArgs(oldEnabledFeatures, EnabledFeatures));
                                oldEnabledFeatures = EnabledFeatures;
                            });
                        }
                        else if (myKey.KeyType == EzKey.EzKeyType.Hardware && myKeyType == EzKey.EzKeyType.Software && newKeyType == EzKey.EzKeyType.Software)
                        {
                            myKeyType = EzKey.EzKeyType.Default;
                            myKey.KeyType = EzKey.EzKeyType.Software;
                            myKey.DeviceId = tmpKeyData.LicenseData.KeyId;
                        }
                        // Catches status changes that no key switch caused and republishes
                        // features only when the status actually changed.
                        EzKey.EzKeyStatus oldKeyStatus = myKey.KeyStatus;
                        myKey.UpdateKeyStatus();
                        if (oldKeyStatus != myKey.KeyStatus)
                        {
                            EnabledFeatures = GetProductFeatures();
                            OnKeyChanged?.Invoke(null, new LicenseChangedEventArgs(oldEnabledFeatures, EnabledFeatures));
                            oldEnabledFeatures = EnabledFeatures;
                        }
                        if (myKey.KeyStatus == EzKey.EzKeyStatus.TooManyInstances)
                        {
                            // On TooManyInstances the licenses are stripped from the held key
                            // data, so feature queries for every product come back empty from then
                            // on.
                            myKey.KeyData.RemoveAllLicenses();
                            EnabledFeatures = GetProductFeatures();
                            OnKeyChanged?.Invoke(null, new LicenseChangedEventArgs(oldEnabledFeatures, EnabledFeatures));
                            oldEnabledFeatures = EnabledFeatures;
                            myKeyInstancesNumber = tmpKeyData.LicenseData.InstancesNumber;
                        }
                        if (InstancesNumberStatus == EzKey.InstancesNumberVerificationStatus.Checked)
                        {
                            // Once the slot is confirmed, the tracing info from this read replaces
                            // the held copy only if its LastKnownTime is not older, so the held
                            // time never moves back; UpdateOwnKeyRecord then defends the slot.
                            if (tmpKeyData != null && tmpKeyData.TracingInfo.LastKnownTime >= myKey.KeyData.TracingInfo.LastKnownTime) 
                            {
                                myKey.KeyData.SetTracingInfo(tmpKeyData.TracingInfo);
                            }
                            UpdateOwnKeyRecord();
                        }
                        
                        checkerIteration++;
                        // Settings.RefreshRate sets the polling interval; a StopContinuousCheck
                        // call takes effect only after this sleep and the next flag check.
                        Thread.Sleep(Settings.RefreshRate);
                    }
                }
            });
            CheckingTaskFinished = continuousCheckingTask
                .ContinueWith((t) =>
                {
                    Logger.Log("continuousCheckingTask finished.", LogType.Info);
                });
        }
        /// <summary>
        /// Only clears the flag; the loop exits at the start of its next pass, and
        /// CheckingTaskFinished completes when it has.
        /// </summary>
        public void StopContinuousCheck()
        {
            _continueCheckingHasp = false;
        }

        /// <summary>
        /// Claims a WorkingApps slot for this app on a worker task, for every product except
        /// EZAnything, which registers devices through SaveSerialBeforeInit. The outcome arrives
        /// through InstancesNumberStatus, set to Checked or Failed on the worker thread.
        /// </summary>
        private void SaveInstanceInKey(TracingInformation _tracingInfo)
        {
            var keySavingingTask = Task.Run(() =>
            {
                if (MyProduct != Product.EZAnything)
                {
                    Logger.Log(" The app " + AppStartTime + " has started to check the key.", LogType.Info);
                    // WorkingApps and WaitingLineApps are parallel by index. Unequal lengths reset
                    // both lists, stamp the time and count one app use, at most once per key
                    // object because of AppUsesCounterIncreased.
                    if (_tracingInfo.WorkingApps.Count != _tracingInfo.WaitingLineApps.Count)
                    {
                        _tracingInfo.WorkingApps.Clear();
                        _tracingInfo.WaitingLineApps.Clear();
                        _tracingInfo.LastKnownTime = DateTime.UtcNow;
                        if (!myKey.AppUsesCounterIncreased)
                        {
                            _tracingInfo.CurrentAppUsages++;
                            myKey.AppUsesCounterIncreased = true;
                            Console.WriteLine("Current AppUsages is increased");
                            Logger.Log("Current AppUsages is increased", LogType.Info);
                        }
                    }
                    // The bid works on a copy, so the held key data changes only through
                    // WriteToKey or a later re-read.
                    var tracingInfo = new TracingInformation(_tracingInfo);
                    // An InstancesNumber of 0 always appends. Otherwise a slot is free when fewer
                    // apps are listed than allowed, e.g. 2 listed with 3 allowed.
                    if (tracingInfo.WorkingApps.Count < myKey.KeyData.LicenseData.InstancesNumber || myKey.KeyData.LicenseData.InstancesNumber == 0)
                    {
                        tracingInfo.WorkingApps.Add(AppStartTime);
                        tracingInfo.WaitingLineApps.Add(AppStartTime);
                        myKey.WriteToKey(tracingInfo);
                        InstancesNumberStatus = EzKey.InstancesNumberVerificationStatus.Checked;
                        Logger.Log("The app " + AppStartTime.ToString() + " has been saved in the key.", LogType.Info);
                    }
                    else
                    {
                        // Entries beyond the allowed count are never contested: 4 listed apps with
                        // InstancesNumber 3 bid only for indexes 0 to 2.
                        int count = Math.Min(tracingInfo.WorkingApps.Count, myKey.KeyData.LicenseData.InstancesNumber);
                        for (int i = 0; i < count; i++)
                        {
                            Logger.Log("Trying to use slot " + i + " containing an app " + tracingInfo.WaitingLineApps[i].ToString() + ".", LogType.Info);
                            // Writes this app into the waiting entry for slot i; an owner that is
                            // still running puts its own id back through UpdateOwnKeyRecord during
                            // the wait.
                            tracingInfo.WaitingLineApps[i] = AppStartTime;
                            myKey.WriteToKey(tracingInfo);
                            //now we need to reread key again to make sure that we were blocked - for other instances are able to overwrite this one 
                            Thread.Sleep(Settings.DoubleRefreshRate);
                            if (this.KeyType == EzKey.EzKeyType.Hardware)
                            {
                                int KeyId;
                                EzKey.LoginStatusType loginStatus;
                                // Hardware keys are re-read from HASP memory, with one retry on a
                                // non-OK status. If both reads fail, tracingInfo remains the copy
                                // just written, which still names this app for slot i.
                                var haspLapRetV = EzKey.ReadKeyDataFromHaspMemory(out EzKeyData keyData, out KeyId, out loginStatus);
                                if (haspLapRetV != Aladdin.HASP.HaspStatus.HASP_STATUS_OK)
                                {
                                    haspLapRetV = EzKey.ReadKeyDataFromHaspMemory(out keyData, out KeyId, out loginStatus);
                                }
                                myKey.LoginStatus = loginStatus;
                                if (haspLapRetV == Aladdin.HASP.HaspStatus.HASP_STATUS_OK)
                                {
                                    tracingInfo = new TracingInformation(keyData.TracingInfo);
                                    tracingInfo.LastKnownTime = DateTime.UtcNow;
                                    // A successful re-read also counts this app's use, once per
                                    // key object.
                                    if (!myKey.AppUsesCounterIncreased)
                                    {
                                        tracingInfo.CurrentAppUsages++;
                                        myKey.AppUsesCounterIncreased = true;
                                    }
                                }
                            }
                            else if (this.KeyType == EzKey.EzKeyType.Software)
                            {
                                // Software keys are re-read from the tracing file through
                                // DRM_Utils.
                                tracingInfo = DRM_Utils.ReadTracingFile();
                            }
                            // Our id is still there after the wait, so the owner did not answer:
                            // its working entry is overwritten, and the bid stops at the first
                            // slot won.
                            if (tracingInfo.WaitingLineApps[i] == AppStartTime)
                            {
                                Logger.Log("An app " + tracingInfo.WorkingApps[i].ToString() + " has been deleted from the key and this one " + AppStartTime.ToString() + " is saved there.", LogType.Info);
                                tracingInfo.WorkingApps[i] = AppStartTime;
                                myKey.WriteToKey(tracingInfo);
                                InstancesNumberStatus = EzKey.InstancesNumberVerificationStatus.Checked;
                                break;
                            }
                            else
                            {
                                string msg = "The app " + tracingInfo.WaitingLineApps[i].ToString() + " has taken its slot back.";
                                Logger.Log(msg, LogType.Info);
                            }
                        }
                        // No slot won: the status becomes Failed, whose setter clears the cached
                        // features. The key is marked TooManyInstances, and features are
                        // recomputed and announced.
                        if ( InstancesNumberStatus != EzKey.InstancesNumberVerificationStatus.Checked)
                        {
                            InstancesNumberStatus = EzKey.InstancesNumberVerificationStatus.Failed;
                            myKey.SetEzKeyStatus(EzKey.EzKeyStatus.TooManyInstances);
                            var oldEnabledFeatures = EnabledFeatures;
                            EnabledFeatures = GetProductFeatures();
                            OnKeyChanged?.Invoke(null, new LicenseChangedEventArgs(oldEnabledFeatures, EnabledFeatures));
                            oldEnabledFeatures = EnabledFeatures;
                        }
                    }
                }
            });
            KeySavingingTaskFinished = keySavingingTask
                .ContinueWith((t) =>
                {
                    Logger.Log("keySavingingTask finished.", LogType.Info);
                });
        }

        /// <summary>
        /// Removes this process's entries from the held key data and writes the whole KeyData back.
        /// For EZAnything it drops _serialNumber from the static list and from both device lists;
        /// for other products it drops AppStartTime from both app lists. Blank entries (empty
        /// serial, app id 0) are purged in both cases.
        /// </summary>
        public void RemoveRecordFromKey(string _serialNumber = "")
        {
            // With the default empty _serialNumber, only blank device entries are removed.
            if (MyProduct == Product.EZAnything)
            {
                SerialNumbers.Remove(_serialNumber);

                if (myKey.KeyData.TracingInfo.ConnectedDevices?.Count > 0)
                {
                    myKey.KeyData.TracingInfo.ConnectedDevices.RemoveAll(
                        delegate (KeyValuePair<long, string> d)
                        {
                            return d.Value == "";
                        });
                    myKey.KeyData.TracingInfo.ConnectedDevices.RemoveAll(
                    delegate (KeyValuePair<long, string> d)
                    {
                        return d.Value == _serialNumber;
                    });
                    Logger.Log("The device " + _serialNumber + " is removed from the key.", LogType.Info);
                }
                if (myKey.KeyData.TracingInfo.WaitingLineDevices?.Count > 0)
                {
                    myKey.KeyData.TracingInfo.WaitingLineDevices.RemoveAll(
                        delegate (KeyValuePair<long, string> d)
                        {
                            return d.Value == "";
                        });
                    myKey.KeyData.TracingInfo.WaitingLineDevices.RemoveAll(
                    delegate (KeyValuePair<long, string> d)
                    {
                        return d.Value == _serialNumber;
                    });
                }
            }
            else if (myKey.KeyData != null)
            {
                if (myKey.KeyData.TracingInfo.WorkingApps?.Count > 0)
                {
                    myKey.KeyData.TracingInfo.WorkingApps.RemoveAll(
                    delegate (long app)
                    {
                        return app == 0;
                    });
                    myKey.KeyData.TracingInfo.WorkingApps.RemoveAll(
                    delegate (long app)
                    {
                        return app == AppStartTime;
                    });
                    Logger.Log("The app " + AppStartTime.ToString() + " is removed from the key.", LogType.Info);
                }
                if (myKey.KeyData.TracingInfo.WaitingLineApps?.Count > 0)
                {
                    myKey.KeyData.TracingInfo.WaitingLineApps.RemoveAll(
                        delegate (long app)
                        {
                            return app == 0;
                        });
                    myKey.KeyData.TracingInfo.WaitingLineApps.RemoveAll(
                        delegate (long app)
                        {
                            return app == AppStartTime;
                        });
                }
            }
            // Writes the entire KeyData, whereas the other writes in this class pass a
            // TracingInformation.
            myKey.WriteToKey(myKey.KeyData);
        }

        /// <summary>
        /// Called on each polling pass once the slot is confirmed. It puts this app's id, or this
        /// process's device serials, back into any waiting entry another bidder wrote. It returns
        /// true exactly when it wrote the key.
        /// </summary>
        public bool UpdateOwnKeyRecord()
        {
            bool result = false;
            // Unusable statuses leave the key untouched and return false.
            if (myKey.KeyStatus != EzKey.EzKeyStatus.Ok && myKey.KeyStatus != EzKey.EzKeyStatus.TimeNearExpire && myKey.KeyStatus != EzKey.EzKeyStatus.UseNearExpired)
            {
                Logger.Log(myKey.KeyStatus.ToString() + "!= EzKeyStatus.Ok !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!", LogType.Warning);
                return result;
            }

            TracingInformation tracingInfo = new TracingInformation(myKey.KeyData.TracingInfo);
            // The stamp is on the copy and reaches the key only if a write happens below.
            tracingInfo.LastKnownTime = DateTime.UtcNow;
            if (MyProduct == Product.EZAnything)
            {
                // Checks every serial this process registered against every device slot.
                for (int j = 0; j < SerialNumbers.Count; j++)
                {
                    for (int i = 0; i < tracingInfo.ConnectedDevices.Count; i++)
                    {
                        // Pads the waiting list to the device list's length with blank entries and
                        // forces a write, so the parallel lists line up again.
                        if (tracingInfo.WaitingLineDevices.Count <= i)
                        {
                            tracingInfo.WaitingLineDevices.Add(new KeyValuePair<long, string>(0, ""));
                            result = true;
                        }
                        if (tracingInfo.ConnectedDevices[i].Value == SerialNumbers[j])
                        {
                            // Another device has bid for our slot; putting our serial back makes
                            // that bidder, on its re-read, find its serial gone and give up.
                            if (tracingInfo.WaitingLineDevices[i].Value != SerialNumbers[j])
                            {
                                Logger.Log("An device " + tracingInfo.WaitingLineDevices[i].Value + " has tried to take our place in the key.", LogType.Info);
                                tracingInfo.WaitingLineDevices[i] = new KeyValuePair<long, string>(AppStartTime, SerialNumbers[j]);
                                result = true;
                            }
                        }
                    }
                }
            }
            else
            {
                bool isFound = false;
                // Only the first InstancesNumber working entries count as slots.
                int count = Math.Min(tracingInfo.WorkingApps.Count, myKey.KeyData.LicenseData.InstancesNumber);
                for (int i = 0; i < count; i++)
                {
                    if (tracingInfo.WorkingApps[i] == AppStartTime)
                    {
                        isFound = true;
                        // Another app has bid for our slot; writing our id back defeats that bid.
                        if (tracingInfo.WaitingLineApps[i] != AppStartTime)
                        {
                            Logger.Log("An app " + tracingInfo.WaitingLineApps[i].ToString() + " has tried to take our place in the key.", LogType.Info);
                            tracingInfo.WaitingLineApps[i] = AppStartTime;
                            result = true;
                        }
                        break;
                    }
                }
                // This app is in none of the counted slots, so the key is marked KeyMissing, the
                // SLAM splash screen is closed, and features are recomputed and announced.
                if (!isFound)
                {
                    Logger.Log("The app " + AppStartTime.ToString() + " hasn't find it's record in the key and should stop working.", LogType.Info);
                    myKey.SetEzKeyStatus(EzKey.EzKeyStatus.KeyMissing);

                    if (DXSplashScreen.IsActive && Application.Current.ToString().ToUpper().Contains("SLAM"))
                    {
                        DXSplashScreen.Close();
                    }
                    var oldEnabledFeatures = EnabledFeatures;
                    EnabledFeatures = GetProductFeatures();
                    OnKeyChanged?.Invoke(null, new LicenseChangedEventArgs(oldEnabledFeatures, EnabledFeatures));
                    oldEnabledFeatures = EnabledFeatures;
                }
            }
            // result is true only after a reclaim or padding, so a pass with nothing contested
            // writes nothing.
            if (result)
            {
                myKey.WriteToKey(tracingInfo);
            }
            return result;
        }
        #endregion
    }
}
