using System;
using System.Collections.Generic;
using Aladdin.HASP;
using CalvoMex.Data;
using CalvoMex.Debugging;
using CalvoMex.Utils;

namespace CalvoMex.DRM
{
    /// <summary>
    /// The licence key of this machine: the HASP dongle when one is attached, otherwise the
    /// software key (the device-id file and the licence file). It holds the key data read from the
    /// key, works out the key status from it, and writes the tracing record back to the key.
    /// </summary>
    public class EzKey
    {
        public enum EzKeyType
        {
            Default,
            Hardware,
            Software,
            LicGen
        }

        public enum EzKeyStatus
        {
            Unknown,
            Ok,
            EmptyKey,
            KeyMissing,
            DataCorrupt,
            InvalidLicense,
            Locked,
            Unregistered,
            TimeNearExpire,
            UseNearExpired,
            TimeExpired,
            UseExpired,
            TooManyInstances,
            // The names the line program (PLS) uses; the first four stand for statuses above
            // (MissingKey for the key with no licence, as it is without a dongle or licence file).
            OK = Ok,
            MissingKey = EmptyKey,
            Invalid = InvalidLicense,
            ToManyInstances = TooManyInstances,
            TrustedTime,
            GraceMode,
            NoConnection,
            NotFound,
            Expired,
            KeySecureMemoryCorrupt,
            KeyTimeMemoryCorrupt,
            KeyUserMemoryCorrupt,
            TimeOut
        }

        public enum LoginStatusType
        {
            LoggedIn,
            EmptyKey,
            BadData,
            KeyMissing,
            HaspDllBrokenOrMissing,
            Locked
        }

        public enum UpdateStatus
        {
            Ok,
            Success = Ok,
            BadV2C,
            WriteFailed
        }

        /// <summary>
        /// Undefined (NotChecked) until this running copy has tried to take a slot in the key.
        /// </summary>
        public enum InstancesNumberVerificationStatus
        {
            Undefined,
            NotChecked = Undefined,
            Checked,
            Failed
        }

        // Hidden values: the vendor code of the dongle (also the secret of every licence file) and
        // the header that starts the key data. They are not part of these sources and nothing
        // supplies them: without them the dongle login, every encryption and decryption and every
        // header check fail, so no licence file, request or key can be made or read.
        public static readonly string EzVendorcode = null;
        public static readonly string EzKeyHeader = null;

        public static readonly object AllKeysLock = new object();
        public static readonly object HardwareKeyLock = new object();
        public static readonly object SoftwareLicenseFileLock = new object();
        public static readonly object TracingInfoFileLock = new object();
        public static readonly object DeviceIdFileLock = new object();

        public EzKeyType KeyType;
        public int DeviceId;
        public EzKeyData KeyData;
        public LoginStatusType LoginStatus;
        public EzKeyStatus KeyStatus { get; private set; }
        /// <summary>
        /// Set once this key object has counted the application start in CurrentAppUsages.
        /// </summary>
        public bool AppUsesCounterIncreased { get; set; }

        #region Constructors

        /// <summary>
        /// Reads the key attached now and works out its status.
        /// </summary>
        public EzKey(bool drmIsStarted)
        {
            Read(ref drmIsStarted);
        }

        /// <summary>
        /// A key over the given data; the status is left Unknown.
        /// </summary>
        public EzKey(EzKeyType keyType, int deviceId, EzKeyData keyData)
        {
            KeyType = keyType;
            DeviceId = deviceId;
            KeyData = keyData;
        }

        public EzKey MakeCopy()
        {
            return new EzKey(KeyType, DeviceId, KeyData == null ? null : new EzKeyData(KeyData))
            {
                KeyStatus = KeyStatus,
                LoginStatus = LoginStatus,
                AppUsesCounterIncreased = AppUsesCounterIncreased
            };
        }

        #endregion

        #region Key fields

