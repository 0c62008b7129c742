/*
 * Holds one daily picture record that is read and written through an Azure Mobile Services table
 * and that UI bindings watch via the base ViewModel's SetValue. When a stored property changes,
 * SetValue is also given the names of the computed properties built from it: createdAt drives
 * elapsedTime, fileName drives imageUrl and imageUri, routeId drives IsRoute, and Comments drives
 * Likes and CommentsOnly. Those computed properties carry IgnoreDataMember and are worked out
 * again on every read. Comments stays null until LoadCommentsAsync gets a non-empty result, and
 * Likes and CommentsOnly then split that one list in two.
 */
using System;

using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace BelroVik
{
    [DataTable("DailyPics")]
    [DataContract]
    public class DailyPics : ViewModel, IDailyPic, IUser
    {
        string _id;
        [JsonProperty(PropertyName = "id")]
        public string id
        {
            get { return _id; }
            set { SetValue(ref _id, value, "Id"); }
        }

        DateTime _createdAt;
        /// <summary>
        /// __createdAt is the service's system creation timestamp column, so this value comes from
        /// the server rather than the client.
        /// </summary>
        [JsonProperty(PropertyName = "__createdAt")]
        public DateTime createdAt
        {
            get { return _createdAt; }
            set { SetValue(ref _createdAt, value, nameof(createdAt), nameof(elapsedTime)); }
        }

        string _userId;
        [JsonProperty(PropertyName = "userId")]
        public string userId
        {
            get { return _userId; }
            set { SetValue(ref _userId, value, nameof(userId)); }
        }

        DateTimeOffset _activityTime;
        [JsonProperty(PropertyName = "activityTime"), JsonConverter(typeof(DtoPreservingOffsetConverter))]
        public DateTimeOffset activityTime
        {
            get { return _activityTime; }
            set { SetValue(ref _activityTime, value, nameof(activityTime)); }
        }

        int _resortId;
        [JsonProperty(PropertyName = "resortId")]
        public int resortId
        {
            get { return _resortId; }
            set { SetValue(ref _resortId, value, nameof(resortId)); }
        }

        string _fileName;
        [JsonProperty(PropertyName = "fileName")]
        public string fileName
        {
            get { return _fileName; }
            // Besides fileName, SetValue is given imageUri and imageUrl, because both are built
            // from fileName and bound views would otherwise show the old image.
            set { SetValue(ref _fileName, value, nameof(fileName), "imageUri", "imageUrl"); }
        }

        string _fileUrl;
        [JsonProperty(PropertyName = "fileUrl")]
        public string fileUrl
        {
            get { return _fileUrl; }
            set { SetValue(ref _fileUrl, value, nameof(fileUrl)); }
        }

        double _latitude;
        [JsonProperty(PropertyName = "latitude")]
        public double latitude
        {
            get { return _latitude; }
            set { SetValue(ref _latitude, value, nameof(latitude)); }
        }

        double _longitude;
        [JsonProperty(PropertyName = "longitude")]
        public double longitude
        {
            get { return _longitude; }
            set { SetValue(ref _longitude, value, nameof(longitude)); }
        }

        string _desc;
        [JsonProperty(PropertyName = "description")]
        public string description
        {
            get { return _desc; }
            set { SetValue(ref _desc, value, nameof(description)); }
        }

        int _appId;
        [JsonProperty(PropertyName = "appId")]
        public int appId
        {
            get { return _appId; }
            set { SetValue(ref _appId, value, nameof(appId)); }
        }

        string _name;
        [JsonProperty(PropertyName = "name")]
        public string name
        {
            get { return _name; }
            set { SetValue(ref _name, value, nameof(name)); }
        }

        string _avatar;
        [JsonProperty(PropertyName = "avatar")]
        public string avatar
        {
            get { return _avatar; }
            set { SetValue(ref _avatar, value, nameof(avatar)); }
        }

        int _likeCount;
        [JsonProperty(PropertyName = "likeCount")]
        public int likeCount
        {
            get { return _likeCount; }
            set { SetValue(ref _likeCount, value, nameof(likeCount)); }
        }

        int _commentCount;
        [JsonProperty(PropertyName = "commentCount")]
        public int commentCount
        {
            get { return _commentCount; }
            set { SetValue(ref _commentCount, value, nameof(commentCount)); }
        }

        string _routeId;
        [JsonProperty(PropertyName = "routeId")]
        public string routeId
        {
            get { return _routeId; }
            set { SetValue(ref _routeId, value, nameof(routeId), "IsRoute"); }
        }

        [IgnoreDataMember]
        public string imageUrl
        {
            get
            {
                // For example, fileName "abc.jpg" yields "{cdnUrl}/daypics/abc.jpg", while a null
                // or empty fileName yields null instead of a URL ending in a slash.
                if (!string.IsNullOrEmpty(fileName))
                    return $"{CommonState.cdnUrl}/daypics/{fileName}";
                else
                    return null;
            }
        }

        [IgnoreDataMember]
        public Uri imageUri
        {
            get
            {
                // Checking for null first keeps new Uri from being handed null. new Uri also
                // throws on a relative string, so cdnUrl must be an absolute address.
                if (imageUrl != null)
                    return new Uri(imageUrl);
                else
                    return null;
            }
        }

        [IgnoreDataMember]
        public string userImage { get { return StorageHelper.GetAvatar(avatar, true, false); } }

        [IgnoreDataMember]
        public string elapsedTime
        {
            get
            {
                // This is worked out again on each read. Bindings only hear of a change when
                // createdAt is set, not as time passes.
                return Extensions.GetPrettyDate(createdAt);
            }

        }
        public DailyPics() : base() { }

        public static string GetFileName(DateTimeOffset activityTime, string userId = null)
        {
            // With no userId given, the name is built for the signed-in account's profile.
            if (string.IsNullOrEmpty(userId))
                userId = CommonState.Account.UserProfile.userId;
            // The first seven characters (the length of "Winter:") are cut off without checking
            // what they are, so a userId shorter than that throws. For example, "Winter:AB12" with
            // a given activityTime gives "ab12_" plus that day as yyyyMMdd, then "_" and a
            // lowercase GUID, then ".jpg". The GUID makes each call return a new name.
            return $"{userId.Substring("Winter:".Length).ToLower()}_{activityTime:yyyyMMdd}_{Guid.NewGuid().ToString().ToLower()}.jpg";
        }

        ObservableCollection<DailyPicComments> _comments = null;
        [IgnoreDataMember]
        public ObservableCollection<DailyPicComments> Comments
        {
            get { return _comments; }
            // Notifying Likes and CommentsOnly here is what refreshes both filtered views whenever
            // a new list is assigned.
            set { SetValue(ref _comments, value, nameof(Comments), nameof(Likes), nameof(CommentsOnly)); }
        }

        public async Task LoadCommentsAsync()
        {
            MobileServiceCollection<DailyPicComments, DailyPicComments> comments = await CommonState.Account.Pics.LoadLikesAndCommentsAsync(id);
            // A null or empty result leaves Comments as it was, possibly still null. A non-empty
            // one is copied into a new collection and assigned through the setter, so the views
            // are told.
            if (comments != null && comments.Count > 0)
                Comments = new ObservableCollection<DailyPicComments>(comments.ToList());
        }

        [IgnoreDataMember]
        public IEnumerable<DailyPicComments> Likes
        {
            get
            {
                // Entries with no comment text count as likes. The Where is lazy, so later changes
                // to Comments show up on the next enumeration, but no change notice is raised for
                // them.
                if (Comments != null)
                    return Comments.Where(like => like.comment == null);
                return null;
            }
        }

        [IgnoreDataMember]
        public IEnumerable<DailyPicComments> CommentsOnly
        {
            get
            {
                // This is the complement of Likes: together the two cover every entry in Comments
                // exactly once.
                if (Comments != null)
                    return Comments.Where(like => like.comment != null);
                return null;
            }
        }

        [IgnoreDataMember]
        public bool IsRoute
        {
            get
            {
                // Any non-null routeId counts, including an empty string.
                return routeId != null;
            }
        }

    }
}
