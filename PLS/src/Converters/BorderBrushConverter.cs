/*
 * Picks a border brush for a bound part. It is green-yellow when raw measurement data exists for
 * the part's door location, measurement type, part number and, for DelPoint, serial number, and
 * transparent otherwise. Convert expects at least five bound values, with optional current and
 * originally completed VINs at indices 5 and 6. ConvertToMeasurementType maps the PLS enum onto
 * the data library's enum, merging both draw bead kinds. ConvertBack throws, so the binding can
 * only be one-way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;

namespace PLS.Converters
{
    public class BorderBrushConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Indices 0, 1, 2 and 4 must be present and set, or the result is transparent. The
            // casts below then never see null. Index 3 may be missing.
            if (values.Length < 5 || values[0] == null || values[0] == DependencyProperty.UnsetValue ||
                values[1] == null || values[1] == DependencyProperty.UnsetValue ||
                values[2] == null || values[2] == DependencyProperty.UnsetValue ||
                values[4] == null || values[4] == DependencyProperty.UnsetValue)
            {
                return Brushes.Transparent;
            }

            var doorLocation = (DoorLocation)values[0];
            // An unmapped type throws ArgumentException out of Convert rather than returning a
            // brush.
            var measurementType = ConvertToMeasurementType((PLSMeasurementType)values[1]);
            // values[2] must be a boxed int. Another numeric type throws InvalidCastException on
            // unboxing.
            var PartX = (int)values[2];

            // Extract the originally completed Serial Number from ProductVIN (values[3])
            string completedSerialNumber = null;
            // Only DelPoint puts a serial number into the key. For every other type the key's
            // string part is null, so only dictionary entries stored with a null string can match.
            if (measurementType == CalvoMex.EZAnything.Data.MeasurementType.DelPoint && values[3] != null && values[3] != DependencyProperty.UnsetValue)
            {
                completedSerialNumber = values[3].ToString();
            }

            // A dictionary of any other type becomes null here and falls through to transparent.
            var dictionaryRawPlsData = values[4] as Dictionary<(DoorLocation, MeasurementType, int, string), List<Measurement>>;

            // Product VIN of current part.
            string currentProductVIN = null;
            if (values.Length > 5 && values[5] != null && values[5] != DependencyProperty.UnsetValue)
            {
                currentProductVIN = values[5].ToString();
            }

            //Product VIN of completed part (originally completed part)
            string originalCompleted = null;
            if (values.Length > 6 && values[6] != null && values[6] != DependencyProperty.UnsetValue)
            {
                originalCompleted = values[6].ToString();
            }

            if (dictionaryRawPlsData != null && dictionaryRawPlsData.ContainsKey((doorLocation, measurementType, PartX, completedSerialNumber)))
            {
                // A VIN mismatch hides the highlight. For example, "ABC123" against "abc123"
                // counts as equal and stays green-yellow, while "ABC124" against "ABC123" gives
                // transparent. If either VIN is null or empty, the check is skipped and the part
                // stays green-yellow.
                if (!string.IsNullOrEmpty(currentProductVIN) && !string.IsNullOrEmpty(originalCompleted) && !currentProductVIN.Equals(originalCompleted, StringComparison.OrdinalIgnoreCase))
                {
                    return Brushes.Transparent;               

                }
                return Brushes.GreenYellow;
            }

            return Brushes.Transparent;
        }

        /// <summary>
        /// Each PLS type maps to the same-named type, except DrawBeadTape, which also maps to
        /// DrawBead. Any value without a case throws ArgumentException.
        /// </summary>
        public MeasurementType ConvertToMeasurementType(PLSMeasurementType plsMeasurementType)
        {
            switch (plsMeasurementType)
            {
                case PLSMeasurementType.PaintPeeler:
                    return MeasurementType.PaintPeeler;
                case PLSMeasurementType.GlueStatic:
                    return MeasurementType.GlueStatic;
                case PLSMeasurementType.GlueMultiPointSquishOut:
                    return MeasurementType.GlueMultiPointSquishOut;
                case PLSMeasurementType.GlueBinary:
                    return MeasurementType.GlueBinary;
                case PLSMeasurementType.RingBinary:
                    return MeasurementType.RingBinary;
                case PLSMeasurementType.RingMultiPointSquishOut:
                    return MeasurementType.RingMultiPointSquishOut;
                case PLSMeasurementType.TackApplicationStatic:
                    return MeasurementType.TackApplicationStatic;
                case PLSMeasurementType.TackApplicationBinary:
                    return MeasurementType.TackApplicationBinary;
                case PLSMeasurementType.TackApplicationMultiPointSquishOut:
                    return MeasurementType.TackApplicationMultiPointSquishOut;
                case PLSMeasurementType.DrawBead:
                case PLSMeasurementType.DrawBeadTape:
                    return MeasurementType.DrawBead;
                case PLSMeasurementType.Cleanup:
                    return MeasurementType.Cleanup;
                case PLSMeasurementType.Insulation:
                    return MeasurementType.Insulation;
                case PLSMeasurementType.Sealer:
                    return MeasurementType.Sealer;
                case PLSMeasurementType.Marker:
                    return MeasurementType.Marker;
                case PLSMeasurementType.DelPoint:
                    return MeasurementType.DelPoint;
                default:
                    throw new ArgumentException($"No mapping exists for {plsMeasurementType}");
            }
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
