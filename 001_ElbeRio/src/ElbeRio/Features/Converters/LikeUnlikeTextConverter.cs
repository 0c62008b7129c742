/*
 * Labels a picture's like button from its comment list. A comment by the signed-in user whose text
 * is null counts as that user's like, and the button then reads "Unlike". Otherwise, or when there
 * is no list, it reads "Like".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelroVik;
using System.Globalization;
using Xamarin.Forms;

namespace ElbeRio
{
	public class LikeUnlikeTextConverter : IValueConverter
	{
		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var arr = value as IEnumerable<DailyPicComments>;

			if (arr != null && arr.Any(c => c.userId == CommonState.Account.UserProfile.userId && c.comment == null))
				return "Unlike";
			return "Like";
		}

		#endregion

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
	}
}
