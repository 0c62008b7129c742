/*
 * Hands a number to MathHelper.ConvertInches and returns whatever that gives. ConvertBack passes
 * its input through.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelroVik
{
    public sealed class InchesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // Inches to in or cm
            return MathHelper.ConvertInches(System.Convert.ToDouble(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }
}
