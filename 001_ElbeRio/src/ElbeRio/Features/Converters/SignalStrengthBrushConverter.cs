/*
 * Colors one bar of a signal strength indicator from a location accuracy value, where a smaller
 * number means better accuracy. The binding parameter gives the bar index, and the result is
 * either filled or transparent.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElbeRio
{
	public class SignalStrengthBrushConverter : IValueConverter
	{
		Color _filled;
		Color _empty;

		public const double ACCURACY_WEAK = 20;
		public const double ACCURACY_AVERAGE = 10;
		public const double ACCURACY_GOOD = 5;

		public SignalStrengthBrushConverter()
		{
			_filled = AppConstants.AppFrameworkLightColor;
            _empty = Color.Transparent;
		}

		#region IValueConverter implementation

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				if (value is double)
				{
					var accuracy = (double)value;

                    int index;
                    // A null parameter or non-numeric text means bar 0. A non-string parameter
                    // throws in the cast, and the catch below turns that into the empty color.
                    if (!int.TryParse((string)parameter, out index))
                        index = 0;

					// Below 5, every bar fills; from 5 to 10, bars 0 and 1 fill; above 10, only
					// bar 0 fills. For example, accuracy 7 with parameter "2" leaves that bar
					// empty.
					if (accuracy < ACCURACY_GOOD)
						return _filled;
					else if (accuracy <= ACCURACY_AVERAGE)
					{
						if (index <= 1)
							return _filled;
						return _empty;
					}
					else
					{
						if (index == 0)
							return _filled;
						return _empty;
					}
				}
			}
			catch { }
			return _empty;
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
