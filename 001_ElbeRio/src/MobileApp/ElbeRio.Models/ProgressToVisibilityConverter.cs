/*
 * For IsVisible bindings: true only for a TrainingProgress whose activity is complete. Any other
 * value, null included, gives false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelroVik
{
    public sealed class ProgressToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            var progress = value as TrainingProgress;
            return progress != null && progress.IsActivityComplete;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }
}
