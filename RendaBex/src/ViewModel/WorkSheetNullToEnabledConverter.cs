/*
 * Turns a bound CarModelSheet into a bool that enables a control: false for no sheet, a null or
 * empty TabName, or a CarName of "Default", otherwise true.
 */
using RendaBex.Core.Tolerance;
using System;
using System.Windows;
using System.Windows.Data;

namespace RendaBex.ViewModel
{
    public class WorkSheetNullToEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-null value of another type throws InvalidCastException here.
            CarModelSheet sheet = (CarModelSheet)value;

            if (sheet == null)
            {
                return false;
            }
            else if(sheet.TabName == "" || sheet.TabName == null)
            {
                return false;
            }
            else if(sheet.CarName == "Default")
            {
                return false;
            } 
            else
                return true;
        }

        /// <summary>
        /// Every value converts back to true.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return true;
        }
    }
}
