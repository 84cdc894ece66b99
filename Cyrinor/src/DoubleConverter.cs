/*
 * Turns a double into text after multiplying it by a double parameter, and parses such text back
 * by dividing by the same parameter, using the given culture.
 */
using System;
using System.Globalization;

#pragma warning disable 1591

namespace Cyrinor
{
    public class DoubleConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A zero value returns the int 0, not a string. Otherwise value 1.5 with parameter 10
            // gives "15.00" in the invariant culture, and a product that rounds to 0.00 falls to
            // the third format section and gives an empty string.
            if((double)value != 0)
                return string.Format(culture, "{0:0.00;-0.00;#}", (double)value * (double)parameter);
            else
                return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty or non-string input converts 0 to the target type.
            if (value is string text && !string.IsNullOrEmpty(text))
                return System.Convert.ChangeType(double.Parse(text, culture) / (double)parameter, targetType, culture);
            else
                return System.Convert.ChangeType(0, targetType, culture);
        }
    }
}
#pragma warning restore 1591
