/*
 * True for a training package whose startDate is later than DateTime.MinValue, the default of an
 * unset date. Anything else, null included, gives false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelroVik
{
    public sealed class TrainingCalendarVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // Scheduled activities show their date
            var activity = value as TrainingPackage;
            return activity != null && activity.startDate > DateTime.MinValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }
}
