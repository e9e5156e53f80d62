/*
 * Extends the identity record with the license terms: per-product lists of ints, license type,
 * expiration date, and limits for app usages, instances and devices. The copy constructor gives
 * each copy its own Licenses dictionary. GetLicenseData turns JSON back into an object, giving
 * null on null or invalid input. The parameterless constructor sets the expiration five minutes
 * after creation, while the long constructor falls back to DateTime.MinValue when no date is
 * passed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CalvoMex.DRM
{
    public class V2CData : C2VData
    {
        public Dictionary<Product, List<int>> Licenses { get; set; }
        public LicenseType LicType;
        public DateTime ExpirationDate;
        public int AppUsages;
        public int InstancesNumber;
        public int DevicesNumber;

        public V2CData() : base()
        {
            LicType = LicenseType.Default;
            Licenses = new Dictionary<Product, List<int>>();
            DevicesNumber = 0;
            InstancesNumber = 1;
            AppUsages = 1;
            // E.g. an object created at 10:00 UTC expires at 10:05 UTC.
            ExpirationDate = DateTime.UtcNow.AddMinutes(5);
            FactorySettingsCode = "";
        }
        /// <summary>
        /// Only the dictionary is new; the lists inside Licenses stay shared with _other. If
        /// _other.Licenses is null, Licenses stays null, because this constructor runs the base
        /// constructor and not the parameterless one. A null FactorySettingsCode becomes an empty
        /// string.
        /// </summary>
        public V2CData(V2CData _other) : base(_other)
        {
            LicType = _other.LicType;
            ExpirationDate = _other.ExpirationDate;
            AppUsages = _other.AppUsages;
            InstancesNumber = _other.InstancesNumber;
            DevicesNumber = _other.DevicesNumber;

            if (_other.Licenses != null)
                Licenses = new Dictionary<Product, List<int>>(_other.Licenses);

            if (!string.IsNullOrEmpty(_other.FactorySettingsCode))
                FactorySettingsCode = _other.FactorySettingsCode;
            else
                FactorySettingsCode = "";
        }
        /// <summary>
        /// Copies the license part of _keyData, which must not be null.
        /// </summary>
        public V2CData(EzKeyData _keyData) : this(_keyData.LicenseData)
        {
        }

        public V2CData(EzKey.EzKeyType ezKeyType,
                       int keyId,
                       string orgName,
                       string userName,
                       string email,
                       int customerId = 0,
                       LicenseType licType = LicenseType.Default,
                       DateTime? expirationDate = null,
                       int appUsages = 1,
                       int instancesNumber = 1,
                       int devicesNumber = 0,
                       string factorySettingsCode = "",
                       Dictionary<Product, List<int>> licenses = null)
            : base(ezKeyType, keyId, orgName, userName, email, factorySettingsCode, customerId)
        {
            LicType = licType;
            // Without a date, the license gets DateTime.MinValue, unlike the five-minute default
            // of the parameterless constructor.
            if (expirationDate.HasValue)
                ExpirationDate = expirationDate.Value;
            else
                ExpirationDate = DateTime.MinValue;

            AppUsages = appUsages;
            InstancesNumber = instancesNumber;
            DevicesNumber = devicesNumber;
            FactorySettingsCode = factorySettingsCode;

            // A null licenses argument leaves Licenses null, because this constructor chains to
            // the base constructor and not to the parameterless one.
            if (licenses != null)
                Licenses = new Dictionary<Product, List<int>>(licenses);
        }

        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Gives the same JSON as the base method, since both serialize the runtime object.
        /// </summary>
        public override string ToString(bool doFormat)
        {
            
            Formatting format = doFormat ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None;
            return JsonConvert.SerializeObject(this, format);
        }

        /// <summary>
        /// Null or invalid JSON gives null rather than an exception.
        /// </summary>
        public static V2CData GetLicenseData(string _json)
        {
            if (_json == null)
                return null;

            try
            {
                return JsonConvert.DeserializeObject<V2CData>(_json);
            }
            catch
            {
                return null;
            }
        }
    }
}
