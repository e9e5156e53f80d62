/*
 * Chooses a border's background from two bound values and a string parameter. It returns a
 * left-to-right gradient only when the first value is a true bool, the second is a DoorLocation,
 * and that location equals the parameter parsed as a DoorLocation. In every other case it returns
 * a transparent brush.
 */
using CalvoMex.EZAnything.Data;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace PLS.Templates
{
   public class BorderBackgroundValueConverter : IMultiValueConverter
   {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         if (values[0].GetType() == typeof(bool) && values[1].GetType() == typeof(DoorLocation))
         {
            bool isValid = (bool)values[0];
            DoorLocation location = (DoorLocation)values[1];
            // Parsing ignores case. If the parameter does not parse, param holds the enum's
            // default value.
            Enum.TryParse(((string)parameter), true, out DoorLocation param);

            if (isValid && location == param)
            {
               // The gradient runs horizontally along the bottom edge, going from white at the
               // left to the RGB colour at a quarter of the width. Past the last stop, the brush
               // keeps that colour for the rest of the width.
               return new LinearGradientBrush
               {
                  StartPoint = new Point(0, 1),
                  EndPoint = new Point(1, 1),
                  GradientStops = {
                     new GradientStop(Colors.White, 0.0),
                     new GradientStop(Color.FromRgb(173, 255, 47), 0.25),
                  }
               };
            }
         }
         return Brushes.Transparent;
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
