/*
 * Maps a product id to a status icon file name using the shared account's training plans. A
 * finished plan shows a check, the current plan shows pause, and any other product shows play.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace ElbeRio
{
	public class ActivityStatusConverter : IValueConverter
	{
		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is int){
				var productId = (int)value;
				var plan = BelroVik.CommonState.Account.Training.MyPlans.FirstOrDefault(p => p.productId == productId);
				// Completion is tested before the current-plan match, so a finished plan that is
				// also current still gets "check.png". Progress must equal exactly 1.
				if (plan != null && plan.progress == 1)
					return "check.png";

				if (BelroVik.CommonState.Account.Training.CurrentPlan != null && BelroVik.CommonState.Account.Training.CurrentPlan.productId == productId)
					return "pause.png";
				return "play.png";
			}
			// Any non-int value yields null, so no icon is shown.
			return null;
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
