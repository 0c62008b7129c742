/*
 * Takes kilometers and multiplies by 1000 before MathHelper.ConvertDistance, so 5 is passed on as
 * 5000. Null is passed on as 0.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelroVik
{
    public sealed class DistanceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // Kilometers to km or mi
            return MathHelper.ConvertDistance(System.Convert.ToDouble(value) * 1000);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }
}
