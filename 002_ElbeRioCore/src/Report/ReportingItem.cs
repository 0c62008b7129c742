/*
 * Reads one named property from an observed source object by reflection and turns its value into
 * display text, a unit and an icon, with ReportingType choosing the conversion and format. Setting
 * Source subscribes to its PropertyChanged event, and a change to the watched property raises a
 * change for DisplayValue so that a bound view reads it again. DisplayValue reads the value
 * through GetDouble, GetTimeSpan, GetString or GetIntString, each of which goes through
 * GetProperty, which searches up the inheritance chain for the property. Some report types ignore
 * the source value and read shared state in CommonState, yet they still return null while Source
 * is null.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using SensorKit;
namespace BelroVik
{
    /// <summary>
    /// Title, Icon and IsPro store their values through SetValue from ViewModel; ReportId,
    /// PropertyClass, GroupName, PropertyName and ReportingType are plain auto-properties that
    /// raise no notification.
    /// </summary>
    public class ReportingItem : ViewModel
    {
        public int ReportId { get; set; }
        public string PropertyClass { get; set; }

        private INotifyPropertyChanged _source;
        public INotifyPropertyChanged Source {
            get { return _source; }
            set {
                // A null value clears the source without subscribing to anything.
                _source = value;
                if(_source != null) {
                    _source.PropertyChanged += _source_PropertyChanged;
                }
            }
        }
        /// <summary>
        /// Only a change to the property named by PropertyName matters here, and only DisplayValue
        /// is re-raised; DisplayIcon and DisplayUnit are not re-announced.
        /// </summary>
        private void _source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PropertyName) {
                OnPropertyChanged(nameof(DisplayValue));
            }
        }
        public object SourceValue { get; set; }
        public string PropertyName { get; set; }
        public ReportingValueType ReportingType { get; set; }
        private string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                SetValue(ref _title, value, nameof(Title));
            }
        }
        private string _icon;
        public string Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                // DisplayImage and DisplayImageLight are listed with Icon because both are built
                // from _icon.
                SetValue(ref _icon, value, nameof(Icon), nameof(DisplayImage), nameof(DisplayImageLight));
            }
        }

        public string GroupName { get; set; }
        /// <summary>
        /// For example, an Icon of "run" gives "run.png".
        /// </summary>
        public string DisplayImage { get => $"{_icon}.png"; }
        /// <summary>
        /// Trend items pick an arrow from the sign of the value, and every other type looks up the
        /// glyph for Icon.
        /// </summary>
        public string DisplayIcon 
        { 
            get 
            {
                if (ReportingType == ReportingValueType.Trend) 
                {
                    // With no source, the value counts as 0, so no arrow is shown; this also keeps
                    // GetProperty from being called on a null Source.
                    var val = Source == null ? 0 : GetDouble();
                    if (val < 0)
                    {
                        return ReportingModel.GetCharById("down");
                    }
                    else if (val > 0)
                    {
                        return ReportingModel.GetCharById("up");
                    }
                    // A value of exactly zero gives no glyph.
                    return null;
                }
                return ReportingModel.GetCharById(Icon); 
            } 
        }
        /// <summary>
        /// For an Icon of "run", this gives "light_run.png".
        /// </summary>
        public string DisplayImageLight { get => $"light_{_icon}.png"; }
        private bool _isPro;
        public bool IsPro
        {
            get
            {
                return _isPro;
            }
            set
            {
                SetValue(ref _isPro, value, nameof(IsPro), nameof(IsLicensed));
            }
        }
        /// <summary>
        /// Non-pro items are always licensed, and pro items need an active season pass; setting
        /// IsPro notifies this property, but a change of license state does not.
        /// </summary>
        public bool IsLicensed { get => CommonState.License.IsActiveSeasonPass || !IsPro; }
        /// <summary>
        /// Any exception while reading or formatting is logged and shown as null. For example, a
        /// PropertyName that matches no property makes GetProperty call GetValue on a null
        /// PropertyInfo, which throws.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                try
                {
                    if (Source == null)
                    {
                        return null;
                    }
                    switch (ReportingType)
                    {
                        case ReportingValueType.Distance:
                            return GetDistance();
                        case ReportingValueType.Vertical:
                            return GetDouble().ConvertFt().KiloFormat();
                        case ReportingValueType.Ft:
                            // With a converted value of 12.25, F0 gives "12" and PreciseFt's F2
                            // gives "12.25"; the decimal separator follows the current culture.
                            return GetDouble().ConvertFt().ToString("F0");
                        case ReportingValueType.PreciseFt:
                            return GetDouble().ConvertFt().ToString("F2");
                        case ReportingValueType.SourceInt:
                            return GetIntString();
                        case ReportingValueType.Percent:
                            // P0 multiplies by 100, so 0.25 is shown as 25 percent, with the
                            // culture's percent layout.
                            return GetDouble().ToString("P0");
                        case ReportingValueType.SourceString:
                            return GetString();
                        case ReportingValueType.Uri:
                            return "...";
                        case ReportingValueType.PhoneCall:
                            return GetString();
                        case ReportingValueType.Calories:
                            return GetDouble().KiloFormat();
                        case ReportingValueType.DoubleKilo:
                            return GetDouble().KiloFormat();
                        case ReportingValueType.SourceTime:
                            // The custom "h" specifier shows only the Hours component, so whole
                            // days are left out, and minutes are not zero-padded: 1 h 5 min 7 s
                            // gives "1:5:07".
                            return GetTimeSpan().ToString(@"h\:m\:ss");
                        //Used as an alternative time format for showing milliseconds
                        case ReportingValueType.SourcePreciseTime:
                            // "ff" shows hundredths by cutting off the rest, so 1.237 seconds
                            // gives "0:0:01.23".
                            return GetTimeSpan().ToString(@"h\:m\:ss\.ff");
                        case ReportingValueType.Hydration:
                            var l = GetDouble().ConvertLiters();

                            return l.ToString("F1");
                        case ReportingValueType.Cadence:
                            return GetDouble().ToString("F0");
                        case ReportingValueType.ActivityDuration:
                            // This case and the CommonState cases below read shared state rather
                            // than the source property.
                            return CommonState.LocationData.ActivityDuration.ToString(@"h\:m\:ss");
                        case ReportingValueType.Pace:
                            return GetTimeSpan().ToString(@"h\:m\:ss");
                        case ReportingValueType.ActivityAirtime:
                            return CommonState.Account.LapSummary.ActivityMetrics.airTimeSpan.ToString(@"h\:m\:ss");
                        case ReportingValueType.TodayCalories:
                            return CommonState.Account.LapSummary.TodayMetrics.Calories.KiloFormat();
                        case ReportingValueType.MaxSpeed:
                            return string.Format("{0:F1}", CommonState.Account.LapSummary.TodayMetrics.MaxSpeed.ConvertSpeed());
                        case ReportingValueType.SourceSpeed:
                            return string.Format("{0:F1}", GetDouble().ConvertSpeed());
                        case ReportingValueType.AverageSpeed:
                            return string.Format("{0:F1}", CommonState.Account.LapSummary.TodayMetrics.AverageSpeed.ConvertSpeed());
                        case ReportingValueType.Elevation:
                            // When there is no last position, the null-conditional yields null.
                            return CommonState.LocationData.LastPosition?.Altitude.ConvertVerticalKiloFormat();
                        case ReportingValueType.ElevationGain:
                            return CommonState.Account.LapSummary.TodayMetrics.Vertical.ConvertVerticalKiloFormat();
                        case ReportingValueType.Splits:
                            return CommonState.Account.LapSummary.TodayMetrics.RunCount.ToString();
                        case ReportingValueType.Descents:
                            return CommonState.Account.LapSummary.TodayMetrics.RunCount.ToString();
                        case ReportingValueType.Incline:
                            return string.Format("{0:F1}", CommonState.Account.LapSummary.ActivityMetrics.Slope);
                        case ReportingValueType.Weight:
                            return string.Format("{0:F1}", GetDouble().ConvertWeight());
                        case ReportingValueType.WeightGoals:
                            return string.Format("{0:F1}", GetDouble().ConvertWeight());
                        // The trend value is shown as a weight, matching the lbs/kg unit in
                        // DisplayUnit.
                        case ReportingValueType.Trend:
                            return string.Format("{0:F1}", GetDouble().ConvertWeight());
                        case ReportingValueType.F1:
                            return string.Format("{0:F1}", GetDouble());
                        case ReportingValueType.BMI:
                            return string.Format("{0:F1}", GetDouble());
                        case ReportingValueType.Height:
                            return GetDouble().HeightToString();
                        case ReportingValueType.PressureHpa:
                            return GetDouble().ToString("F1");
                        default:
                            return null;
                    }
                }
                catch(Exception exx)
                {
                    Logger.WriteLine(exx);
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns a double of the PropertyName specified
        /// </summary>
        /// <returns>The double.</returns>
        public double GetDouble()
        {
            // Only boxed double or int values are read; anything else, including null, float, long
            // or decimal, counts as 0. A nullable double that has a value boxes to a double and is
            // accepted.
            var value = GetProperty();
            if (value is double dVal)
            {
                return dVal;
            }
            else if (value is int iVal)
            {
                return iVal;
            }
            else
            {
                return 0;
            }
        }

        private string GetDistance()
        {
            var dist = GetDouble();
            return string.Format("{0:F2}", dist.ConvertDistance());
        }

        private TimeSpan GetTimeSpan()
        {
            // A double is read as seconds, so 90.5 becomes 1 min 30.5 s. The property is read by
            // reflection a second time when the first check fails.
            if (GetProperty() is TimeSpan tVal)
            {
                return tVal;
            }
            else if (GetProperty() is double dVal)
            {
                return TimeSpan.FromSeconds(dVal);
            }
            return TimeSpan.FromSeconds(0);
        }

        public string GetString()
        {
            // Non-string values are not converted with ToString; they give null.
            if (GetProperty() is string stringVal)
            {
                return stringVal;
            }
            return null;
        }

        private string GetIntString()
        {
            var value = GetProperty();
            if (value is double dVal)
            {
                // The three sections cover positive, negative and zero values. The negative
                // section has no minus sign, so -1234 gives "1,234", and the zero section gives
                // "0" where "#,#" alone would give an empty string. The cast cuts off the
                // fraction, so 1234.9 gives "1,234".
                return string.Format("{0:#,#;#,#;0}", (int)dVal);
            }
            else if (value is int iVal)
            {
                return string.Format("{0:#,#;#,#;0}", iVal);
            }
            // Values of any other type, and null, show as "0".
            return "0";
        }

        /// <summary>
        /// The unit is null when there is no source or when the report type has no unit. The
        /// imperial choice is read each time, but no change is raised when it switches.
        /// </summary>
        public string DisplayUnit
        {
            get
            {
                if (Source == null)
                {
                    return null;
                }
                switch (ReportingType)
                {
                    case ReportingValueType.Distance:
                        return MathHelper.GetDistanceUnit();
                    case ReportingValueType.Vertical:
                        return CommonState.IsImperial ? "ft" : "m";
                    case ReportingValueType.Ft:
                    case ReportingValueType.PreciseFt:
                        return CommonState.IsImperial ? "ft" : "m";
                    case ReportingValueType.Calories:
                        return "cal.";
                    case ReportingValueType.Pace:
                        return MathHelper.PaceUnits;
                    case ReportingValueType.Hydration:
                        return CommonState.IsImperial ? "oz" : "L";
                    case ReportingValueType.Cadence:
                        return ElbeRio.Properties.Resources.RPM;
                    case ReportingValueType.TodayCalories:
                        return "cal.";
                    case ReportingValueType.AverageSpeed:
                        return MathHelper.SpeedUnits;
                    case ReportingValueType.MaxSpeed:
                        return MathHelper.SpeedUnits;
                    case ReportingValueType.SourceSpeed:
                        return MathHelper.SpeedUnits;
                    case ReportingValueType.Elevation:
                        return CommonState.IsImperial ? "ft" : "m";
                    case ReportingValueType.ElevationGain:
                        return CommonState.IsImperial ? "ft" : "m";
                    case ReportingValueType.Weight:
                        return CommonState.IsImperial ? "lbs" : "kg";
                    case ReportingValueType.WeightGoals:
                        return CommonState.IsImperial ? "lbs" : "kg";
                    case ReportingValueType.Trend:
                        return CommonState.IsImperial ? "lbs" : "kg";
                    case ReportingValueType.Incline:
                        return "°";
                    case ReportingValueType.PressureHpa:
                        return "hpa";
                    default:
                        return null;
                }
            }
        }


        /// <summary>
        /// Precondition: Source must be non-null, or GetType throws; DisplayValue, DisplayIcon and
        /// DisplayUnit check this first, but the public GetDouble and GetString do not. The lookup
        /// uses the runtime type of Source, not the declared interface.
        /// </summary>
        private object GetProperty()
        {
            return GetProperty(Source.GetType().GetTypeInfo(), PropertyName).GetValue(Source);
        }
        private static PropertyInfo GetProperty(TypeInfo typeInfo, string propertyName)
        {
            // GetDeclaredProperty sees only members declared on that exact type, so the search
            // recurses through BaseType until it finds a match or the chain ends, and it returns
            // null when no type declares the name.
            var pi = typeInfo.GetDeclaredProperty(propertyName);
            if (pi == null && typeInfo.BaseType != null) {
                pi = GetProperty(typeInfo.BaseType.GetTypeInfo(), propertyName);
            }
            return pi;
        }

        /// <summary>
        /// Returns this same instance as a property value.
        /// </summary>
        public ReportingItem That => this;
    }
}