        public string DeviceId_string => DRM_Utils.Convert_Id_to_string(KeyType, DeviceId);
        public int Key_CustomerId => KeyData?.LicenseData.CustomerId ?? 0;
        public int Key_InstancesNumber => KeyData?.LicenseData.InstancesNumber ?? 0;
        public int Key_AppUsages => KeyData?.LicenseData.AppUsages ?? 0;
        public int Key_CurrentAppUsages => KeyData?.TracingInfo.CurrentAppUsages ?? 0;
        public int Key_DevicesNumber => KeyData?.LicenseData.DevicesNumber ?? 0;
        public string Key_FactorySettingsDeviceCode => KeyData?.LicenseData.FactorySettingsCode ?? "";
        public string Key_OrgName => KeyData?.LicenseData.OrgName ?? "";
        public string Key_UserName => KeyData?.LicenseData.UserName ?? "";
        public string Key_Email => KeyData?.LicenseData.Email ?? "";
        public DateTime Key_ExpirationDate => KeyData?.LicenseData.ExpirationDate ?? DateTime.MinValue;
        public string Key_ExpirationDate_string => Key_ExpirationDate.ToString(Settings.DateTimeFormat);
        public DateTime Key_LastKnownTime => KeyData?.TracingInfo.LastKnownTime ?? DateTime.MinValue;
        public Dictionary<Product, List<int>> Key_Licenses => KeyData?.LicenseData.Licenses;
        public string Key_Licenses_string => SeveralUtils.FormatLicenseInformation(Key_Licenses);
        public LicenseType Key_LicType => KeyData?.LicenseData.LicType ?? LicenseType.Default;
        public string Key_LicType_string => Key_LicType.ToString();

        #endregion

        #region Status

        public void SetEzKeyStatus(EzKeyStatus status)
        {
            KeyStatus = status;
        }

        /// <summary>
        /// Works out the status from the login and the licence terms. TooManyInstances and
        /// KeyMissing are the product checker's verdicts on this running copy and stay until it
        /// sets another status.
        /// </summary>
        public void UpdateKeyStatus()
        {
            if (KeyStatus == EzKeyStatus.TooManyInstances || KeyStatus == EzKeyStatus.KeyMissing)
            {
                return;
            }
            if (LoginStatus == LoginStatusType.Locked)
            {
                KeyStatus = EzKeyStatus.Locked;
            }
            else if (LoginStatus == LoginStatusType.BadData)
            {
                KeyStatus = EzKeyStatus.DataCorrupt;
            }
            else if (KeyData == null)
            {
                KeyStatus = EzKeyStatus.EmptyKey;
            }
            else if (Key_LicType == LicenseType.Time && DateTime.UtcNow.Date > Key_ExpirationDate.Date)
            {
                KeyStatus = EzKeyStatus.TimeExpired;
            }
            else if (Key_LicType == LicenseType.Time && DateTime.UtcNow.AddDays(Settings.WarningPeriod).Date > Key_ExpirationDate.Date)
            {
                KeyStatus = EzKeyStatus.TimeNearExpire;
            }
            else if (Key_LicType == LicenseType.Use && Key_CurrentAppUsages > Key_AppUsages)
            {
                KeyStatus = EzKeyStatus.UseExpired;
            }
            else if (Key_LicType == LicenseType.Use && Key_CurrentAppUsages + Settings.WarningUses > Key_AppUsages)
            {
                KeyStatus = EzKeyStatus.UseNearExpired;
            }
            else
            {
                KeyStatus = EzKeyStatus.Ok;
            }
        }

        #endregion

        #region Reading and writing

        private void Read(ref bool drmIsStarted)
        {
            EzKeyType keyType = EzKeyType.Default;
            ReadDataFromKey(ref keyType, out EzKeyData keyData, out int keyId, out LoginStatusType loginStatus, ref drmIsStarted);
            KeyType = keyType;
            DeviceId = keyId;
            KeyData = keyData;
            LoginStatus = loginStatus;
            UpdateKeyStatus();
        }

        /// <summary>
        /// Reads the dongle; without one, the software key of this machine: its device id, the
        /// licence file made for that id, and the tracing file.
        /// </summary>
        public static void ReadDataFromKey(ref EzKeyType keyType, out EzKeyData keyData, out int keyId, out LoginStatusType loginStatus, ref bool drmIsStarted)
        {
            if (ReadKeyDataFromHaspMemory(out keyData, out keyId, out loginStatus) == HaspStatus.StatusOk)
            {
                keyType = EzKeyType.Hardware;
            }
            else
            {
                keyType = EzKeyType.Software;
                try
                {
                    DRM_Utils.ReadDeviceIdFile(out loginStatus, out keyId);
                    keyData = EzKeyData.GetKeyData(DRM_Utils.GetKeyDataFromKey(keyId, DRM_Utils.ReadSoftwareLicenseFile()));
                    TracingInformation tracingInfo = keyData == null ? null : DRM_Utils.ReadTracingFile();
                    if (tracingInfo != null)
                    {
                        keyData.SetTracingInfo(tracingInfo);
                    }
                }
                catch (Exception ex)
                {
                    // A software key that can't be read holds no licence.
                    Logger.Log("Unable to read the software key", LogType.Error, ex);
                    keyData = null;
                }
            }
            drmIsStarted = true;
        }

