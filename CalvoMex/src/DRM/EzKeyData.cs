/*
 * Pairs the license terms (V2CData) with usage tracing (TracingInformation) and moves the pair to
 * and from JSON. Constructors copy the license part through V2CData's copy constructor, so each
 * object gets its own license dictionary, although the lists inside it are still shared. Tracing
 * is created fresh, deep-copied, or, in the two-argument constructor, kept by reference. Equality
 * looks only at the license terms and allows five minutes of drift in the expiration date. Names,
 * e-mail, key type, AppUsages and tracing play no part in it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using CalvoMex.Utils;

namespace CalvoMex.DRM
{
    public class EzKeyData
    {
        public V2CData LicenseData;
        public TracingInformation TracingInfo;

        public EzKeyData()
        {
            LicenseData = new V2CData();
            TracingInfo = new TracingInformation();
        }
        /// <summary>
        /// Copies v2cData rather than keeping it, so later changes to the argument's top-level
        /// fields do not reach this object.
        /// </summary>
        public EzKeyData(V2CData v2cData) : this()
        {
            LicenseData = new V2CData(v2cData);
        }
        public EzKeyData(EzKeyData _other) : this(_other.LicenseData)
        {
            TracingInfo = new TracingInformation(_other.TracingInfo);
        }
        /// <summary>
        /// Unlike the other constructors, this one keeps the given TracingInformation by reference,
        /// so both owners see later changes to it.
        /// </summary>
        public EzKeyData(V2CData v2cData, TracingInformation tracingInfo) : this(v2cData)
        {
            TracingInfo = tracingInfo;
        }

        public static EzKeyData GetKeyData(V2CData _V2CData)
        {
            if (_V2CData == null)
                return null;

            return new EzKeyData(_V2CData);
        }

        /// <summary>
        /// A LastKnownTime of DateTime.MinValue in the result is replaced by the current UTC time.
        /// Any exception, from bad JSON or from a TracingInfo that comes back null, makes the
        /// method return null.
        /// </summary>
        public static EzKeyData GetKeyData(string _json)
        {
            if (_json == null)
                return null;

            try
            {
                EzKeyData data = JsonConvert.DeserializeObject<EzKeyData>(_json);
                if (data.TracingInfo.LastKnownTime == DateTime.MinValue)
                    data.TracingInfo.LastKnownTime = DateTime.UtcNow;

                return data;
            }
            catch {
                return null;
            }
        }

        public void SetTracingInfo(TracingInformation _tracingInfo)
        {
            TracingInfo = new TracingInformation(_tracingInfo);
        }
        /// <summary>
        /// Always stores a copy: the other object's tracing if it has one, otherwise a fresh
        /// default record. _other itself must not be null.
        /// </summary>
        public void SetTracingInfo(EzKeyData _other)
        {
            if (_other.TracingInfo != null)
            {
                this.SetTracingInfo(_other.TracingInfo);
                return;
            }
            else
                this.SetTracingInfo(new TracingInformation());
        }

        public override string ToString()
        {
            return ToString(false);
        }
        public string ToString(bool doFormat)
        {
            Formatting format = doFormat ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None;
            return JsonConvert.SerializeObject(this, format);
        }

        /// <summary>
        /// Builds a display id, e.g. KeyId 123 gives "HW-123" for a hardware key and "SW-123" for a
        /// software key; any other key type gives "?".
        /// </summary>
        public string KeyId_string()
        {
            if (LicenseData.EzKeyType == EzKey.EzKeyType.Hardware)
                return "HW-" + LicenseData.KeyId.ToString();
            else if (LicenseData.EzKeyType == EzKey.EzKeyType.Software)
                return "SW-" + LicenseData.KeyId.ToString();
            return "?";
        }

        public override bool Equals(object obj)
        {
            EzKeyData other = obj as EzKeyData;
            // Five minutes is 300000 ms, so expiration dates 4 minutes apart compare equal and
            // dates 6 minutes apart do not.
            int _toleranceInMilliseconds = (int)TimeSpan.FromMinutes(5).TotalMilliseconds;

            return
                other != null                                                   &&
                LicenseData.CustomerId.Equals(other.LicenseData.CustomerId)     &&
                LicenseData.KeyId.Equals(other.LicenseData.KeyId)               &&
                LicenseData.LicType.Equals(other.LicenseData.LicType)           &&
                LicenseData.InstancesNumber == other.LicenseData.InstancesNumber&&
                LicenseData.DevicesNumber == other.LicenseData.DevicesNumber    &&
                LicenseData.FactorySettingsCode == other.LicenseData.FactorySettingsCode  &&
                LicensesEqual(LicenseData.Licenses, other.LicenseData.Licenses) &&
                TimeEqual(LicenseData.ExpirationDate, other.LicenseData.ExpirationDate, _toleranceInMilliseconds);
        }
        bool TimeEqual(DateTime d1, DateTime d2, double toleranceInMilliseconds) 
        {
            return
                Math.Abs((d1 - d2).TotalMilliseconds) <= toleranceInMilliseconds;
        }
        /// <summary>
        /// The same dictionary, or two nulls, is equal, while exactly one null is not. Equal counts
        /// plus every key of a being found in b means the key sets match. Each product's lists are
        /// then compared with SeveralUtils.ScrambledEquals.
        /// </summary>
        static bool LicensesEqual(Dictionary<Product, List<int>> a, Dictionary<Product, List<int>> b)
        {
            if (a == b) return true;
            if ((a == null) || (b == null)) return false;
            if (a.Count != b.Count) return false;
            foreach (var kvp in a)
            {
                if (!b.ContainsKey(kvp.Key)) 
                    return false;
                if (!SeveralUtils.ScrambledEquals(kvp.Value, b[kvp.Key]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the dictionary rather than clearing it, so a dictionary still shared with
        /// another object keeps its entries.
        /// </summary>
        public void RemoveAllLicenses()
        {
            LicenseData.Licenses = new Dictionary<Product, List<int>>();
        }
    }
}
