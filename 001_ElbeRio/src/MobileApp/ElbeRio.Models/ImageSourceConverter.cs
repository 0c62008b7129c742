/*
 * Makes an image source from a string through its implicit conversion. Null, an empty string or a
 * non-string value gives null, and the bound image then has no source.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelroVik
{
    public sealed class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            var source = value as string;
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            return (ImageSource)source;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }
}
