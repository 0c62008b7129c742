/*
 * Turns a bound UserData into a country flag image URL. CountriesModel maps the user's state field
 * to a flag code and the code to a URL.
 */
using System;
using System.Globalization;
using BelroVik;
using Xamarin.Forms;

namespace ElbeRio
{
    public class CountryFlagConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var u = value as SensorKitSDK.UserData;
            if (u != null) {
                var code = BelroVik.CountriesModel.GetFlagCode(u.state);
                // A null or empty code means no known flag, so the converter returns null. Any
                // value that is not UserData also returns null.
                if (!string.IsNullOrEmpty(code))
                    return BelroVik.CountriesModel.GetFlagUrl(code);
                return null;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
        #endregion

        public CountryFlagConverter()
        {
        }
    }
}
