/*
 * Maps one row of the "UserRequest" mobile-service table: the requesting user and email, an
 * integer request type and status, a string request id and an expiration date. Each property goes
 * through SetValue with only its own name, since no property here is derived from another. The
 * JsonProperty names match the property names exactly, so the JSON keys are the same as the C#
 * names.
 */
using System;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using SensorKit;
using System.Runtime.Serialization;

namespace BelroVik
{
    [DataTable("UserRequest")]
    [DataContract]
    public class UserRequest : ViewModel
    {
        int _id;
        string _userId;
        string _email;
        int _requestType;
        string _requestId;
        DateTime _expirationDate;
        int _status;

        public UserRequest()
        {
        }
        
        /// <summary>
        /// The id is an int, unlike BodyMetrics' string id, so a new instance has id 0 rather than
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int id
        {
            get { return _id; }
            set { SetValue(ref _id, value, "id"); }
        }

        [JsonProperty(PropertyName = "userId")]
        public string userId
        {
            get { return _userId; }
            set { SetValue(ref _userId, value, "userId"); }
        }

        [JsonProperty(PropertyName = "email")]
        public string email
        {
            get { return _email; }
            set { SetValue(ref _email, value, "email"); }
        }

        /// <summary>
        /// Stored as a plain int; this class gives no meaning to its values.
        /// </summary>
        [JsonProperty(PropertyName = "requestType")]
        public int requestType
        {
            get { return _requestType; }
            set { SetValue(ref _requestType, value, "requestType"); }
        }
        
        [JsonProperty(PropertyName = "requestId")]
        public string requestId
        {
            get { return _requestId; }
            set { SetValue(ref _requestId, value, "requestId"); }
        }

        /// <summary>
        /// A plain DateTime, so no time-zone offset is kept with the expiry, unlike
        /// BodyMetrics.activityTime.
        /// </summary>
        [JsonProperty(PropertyName = "expirationDate")]
        public DateTime expirationDate
        {
            get { return _expirationDate; }
            set { SetValue(ref _expirationDate, value, "expirationDate"); }
        }

        [JsonProperty(PropertyName = "status")]
        public int status
        {
            get { return _status; }
            set { SetValue(ref _status, value, "status"); }
        }
    }
}
