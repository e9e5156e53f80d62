/*
 * Declares an empty resource dictionary type whose constructor adds no entries.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;


namespace CalvoMex.XAMLImages.Measurement
{
    public class MeasurementImages : ResourceDictionary
    {
        public MeasurementImages()
        {
        }
    }
}
