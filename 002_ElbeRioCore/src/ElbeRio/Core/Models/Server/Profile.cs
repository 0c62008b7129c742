/*
 * Profile is a serializable user record mapped to the "Profile" mobile-services table, with each
 * stored value kept in a private field and written through the inherited SetValue along with its
 * property name. Some setters also pass the names of read-only properties computed from that
 * field, so those names accompany every change. The read-only members marked IgnoreDataMember are
 * not serialized and are recomputed on each read from stored fields or from CommonState: stride
 * lengths, a coordinate, a flag URL, an avatar, a cleaned user id and days active.
 */
using System;
using System.Linq;
using System.Linq.Expressions;


using System.Runtime.Serialization;

using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;

namespace BelroVik
{
	[DataContract]
	[DataTable("Profile")]
	public class Profile : ViewModel, IUser
	{
		#region Private fields

		private int _id;
		private string _userId;
		private string _name, _firstName, _lastName;
		private string _email;
		private DateTime _createDt;
		private string _city;
		private string _state;
		private string _imageUrl;
		private double _totalVertical;
		private double _distance;
		private string _userCode;
		private string _userCode2;

		private bool _isFemale, _isSkier, _isSnowboarder;
		private double _weight;
		private bool _isInstructor;

		private double _latitude, _longitude;

		private string _fbToken;
		private string _fbId;
		private string _twitter;
		private string _twitterToken;
		private string _twitterSecret;
		private long _twitterUserId;
		private int _lastActivityId;

		/// <summary>
		/// Starts from the shared CommonState.Platform, so a newly constructed profile carries that
		/// value until the setter or deserialized data replaces it.
		/// </summary>
		private string _platform = CommonState.Platform;
		#endregion

		public Profile()
		{
		}

		[DataMember(Name = "id")]
		public int Id
		{
			get { return _id; }
			set { SetValue(ref _id, value, "Id"); }
		}

		[DataMember]
		public string userId
		{
			get { return _userId; }
			set { SetValue(ref _userId, value, "userId"); }
		}

		[DataMember(Name = "name")]
		public string name
		{
			get { return _name; }
			set { SetValue(ref _name, value, "name"); }
		}

		[DataMember]
		public string firstName
		{
			get { return _firstName; }
			set { SetValue(ref _firstName, value, "firstName"); }
		}

		[DataMember]
		public string lastName
		{
			get { return _lastName; }
			set { SetValue(ref _lastName, value, "lastName"); }
		}

		[DataMember(Name = "email")]
		public string email
		{
			get { return _email; }
			set { SetValue(ref _email, value, "email"); }
		}

		[DataMember]
		public DateTime createDate
		{
			get { return _createDt; }
			set { SetValue(ref _createDt, value, "createDate"); }
		}

		[DataMember]
		public string city
		{
			get { return _city; }
			set { SetValue(ref _city, value, "city"); }
		}

		[DataMember]
		public string state
		{
			get { return _state; }
			// countryFlag is derived from state, so its name is passed along whenever state
			// changes.
			set { SetValue(ref _state, value, "state", "countryFlag"); }
		}

		[DataMember]
		public string imageUrl
		{
			get { return _imageUrl; }
			// userImage is built from imageUrl, so it is named here as well.
			set { SetValue(ref _imageUrl, value, "imageUrl", "userImage"); }
		}

		[DataMember]
		public double totalVertical
		{
			get { return _totalVertical; }
			// vertical reads this same field, which is why its name travels with totalVertical
			// changes.
			set { SetValue(ref _totalVertical, value, "totalVertical", "vertical"); }
		}

		[DataMember]
		public double distance
		{
			get { return _distance; }
			set { SetValue(ref _distance, value, "distance"); }
		}

		/// <summary>
		/// A read-only alias of totalVertical, excluded from serialization so it is not sent as a
		/// second column.
		/// </summary>
		[IgnoreDataMember]
		public double vertical { get { return _totalVertical; } }

		[DataMember]
		public string userCode
		{
			get { return _userCode; }
			set { SetValue(ref _userCode, value, "userCode"); }
		}

		[DataMember]
		public string platform
		{
			get { return _platform; }
			set { SetValue(ref _platform, value, "platform"); }
		}

		[DataMember]
		public string userCode2
		{
			get { return _userCode2; }
			set { SetValue(ref _userCode2, value, "userCode2"); }
		}

