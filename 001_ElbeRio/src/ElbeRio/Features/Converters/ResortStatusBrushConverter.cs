/*
 * Colors a resort by an integer status code. Codes 1 to 4 give the main color, 8 gives the green
 * color, and other positive codes give the light highlight color.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElbeRio
{
	public class ResortStatusBrushConverter : IValueConverter
	{

		Color _open;
		Color _closed;
		Color _summer;

		public ResortStatusBrushConverter()
		{
			_closed = AppConstants.AppFrameworkLightHighlightColor;
			_open = AppConstants.AppFrameworkMainColor;
			_summer = AppConstants.AppFrameworkGreenColor;
		}

		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is int){
				var status = (int)value;
				// For example, status 5 gives the closed color. Zero, negative codes and non-int
				// values all give the main color.
				if (status == 1 || status == 2 || status == 3 || status == 4)
					return _open;
				else if (status == 8)
					return _summer;
				else if (status > 0)
					return _closed;
				return _open;
			}
			return _open;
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
