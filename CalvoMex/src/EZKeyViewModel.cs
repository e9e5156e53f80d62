/*
 * Presents one EzKeyData to a view as flat properties. Each property reads or writes straight
 * through to KeyData.LicenseData or KeyData.TracingInfo, so the view model holds no copy and edits
 * land in that object at once. KeyData and both of its parts must be non-null before any of these
 * properties is used, or they throw. None of these setters announces a change, so a bound view is
 * not told when a value changes.
 */
using CalvoMex.DRM;
using CalvoMex.MVVM;
using System;

namespace CalvoMex
{
    class EZKeyViewModel : BindableBase
    {
        public EzKeyData KeyData { get; set; }
        /// <summary>
        /// Kept only here, not in KeyData.
        /// </summary>
        public string AppIdString { get; set; }
        /// <summary>
        /// Writing KeyType changes the prefix that EzKeyData.KeyId_string puts before the id.
        /// </summary>
        public EzKey.EzKeyType KeyType
        {
            get { return KeyData.LicenseData.EzKeyType; }
            set { KeyData.LicenseData.EzKeyType = value; }
        }
        /// <summary>
        /// Read-only name of the enum member, e.g. "Hardware".
        /// </summary>
        public string KeyTypeString
        {
            get { return KeyData.LicenseData.EzKeyType.ToString(); }
        }
        public int KeyId
        {
            get { return KeyData.LicenseData.KeyId; }
            set { KeyData.LicenseData.KeyId = value; }
        }
        public int CustomerId
        {
            get { return KeyData.LicenseData.CustomerId; }
            set { KeyData.LicenseData.CustomerId = value; }
        }
        public string OrgName
        {
            get { return KeyData.LicenseData.OrgName; }
            set { KeyData.LicenseData.OrgName = value; }
        }
        public string UserName
        {
            get { return KeyData.LicenseData.UserName; }
            set { KeyData.LicenseData.UserName = value; }
        }
        public string Email
        {
            get { return KeyData.LicenseData.Email; }
            set { KeyData.LicenseData.Email = value; }
        }
        public LicenseType LicType
        {
            get { return KeyData.LicenseData.LicType; }
            set { KeyData.LicenseData.LicType = value; }
        }
        public DateTime ExpirationDate
        {
            get { return KeyData.LicenseData.ExpirationDate; }
            set { KeyData.LicenseData.ExpirationDate = value; }
        }
        /// <summary>
        /// LastKnownTime and CurrentAppUsages come from the tracing part; every other property here
        /// comes from the license part.
        /// </summary>
        public DateTime LastKnownTime
        {
            get { return KeyData.TracingInfo.LastKnownTime; }
            set { KeyData.TracingInfo.LastKnownTime = value; }
        }
        public int AppUsages
        {
            get { return KeyData.LicenseData.AppUsages; }
            set { KeyData.LicenseData.AppUsages = value; }
        }
        public int CurrentAppUsages
        {
            get { return KeyData.TracingInfo.CurrentAppUsages; }
            set { KeyData.TracingInfo.CurrentAppUsages = value; }
        }
        public int InstancesNumber
        {
            get { return KeyData.LicenseData.InstancesNumber; }
            set { KeyData.LicenseData.InstancesNumber = value; }
        }

        public int DevicesNumber
        {
            get { return KeyData.LicenseData.DevicesNumber; }
            set { KeyData.LicenseData.DevicesNumber = value; }
        }

        /// <summary>
        /// Exposes FactorySettingsCode under this name; reading or writing it goes to that field.
        /// </summary>
        public string NextGenDeviceCode
        {
            get { return KeyData.LicenseData.FactorySettingsCode; }
            set { KeyData.LicenseData.FactorySettingsCode = value; }
        }
    }
}
