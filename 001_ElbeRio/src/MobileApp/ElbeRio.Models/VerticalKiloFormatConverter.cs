/*
 * Hands the numeric value to MathHelper.ConvertVerticalKiloFormat and returns its result. Null is
 * passed on as 0, and ConvertBack returns the value untouched.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelroVik
{
    public sealed class VerticalKiloFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            return MathHelper.ConvertVerticalKiloFormat(System.Convert.ToDouble(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }
}
