/*
 * Inverts a bool for IsVisible bindings: true hides and false shows. Null or any non-bool counts
 * as false, so it shows.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelroVik
{
    public sealed class BooleanNegativeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }
}
