/*
 * Models one day's aggregated activity for a user, stored in the "LapDailySummary" table and bound
 * to the UI through the inherited SetValue. Each goal-flag setter also names IsGoalAchieved and
 * "LapSummaryColorString" beside its own name, and the distance setter names
 * DistanceDisplayConverted, because those getters read the changed field. The activityTypes string
 * is parsed on demand into a cached list of ActivityType objects. ActivityImage and ActivityIcon
 * read the last entry of that list. Unit conversions are delegated to MathHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
namespace BelroVik
{
    /// <summary>
    /// Members tagged JsonProperty map to the stored columns by the key given; the IgnoreDataMember
    /// getters are computed on read and never sent.
    /// </summary>
    [DataTable("LapDailySummary")]
	[DataContract]
	public class LapDailySummary : ViewModel
    {
		public LapDailySummary()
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
        /// A plain DateTime with no offset, unlike the DateTimeOffset that Lap uses for its
        /// timestamp.
        /// </summary>
        private DateTime _runDate;
        [JsonProperty("runDate")]
        public DateTime runDate
        {
            get
            {
                return _runDate;
            }

            set
            {
                SetValue(ref _runDate, value, nameof(runDate));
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

        private int _runCount;
        [JsonProperty("runCount")]
        public int runCount
        {
            get 
			{ 
				return _runCount; 
			}

            set 
			{
                SetValue(ref _runCount, value, nameof(runCount));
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

        private double _dayRunDuration;
        [JsonProperty("dayRunDuration")]
        public double dayRunDuration
        {
            get
            {
                return _dayRunDuration;
            }

            set
            {
                SetValue(ref _dayRunDuration, value, nameof(dayRunDuration));
            }
        }

        private DateTime _dayFistRunTime;
        /// <summary>
        /// The key keeps the spelling "dayFistRunTime", matching the property. Changing the
        /// JsonProperty value would change the key expected on the wire.
        /// </summary>
        [JsonProperty("dayFistRunTime")]
        public DateTime dayFistRunTime
        {
            get
            {
                return _dayFistRunTime;
            }

            set
            {
                SetValue(ref _dayFistRunTime, value, nameof(dayFistRunTime));
            }
        }

        private DateTime _dayLastRunTime;
        [JsonProperty("dayLastRunTime")]
        public DateTime dayLastRunTime
        {
            get
            {
                return _dayLastRunTime;
            }

            set
            {
                SetValue(ref _dayLastRunTime, value, nameof(dayLastRunTime));
            }
        }

        private double _dayActivityTotalDuration;
        [JsonProperty("dayActivityTotalDuration")]
        public double dayActivityTotalDuration
        {
            get
            {
                return _dayActivityTotalDuration;
            }

            set
            {
                SetValue(ref _dayActivityTotalDuration, value, nameof(dayActivityTotalDuration));
            }
        }

        private bool _isRunGoalAchieved;
        [JsonProperty("isRunGoalAchieved")]
        public bool isRunGoalAchieved
        {
            get
            {
                return _isRunGoalAchieved;
            }

            set
            {
                // IsGoalAchieved ORs this flag with the other three, so its name is passed here
                // too, along with the literal name "LapSummaryColorString". The other three goal
                // setters pass the same two names.
                SetValue(ref _isRunGoalAchieved, value, nameof(isRunGoalAchieved), nameof(IsGoalAchieved), "LapSummaryColorString");
            }
        }

        private bool _isVertGoalAchieved;
        [JsonProperty("isVertGoalAchieved")]
        public bool isVertGoalAchieved
        {
            get
            {
                return _isVertGoalAchieved;
            }

            set
            {
                SetValue(ref _isVertGoalAchieved, value, nameof(isVertGoalAchieved), nameof(IsGoalAchieved), "LapSummaryColorString");
            }
        }

        private bool _isDistGoal;
        /// <summary>
        /// The wire keys for the distance and time goals are "isDistGoal" and "isTimeGoal", shorter
        /// than the run and vertical keys above.
        /// </summary>
        [JsonProperty("isDistGoal")]
        public bool isDistGoal
        {
            get
            {
                return _isDistGoal;
            }

            set
            {
                SetValue(ref _isDistGoal, value, nameof(isDistGoal), nameof(IsGoalAchieved), "LapSummaryColorString");
            }
        }

        private bool _isTimeGoal;
        [JsonProperty("isTimeGoal")]
        public bool isTimeGoal
        {
            get 
			{ 
				return _isTimeGoal; 
			}

            set 
			{
                SetValue(ref _isTimeGoal, value, nameof(isTimeGoal), nameof(IsGoalAchieved), "LapSummaryColorString");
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
                // DistanceDisplayConverted reads distance, so its name is passed as well;
                // DistanceConverted is not listed.
                SetValue(ref _distance, value, nameof(distance), nameof(DistanceDisplayConverted));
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

        private string _activityTypes;
        [JsonProperty("activityTypes")]
        public string activityTypes
        {
            get
            {
                return _activityTypes;
            }

            set
            {
                // SummaryActivityTypes and ActivityImage derive from this string and are named
                // here. Their values still come from the cache below, which this setter does not
                // clear.
                SetValue(ref _activityTypes, value, nameof(activityTypes), nameof(SummaryActivityTypes), nameof(ActivityImage));
            }
        }

		/// <summary>
		/// Starts as an empty list, so the first read of SummaryActivityTypes triggers a parse.
		/// </summary>
		List<ActivityType> _summaryActivityTypes = new List<ActivityType>();

        [IgnoreDataMember]
		public List<ActivityType> SummaryActivityTypes
        {
            get
            {
				// Parses again only while the cache is null or empty. Once it holds items, the
				// cached list is returned and later activityTypes values are not re-parsed. A
				// string that parses to an empty list is parsed again on every read.
				if (this._summaryActivityTypes == null || this._summaryActivityTypes.Count == 0)
				{
                	this._summaryActivityTypes = ActivityTypeModel.ParseActivityTypes(this.activityTypes);
				}
				return this._summaryActivityTypes;
            }
        }

        [IgnoreDataMember]
        public string ActivityImage
        {
            get
            {
				// LastOrDefault returns null on an empty list, which makes this getter return null
				// when no types are present.
				var act = this.SummaryActivityTypes.LastOrDefault(); // choose the last one
				return act != null ? act.image : null;
			}
		}

        [IgnoreDataMember]
        public string ActivityIcon
        {
            get
            {
				var act = this.SummaryActivityTypes.LastOrDefault(); // choose the last one
				// Follows the same rule as ActivityImage: the last parsed entry's icon, or null
				// when the list is empty.
				return act != null ? act.activityIcon : null;
			}
		}

		private int _picCount;
        [JsonProperty("picCount")]
        public int picCount
        {
            get
            {
                return _picCount;
            }

            set
            {
                SetValue(ref _picCount, value, nameof(picCount));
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

        [IgnoreDataMember]
        public bool IsGoalAchieved
        {
            // True when any of the four daily goal flags is set; for example, isTimeGoal alone
            // makes it true.
            get { return isRunGoalAchieved || isVertGoalAchieved || isDistGoal || isTimeGoal; }
        }

        [IgnoreDataMember]
        public double VerticalTotalConverted
        {
            get
            {
                return MathHelper.ConvertMeters(vertical);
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
        public double DistanceDisplayConverted
        {
            get
            {
                // Goes through MathHelper.ConvertDistance, a separate conversion from the
                // ConvertMeters call used by DistanceConverted on the same distance.
                return MathHelper.ConvertDistance(distance);
            }
        }

		public string GetHumanReadable()
		{
			return null;
		}
    }
}