        /// <summary>
        /// Logs in to the dongle and reads the key data from its memory (the key header followed
        /// by the key data as JSON). Returns the login status of the dongle.
        /// </summary>
        public static HaspStatus ReadKeyDataFromHaspMemory(out EzKeyData keyData, out int keyId, out LoginStatusType loginStatus)
        {
            keyData = null;
            keyId = 0;
            Hasp hasp = new Hasp();
            HaspStatus status;
            lock (HardwareKeyLock)
            {
                status = hasp.Login(EzVendorcode);
            }
            loginStatus = EzKeyManager.LoginStatusOf(status);
            if (status == HaspStatus.StatusOk)
            {
                keyData = EzKeyConverter.String2KeyData(DRM_Utils.ReadHaspMemory(ref hasp));
                hasp.Logout();
                if (keyData == null)
                {
                    loginStatus = LoginStatusType.BadData;
                }
                keyId = keyData?.LicenseData.KeyId ?? 0;
            }
            return status;
        }

        /// <summary>
        /// Stores the tracing record in the key data and writes it to the key.
        /// </summary>
        public void WriteToKey(TracingInformation _tracingInfo)
        {
            if (KeyData == null)
            {
                return;
            }
            KeyData.SetTracingInfo(_tracingInfo);
            WriteToKey(KeyData);
        }

        /// <summary>
        /// The dongle takes the whole key data; the software key keeps its licence file and takes
        /// the tracing record in its tracing file.
        /// </summary>
        public void WriteToKey(EzKeyData _keyData)
        {
            if (_keyData == null)
            {
                return;
            }
            KeyData = _keyData;
            if (KeyType == EzKeyType.Hardware)
            {
                DRM_Utils.WriteHaspMemory(null, EzKeyHeader + _keyData.ToString());
            }
            else if (KeyType == EzKeyType.Software)
            {
                DRM_Utils.WriteTracingFile(_keyData.TracingInfo);
            }
        }

        /// <summary>
        /// Writes an imported licence to this key and reads the key again. A licence is made for
        /// one key: one whose KeyId isn't this key's id is refused, like a missing one, and so is
        /// one that the key, read again, doesn't give back.
        /// </summary>
        public UpdateStatus ImportKeyData(EzKeyData _keyData)
        {
            if (_keyData == null || _keyData.LicenseData.KeyId != DeviceId)
            {
                return UpdateStatus.BadV2C;
            }
            bool written;
            if (KeyType == EzKeyType.Hardware)
            {
                written = DRM_Utils.WriteHaspMemory(null, EzKeyHeader + _keyData.ToString()) == HaspStatus.StatusOk;
            }
            else
            {
                written = DRM_Utils.WriteSoftwareLicense(DeviceId, _keyData);
            }
            if (!written)
            {
                return UpdateStatus.WriteFailed;
            }
            bool drmIsStarted = true;
            KeyStatus = EzKeyStatus.Unknown;
            Read(ref drmIsStarted);
            // The key read again decides, as at every start.
            return KeyData == null ? UpdateStatus.BadV2C : UpdateStatus.Ok;
        }

        #endregion

        #region Files and crypto

        public static string License_Directory()
        {
            return Settings.CalvoMexLicensePath;
        }

        public static string ID_Directory()
        {
            return Settings.CalvoMexKeyIdPath;
        }

        public static string Encrypt(string m, string key) => EzKeyManager.Encrypt(m, key);

        public static string Decrypt(string encryptedMessage, string key) => EzKeyManager.Decrypt(encryptedMessage, key);

        public static string[] DecryptAndSplit(string encryptedMessage, string key, string[] separator)
        {
            return Decrypt(encryptedMessage, key)?.Split(separator, StringSplitOptions.None);
        }

        public static bool HasValidHeader(string m) => EzKeyHeader != null && EzKeyManager.HasValidHeader(m);

        public static string StripHeader(string m) => EzKeyManager.StripHeader(m);

        /// <summary>
        /// The licence request: the key header and the key data, encrypted as one string.
        /// </summary>
        public static string ExportKeyData(EzKeyData _keyData)
        {
            return Encrypt(EzKeyHeader + _keyData.ToString(), EzVendorcode);
        }

        #endregion
    }
}
