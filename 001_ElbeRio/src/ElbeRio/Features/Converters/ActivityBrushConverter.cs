/*
 * Gives the light app color to an int binding value that equals the current training plan's
 * productId, and transparent to everything else. ConvertBack returns the value unchanged.
 */
using System;
using BelroVik;
using System.Globalization;
using Xamarin.Forms;

namespace ElbeRio
{
	public class ActivityBrushConverter : IValueConverter
	{
		Color _current;
		Color _standard;

		public ActivityBrushConverter()
		{
			_current = AppConstants.AppFrameworkLightColor;
			_standard = Color.Transparent;
		}

		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A value that is not an int, or the absence of a current plan, falls through to
			// transparent.
			if (value is int && CommonState.Account.Training.CurrentPlan != null && CommonState.Account.Training.CurrentPlan.productId == (int)value)
				return _current;
			return _standard;
		}

		#endregion

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
