/*
 * Highlights a like indicator when the signed-in user has an entry with a null comment in a daily
 * picture's DailyPicComments list. These are exactly the entries that CommentedBrushConverter does
 * not match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BelroVik;
using Xamarin.Forms;

namespace ElbeRio
{
	public class LikedBrushConverter : IValueConverter
	{
		Color _highlight;
		Color _standard;

		public LikedBrushConverter()
		{
			_highlight = AppConstants.AppFrameworkHighlightColor;
			_standard = Color.FromRgba(204, 204, 204, 255);
		}

		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var arr = value as IEnumerable<DailyPicComments>;

			if (arr != null && arr.Count() > 0){
				// The user id is read from CommonState.Account.UserProfile for each entry checked,
				// so that profile must be loaded before binding. An empty or null list gives the
				// gray color.
				if (arr.Any(c => c.userId == CommonState.Account.UserProfile.userId && c.comment == null))
					return _highlight;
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
