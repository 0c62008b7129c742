/*
 * Defines two bindable models of a ski resort report. SnowReport is the full record: it holds
 * child models for season history, daily snow, leaderboard, forecasts and lifts, plus many
 * computed properties ready for display. SnowReportLite carries only the fields that change often.
 * Each stored property writes its backing field through the inherited SetValue, passing its own
 * name and the names of computed properties that read it. SnowReport.Update copies a matching
 * SnowReportLite onto an existing report through those same setters. Computed values are rebuilt
 * on every read from stored fields, static lookup tables, the forecast list and shared favorites
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;

namespace BelroVik
{
    #region Snow Report

    /// <summary>
    /// Full resort record. Stored fields marked JsonProperty make up the serialized row. Members
    /// marked IgnoreDataMember are kept out of the data contract, and so are the child models,
    /// which are filled separately.
    /// </summary>
    [DataTable("SnowReport")]
    [DataContract]
    public class SnowReport : ViewModel
    {
        /// <summary>
        /// Child models are excluded from serialization, so a report read from the table starts
        /// with all five of them null until a caller assigns them.
        /// </summary>
        [IgnoreDataMember]
        private SeasonHistoryModel _seasonHistory;
        /// <summary>
        /// Season history child model. It is only replaced as a whole through this setter, and only
        /// its own name is passed to SetValue.
        /// </summary>
        public SeasonHistoryModel ResortSeasonHistory
        {
            get { return _seasonHistory; }
            set
            {
                SetValue(ref _seasonHistory, value, nameof(ResortSeasonHistory));
            }
        }

        [IgnoreDataMember]
        private DailySnowHistoryModel _dailySnow;
        /// <summary>
        /// Daily snow history child model. Assigning a new instance goes through SetValue like
        /// every other property.
        /// </summary>
        public DailySnowHistoryModel ResortDailySnowHistory
        {
            get { return _dailySnow; }
            set
            {
                SetValue(ref _dailySnow, value, nameof(ResortDailySnowHistory));
            }
        }


        [IgnoreDataMember]
        private LeaderboardModel _resortLeaders;
        /// <summary>
        /// Leaderboard child model. Besides its own name, the setter passes IsLeaderAvailable to
        /// SetValue.
        /// </summary>
        public LeaderboardModel ResortLeaderboard
        {
            get { return _resortLeaders; }
            set
            {
                SetValue(ref _resortLeaders, value, nameof(ResortLeaderboard), nameof(IsLeaderAvailable));
            }
        }

        [IgnoreDataMember]
        private ForecastModel _forecasts;
        /// <summary>
        /// Forecast child model. CurrentForecast, FreshText and UpdateForecastsAsync all read it,
        /// and each of them returns null or has nothing to work on while it is unset.
        /// </summary>
        public ForecastModel Forecasts
        {
            get { return _forecasts; }
            set
            {
                SetValue(ref _forecasts, value, nameof(Forecasts));
            }
        }

        [IgnoreDataMember]
        private LiftModel _lifts;
        /// <summary>
        /// Lift child model, assigned from outside and stored as given.
        /// </summary>
        public LiftModel Lifts
        {
            get { return _lifts; }
            set
            {
                SetValue(ref _lifts, value, nameof(Lifts));
            }
        }




        private int _id;
        /// <summary>
        /// Row identifier of the report, which is separate from resortId. Update matches on
        /// resortId, not on this value.
        /// </summary>
        [JsonProperty("id")]
        public int id
        {
            get { return _id; }
            set { SetValue(ref _id, value, nameof(id)); }
        }

        private int _resortId;
        /// <summary>
        /// Resort key. Update uses it to accept or reject a SnowReportLite, IsFavorite looks it up
        /// in the favorites list, and the logo and trail-map addresses embed it.
        /// </summary>
        [JsonProperty("resortId")]
        public int resortId
        {
            get { return _resortId; }
            // Also passes Forecasts and CurrentForecast to SetValue, along with its own name.
            set { SetValue(ref _resortId, value, nameof(resortId), nameof(Forecasts), nameof(CurrentForecast)); }
        }

        private string _resortName;
        [JsonProperty("resortName")]
        public string resortName
        {
            get { return _resortName; }
            set { SetValue(ref _resortName, value, nameof(resortName)); }
        }

        private string _state;
        [JsonProperty("state")]
        public string state
        {
            get { return _state; }
            set { SetValue(ref _state, value, nameof(state)); }
        }

        private string _country;
        [JsonProperty("country")]
        public string country
        {
            get { return _country; }
            set { SetValue(ref _country, value, nameof(country)); }
        }

        private int _resortStatus;
        [JsonProperty("resortStatus")]
        public int resortStatus
        {
            get { return _resortStatus; }
            // Passes resortStatusDisplay as well, because that property's text is chosen from this
            // value.
            set { SetValue(ref _resortStatus, value, nameof(resortStatus), nameof(resortStatusDisplay)); }
        }

        private double _newSnowMin;
        /// <summary>
        /// Minimum and maximum new snow arrive as a pair. Update overwrites both of them.
        /// </summary>
        [JsonProperty("newSnowMin")]
        public double newSnowMin
        {
            get { return _newSnowMin; }
            set { SetValue(ref _newSnowMin, value, nameof(newSnowMin)); }
        }

        private double _newSnowMax;
        [JsonProperty("newSnowMax")]
        public double newSnowMax
        {
            get { return _newSnowMax; }
            set { SetValue(ref _newSnowMax, value, nameof(newSnowMax)); }
        }

        private double _avgBaseDepthMin;
        /// <summary>
        /// Only avgBaseDepthMax feeds BaseText. The minimum is stored and copied by Update but is
        /// not read by any computed property here.
        /// </summary>
        [JsonProperty("avgBaseDepthMin")]
        public double avgBaseDepthMin
        {
            get { return _avgBaseDepthMin; }
            set { SetValue(ref _avgBaseDepthMin, value, nameof(avgBaseDepthMin)); }
        }

        private double _avgBaseDepthMax;
        [JsonProperty("avgBaseDepthMax")]
        public double avgBaseDepthMax
        {
            get { return _avgBaseDepthMax; }
            set { SetValue(ref _avgBaseDepthMax, value, nameof(avgBaseDepthMax)); }
        }

        private double _openDownHillTrails;
        /// <summary>
        /// Open trail and lift counts are doubles. OpenTrails and OpenLifts format them with their
        /// maximums, so a whole number prints without decimals.
        /// </summary>
        [JsonProperty("openDownHillTrails")]
        public double openDownHillTrails
        {
            get { return _openDownHillTrails; }
            set { SetValue(ref _openDownHillTrails, value, nameof(openDownHillTrails)); }
        }

        private double _openDownHillLifts;
        [JsonProperty("openDownHillLifts")]
        public double openDownHillLifts
        {
            get { return _openDownHillLifts; }
            set { SetValue(ref _openDownHillLifts, value, nameof(openDownHillLifts)); }
        }

        private string _weekdayHours;
        [JsonProperty("weekdayHours")]
        public string weekdayHours
        {
            get { return _weekdayHours; }
            set { SetValue(ref _weekdayHours, value, nameof(weekdayHours)); }
        }

        private string _weekendHours;
        [JsonProperty("weekendHours")]
        public string weekendHours
        {
            get { return _weekendHours; }
            set { SetValue(ref _weekendHours, value, nameof(weekendHours)); }
        }

        private string _snowComments;
        [JsonProperty("snowComments")]
        public string snowComments
        {
            get { return _snowComments; }
            set { SetValue(ref _snowComments, value, nameof(snowComments)); }
        }

        private string _primarySurfaceCondition;
        [JsonProperty("primarySurfaceCondition")]
        public string primarySurfaceCondition
        {
            get { return _primarySurfaceCondition; }
            // Passes resortStatusDisplay as well, because a non-empty condition replaces the
            // generic "OPEN" text for statuses 1 to 4.
            set { SetValue(ref _primarySurfaceCondition, value, nameof(primarySurfaceCondition), nameof(resortStatusDisplay)); }
        }

        private string _resortType;
        [JsonProperty("resortType")]
        public string resortType
        {
            get { return _resortType; }
            set { SetValue(ref _resortType, value, nameof(resortType)); }
        }

        private double _maxOpenDownHillTrails;
        /// <summary>
        /// Maximum trail and lift counts. Update never changes them, so they keep whatever the full
        /// record was loaded with.
        /// </summary>
        [JsonProperty("maxOpenDownHillTrails")]
        public double maxOpenDownHillTrails
        {
            get { return _maxOpenDownHillTrails; }
            set { SetValue(ref _maxOpenDownHillTrails, value, nameof(maxOpenDownHillTrails)); }
        }

        private double _maxOpenDownHillLifts;
        [JsonProperty("maxOpenDownHillLifts")]
        public double maxOpenDownHillLifts
        {
            get { return _maxOpenDownHillLifts; }
            set { SetValue(ref _maxOpenDownHillLifts, value, nameof(maxOpenDownHillLifts)); }
        }

        private double _forecastBaseTemp;
        /// <summary>
        /// Base and top forecast temperatures. ReportTemperature treats a top temperature of
        /// exactly 0 as not given.
        /// </summary>
        [JsonProperty("forecastBaseTemp")]
        public double forecastBaseTemp
        {
            get { return _forecastBaseTemp; }
            set { SetValue(ref _forecastBaseTemp, value, nameof(forecastBaseTemp)); }
        }

        private double _forecastTopTemp;
        [JsonProperty("forecastTopTemp")]
        public double forecastTopTemp
        {
            get { return _forecastTopTemp; }
            set { SetValue(ref _forecastTopTemp, value, nameof(forecastTopTemp)); }
        }

        private string _resortAddress;
        [JsonProperty("resortAddress")]
        public string resortAddress
        {
            get { return _resortAddress; }
            set { SetValue(ref _resortAddress, value, nameof(resortAddress)); }
        }

        private string _forecastWeather;
        [JsonProperty("forecastWeather")]
        public string forecastWeather
        {
            get { return _forecastWeather; }
            // Passes both weather symbol properties as well, because each one is looked up from
            // this text.
            set { SetValue(ref _forecastWeather, value, nameof(forecastWeather),
                nameof(weatherSymbolDark),
                nameof(weatherSymbolLight)); }
        }

        /// <summary>
        /// Static table shared by all instances and built once. Its keys are lowercase so that the
        /// ToLower lookups in weatherSymbolLight match them. The values are used as returned, with
        /// no further processing.
        /// </summary>
        [IgnoreDataMember]
        static Dictionary<string, string> weatherLight = new Dictionary<string, string>
                    {
                        { "chancerain", "R"},
                        { "chancetstorms", "Y"},
                        { "chanceflurries", "U"},
                        { "chancesleet", "U"},
                        { "chancesnow", "W"},
                        { "clear", "B"},
                        { "cloudy", "N"},
                        { "fog", "M"},
                        { "hazy", "Y"},
                        { "mostlysunny", "H"},
                        { "mostlycloudy", "Y"},
                        { "partlycloudy", "H"},
                        { "partlysunny", "H"},
                        { "rain", "Q"},
                        { "sunny", "B"},
                        { "snow", "W"},
                    };

        private double _latitude;
        /// <summary>
        /// Latitude and longitude are stored separately and combined on demand by Coordinate.
        /// </summary>
        [JsonProperty("latitude")]
        public double latitude
        {
            get { return _latitude; }
            set { SetValue(ref _latitude, value, nameof(latitude)); }
        }

        private double _longitude;
        [JsonProperty("longitude")]
        public double longitude
        {
            get { return _longitude; }
            set { SetValue(ref _longitude, value, nameof(longitude)); }
        }

        private string _webSiteLink;
        [JsonProperty("webSiteLink")]
        public string webSiteLink
        {
            get { return _webSiteLink; }
            set { SetValue(ref _webSiteLink, value, nameof(webSiteLink)); }
        }

        private string _webCamLink;
        [JsonProperty("webCamLink")]
        public string webCamLink
        {
            get { return _webCamLink; }
            set { SetValue(ref _webCamLink, value, nameof(webCamLink)); }
        }

        private string _resortFacebook;
        [JsonProperty("resortFacebook")]
        public string resortFacebook
        {
            get { return _resortFacebook; }
            set { SetValue(ref _resortFacebook, value, nameof(resortFacebook)); }
        }

        private string _resortYouTube;
        [JsonProperty("resortYouTube")]
        public string resortYouTube
        {
            get { return _resortYouTube; }
            set { SetValue(ref _resortYouTube, value, nameof(resortYouTube)); }
        }

        private string _resortTwitter;
        [JsonProperty("resortTwitter")]
        public string resortTwitter
        {
            get { return _resortTwitter; }
            set { SetValue(ref _resortTwitter, value, nameof(resortTwitter)); }
        }

        private string _tnTrailMapURL;
        [JsonProperty("tnTrailMapURL")]
        public string tnTrailMapURL
        {
            get { return _tnTrailMapURL; }
            set { SetValue(ref _tnTrailMapURL, value, nameof(tnTrailMapURL)); }
        }

        private string _lgTrailMapURL;
        [JsonProperty("lgTrailMapURL")]
        public string lgTrailMapURL
        {
            get { return _lgTrailMapURL; }
            set { SetValue(ref _lgTrailMapURL, value, nameof(lgTrailMapURL)); }
        }

        private string _logo;
        [JsonProperty("logo")]
        public string logo
        {
            get { return _logo; }
            set { SetValue(ref _logo, value, nameof(logo)); }
        }

        private string _snowPhone;
        [JsonProperty("snowPhone")]
        public string snowPhone
        {
            get { return _snowPhone; }
            set { SetValue(ref _snowPhone, value, nameof(snowPhone)); }
        }

        private string _reservationPhone;
        [JsonProperty("reservationPhone")]
        public string reservationPhone
        {
            get { return _reservationPhone; }
            set { SetValue(ref _reservationPhone, value, nameof(reservationPhone)); }
        }

        private double _highLiftElevation;
        /// <summary>
        /// Elevation, vertical drop and season total are stored as delivered. None of them is
        /// derived from the others in this class.
        /// </summary>
        [JsonProperty("highLiftElevation")]
        public double highLiftElevation
        {
            get { return _highLiftElevation; }
            set { SetValue(ref _highLiftElevation, value, nameof(highLiftElevation)); }
        }

        private double _lowBaseElevation;
        [JsonProperty("lowBaseElevation")]
        public double lowBaseElevation
        {
            get { return _lowBaseElevation; }
            set { SetValue(ref _lowBaseElevation, value, nameof(lowBaseElevation)); }
        }

        private double _verticalDrop;
        [JsonProperty("verticalDrop")]
        public double verticalDrop
        {
            get { return _verticalDrop; }
            set { SetValue(ref _verticalDrop, value, nameof(verticalDrop)); }
        }

        private double _seasonTotal;
        [JsonProperty("seasonTotal")]
        public double seasonTotal
        {
            get { return _seasonTotal; }
            set { SetValue(ref _seasonTotal, value, nameof(seasonTotal)); }
        }

        private int _numberBeginnerTrails;
        /// <summary>
        /// Trail counts by difficulty. IsTrailDataAvailable reads the beginner, intermediate and
        /// advanced counts.
        /// </summary>
        [JsonProperty("numberBeginnerTrails")]
        public int numberBeginnerTrails
        {
            get { return _numberBeginnerTrails; }
            set { SetValue(ref _numberBeginnerTrails, value, nameof(numberBeginnerTrails)); }
        }

        private int _numberIntermediateTrails;
        [JsonProperty("numberIntermediateTrails")]
        public int numberIntermediateTrails
        {
            get { return _numberIntermediateTrails; }
            set { SetValue(ref _numberIntermediateTrails, value, nameof(numberIntermediateTrails)); }
        }

        private int _numberAdvancedTrails;
        [JsonProperty("numberAdvancedTrails")]
        public int numberAdvancedTrails
        {
            get { return _numberAdvancedTrails; }
            set { SetValue(ref _numberAdvancedTrails, value, nameof(numberAdvancedTrails)); }
        }

        private int _numberExpertTrails;
        [JsonProperty("numberExpertTrails")]
        public int numberExpertTrails
        {
            get { return _numberExpertTrails; }
            set { SetValue(ref _numberExpertTrails, value, nameof(numberExpertTrails)); }
        }

        private string _leaderName;
        /// <summary>
        /// Leader name and user id arrive from the row and are refreshed by Update.
        /// IsLeaderAvailable depends only on the name.
        /// </summary>
        [JsonProperty("leaderName")]
        public string leaderName
        {
            get { return _leaderName; }
            set { SetValue(ref _leaderName, value, nameof(leaderName)); }
        }

        private string _leaderUserId;
        [JsonProperty("leaderUserId")]
        public string leaderUserId
        {
            get { return _leaderUserId; }
            set { SetValue(ref _leaderUserId, value, nameof(leaderUserId)); }
        }

        /// <summary>
        /// True for any non-empty leaderName. A null or empty name, including one copied in by
        /// Update, gives false.
        /// </summary>
        [IgnoreDataMember]
        public bool IsLeaderAvailable => !string.IsNullOrEmpty(leaderName);

        /// <summary>
        /// True if any of the beginner, intermediate or advanced counts is non-zero. For example,
        /// counts of 0, 0 and 3 give true, and all zeros give false.
        /// </summary>
        [IgnoreDataMember]
        public bool IsTrailDataAvailable => (numberBeginnerTrails != 0 ||
            numberIntermediateTrails != 0 ||
            numberAdvancedTrails != 0);

        /// <summary>
        /// Address of the logo image, built from resortId on every read rather than taken from the
        /// stored logo field.
        /// </summary>
        [IgnoreDataMember]
        public string resortLogoLocal => $"http://snowreport-media.example/rsrtlogo/{resortId}.jpg";

        /// <summary>
        /// Second static lookup table of the same shape, read only by weatherSymbolDark.
        /// </summary>
        [IgnoreDataMember]
        static Dictionary<string, string> weatherDark = new Dictionary<string, string>
                    {
                        { "chancerain", "R"},
                        { "chancetstorms", "Y"},
                        { "chanceflurries", "U"},
                        { "chancesleet", "U"},
                        { "chancesnow", "W"},
                        { "clear", "B"},
                        { "cloudy", "N"},
                        { "fog", "M"},
                        { "hazy", "Y"},
                        { "mostlysunny", "H"},
                        { "mostlycloudy", "Y"},
                        { "partlycloudy", "H"},
                        { "partlysunny", "H"},
                        { "rain", "Q"},
                        { "sunny", "B"},
                        { "snow", "W"},
                    };

        /// <summary>
        /// Symbol for the light variant. The lookup lowercases forecastWeather, so "Snow" and
        /// "snow" both find the "snow" entry.
        /// </summary>
        [IgnoreDataMember]
        public string weatherSymbolLight
        {
            get
            {
                // The null or empty check comes first because ToLower would throw on null. Because
                // && stops early, an empty value never reaches the dictionary.
                if (!string.IsNullOrEmpty(forecastWeather) &&
                    weatherLight.ContainsKey(forecastWeather.ToLower()))
                {
                    return weatherLight[forecastWeather.ToLower()];
                }
                else
                {
                    // Unknown or missing weather text falls back to the "partlycloudy" entry, so
                    // this property never returns null.
                    return weatherLight["partlycloudy"];
                }
            }
        }

        /// <summary>
        /// Same lookup and fallback as weatherSymbolLight, but against weatherDark.
        /// </summary>
        [IgnoreDataMember]
        public string weatherSymbolDark
        {
            get
            {
                if (!string.IsNullOrEmpty(forecastWeather) &&
                    weatherDark.ContainsKey(forecastWeather.ToLower()))
                {
                    return weatherDark[forecastWeather.ToLower()];
                }
                else
                {
                    return weatherDark["partlycloudy"];
                }
            }
        }

        /// <summary>
        /// Maps status codes to their display text. Codes 1 to 4 all read "OPEN", and any code
        /// outside 1 to 8 has no entry.
        /// </summary>
        [IgnoreDataMember]
        static Dictionary<int, string> statusValues = new Dictionary<int, string>
                    {
                        { 1, "OPEN" },
                        { 2, "OPEN" },
                        { 3, "OPEN" },
                        { 4, "OPEN" },
                        { 5, "PLAN TO OPEN" },
                        { 6, "OPENING SOON" },
                        { 7, "CLOSED" },
                        { 8, "SUMMER FUN" }
                    };

        /// <summary>
        /// Uppercase text for the resort status. For example, status 3 with condition "packed
        /// powder" gives "PACKED POWDER". Status 3 with an empty condition gives "OPEN", status 7
        /// gives "CLOSED", and status 9 gives null.
        /// </summary>
        [IgnoreDataMember]
        public string resortStatusDisplay
        {
            get
            {
                // An unknown code returns null before the condition is considered, so a surface
                // condition is never shown for it.
                if (!statusValues.ContainsKey(resortStatus))
                    return null;

                // The surface condition replaces the text only for the open codes 1 to 4. For
                // codes 5 to 8 the table text wins even if a condition is set.
                if (!string.IsNullOrEmpty(primarySurfaceCondition) &&
                    (resortStatus >= 1 && resortStatus <= 4))
                {
                    return primarySurfaceCondition.ToUpper();
                }
                else
                {
                    return statusValues[resortStatus];
                }
            }
        }

        /// <summary>
        /// Trail-map addresses are built from resortId on each read. The stored tnTrailMapURL and
        /// lgTrailMapURL fields are not used here.
        /// </summary>
        [IgnoreDataMember]
        public string largeTrailMap => $"https://snowreport-media.example/trails-lg/{resortId}.jpg";

        [IgnoreDataMember]
        public string smallTrailMap => $"http://snowreport-media.example/trails-med/{resortId}.jpg";

        private double _distance;
        /// <summary>
        /// Distance is not serialized and is set from outside. The setter also passes
        /// DistanceConverted, because that value is computed from this one.
        /// </summary>
        [IgnoreDataMember]
        public double Distance
        {
            get { return _distance; }
            set { SetValue(ref _distance, value, nameof(Distance), nameof(DistanceConverted)); }
        }

        [IgnoreDataMember]
        public double DistanceConverted
        {
            get
            {
                // Scales the stored distance by 0.001. For example, 2500 becomes 2.5, and 0 stays
                // 0.
                return Distance * 0.001;
            }
        }

        /// <summary>
        /// Formats open lifts against the maximum using current-culture number formatting. For
        /// example, 5 and 12 give "5 of 12".
        /// </summary>
        [IgnoreDataMember]
        public string OpenLifts
        {
            get
            {
                return $"{openDownHillLifts} of {maxOpenDownHillLifts}";
            }
        }

        /// <summary>
        /// Same format as OpenLifts, applied to the trail counts.
        /// </summary>
        [IgnoreDataMember]
        public string OpenTrails
        {
            get
            {
                return $"{openDownHillTrails} of {maxOpenDownHillTrails}";
            }
        }

        [IgnoreDataMember]
        public string BaseText
        {
            get
            {
                // A maximum base depth of zero or below yields null instead of a "0" label.
                // Positive depths are passed to MathHelper.ConvertInches and rounded with F0.
                if (avgBaseDepthMax > 0)
                {
                    return $"{MathHelper.ConvertInches(avgBaseDepthMax):F0}{MathHelper.GetInchesUnit()}";
                }
                return null;
            }
        }

        /// <summary>
        /// Reads snow_allday from the earliest-dated forecast. Zero snow, no forecasts, or an unset
        /// Forecasts all give null.
        /// </summary>
        [IgnoreDataMember]
        public string FreshText
        {
            get
            {
                if (CurrentForecast != null && CurrentForecast.snow_allday != 0)
                {
                    // Converts the value through MathHelper.ConvertCm, rounds it with F0 and
                    // appends the unit returned by MathHelper.GetInchesUnit.
                    return $"{MathHelper.ConvertCm(CurrentForecast.snow_allday):F0}{MathHelper.GetInchesUnit()}";
                }
                return null;
            }
        }

        /// <summary>
        /// Computed from shared state on each read. No setter in this class passes its name to
        /// SetValue, so a change to the favorites list is not tied to this report's own setters.
        /// </summary>
        [IgnoreDataMember]
        public bool IsFavorite
        {
            get
            {
                // The null check guards against a favorites list that has not been set yet. In
                // that case every report reads as not a favorite.
                if (CommonState.SnowReportViewModel.FavoriteResortIds != null &&
                    CommonState.SnowReportViewModel.FavoriteResortIds.Contains(resortId))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reports the colder of the two temperatures when a top temperature is present. For
        /// example, base -2 and top -8 give -8, while base 3 with top 0 gives 3.
        /// </summary>
        [IgnoreDataMember]
        public double ReportTemperature
        {
            get
            {
                // A top temperature of exactly 0 counts as missing. A resort whose real top
                // temperature is 0 therefore reports the base temperature instead.
                if (forecastTopTemp != 0)
                {
                    return Math.Min(forecastBaseTemp, forecastTopTemp);
                }
                else
                {
                    return forecastBaseTemp;
                }
            }
        }

        /// <summary>
        /// Reloads the forecast child model and then signals the Forecasts property. Forecasts must
        /// already be assigned, because Load is called on it directly.
        /// </summary>
        public async Task UpdateForecastsAsync()
        {
            await Forecasts.Load();
            // Load changes the existing instance rather than replacing it, so the setter never
            // runs. This explicit call is what signals the change.
            OnPropertyChanged(nameof(Forecasts));
        }

        /// <summary>
        /// Applies a lightweight refresh to this report. It copies only the fields that
        /// SnowReportLite carries; maximum counts, links, location and child models are left
        /// untouched.
        /// </summary>
        internal void Update(SnowReportLite update)
        {
            // A null update, or one for a different resort, is ignored without any error, so
            // callers can pass every update to every report.
            if (update == null || update.resortId != this.resortId)
                return;

            // Each assignment goes through the normal setter, so every computed property named
            // there, such as resortStatusDisplay and the weather symbols, is signalled along the
            // way.
            this.resortStatus = update.resortStatus;
            this.newSnowMin = update.newSnowMin;
            this.newSnowMax = update.newSnowMax;
            this.leaderName = update.leaderName;
            this.leaderUserId = update.leaderUserId;
            this.openDownHillLifts = update.openDownHillLifts;
            this.openDownHillTrails = update.openDownHillTrails;
            this.primarySurfaceCondition = update.primarySurfaceCondition;
            this.snowComments = update.snowComments;
            this.avgBaseDepthMax = update.avgBaseDepthMax;
            this.avgBaseDepthMin = update.avgBaseDepthMin;
            this.forecastBaseTemp = update.forecastBaseTemp;
            this.forecastTopTemp = update.forecastTopTemp;
            this.forecastWeather = update.forecastWeather;
            // Forecasts is signalled last, even though no assignment above changes it.
            OnPropertyChanged(nameof(Forecasts));
        }

        /// <summary>
        /// Builds a new Point from latitude and longitude on every read, so changing either value
        /// is reflected on the next read.
        /// </summary>
        [IgnoreDataMember]
        public Point Coordinate => new Point(latitude, longitude);

        [IgnoreDataMember]
        public string countryFlag
        {
            get
            {
                // Looks up a flag code for the country and turns a non-empty code into a URL with
                // CountriesModel.GetFlagUrl. A null or empty code falls to the discard arm and
                // yields null.
                return CountriesModel.GetFlagCode(country) switch
                {
                    string code when !string.IsNullOrEmpty(code) => CountriesModel.GetFlagUrl(code),
                    _ => null
                };
            }
        }

        public async Task LoadResortDetails()
        {
            var id = resortId;
        }

        /// <summary>
        /// Picks the forecast with the earliest date by sorting the items on every read. An empty
        /// list gives null through FirstOrDefault, as does an unset model or item list.
        /// </summary>
        [IgnoreDataMember]
        public Forecast CurrentForecast
        {
            get
            {
                if (Forecasts != null && Forecasts.Items != null)
                {
                    return Forecasts.Items.OrderBy(f => f.date).FirstOrDefault();
                }
                return null;
            }
        }

        /// <summary>
        /// Reporting model attached from outside. It is excluded from serialization and replaced
        /// only through this setter.
        /// </summary>
        private ReportingModel _report;
        [IgnoreDataMember]
        public ReportingModel Report
        {
            get { return _report; }
            set
            {
                SetValue(ref _report, value, nameof(Report));
            }
        }
    }

    #endregion

    #region SnowReportLite

    /// <summary>
    /// Carries the same table name as SnowReport but maps only the columns that Update copies, plus
    /// the row id. This lets the often-changing part of a report be fetched without the rest.
    /// </summary>
    [DataTable("SnowReport")]
    [DataContract]
    public class SnowReportLite : ViewModel
    {

        private int _id;
        [JsonProperty("id")]
        public int id
        {
            get { return _id; }
            set { SetValue(ref _id, value, nameof(id)); }
        }

        /// <summary>
        /// Key that SnowReport.Update compares against its own resortId. A mismatch makes the whole
        /// update a no-op.
        /// </summary>
        private int _resortId;
        [JsonProperty("resortId")]
        public int resortId
        {
            get { return _resortId; }
            // Unlike SnowReport, this class has no computed properties, so the setter passes only
            // this property's own name.
            set { SetValue(ref _resortId, value, nameof(resortId)); }
        }


        private int _resortStatus;
        [JsonProperty("resortStatus")]
        public int resortStatus
        {
            get { return _resortStatus; }
            // Copied directly into SnowReport.resortStatus, where it decides resortStatusDisplay
            // together with primarySurfaceCondition.
            set { SetValue(ref _resortStatus, value, nameof(resortStatus)); }
        }

        private double _newSnowMin;
        [JsonProperty("newSnowMin")]
        public double newSnowMin
        {
            get { return _newSnowMin; }
            set { SetValue(ref _newSnowMin, value, nameof(newSnowMin)); }
        }

        private double _newSnowMax;
        [JsonProperty("newSnowMax")]
        public double newSnowMax
        {
            get { return _newSnowMax; }
            set { SetValue(ref _newSnowMax, value, nameof(newSnowMax)); }
        }

        private double _avgBaseDepthMin;
        [JsonProperty("avgBaseDepthMin")]
        public double avgBaseDepthMin
        {
            get { return _avgBaseDepthMin; }
            set { SetValue(ref _avgBaseDepthMin, value, nameof(avgBaseDepthMin)); }
        }

        private double _avgBaseDepthMax;
        [JsonProperty("avgBaseDepthMax")]
        public double avgBaseDepthMax
        {
            get { return _avgBaseDepthMax; }
            set { SetValue(ref _avgBaseDepthMax, value, nameof(avgBaseDepthMax)); }
        }

        private double _openDownHillTrails;
        [JsonProperty("openDownHillTrails")]
        public double openDownHillTrails
        {
            get { return _openDownHillTrails; }
            set { SetValue(ref _openDownHillTrails, value, nameof(openDownHillTrails)); }
        }

        private double _openDownHillLifts;
        [JsonProperty("openDownHillLifts")]
        public double openDownHillLifts
        {
            get { return _openDownHillLifts; }
            set { SetValue(ref _openDownHillLifts, value, nameof(openDownHillLifts)); }
        }

        private string _snowComments;
        [JsonProperty("snowComments")]
        public string snowComments
        {
            get { return _snowComments; }
            set { SetValue(ref _snowComments, value, nameof(snowComments)); }
        }

        private string _primarySurfaceCondition;
        [JsonProperty("primarySurfaceCondition")]
        public string primarySurfaceCondition
        {
            get { return _primarySurfaceCondition; }
            // Copied as is. An empty value here makes an open resort in SnowReport show the table
            // text "OPEN".
            set { SetValue(ref _primarySurfaceCondition, value, nameof(primarySurfaceCondition)); }
        }

        private double _forecastBaseTemp;
        [JsonProperty("forecastBaseTemp")]
        public double forecastBaseTemp
        {
            get { return _forecastBaseTemp; }
            set { SetValue(ref _forecastBaseTemp, value, nameof(forecastBaseTemp)); }
        }

        private double _forecastTopTemp;
        /// <summary>
        /// Copied as is. A value of 0 makes ReportTemperature in SnowReport fall back to the base
        /// temperature.
        /// </summary>
        [JsonProperty("forecastTopTemp")]
        public double forecastTopTemp
        {
            get { return _forecastTopTemp; }
            set { SetValue(ref _forecastTopTemp, value, nameof(forecastTopTemp)); }
        }

        private string _forecastWeather;
        [JsonProperty("forecastWeather")]
        public string forecastWeather
        {
            get { return _forecastWeather; }
            // Raw weather text. Case does not matter, because SnowReport lowercases it before each
            // symbol lookup.
            set { SetValue(ref _forecastWeather, value, nameof(forecastWeather)); }
        }

        private string _leaderName;
        /// <summary>
        /// Copied as is. A null or empty name makes SnowReport.IsLeaderAvailable false after the
        /// update.
        /// </summary>
        [JsonProperty("leaderName")]
        public string leaderName
        {
            get { return _leaderName; }
            set { SetValue(ref _leaderName, value, nameof(leaderName)); }
        }

        private string _leaderUserId;
        [JsonProperty("leaderUserId")]
        public string leaderUserId
        {
            get { return _leaderUserId; }
            set { SetValue(ref _leaderUserId, value, nameof(leaderUserId)); }
        }
    }

    #endregion

}
