/*
 * Models an interval workout as an ordered list of segments, and a collection of such workouts
 * loaded from a local JSON cache or from two mobile service tables. Interval derives total
 * duration, distance, average pace and each segment's share of the total from its segments. It
 * runs them in sequence by starting the selected segment and moving on when that segment raises
 * Completed. IntervalModel replaces its Items on each load, then resets tracking flags and
 * recalculates each interval; a cloud load ends by writing the cache. The grouped and sorted views
 * are rebuilt from Items each time they are read.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using System.Runtime.Serialization;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BelroVik
{
	/// <summary>
	/// The extra names passed to SetValue in the setters below list the derived properties that
	/// read the same field, so those are refreshed together.
	/// </summary>
	[DataTable("Interval")]
	[DataContract]
	public class Interval: ViewModel
	{	
		public Interval()
		{
		}

		[DataMember]
		public ObservableCollection<IntervalSegment> Items 
		{
			get { return _items; }
			set { SetValue (ref _items, value, "Items"); }
		}
		/// <summary>
		/// Starts non-null so Append, CalculateTotals and Recalculate work on a freshly built
		/// instance.
		/// </summary>
		ObservableCollection<IntervalSegment> _items = new ObservableCollection<IntervalSegment> ();

		string _id;
		[DataMember]
		public string id {
			get { return _id; }
			set { SetValue (ref _id, value, "id"); }
		}

		DateTime _createdAt;
		/// <summary>
		/// Serialized under the name "__createdAt" rather than the property name.
		/// </summary>
		[DataMember(Name = "__createdAt")]
		public DateTime createdAt {
			get { return _createdAt; }
			set { SetValue (ref _createdAt, value, "createdAt"); }
		}

		string _intervalId;
		[DataMember]
		public string intervalId {
			get { return _intervalId; }
			set { SetValue (ref _intervalId, value, "intervalId"); }
		}

		string _userId;
		[DataMember]
		public string userId {
			get { return _userId; }
			set { SetValue (ref _userId, value, "userId"); }
		}

		string _tag;
		[DataMember]
		public string tag 
		{
			get { return _tag; }
			set { SetValue (ref _tag, value, "tag"); }
		}

		string _name;
		[DataMember]
		public string name 
		{
			get { return _name; }
			set { SetValue (ref _name, value, "name"); }
		}

		int _activityTypeId;
		[DataMember]
		public int activityTypeId 
		{
			get { return _activityTypeId; }
			set 
			{
				SetValue (ref _activityTypeId, value, "activityTypeId"); 
				// Setting the id, including during deserialization, also looks up the activity
				// type and reloads the pace boundaries for it.
				this.activityType = ActivityTypeModel.GetActivityById (_activityTypeId);
				RecalculateBoundaries ();
			}
		}

		double _totalDuration;
		[DataMember]
		public double totalDuration 
		{
			get { return _totalDuration; }
			set 
			{ 
				// Holds seconds, as totalDurationTime reads it with FromSeconds; Recalculate
				// assigns it from CalculateTotals.
				SetValue (ref _totalDuration, value, "totalDuration", "totalDurationTime"); 
			}
		}

		/// <summary>
		/// Defaults to true, so an interval whose data has no isFree value counts as free.
		/// </summary>
		bool _isFree = true;
		[DataMember]
		public bool isFree {
			get { return _isFree; }
			set { SetValue (ref _isFree, value, "isFree", "isShowPaidStatus", "IsLicensed"); }
		}

		[IgnoreDataMember]
		public bool IsLicensed {
			get {
				return CommonState.License.IsActiveSeasonPass || isFree;
			}
		}

		[IgnoreDataMember]
		public TimeSpan totalDurationTime
		{
			// For example, 90 becomes 00:01:30.
			get { return TimeSpan.FromSeconds (_totalDuration); }
		}

		double _distance  ;
		/// <summary>
		/// Not serialized; CalculateTotals rebuilds it from the segments. distanceConverted scales
		/// it, so 5000 reads as 5 metric or about 3.107 imperial.
		/// </summary>
		[IgnoreDataMember]
		public double distance 
		{ 
			get { return _distance; }
			set { SetValue(ref _distance, value, "distance", "distanceConverted"); }
		}

		[IgnoreDataMember]
		public double distanceConverted {
			get 
			{
				if (CommonState.IsImperial)
					return distance * 0.00062137;
				else
					return distance * 0.001; 
			}
		}

		double _averagePace;
		[DataMember]
		public double averagePace 
		{
			get { return _averagePace; }
			set { SetValue (ref _averagePace, value, "averagePace", "averagePaceTimeConverted"); }
		}

		[IgnoreDataMember]
		public TimeSpan averagePaceTimeConverted
		{
			get 
			{
				if (CommonState.IsImperial) {
					// Worked example: an averagePace of 0.3 gives 0.3 × 16.6666667 = 5 minutes in
					// metric, or about 8.05 minutes in imperial.
					return TimeSpan.FromMinutes (averagePace * 26.8224);
				} else {
					return TimeSpan.FromMinutes (averagePace * 16.6666667);
				}
			}
		}

		[IgnoreDataMember]
		public bool isShowPaidStatus 
		{
			// True only when there is no active season pass and the interval belongs to someone
			// other than the signed-in user; intervals with a null userId count as another's.
			get { return !CommonState.License.IsActiveSeasonPass && this.userId != CommonState.Account.UserProfile.userId; }
		}

		ActivityType _activityType;
		[IgnoreDataMember]
		public ActivityType activityType 
		{
			get { return _activityType; }
			set { SetValue (ref _activityType, value, "activityType"); }
		}

		double _paceLow;
		[IgnoreDataMember]
		public double paceLow 
		{
			get { return _paceLow; }
			set { SetValue (ref _paceLow, value, "paceLow"); }
		}

		double _paceMedium;
		[IgnoreDataMember]
		public double paceMedium {
			get { return _paceMedium; }
			set { SetValue (ref _paceMedium, value, "paceMedium"); }
		}

		double _paceHigh;
		[IgnoreDataMember]
		public double paceHigh {
			get { return _paceHigh; }
			set { SetValue (ref _paceHigh, value, "paceHigh"); }
		}

		double _progress;
		[IgnoreDataMember]
		public double progress {
			get { return _progress; }
			set { SetValue (ref _progress, value, "progress", "progressFormatted"); }
		}

		[IgnoreDataMember]
		public string progressFormatted {
			get { return String.Format("{0:P1}", progress); }
		}

		[IgnoreDataMember]
		public double min 
		{ 
			// Floor of the slowest speed, e.g. 2.7 gives 2.
			get { return Math.Floor(minSpeed); }
		}

		[IgnoreDataMember]
		public double max 
		{ 
			// Adds 25% headroom before rounding up: maxSpeed 3.2 gives ceil(4.0) = 4, while 3.3
			// gives ceil(4.125) = 5.
			get { return Math.Ceiling(maxSpeed * 1.25); }
		}

		double _maxSpeed;
		[IgnoreDataMember]
		public double maxSpeed 
		{ 
			get { return this._maxSpeed; }   
			set { SetValue (ref _maxSpeed, value, "maxSpeed", "max"); }
		}

		double _minSpeed;
		[IgnoreDataMember]
		public double minSpeed 
		{
			get { return _minSpeed; }
			set { SetValue (ref _minSpeed, value, "minSpeed", "min"); }
		}
			
		/// <summary>
		/// Speeds are reciprocals of the default paces, with zero kept for a non-positive pace to
		/// avoid dividing by zero; paceHigh 0.25 gives maxSpeed 4. Setting activityTypeId and
		/// appending the first segment both call this.
		/// </summary>
		public void RecalculateBoundaries()
		{
			this.paceLow = CommonState.Activity.GetDefaultActivityPace (activityTypeId, PaceTypes.Low);
			this.paceMedium = CommonState.Activity.GetDefaultActivityPace (activityTypeId, PaceTypes.Medium);
			this.paceHigh = CommonState.Activity.GetDefaultActivityPace (activityTypeId, PaceTypes.High);

			this.maxSpeed = paceHigh > 0 ? 1 / paceHigh : 0;	
			this.minSpeed = paceLow > 0 ? 1 / paceLow : 0;
		}

		[IgnoreDataMember]
		IntervalSegment _selectedItem;
		/// <summary>
		/// Changing the selection also refreshes progress.
		/// </summary>
		public IntervalSegment SelectedItem 
		{
			get { return _selectedItem; }
			set { SetValue (ref _selectedItem, value, "SelectedItem", "progress"); }
		}

		[IgnoreDataMember]
		public bool IsReadOnly {
			get {
				// True whenever the ids differ, including catalog intervals whose userId is null.
				return CommonState.Account.UserProfile.userId != this.userId;
			}
		}

		[IgnoreDataMember]
		public string image
		{
			get 
			{ 
				// Hyphens are stripped from the id, so "a-b-c" gives "Interval_abc.jpeg"; an empty
				// or null id yields no image.
				if (!String.IsNullOrEmpty(this.intervalId))
					return String.Format ("Interval_{0}.jpeg", this.intervalId.Replace ("-", "")); 
				return null;
			}
		}

		/// <summary>
		/// Returns total seconds without storing them. Time segments add their duration, plus
		/// duration/pace metres when pace is positive; distance segments add pace × distance
		/// seconds and their distance. averagePace is a plain mean over segments, not weighted.
		/// Example: a 600 s time segment at pace 0.3 gives 2000 m; a 1000 m segment at pace 0.25
		/// gives 250 s; the result is 850 s, 3000 m and averagePace 0.275.
		/// </summary>
		public double CalculateTotals()
		{
			this.distance = 0;
			this.averagePace = 0;
			var total = 0.0;
			foreach (var segment in this.Items)
			{
				if (segment.intervalType == IntervalType.Time) 
				{
					total += segment.duration;

					if (segment.pace > 0) {
						distance += segment.duration / segment.pace;	
					}
				} 
				else 
				{
					total += (segment.pace * segment.distance);
					distance += segment.distance;
				}
				averagePace += segment.pace;
			}
			if (this.Items.Count > 0)
				averagePace /= this.Items.Count;

			return total;
		}

		/// <summary>
		/// The new seqId is one past the last item's, so seqIds stay consecutive only while
		/// segments are added through here; the first segment gets 0 and loads the pace boundaries.
		/// </summary>
		public void Append(IntervalSegment segment)
		{
			DeselectAll ();
			var lastSegment = this.Items.LastOrDefault ();
			if (lastSegment != null) {
				segment.seqId = lastSegment.seqId + 1;	
			}
			else {
				segment.seqId = 0;
				RecalculateBoundaries();
			}
			this.Items.Add (segment);
			// Recalculate runs after the add so each segment's percent includes the new one.
			this.Recalculate ();
			OnPropertyChanged ("Items");
		}

		/// <summary>
		/// Does nothing on an empty list.
		/// </summary>
		public void RemoveLast()
		{
			if (this.Items.Count > 0) 
			{
				DeselectAll ();
				this.Items.RemoveAt (this.Items.Count - 1);	
				this.Recalculate ();
			}
		}

		/// <summary>
		/// Finds the segment whose seqId is exactly one more than the selected one; returns null
		/// when nothing is selected, at the end, or if the ids have a gap.
		/// </summary>
		public IntervalSegment GetNext()
		{
			if(SelectedItem != null)
			{
				return this.Items.FirstOrDefault (s => s.seqId == this.SelectedItem.seqId + 1);
			}
			return null;
		}

		public IntervalSegment SelectFirst()
		{
			var itm = this.Items.FirstOrDefault ();

			if (itm != null) 
			{
				DeselectAll ();
				itm.IsSelected = true;	
				this.SelectedItem = itm;
				return itm;
			} 
	
			return null;
		}

		public void DeselectAll()
		{
			foreach (var segment in this.Items)
			{
				segment.IsSelected = false;
			}
			this.SelectedItem = null;
		}

		/// <summary>
		/// Each segment's percent is its duration over the total, e.g. 600 of 850 gives about
		/// 0.706. When the total is zero, percents are left as they were.
		/// </summary>
		public void Recalculate()
		{
			this.totalDuration = CalculateTotals ();

			if (this.totalDuration > 0) 
			{
				foreach (var segment in this.Items) 
				{
					double segmentDuration = 0;

					if (segment.intervalType == IntervalType.Time) {
						segmentDuration = segment.duration;
					} else {
						segmentDuration = segment.pace * segment.distance;
					}

					segment.percent = segmentDuration / this.totalDuration;
				}
			}
		}

		bool _isTrackingStarted;
		[IgnoreDataMember]
		public bool IsTrackingStarted
		{
			get { return _isTrackingStarted; }
			set { SetValue (ref _isTrackingStarted, value, "IsTrackingStarted"); }
		}

		bool _isTrackingPaused;
		[IgnoreDataMember]
		public bool IsTrackingPaused
		{
			get { return _isTrackingPaused; }
			set { SetValue (ref _isTrackingPaused, value, "IsTrackingPaused"); }
		}
			
		/// <summary>
		/// Resets progress and all segments, selects the first and starts it. The handler is
		/// removed before it is added, so repeated starts don't subscribe twice. With no segments
		/// nothing starts and the tracking flags are left unchanged.
		/// </summary>
		public void Start()
		{
			this.progress = 0;

			foreach (var s in this.Items) 
			{
				s.IsSelected = false;
				s.Reset ();
			}
			this.SelectedItem = null;

			SelectFirst ();
			if (SelectedItem != null) 
			{
				CommonState.OnSpeakIntervalStart (this, SelectedItem, IntervalAnnouncement.IntervalStarted);
				SelectedItem.Completed -= segment_Completed;
				SelectedItem.Completed += segment_Completed;
				IsTrackingStarted = true;
				IsTrackingPaused = false;
				SelectedItem.Start ();	
			}


		}

		/// <summary>
		/// Stops the active segment first, then stops and resets every segment and clears the
		/// selection.
		/// </summary>
		public void Stop()
		{
			if (SelectedItem != null) 
			{
				SelectedItem.Stop();
			}

			IsTrackingStarted = false;
			IsTrackingPaused = false;

			foreach (var s in this.Items) 
			{
				s.Stop ();
				s.IsSelected = false;
				s.Reset ();
			}
			this.SelectedItem = null;
		}

		/// <summary>
		/// Runs when the active segment finishes. It unhooks that segment, then hands selection and
		/// the handler to the next one and starts it. After the last segment it sets progress to 1,
		/// ends tracking and announces completion.
		/// </summary>
		void segment_Completed (IntervalSegment current)
		{
			current.Stop ();
			current.Completed -= segment_Completed;

			var next = GetNext ();

			if (next != null) 
			{
				current.IsSelected = false;
				next.IsSelected = true;
				SelectedItem = next;
				next.Completed -= segment_Completed;
				next.Completed += segment_Completed;
				next.Start();
			} 
			else 
			{
				this.progress = 1;
				IsTrackingStarted = false;
				CommonState.OnSpeakIntervalStart (this, null, IntervalAnnouncement.IntervalCompleted);
			}

			// Raised on both paths, including the final one where the selection itself does not
			// change.
			this.NotifyPropertyChanged ("SelectedItem");
		}
	}

	/// <summary>
	/// Holds the interval list and moves it between the local JSON cache and the mobile service
	/// tables.
	/// </summary>
	public class IntervalModel
		: ViewModel
	{
		public delegate void IntervalsLoadedHandler();
		public event IntervalsLoadedHandler Loaded;

		/// <summary>
		/// These defaults are replaced by the constructor arguments.
		/// </summary>
		string _folder = "intervals";
		string _catalog = "intervals";
		public IntervalModel(string folder, string catalog)
		{
			_intervalTable = CommonState.MobileService.GetTable<Interval> ();
			_intervalSegmentTable = CommonState.MobileService.GetTable<IntervalSegment>();
			CacheDataLoader = new DataLoader(true);
			_folder = folder;
			_catalog = catalog;
		}

		public bool IsLoaded {
			get;
			set;
		}

		ObservableCollection<Interval> _items = new ObservableCollection<Interval>();
				
		DataLoader CacheDataLoader {
			get;
			set;
		}

		IMobileServiceTable<Interval> _intervalTable;
		IMobileServiceTable<IntervalSegment> _intervalSegmentTable;

		[DataMember]
		public ObservableCollection<Interval> Items 
		{
			get { return this._items; }
			set { SetValue (ref _items, value, "Items", "IntervalsSorted", "IntervalsByActivity"); }
		}

		/// <summary>
		/// Rebuilt on every read. Orders by the activity's position in IntervalActivitiesTypes,
		/// where an id missing from it gets -1 and sorts first, then intervals with no userId
		/// first, then free ones first. It then groups by activity; each interval needs a non-null
		/// activityType here.
		/// </summary>
		public ObservableCollection<KeyedList<ActivityKey, Interval>> IntervalsByActivity 
		{
			get 
			{
				var query =
					from p in this.Items
					select new { p, isUserNull = p.userId == null }
						into q
						orderby ActivityTypeModel.IntervalActivitiesTypes.IndexOf(q.p.activityTypeId),
							q.isUserNull descending, q.p.isFree descending
						group q.p by new ActivityKey() 
				{ 
					activityTypeId = q.p.activityTypeId,
					activityName=CommonState.Activity.GetActivityNameById(q.p.activityTypeId),
					activitySymbol = q.p.activityType.activitySymbol,
					featuredRank = q.p.activityType.featuredRank
				};
				var query2 =
					from itemsByActivity in query
					select new KeyedList<ActivityKey, Interval>(itemsByActivity);
				var list = new ObservableCollection<KeyedList<ActivityKey, Interval>>(query2);
				return list;
			}
		}

		/// <summary>
		/// A deferred query: it is evaluated when enumerated and reflects Items at that moment.
		/// Order is no-userId first, then free first, then ascending activityTypeId.
		/// </summary>
		public IEnumerable<Interval> IntervalsSorted
		{
			get 
			{ 
				var query =
					from item in Items
					select new { item, isUserNull = item.userId == null }
						into x
						orderby x.isUserNull descending, x.item.isFree descending, x.item.activityTypeId
						select x.item;

				return query; 
			}
		}

		/// <summary>
		/// Inserts each interval, then its segments, one awaited call at a time. An exception stops
		/// the remaining inserts, is logged and is not rethrown; rows already inserted stay.
		/// </summary>
		public async Task SaveToCloudAsync()
		{
			try
			{
				foreach (var i in Items) 
				{
					var r = new JObject();
					r.Add("intervalId", i.intervalId);
					r.Add("userId", i.userId);
					r.Add("name", i.name);
					r.Add("activityTypeId", i.activityTypeId);
					r.Add("totalDuration", i.totalDuration);
					r.Add("isFree", i.isFree);
					r.Add("averagePace", i.averagePace);
					await this._intervalTable.InsertAsync(r);

					foreach (var s in i.Items) 
					{
						var rs = new JObject();
						rs.Add("intervalId", i.intervalId);
						rs.Add("seqId", s.seqId);
						rs.Add("intervalType", s.intervalType);
						rs.Add("pace", s.pace);
						rs.Add("duration",s.duration);
						rs.Add("distance", s.distance);
						await this._intervalSegmentTable.InsertAsync(rs);
					}
				}
			} 
			catch (System.Exception ex) 
			{
				Logger.WriteLine (ex);
			}
		}

		/// <summary>
		/// Items is replaced only when the cache returns at least one interval. Segments get their
		/// parent and are deselected in seqId order, though the collection keeps its stored order.
		/// Loaded is raised before IsLoaded becomes true.
		/// </summary>
		public async Task Load()
		{
			try 
			{
				await CacheDataLoader.LoadAsync<List<Interval>> (
					() => JsonCache.GetFromCache<List<Interval>> (_folder, _catalog),
					result => {
						if (result != null && result.Count > 0) {
							this.Items = new ObservableCollection<Interval>(result);
							foreach (var itm in Items) 
							{
								var items = itm.Items.OrderBy (seg => seg.seqId );
								foreach (var seg in items) 
								{
									seg.CurrentInterval = itm;
									seg.IsSelected = false;
								}
								itm.IsTrackingStarted = false;
								itm.IsTrackingPaused = false;
								itm.Recalculate();
							}

							if(Loaded != null)
								Loaded ();

							IsLoaded = true;
						}
					}, null);
			} 
			catch (System.Exception ex) 
			{ 
				Logger.WriteLine (ex);
			}
		}

		public async Task SaveAsync()
		{
			try 
			{
				if (this.Items.Count > 0) 
				{
					// Skipped for an empty list, so an existing cache is not overwritten with
					// nothing.
					await JsonCache.Set<Interval[]> (this._folder, _catalog, this.Items.ToArray ());
				}
			} 
			catch (System.Exception ex) 
			{
				Logger.WriteLine (ex);
			}
		}

		/// <summary>
		/// Items is replaced before segments are fetched, one interval at a time. A segment failure
		/// is rethrown and caught here, leaving the intervals already loaded in place and the cache
		/// unwritten.
		/// </summary>
		public async Task LoadFromCloudAsync()
		{
			try
			{
				var intervals = await LoadIntervalsFromCloudAsync();
				if (intervals != null && intervals.Count > 0) 
				{
					Items = new ObservableCollection<Interval>(intervals);
					foreach (var item in Items) 
					{
						var segments = await LoadIntervalSegmentsFromCloudAsync(item.intervalId);
						if (segments != null && segments.Count > 0) 
						{
							var orderedSegments = segments.OrderBy (segs => segs.seqId);
							item.Items = new ObservableCollection<IntervalSegment> (orderedSegments);

						}
						item.IsTrackingStarted = false;
						item.IsTrackingPaused = false;
						item.Recalculate();
					}

					if(Loaded != null)
						Loaded ();

					IsLoaded = true;

					await SaveAsync(); //Save to Cache
				}
			}
			catch(Exception ex)
			{
				Logger.WriteLine (ex);
			}
		}

		async Task<List<Interval>> LoadIntervalsFromCloudAsync()
		{
			try
			{
				// Fetches only catalog intervals: no userId and tag "plans". Errors are logged and
				// yield null.
				var cloudItems = await _intervalTable.Where(r => r.userId ==  null && r.tag == "plans" ).LoadAllAsync (1000);
			
				return cloudItems;

			}
			catch(Exception ex)
			{
				Logger.WriteLine (ex);
			}

			return null;
		}

		async Task<List<IntervalSegment>> LoadIntervalSegmentsFromCloudAsync(string intervalId)
		{
			try 
			{
				// Unlike the interval query, this logs and rethrows, so the caller's catch handles
				// it.
				var cloudIntervalSegments = await _intervalSegmentTable.Where (r => r.intervalId == intervalId).OrderBy (s => s.seqId) .LoadAllAsync (1000);

				return cloudIntervalSegments;
			}
			catch(Exception ex)
			{
				Logger.WriteLine (ex);
				throw;
			}
		}

	}
}
