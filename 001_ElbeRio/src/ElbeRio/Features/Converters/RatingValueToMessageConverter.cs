/*
 * Turns a star rating value into a label from a fixed six-item list. Index 0 means no rating yet,
 * and 1 to 5 run from worst to best.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
namespace ElbeRio
{
	public class RatingValueToMessageConverter : IValueConverter
	{
		List<string> messages = new List<string>{
			"Tap to rate",
			"Awful",
			"I don't like it",
			"It's OK",
			"I like it",
			"Amazing"
		};

		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The value must be a boxed double, truncated toward zero before indexing. For
			// example, 3.7 becomes 3 and gives "It's OK"; the index must stay within 0 to 5.
			var index = (int)((double)value);
			return messages[index];
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
