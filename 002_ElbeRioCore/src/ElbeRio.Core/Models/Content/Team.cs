/*
 * Models one member row of the Teams mobile-service table: a user's display name, flags, stats and
 * last position. It also gathers more data about that user on demand. Setting userId builds
 * per-user lap summary and tracking models. LoadAsync then fills UserProfile, Friends, UserSummary
 * and Rankings, in that order. Each goes through CacheDataLoader, using a JSON cache file in
 * teamFolder named after the user id, and a private Load*Async query against a CommonState table
 * as the source. Those queries log and return null on failure, and LoadAsync ignores null results,
 * so earlier values survive. Computed properties derive display values from the stored fields and
 * from CommonState.
 */
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using PCLStorage;
using Plugin.Settings;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace BelroVik
{
    [DataTable("Teams")]
    [DataContract]
    public class Team : ViewModel, IUser
    {
        /// <summary>
        /// Cache folder for every file LoadAsync reads and writes. It is a shared static and not
        /// read-only, so changing it moves the cache for all Team instances.
        /// </summary>
        static public string teamFolder = "teams";

        #region fields
        private Profile _profile;
        private UserLifetimeSummary _userSummary;

        private int _id;
        private DateTime _createDate;
        private string _teamName;
        private string _ownerId;
        private String _userId;
        private string _displayName;
        private bool _isConfirmed;
        private String _userPictureUrl;
        private double _vertical;
        private int _runCount;
        private double _distance;
        private bool _isFemale;
        private bool _isSkier;
        private bool _isSnowboarder;
        private double _latitude;
        private double _longitude;
        private int _lastActivityId;
        /// <summary>
        /// Created in the constructor and used for all four loads in LoadAsync.
        /// </summary>
        private DataLoader CacheDataLoader { get; set; }
        private DateTimeOffset _positionTime;
        private string _country;
        /// <summary>
        /// Starts as an empty list, so FriendsCount reads 0 before LoadAsync rather than failing.
        /// </summary>
        private List<Team> _friends = new List<Team>();
        private LapDailySummaryModel _lapSummary;
        private TrackingLocationModel _tracking;
        /// <summary>
        /// Starts empty and is replaced, not appended to, when rankings load.
        /// </summary>
        private ObservableCollection<LeaderboardActivity> _rankings = new ObservableCollection<LeaderboardActivity>();
        private ReportingModel _report;
        private int _bestRanking;
        #endregion fields

        public Team()
        {
            // Every instance gets its own loader and a fresh ReportingModel before any property is
            // set, including instances built by JSON deserialization.
            CacheDataLoader = new DataLoader(true);
            Report = new ReportingModel();
        }

        #region Standard Properties
        [IgnoreDataMember]
        public Profile UserProfile
        {
            get
            {
                return _profile;
            }
            set
            {
                SetValue(ref _profile, value, "UserProfile");
            }
        }


        [IgnoreDataMember]
        public UserLifetimeSummary UserSummary
        {
            get { return _userSummary; }
            set { SetValue(ref _userSummary, value, "UserSummary"); }
        }

        [IgnoreDataMember]
        public List<Team> Friends
        {
            get { return _friends; }
            // FriendsCount is computed from this list, so its name is passed along with Friends.
            set { SetValue(ref _friends, value, "Friends", "FriendsCount"); }
        }

        [JsonProperty(PropertyName = "id")]
        public int Id
        {
            get { return _id; }
            set { SetValue(ref _id, value, "Id"); }
        }

        [JsonProperty(PropertyName = "createDate")]
        public DateTime createDate
        {
            get { return _createDate; }
            set { SetValue(ref _createDate, value, "createDate"); }
        }

        [JsonProperty(PropertyName = "teamName")]
        public string teamName
        {
            get { return _teamName; }
            set { SetValue(ref _teamName, value, "teamName"); }
        }

        [IgnoreDataMember]
        public string name
        {
            get { return _displayName; }
            set { /* cannot set - computed property */ }
        }
        
        [JsonProperty(PropertyName = "ownerId")]
        public string ownerId
        {
            get { return _ownerId; }
            set { SetValue(ref _ownerId, value, "ownerId"); }
        }

        [JsonProperty(PropertyName = "userId")]
        public String userId
        {
            get { return _userId; }
            // Each assignment rebuilds the lap summary and tracking models for the new id,
            // including when the value comes from JSON. The lap summary goes straight into its
            // field, and Tracking goes through its property setter.
            set
            {
                SetValue(ref _userId, value, "userId");
                _lapSummary = new LapDailySummaryModel(value);
                Tracking = new TrackingLocationModel(_userId);
            }
        }

        [JsonProperty(PropertyName = "displayName")]
        public string displayName { 
            get { return _displayName; }
            // The name property reads the same field, so both names are passed.
            set { SetValue(ref _displayName, value, "displayName", "name"); }
        }
 
        [JsonProperty(PropertyName = "isConfirmed")]
        public bool isConfirmed
        {
            get { return _isConfirmed; }
            set { SetValue(ref _isConfirmed, value, "isConfirmed"); }
        }

        [JsonProperty(PropertyName = "userPictureUrl")]
        public String userPictureUrl
        {
            get { return _userPictureUrl; }
            set { SetValue(ref _userPictureUrl, value, "userPictureUrl"); }
        }

        [JsonProperty(PropertyName = "vertical")]
        public double vertical
        {
            get { return _vertical; }
            set { SetValue(ref _vertical, value, "vertical"); }
        }

        [JsonProperty(PropertyName = "runCount")]
        public int runCount
        {
            get { return _runCount; }
            set { SetValue(ref _runCount, value, "runCount"); }
        }

        [JsonProperty(PropertyName = "distance")]
        public double distance
        {
            get { return _distance; }
            set { SetValue(ref _distance, value, "distance"); }
        }

        [JsonProperty(PropertyName = "isFemale")]
        public bool isFemale
        {
            get { return _isFemale; }
            set { SetValue(ref _isFemale, value, "isFemale"); }
        }

        [JsonProperty(PropertyName = "isSkier")]
        public bool isSkier
        {
            get { return _isSkier; }
            set { SetValue(ref _isSkier, value, "isSkier"); }
        }

        [JsonProperty(PropertyName = "isSnowboarder")]
        public bool isSnowboarder
        {
            get { return _isSnowboarder; }
            set { SetValue(ref _isSnowboarder, value, "isSnowboarder"); }
        }

        [JsonProperty(PropertyName = "latitude")]
        public double latitude
        {
            get { return _latitude; }
            set { SetValue(ref _latitude, value, "latitude"); }
        }

        [JsonProperty(PropertyName = "longitude")]
        public double longitude
        {
            get { return _longitude; }
            set { SetValue(ref _longitude, value, "longitude"); }
        }

        [JsonProperty(PropertyName = "lastActivityId")]
        public int lastActivityId
        {
            get { return _lastActivityId; }
            set { SetValue(ref _lastActivityId, value, "lastActivityId"); }
        }
        #endregion properties

        #region Computed Properties

        [IgnoreDataMember]
        public Point Coordinate {
            get {
                // Latitude comes first, then longitude; swapping them would misplace the point.
                return new Point(latitude, longitude);
            }
        }

        [IgnoreDataMember]
        public int FriendsCount
        {
            get
            {
                // A null Friends list reads as zero friends instead of throwing.
                if (Friends != null)
                {
                    return Friends.Count;
                }
                return 0;
            }
        }

        [JsonProperty(PropertyName = "positionTime")]
        public DateTimeOffset positionTime
        {
            get { return _positionTime; }
            // PositionTimePretty is derived from this value, so it is named too.
            set { SetValue(ref _positionTime, value, "positionTime", "PositionTimePretty"); }
        }

        [JsonProperty(PropertyName = "country")]
        public string country
        {
            get { return _country; }
            set { SetValue(ref _country, value, "country"); }
        }

        [IgnoreDataMember]
        public string countryFlag
        {
            get {
                // The flag URL is built only when the country maps to a non-empty flag code. An
                // unknown or missing country gives null.
                var code = CountriesModel.GetFlagCode(this.country);
                if (!String.IsNullOrEmpty(code))
                {
                    return CountriesModel.GetFlagUrl(code);
                }

                return null;
            }
        }

        [IgnoreDataMember]
        public LapDailySummaryModel LapSummary
        {
            get
            {
                return _lapSummary;
            }
            set
            {
                // daysActive reads through LapSummary, so its name is passed as well.
                SetValue(ref _lapSummary, value, "LapSummary", "daysActive");
            }
        }
        [IgnoreDataMember]
        public TrackingLocationModel Tracking
        {
            get
            {
                return _tracking;
            }
            set
            {
                SetValue(ref _tracking, value, "Tracking");
            }
        }

        [IgnoreDataMember]
        public string PositionTimePretty
        {
            get
            {
                return positionTime.GetPrettyDate();
            }
        }

        [IgnoreDataMember]
        public string userImage
        {
            get
            {
                // Built from the picture URL plus the skier and female flags on every read.
                return StorageHelper.GetAvatar(userPictureUrl, isSkier, isFemale);
            }
        }

        [IgnoreDataMember]
        public ActivityType lastActivity
        {
            // Finds the first activity type whose activityTypeId equals lastActivityId, or null if
            // none matches. CommonState.Activity and its Items must already be available.
            get { return CommonState.Activity.Items.FirstOrDefault(a => a.activityTypeId == lastActivityId); }
        }

        [IgnoreDataMember]
        public bool CanRemove
        {
            get
            {
                // True only when there is a signed-in account that has finished registration and
                // has a loaded Teams list containing an entry with this userId. Any missing piece
                // gives false.
                if (CommonState.Account != null && CommonState.Account.IsRegistrationComplete 
                    && CommonState.Account.Teams != null && CommonState.Account.Teams.Items.Any(a => a.userId == userId)) {
                    return true;
                }
                return false;
            }
        }

        [IgnoreDataMember]
        public int daysActive
        {
            get
            {
                // Reads 0 until a lap summary exists, which happens once userId is set.
                if (LapSummary != null)
                {
                    return LapSummary.DaysOnTheMountain;
                }
                return 0;
            }
        }

        [IgnoreDataMember]
        public ObservableCollection<LeaderboardActivity> Rankings
        {
            get
            {
                return _rankings;
            }
            set
            {
                SetValue(ref _rankings, value, "Rankings");
            }
        }

        /// <summary>
        /// Unlike the other computed members it has no IgnoreDataMember, so it takes part in
        /// serialization.
        /// </summary>
        public ReportingModel Report
        {
            get { return _report; }
            set { SetValue(ref _report, value, "Report"); }
        }

        [IgnoreDataMember]
        public int bestRanking
        {
            get { return _bestRanking; }
            set { SetValue(ref _bestRanking, value, "bestRanking"); }
        }

        #endregion


        /// <summary>
        /// Loads four related data sets for this user one after another. Each await finishes before
        /// the next starts, so a slow profile fetch delays friends, summary and rankings.
        /// </summary>
        public async Task LoadAsync()
        {
            // Cache file names use the user id without its first "Winter:".Length characters;
            // "Winter:ABC" gives "profile_ABC", without the lowercasing GetFileName applies.
            // _userId must already be set and long enough, or Substring throws before anything
            // loads.
            var profileFile = $"profile_{_userId.Substring("Winter:".Length)}";
            // The three lambdas are a cache-only read, a cached fetch that calls LoadProfileAsync
            // and is given an expiry one day from now, and a callback that applies a non-null
            // result.
            await CacheDataLoader.LoadCacheThenRefreshAsync(() => JsonCache.GetFromCache<Profile>(teamFolder, profileFile),
                                                    () => JsonCache.GetAsync<Profile>(teamFolder, profileFile, () => this.LoadProfileAsync(), DateTime.Now.AddDays(1)),
                                                    (result) => { if (result != null) { UserProfile = result; } }
                                                    );

            var friendsFile = $"friends_{_userId.Substring("Winter:".Length)}";
            // Friends is replaced only when the list is non-empty, so a failed or empty fetch
            // keeps the friends already shown.
            await CacheDataLoader.LoadCacheThenRefreshAsync(() => JsonCache.GetFromCache<List<Team>>(teamFolder, friendsFile),
                                                    () => JsonCache.GetAsync<List<Team>>(teamFolder, friendsFile, () => this.LoadFriendsAsync(), DateTime.Now.AddDays(1)),
                                                    (result) => { if (result != null && result.Count > 0) { Friends = result; } }
                                                    );

            var userSummaryFile = $"userLifetimeSummary_{_userId.Substring("Winter:".Length)}";
            await CacheDataLoader.LoadCacheThenRefreshAsync(() => JsonCache.GetFromCache<UserLifetimeSummary>(teamFolder, userSummaryFile),
                                                               () => JsonCache.GetAsync<UserLifetimeSummary>(teamFolder, userSummaryFile, () => this.LoadUserLifetimeSummaryAsync(), DateTime.Now.AddDays(1)),
                                                    (result) => { if (result != null) { UserSummary = result; } }
                                                    );

            var rankingsFile = $"rankings_{_userId.Substring("Winter:".Length)}";
            // Rankings get a three-hour expiry instead of one day. A non-empty result is sorted
            // ascending by totalRank before it is wrapped in a new collection, so the lowest rank
            // number comes first.
            await CacheDataLoader.LoadCacheThenRefreshAsync(() => JsonCache.GetFromCache<List<LeaderboardActivity>>(teamFolder, rankingsFile),
                                                               () => JsonCache.GetAsync<List<LeaderboardActivity>>(teamFolder, rankingsFile, () => this.LoadRankingsAsync(), DateTime.Now.AddHours(3)),
                                                    (result) => { if (result != null && result.Count > 0) { Rankings = new ObservableCollection<LeaderboardActivity>(result.OrderBy(r => r.totalRank)); } }
                                                    );

        }

        private async Task<Profile> LoadProfileAsync() 
        {
            try
            {
                // Take(1) limits the server query to one row. FirstOrDefault then yields null when
                // the user has no profile row.
                var list = await CommonState._profilesTable.Where(p => p.userId == _userId).Take(1).ToListAsync();
                if (list != null)
                    return list.FirstOrDefault<Profile>();
            }
            catch (Exception ex)
            {
                // Any query failure is logged and swallowed. The method returns null, which
                // LoadAsync's callback ignores.
                Logger.WriteLine(ex);
            }

            return null;
        }

        private async Task<UserLifetimeSummary> LoadUserLifetimeSummaryAsync()
        {
            try
            {
                // Same one-row lookup as the profile query, against the lifetime summary table.
                var list = await CommonState._userLifetimeSummaryTable.Where(p => p.userId == _userId).Take(1).ToListAsync();
                if (list != null)
                    return list.FirstOrDefault<UserLifetimeSummary>();
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }

            return null;
        }

        private async Task<List<Team>> LoadFriendsAsync()
        {
            try
            {
                // Selects rows owned by this user that are confirmed entries of the FRIENDS team
                // and have a userId. Rows whose userId equals the signed-in account's own userId
                // are left out.
                return await CommonState._teamsTable
                    .Where(t => t.ownerId == _userId && t.userId != null && t.userId != CommonState.Account.UserProfile.userId && t.teamName == TeamModel.FRIENDS && t.isConfirmed == true)
                    .LoadAllAsync(1000);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
            return null;
        }
        private async Task<List<LeaderboardActivity>> LoadRankingsAsync()
        {
            try
            {
                // Returns every leaderboard row for this user in server order; LoadAsync does the
                // sorting.
                return await CommonState._leaderboardActivityTable
                    .Where(l => l.userId == _userId)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                // On failure the error is logged and null returned, so LoadAsync keeps any
                // rankings already loaded.
                Logger.WriteLine(ex);
            }
            return null;
        }
    }
}
