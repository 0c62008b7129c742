/*
 * Xamarin.Forms value converters that turn bound model values into display numbers, formatted
 * text, unit labels, sorted lists, visibility flags and icon glyphs or file names. Most of them
 * read the shared static CommonState (the IsImperial flag, the signed-in account and its teams,
 * the loaded snow reports and activity groups) at the moment a binding calls Convert. The
 * converters raise no change notifications of their own, so a change to that state shows only when
 * the binding runs again. Numeric converters treat a string ConverterParameter as a composite
 * format string, and every ConvertBack passes the value back unchanged. XamlHelpers adds a
 * clamping helper for Slider values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using System.Globalization;
using ElbeRio.Properties;

namespace BelroVik
{
    #region Unit Conversions

    /// <summary>
    /// Scales a raw pace value by a unit-dependent factor. The (double) unboxing cast throws
    /// InvalidCastException for any value that is not a boxed double, including a boxed int.
    /// </summary>
    public sealed class PaceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            var showTxt = false;

            // Any string parameter switches to formatted output, and the string itself is the
            // format. For example, "{0:F1}" turns the metric result for 3.0 into "50.0".
            if (parameter != null && parameter is string)
            {
                showTxt = true;
            }

            var pace = 0.0;

            // Worked example: a value of 3.0 gives 80.4672 when IsImperial is set and about 50.0
            // otherwise.
            if (CommonState.IsImperial)
            {
                pace = ((double)value * 26.8224);
            }
            else
            {
                pace = ((double)value * 16.6666667);
            }

            if (showTxt)
            {
                // string.Format is called without the culture argument, so decimal separators
                // follow the thread's current culture.
                return string.Format(parameter as string, pace);
            }
            else
            {
                return pace;
            }
        }

        /// <summary>
        /// ConvertBack hands the target value back unchanged, so a two-way binding would write the
        /// displayed value back as-is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    /// <summary>
    /// Derives pace as a TimeSpan per distance unit from a MetricsModel's Duration and Distance.
    /// </summary>
    public sealed class PaceTimeDistanceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            var dist = value as MetricsModel;

            // A null or non-MetricsModel value, zero or negative distance, or zero or negative
            // duration all fall through to TimeSpan.Zero. That fallback is never formatted, even
            // when a format parameter is supplied.
            if (dist != null && dist.Distance > 0 && dist.Duration > TimeSpan.FromSeconds(0))
            {
                var showTxt = false;

                if (parameter != null && parameter is string)
                {
                    showTxt = true;
                }

                //Pace in Secs / km
                var pace = TimeSpan.FromSeconds(0);

                // Worked example: Distance 5000 and Duration 25 minutes give 25 / 5 = 5 minutes in
                // metric mode. In imperial mode they give 25 / (5000 × 0.00062137) ≈ 8.047
                // minutes, about 8:02.8.
                if (CommonState.IsImperial)
                {
                    pace = TimeSpan.FromMinutes(dist.Duration.TotalMinutes / (dist.Distance * 0.00062137));
                }
                else
                {
                    pace = TimeSpan.FromMinutes(dist.Duration.TotalMinutes / (dist.Distance * 0.001));
                }

                if (showTxt)
                {
                    // Formatting a TimeSpan needs a format such as "{0:mm\\:ss}"; a numeric format
                    // like "{0:F1}" throws FormatException for a TimeSpan.
                    return string.Format(parameter as string, pace);
                }
                else
                {
                    return pace;
                }
            }

            return TimeSpan.FromSeconds(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    /// <summary>
    /// Like PaceConverter, this requires a boxed double and uses a string parameter as the format.
    /// The number itself comes from MathHelper.ConvertSpeed.
    /// </summary>
    public sealed class SpeedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            var showTxt = false;

            if (parameter != null && parameter is string)
            {
                showTxt = true;
            }

            var speed = 0.0;

            speed = MathHelper.ConvertSpeed((double)value);

            if (showTxt)
            {
                return string.Format(parameter as string, speed);
            }
            else
            {
                return speed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    /// <summary>
    /// This converter and the unit-label converters below ignore the bound value. They return a
    /// label chosen only by CommonState.IsImperial.
    /// </summary>
    public sealed class SpeedUnitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (CommonState.IsImperial)
            {
                return "mph";
            }
            else
            {
                return "km/h";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    public sealed class DistanceUnitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (CommonState.IsImperial)
            {
                return "mi";
            }
            else
            {
                return "km";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    public sealed class InchesUnitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (CommonState.IsImperial)
            {
                return "\"";
            }
            else
            {
                return "cm";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    public sealed class MetersUnitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (CommonState.IsImperial)
            {
                return "ft";
            }
            else
            {
                return "m";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    public sealed class TemperatureUnitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (CommonState.IsImperial)
            {
                return "°F";
            }
            else
            {
                return "°C";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    #endregion

    #region Lap History

    /// <summary>
    /// Sorts laps newest first by activityTime. Empty, null or non-matching input is returned
    /// unchanged.
    /// </summary>
    public sealed class LapsDescendingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            var laps = value as IEnumerable<Lap>;
            // Count() enumerates the sequence once before sorting. The returned OrderByDescending
            // result is lazy and re-sorts every time the view enumerates it.
            if (laps != null && laps.Count() > 0)
            {
                return laps.OrderByDescending(l => l.activityTime);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    public sealed class LapSummaryDescendingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // Same pattern as the lap converter, ordered by runDate.
            var summaries = value as IEnumerable<LapDailySummary>;
            if (summaries != null && summaries.Count() > 0)
            {
                return summaries.OrderByDescending(r => r.runDate);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    public sealed class LapGroupDescendingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // Only inputs implementing IList<LapGroup> are sorted. Any other collection type is
            // passed through unsorted.
            var groups = value as IList<LapGroup>;
            if (groups != null && groups.Count > 0)
            {
                // The groups are copied into a new ObservableCollection snapshot. Later additions
                // to the source list do not appear in it until the binding converts again.
                return new ObservableCollection<LapGroup>(groups.OrderByDescending(r => r.StartTime));
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    #endregion

    #region Social

    public sealed class ResortIdToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // The value must be a boxed int, and the snow report list must be loaded and
            // non-empty. If not, or if no report has the id, the result is an empty string rather
            // than null.
            if (value is int && CommonState.SnowReportViewModel.AllReports != null && CommonState.SnowReportViewModel.AllReports.Count > 0)
            {
                // When several reports share a resortId, the first in list order wins.
                var report = CommonState.SnowReportViewModel.AllReports.FirstOrDefault(r => r.resortId == (int)value);

                if (report != null)
                {
                    return report.resortName;
                }

                return "";
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    /// <summary>
    /// Resolves a user id string to an object for the view. The current user maps to the account's
    /// UserProfile, a team member maps to that member's team entry, and everything else maps to
    /// null. The two non-null results can be different types.
    /// </summary>
    public sealed class UserIdToFriendConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (value is string)
            {
                if (CommonState.Account.IsCurrentUser((string)value))
                {
                    return CommonState.Account.UserProfile;
                }
                else if (CommonState.Account.Teams != null && CommonState.Account.Teams.Items != null)
                {
                    // The match is an exact, case-sensitive string comparison on userId. The first
                    // matching entry is returned.
                    var friend = CommonState.Account.Teams.Items.FirstOrDefault(f => f.userId == (string)value);
                    if (friend != null)
                    {
                        return friend;
                    }
                    return null;
                }
                return null;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    /// <summary>
    /// Returns true only for a string id that CommonState.Account.IsCurrentUser accepts. Any
    /// non-string value, including null, gives false.
    /// </summary>
    public sealed class CurrentUserToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (value is string)
            {
                if (CommonState.Account.IsCurrentUser((string)value))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    /// <summary>
    /// Returns true for the current user or for any id found in the team items. Missing teams or an
    /// unknown id gives false.
    /// </summary>
    public sealed class FriendToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (value is string)
            {
                if (CommonState.Account.IsCurrentUser((string)value))
                {
                    return true;
                }
                else if (CommonState.Account.Teams != null && CommonState.Account.Teams.Items != null)
                {
                    var friend = CommonState.Account.Teams.Items.FirstOrDefault(f => f.userId == (string)value);
                    if (friend != null)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    /// <summary>
    /// Returns the exact logical complement of FriendToVisibilityConverter in every branch. It is
    /// true for non-strings, for missing teams and for unknown ids, and false for the current user
    /// and for team members.
    /// </summary>
    public sealed class NotFriendToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (value is string)
            {
                if (CommonState.Account.IsCurrentUser((string)value))
                {
                    return false;
                }
                else if (CommonState.Account.Teams != null && CommonState.Account.Teams.Items != null)
                {
                    var friend = CommonState.Account.Teams.Items.FirstOrDefault(f => f.userId == (string)value);
                    if (friend != null)
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    #endregion

    #region Activity Metrics

    /// <summary>
    /// Looks up a group name by a boxed int id in CommonState.Activity.Groups. It returns the name
    /// uppercased with the current culture, or an empty string when there are no groups, no match
    /// or the name is empty.
    /// </summary>
    public sealed class ActivityGroupIdToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (value is int && CommonState.Activity.Groups != null)
            {
                var group = CommonState.Activity.Groups.FirstOrDefault(g => g.activityGroupId == (int)value);

                if (group != null && !string.IsNullOrEmpty(group.groupName))
                {
                    return group.groupName.ToUpper();
                }

                return "";
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    /// <summary>
    /// Formats a number of seconds as hh:mm:ss. Only a boxed double is accepted; any other value,
    /// including a boxed int, shows "00:00:00".
    /// </summary>
    public sealed class DurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (value is double)
            {
                var timeSpan = TimeSpan.FromSeconds((double)value);
                // The hh specifier is the hours component, not total hours, so whole days are
                // dropped. For example, 90000 seconds (1 day 1 hour) displays as "01:00:00".
                return timeSpan.ToString(@"hh\:mm\:ss");
            }

            return "00:00:00";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    #endregion

    #region User Profile

    /// <summary>
    /// Applies the parameter as a composite format string to the value, or returns the value
    /// untouched when there is no parameter.
    /// </summary>
    public class StringFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null) return value;

            // A non-string parameter makes the (string) cast throw InvalidCastException. A value
            // of null formats as an empty placeholder.
            return string.Format((string)parameter, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           CultureInfo culture)
        {
            return value;
        }
    }

    public sealed class WeightUnitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            if (CommonState.IsImperial)
            {
                return "lbs";
            }
            else
            {
                return "kg";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    public sealed class SensorIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // Fallback glyph code returned when the tag gives no activity icon.
            var iconDefault = "\uE12F";

            var sensor = value as SensorKitSDK.SensorModel;
            // Uses the activity icon only when the sensor's Tag parses, case-insensitively, into
            // both SensorTagsEnum and ActivityTypesEnum.
            if (sensor?.Tag != null)
            {
                // If tag match with activitytype then use activitytype icon
                if (Enum.TryParse(sensor.Tag, true, out SensorKitSDK.SensorTagsEnum sensorTag) && Enum.TryParse(sensor.Tag, true, out ActivityTypesEnum activityType))
                {
                    // Enum.TryParse also accepts numeric strings, so both parses can succeed with
                    // members of different names. This name comparison keeps the activity icon to
                    // tags whose names agree in both enums.
                    if (activityType.ToString() == sensorTag.ToString())
                        return ActivityType.GetActivityFontIconById((int)activityType);
                }
            }

            return iconDefault;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    public sealed class SensorTagConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // Shows the sensor's own Tag when it has one, otherwise the localized Resources.Tag
            // text.
            var sensor = value as SensorKitSDK.SensorModel;
            if (sensor?.Tag != null)
            {
                return sensor.Tag;
            }

            return ElbeRio.Properties.Resources.Tag;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    public sealed class ActivityIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // A boxed int yields its value. Any other value, including null, yields the icon for
            // id 0.
            var activityTypeId = value as int?;
            if (activityTypeId != null)
            {
                return ActivityType.GetActivityFontIconById((int)activityTypeId);
            }

            return ActivityType.GetActivityFontIconById(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    public sealed class SensorTypesIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // value.ToString() throws NullReferenceException on a null value. The parse is
            // case-sensitive and also accepts numeric strings. Text that fails to parse maps to
            // the Unknown sensor icon.
            if (Enum.TryParse(value.ToString(), out SensorKitSDK.SensorItemTypes type))
            {
                return SensorsModel.GetSensorItemIconById(type);
            }

            return SensorsModel.GetSensorItemIconById(SensorKitSDK.SensorItemTypes.Unknown);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    public sealed class SensorImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            // Builds an image file name from the lowercased Model of a SensorInformation. A null
            // or non-matching value gives "sensor_default.png".
            var sensor = value as SensorKitSDK.SensorInformation;
            if (sensor != null)
            {
                return $"sensor_{sensor.Model.ToString().ToLower()}.png";
            }

            return "sensor_default.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    /// <summary>
    /// Static helpers used from XAML code-behind.
    /// </summary>
    public class XamlHelpers
    {
        /// <summary>
        /// Decides which value a Slider should take when newValue is proposed over oldValue, using
        /// the slider's current Minimum and Maximum.
        /// </summary>
        public static double CoerceValue(Slider slider, double oldValue, double newValue)
        {
            var min = slider.Minimum;
            var max = slider.Maximum;
            var currentValue = oldValue;
            var proposedValue = newValue;

            // A proposal that differs from the old value and lies within [min, max] is accepted
            // as-is.
            if (proposedValue != currentValue && proposedValue >= min && proposedValue <= max)
                return proposedValue;
            // An old value outside the range snaps to the bound it crossed, whatever the proposal
            // was. With min 0 and max 10, old -3 and new 20 give 0.
            if (currentValue < min)
                return min;
            // Otherwise the proposal is clamped. With min 0 and max 10, old 5 and new 12 give 10,
            // and old 5 and new 5 give 5.
            if (currentValue > max)
                return max;
            else
                return Math.Max(min, Math.Min(max, proposedValue));
        }
    }

    /// <summary>
    /// Same shape as SpeedConverter: a boxed double is required and a string parameter is used as
    /// the format. The number comes from MathHelper.ConvertToG.
    /// </summary>
    public sealed class GConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            var showTxt = false;

            if (parameter != null && parameter is string)
            {
                showTxt = true;
            }

            var g = 0.0;

            g = MathHelper.ConvertToG((double)value);

            if (showTxt)
            {
                return string.Format(parameter as string, g);
            }
            else
            {
                return g;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            return value;
        }
    }

    #endregion

}
