/*
 * Picks the icon for a device item from three bound values: a connection status, an initialization
 * status and a DeviceType. It asks Utility.GetDeviceImage for the connected or disconnected image
 * of that type, freezes it and returns it. If the third value is null or not a DeviceType, it
 * returns the Unknown disconnected image instead. Any exception is logged to the console and also
 * ends with that Unknown image.
 */
using CalvoMex.EZAnything.Data;
using PLS.Utils;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace PLS.Templates
{
   public class EZDeviceItemIcon : IMultiValueConverter
   {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         try
         {
            if (values != null && values[2] != null && values[2].GetType() == typeof(DeviceType))
            {
               DeviceType type = (DeviceType)values[2];
               // A device counts as connected only when the first value reads "Connected" and the
               // second is Initialized (INITIALIZED is the same value under another name, so the
               // value is compared, not its name).
               bool connected = values[0].ToString() == "Connected" && Equals(values[1], InitializationStatus.Initialized) ? true : false;

               BitmapImage bitmap = Utility.GetDeviceImage(type, connected);

               // GetDeviceImage hands out shared cached instances, so this freezes the one object
               // that every caller receives. After this the object is read-only and usable from
               // any thread.
               bitmap.Freeze();
               return bitmap;
            }
            else
            {
               // If the values array itself is null, this line throws, and the catch block below
               // handles it.
               if (values[2] == null)
               {
                  Console.WriteLine("Found Error : Converter device type value was null");
               }
               BitmapImage bitmap = Utility.GetDeviceImage(DeviceType.Unknown, false);

               bitmap.Freeze();
               return bitmap;
            }
         }
         catch (Exception ex)
         {
            // The logging repeats the cast and the status check inside its own try. values[2] may
            // be null or not a DeviceType and throw again, and that second failure is only written
            // to the console.
            try
            {
               Console.WriteLine("Possible cause of error with image : " + values[2].ToString());
               DeviceType type = (DeviceType)values[2];
               bool connected = values[0].ToString() == "Connected" && Equals(values[1], InitializationStatus.Initialized) ? true : false;

               Console.WriteLine("Error attempting to get and draw image to the device template " + " DeviceType :" + type.ToString() + " Connection Status: " + connected.ToString() + " Error: " + ex.ToString());
            }
            catch (Exception ex2)
            {
               Console.WriteLine("Error attempting to draw image to the device template" + ex2.ToString());
            }

            // Both logging outcomes end here with the Unknown disconnected image.
            BitmapImage bitmap2 = Utility.GetDeviceImage(DeviceType.Unknown, false);

            bitmap2.Freeze();
            return bitmap2;
         }
      }

      /// <summary>
      /// Returns null, so nothing is converted back.
      /// </summary>
      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         return default;
      }
   }
}
