/*
 * Describes one weight reading for a user, stored in the "BodyMetrics" mobile-service table. BMI,
 * converted weight and the day-to-day trend are computed on read. The trend depends on prevWeight,
 * which is not serialized and which BodyMetricsModel fills in from the previous reading. BMI reads
 * height and sex from the shared CommonState account profile, so it changes when that profile
 * changes.
 */
using System;
using System.Runtime.Serialization;

using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;

using SensorKit;

namespace BelroVik
{
    [DataContract]
    [DataTable("BodyMetrics")]
    public class BodyMetrics : ViewModel
    {
        string _id;
        DateTime _createdAt;
        string _userId;
        DateTimeOffset _activityTime;
        double _weight;
        double _prevWeight;

        public BodyMetrics()
        {
        }

        [JsonProperty(PropertyName = "id")]
        public string id
        {
            get { return _id; }
            set { SetValue(ref _id, value, "id"); }
        }

        /// <summary>
        /// Mapped to the service's "__createdAt" column; BodyMetricsModel sorts cloud results by
        /// it.
        /// </summary>
        [JsonProperty(PropertyName = "__createdAt")]
        public DateTime createdAt
        {
            get { return _createdAt; }
            set { SetValue(ref _createdAt, value, "createdAt"); }
        }

        [DataMember]
        public string userId
        {
            get { return _userId; }
            set { SetValue(ref _userId, value, "userId"); }
        }

        /// <summary>
        /// Kept as a DateTimeOffset and serialized through DtoPreservingOffsetConverter;
        /// activityDateTime exposes its DateTime part.
        /// </summary>
        [JsonProperty(PropertyName = "activityTime")]
        [JsonConverter(typeof(DtoPreservingOffsetConverter))]
        public DateTimeOffset activityTime
        {
            get { return _activityTime; }
            set { SetValue(ref _activityTime, value, "activityTime", "activityDateTime"); }
        }

        [DataMember]
        public double weight
        {
            get { return _weight; }
            // Every value derived from weight is named in the SetValue call, so that all of them
            // refresh together.
            set { SetValue(ref _weight, value, "weight", "BMI", "weightConverted", "trend", "trendConverted"); }
        }

        [IgnoreDataMember]
        public double BMI
        {
            // Uses the current account profile, not values stored with this reading.
            get { return MathHelper.CalculateBMI(weight, CommonState.Account.UserProfile.height, CommonState.Account.UserProfile.isFemale); }
        }

        [IgnoreDataMember]
        public double weightConverted
        {
            get { return MathHelper.ConvertWeight(weight); }
        }

        [IgnoreDataMember]
        public DateTime activityDateTime
        {
            get { return activityTime.DateTime; }
        }

        /// <summary>
        /// Marked IgnoreDataMember, so it is not stored and must be set again after loading
        /// (BodyMetricsModel does this).
        /// </summary>
        [IgnoreDataMember]
        public double prevWeight
        {
            get { return _prevWeight; }
            set { SetValue(ref _prevWeight, value, "prevWeight", "trend", "trendConverted", "trendGlyph"); }
        }

        [IgnoreDataMember]
        public double trend
        {
            get
            {
                // Both weights must be positive, so a missing earlier reading gives 0 and not a
                // full-weight drop. Example: prevWeight 79, weight 78 gives −1.
                if (prevWeight > 0 &&
                    weight > 0)
                    return weight - prevWeight;

                return 0;
            }
        }

        [IgnoreDataMember]
        public double trendConverted
        {
            get { return MathHelper.ConvertWeight(trend); }
        }

        [IgnoreDataMember]
        public string trendGlyph
        {
            get
            {
                // A negative trend picks the "down" glyph and a positive one picks "up". A zero
                // trend, including the no-data case, gives null.
                if (trend < 0)
                {
                    return ReportingModel.GetCharById("down");
                }
                else if (trend > 0)
                {
                    return ReportingModel.GetCharById("up");
                }

                return null;
            }
        }
    }
}
