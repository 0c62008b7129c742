/*
 * Colors a LapDailySummary by its IsGoalAchieved flag, using the same mapping as
 * LapColorConverter. A reached goal gives the highlight color; anything else gives the dark color,
 * including null or a value of another type.
 */
using System;
using Xamarin.Forms;
using BelroVik;
using System.Globalization;

namespace ElbeRio
{
	public class LapDailySummaryColorConverter : IValueConverter
	{
		Color _goalAchieved;
		Color _standard;

		public LapDailySummaryColorConverter()
		{
			_goalAchieved = AppConstants.AppFrameworkHighlightColor;
			_standard = AppConstants.AppFrameworkDarkColor;
		}

		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var item = (value as LapDailySummary);
			if (item != null){
				if (item.IsGoalAchieved)
					return _goalAchieved;
				return _standard;
			}
			return _standard;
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
