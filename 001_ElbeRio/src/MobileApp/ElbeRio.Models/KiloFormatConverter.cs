/*
 * Formats a number with KiloFormat, without converting units first. ConvertBack returns its input
 * unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelroVik
{
    public sealed class KiloFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            return System.Convert.ToDouble(value).KiloFormat();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }
}
