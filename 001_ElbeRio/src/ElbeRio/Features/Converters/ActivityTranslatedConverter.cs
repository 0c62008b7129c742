/*
 * Turns an activity type id into the activity's translated name through ActivityTypeModel. A value
 * that is not an int, or an id with no known activity, gives null.
 */
using System;
using BelroVik;
using System.Globalization;
using Xamarin.Forms;

namespace ElbeRio
{
	public class ActivityTranslatedConverter : IValueConverter
	{
		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is int)
			{
				var activity = ActivityTypeModel.GetActivityById((int)value);
				if (activity != null)
					return activity.activityNameTranslated;
			}
			return null;
		}

		#endregion

		/// <summary>
		/// One-way only: the value comes back as it was given.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
