/*
 * Colors a BodyMetrics item by the BMI category from MathHelper.BMIToEnum. Normal uses the light
 * color, underweight the main color and overweight the highlight color; every other category gets
 * the standout color.
 */
using System;
using System.Globalization;
using BelroVik;
using Xamarin.Forms;

namespace ElbeRio
{
	public class BMIBrushConverter : IValueConverter
	{
		Color _up;
		Color _down;
		Color _standard;
		Color _high;

		public BMIBrushConverter()
		{
			_standard = AppConstants.AppFrameworkLightColor;
			_up = AppConstants.AppFrameworkHighlightColor;
			_down = AppConstants.AppFrameworkMainColor;
			_high = AppConstants.AppFrameworkStandoutColor;
		}

		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Values that are not BodyMetrics, including null, fall back to the light standard
			// color rather than null.
			var itm = value as BodyMetrics;

			if (itm != null){
				var m = BelroVik.MathHelper.BMIToEnum(itm.BMI);
				if (m == WeightEnum.Normal)
					return _standard;
				else if (m == WeightEnum.Underweight)
					return _down;
				else if (m == WeightEnum.Overweight)
					return _up;
				else
					return _high;
			}
			return _standard;
		}

		/// <summary>
		/// Returns its argument unchanged; it is a virtual hook that subclasses can override.
		/// </summary>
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
