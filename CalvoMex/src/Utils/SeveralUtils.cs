/*
 * Static helpers for reading a hardware address, rendering license data as text, comparing two
 * sequences as multisets, and converting an icon for WPF. Both license formatters produce the same
 * layout, one line per product followed by its feature names; one reads a dictionary and the other
 * reads JSON text.
 */
using CalvoMex.DRM;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CalvoMex.Utils
{
    public class SeveralUtils
    {
        /// <summary>
        /// Takes the first network interface that is up, in enumeration order, and returns its
        /// physical address as hex digits with no separators; returns null when no interface is up.
        /// </summary>
        public static string GetMacAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                                   .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                                   .Select(nic => nic.GetPhysicalAddress().ToString())
                                   .FirstOrDefault();
        }


        /// <summary>
        /// Example: a product with codes 1 and 2 yields the product text, then " - " before each
        /// feature name, and each further product starts on a new line. Null input gives an empty
        /// string.
        /// </summary>
        public static string FormatLicenseInformation(Dictionary<Product, List<int>> _licenses)
        {
            if (_licenses == null)
            {
                return "";
            }

            string output = "";

            foreach (var license in _licenses)
            {
                if(!output.Equals(""))
                {
                    output += "\n";
                }

                output += license.Key.ToString();

                foreach (int _code in license.Value)
                {                    
                    output += " - " + DRM.Enums.GetFeatureName(license.Key, _code);                    
                }
            }
            return output;
        }

        /// <summary>
        /// Replaces data only when it deserializes to a non-null EzKeyData; any deserialization
        /// exception or null result leaves data unchanged, and a null license list turns data into
        /// an empty string.
        /// </summary>
        public static void FormatLicenseInformation(ref string data)
        {
            EzKeyData eZKeyData;
            try
            {
                eZKeyData = JsonConvert.DeserializeObject<EzKeyData>(data);
            }
            catch
            {
                return;
            }

            if (eZKeyData == null)
            {
                return;
            }

            string output = "";

            if (eZKeyData.LicenseData.Licenses != null)
            {
                foreach (var license in eZKeyData.LicenseData.Licenses)
                {
                    if (!output.Equals(""))
                    {
                        output += "\n";
                    }

                    output += license.Key.ToString();

                    foreach (int _code in license.Value)
                    {
                        output += " - " + DRM.Enums.GetFeatureName(license.Key, _code);
                    }
                }
            }

            data = output;
        }

        /// <summary>
        /// Counts occurrences in list1 and subtracts those in list2, so order is ignored but
        /// repeats matter. Example: [a, a, b] against [b, a, a] ends with all counts at zero and
        /// returns true; [a, b] against [a, a] leaves a at -1 and b at 1, so it returns false.
        /// Either argument being null returns false.
        /// </summary>
        public static bool ScrambledEquals<T>(IEnumerable<T> list1, IEnumerable<T> list2)
        {
            if (list1 == null || list2 == null)
            {
                return false;
            }

            var cnt = new Dictionary<T, int>();
            foreach (T s in list1)
            {
                if (cnt.ContainsKey(s))
                {
                    cnt[s]++;
                }
                else
                {
                    cnt.Add(s, 1);
                }
            }

            foreach (T s in list2)
            {
                if (cnt.ContainsKey(s))
                {
                    cnt[s]--;
                }
                else
                {
                    return false;
                }
            }
            return cnt.Values.All(c => c == 0);
        }

        public static ImageSource GetImageSource(Icon anIcon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(anIcon.Handle, new Int32Rect(0, 0, 0, 0),
                                    BitmapSizeOptions.FromEmptyOptions());
        }

    }
}
