/*
 * Chooses an avatar image through StorageHelper.GetAvatar, passing the user's isFemale flag. When
 * the value is not a SensorKitSDK.UserData, including null, it passes false instead.
 */
using System;
using System.Globalization;
using BelroVik;
using Xamarin.Forms;

namespace ElbeRio
{
    public class AvatarConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var u = value as SensorKitSDK.UserData;
            if (u != null)
                return StorageHelper.GetAvatar(null, true, u.isFemale);
            return StorageHelper.GetAvatar(null, true, false);
        }

        /// <summary>
        /// Returns the value unchanged, so only the one-way conversion has meaning.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
        #endregion

        public AvatarConverter()
        {
        }
    }
}
