/*
 * Converts license records to and from encrypted text. On the way out a record is prefixed with
 * the EzKey header and encrypted with the vendor code. On the way back the text is decrypted, its
 * header is checked and stripped, and the rest is parsed as JSON. A missing or wrong header gives
 * null, and an exception while parsing gives a fresh empty EzKeyData.
 */
using CalvoMex.DRM;
using System.Windows;
using Aladdin.HASP;
using System.Windows.Controls;
using System.Security;
using System.Windows.Media;
using System.Net.NetworkInformation;
using CalvoMex.Utils;
using CalvoMex.Data;
using Color = System.Windows.Media.Color;
using Newtonsoft.Json;

namespace CalvoMex.DRM
{
    public class EzKeyConverter
    {
        public static string EzKeyDataToV2C(V2CData data)
        {
            return EzKey.Encrypt(EzKey.EzKeyHeader + data.ToString(), EzKey.EzVendorcode);
        }
        /// <summary>
        /// Parses the text as bare V2CData and wraps it with a newly created TracingInformation, so
        /// tracing fields in the text are not restored; invalid JSON gives null through
        /// GetLicenseData and GetKeyData.
        /// </summary>
        public static EzKeyData V2CToEzKeyData(string _V2C)
        {
            var s = EzKey.Decrypt(_V2C, EzKey.EzVendorcode);

            if (!EzKey.HasValidHeader(s))
                return null;

            s = EzKey.StripHeader(s);
            try
            {
                return EzKeyData.GetKeyData(V2CData.GetLicenseData(s));
            }
            catch
            {
                return new EzKeyData();
            }
        }

        public static EzKeyData EncryptedString2KeyData(string str)
        {
            return String2KeyData(EzKey.Decrypt(str, EzKey.EzVendorcode));

        }
        /// <summary>
        /// Expects text that is already decrypted and, unlike V2CToEzKeyData, parses a whole
        /// EzKeyData, tracing part included.
        /// </summary>
        public static EzKeyData String2KeyData(string str)
        {
            if (!EzKey.HasValidHeader(str))
                return null;

            var s = EzKey.StripHeader(str);

            try
            {
                return EzKeyData.GetKeyData(s);
            }
            catch
            {
                return new EzKeyData();
            }

        }
    }
}
