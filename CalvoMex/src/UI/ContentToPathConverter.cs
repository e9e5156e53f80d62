/*
 * Builds the outline of a slanted tab from the rendered size of a ContentPresenter and returns it
 * as four line segments for a WPF path. Only one-way conversion is supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace CalvoMex.UI
{
    public class ContentToPathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PathSegmentCollection pathSegments = new PathSegmentCollection(4);

            ContentPresenter currentItem = (ContentPresenter)value;

            // Sizes of 10 or less fall back to 10. For example, an ActualHeight of 20 and an
            // ActualWidth of 50 give 28 and 85, and an ActualHeight of 6 gives 10.
            double tabItemHeight = (currentItem.ActualHeight > 10) ? 1.4 * currentItem.ActualHeight : 10;
            double tabItemWidth = (currentItem.ActualWidth > 10) ? 1.7 * currentItem.ActualWidth : 10;

            // This first segment is not stroked, so it only moves the pen 0.4×height to the left.
            // The later segments then draw the left slant, the base and the right slant, giving
            // (-11.2,0), (0,28), (85,28) and (96.2,0) for the sizes above.
            pathSegments.Add(new LineSegment(new Point(-0.4 * tabItemHeight, 0), false));
            pathSegments.Add(new LineSegment(new Point(0, tabItemHeight), true));
            pathSegments.Add(new LineSegment(new Point(tabItemWidth, tabItemHeight), true));
            pathSegments.Add(new LineSegment(new Point(tabItemWidth + 0.4 * tabItemHeight, 0), true));

            return pathSegments;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
