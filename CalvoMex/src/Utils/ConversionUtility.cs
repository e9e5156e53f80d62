using System;

namespace CalvoMex.Utils
{
    public class ConversionUtility
    {
        public static bool TryConvertToDouble(object value, out double convertedValue)
        {
            try
            {
                if (value != null)
                {
                    // Strings are parsed with the current culture, and non-IConvertible objects
                    // throw InvalidCastException.
                    convertedValue = System.Convert.ToDouble(value);
                    return true;
                }
                else
                {
                    // Null is reported as a failed conversion, not as zero.
                    convertedValue = 0.00;
                    return false;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
            {
                convertedValue = 0.00;
                return false;
            }
        }
    }
}
