/*
 * Finds the license for this installation and keeps it in ManData. Construction logs in to a HASP
 * hardware key with the vendor code. On success, the key's read-write file is read as ASCII text
 * and parsed with String2KeyData. The login outcome sets BurnMethod. A software path instead reads
 * an encrypted license file under a shared lock, and UpdateDataFromFile can replace ManData from
 * encrypted text. The static helpers wrap AES and header handling so that failures come back as
 * null or false, not exceptions.
 */
using Aladdin.HASP;
using CalvoMex.Data;
using CalvoMex.DRM;
using CalvoMex.Utils;
using Microsoft.SqlServer.Server;
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace CalvoMex.DRM
{
    public class EzKeyManager
    {
        public enum MethodOfBurning { KeyPresent, KeyNotPresent }

        public EzKey.EzKeyType KeyType;
        public MethodOfBurning BurnMethod;
        public EzKeyData ManData;

        Hasp _hasp;
        SoftwareLicense _softwareLicense = null;
        EzKey.EzKeyStatus _status;

        public Hasp Hasp { get { return _hasp; } private set { _hasp = value; } }

        public EzKeyManager()
        {
            // Login runs first, so once the constructor ends, KeyType is Hardware and ManData is
            // either read from the key or null.
            EzKey.LoginStatusType responseStatus = HardwareLogin();

            // Only KeyMissing and HaspDllBrokenOrMissing mean KeyNotPresent; every other login
            // outcome, Locked included, counts as KeyPresent.
            switch (responseStatus.ToString())
            {
                case "HaspDllBrokenOrMissing":
                    BurnMethod = MethodOfBurning.KeyNotPresent;
                    break;
                case "KeyMissing":
                    BurnMethod = MethodOfBurning.KeyNotPresent;
                    break;
                default:
                    BurnMethod = MethodOfBurning.KeyPresent;
                    break;
            }


        }

        /// <summary>
        /// Queries the key each time it is read; the result is null when the query fails, and
        /// always null for a KeyType other than Hardware.
        /// </summary>
        public int? Id
        {
            get
            {
                if (KeyType == EzKey.EzKeyType.Hardware)
                    return this.GetHardwareKeyId();
                else
                    return this.GetSoftwareKeyId();
            }
        }

        public EzKey.EzKeyStatus Status { get { return _status; } private set { _status = value; } }

        private int? GetSoftwareKeyId()
        {
            return null;
        }

        private int? GetHardwareKeyId()
        {
            try
            {
                string xmlOut = null;
                string scope = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
                    "<haspscope/>";
                // The empty scope plus this format asks only for the id attribute of each hasp
                // element in the reply.
                string format =
                        "<?xml version=\"1.0\" encoding=\"UTF-8\" ?" +
                        ">" +
                        "<haspformat root=\"haspscope\">" +
                        "    <hasp>" +
                        "        <attribute name=\"id\" />" +
                        "    </hasp>" +
                        "</haspformat>";
                HaspStatus ret = Hasp.GetInfo(scope, format, EzKey.EzVendorcode, ref xmlOut);
                if (ret != HaspStatus.StatusOk)
                    return null;
                // Exactly one id is accepted, so zero or several keys give null. A missing or
                // non-numeric id attribute throws, and the empty catch turns that into null as
                // well.
                var keyIdValues = XElement.Parse(xmlOut).Descendants("hasp").Select(item => (int)item.Attribute("id"));
                if (keyIdValues.Count() == 1)
                    return keyIdValues.FirstOrDefault();

            }
            catch { }

            return null;
        }

        /// <summary>
        /// Logs out of the dongle session when the object is finalized; apart from a repeated
        /// HardwareLogin, nothing in this class logs out earlier.
        /// </summary>
        ~EzKeyManager()
        {
            if (_hasp == null) return;
            _hasp.Logout();
        }

        private EzKey.LoginStatusType HardwareLogin()
        {
            KeyType = EzKey.EzKeyType.Hardware;

            // A previous session is closed before a new Hasp object replaces it.
            if (_hasp != null)
                _hasp.Logout();

            _hasp = new Hasp();

            HaspStatus ret = this._hasp.Login(EzKey.EzVendorcode);
            // ManData is cleared before the result is checked, so a failed login leaves it null
            // rather than holding data from an earlier key.
            ManData = null;

            if (ret == Aladdin.HASP.HaspStatus.StatusOk)
            {
                UpdateDataFromKey();
            }
            return LoginStatusOf(ret);
        }

        /// <summary>
        /// The login status of a dongle login that answered with the given status.
        /// </summary>
        public static EzKey.LoginStatusType LoginStatusOf(HaspStatus ret)
        {
            if (ret == Aladdin.HASP.HaspStatus.StatusOk)
            {
                return EzKey.LoginStatusType.LoggedIn;
            }
            else if (ret == Aladdin.HASP.HaspStatus.HaspNotFound)
            {
                return EzKey.LoginStatusType.KeyMissing;
            }
            else if ((int)ret == 652 || (int)ret == 400)
            {
                // These two numeric statuses, compared as ints, are treated as a broken or missing
                // HASP library.
                return EzKey.LoginStatusType.HaspDllBrokenOrMissing;
            }
            else
            {
                // Any other failed status counts as Locked.
                return EzKey.LoginStatusType.Locked;
            }
        }

        /// <summary>
        /// Whatever String2KeyData makes of the raw text, null included, replaces ManData.
        /// </summary>
        public void UpdateDataFromKey()
        {
            string message = ReadFromFile();
            ManData = EzKeyConverter.String2KeyData(message);
        }

        public override string ToString()
        {
            // ManData must not be null here, or this throws.
            return ManData.ToString(false);
        }

        public string ToString(bool doFormat)
        {
            return ManData.ToString(doFormat);
        }

        /// <summary>
        /// Unlike ToString, a null ManData does not throw here: the header alone gets encrypted.
        /// </summary>
        public string ExportC2V() => Encrypt(EzKey.EzKeyHeader + ManData?.ToString(), EzKey.EzVendorcode);

        /// <summary>
        /// Bad decryption, a missing header or malformed JSON all give null, which becomes BadV2C
        /// and leaves ManData unchanged.
        /// </summary>
        public EzKey.UpdateStatus UpdateDataFromFile(string str)
        {
            EzKeyData inputV2C = EzKeyConverter.EncryptedString2KeyData(str);

            if (inputV2C == null)
                return EzKey.UpdateStatus.BadV2C;

            ManData = inputV2C;
            return EzKey.UpdateStatus.Success;
        }

        /// <summary>
        /// Precondition: m starts with the header, as HasValidHeader checks. For a header of length
        /// n it returns m from index n onward, and an m shorter than n throws.
        /// </summary>
        public static string StripHeader(string m)
        {
            var header = EzKey.EzKeyHeader;
            return m.Substring(header.Length, m.Length - header.Length);
        }

        /// <summary>
        /// Any exception from the AES call becomes null, so callers test for null instead of
        /// catching.
        /// </summary>
        public static string Decrypt(string encryptedMessage, string key)
        {
            try
            {
                return Crypto.DecryptStringAES(encryptedMessage, key);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public static string Encrypt(string m, string key)
        {
            try
            {
                return Crypto.EncryptStringAES(m, key);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Null or too-short text is rejected before Substring could throw; string.Equals compares
        /// ordinally and is case-sensitive.
        /// </summary>
        public static bool HasValidHeader(string m)
        {
            var headerLength = EzKey.EzKeyHeader.Length;
            if (m == null || m.Length < headerLength)
                return false;
            return m.Substring(0, headerLength).Equals(EzKey.EzKeyHeader);
        }

        private string ReadFromFile()
        {
            // Default is treated as Software.
            if (KeyType == EzKey.EzKeyType.Default)
                KeyType = EzKey.EzKeyType.Software;

            if (KeyType == EzKey.EzKeyType.Hardware)
            {
                HaspFile file = _hasp.GetFile(HaspFileId.ReadWrite);
                int fileLength = 0;
                // A non-OK status from either the size query or the read gives null.
                HaspStatus ret = file.FileSize(ref fileLength);
                if (ret != HaspStatus.StatusOk)
                    return null;

                byte[] fileData = new byte[fileLength];
                ret = file.Read(fileData, 0, fileLength);
                if (ret != HaspStatus.StatusOk)
                    return null;

                // Trim('\0') removes NUL characters from both ends, so zero bytes in the file do
                // not reach the header check.
                string message = Encoding.ASCII.GetString(fileData).Trim('\0');
                return message;
            }

            else if (KeyType == EzKey.EzKeyType.Software)
            {
                string content = null;
                string fileName = Settings.SoftwareLicenseFilename;
                // Read and decrypt happen under EzKey.SoftwareLicenseFileLock, so code taking the
                // same lock does not interleave. A missing file returns null from inside the lock,
                // which releases it, while read or decrypt errors leave content null.
                lock (EzKey.SoftwareLicenseFileLock)
                {

                    if (File.Exists(fileName))
                    {
                        try
                        {
                            content = File.ReadAllText(fileName);
                            content = Decrypt(content, EzKey.EzVendorcode);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    else
                        return null;
                }

                if (content != null)
                {
                    try
                    {
                        // The decrypted text is JSON of a SoftwareLicense. Its Data is returned,
                        // and the license kept, only when its KeyId equals the value from
                        // GetSoftwareKeyId.
                        SoftwareLicense license = JsonConvert.DeserializeObject<SoftwareLicense>(content);
                        int? keyId = GetSoftwareKeyId();

                        if (license != null && keyId.HasValue && license.KeyId == keyId.Value)
                        {
                            _softwareLicense = license;
                            return license.Data;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// JSON form of the software license file: Data holds the license text and KeyId the key it
        /// belongs to; the parameterless constructor lets Json.NET create it.
        /// </summary>
        private class SoftwareLicense
        {
            public string Data { get; set; }
            public int KeyId { get; set; }

            public SoftwareLicense() { }
            public SoftwareLicense(string data, int keyId)
            {
                Data = data;
                KeyId = keyId;
            }
        }
    }
}
