/*
 * Builds a Microcharts gauge from a user's average stress value. A fixed entry of 100 in the light
 * color draws the full track, and an entry for stressAvg in the highlight color draws the value.
 * Non-UserData input returns null, so no chart is shown.
 */
using System;
using Xamarin.Forms;
using System.Globalization;
using BelroVik;
using SensorKitSDK;
using Microcharts;
using SkiaSharp;
using SkiaSharp.Views.Android;
using SkiaSharp.Views.Forms;
using ColorHelpers = BelroVik.ColorHelpers;

namespace ElbeRio
{
    public class UserDataMicrochartsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var u = value as UserData;
            if (u != null)
            {
                var val = (float)u.stressAvg;
                // Colors go from ColorHelpers to a Forms color and then to an SKColor, because
                // Microcharts entries take SkiaSharp colors.
                var entries = new[] { 
                    new Microcharts.Entry(100){ Color = ColorHelpers.Color.AppFrameworkLightColor.ToFormsColor().ToSKColor()},
                    new Microcharts.Entry(val){ Color = ColorHelpers.Color.AppFrameworkHighlightColor.ToFormsColor().ToSKColor()} };
                // The F0 format rounds to a whole number; for example, 42.6 becomes "43%".
                var chart = new GaugeChart() { Entries = entries, Caption = String.Format("{0:F0}%", val), CaptionTextSize = 32, LineSize = 18 };
                return chart;
            }
            return null;
        }

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
