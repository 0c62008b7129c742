/*
 * True for any value that converts to a nonzero double, so 0, 0.0 and null hide the element. A
 * non-numeric string throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelroVik
{
    public sealed class ZeroToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value != null && System.Convert.ToDouble(value) != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }
}
