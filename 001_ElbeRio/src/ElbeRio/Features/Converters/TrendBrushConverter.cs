/*
 * Colors a ReportingItem by its type: weight changes by their sign, and body fat scores by the BMI
 * category from MathHelper.BMIToEnum. Body fat uses the same category colors as BMIBrushConverter.
 * Other report types, null and other value types get the light standard color.
 */
using System;
using System.Globalization;
using BelroVik;
using Xamarin.Forms;

namespace ElbeRio
{
	public class TrendBrushConverter : IValueConverter
	{
		Color _up;
		Color _down;
		Color _standard;
		Color _high;

		public TrendBrushConverter()
		{
			_standard = AppConstants.AppFrameworkLightColor;
			_up = AppConstants.AppFrameworkHighlightColor;
			_down = AppConstants.AppFrameworkMainColor;
			_high = AppConstants.AppFrameworkStandoutColor;
		}

		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var itm = value as BelroVik.ReportingItem;

			if (itm != null){
				if (itm.ReportingType == ReportingValueType.WeightChange)
				{
					var v = itm.GetDouble();
					// A loss uses the main color and a gain the highlight color. A change of
					// exactly 0 matches neither branch and falls through to the standard color.
					if (v < 0)
						return _down;
					else if (v > 0)
						return _up;
				}
				else if (itm.ReportingType == ReportingValueType.BodyFatScore)
				{
					// The body fat score is run through the same category thresholds that
					// BMIToEnum uses for BMI values.
					var m = BelroVik.MathHelper.BMIToEnum(itm.GetDouble());
					if (m == WeightEnum.Normal)
						return _standard;
					else if (m == WeightEnum.Underweight)
						return _down;
					else if (m == WeightEnum.Overweight)
						return _up;
					else
						return _high;
				}
			}
			return _standard;
		}
		#endregion

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
