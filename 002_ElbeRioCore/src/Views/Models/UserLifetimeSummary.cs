/*
 * Holds one user's lifetime totals as a row of the "UserLifetimeSummary" table. Each value sits in
 * a backing field and is set through the base class SetValue along with a property name. The
 * activity types arrive as one string, activityTypes. ActivityTypes turns that string into a list
 * via ActivityTypeModel.ParseActivityTypes when read, then caches the list. The id and createdAt
 * properties use explicit JSON names, with createdAt mapping the "__createdAt" field.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.MobileServices;

namespace BelroVik
{
	[DataContract, DataTable("UserLifetimeSummary")]
	public class UserLifetimeSummary : ViewModel
	{
		string _id;
		[JsonProperty(PropertyName = "id")]
		public string id
		{
			get { return _id; }
			// This setter passes "Id" rather than nameof(id), so any name-based notification from
			// it carries that capitalised form.
			set { SetValue(ref _id, value, "Id"); }
		}

		DateTime _createdAt;
		[JsonProperty(PropertyName = "__createdAt")]
		public DateTime createdAt
		{
			get { return _createdAt; }
			set { SetValue(ref _createdAt, value, nameof(createdAt), "elapsedTime"); } // setting createdAt raises createdAt and elapsedTime PropertyChanged events
		}

		string _userId;
		[DataMember]
		public string userId
		{
			get { return _userId; }
			set { SetValue(ref _userId, value, nameof(userId)); }
		}

		int _totalRunCount;
		[DataMember]
		public int totalRunCount
		{
			get { return _totalRunCount; }
			set { SetValue(ref _totalRunCount, value, nameof(totalRunCount)); }
		}

		double _totalVertical;
		[DataMember]
		public double totalVertical
		{
			get { return _totalVertical; }
			set { SetValue(ref _totalVertical, value, nameof(totalVertical)); }
		}

		double _totalDistance;
		[DataMember]
		public double totalDistance
		{
			get { return _totalDistance; }
			set { SetValue(ref _totalDistance, value, nameof(totalDistance)); }
		}

		double _totalAirTimeSec;
		[DataMember]
		public double totalAirTimeSec
		{
			get { return _totalAirTimeSec; }
			set { SetValue(ref _totalAirTimeSec, value, nameof(totalAirTimeSec)); }
		}

		double _totalKcal;
		[DataMember]
		public double totalKcal
		{
			get { return _totalKcal; }
			set { SetValue(ref _totalKcal, value, nameof(totalKcal)); }
		}

		int _countActivityTypes;
		[DataMember]
		public int countActivityTypes
		{
			get { return _countActivityTypes; }
			set { SetValue(ref _countActivityTypes, value, nameof(countActivityTypes)); }
		}

		string _activityTypes;
		[DataMember]
		public string activityTypes
		{
			get { return _activityTypes; }
			// This setter also passes nameof(ActivityTypes), in the same way createdAt passes
			// elapsedTime, so listeners bound to the parsed list are told of a new raw string.
			set { SetValue(ref _activityTypes, value, nameof(activityTypes), nameof(ActivityTypes)); }
		}

		int _totalStepsCount;
		[DataMember]
		public int totalStepsCount
		{
			get { return _totalStepsCount; }
			set { SetValue(ref _totalStepsCount, value, nameof(totalStepsCount)); }
		}

		int _resortsVisited;
		[DataMember]
		public int resortsVisited
		{
			get { return _resortsVisited; }
			set { SetValue(ref _resortsVisited, value, nameof(resortsVisited)); }
		}

		int _totalFriendsCount;
		[DataMember]
		public int totalFriendsCount
		{
			get { return _totalFriendsCount; }
			set { SetValue(ref _totalFriendsCount, value, nameof(totalFriendsCount)); }
		}

		int _totalPicCount;
		[DataMember]
		public int totalPicCount
		{
			get { return _totalPicCount; }
			set { SetValue(ref _totalPicCount, value, nameof(totalPicCount)); }
		}

		int _totalLikeCount;
		[DataMember]
		public int totalLikeCount
		{
			get { return _totalLikeCount; }
			set { SetValue(ref _totalLikeCount, value, nameof(totalLikeCount)); }
		}

		int _totalCommentReceivedCount;
		[DataMember]
		public int totalCommentReceivedCount
		{
			get { return _totalCommentReceivedCount; }
			set { SetValue(ref _totalCommentReceivedCount, value, nameof(totalCommentReceivedCount)); }
		}

		int _totalCommentPostedCount;
		[DataMember]
		public int totalCommentPostedCount
		{
			get { return _totalCommentPostedCount; }
			set { SetValue(ref _totalCommentPostedCount, value, nameof(totalCommentPostedCount)); }
		}

		int _totalDaysCount;
		[DataMember]
		public int totalDaysCount
		{
			get { return _totalDaysCount; }
			set { SetValue(ref _totalDaysCount, value, nameof(totalDaysCount)); }
		}

		/// <summary>
		/// The cache starts as an empty list rather than null, so the first read of ActivityTypes
		/// takes the parse branch.
		/// </summary>
		List<ActivityType> _summaryActivityTypes = new List<ActivityType>();
		[IgnoreDataMember]
		public List<ActivityType> ActivityTypes
		{
			get
			{
				// Parsing happens only while the cache is null or empty. Once a parse yields
				// items, later reads return that same list, even after activityTypes is set again.
				// If activityTypes parses to an empty list, every read parses it again.
				if ( _summaryActivityTypes == null || _summaryActivityTypes.Count == 0 )
				{
					_summaryActivityTypes = ActivityTypeModel.ParseActivityTypes(activityTypes);
				}

				return _summaryActivityTypes;
			}
		}

		public UserLifetimeSummary() : base() { }
	}
}
