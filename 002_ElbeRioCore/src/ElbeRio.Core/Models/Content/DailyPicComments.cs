/*
 * Each row of the DailyPicComments table is read and written under the JSON names set on its
 * properties. Every setter hands its backing field, the new value and one or more property names
 * to ViewModel.SetValue. The createdAt setter also names elapsedTime, and the avatar setter also
 * names userImage, because those two computed properties are derived from them.
 */
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace BelroVik
{
    /// <summary>
    /// A like (comment == null) or a comment on a daily pic.
    /// </summary>
    [DataTable("DailyPicComments")]
    [DataContract]
    public class DailyPicComments : ViewModel, IUser
    {
        #region fields
        private string _id;
        private DateTime _createdAt;
        private String _picId;
        private String _userId;
        private String _comment;
        private String _name;
        private String _avatar;
        #endregion fields

        #region Properties

        [JsonProperty(PropertyName = "id")]
        public string id
        {
            get { return _id; }
            // The name passed here is "Id" with a capital letter, as it stands.
            set { SetValue(ref _id, value, "Id"); }
        }

        [JsonProperty(PropertyName = "__createdAt")]
        public DateTime createdAt
        {
            get { return _createdAt; }
            set { SetValue(ref _createdAt, value, "createdAt", "elapsedTime"); }
        }

        [JsonProperty(PropertyName = "picId")]
        public String picId
        {
            get { return _picId; }
            set { SetValue(ref _picId, value, "picId"); }
        }

        [JsonProperty(PropertyName = "userId")]
        public String userId
        {
            get { return _userId; }
            set { SetValue(ref _userId, value, "userId"); }
        }

        [JsonProperty(PropertyName = "comment")]
        public String comment
        {
            get { return _comment; }
            set { SetValue(ref _comment, value, "comment"); }
        }

        [JsonProperty(PropertyName = "name")]
        public String name
        {
            get { return _name; }
            set { SetValue(ref _name, value, "name"); }
        }

        [JsonProperty(PropertyName = "avatar")]
        public String avatar
        {
            get { return _avatar; }
            set { SetValue(ref _avatar, value, "avatar", "userImage"); }
        }
        #endregion Properties

        #region Computed Properties

        /// <summary>
        /// This is worked out from avatar on every read and is never stored, so IgnoreDataMember
        /// keeps it out of serialization.
        /// </summary>
        [IgnoreDataMember]
        public String userImage
        {
            get { return StorageHelper.GetAvatar(avatar, true); }
        }

        [IgnoreDataMember]
        public String elapsedTime
        {
            // GetPrettyDate is run on createdAt at every read, so the text is only as fresh as the
            // moment it is read.
            get { return createdAt.GetPrettyDate(); }
        }
        #endregion Computed Properties
    }
}
