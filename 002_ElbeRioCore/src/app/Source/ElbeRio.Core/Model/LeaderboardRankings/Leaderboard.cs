/*
 * Describes one row of the resort leaderboard as read from the mobile service table named
 * Leaderboard. Each stored field maps to a JSON property of the same name, and its setter goes
 * through SetValue so bound views get change notifications. Members marked IgnoreDataMember are
 * computed for display from those fields and from CommonState, and Json.NET leaves them out of
 * serialization.
 */
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;

namespace BelroVik
{
    [DataContract]
    [DataTable("Leaderboard")]
    public class Leaderboard: ViewModel, IUser
    {
        private int _id;
        [JsonProperty("id")]
        public int Id
        {
            get { return _id; }
            set { SetValue(ref _id, value, "Id"); }
        }
        
        private int _resortId;
        [JsonProperty("resortId")]
        public int resortId
        {
            get { return _resortId; }
            set { SetValue(ref _resortId, value, "resortId"); }
        }

        private string _leaderName;
        [JsonProperty("leaderName")]
        public string leaderName
        {
            get { return _leaderName; }
            set { SetValue(ref _leaderName, value, "leaderName"); }
        }

        private string _userId;
        [JsonProperty("userId")]
        public string userId
        {
            get { return _userId; }
            set { SetValue(ref _userId, value, "userId"); }
        }


        private string _leaderPictureUrl;
        [JsonProperty("leaderPictureUrl")]
        public string leaderPictureUrl
        {
            get { return _leaderPictureUrl; }
            set { SetValue(ref _leaderPictureUrl, value, "leaderPictureUrl"); }
        }

        private double _vertical;
        [JsonProperty("vertical")]
        public double vertical
        {
            get { return _vertical; }
            // Also raises verticalConverted, because that display value is derived from this
            // field.
            set { SetValue(ref _vertical, value, "vertical", "verticalConverted"); }
        }

        private double _distance;
        [JsonProperty("distance")]
        public double distance
        {
            get { return _distance; }
            set { SetValue(ref _distance, value, "distance"); }
        }

        private int _runCount;
        [JsonProperty("runCount")]
        public int runCount
        {
            get { return _runCount; }
            set { SetValue(ref _runCount, value, "runCount"); }
        }

        private string _resortName;
        [JsonProperty("resortName")]
        public string resortName
        {
            get { return _resortName; }
            set { SetValue(ref _resortName, value, "resortName"); }
        }

        private bool _isFemale;
        [JsonProperty("isFemale")]
        public bool isFemale
        {
            get { return _isFemale; }
            set { SetValue(ref _isFemale, value, "isFemale"); }
        }

        private bool _isSkier;
        [JsonProperty("isSkier")]
        public bool isSkier
        {
            get { return _isSkier; }
            set { SetValue(ref _isSkier, value, "isSkier"); }
        }

        private bool _isSnowboarder;
        [JsonProperty("isSnowboarder")]
        public bool isSnowboarder
        {
            get { return _isSnowboarder; }
            set { SetValue(ref _isSnowboarder, value, "isSnowboarder"); }
        }


        /// <summary>
        /// Rank 1 is the top; AchievementModel.LoadLeadersByResort sorts by this field ascending.
        /// </summary>
        private int _rankByVertical;
        [JsonProperty("rankByVertical")]
        public int rankByVertical
        {
            get { return _rankByVertical; }
            set { SetValue(ref _rankByVertical, value, "rankByVertical"); }
        }

        private int _rankByRun;
        [JsonProperty("rankByRun")]
        public int rankByRun
        {
            get { return _rankByRun; }
            set { SetValue(ref _rankByRun, value, "rankByRun"); }
        }


        private string _country;
        [JsonProperty("country")]
        public string country
        {
            get { return _country; }
            set { SetValue(ref _country, value, "country"); }
        }


        /// <summary>
        /// Maps the country through CountriesModel to a flag code and then to an image URL. Returns
        /// null when the code is null or empty.
        /// </summary>
        [IgnoreDataMember]
        public string countryFlag
        {
            get {
                var code = CountriesModel.GetFlagCode(country);
                if (!string.IsNullOrEmpty(code))
                    return CountriesModel.GetFlagUrl(code);
                return null;
            }
        }


        [IgnoreDataMember]
        public double verticalConverted { get { return MathHelper.ConvertMeters(vertical); } }

        /// <summary>
        /// True only while the account is online and this row's userId equals the signed-in
        /// profile's userId. Offline it is false, even for the user's own row.
        /// </summary>
        [IgnoreDataMember]
        public bool isMe { get {
                if (CommonState.Account.IsOnline && userId == CommonState.Account.UserProfile.userId)
                    return true;
                return false;
            } }

        /// <summary>
        /// Avatar chosen by StorageHelper from the picture URL together with isSkier and isFemale;
        /// userImage below makes the same call.
        /// </summary>
        [IgnoreDataMember]
        public string leaderImage { get { return StorageHelper.GetAvatar(leaderPictureUrl, isSkier, isFemale); } }

        /// <summary>
        /// Exact equality with 1, so a rank of 0 or any other value gives false.
        /// </summary>
        [IgnoreDataMember]
        public bool isKingByVertical { get { return rankByVertical == 1; } }

        [IgnoreDataMember]
        public bool isKingByRun { get { return rankByRun == 1; } }

        [IgnoreDataMember]
        public string userImage { get { return StorageHelper.GetAvatar(leaderPictureUrl, isSkier, isFemale); } }

        /// <summary>
        /// Always mirrors leaderName and discards assignments. Changing leaderName raises a
        /// notification under leaderName only, not under name.
        /// </summary>
        [IgnoreDataMember]
        public string name { get { return _leaderName; } set {} }

    }
}
