/*
 * Defines a lap record that is stored in the "Lap" table and bound to the UI. Each stored value
 * sits in a private field whose setter goes through the inherited SetValue, and a set of getters
 * derive display values from those fields on every read. Two setters push values into other
 * members. distance copies itself into cumulativeDistance, and activityType resolves the activity
 * object that splitDistance later reads, so the order in which a caller assigns these matters.
 * Several getters read shared app state through CommonState, so their results depend on the loaded
 * account and tracking items. LapGroup is a separate flat holder for a group header's totals and
 * color.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using BelroVik;

namespace BelroVik
{
    /// <summary>
    /// Members tagged JsonProperty are the wire fields. The computed getters carry IgnoreDataMember
    /// so the serializer skips them, and they are rebuilt from the stored fields on each read.
    /// </summary>
    [DataTable("Lap")]
	[DataContract]
    public class Lap : ViewModel
    {
        public Lap()
        {
        }
        private int _id;

        [JsonProperty("id")]
        public int Id 
		{
			get 
			{ 
				return _id; 
			}

			set 
			{
				SetValue(ref _id, value, nameof(Id));
			}
		}

        /// <summary>
        /// Compared with the signed-in profile's userId in IsMyLap; a null or empty value also
        /// feeds that getter's second test.
        /// </summary>
        private string _userId;

        [JsonProperty("userId")]
        public string userId
        {
            get 
			{ 
				return _userId; 
			}

            set 
			{
                SetValue(ref _userId, value, nameof(userId));
            }
        }

        /// <summary>
        /// Keeps the moment together with its UTC offset. LapDisplayName formats it with the
        /// short-time pattern, and LapDateTime strips the offset.
        /// </summary>
        private DateTimeOffset _activityTime;
        [JsonProperty("activityTime")]
        [JsonConverter(typeof(DtoPreservingOffsetConverter))]
        public DateTimeOffset activityTime
        {
            get 
			{ 
				return _activityTime; 
			}

            set 
			{
                SetValue(ref _activityTime, value, nameof(activityTime));
            }
        }
        private double _low;
        [JsonProperty("low")]
        public double Low 
		{
			get 
			{ 
				return _low; 
			}

			set 
			{
				SetValue(ref _low, value, nameof(Low));
			}
		}

        private double _high;
        [JsonProperty("high")]
        public double High 
		{
			get 
			{ 
				return _high; 
			}

			set 
			{
				SetValue(ref _high, value, nameof(High));
			}
		}

        private double _maxSpeed;
        [JsonProperty("maxSpeed")]
        public double MaxSpeed
        {
            get
            {
                return _maxSpeed;
            }

            set
            {
                SetValue(ref _maxSpeed, value, nameof(MaxSpeed));
            }
        }

        private double _averageSpeed;
        [JsonProperty("averageSpeed")]
        public double AverageSpeed
        {
            get
            {
                return _averageSpeed;
            }

            set
            {
                SetValue(ref _averageSpeed, value, nameof(AverageSpeed));
            }
        }

        private double _duration;
        [JsonProperty("duration")]
        public double Duration
        {
            get
            {
                return _duration;
            }

            set
            {
                // Pace is named alongside Duration because Pace's getter divides Duration, so
                // anything bound to Pace needs to learn when Duration changes.
                SetValue(ref _duration, value, nameof(Duration), nameof(Pace));
            }

        }

        /// <summary>
        /// Returns Duration per unit of distance; for example, Duration 600 and distance 1500 give
        /// 0.4. A zero or negative distance returns 0 instead of dividing. This value is separate
        /// from the stored pace field further down, which travels as "pace".
        /// </summary>
        [IgnoreDataMember]
        public double Pace
        {
            get
            {
                if (distance > 0)
                    return Duration / distance;
                else
                    return 0;
            }
        }

        private double _latitudeLow;
        [JsonProperty("latitudeLow")]
        public double LatitudeLow
        {
            get
            {
                return _latitudeLow;
            }

            set
            {
                SetValue(ref _latitudeLow, value, nameof(LatitudeLow));
            }
        }

        private double _latitudeHigh;
        [JsonProperty("latitudeHigh")]
        public double LatitudeHigh
        {
            get
            {
                return _latitudeHigh;
            }

            set
            {
                SetValue(ref _latitudeHigh, value, nameof(LatitudeHigh));
            }
        }

        private double _longitudeLow;
        [JsonProperty("longitudeLow")]
        public double LongitudeLow
        {
            get
            {
                return _longitudeLow;
            }

            set
            {
                SetValue(ref _longitudeLow, value, nameof(LongitudeLow));
            }
        }

        private double _longitudeHigh;
        [JsonProperty("longitudeHigh")]
        public double LongitudeHigh
        {
            get
            {
                return _longitudeHigh;
            }

            set
            {
                SetValue(ref _longitudeHigh, value, nameof(LongitudeHigh));
            }
        }

        /// <summary>
        /// Serialized under the short key "isRunGoal" rather than the property name, and the three
        /// goal flags below use short keys the same way. Renaming a JsonProperty value changes the
        /// key used on the wire.
        /// </summary>
        private bool _isTodayRunGoalAchieved;
        [JsonProperty("isRunGoal")]
        public bool IsTodayRunGoalAchieved
        {
            get
            {
                return _isTodayRunGoalAchieved;
            }

            set
            {
                SetValue(ref _isTodayRunGoalAchieved, value, nameof(IsTodayRunGoalAchieved));
            }
        }

        private bool _isTodayVertGoalAchieved;
        [JsonProperty("isVertGoal")]
        public bool IsTodayVertGoalAchieved
        {
            get
            {
                return _isTodayVertGoalAchieved;
            }

            set
            {
                SetValue(ref _isTodayVertGoalAchieved, value, nameof(IsTodayVertGoalAchieved));
            }
        }

        private bool _isTodayDistanceGoalAchieved;
        [JsonProperty("isDistGoal")]
        public bool IsTodayDistanceGoalAchieved
        {
            get
            {
                return _isTodayDistanceGoalAchieved;
            }

            set
            {
                SetValue(ref _isTodayDistanceGoalAchieved, value, nameof(IsTodayDistanceGoalAchieved));
            }
        }

        private bool _isTodayTimeGoalAchieved;
        [JsonProperty("isTimeGoal")]
        public bool IsTodayTimeGoalAchieved 
		{
			get 
			{ 
				return _isTodayTimeGoalAchieved; 
			}

			set 
			{
				SetValue(ref _isTodayTimeGoalAchieved, value, nameof(IsTodayTimeGoalAchieved));
			}
		}

        /// <summary>
        /// LiftName is the second choice for LapDisplayName when no piste name is present; LiftId
        /// itself is not read by any getter here.
        /// </summary>
        private int _liftId;
        [JsonProperty("liftId")]
        public int LiftId 
		{
			get 
			{ 
				return _liftId; 
			}

			set 
			{
				SetValue(ref _liftId, value, nameof(LiftId));
			}
		}

        private string _liftName;
        [JsonProperty("liftName")]
        public string LiftName 
		{
			get 
			{ 
				return _liftName; 
			}

			set 
			{
				SetValue(ref _liftName, value, nameof(LiftName));
			}
		}

        private int _pisteId;
        [JsonProperty("pisteId")]
        public int PisteId 
		{
			get 
			{ 
				return _pisteId; 
			}

			set 
			{
				SetValue(ref _pisteId, value, nameof(PisteId));
			}
		}

        /// <summary>
        /// Checked first by LapDisplayName: any non-empty piste name wins over the lift name and
        /// the activity-based label.
        /// </summary>
        private string _pisteName;
        [JsonProperty("pisteName")]
        public string PisteName 
		{
			get 
			{ 
				return _pisteName; 
			}

			set 
			{
				SetValue(ref _pisteName, value, nameof(PisteName));
			}
		}

        private int _resortId;
        [JsonProperty("resortId")]
        public int resortId
        {
            get
            {
                return _resortId;
            }

            set
            {
                SetValue(ref _resortId, value, nameof(resortId));
            }
        }

        private double _distance;
        [JsonProperty("distance")]
        public double distance
        {
            get
            {
                return _distance;
            }

            set
            {
                SetValue(ref _distance, value, nameof(distance));
				// Every distance assignment overwrites cumulativeDistance with the same value. A
				// caller that needs a different running total must therefore set
				// cumulativeDistance after distance, not before.
				cumulativeDistance = _distance;
			}
		}

        private double _kcal;
        [JsonProperty("kcal")]
        public double kcal
        {
            get
            {
                return _kcal;
            }

            set
            {
                SetValue(ref _kcal, value, nameof(kcal));
            }
        }

        private double _airTimeSec;
        [JsonProperty("airTimeSec")]
        public double airTimeSec
        {
            get
            {
                return _airTimeSec;
            }

            set
            {
                SetValue(ref _airTimeSec, value, nameof(airTimeSec));
            }
        }

        private double _targetPace;
        [JsonProperty("targetPace")]
        public double targetPace
        {
            get
            {
                return _targetPace;
            }

            set
            {
                SetValue(ref _targetPace, value, nameof(targetPace));
            }
        }

        private int _activityType;
        [JsonProperty("activityType")]
        public int activityType
        {
            get
            {
                return _activityType;
            }

            set
            {
                SetValue(ref _activityType, value, nameof(activityType));
                // Setting the numeric type also looks up the matching ActivityType object and
                // stores it in activity, which splitDistance depends on. Assigning activity
                // directly does not update activityType, so the two can drift apart that way.
                activity = ActivityTypeModel.GetActivityById(value);
            }
        }

        /// <summary>
        /// Not serialized; on load it is filled in through the activityType setter when the
        /// serializer assigns that property.
        /// </summary>
        private ActivityType _activity;
        [IgnoreDataMember]
        public ActivityType activity
        {
            get
            {
                return _activity;
            }

            set
            {
                SetValue(ref _activity, value, nameof(activity));
            }
        }

        private double _vertical;
        [JsonProperty("vertical")]
        public double vertical
        {
            get
            {
                return _vertical;
            }

            set
            {
                SetValue(ref _vertical, value, nameof(vertical));
            }
        }

        private string _name;
        [JsonProperty("name")]
        public string name
        {
            get
            {
                return _name;
            }

            set
            {
                SetValue(ref _name, value, nameof(name));
            }
        }

        private string _desc;
        [JsonProperty("description")]
        public string description
        {
            get
            {
                return _desc;
            }

            set
            {
                SetValue(ref _desc, value, nameof(description));
            }
        }

        private double _rating;
        [JsonProperty("rating")]
        public double rating
        {
            get
            {
                return _rating;
            }

            set
            {
                SetValue(ref _rating, value, nameof(rating));
            }
        }

        private double _slope;
        [JsonProperty("slope")]
        public double slope
        {
            get
            {
                return _slope;
            }

            set
            {
                SetValue(ref _slope, value, nameof(slope));
            }
        }

        /// <summary>
        /// The stored value sent as "pace". Unlike Pace, it is not derived from Duration and
        /// distance.
        /// </summary>
        private double _pace;
        [JsonProperty("pace")]
        public double pace
        {
            get
            {
                return _pace;
            }

            set
            {
                SetValue(ref _pace, value, nameof(pace));
            }
        }

        private int _steps;
        [JsonProperty("steps")]
        public int steps
        {
            get
            {
                return _steps;
            }

            set
            {
                SetValue(ref _steps, value, nameof(steps));
            }
        }

        /// <summary>
        /// True when any of the four goal flags is set; for example, meeting only the vertical goal
        /// still counts. LapColorString picks its color from this.
        /// </summary>
        [IgnoreDataMember]
        public bool IsGoalAchieved
        {
            get 
			{
			    return IsTodayRunGoalAchieved || IsTodayVertGoalAchieved || IsTodayDistanceGoalAchieved || IsTodayTimeGoalAchieved;
			}
        }

        /// <summary>
        /// A plain auto-property with no change notification and no serialization, so it holds only
        /// what the caller sets at runtime.
        /// </summary>
        [IgnoreDataMember]
        public SnowReport LapResort
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the raw vertical value unchanged; the converted form is VerticalTotalConverted.
        /// </summary>
        [IgnoreDataMember]
        public double VerticalTotal
        {
            get { return vertical; }
        }

        [IgnoreDataMember]
        public string LapColorString
        {
            // Returns #AARRGGBB color strings with full alpha, one for goal laps and one for all
            // others.
            get
            {
                if (IsGoalAchieved)
                    return "#FFa02c2c";
                else
                    return "#FF4e9081";
            }
        }

        [IgnoreDataMember]
        public TimeSpan ActivityDuration
        {
            get
            {
                // Duration is read as seconds, so 90 gives 00:01:30.
                return TimeSpan.FromSeconds(Duration);
            }
        }

        [IgnoreDataMember]
        public string LapDisplayName
        {
            // Tries the label sources in a fixed order: piste name, then lift name, then the
            // tracking item's activity name followed by activityTime's short time, and finally
            // "Lap" plus that time. Null and empty names are both skipped.
            get
            {
                if (!String.IsNullOrEmpty(PisteName))
                {
                    return this.PisteName;
                }
                else if (!String.IsNullOrEmpty(LiftName))
                {
                    return this.LiftName;
                }
                else
                {
                    // This local is a lookup in CommonState's tracking list by activityTypeId and
                    // hides the activity property. It is null when no tracking item carries this
                    // lap's activityType.
                    var activity = CommonState.Activity.TrackingItems.FirstOrDefault(a => a.activityTypeId == activityType);
                    if (activity != null)
                    {
                        return string.Format("{0} {1:t}", activity.activityName, activityTime);
                    }
                    else
                    {
                        return string.Format("Lap {0:t}", activityTime);
                    }
                }
            }
        }

        /// <summary>
        /// All unit conversions here are delegated to MathHelper; distances and vertical use
        /// ConvertMeters and speed uses ConvertSpeed.
        /// </summary>
        [IgnoreDataMember]
        public double VerticalTotalConverted
        {
            get
            {
                return MathHelper.ConvertMeters(vertical);
            }
        }

        [IgnoreDataMember]
        public double AverageSpeedConverted
        {
            get
            {
                return MathHelper.ConvertSpeed(AverageSpeed);
            }
        }

        [IgnoreDataMember]
        public double DistanceConverted
        {
            get
            {
                return MathHelper.ConvertMeters(distance);
            }
        }

        [IgnoreDataMember]
        public bool IsMyLap
        {
            get
            {
                // True when the loaded profile's userId equals this lap's, or when the lap has Id
                // 0 and no userId. With no profile loaded, only the second test can pass; for
                // example, a new lap with Id 0 and userId null counts as mine.
                return ((CommonState.Account.UserProfile != null && CommonState.Account.UserProfile.userId == userId)
                    || (Id == 0 && string.IsNullOrEmpty(userId)));
            }
        }

        [IgnoreDataMember]
        public string activitySymbol
        {
            get
            {
                // Resolved on every read from the numeric activityType, not from the activity
                // object.
                return ActivityType.GetSymbolById(activityType);
            }
        }

         private double _cumulativeDistance;

        [IgnoreDataMember]
        public double cumulativeDistance
        {
            get
            {
                return _cumulativeDistance;
            }

            set
            {
                // splitDistance is named as well because its getter can return this value.
                SetValue(ref _cumulativeDistance, value, nameof(cumulativeDistance), nameof(splitDistance));
            }
        }

        [IgnoreDataMember]
        public double splitDistance
        {
            // A calcMethod of 0 returns this lap's own distance, and any other value returns
            // cumulativeDistance. The getter reads activity.calcMethod, so activity must already
            // be set, normally through activityType, before it runs.
            get
            {
                if (activity.calcMethod == 0)
                {
                    return distance;
                }
                else
                {
                    return cumulativeDistance;
                }
            }
        }

        [IgnoreDataMember]
        public DateTime LapDateTime
        {
            get
            {
                // DateTimeOffset.DateTime drops the offset and keeps the clock time, so 09:00 at
                // +02:00 stays 09:00 with an Unspecified kind.
                return activityTime.DateTime;
            }
        }
    }

    /// <summary>
    /// Plain holder that callers fill with a group's start time, summed vertical and run count.
    /// Unlike Lap, it raises no change notifications, and its color follows IsGoalAchieved just as
    /// LapColorString does for a lap.
    /// </summary>
    public class LapGroup
    {
        public DateTimeOffset StartTime { get; set; }
        public double VerticalTotal { get; set; }
        public int RunCount { get; set; }
        public bool IsGoalAchieved { get; set; }
        public string LapGroupColor
        {
            get
            {
                if (IsGoalAchieved)
                    return "#FF8B10D1";
                else
                    return "#FF0F546D";

            }
        }
    }
}
