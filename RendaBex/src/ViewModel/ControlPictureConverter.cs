/*
 * Turns a bound PlsControls object into a preview image for a WPF binding. It compares the text
 * that the control's ToString returns against a fixed list of display names, and each name is
 * paired with a pack URI to an image built into the application. A null value, a control whose
 * Name is null, and any text not in the list all get the warning bitmap, and so do several names
 * that are in the list. Every call builds a new BitmapImage, and nothing is cached or shared
 * between calls or between bindings. Nothing is converted back into a control.
 */
using System;
using System.Windows.Data;
using RendaBex.Core.Interface.PLSControls;
using System.Windows.Media.Imaging;

namespace RendaBex.ViewModel
{
    /// <summary>
    /// Converter we need to convert the picture to something visible for the ui.
    /// </summary>
    public class ControlPictureConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PlsControls control = new PlsControls();

            // The null check runs before the cast, so an unset or cleared binding source gets a
            // placeholder image instead of an exception.
            if (value != null)
            {
                // The binding source must be a PlsControls, because this explicit cast throws
                // InvalidCastException for any other type before any image is chosen. The
                // PlsControls created above is replaced here and is never read.
                control = (PlsControls)value;
            }
            else
            {
                // A missing control gets the same warning bitmap as an unknown name, so an empty
                // slot still shows a visible picture.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/warning.bmp", UriKind.Absolute));
                return imageUriSource;
            }

            String controlString = "";
            // Name is only tested for null, while the match below uses ToString. A control with a
            // null Name therefore gets empty text, which equals none of the names below and
            // reaches the final warning branch.
            if(control.Name != null)
            {
                controlString = control.ToString();
            }
            else
                controlString = "";

            // == on strings compares ordinally and is case-sensitive, so each name must equal the
            // ToString text exactly, including spacing and spelling. The first equal branch
            // returns at once. All the names in the chain differ, so their order only decides how
            // many comparisons run before a match.
            if (controlString == "Active Model Control")
            {
                // Most branches load a picture from the ControlPictures folder under Resources.
                // The URI must name the resource exactly as it is built into the application.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/ActiveModelControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Active Vin Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/ActiveVinControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Automation Control")
            {
                // File names keep their own casing and extensions, such as automationcontrol.PNG
                // here. If a picture resource is renamed, the URI in its branch must be changed to
                // match.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/automationcontrol.PNG", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Canvas Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/CanvasControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Connection Icon Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/ConnectioniconControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Current Date Time Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/CurrentDateTimeControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Current Door Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/CurrentDoorControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Customer Icon Control")
            {
                // Customer Icon Control is the only listed name whose image is neither under
                // ControlPictures nor warning.bmp. It loads the default client logo from the
                // Resources root.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/defaultClientLogo.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Database Import Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DatabaseImport.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Demo Controls")
            {
                // The scheme is written as Pack here. URI schemes are case-insensitive, so this
                // URI resolves the same way as the lowercase pack URIs elsewhere. The same holds
                // for Model Based Door Graph below.
                var imageUriSource = new BitmapImage(new Uri("Pack://application:,,,/Resources/ControlPictures/democontrols.PNG", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Device Connection Icon Control")
            {
                // The Device Connection and Server Connection icon controls each use their own
                // icon file. Connection Icon Control above uses a separate picture.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/deviceicon.PNG", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Door Trend Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DoorTrendLine.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Dynamic Window")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/DynamicWindow.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Exit Button Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/ExitButton.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Fail Graph")
            {
                // Fail Graph has its own branch but loads warning.bmp, the same image as an
                // unmatched name. To give it a picture, only this URI needs to change.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/warning.bmp", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Fake Device Control")
            {
                // Fake Device Control also resolves to warning.bmp. Fake Scanner Control, just
                // below, has its own picture.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/warning.bmp", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Fake Scanner Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/FakeScannerControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Gap Mode Current Value")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/GapModeCurrentValue.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Gap Progress Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/GapProgressControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Global Pie Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/GlobalPieControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Histogram Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/HistogramControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Hood Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/HoodControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "LHFR Control")
            {
                // The four door controls map by their prefixes: LHFR to LeftFrontDoorControl.png,
                // LHRR to LeftRearDoorControl.png, and RHFR and RHRR further down to the right
                // front and right rear pictures.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/LeftFrontDoorControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "LHRR Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/LeftRearDoorControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Measurement Counter")
            {
                // Measurement Counter is tested before Manual Vin Control. Since no two names are
                // equal, this order does not change which image any control gets.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/MeasurementCounter.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Manual Vin Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/ManualVinControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Model Based Door Graph")
            {
                var imageUriSource = new BitmapImage(new Uri("Pack://application:,,,/Resources/ControlPictures/ModelBasedDoorGraph.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Model Information ")
            {
                // This name ends with a space, so only ToString text ending in that space reaches
                // this branch. Either way the result is warning.bmp, just as for an unmatched
                // name.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/warning.bmp", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Model Statstics")
            {
                // This name is matched exactly as spelled, Model Statstics. It gets warning.bmp,
                // as does One Door Bar Graph Control below.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/warning.bmp", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "One Door Bar Graph Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/warning.bmp", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Popup Charts Button Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/PopUpCharts.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Recent Vehicles Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/RecentVehiclesControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Reset Vehicle Age Control")
            {
                // Reset Vehicle Age Control and Vehicle Complete Control below use pictures of
                // their buttons, and the file names differ from the display names.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/ResetVehicleButton.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "RHFR Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/RightFrontDoorControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "RHRR Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/RightRearDoorControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Settings Button Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/SettingsButtonControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Server Connection Icon Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/servericon.PNG", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Shift Bar Control")
            {
                // Shift Bar Control loads ShiftControl.png. Like several other branches, the file
                // name does not repeat the display name.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/ShiftControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Standard Deviation Control")
            {
                // Standard Deviation Control and Stop Watch Control below also fall back to
                // warning.bmp.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/warning.bmp", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Stop Watch Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/warning.bmp", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Trend Line Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/TrendLineControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Trunk Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/TrunkControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Vehicle Complete Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/VehicleCompleteButton.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Vehicle View Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/VehicleViewControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Front Left vs Right Control")
            {
                // The left-versus-right comparison controls use FrontLVRControl.png and
                // RearLVRControl.png.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/FrontLVRControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Rear Left vs Right Control")
            {
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/RearLVRControl.png", UriKind.Absolute));
                return imageUriSource;
            }
            else if (controlString == "Vin By Model Buttons Control")
            {
                // Vin By Model Buttons Control is the last listed name. It is reached only after
                // every other comparison has failed.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/ControlPictures/VinByButton.png", UriKind.Absolute));
                return imageUriSource;
            }
            else
            {
                // Unlisted names land here, including the empty text from a control with a null
                // Name. A new control type shows the warning bitmap until a branch with its exact
                // ToString text is added above.
                var imageUriSource = new BitmapImage(new Uri("pack://application:,,,/Resources/warning.bmp", UriKind.Absolute));
                return imageUriSource;
            }
        }

        /// <summary>
        /// ConvertBack ignores its arguments and always returns true. A binding that writes from
        /// the image target back to its source therefore receives a bool, not a PlsControls.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return true;
        }
    }
}
