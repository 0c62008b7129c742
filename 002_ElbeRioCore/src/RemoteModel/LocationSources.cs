/*
 * Holds one row of the remote LocationSources table: a user id, a resort id, an activity time, a
 * file name and URL, distance, run count, name, description, rating and a latitude and longitude
 * pair. Each property maps to a JSON key and sets its field through SetValue with the property
 * name, so every change goes through the base class.
 */
using System;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.MobileServices;

namespace BelroVik
{
    [DataTable("LocationSources")]
    [DataContract]
    public class LocationSources : ViewModel
	{
		private int _id;
		private string _userId;
		private int _resortId;
		private DateTimeOffset _activityTime;
		private string _fileName;
		private string _fileUrl;
		private double _distance;
		private double _runCount;
		private string _name;
		private string _desc;
		private double _rating;
        private double _latitude;
      private double _longitude;

        [JsonProperty("id")]
		public int Id
		{
			get { return _id; }
			set { SetValue(ref _id, value, "Id"); }
		}
		
		[JsonProperty("userId")]
		public string userId
		{
			get { return _userId; }
			set { SetValue(ref _userId, value, "userId"); }
		}
		
		[JsonProperty("resortId")]
		public int resortId
		{
			get { return _resortId; }
			set { SetValue(ref _resortId, value, "resortId"); }
		}
		
		/// <summary>
		/// The activity time is read and written through a custom JSON converter instead of the
		/// serializer's default date handling.
		/// </summary>
		[JsonProperty("activityTime")]
        [JsonConverter(typeof(DtoPreservingOffsetConverter))]
        public DateTimeOffset activityTime
		{
			get { return _activityTime; }
			set { SetValue(ref _activityTime, value, "activityTime"); }
		}
		
		[JsonProperty("fileName")]
		public string fileName
		{
			get { return _fileName; }
			set { SetValue(ref _fileName, value, "fileName"); }
		}
		
		[JsonProperty("fileUrl")]
		public string fileUrl
		{
			get { return _fileUrl; }
			set { SetValue(ref _fileUrl, value, "fileUrl"); }
		}
		
		[JsonProperty("distance")]
		public double distance
		{
			get { return _distance; }
			set { SetValue(ref _distance, value, "distance"); }
		}
		
		/// <summary>
		/// Run count is stored as a double, not an integer, so it carries whatever numeric value
		/// the JSON holds.
		/// </summary>
		[JsonProperty("runCount")]
		public double runCount
		{
			get { return _runCount; }
			set { SetValue(ref _runCount, value, "runCount"); }
		}
		
		[JsonProperty("name")]
		public string name
		{
			get { return _name; }
			set { SetValue(ref _name, value, "name"); }
		}
		
		/// <summary>
		/// The JSON key and the property are both named description, while the backing field is
		/// _desc.
		/// </summary>
		[JsonProperty("description")]
		public string description
		{
			get { return _desc; }
			set { SetValue(ref _desc, value, "description"); }
		}
		
		[JsonProperty("rating")]
		public double rating
		{
			get { return _rating; }
			set { SetValue(ref _rating, value, "rating"); }
		}
		
		[JsonProperty("latitude")]
		public double latitude
		{
			get { return _latitude; }
			set { SetValue(ref _latitude, value, "latitude"); }
		}
		
		[JsonProperty("longitude")]
		public double longitude
		{
			get { return _longitude; }
			set { SetValue(ref _longitude, value, "longitude"); }
		}
	}
}
