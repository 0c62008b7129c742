/*
 * Like DistanceConverter, except the value is already in meters, so it goes to
 * MathHelper.ConvertDistance unscaled. Null counts as 0.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelroVik
{
    public sealed class DistanceDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // Meters to km or mi
            return MathHelper.ConvertDistance(System.Convert.ToDouble(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }
}
