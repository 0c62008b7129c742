/*
 * Holds one activity type's settings, goals and speed as a serializable record, and derives its
 * display data from its activityTypeId. Static lookup tables turn an activity id into a symbol or
 * a glyph, and the symbol is fed into file and resource name patterns for the image properties.
 * Every id lookup falls back to the entry under key 0 when the id is not in the table. Equality
 * and hashing depend only on activityTypeId. Pace and speed for a pace level are the stored speed
 * scaled by one of three static ratios.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ElbeRio;
using Newtonsoft.Json;
using ElbeRio.ViewModels;
using Microsoft.WindowsAzure.MobileServices;

namespace BelroVik
{
    /// <summary>
    /// The DataMember names below set the serialized keys, and the DataTable attribute names the
    /// mobile service table this type maps to.
    /// </summary>
    [DataContract]
    [DataTable("ActivityType")]
    public class ActivityType : ViewModel
    {
        #region Fields

        /// <summary>
        /// Backs the serialized "id" member; it is separate from _activityTypeId, which is the only
        /// value used for lookups and equality.
        /// </summary>
        private int _id;
        private int _activityTypeId;
        private string _activityName;
        private double _lapDistance;
        private int _lapTime;
        private double _met;
        private int _calcMethod;
        private bool _isTracking;
        private double _goalVert;
        private double _goalDist;
        private double _goalTime;
        private double _goalLaps;
        private double _goalSteps;
        private string _symbol;
        private int _featuredRank;

        /// <summary>
        /// Base speed that GetActivityPace and GetActivitySpeedByPaceType scale by the SPEED_RATIO
        /// fields; zero or less makes GetActivityPace return 0.
        /// </summary>
        private double _speed;

        #endregion

        #region Constructor

        public ActivityType()
        {

        }

        #endregion

        #region Properties

        [DataMember(Name = "id")]
        public int id
        {
            get { return _id; }
            set { SetValue(ref _id, value, nameof(id)); }
        }

        [DataMember(Name = "activityTypeId")]
        public int activityTypeId
        {
            get { return _activityTypeId; }
            set { SetValue(ref _activityTypeId, value, nameof(activityTypeId)); }
        }

        [DataMember(Name = "activityName")]
        public string activityName
        {
            get { return _activityName; }
            set { SetValue(ref _activityName, value, nameof(activityName)); }
        }

        [DataMember(Name = "lapDistance")]
        public double lapDistance
        {
            get { return _lapDistance; }
            set { SetValue(ref _lapDistance, value, nameof(lapDistance)); }
        }

        [DataMember(Name = "lapTime")]
        public int lapTime
        {
            get { return _lapTime; }
            set { SetValue(ref _lapTime, value, nameof(lapTime)); }
        }

        [DataMember(Name = "MET")]
        public double MET
        {
            get { return _met; }
            set { SetValue(ref _met, value, nameof(MET)); }
        }

        [DataMember(Name = "calcMethod")]
        public int calcMethod
        {
            get { return _calcMethod; }
            set { SetValue(ref _calcMethod, value, nameof(calcMethod)); }
        }

        [DataMember(Name = "isTracking")]
        public bool isTracking
        {
            get { return _isTracking; }
            set { SetValue(ref _isTracking, value, nameof(isTracking)); }
        }

        [DataMember(Name = "goalVert")]
        public double goalVert
        {
            get { return _goalVert; }
            set { SetValue(ref _goalVert, value, nameof(goalVert)); }
        }

        [DataMember(Name = "goalDist")]
        public double goalDist
        {
            get { return _goalDist; }
            set { SetValue(ref _goalDist, value, nameof(goalDist)); }
        }

        [DataMember(Name = "goalTime")]
        public double goalTime
        {
            get { return _goalTime; }
            set { SetValue(ref _goalTime, value, nameof(goalTime)); }
        }

        [DataMember(Name = "goalLaps")]
        public double goalLaps
        {
            get { return _goalLaps; }
            set { SetValue(ref _goalLaps, value, nameof(goalLaps)); }
        }

        [DataMember(Name = "goalSteps")]
        public double goalSteps
        {
            get { return _goalSteps; }
            set { SetValue(ref _goalSteps, value, nameof(goalSteps)); }
        }

        [DataMember(Name = "symbol")]
        public string symbol
        {
            get { return _symbol; }
            set { SetValue(ref _symbol, value, nameof(symbol)); }
        }

        [DataMember(Name = "featuredRank")]
        public int featuredRank
        {
            get { return _featuredRank; }
            set { SetValue(ref _featuredRank, value, nameof(featuredRank)); }
        }

        [DataMember(Name = "speed")]
        public double speed
        {
            get { return _speed; }
            set { SetValue(ref _speed, value, nameof(speed)); }
        }

        /// <summary>
        /// Maps an activity id to a single-character glyph string returned by GetCharById; key 0
        /// must stay, because it is the fallback for unknown ids.
        /// </summary>
        [IgnoreDataMember]
        public static Dictionary<int, string> activityCharDict = new Dictionary<int, string>
        {
            { 0, "\uE041" },
            { 1, "\uE07B" },
            { 2, "\uE025" },
            { 3, "\uE047" },
            { 4, "\uE082" },
            { 1000, "\uE07E" },
            { 1001, "\uE06B" },
            { 1002, "\uE046" },
            { 1003, "\uE075" },
            { 1004, "\uE045" },
            { 1005, "\uE051" },
            { 1006, "\uE079" },
            { 1007, "\uE068" },
            { 1008, "\uE06E" },
            { 1009, "\uE04C" },
            { 1010, "\uE0D2" },
            { 1011, "\uE0B2" },
            { 1012, "\uE0A8" },
            { 1013, "\uE0B5" },
            { 1014, "\uE0D6" },
            { 1015, "\uE0EA" },
            { 1016, "\uE042" },
            { 1017, "\uE078" },
            { 1018, "\uE0A2" },
            { 1019, "\uE0C1" },
            { 1020, "\uE0C8" },
            { 1021, "\uE077" },
            { 1022, "\uE0A1" },
            { 1023, "\uE0AB" },
            { 1024, "\uE0F4" },
            { 1025, "\uE0F3" },
            { 1026, "\uE90C" },
            { 1027, "\uE0F6" },
            { 1028, "\uE0F5" },
            { 1029, "\uE0FA" },
            { 1100, "\uE07E" },
            { 1101, "\uE068" },
            { 1102, "\uE606" },
            { 1103, "\uE0B2" },
            { 1104, "\uE0B2" },
            { 1105, "\uE600" },
            { 1201, "\uE071" },

            { 50001, "\uE00E" },
            { 50002, "\uE039" },
            { 50003, "\uE0F2" }
        };

        /// <summary>
        /// Same keys as activityCharDict, but each value is lowercase hex text that is inserted
        /// into image and resource names; when an id is added, both tables need a matching entry.
        /// </summary>
        [IgnoreDataMember]
        public static Dictionary<int, string> activitySymbolDict = new Dictionary<int, string>
        {
            //[activityId] = activitySymbol

            { 0, "e041" },
            { 1, "e07b" },
            { 2, "e025" },
            { 3, "e047" },
            { 4, "e082" },
            { 1000, "e07e" },
            { 1001, "e06b" },
            { 1002, "e046" },
            { 1003, "e075" },
            { 1004, "e045" },
            { 1005, "e051" },
            { 1006, "e079" },
            { 1007, "e068" },
            { 1008, "e06e" },
            { 1009, "e04c" },
            { 1010, "e0d2" },
            { 1011, "e0b2" },
            { 1012, "e0a8" },
            { 1013, "e0b5" },
            { 1014, "e0d6" },
            { 1015, "e0ea" },
            { 1016, "e042" },
            { 1017, "e078" },
            { 1018, "e0a2" },
            { 1019, "e0c1" },
            { 1020, "e0c8" },
            { 1021, "e077" },
            { 1022, "e0a1" },
            { 1023, "e0ab" },
            { 1024, "e0f4" },
            { 1025, "e0f3" },
            { 1026, "e90c" },
            { 1027, "e0f6" },
            { 1028, "e0f5" },
            { 1029, "e0fa" },
            { 1100, "e07e" },
            { 1101, "e068" },
            { 1102, "e606" },
            { 1103, "e0b2" },
            { 1104, "e0b2" },
            { 1105, "e600" },
            { 1201, "e071" },

            { 50001, "e00e" },
            { 50002, "e039" },
            { 50003, "e0f2" }
        };

        /// <summary>
        /// Fractions of speed chosen per pace level; they are public, mutable statics, so a change
        /// affects every instance's pace and speed results.
        /// </summary>
        public static double SPEED_RATIO_LOW = .30;
        public static double SPEED_RATIO_MED = .50;
        public static double SPEED_RATIO_HIGH = .75;

        /// <summary>
        /// Returns the symbol for the id, or the symbol under key 0 when the id is missing, so an
        /// unknown id such as 9999 gets the same symbol as id 0.
        /// </summary>
        public static string GetSymbolById(int activityId)
        {
            if (activitySymbolDict.ContainsKey(activityId))
            {
                return activitySymbolDict[activityId];
            }

            // Throws KeyNotFoundException if key 0 is ever removed from the table.
            return activitySymbolDict[0];
        }

        /// <summary>
        /// Computed from activityTypeId on each read and kept out of serialization, so it always
        /// follows the current id.
        /// </summary>
        [IgnoreDataMember]
        public string activitySymbol
        {
            get
            {
                return GetSymbolById(this.activityTypeId);
            }
        }

        #endregion


        /// <summary>
        /// Builds "activity_light_" plus the symbol plus ".png"; the resource variants below use
        /// the same pattern without the extension.
        /// </summary>
        public static string GetActivityIconById(int activityTypeId)
        {
            return string.Format("activity_light_{0}.png", GetSymbolById(activityTypeId));
        }

        /// <summary>
        /// Instance form of the static overload below, using this object's activityTypeId.
        /// </summary>
        public string GetActivityResourceById()
        {
            return string.Format("activity_light_{0}", GetSymbolById(activityTypeId));
        }

        public static string GetActivityResourceById(int activityTypeId)
        {
            return string.Format("activity_light_{0}", GetSymbolById(activityTypeId));
        }

        /// <summary>
        /// Uses the "activity_icons_" prefix instead of "activity_light_", with the same symbol
        /// lookup and fallback.
        /// </summary>
        public static string GetActivityResourceSmallIconById(int activityTypeId)
        {
            return string.Format("activity_icons_{0}", GetSymbolById(activityTypeId));
        }

        [IgnoreDataMember]
        public string image
        {
            get
            {
                return GetActivityIconById(activityTypeId);
            }
        }
        [IgnoreDataMember]
        public string resource
        {
            get
            {
                return GetActivityResourceById(activityTypeId);
                
            }
        }
        [IgnoreDataMember]
        public string resourceSmallIcon
        {
            get
            {
                return GetActivityResourceSmallIconById(activityTypeId);
            }
        }
        /// <summary>
        /// Derived from activityName, so it is whatever Route.DashedName returns for a null or
        /// empty name.
        /// </summary>
        [IgnoreDataMember]
        public string canonicalName
        {
            get
            {
                return Route.DashedName(activityName);
            }
        }


        public static string GetActivityFontIconById(int activityTypeId)
        {
            return GetCharById(activityTypeId);
        }

        [IgnoreDataMember]
        public string activityIcon
        {
            get
            {
                return GetCharById(activityTypeId);
            }
        }

        /// <summary>
        /// Same lookup-with-fallback rule as GetSymbolById, applied to the glyph table.
        /// </summary>
        public static string GetCharById(int activityId)
        {
            if (activityCharDict.ContainsKey(activityId))
            {
                return activityCharDict[activityId];
            }

            return activityCharDict[0];

        }

        /// <summary>
        /// Uses the raw id rather than the symbol, so ids missing from the tables still produce a
        /// name, for example 9999 gives "background_9999.png", with no fallback to id 0.
        /// </summary>
        public static string GetActivityImageById(int activityTypeId)
        {
            
            return string.Format("background_{0}.png", activityTypeId);
        }

        [IgnoreDataMember]
        public string picture
        {
            get
            {
                return string.Format("background_{0}.png", activityTypeId);
            }
        }

        /// <summary>
        /// Prefers a localized string and falls back to the stored activityName, which may itself
        /// be null.
        /// </summary>
        [IgnoreDataMember]
        public string activityNameTranslated
        {
            get
            {
                try
                {
                    // Resource keys are "Activity" plus the numeric id, so id 1003 reads
                    // "Activity1003" in the current resource culture.
                    var text = ElbeRio.Properties.Resources.ResourceManager.GetString("Activity" + this.activityTypeId, ElbeRio.Properties.Resources.Culture);

                    // A missing key gives null and is treated like an empty entry, so the stored
                    // name is used instead.
                    if (string.IsNullOrEmpty(text))
                        return this.activityName;

                    return text;
                }
                catch { }

                return this.activityName;
            }
        }

        /// <summary>
        /// Two instances are equal when their activityTypeId values match, even if id, name or
        /// goals differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is ActivityType))
                return false;
            else
                return _activityTypeId.Equals((obj as ActivityType)._activityTypeId);
        }

        /// <summary>
        /// Hashes the same single field Equals compares, so equal objects share a hash code in
        /// dictionaries and sets.
        /// </summary>
        public override int GetHashCode()
        {
            return _activityTypeId.GetHashCode();
        }

        /// <summary>
        /// Returns the inverse of the scaled speed. With speed 4 and High, the scaled speed is 4 ×
        /// 0.75 = 3, so the result is 1/3 ≈ 0.333, and a lower ratio gives a larger pace.
        /// </summary>
        public double GetActivityPace(PaceTypes paceType)
        {
            // The guard keeps the division away from a zero or negative speed.
            if (this.speed > 0)
            {
                switch (paceType)
                {
                    case PaceTypes.High:
                        return 1 / (this.speed * ActivityType.SPEED_RATIO_HIGH);

                    case PaceTypes.Medium:
                        return 1 / (this.speed * ActivityType.SPEED_RATIO_MED);

                    case PaceTypes.Low:
                        return 1 / (this.speed * ActivityType.SPEED_RATIO_LOW);
                }
            }

            // Reached when speed is not positive or paceType is none of the three handled values.
            return 0;
        }

        /// <summary>
        /// Scales speed without a positivity check, since nothing is divided. For example, speed 4
        /// at Low gives 4 × 0.30 = 1.2.
        /// </summary>
        public double GetActivitySpeedByPaceType(PaceTypes paceType)
        {
            switch (paceType)
            {
                case PaceTypes.High:
                    return this.speed * ActivityType.SPEED_RATIO_HIGH;

                case PaceTypes.Medium:
                    return this.speed * ActivityType.SPEED_RATIO_MED;

                case PaceTypes.Low:
                    return this.speed * ActivityType.SPEED_RATIO_LOW;
            }

            // Any paceType other than High, Medium or Low yields 0.
            return 0;
        }
    }
}
