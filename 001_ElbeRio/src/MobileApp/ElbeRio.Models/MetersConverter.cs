/*
 * Converts meters through MathHelper.ConvertMeters. A string parameter is used as the format, with
 * the result as argument 0 (for example "{0:F1}"). Without one, the number itself is returned.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelroVik
{
    public sealed class MetersConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            var meters = MathHelper.ConvertMeters(System.Convert.ToDouble(value));

            if (parameter is string)
            {
                return string.Format((string)parameter, meters);
            }

            return meters;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }
}
