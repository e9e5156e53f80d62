/*
 * Shared static helpers: cached device icons chosen by DeviceType and connection state, editing a
 * dynamic window's show/hide flag in its parent's settings, a depth-first visual tree search, and
 * switching the log files on or off. All paths and images are static fields set once when the
 * class is first used, and that initialization reads App.StartupParam and the current time.
 * Turning logging on creates five empty log files. Turning it off copies each existing one to a
 * timestamped name and deletes the original.
 */
using CalvoMex.Data;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PLS.Utils
{
   internal class Utility
   {
      /// <summary>
      /// Static initializers run before any Utility member is first used, so Application.Current
      /// must already be the App with StartupParam set by then. The console log lives in a folder
      /// named after that parameter.
      /// </summary>
      private static string DRANEROConsolePath = @"C:\Users\Public\Documents\CalvoMex\" + (Application.Current as App).StartupParam + @"\Logging\" + "DRANEROLog.txt";
      /// <summary>
      /// The archive name prefixes the long date and long time, both taken while the class
      /// initializes, not when logging is switched off. Slashes, commas, colons and spaces become
      /// hyphens and dots are dropped, since Windows file names reject "/" and ":". A time such as
      /// "3:05:07 PM" becomes "3-05-07-PM", and the date and time are joined with no separator.
      /// </summary>
      private static string RemovedDraneroConsolePath = @"C:\Users\Public\Documents\CalvoMex\" + (Application.Current as App).StartupParam + @"\Logging\" + (DateTime.Now.ToLongDateString()).Replace(@"/", @"-").Replace(@",", @"-").Replace(@" ", @"-") + (DateTime.Now.ToLongTimeString()).Replace(@".", @"").Replace(@":", @"-").Replace(@" ", @"-") + "DRANEROLog.txt";

      /// <summary>
      /// Unlike the console log, the EZAnything, communication and metrology logs always sit under
      /// the DRANERO folder, whatever StartupParam is.
      /// </summary>
      private static string EZALogCSVPath = @"C:\Users\Public\Documents\CalvoMex\DRANERO\Logging\" + "EZAnythingLog.csv";
      /// <summary>
      /// The CSV log uses the same timestamped archive naming as the console log. The other Removed
      /// fields below follow it too.
      /// </summary>
      private static string RemovedEZALogCSVPath = @"C:\Users\Public\Documents\CalvoMex\DRANERO\Logging\" + (DateTime.Now.ToLongDateString()).Replace(@"/", @"-").Replace(@",", @"-").Replace(@" ", @"-") + (DateTime.Now.ToLongTimeString()).Replace(@".", @"").Replace(@":", @"-").Replace(@" ", @"-") + "EZAnythingLog.csv";

      private static string EZACommunicationLogPath = @"C:\Users\Public\Documents\CalvoMex\DRANERO\Logging\" + "CommunicationLog.txt";
      private static string RemovedEZACommunicationLogPath = @"C:\Users\Public\Documents\CalvoMex\DRANERO\Logging\" + (DateTime.Now.ToLongDateString()).Replace(@"/", @"-").Replace(@",", @"-").Replace(@" ", @"-") + (DateTime.Now.ToLongTimeString()).Replace(@".", @"").Replace(@":", @"-").Replace(@" ", @"-") + "CommunicationLog.txt";

      private static string EZAConsolePath = @"C:\Users\Public\Documents\CalvoMex\DRANERO\Logging\" + "EZAnythingConsole.txt";
      private static string RemovedEZAConsolePath = @"C:\Users\Public\Documents\CalvoMex\DRANERO\Logging\" + (DateTime.Now.ToLongDateString()).Replace(@"/", @"-").Replace(@",", @"-").Replace(@" ", @"-") + (DateTime.Now.ToLongTimeString()).Replace(@".", @"").Replace(@":", @"-").Replace(@" ", @"-") + "EZAnythingConsole.txt";

      private static string CalvoMexLogPath = @"C:\Users\Public\Documents\CalvoMex\DRANERO\Logging\" + "Metrology.log";
      private static string RemovedCalvoMexLogPath = @"C:\Users\Public\Documents\CalvoMex\DRANERO\Logging\" + (DateTime.Now.ToLongDateString()).Replace(@"/", @"-").Replace(@",", @"-").Replace(@" ", @"-") + (DateTime.Now.ToLongTimeString()).Replace(@".", @"").Replace(@":", @"-").Replace(@" ", @"-") + "Metrology.log";

      /// <summary>
      /// Each icon is loaded once, from an application resource pack URI, when the class
      /// initializes. GetDeviceImage returns these same instances, so a caller that freezes one
      /// affects every later caller.
      /// </summary>
      private static BitmapImage PressureConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/EZPressure_Color.png"));
      private static BitmapImage PressureDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/EZPressure_Gray.png"));

      private static BitmapImage EnergyConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/EZEnergy_Color.png"));
      private static BitmapImage EnergyDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/EZEnergy_Gray.png"));

      private static BitmapImage SpeedConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/EZSpeedImage2.png"));
      private static BitmapImage SpeedDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/EZSpeedImageBW.png"));

      private static BitmapImage BrakeTempPackConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/BrakeTempPack_Green.png"));
      private static BitmapImage BrakeTempPackDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/BrakeTempPack_Gray.png"));

      private static BitmapImage EnergyPodConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/EnergyPodDeviceImage_Green.png"));
      private static BitmapImage EnergyPodDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/EnergyPodDeviceImage_Gray.png"));

      private static BitmapImage ForcePodConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/ForcePodGreen.png"));
      private static BitmapImage ForcePodDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/ForcePodGray.png"));

      private static BitmapImage InertiaPackConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/InertiaPack_Green.png"));
      private static BitmapImage InertiaPackDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/InertiaPack_Gray.png"));

      private static BitmapImage PressurePodConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/PressurePod_Green.png"));
      private static BitmapImage PressurePodDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/PressurePod_Gray.png"));

      private static BitmapImage SealScanConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/SealScan_Green.png"));
      private static BitmapImage SealScanDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/SealScan_Gray.png"));

      private static BitmapImage SensorPodConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/SensorPodDeviceImage_Green.png"));
      private static BitmapImage SensorPodDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/SensorPodDeviceImage_Gray.png"));

      private static BitmapImage SpeedBayConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/SpeedBayDeviceImage_Green.png"));
      private static BitmapImage SpeedBayDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/SpeedBayDeviceImage_Gray.png"));

      private static BitmapImage SpeedPodConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/SpeedPodDeviceImage_Green.png"));
      private static BitmapImage SpeedPodDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/SpeedPodDeviceImage_Gray.png"));

      private static BitmapImage WindowSetterConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/WindowSetter_Green.png"));
      private static BitmapImage WindowSetterDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/WindowSetter_Gray.png"));

      private static BitmapImage UnknownConnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Unknown-Green.png"));
      private static BitmapImage UnknownDisconnected = new BitmapImage(new Uri(@"pack://application:,,,/Resources/Unknown-Gray.png"));

      /// <summary>
      /// Returns the Connected field of the matching pair when connected is true and the
      /// Disconnected field otherwise. Several device types share a pair, and any type without its
      /// own case, including Unknown, gets the Unknown pair.
      /// </summary>
      public static BitmapImage GetDeviceImage(DeviceType type, bool connected)
      {
         switch (type)
         {
            case DeviceType.BrakeTempPack:
               {
                  if (!connected)
                  {
                     return BrakeTempPackDisconnected;
                  }
                  else
                  {
                     return BrakeTempPackConnected;
                  }
               }
            case DeviceType.EnergyPod:
               {
                  if (!connected)
                  {
                     return EnergyPodDisconnected;
                  }
                  else
                  {
                     return EnergyPodConnected;
                  }
               }
            case DeviceType.ForcePod:
               {
                  if (!connected)
                  {
                     return ForcePodDisconnected;
                  }
                  else
                  {
                     return ForcePodConnected;
                  }
               }
            case DeviceType.InertiaPack:
               {
                  if (!connected)
                  {
                     return InertiaPackDisconnected;
                  }
                  else
                  {
                     return InertiaPackConnected;
                  }
               }
            case DeviceType.PressurePod:
               {
                  if (!connected)
                  {
                     return PressurePodDisconnected;
                  }
                  else
                  {
                     return PressurePodConnected;
                  }
               }
            // WheelScan has no images of its own and shows the SealScan pair.
            case DeviceType.SealScan:
            case DeviceType.WheelScan:
               {
                  if (!connected)
                  {
                     return SealScanDisconnected;
                  }
                  else
                  {
                     return SealScanConnected;
                  }
               }
            case DeviceType.SensorPod:
               {
                  if (!connected)
                  {
                     return SensorPodDisconnected;
                  }
                  else
                  {
                     return SensorPodConnected;
                  }
               }
            case DeviceType.SpeedBay:
               {
                  if (!connected)
                  {
                     return SpeedBayDisconnected;
                  }
                  else
                  {
                     return SpeedBayConnected;
                  }
               }
            case DeviceType.SpeedPod:
               {
                  if (!connected)
                  {
                     return SpeedPodDisconnected;
                  }
                  else
                  {
                     return SpeedPodConnected;
                  }
               }
            case DeviceType.WindowSetter:
               {
                  if (!connected)
                  {
                     return WindowSetterDisconnected;
                  }
                  else
                  {
                     return WindowSetterConnected;
                  }
               }

            case DeviceType.Energy_Legacy:
               {
                  if (!connected)
                  {
                     return EnergyDisconnected;
                  }
                  else
                  {
                     return EnergyConnected;
                  }
               }
            case DeviceType.Pressure_Legacy:
               {
                  if (!connected)
                  {
                     return PressureDisconnected;
                  }
                  else
                  {
                     return PressureConnected;
                  }
               }
            // SpeedUsingBus shares the legacy speed images.
            case DeviceType.Speed_Legacy:
            case DeviceType.SpeedUsingBus:
               {
                  if (!connected)
                  {
                     return SpeedDisconnected;
                  }
                  else
                  {
                     return SpeedConnected;
                  }
               }

            default:
               {
                  if (!connected)
                  {
                     return UnknownDisconnected;
                  }
                  else
                  {
                     return UnknownConnected;
                  }
               }
         }
      }

      /// <summary>
      /// Records whether a dynamic window is shown. It finds the window's parent from the window's
      /// own settings, then rewrites the matching control entries in the parent's settings. Both
      /// are read from the Settings folder under the StartupParam directory.
      /// </summary>
      public static void SaveDynamicWindowVisibility(string myWindowName, bool visibility)
      {
         string path = @"C:\Users\Public\Documents\CalvoMex\" + (Application.Current as App).StartupParam + @"\Settings\";
         // The window's own settings name its parent under ParentWindow. The parent's settings
         // hold the control list.
         string ControlSource = new Settings(new List<string> { path }, myWindowName).GetSetting("ParentWindow", "");
         Settings settings = new Settings(new List<string>() { path }, ControlSource);
         int size = settings.GetSetting("NumberOfControls", 0);
         // Controls are numbered from 1, as Control1 through ControlN, where N is the
         // NumberOfControls count. A count of 0 or less skips the loop.
         for (int i = 1; i <= size; i++)
         {
            // Each entry is comma-separated: field 0 is the kind, field 2 the window name and
            // field 3 the show/hide flag, so a matching entry needs at least four fields. For
            // example, with myWindowName "Trend" and visibility false,
            // "DynamicWindow,x,Trend,show" becomes "DynamicWindow,x,Trend,hide".
            string[] entry = settings.GetSetting(string.Format("Control{0}", i), "").Split(',');
            if (entry[0] == "DynamicWindow" && entry[2] == myWindowName)
            {
               if (visibility)
               {
                  entry[3] = "show";
               }
               else
               {
                  entry[3] = "hide";
               }
               // The whole field list is written back under the same key, so the other fields keep
               // their values. Every matching entry is updated, not only the first.
               settings.SetSettingList(string.Format("Control{0}", i), entry.ToList());
            }
         }
      }
      /// <summary>
      /// Lazily yields each descendant of depObj that is a T, depth-first in child order, never
      /// depObj itself; a null root yields nothing. Example: a panel holding Button A (which
      /// contains TextBlock B) and Button C gives A then C for T = Button, and A, B, C for T =
      /// DependencyObject.
      /// </summary>
      public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
      {
         if (depObj != null)
         {
            // Children are read while the caller enumerates, not collected up front. Each tree
            // level adds one nested iterator.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
               DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
               if (child != null && child is T)
               {
                  yield return (T)child;
               }

               // A child's descendants are yielded before its next sibling, whether or not the
               // child itself matched T.
               foreach (T childOfChild in FindVisualChildren<T>(child))
               {
                  yield return childOfChild;
               }
            }
         }
      }

      /// <summary>
      /// With true, makes sure all five log files exist. With false, which is also the default when
      /// no argument is given, copies each existing log to its archive name and deletes the
      /// original. Files are only created, copied or deleted here, and nothing is written into
      /// them.
      /// </summary>
      public static void EnableLogging(bool enable = false)
      {
         if (enable)
         {
            if (!File.Exists(DRANEROConsolePath))
            {
               // File.Create returns an open stream, which is closed at once so the empty file is
               // not held open. It throws if the logging folder does not exist.
               File.Create(DRANEROConsolePath).Close();
            }
            if (!File.Exists(EZALogCSVPath))
            {
               File.Create(EZALogCSVPath).Close();
            }
            if (!File.Exists(EZACommunicationLogPath))
            {
               File.Create(EZACommunicationLogPath).Close();
            }
            if (!File.Exists(EZAConsolePath))
            {
               File.Create(EZAConsolePath).Close();
            }
            if (!File.Exists(CalvoMexLogPath))
            {
               File.Create(CalvoMexLogPath).Close();
            }
         }
         else
         {
            // Logs that do not exist are skipped, so switching off with no logs present changes
            // nothing.
            if (File.Exists(DRANEROConsolePath))
            {
               // File.Copy is called without overwrite, so an existing file with the archive name
               // makes it throw. The throw happens before this log is deleted and before the
               // remaining logs are reached.
               File.Copy(DRANEROConsolePath, RemovedDraneroConsolePath);
               File.Delete(DRANEROConsolePath);
            }
            if (File.Exists(EZALogCSVPath))
            {
               File.Copy(EZALogCSVPath, RemovedEZALogCSVPath);
               File.Delete(EZALogCSVPath);
            }
            if (File.Exists(EZACommunicationLogPath))
            {
               File.Copy(EZACommunicationLogPath, RemovedEZACommunicationLogPath);
               File.Delete(EZACommunicationLogPath);
            }
            if (File.Exists(EZAConsolePath))
            {
               File.Copy(EZAConsolePath, RemovedEZAConsolePath);
               File.Delete(EZAConsolePath);
            }
            if (File.Exists(CalvoMexLogPath))
            {
               File.Copy(CalvoMexLogPath, RemovedCalvoMexLogPath);
               File.Delete(CalvoMexLogPath);
            }
         }
      }
   }
}
