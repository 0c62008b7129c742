/*
 * Picks a binding color for a training progress item. It returns the highlight color when the
 * activity is complete and the main color otherwise; both colors are read from AppConstants once,
 * in the constructor.
 */
using System;
using Xamarin.Forms;
using System.Globalization;
using BelroVik;

namespace ElbeRio
{
	public class ActivityCompleteBrushConverter : IValueConverter
	{
		Color _highlight;
		Color _standard;

		public ActivityCompleteBrushConverter()
		{
			_highlight = AppConstants.AppFrameworkHighlightColor;
			_standard = AppConstants.AppFrameworkMainColor;
		}

		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Any value that is not a TrainingProgress, including null, gets the standard color.
			if (value is TrainingProgress && ((TrainingProgress)value).IsActivityComplete)
				return _highlight;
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
