/*
 * Models one row of the DailyPicTags mobile-service table: a daily picture tagged with one hash
 * tag, carrying its owner, time, place, file and like/comment counts. Computed properties build
 * display values from these fields: the CDN image URL, the avatar image and a pretty elapsed time.
 * GetFileName makes a unique upload name for a new picture. LoadCommentsAsync fills Comments
 * through the signed-in account's Pics. Likes and CommentsOnly then split that list by whether an
 * entry has comment text.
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
    [DataTable("DailyPicTags")]
    [DataContract]
    public class DailyPicTags : ViewModel, IDailyPic, IUser
    {
        #region fields
        private string _id;
        private DateTime _createdAt;
        private String _picId;
        private String _hashTag;
        private String _userId;
        private DateTimeOffset _activityTime;
        private int _resortId;
        private String _fileName;
        private String _fileUrl;
        private double _latitude;
        private double _longitude;
        private String _desc;
        private int _appId;
        private String _name;
        private String _avatar;
        private int _likeCount;
        private int _commentCount;
        #endregion fields


        #region Properties

        [JsonProperty(PropertyName = "id")]
        public string id
        {
            get { return _id; }

            set
            {
                SetValue(ref _id, value, "Id");
            }
        }

        [JsonProperty(PropertyName = "__createdAt")]
        public DateTime createdAt
        {
            get { return _createdAt; }

            set
            {
                // elapsedTime is computed from createdAt, so its name is passed along with
                // createdAt.
                SetValue(ref _createdAt, value, "createdAt", "elapsedTime");
            }
        }

        [JsonProperty(PropertyName = "picId")]
        public String picId
        {
            get { return _picId; }
            set
            {
                SetValue(ref _picId, value, "picId");
            }
        }

        [JsonProperty(PropertyName = "hashTag")]
        public String hashTag
        {
            get { return _hashTag; }
            set
            {
                SetValue(ref _hashTag, value, "hashTag");
            }
        }

        [JsonProperty(PropertyName = "userId")]
        public String userId
        {
            get { return _userId; }
            set
            {
                SetValue(ref _userId, value, "userId");
            }
        }

        [JsonConverter(typeof(DtoPreservingOffsetConverter))]
        [JsonProperty(PropertyName = "activityTime")]
        public DateTimeOffset activityTime
        {
            get { return _activityTime; }
            set
            {
                SetValue(ref _activityTime, value, "activityTime");
            }
        }

        [JsonProperty(PropertyName = "resortId")]
        public int resortId
        {
            get { return _resortId; }
            set
            {
                SetValue(ref _resortId, value, "resortId");
            }
        }
        
        [JsonProperty(PropertyName = "fileName")]
        public String fileName
        {
            get { return _fileName; }
            set
            {
                SetValue(ref _fileName, value, "fileName");
            }
        }
        
        [JsonProperty(PropertyName = "fileUrl")]
        public String fileUrl
        {
            get { return _fileUrl; }
            set
            {
                SetValue(ref _fileUrl, value, "fileUrl");
            }
        }

        [JsonProperty(PropertyName = "latitude")]
        public double latitude
        {
            get { return _latitude; }
            set
            {
                SetValue(ref _latitude, value, "latitude");
            }
        }

        [JsonProperty(PropertyName = "longitude")]
        public double longitude
        {
            get { return _longitude; }
            set
            {
                SetValue(ref _longitude, value, "longitude");
            }
        }

        [JsonProperty(PropertyName = "description")]
        public String description
        {
            get { return _desc; }
            set
            {
                SetValue(ref _desc, value, "description");
            }
        }

        [JsonProperty(PropertyName = "appId")]
        public int appId
        {
            get { return _appId; }
            set
            {
                SetValue(ref _appId, value, "appId");
            }
        }

        [JsonProperty(PropertyName = "name")]
        public String name
        {
            get { return _name; }

            set
            {
                SetValue(ref _name, value, "name");
            }
        }

        [JsonProperty(PropertyName = "avatar")]
        public String avatar
        {
            get { return _avatar; }

            set
            {
                SetValue(ref _avatar, value, "avatar");
            }
        }

        [JsonProperty(PropertyName = "likeCount")]
        public int likeCount
        {
            get { return _likeCount; }
            set
            {
                SetValue(ref _likeCount, value, "likeCount");
            }
        }

        [JsonProperty(PropertyName = "commentCount")]
        public int commentCount
        {
            get { return _commentCount; }
            set
            {
                SetValue(ref _commentCount, value, "commentCount");
            }
        }
        #endregion Properties

        #region Computed Properties

        /// <summary>
        /// Excluded from serialization like the other computed members, so it is never sent to the
        /// table.
        /// </summary>
        [IgnoreDataMember]
        public string imageUrl
        {
            get
            {
                // With no file name there is no image, so the getter returns null rather than a
                // URL ending in "/daypics/".
                if (!String.IsNullOrEmpty(fileName))
                {
                    // For fileName "a.jpg" this gives CommonState.cdnUrl followed by
                    // "/daypics/a.jpg".
                    return String.Format("{0}/daypics/{1}", CommonState.cdnUrl, fileName);
                }
                return null;
            }
        }

        [IgnoreDataMember]
        public String userImage
        {
            // Built from the avatar field on every read; nothing is cached here.
            get { return StorageHelper.GetAvatar(avatar, true); }
        }

        [IgnoreDataMember]
        public String elapsedTime
        {
            get
            {
                var at = this.createdAt;
                return at.GetPrettyDate();
            }
        }
        #endregion Computed Properties

        #region Helpers
        /// <summary>
        /// Builds a new upload file name from the user id, the activity date and a fresh GUID, so
        /// two calls never return the same name even for the same user and day.
        /// </summary>
        public static string GetFileName(DateTimeOffset activityTime, String userId = null)
        {
            // A null or empty userId falls back to the signed-in account's profile, which must
            // then be loaded.
            if (String.IsNullOrEmpty(userId))
            {
                userId = CommonState.Account.UserProfile.userId;
            }

            // Drops as many leading characters as "Winter:" has, so the id must be at least that
            // long or Substring throws. For "Winter:ABC" the result is "abc_" plus the date as
            // yyyyMMdd, "_", a lower-case GUID and ".jpg".
            return String.Format("{0}_{1:yyyyMMdd}_{2}.jpg", userId.Substring("Winter:".Length).ToLower(), activityTime, Guid.NewGuid().ToString().ToLower());
        }
        #endregion Helpers
        #region Comments

        [IgnoreDataMember]
        public ObservableCollection<DailyPicComments> Comments
        {
            get { return _comments; }
            set
            {
                // Likes and CommentsOnly are filters over this collection, so their names are
                // passed whenever it is replaced.
                SetValue(ref _comments, value, "Comments", "Likes", "CommentsOnly");
            }
        }

        private ObservableCollection<DailyPicComments> _comments;

        /// <summary>
        /// Fetches likes and comments for this picture by its id and replaces Comments only when at
        /// least one entry comes back. A null or empty result leaves the previous collection, which
        /// starts as null, in place.
        /// </summary>
        public async Task LoadCommentsAsync()
        {
            var likes = await CommonState.Account.Pics.LoadLikesAndCommentsAsync(id);
            if (likes != null && likes.Count > 0)
            {
                Comments = new ObservableCollection<DailyPicComments>(likes.ToList());
            }
        }

        [IgnoreDataMember]
        public IEnumerable<DailyPicComments> Likes
        {
            get
            {
                // Returns null, not an empty sequence, until comments have been loaded.
                if (Comments != null)
                {
                    // A like is an entry with no comment text. Where is lazy, so the filter runs
                    // against the current contents each time the sequence is enumerated.
                    return Comments.Where(like => like.comment == null);
                }
                return null;
            }
        }

        [IgnoreDataMember]
        public IEnumerable<DailyPicComments> CommentsOnly
        {
            get
            {
                if (Comments != null)
                {
                    // The complement of Likes: entries whose comment is non-null. An empty string
                    // still counts as a comment.
                    return Comments.Where(like => like.comment != null);
                }
                return null;
            }
        }

        #endregion
    }
}