		[DataMember]
		public bool isFemale
		{
			get { return _isFemale; }
			set { SetValue(ref _isFemale, value, "isFemale"); }
		}

		[DataMember]
		public bool isSkier
		{
			get { return _isSkier; }
			set { SetValue(ref _isSkier, value, "isSkier"); }
		}

		[DataMember]
		public bool isSnowboarder
		{
			get { return _isSnowboarder; }
			set { SetValue(ref _isSnowboarder, value, "isSnowboarder"); }
		}

		[DataMember]
		public double weight
		{
			get { return _weight; }
			set { SetValue(ref _weight, value, "weight"); }
		}

		[DataMember]
		public bool isInstructor
		{
			get { return _isInstructor; }
			set { SetValue(ref _isInstructor, value, "isInstructor"); }
		}
		[DataMember]
		public double latitude
		{
			get { return _latitude; }
			set { SetValue(ref _latitude, value, "latitude"); }
		}
		[DataMember]
		public double longitude
		{
			get { return _longitude; }
			set { SetValue(ref _longitude, value, "longitude"); }
		}

		[DataMember]
		public string fbToken
		{
			get { return _fbToken; }
			set { SetValue(ref _fbToken, value, "fbToken"); }
		}

		[DataMember]
		public string fbId
		{
			get { return _fbId; }
			set { SetValue(ref _fbId, value, "fbId"); }
		}

		[DataMember]
		public string twitter
		{
			get { return _twitter; }
			set { SetValue(ref _twitter, value, "twitter"); }
		}

		[DataMember]
		public string twitterToken
		{
			get { return _twitterToken; }
			set { SetValue(ref _twitterToken, value, "twitterToken"); }
		}

		[DataMember]
		public string twitterSecret
		{
			get { return _twitterSecret; }
			set { SetValue(ref _twitterSecret, value, "twitterSecret"); }
		}

		[DataMember]
		public long twitterUserId
		{
			get { return _twitterUserId; }
			set { SetValue(ref _twitterUserId, value, "twitterUserId"); }
		}

		[DataMember]
		public int lastActivityId
		{
			get { return _lastActivityId; }
			set { SetValue(ref _lastActivityId, value, "lastActivityId"); }
		}

		[DataMember]
		public double height { get => _height; set { SetValue(ref _height, value, "height"); } }
		[IgnoreDataMember]
		public double StrideWalking => height * (isFemale ? 0.413 : 0.415);
		[IgnoreDataMember]
		public double StrideRunning => height * (isFemale ? 0.62 : 0.67);
		double _height = 1.8;

		[IgnoreDataMember]
		public ActivityType lastActivity => CommonState.Activity.Items.FirstOrDefault(a => a.activityTypeId == lastActivityId);

		[IgnoreDataMember]
		public Point Coordinate => new Point(latitude, longitude);

		[IgnoreDataMember]
		public string countryFlag {
			get {
				var code = CountriesModel.GetFlagCode(state);
				// Returns null rather than a URL when no flag code is found for state, including
				// when state is null or empty.
				return string.IsNullOrEmpty(code) ? null : CountriesModel.GetFlagUrl(code);
			}
		}

		[IgnoreDataMember]
		public string userImage => StorageHelper.GetAvatar(imageUrl, isSkier, isFemale);

		[IgnoreDataMember]
		public string UserIdGuid => GetCleanUserId(_userId);
		public static string GetCleanUserId(string userId)
		{
			// Drops as many leading characters as "Winter:" has, then lower-cases the rest, so
			// "Winter:ABC" becomes "abc". A null or empty id gives null.
			return (string.IsNullOrEmpty(userId)) ? null : userId.Substring("Winter:".Length).ToLower();
		}

		[IgnoreDataMember]
		public int daysActive
		{
			get
			{
				// For the signed-in user, the count comes from the account's own lap summary. Any
				// other user is looked up among the account's team entries by userId. A missing
				// entry or summary yields 0.
				if (CommonState.Account.IsCurrentUser(userId))
				    return CommonState.Account.LapSummary?.DaysOnTheMountain ?? 0;
				var team = CommonState.Account.Teams.Items.FirstOrDefault(t => t.userId == userId);
				return team?.LapSummary?.DaysOnTheMountain ?? 0;
			}
		}
	}
}
