/*
 * Describes how activity types are grouped and builds per-group views from that mapping.
 * ActivityGroup rows, stored in the "ActivityGroup" table, pair an activityTypeId with an
 * activityGroupId. ActivityGrouping reads those rows from CommonState.Activity.Groups to select
 * its activity types from CommonState.Activity.Items. It then derives the group's symbols and
 * calculation method from that selection.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.MobileServices;

namespace BelroVik
{
	// this is the azure table
	[DataContract, DataTable("ActivityGroup")]
	public class ActivityGroup : ViewModel
	{
		int _id;
		[JsonProperty(PropertyName = "id")]
		public int id
		{
			get { return _id; }
			set { SetValue(ref _id, value, nameof(id)); }
		}

		int _activityGroupId;
		[JsonProperty(PropertyName = "activityGroupId")]
		public int activityGroupId
		{
			get { return _activityGroupId; }
			set { SetValue(ref _activityGroupId, value, nameof(activityGroupId)); }
		}

		int _activityTypeId;
		[JsonProperty(PropertyName = "activityTypeId")]
		public int activityTypeId
		{
			get { return _activityTypeId; }
			set { SetValue(ref _activityTypeId, value, nameof(activityTypeId)); }
		}

		string _groupName;
		[JsonProperty(PropertyName = "groupName")]
		public string groupName
		{
			get { return _groupName; }
			set { SetValue(ref _groupName, value, nameof(groupName)); }
		}

		string _activityName;
		[JsonProperty(PropertyName = "activityName")]
		public string activityName
		{
			get { return _activityName; }
			set { SetValue(ref _activityName, value, nameof(activityName)); }
		}

		public ActivityGroup() : base() { }

	}

	public class ActivityGrouping : ViewModel
	{
		/// <summary>
		/// Unlike groupName, this plain auto-property does not go through SetValue. Activities
		/// reads it each time it is enumerated, so a new value applies on the next enumeration.
		/// </summary>
		public int activityGroupId { get; set; }

		string _groupName;
		public string groupName
		{
			get { return _groupName; }
			set { SetValue(ref _groupName, value, nameof(groupName)); }
		}

		[IgnoreDataMember]
		public System.Collections.ObjectModel.ObservableCollection<LeaderboardActivity> Leaders
		{
			get { return _leaders; }
			set { SetValue(ref _leaders, value, nameof(Leaders)); }
		}
		System.Collections.ObjectModel.ObservableCollection<LeaderboardActivity> _leaders = new System.Collections.ObjectModel.ObservableCollection<LeaderboardActivity>();

		[IgnoreDataMember]
		public System.Collections.Generic.IEnumerable<ActivityType> Activities
		{
			get
			{
				// This is a deferred join: each item pairs with every Groups row that has the same
				// activityTypeId, then only pairs in this group are kept. For example, rows (type
				// 3, group 1) and (type 5, group 2) give only type 3 for group 1. A type listed
				// twice for one group appears twice.
				return ( from activity in CommonState.Activity.Items
						 join g in CommonState.Activity.Groups on activity.activityTypeId equals g.activityTypeId
						 select new { activity, g })
						 .Where(a => a.g.activityGroupId == activityGroupId)
						 .Select(a => a.activity);
			}
		}

		public System.Collections.Generic.IEnumerable<string> groupSymbols
		{
			get
			{
				return from activity in Activities
					   select activity.activitySymbol;
			}
		}

		public int calcMethod
		{
			get
			{
				// Only the first selected activity decides the result. With no match, such as an
				// id absent from Groups, the result falls back to VERTICAL.
				var act = (from activity in Activities
						   select activity).FirstOrDefault();

				if ( act != null )
					return act.calcMethod;

				return (int)ActivityTypeModel.ActivitySummaryCalculationMethodType.VERTICAL;
			}
		}
	}
}
