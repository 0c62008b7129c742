/*
 * Shows true as "Female". False, null or any non-bool value shows as "Male". ConvertBack returns
 * the text as given, not a bool.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElbeRio
{
	public class BooleanGenderConverter : IValueConverter
	{
		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is bool && (bool)value)
				return "Female";
			return "Male";
		}

		#endregion

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
