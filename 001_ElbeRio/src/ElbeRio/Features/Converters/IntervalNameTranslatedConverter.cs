/*
 * Uses an interval's name as a resource key in the app's resource culture and shows the
 * translation. When no resource has that key, the name itself is shown; null and empty names pass
 * through.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElbeRio
{
	public class IntervalNameTranslatedConverter : IValueConverter
	{
		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A value that is not a string becomes null here and is returned as null.
			var name = value as string;
			if (!string.IsNullOrEmpty(name))
				return Properties.Resources.ResourceManager.GetString(name, Properties.Resources.Culture) ?? name;
			return name;
		}

		#endregion

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
