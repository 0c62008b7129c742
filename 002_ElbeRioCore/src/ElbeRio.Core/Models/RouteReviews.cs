/*
 * Bindable model of one row in the mobile service's RouteReviews table, linking a route id and a
 * user id to a title, a description and a numeric rating. Every setter goes through the ViewModel
 * base SetValue with only its own property name. Under DataContract, the DataMember properties and
 * the two JsonProperty ones are serialized.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;

namespace BelroVik
{
    [DataTable("RouteReviews")]
    [DataContract]
    public class RouteReviews : ViewModel
    {
        public RouteReviews()
        {

        }


        private string _id;
        private DateTime _createdAt;
        private string _routeId;
        private string _userId;
        private string _title;
        private string _description;
        private double _rating;

        /// <summary>
        /// id and createdAt carry JsonProperty names instead of DataMember, and createdAt maps to
        /// the service's __createdAt system column.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string id 
        {
            get => _id;
            set => SetValue(ref _id, value, nameof(id));
        }

        [JsonProperty(PropertyName = "__createdAt")]
        public DateTime createdAt 
        {
            get => _createdAt;
            set => SetValue(ref _createdAt, value, nameof(createdAt));
        }

        [DataMember]
        public string routeId 
        {
            get => _routeId;
            set => SetValue(ref _routeId, value, nameof(routeId));
        }

        [DataMember]
        public string userId 
        {
            get => _userId;
            set => SetValue(ref _userId, value, nameof(userId));
        }

        [DataMember]
        public string title 
        {
            get => _title;
            set => SetValue(ref _title, value, nameof(title));
        }

        [DataMember]
        public string description 
        {
            get => _description;
            set => SetValue(ref _description, value, nameof(description));
        }

        [DataMember]
        public double rating 
        {
            get => _rating;
            set => SetValue(ref _rating, value, nameof(rating));
        }
    }
}
