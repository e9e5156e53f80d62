using System;
using System.Windows.Data;
using System.IO;

namespace RendaBex.ViewModel
{
    /// <summary>
    /// Converter we need to check if a file exists, and then convert the path into a friendly string for wpf.
    /// If the file doesn't exist we need to inject a default image.
    /// </summary>
    public class PictureExistsConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          
            // A non-string value throws InvalidCastException here; a null path makes File.Exists
            // return false, so the warning image is used.
            String filePath = (String)value;

            if (File.Exists(filePath))
            {
                return filePath;
            }
            else
            {
                return "pack://application:,,,/Resources/warning.bmp";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return true;
        }
    }
}
