/*
 * Gives a location status indicator its color. Convert returns the main framework color stored in
 * _live for every input value and parameter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElbeRio
{
	public class LocationStatusBrushConverter : IValueConverter
	{

		Color _bad;
		Color _live;
		Color _off;

		public LocationStatusBrushConverter()
		{
			_bad = Color.FromHex("#d40000");
			_live = AppConstants.AppFrameworkMainColor;
			_off = Color.FromHex("#DE494949");
		}

		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return _live;
		}

		protected virtual object GetValue(string value)
		{
			return value;
		}

		#endregion

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
