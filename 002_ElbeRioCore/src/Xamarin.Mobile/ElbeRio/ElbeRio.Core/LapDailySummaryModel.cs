/*
 * Turns a live stream of location fixes into laps for one user, rolls each lap into a per-day
 * summary, and keeps both in a local JSON cache and a cloud table. AddTrackLocationAsync filters
 * each fix and adds its distance, climb and slope to the lap in progress, updating today's and the
 * current activity's metrics. Depending on the activity's calcMethod it closes a lap on every fix,
 * on reaching a lap distance, or when CheckNextVerticalLap sees a descent followed by a climb.
 * AddLapAsync then merges the lap into Items, evaluates goals, calls ResetLap, saves and uploads.
 * Load, LoadCloud and the lap-detail loaders fill Items and LapDetails, from which most public
 * properties are computed on each read. The lap fields are shared by the tracking path,
 * AddLastLapAsync and ResetLap, so the lap state must be cleared after each lap before the next
 * fix arrives.
 */
namespace BelroVik
{
    using Microsoft.WindowsAzure.MobileServices;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Plugin.Settings;
    using SensorKit;

    /// <summary>
    /// View model over the user's daily summaries (Items) and individual laps (LapDetails); setters
    /// pass extra property names to SetValue so that computed properties depending on a collection
    /// are re-announced along with it.
    /// </summary>
    public class LapDailySummaryModel : ViewModel
    {
        /// <summary>
        /// Used to filter cloud queries and to name cache files; those names drop the first
        /// "Winter:".Length characters of this id, so an id shorter than that makes Substring
        /// throw.
        /// </summary>
        private string _userId;
        /// <summary>
        /// Step count read when the lap's first fix is accepted; a lap's steps are the later
        /// reading minus this value, clamped at zero.
        /// </summary>
        private int _lapStepsBeginning = 0;
        /// <summary>
        /// _first is the first accepted fix of the lap in progress, and null means no lap is in
        /// progress; _prev is the last accepted fix, the origin for each distance and altitude
        /// delta.
        /// </summary>
        private TrackingLocation _first, _prev;
        private ObservableCollection<GoalStatus> _goalStatusItems = new ObservableCollection<GoalStatus>();
        private ObservableCollection<LapDailySummary> _items = new ObservableCollection<LapDailySummary>();
        private ObservableCollection<KeyValue> _verticalSummary;
        private ObservableCollection<Lap> _lapDetails = new ObservableCollection<Lap>();
        /// <summary>
        /// Cache folder shared by the summary file and the per-day lap files.
        /// </summary>
        public static string lapFolder = "laps";
        /// <summary>
        /// TodayMetrics covers the calendar day and ActivityMetrics the current activity;
        /// ResetTodayTracking replaces them when the day or the activity type changes.
        /// </summary>
        private MetricsModel _todayMetrics = new MetricsModel();
        private MetricsModel _activityMetrics = new MetricsModel();
        private MetricsModel _totalMetrics = new MetricsModel();
        private LapDailySummary _currentSummary;

        /// <summary>
        /// Per-lap accumulators cleared by ResetLap: climb in altitude units (gains only), distance
        /// from the distance helper, and the steepest slope in degrees.
        /// </summary>
        private double _lapVertical = 0, _lapDist = 0, _lapMaxSlope = 0;
        private double _intervalDist = 0;
        private TimeSpan _intervalDuration = TimeSpan.FromSeconds(0);
        private bool _isIntervalStartAnnounced = false, _isIntervalPrepareAnnounced = false;
        /// <summary>
        /// State of the vertical-lap detector: _max is the confirmed top of a run, _min the
        /// confirmed bottom, and _lastMinMax the most recent turning point, which becomes the top
        /// or the bottom once the threshold confirms it.
        /// </summary>
        private TrackingLocation _max, _min, _prevMin, _lastMinMax;
        /// <summary>
        /// Signed count of consecutive altitude steps: negative while falling, positive while
        /// rising; it restarts at -1 or +1 whenever the direction flips.
        /// </summary>
        private int _direction;
        /// <summary>
        /// Number of consecutive steps in one direction needed to confirm a turning point in
        /// CheckNextVerticalLap.
        /// </summary>
        private int _directionThreshold = 5;

        private DataLoader CacheDataLoader { get; set; }

        /// <summary>
        /// Adds the running and walking step counts of the latest motion reading; returns 0 when
        /// there is no reading or reading it throws. There is no await inside, so the task
        /// completes synchronously.
        /// </summary>
        private async Task<int> GetStepsAsync()
        {
            int steps = 0;
            try
            {
                var data = CommonState.Motion.LastReading;
                if (data != null)
                    steps = (int)(data.RunningStepCount + data.WalkingStepCount);
            }
            catch
            {
            }
            return steps;
        }

        public ObservableCollection<GoalStatus> GoalStatusItems
        {
            get { return _goalStatusItems; }
            set { SetValue(ref _goalStatusItems, value, "GoalStatusItems"); }
        }

        /// <summary>
        /// Refreshes the goal tiles created in the constructor. Each tile is found by its fixed Id,
        /// and First throws when an Id is missing; the empty catch then swallows the error, and
        /// tiles later in the method keep their old values.
        /// </summary>
        public void UpdateGoalStatus()
        {
            try
            {
                // The steps tile is updated only on devices with motion support and only once
                // there is a reading for today.
                if (MotionModel.IsSupported && CommonState.Motion.Today != null)
                {
                    var goalSteps = GoalStatusItems.First(i => i.Id == 4);
                    goalSteps.Progress = CommonState.Motion.Today.Progress;
                    // Custom format with positive, negative and zero sections: 12500 becomes
                    // "12,500" in a culture that uses commas, zero prints "0", and a negative
                    // value prints without a minus sign because its section has none.
                    goalSteps.Description = $"{CommonState.Settings.StepGoal:#,#;#,#;0}";
                    goalSteps.IsAchieved = CommonState.Motion.Today.IsStepGoal;
                }

                var goalDistance = GoalStatusItems.First(i => i.Id == 0);
                var goalTime = GoalStatusItems.First(i => i.Id == 2);
                var goalRuns = GoalStatusItems.First(i => i.Id == 3);
                var goalVertical = GoalStatusItems.First(i => i.Id == 1);

                if (CommonState.LocationData.CurrentActivity != null)
                {
                    // Each description is filled only when the user set a goal of that kind above
                    // zero; otherwise the tile keeps its previous text.
                    if (CommonState.Settings.TimeGoal > 0)
                    {
                        var span = CommonState.Achievements.GetTimeGoal(CommonState.LocationData.CurrentActivity);
                        // Escaped colons give hours:minutes:seconds with two digits each, so 1 h 5
                        // min 3 s shows as "01:05:03".
                        goalTime.Description = string.Format("{0:hh\\:mm\\:ss}", span);
                    }
                    if (CommonState.Settings.RunGoal > 0)
                    {
                        var runs = CommonState.Achievements.GetRunGoal(CommonState.LocationData.CurrentActivity);
                        goalRuns.Description = $"{runs:F0}";
                    }
                    if (CommonState.Settings.DistanceGoal > 0)
                    {
                        var dist = CommonState.Achievements.GetDistanceGoal(CommonState.LocationData.CurrentActivity);
                        goalDistance.Description = $"{dist:F1}";
                    }
                    if (CommonState.Settings.VerticalGoal > 0)
                    {
                        var vertical = CommonState.Achievements.GetVerticalGoal(CommonState.LocationData.CurrentActivity);
                        goalVertical.Description = $"{vertical:F1}";
                    }
                }

                // The achieved flags are copied from today's summary on the account's lap summary
                // model, not from this instance's Items.
                if (CurrentSummary != null)
                {
                    goalDistance.IsAchieved = CommonState.Account.LapSummary.CurrentSummary.isDistGoal;
                    goalTime.IsAchieved = CommonState.Account.LapSummary.CurrentSummary.isTimeGoal;
                    goalRuns.IsAchieved = CommonState.Account.LapSummary.CurrentSummary.isRunGoalAchieved;
                    goalVertical.IsAchieved = CommonState.Account.LapSummary.CurrentSummary.isVertGoalAchieved;
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Assigning a new collection re-announces every property derived from it and recomputes
        /// VerticalSummary. Adding to or removing from the existing collection bypasses this
        /// setter, which is why AddLapAsync and DeleteLapAsync call NotifyProperties.
        /// </summary>
        public ObservableCollection<LapDailySummary> Items
        {
            get { return _items; }
            set
            {
                SetValue(ref _items, value, "Items", "LapSummaryBySeason", "LapSummaryWeek", "LapSummaryMonth", "LapSummaryLast30",
                    "IsActivityAvailable", "VerticalSummary", "VerticalTotalSeason", "DaysOnTheMountain", "VerticalTotal",
                    "CaloriesTotal", "DistanceTotal", "ActivityTypes");
                Update();
            }
        }


        /// <summary>
        /// Like Items, only replacing the collection re-announces the grouped views; in-place
        /// changes rely on NotifyProperties or on explicit TodayLaps notifications.
        /// </summary>
        public ObservableCollection<Lap> LapDetails
        {
            get { return _lapDetails; }
            set
            {
                SetValue(ref _lapDetails, value, "LapDetails", "LapsByMonth", "LapsByDate", "TodayLaps");
            }
        }

        /// <summary>
        /// Compares the date part of each lap's activityTime with the local date, so the result
        /// changes at local midnight.
        /// </summary>
        public IEnumerable<Lap> TodayLaps =>
            LapDetails.Where(l => l.activityTime.Date == DateTimeOffset.Now.Date);

        /// <summary>
        /// Goal tiles get fixed Ids 0 to 4, and UpdateGoalStatus finds them by these Ids. The cache
        /// loader is created before any Load call uses it.
        /// </summary>
        public LapDailySummaryModel(string userId)
        {
            _userId = userId;
            CacheDataLoader = new DataLoader(true);
            GoalStatusItems = new ObservableCollection<GoalStatus>
                {
                    new GoalStatus { Id = 0, Name = "Distance"},
                    new GoalStatus { Id = 1, Name = "Vertical"},
                    new GoalStatus { Id = 2, Name = "Time"},
                    new GoalStatus { Id = 3, Name = "Split"},
                    new GoalStatus { Id = 4, Name = "Steps"},
                };
        }

        /// <summary>
        /// Builds the two-entry VerticalSummary: the largest positive daily vertical (0 when none,
        /// through DefaultIfEmpty) and the vertical of the last item in collection order, which is
        /// not necessarily the latest date. Example: verticals 300, 0, 500, 120 give MAX 500 and
        /// LAST 120. An empty Items leaves VerticalSummary unchanged.
        /// </summary>
        public void Update()
        {
            if (Items.Count > 0)
            {
                var maxVertical = Items.Where(l => l.vertical > 0).Select(s => s.vertical).DefaultIfEmpty().Max();
                var todayVertical = Items.LastOrDefault().vertical;
                KeyValue[] verticalItems = new[]{
                    new KeyValue(){ Key = "MAX. VERT.", Value = maxVertical },
                    new KeyValue(){ Key = "LAST VERT.", Value = todayVertical },
                };
                VerticalSummary = new ObservableCollection<KeyValue>(verticalItems);
            }
        }

        /// <summary>
        /// Seasons run from October to September of the next year: a month-3 date in year N gives
        /// "(N-1)-N", and a month-11 date in year N gives "N-(N+1)".
        /// </summary>
        public string SeasonPeriod(DateTimeOffset date)
        {
            if (date.Month < 10)
                return $"{date.AddYears(-1):yyyy}-{date:yyyy}";
            return $"{date:yyyy}-{date.AddYears(1):yyyy}";
        }

        /// <summary>
        /// Seven entries, one per day from six days ago through today; days without activity get
        /// empty placeholder summaries.
        /// </summary>
        public IEnumerable<LapDailySummary> LapSummaryWeek =>
            GetFromStartDate(DateTimeOffset.Now.AddDays(-7));

        /// <summary>
        /// Thirty-one entries ending today, built the same way as the weekly view.
        /// </summary>
        public IEnumerable<LapDailySummary> LapSummaryMonth =>
            GetFromStartDate(DateTimeOffset.Now.AddDays(-31));

        /// <summary>
        /// Up to 30 summaries, newest runDate first. The query is deferred, so it runs when the
        /// caller enumerates it.
        /// </summary>
        public IEnumerable<LapDailySummary> LapSummaryLast30
        {
            get
            {
                try
                {
                    return Items.OrderByDescending(s => s.runDate).Take(30);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Paging over summaries sorted newest first: skip 30 and take 30 return the 31st to 60th
        /// most recent days.
        /// </summary>
        public IEnumerable<LapDailySummary> GetLapSummaryNext(int skip, int take)
        {
            try
            {
                return Items.OrderByDescending(s => s.runDate).Skip(skip).Take(take);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns one entry per calendar day after startDate up to and including today, so the
        /// result always has an entry for each day even without activity. Example: startDate seven
        /// days ago gives days = 7, and i from 1 to 7 yields startDate+1 through today.
        /// </summary>
        private ObservableCollection<LapDailySummary> GetFromStartDate(DateTimeOffset startDate)
        {
            var lapSummary = new ObservableCollection<LapDailySummary>();
            var days = (DateTimeOffset.Now.Date - startDate.Date).TotalDays;
            for (int i = 1; i < days + 1; i++)
            {
                var current = startDate.AddDays(i).Date;
                // A day with a stored summary reuses that object; otherwise a placeholder that has
                // only runDate set is added and Items is not changed.
                var day = Items.FirstOrDefault(d => d.runDate.Date == current.Date);
                if (day == null)
                    lapSummary.Add(new LapDailySummary() { runDate = current });
                else
                    lapSummary.Add(day);
            }
            return lapSummary;
        }

        /// <summary>
        /// Items are sorted by date before grouping, so seasons and the days within them come out
        /// in chronological order.
        /// </summary>
        public ObservableCollection<KeyedList<string, LapDailySummary>> LapSummaryBySeason => new ObservableCollection<KeyedList<string, LapDailySummary>>(
            Items.OrderBy(l => l.runDate).GroupBy(l => SeasonPeriod(l.runDate)).Select(
                lapSummaryBySeason => new KeyedList<string, LapDailySummary>(lapSummaryBySeason)));

        public ObservableCollection<KeyValue> VerticalSummary
        {
            get { return _verticalSummary; }
            set
            {
                SetValue(ref _verticalSummary, value, "VerticalSummary");
            }
        }

        /// <summary>
        /// Groups laps by the culture's year-month pattern of activityTime (month name and year),
        /// in chronological order.
        /// </summary>
        public List<KeyedList<string, Lap>> LapsByMonth => new List<KeyedList<string, Lap>>(
            LapDetails.OrderBy(lap => lap.activityTime).GroupBy(lap => lap.activityTime.ToString("y")).Select(
                lapsByMonth => new KeyedList<string, Lap>(lapsByMonth)));

        /// <summary>
        /// One LapGroup per calendar date with the day's summed vertical, number of laps, and
        /// whether any lap that day carries a goal flag.
        /// </summary>
        public ObservableCollection<LapGroup> LapsByDate => new ObservableCollection<LapGroup>(
            LapDetails.OrderBy(lap => lap.activityTime).GroupBy(lap => lap.activityTime.Date).Select(
                lapsByDate => new LapGroup
                {
                    StartTime = lapsByDate.Key,
                    VerticalTotal = lapsByDate.Sum(r => r.VerticalTotal),
                    RunCount = lapsByDate.Count(),
                    IsGoalAchieved = lapsByDate.Any(l => l.IsGoalAchieved)
                }));

        /// <summary>
        /// Collects the distinct activity types over all days, keeping the first object seen for
        /// each activityTypeId. Returns null, not an empty collection, when there are no summaries.
        /// </summary>
        public ObservableCollection<ActivityType> ActivityTypes
        {
            get
            {
                List<ActivityType> types = new List<ActivityType>();

                if (Items != null && Items.Count > 0)
                {
                    foreach (var item in Items)
                    {
                        var activityTypes = item.SummaryActivityTypes;
                        if (activityTypes != null)
                            foreach (var act in activityTypes)
                            {
                                if (!types.Any(a => a.activityTypeId == act.activityTypeId))
                                    types.Add(act);
                            }
                    }
                    return new ObservableCollection<ActivityType>(types);
                }
                return null;
            }
        }

        /// <summary>
        /// Each metrics getter recreates its model when the field is null, so readers never get
        /// null even after a null assignment.
        /// </summary>
        public MetricsModel TodayMetrics
        {
            get
            {
                if (_todayMetrics == null)
                    _todayMetrics = new MetricsModel();
                return _todayMetrics;
            }
            set
            {
                SetValue(ref _todayMetrics, value, "TodayMetrics");
            }
        }

        public MetricsModel ActivityMetrics
        {
            get
            {
                if (_activityMetrics == null)
                    _activityMetrics = new MetricsModel();
                return _activityMetrics;
            }
            set
            {
                SetValue(ref _activityMetrics, value, "ActivityMetrics");
            }
        }

        public MetricsModel TotalMetrics
        {
            get
            {
                if (_totalMetrics == null)
                    _totalMetrics = new MetricsModel();
                return _totalMetrics;
            }
            set
            {
                SetValue(ref _totalMetrics, value, "TotalMetrics");
            }
        }

        /// <summary>
        /// Adds up the vertical of every loaded summary, whatever season it belongs to; returns 0
        /// when there are none.
        /// </summary>
        public double SeasonTotalVertical
        {
            get
            {
                if (Items != null && Items.Count() > 0)
                {
                    return Items.Sum(r => r.vertical);
                }
                return 0;
            }
        }

        public double SeasonTotalVerticalConverted =>
            MathHelper.ConvertMeters(SeasonTotalVertical);

        /// <summary>
        /// Shows the season total converted by MathHelper with its unit and no decimals; a total of
        /// zero or less falls back to the plain heading.
        /// </summary>
        public string SeasonTotalVerticalFormatted
        {
            get {
                var vertical = SeasonTotalVertical;
                if (vertical > 0)
                {
                    var convertedValue = MathHelper.ConvertMeters(vertical);
                    return $"SEASON TOTAL {convertedValue:F0}{MathHelper.GetInchesUnit()}";
                }
                return "SEASON SUMMARY";
            }
        }

        /// <summary>
        /// Same sum as SeasonTotalVertical, exposed under the name the Items setter announces.
        /// </summary>
        public double VerticalTotal
        {
            get
            {
                if (Items != null)
                {
                    return Items.Sum(r => r.vertical);
                }
                return 0;
            }
        }

        public double DistanceTotal
        {
            get
            {
                if (Items != null)
                {
                    return Items.Sum(r => r.distance);
                }
                return 0;
            }
        }

        public double CaloriesTotal
        {
            get
            {
                if (Items != null)
                {
                    return Items.Sum(r => r.kcal);
                }
                return 0;
            }
        }

        /// <summary>
        /// Counts summary entries; AddLapAsync keeps one entry per runDate, so for data built here
        /// this is the number of active days.
        /// </summary>
        public int DaysOnTheMountain
        {
            get
            {
                if (Items != null)
                {
                    return Items.Count();
                }
                return 0;
            }
        }

        public bool IsActivityAvailable
        {
            get
            {
                if (Items != null && Items.Count > 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Exact match against local midnight today, so a runDate carrying a time of day never
        /// matches.
        /// </summary>
        public LapDailySummary CurrentSummary =>
            Items.FirstOrDefault(s => s.runDate == DateTimeOffset.Now.Date);

        /// <summary>
        /// Feeds one location fix into the lap in progress. Only fixes that pass the filters update
        /// the metrics and live tracking, and only they can close a lap. Any exception is logged,
        /// and state changed before the failure stays changed.
        /// </summary>
        internal async Task AddTrackLocationAsync(TrackingLocation last)
        {
            if (CommonState.Account.LapSummary == null)
                return;

            try
            {
                // A fix at latitude and longitude 0,0 is treated as having no position.
                if (last.Latitude == 0 && last.Longitude == 0)
                {
                    Logger.WriteLine("FILTER 0,0 COORDINATES");
                    return;
                }

                // Fixes with NaN or zero speed are dropped, so standing still never extends a lap.
                if (double.IsNaN(last.Speed) || last.Speed == 0)
                {
                    Logger.WriteLine($"FILTER SPEED {last.Speed:F1}");
                    return;
                }

                // The first accepted fix opens a lap: it becomes both _first and _prev, start
                // times are set only if still unset, and the step baseline is captured. No
                // distance is added because there is no earlier fix to measure from.
                if (_first == null)
                {
                    _first = last;
                    _prev = last;

                    if (ActivityMetrics.StartTime == DateTimeOffset.MinValue)
                        ActivityMetrics.StartTime = last.Time;
                    if (TodayMetrics.StartTime == DateTimeOffset.MinValue)
                        TodayMetrics.StartTime = last.Time;

                    CommonState.Account.LiveTracking.Items.Add(last);
                    _lapVertical = 0;
                    _lapStepsBeginning = await GetStepsAsync();
                    return;
                }
                // Distance from the previous accepted fix, not from the lap start.
                double meters = MathHelper.CalculateDistance(last.Latitude, last.Longitude, _prev.Latitude, _prev.Longitude);

                //Incline
                if (meters > 0)
                {
                    // Slope in degrees from climb over distance, treating the distance as the
                    // hypotenuse: a rise of 5 over 20 gives ratio 0.25 and Asin gives about 14.5°.
                    // Ratios of 1 or more are skipped because Asin returns NaN above 1.
                    if (Math.Abs(last.Altitude - _prev.Altitude) > 0)
                    {
                        try
                        {
                            var z = Math.Abs(last.Altitude - _prev.Altitude);
                            var x = meters;
                            var ratio = z / x;
                            if (ratio < 1)
                            {

                                var slope = (Math.Asin(ratio) * 180) / Math.PI;
                                if (slope > _lapMaxSlope)
                                {
                                    _lapMaxSlope = slope;
                                }
                            }
   
                        }
                        catch { }
                    }
                }
               
                // Distance is added before the check below, so that check is true only while the
                // lap has covered no distance at all.
                _lapDist += meters;

                // For distance laps (calcMethod 1), a fix that leaves the lap at zero distance is
                // not recorded in the metrics or in live tracking.
                if (CommonState.LocationData.CurrentActivity.calcMethod == 1 && _lapDist == 0 && meters == 0)
                {
                    Logger.WriteLine($"SKIPPING DIST = 0");
                    return;
                }

                // ResetTodayTracking sets the start to midnight as a placeholder; the first fix
                // with a real time of day replaces it.
                if (TodayMetrics.StartTime.Date == TodayMetrics.StartTime)
                {
                    if (last.Time.Date != last.Time)
                        TodayMetrics.StartTime = last.Time;
                }
                TodayMetrics.EndTime = last.Time;
                ActivityMetrics.EndTime = last.Time;
                TodayMetrics.Distance += meters;
                ActivityMetrics.Distance += meters;
                TodayMetrics.Altitude = last.Altitude;
                ActivityMetrics.Altitude = last.Altitude;
                // Readings of three times the activity's nominal speed or more are treated as
                // spikes and not shown; distance and altitude are still applied.
                if (last.Speed < CommonState.LocationData.CurrentActivity.speed * 3)
                {
                    TodayMetrics.Speed = last.Speed;
                    ActivityMetrics.Speed = last.Speed;
                }
                TodayMetrics.Slope = _lapMaxSlope;
                ActivityMetrics.Slope = _lapMaxSlope;

                // Calculate runs after distance, altitude, speed and slope are set, so it sees
                // this fix's values.
                TodayMetrics.Calculate();
                ActivityMetrics.Calculate();

                CommonState.Account.LiveTracking.Items.Add(last);

                // Only gains count toward lap vertical: altitudes 1200, 1195, 1210 add 0 and then
                // 15.
                _lapVertical += last.Altitude > _prev.Altitude ? (last.Altitude - _prev.Altitude) : 0;

                // The active training interval item gets this step's distance and elapsed time.
                var currentInterval = CommonState.Account.Training.CurrentInterval;
                if (currentInterval != null)
                {
                    var currentIntervalItem = currentInterval.SelectedItem;
                    if (currentIntervalItem != null)
                        currentIntervalItem.UpdateTrackingDistance(meters, last.Time - _prev.Time);
                }
                // The fix before this one is kept because CheckNextVerticalLap needs both ends of
                // the step after _prev has moved on.
                var previous = _prev;

                _prev = last;

                // calcMethod 2 closes a lap on every accepted fix. calcMethod 1 closes one when
                // the lap distance reaches the activity's lapDistance: 980 plus a step of 35 gives
                // 1015 ≥ 1000. calcMethod 0 closes one when the detector confirms the bottom of a
                // run.
                if (CommonState.LocationData.CurrentActivity.calcMethod == 2 ||
                   (CommonState.LocationData.CurrentActivity.calcMethod == 1 && _lapDist >= CommonState.LocationData.CurrentActivity.lapDistance))
                {
                    var lap = await NewDistanceLapAsync(last);
                    if (lap != null)
                        await AddLapAsync(lap, last.Time);
                }
                else if (CommonState.LocationData.CurrentActivity.calcMethod == 0 && CheckNextVerticalLap(last, previous))
                {
                    var lap = await NewVerticalLapAsync();
                    if (lap != null)
                        await AddLapAsync(lap, last.Time);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// True while the detector's last counted step was downward.
        /// </summary>
        public bool IsDown => _direction < 0;

        /// <summary>
        /// Detects a completed run from successive altitude steps. After five straight falls, the
        /// turning point before them becomes _max. After a later five straight rises, the turning
        /// point before those becomes _min, and the method returns true once. Equal altitudes
        /// change nothing. Each counted fix is tagged with the current direction.
        /// </summary>
        private bool CheckNextVerticalLap(TrackingLocation last, TrackingLocation prev)
        {
            if (last == null || prev == null)
                return false;

            // The first step compared after a reset uses its starting fix as the initial turning
            // point.
            if (_lastMinMax == null)
            {
                _lastMinMax = prev;
            }

            if (last.Altitude < prev.Altitude)
            {
                // A fall after rising records the fix before it as the new turning point (a local
                // top) and restarts the count at -1.
                if (_direction > 0)
                {
                    _direction = -1;
                    last.Direction = _direction;
                    _lastMinMax = prev;
                }
                else
                {
                    _direction--;
                    last.Direction = _direction;

                    if (_max == null)
                    {
                        // With no top confirmed yet, the fifth consecutive fall confirms
                        // _lastMinMax as the top. _lastMinMax is cleared so the next turning point
                        // can only come from the first rise.
                        if (Math.Abs(_direction) >= _directionThreshold)
                        {
                            _max = _lastMinMax;
                            _prevMin = _min;
                            _min = null;
                            _lastMinMax = null;
                            return false;
                        }
                    }
                }
            }
            else if (last.Altitude > prev.Altitude)
            {
                // A rise after falling records the fix before it as a candidate bottom and
                // restarts the count at +1.
                if (_direction < 0)
                {
                    _direction = 1;
                    last.Direction = _direction;
                    _lastMinMax = prev;
                }
                else
                {
                    _direction++;
                    last.Direction = _direction;

                    // A bottom is confirmed only once a top exists and no bottom has been taken
                    // yet. Example: after a confirmed top, altitudes 900, 910, 920, 930, 940
                    // following a low at 890 reach +5 and make 890 the bottom.
                    if (_max != null && _min == null)
                    {
                        if (Math.Abs(_direction) >= _directionThreshold)
                        {
                            _min = _lastMinMax;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a lap from _first to the given fix; High and Low hold the start and end
        /// altitudes, not the extremes. Speeds come from the activity-wide metrics, and steps are
        /// the reading minus the lap baseline, clamped at 0. Returns null when no lap is in
        /// progress.
        /// </summary>
        internal async Task<Lap> NewDistanceLapAsync(TrackingLocation last)
        {
            if (last != null && _first != null)
            {
                var steps = await GetStepsAsync();

                return new Lap()
                {
                    userId = CommonState.Account.UserProfile.userId,
                    activityTime = _first.Time,
                    activityType = _first.activityTypeId,
                    High = _first.Altitude,
                    LatitudeHigh = _first.Latitude,
                    LongitudeHigh = _first.Longitude,
                    Low = last.Altitude,
                    LatitudeLow = last.Latitude,
                    LongitudeLow = last.Longitude,
                    Duration = Math.Abs((last.Time - _first.Time).TotalSeconds),
                    MaxSpeed = ActivityMetrics.MaxSpeed,
                    distance = _lapDist,
                    AverageSpeed = ActivityMetrics.AverageSpeed,
                    vertical = _lapVertical,
                    slope = _lapMaxSlope,
                    airTimeSec = AccelerometerModel.IsSupported ? CommonState.AccelerometerData.AirTime.GetAirtime(_first.Time, last.Time) : 0,

                    targetPace = CommonState.Account.Training.CurrentInterval != null && CommonState.Account.Training.CurrentInterval.SelectedItem != null ? CommonState.Account.Training.CurrentInterval.SelectedItem.pace : 0,
                    steps = steps > _lapStepsBeginning ? steps - _lapStepsBeginning : 0,
                };
            }
            return null;
        }

        /// <summary>
        /// Builds a lap between the detector's top and bottom and returns null unless both are set.
        /// Duration, vertical, air time and lift matching all use the top and bottom fixes rather
        /// than _first.
        /// </summary>
        internal async Task<Lap> NewVerticalLapAsync()
        {
            if (_max != null && _min != null)
            {
                var speed = ActivityMetrics.AverageSpeed;
                // The average speed is recomputed from moving fixes tagged as descending since the
                // top, and stored back into ActivityMetrics; with no such fixes the activity
                // average is kept.
                var maxLocations = CommonState.Account.LiveTracking.Items.Where(p => p.Speed > 0 && p.Time >= _max.Time && p.Direction < 0);
                if (maxLocations != null && maxLocations.Count() > 0)
                {
                    speed = maxLocations.Average(p => p.Speed);
                    ActivityMetrics.AverageSpeed = speed;
                }

                var steps = await GetStepsAsync();

                var lap = new Lap()
                {
                    userId = CommonState.Account.UserProfile.userId,
                    activityTime = _max.Time,
                    activityType = _max.activityTypeId,
                    High = _max.Altitude,
                    LatitudeHigh = _max.Latitude,
                    LongitudeHigh = _max.Longitude,
                    Low = _min.Altitude,
                    LatitudeLow = _min.Latitude,
                    LongitudeLow = _min.Longitude,
                    Duration = Math.Abs((_min.Time - _max.Time).TotalSeconds),
                    MaxSpeed = ActivityMetrics.MaxSpeed,
                    distance = _lapDist,
                    AverageSpeed = speed,
                    vertical = Math.Abs(_max.Altitude - _min.Altitude),
                    slope = _lapMaxSlope,
                    airTimeSec = AccelerometerModel.IsSupported ? CommonState.AccelerometerData.AirTime.GetAirtime(_max.Time, _min.Time) : 0,
                    targetPace = CommonState.Account.Training.CurrentInterval != null && CommonState.Account.Training.CurrentInterval.SelectedItem != null ? CommonState.Account.Training.CurrentInterval.SelectedItem.pace : 0,
                    steps = steps > _lapStepsBeginning ? steps - _lapStepsBeginning : 0
                };
                // The resort and the most likely lift are attached only when a current resort is
                // known; lifts are matched on the fixes between the top and bottom times.
                if (CommonState.SnowReportViewModel.CurrentResort != null)
                {
                    lap.resortId = CommonState.SnowReportViewModel.CurrentResort.resortId;
                    if (CommonState.SnowReportViewModel.CurrentResort.Lifts != null)
                    {
                        var list = CommonState.Account.LiveTracking.Items.Where(t => t.Time >= _max.Time && t.Time <= _min.Time);
                        if (list != null)
                        {
                            var lift = CommonState.SnowReportViewModel.CurrentResort.Lifts.MostLikelyLiftOrDefault(list);
                            if (lift != null)
                            {
                                lap.LiftId = lift.liftId;
                                lap.LiftName = lift.liftName;
                            }
                        }
                    }
                }
                return lap;

            }
            return null;
        }

        /// <summary>
        /// For runs, vertical and distance in turn, a goal from the active plan step takes
        /// precedence over the user's daily setting. Setting goals compare TodayMetrics and flag
        /// the lap only if no lap already in LapDetails carries that flag. Plan goals compare the
        /// summary totals, and every lap after the goal is reached gets flagged. Each flag raises
        /// OnPostActivity.
        /// </summary>
        private void SetLapGoals(Lap lap, LapDailySummary summary)
        {
            try
            {
                var activePlanStep = CommonState.Account.Training.ActivePlanStep;
                // AddLapAsync increments TodayMetrics.RunCount after calling this method, so the
                // count here excludes the current lap.
                if (((activePlanStep == null) || 
                     (activePlanStep != null && activePlanStep.goalLaps == 0)) &&
                    CommonState.Settings.RunGoal > 0 && CommonState.Settings.RunGoal <= TodayMetrics.RunCount)
                {
                    if (!LapDetails.Any(r => r.IsTodayRunGoalAchieved))
                    {
                        lap.IsTodayRunGoalAchieved = true;
                        CommonState.OnPostActivity(ActivityMetrics, lap);
                    }
                }
                else if (activePlanStep != null && activePlanStep.goalLaps > 0 && ((double)summary.runCount / activePlanStep.goalLaps >= 1))
                {
                    lap.IsTodayRunGoalAchieved = true;
                    CommonState.OnPostActivity(ActivityMetrics, lap);
                }

                if (((activePlanStep == null) ||
                     (activePlanStep != null && activePlanStep.goalVert == 0)) &&
                    CommonState.Settings.VerticalGoal > 0 && CommonState.Settings.VerticalGoal <= TodayMetrics.Vertical)
                {
                    if (!LapDetails.Any(r => r.IsTodayVertGoalAchieved))
                    {
                        lap.IsTodayVertGoalAchieved = true;
                        CommonState.OnPostActivity(ActivityMetrics, lap);
                    }
                }
                else if (activePlanStep != null && activePlanStep.goalVert > 0 && ((double)summary.vertical / activePlanStep.goalVert >= 1))
                {
                    lap.IsTodayVertGoalAchieved = true;
                    CommonState.OnPostActivity(ActivityMetrics, lap);
                }

                if (((activePlanStep == null) ||
                     (activePlanStep != null && activePlanStep.goalDist == 0)) &&
                    CommonState.Settings.DistanceGoal > 0 && CommonState.Settings.DistanceGoal <= TodayMetrics.Distance)
                {
                    if (!LapDetails.Any(r => r.IsTodayDistanceGoalAchieved))
                    {
                        lap.IsTodayDistanceGoalAchieved = true;
                        CommonState.OnPostActivity(ActivityMetrics, lap);
                    }
                }
                else if (activePlanStep != null && activePlanStep.goalDist > 0 && ((double)summary.distance / activePlanStep.goalDistAdjusted >= 1))
                {
                    lap.IsTodayDistanceGoalAchieved = true;
                    CommonState.OnPostActivity(ActivityMetrics, lap);
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        public async Task UpdateLapAsync(Lap updateLap)
        {
            var lapUpdate = LapDetails.FirstOrDefault(l => l.activityTime == updateLap.activityTime);
        }

        /// <summary>
        /// Commits a finished lap: fills its calories, merges it into the summary for its date or
        /// creates one, evaluates goals, updates metrics, resets the lap state, notifies, then
        /// saves and uploads. Exceptions are logged, and steps that already ran stay applied.
        /// </summary>
        public async Task AddLapAsync(Lap lap, DateTimeOffset lastTime, bool ignoreCalorieCalculation = false)
        {
            try
            {
                // Calories come from the activity's MET, the user's weight and the lap duration,
                // unless the caller already set kcal.
                if (!ignoreCalorieCalculation)
                    lap.kcal = MathHelper.CalculateCalories(CommonState.LocationData.CurrentActivity.MET,
                        CommonState.Account.UserProfile.weight, lap.Duration);

                // Summaries are keyed by runDate equal to the lap's date, which keeps one summary
                // per day.
                var summary = Items.FirstOrDefault(s => s.runDate == lap.activityTime.Date);
                if (summary != null)
                {
                    // For an existing day, average and maximum speed are replaced by today's
                    // metrics while the counters and totals accumulate.
                    summary.AverageSpeed = TodayMetrics.AverageSpeed;
                    summary.MaxSpeed = TodayMetrics.MaxSpeed;
                    summary.isRunGoalAchieved = summary.isRunGoalAchieved || lap.IsTodayRunGoalAchieved;
                    summary.isVertGoalAchieved = summary.isVertGoalAchieved || lap.IsTodayVertGoalAchieved;
                    summary.airTimeSec += lap.airTimeSec;

                    summary.dayRunDuration += lap.Duration;
                    summary.dayActivityTotalDuration += lap.Duration;
                    summary.dayLastRunTime = lap.activityTime.DateTime;

                    if (lap.resortId != 0)
                    {
                        summary.resortId = lap.resortId;
                    }
                    // Absolute value, so a lap stored with a negative vertical still adds to the
                    // day.
                    summary.vertical += Math.Abs(lap.vertical);
                    summary.runCount++;
                    summary.distance += lap.distance;
                    summary.kcal += lap.kcal;
                    summary.steps += lap.steps;
                    // activityTypes is a comma-separated list of ids; a new id is appended only if
                    // parsing the list does not already find it, so "1,3" plus type 3 stays "1,3"
                    // and plus type 5 becomes "1,3,5".
                    if (string.IsNullOrEmpty(summary.activityTypes))
                    {
                        summary.activityTypes = lap.activityType.ToString();
                    }
                    else
                    {
                        if (!ActivityTypeModel.ParseActivityTypes(summary.activityTypes).Any(a => a.activityTypeId == lap.activityType))
                        {
                            summary.activityTypes += "," + lap.activityType;
                        }
                    }
                }
                else
                {
                    summary = new LapDailySummary()
                    {
                        userId = lap.userId,
                        airTimeSec = lap.airTimeSec,
                        resortId = lap.resortId,
                        runDate = lap.activityTime.Date,
                        isRunGoalAchieved = lap.IsTodayRunGoalAchieved,
                        isVertGoalAchieved = lap.IsTodayVertGoalAchieved,
                        runCount = 1,
                        vertical = Math.Abs(lap.vertical),
                        AverageSpeed = lap.AverageSpeed,
                        dayActivityTotalDuration = lap.Duration,
                        dayFistRunTime = lap.activityTime.DateTime,
                        dayLastRunTime = lap.activityTime.DateTime,
                        dayRunDuration = lap.Duration,
                        distance = lap.distance,
                        MaxSpeed = lap.MaxSpeed,
                        activityTypes = lap.activityType.ToString(),
                        steps = lap.steps,
                        kcal = lap.kcal,
                    };
                    Items.Add(summary);
                }
                // Goals are checked after the summary includes this lap so plan ratios count it;
                // the flags are then copied again because SetLapGoals may set them on the lap
                // after the merge above.
                SetLapGoals(lap, summary);
                summary.isRunGoalAchieved = summary.isRunGoalAchieved || lap.IsTodayRunGoalAchieved;
                summary.isVertGoalAchieved = summary.isVertGoalAchieved || lap.IsTodayVertGoalAchieved;

                // The lap joins LapDetails only after SetLapGoals, so the "already flagged" checks
                // there see earlier laps only.
                LapDetails.Add(lap);

                TodayMetrics.Pace = lap.Pace;
                TodayMetrics.RunCount++;
                ActivityMetrics.RunCount++;
                ActivityMetrics.Steps += lap.steps;
                TodayMetrics.Steps += lap.steps;
                    
                CommonState.Account.Training.SetProgressAsync(summary);
                // The lap state is cleared before the slower saves, so the next accepted fix
                // starts a new lap.
                ResetLap();
                CommonState.UpdateDisplayStatistics(summary);
                NotifyProperties();
                // Spoken feedback is given only for vertical laps.
                if (CommonState.LocationData.CurrentActivity.calcMethod == 0)
                {
                    CommonState.OnSpeakActivity(ActivityMetrics, lap);
                }

                // Saves the day's lap file, live tracking and the summaries, then starts the cloud
                // upload without awaiting it. Tracking locations are uploaded only when online and
                // at least five minutes after the last upload.
                await SaveLapDetailsAsync(lap.activityTime);
                CommonState.Account.LiveTracking.SaveTodayTrackingAsync(lastTime);
                await SaveLapSummaryAsync();
                UploadLapToCloudAsync(lap);
                if (CommonState.IsOnline && CommonState.Account.LiveTracking != null
                    && CommonState.Account.LiveTracking.LocationSources != null
                    && CommonState.Account.LiveTracking.IsTrackingAvailable)
                    if ((DateTime.Now - CommonState.Settings.LastLocationUploadDate) >= TimeSpan.FromMinutes(5))
                    {
                        CommonState.Account.LiveTracking.LocationSources.UploadTrackingLocationsAsync(DateTimeOffset.Now);
                    }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Announces every property that depends on Items or LapDetails after they were changed in
        /// place.
        /// </summary>
        private void NotifyProperties()
        {
           
            OnPropertyChanged("CurrentSummary");
            OnPropertyChanged("TodayAverageSpeed");
            OnPropertyChanged("TodayRunCount");
            OnPropertyChanged("TodayVertical");
            OnPropertyChanged("TodayDistance");
            OnPropertyChanged("TodayCalories");
            OnPropertyChanged("TodayVerticalConverted");
            OnPropertyChanged("TodayLaps");

            OnPropertyChanged("LapDetails");
            OnPropertyChanged("IsActivityAvailable");
            OnPropertyChanged("DaysOnTheMountain");
            OnPropertyChanged("Items");
        }

        /// <summary>
        /// Clears all per-lap state and the vertical detector, so the next accepted fix becomes
        /// _first of a new lap.
        /// </summary>
        private void ResetLap()
        {
            _first = null;
            _prev = null;
            _lapVertical = 0;
            _lapDist = 0;
            _lapMaxSlope = 0;

            _max = null;
            _min = null;
            _lastMinMax = null;
            _direction = 0;
        }

        /// <summary>
        /// Closes the lap in progress when tracking ends. A vertical lap needs a confirmed top and
        /// a later turning point, which exists only if at least one rise followed the top; that
        /// turning point is taken as the bottom without waiting for five rises. Other methods end
        /// the lap at the last live-tracking fix.
        /// </summary>
        internal async Task AddLastLapAsync()
        {
            var last = CommonState.Account.LiveTracking.Items.LastOrDefault();
            if (last != null && _first != null)
            {
                Lap lap = null;
                if (CommonState.LocationData.CurrentActivity.calcMethod == 0) //VERTICAL
                {
                    if (_max != null && _lastMinMax != null)
                    {
                        _min = _lastMinMax;
                        _lastMinMax = null;
                        lap = await NewVerticalLapAsync();
                    }
                }
                else
                {
                    lap = await NewDistanceLapAsync(last);
                }
                if (lap != null)
                    await AddLapAsync(lap, last.Time);
            }
        }

        /// <summary>
        /// Prepares tracking for today: drops live fixes from other dates and starts new day
        /// metrics at midnight when the stored start is not today. It starts new activity metrics
        /// when the activity type differs from today's last fix, and always clears the lap state.
        /// </summary>
        internal void ResetTodayTracking()
        {
            if (CommonState.Account.LiveTracking.Items.Count > 0)
                CommonState.Account.LiveTracking.Items.RemoveAll(l => l.Time.Date != DateTimeOffset.Now.Date);

            if (TodayMetrics == null || TodayMetrics.StartTime.Date != DateTimeOffset.Now.Date)
            {
                TodayMetrics = new MetricsModel();
                TodayMetrics.StartTime = DateTimeOffset.Now.Date;
                // Hydration starts from zero elapsed time, using the profile weight or 75 when
                // there is no profile.
                TodayMetrics.Hydration = MathHelper.CalculateDehydration(TimeSpan.FromSeconds(0),
                    CommonState.Account.UserProfile != null ? CommonState.Account.UserProfile.weight : 75,
                    CommonState.LocationData.CurrentActivity.MET, false);
                ActivityMetrics = new MetricsModel();
                CommonState.LocationData.TodayDuration = 0;
            }

            var location = CommonState.Account.LiveTracking.Items.LastOrDefault(l => l.Time.Date == DateTimeOffset.Now.Date);
            if (location != null && location.activityTypeId != CommonState.LocationData.CurrentActivity.activityTypeId)
            {
                CommonState.LocationData.TodayDuration = 0;
                ActivityMetrics = new MetricsModel();
            }

            ResetLap();
        }

        /// <summary>
        /// Deletes one of the user's own laps locally and, if it has a server Id, from the cloud. A
        /// failed cloud delete is logged and the local deletion still goes ahead. Then the day's
        /// summary is removed when no laps remain, or its totals are rebuilt from the remaining
        /// laps.
        /// </summary>
        public async Task DeleteLapAsync(Lap lap)
        {
            try
            {
                if (lap.IsMyLap)
                {
                    LapDetails.Remove(lap);
                    // Saving is forced so that a day left with no laps is written as an empty
                    // file.
                    await SaveLapDetailsAsync(lap.activityTime, true);

                    try
                    {
                        if (lap.Id != 0)
                            await CommonState._lapsTable.DeleteAsync(lap);
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLine(ex);
                    }

                    var summary = Items.FirstOrDefault(s => s.runDate == lap.activityTime.Date);
                    if (summary != null)
                    {
                        if (LapDetails.Where(l => l.activityTime.Date == lap.activityTime.Date).Count() == 0)
                        {
                            Items.Remove(summary);
                        }
                        else
                        {
                            // Only totals, counts and types are rebuilt; speeds, goal flags and
                            // run times keep their previous values. Types get one id per lap in
                            // order, so repeats stay, as in "1,1,3".
                            var laps = LapDetails.Where(s => s.activityTime.Date == lap.activityTime.Date);
                            string types = "";
                            summary.distance = 0;
                            summary.runCount = 0;
                            summary.vertical = 0;
                            summary.kcal = 0;
                            summary.steps = 0;
                            summary.dayRunDuration = 0;
                            summary.dayActivityTotalDuration = 0;
                            summary.airTimeSec = 0;
                            foreach (var l in laps)
                            {
                                if (string.IsNullOrEmpty(types))
                                    types += l.activityType;
                                else
                                    types += "," + l.activityType;

                                summary.distance += l.distance;
                                summary.runCount++;
                                summary.vertical += Math.Abs(l.vertical);
                                summary.kcal += l.kcal;
                                summary.steps += l.steps;
                                summary.dayRunDuration += l.Duration;
                                summary.dayActivityTotalDuration += l.Duration;
                                summary.airTimeSec += l.airTimeSec;
                            }
                            summary.activityTypes = types;
                        }
                        await SaveLapSummaryAsync(true);
                    }
                    NotifyProperties();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Loads the cached summaries only, with no network call; an empty or missing cache leaves
        /// Items unchanged.
        /// </summary>
        public async Task Load(bool forceRefresh = false)
        {
            var file = string.Format("lapsDaily_{0}", _userId.Substring("Winter:".Length));

            await CacheDataLoader.LoadAsync(
                // cache method
                    () => JsonCache.GetFromCache<List<LapDailySummary>>(lapFolder, file),
                // on success
                    (result) =>
                    {
                        Update(result);
                    }
            );
        }

        /// <summary>
        /// Reads the cached summaries, then fetches them from the cloud through LoadAsync; each
        /// result passes through Update, which ignores null or empty lists.
        /// </summary>
        public async Task LoadCloud(bool forceRefresh = false)
        {
            var file = string.Format("lapsDaily_{0}", _userId.Substring("Winter:".Length));

            await CacheDataLoader.LoadCacheThenRefreshAsync(

                // cache method
                () => JsonCache.GetFromCache<List<LapDailySummary>>(lapFolder, file),

                // network method
                () => JsonCache.GetAsync<List<LapDailySummary>>(
                        lapFolder, file,
                        () => LoadAsync(),
                        forceRefresh: forceRefresh),

                // update view model properties from result
                (result) =>
                {
                    Update(result);
                }
            );
        }

        /// <summary>
        /// Replaces Items with the loaded list, which raises the setter's notifications and
        /// recomputes VerticalSummary, then restores today's metrics and display statistics for the
        /// current user. A null or empty list keeps the existing data.
        /// </summary>
        private void Update(List<LapDailySummary> result)
        {
            if (result != null && result.Count > 0)
            {
                Items = new ObservableCollection<LapDailySummary>(result);
                LoadReporting();
                if (CommonState.Account.IsCurrentUser(_userId))
                    CommonState.UpdateDisplayStatistics(null);

                OnPropertyChanged("Items");
                OnPropertyChanged("IsActivityAvailable");
                OnPropertyChanged("CurrentSummary");
                OnPropertyChanged("TodayVertical");
                OnPropertyChanged("LapSummaryBySeason");
                OnPropertyChanged("VerticalSummary");
                OnPropertyChanged("VerticalTotalSeason");
                OnPropertyChanged("DaysOnTheMountain");
                OnPropertyChanged("VerticalTotal");
                OnPropertyChanged("CaloriesTotal");
                OnPropertyChanged("DistanceTotal");
            }
        }

        /// <summary>
        /// Restores TodayMetrics from today's stored summary once, while TodayDuration is still 0,
        /// for the current user only. EndTime is the first run time plus the total duration: a
        /// first run at 09:00 with 5400 s gives 10:30. Pace comes from the last lap in LapDetails
        /// when there is one.
        /// </summary>
        private void LoadReporting()
        {
            if (CommonState.Account.UserProfile != null)
            {
                if (CommonState.Account.IsCurrentUser(_userId) && CommonState.LocationData.TodayDuration == 0)
                {
                    var summary = Items.LastOrDefault(s => s.runDate == DateTime.Now.Date);
                    if (summary != null)
                    {
                        CommonState.LocationData.TodayDuration = summary.dayRunDuration;

                        TodayMetrics = new MetricsModel()
                        {
                            StartTime = summary.dayFistRunTime,
                            Distance = summary.distance,
                            EndTime = summary.dayFistRunTime + TimeSpan.FromSeconds(summary.dayActivityTotalDuration),
                            Calories = summary.kcal,
                            AverageSpeed = summary.AverageSpeed,
                            MaxSpeed = summary.MaxSpeed,
                            RunCount = summary.runCount,
                            Vertical = summary.vertical,
                            Slope = summary.slope,
                            Pace = summary.pace,
                            Steps = summary.steps,
                            airTime = summary.airTimeSec,
                        };
                        var last = LapDetails.LastOrDefault();
                        if (last != null)
                        {
                            TodayMetrics.Pace = last.Pace;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queries the cloud summary table for this user, passing 1000 to LoadAllAsync; on failure
        /// it logs and returns null, so Update keeps what is already loaded.
        /// </summary>
        private async Task<List<LapDailySummary>> LoadAsync()
        {
            try
            {
                var r = await CommonState._lapDailySummary.Where(l => l.userId == _userId).LoadAllAsync(1000);
                return r;
            }
            catch (Exception  ex)
            {
                Logger.WriteLine(ex);
            }
            return null;
        }

        /// <summary>
        /// Merges the cached laps for one date into LapDetails, using activityTime as the identity,
        /// so laps already present are not duplicated.
        /// </summary>
        public async Task LoadLocalLapDetailsAsync(DateTime date)
        {
            string file = string.Format("laps_{0}_{1:yyyyMMdd}", _userId.Substring("Winter:".Length), date);
            await CacheDataLoader.LoadAsync(
                 // cache method
                    () => JsonCache.GetFromCache<List<Lap>>(lapFolder, file),
                 // on success
                    (result) =>
                    {
                        if (result != null && result.Count > 0)
                        {
                            foreach (var lap in result)
                            {
                                if (!LapDetails.Any(l => l.activityTime == lap.activityTime))
                                    LapDetails.Add(lap);
                            }
                            OnPropertyChanged("TodayLaps");
                        }
                    }
            );
        }

        /// <summary>
        /// Loads one day's laps from cache and then the cloud. Today's cached copy expires after
        /// one hour so it gets refreshed; other days use the cache's default expiry. For the
        /// current user online, unsynced laps are then uploaded without awaiting.
        /// </summary>
        public async Task LoadLapDetailsAsync(DateTime date)
        {
            DateTime? expireDate = null;
            if (date.Date == DateTimeOffset.Now.Date)
                expireDate = DateTime.Now.AddHours(1);

            string file = string.Format("laps_{0}_{1:yyyyMMdd}", _userId.Substring("Winter:".Length), date);
            await CacheDataLoader.LoadCacheThenRefreshAsync(

                // cache method
                    () => JsonCache.GetFromCache<List<Lap>>(lapFolder, file),

                // network method
                    () => JsonCache.GetAsync<List<Lap>>(
                        lapFolder, file,
                        () => LoadLapsAsync(date),
                        expireDate: expireDate
                        ),

                // update view model properties from result
                    (result) =>
                    {
                        if (result != null && result.Count > 0)
                        {
                            foreach (var lap in result)
                            {
                                if (!LapDetails.Any(l => l.activityTime == lap.activityTime))
                                    LapDetails.Add(lap);
                            }
                            OnPropertyChanged("TodayLaps");
                        }
                    }
            );
            if (CommonState.Account.IsOnline && CommonState.Account.IsCurrentUser(_userId))
                UploadAllLapsToCloudAsync();
        }

        /// <summary>
        /// Half-open range from midnight to the next midnight, so a lap at exactly the next
        /// midnight belongs to the following day.
        /// </summary>
        private async Task<List<Lap>> LoadLapsAsync(DateTime date)
        {
            try
            {
                var start = date.Date;
                var end = date.Date.AddDays(1);
                return await CommonState._lapsTable.Where(l => l.userId == _userId && l.activityTime >= start && l.activityTime < end).LoadAllAsync(1000);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
            return null;
        }

        /// <summary>
        /// Writes all of a date's laps to its file; without the flag an empty day leaves the
        /// existing file untouched.
        /// </summary>
        public async Task SaveLapDetailsAsync(DateTimeOffset date, bool forceSavingEmptySet = false)
        {
            try
            {
                var laps = LapDetails.Where(lap => lap.activityTime.Date == date.Date);
                if (forceSavingEmptySet || (laps != null && laps.Count() > 0))
                    await JsonCache.Set(lapFolder, string.Format("laps_{0}_{1:yyyyMMdd}", _userId.Substring("Winter:".Length), date.Date), laps.ToArray());
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Id 0 marks a lap not yet stored in the cloud table; other laps are skipped.
        /// </summary>
        internal async Task UploadLapToCloudAsync(Lap lap)
        {
            if (CommonState.Account.IsOnline && lap.Id == 0)
            {
                try
                {
                    var r = await InsertLapAsync(lap);
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex);
                }
            }
        }

        internal async Task UploadAllLapsToCloudAsync()
        {
            if (LapDetails != null && LapDetails.Count > 0)
            {
                await UploadLapsToCloudAsync(LapDetails);
            }
        }

        /// <summary>
        /// Inserts unsynced laps one at a time. If any insert was attempted, the per-day files for
        /// all the given laps are rewritten, without awaiting, so any Id set during insert reaches
        /// the cache.
        /// </summary>
        internal async Task UploadLapsToCloudAsync(IEnumerable<Lap> laps)
        {
            if (CommonState.Account.IsOnline && laps.Count() > 0)
            {
                try
                {
                    var sync = false;
                    foreach (var l in laps)
                    {
                        if (l.Id == 0)
                        {
                            Logger.WriteLine("SYNC LAP...");
                            var lap = await InsertLapAsync(l);
                            sync = true;
                        }
                    }
                    if (sync)
                        SaveAllAsync(laps);
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Writes every summary to a single file; an empty list is written only when forced.
        /// </summary>
        public async Task SaveLapSummaryAsync(bool forceSavingEmptySet = false)
        {
            try
            {
                if (forceSavingEmptySet || Items.Count > 0)
                    await JsonCache.Set(lapFolder, string.Format("lapsDaily_{0}", _userId.Substring("Winter:".Length)), Items.ToArray());
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Groups the laps by date and overwrites each date's file with only the laps given for
        /// that date.
        /// </summary>
        public async Task SaveAllAsync(IEnumerable<Lap> laps)
        {
            var items = from r in laps group r by r.activityTime.Date into g select new { LapDate = g.Key, Laps = g };
            foreach (var item in items)
            {
                if (item.Laps != null && item.Laps.Count() > 0)
                    await JsonCache.Set(lapFolder, string.Format("laps_{0}_{1:yyyyMMdd}", _userId.Substring("Winter:".Length), item.LapDate), item.Laps.ToArray());
            }
        }

        /// <summary>
        /// Inserts a lap into the cloud table under this model's user id and returns it, or null
        /// when the user is not registered, the device is offline, or the insert fails. When the
        /// error says the lap already exists and includes "id=", that id is adopted, but only for
        /// the current user.
        /// </summary>
        public async Task<Lap> InsertLapAsync(Lap lap)
        {
            if (!CommonState.Account.IsRegisteredAndAddedToDatabase || !CommonState.IsOnline)
                return null;

            string message = null;

            try
            {
                lap.userId = _userId;
                await CommonState._lapsTable.InsertAsync(lap);
                return lap;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(" LAP TIME " + lap.activityTime);
                if (ex != null && ex.Message != null &&
                    CommonState.Account.IsCurrentUser(_userId) &&
                    ex.Message.Contains("Lap already exists") &&
                    ex.Message.Contains("id="))
                {
                    message = ex.Message;
                }

                Logger.WriteLine(ex);
            }
            if (message != null)
            {
                try
                {
                    int id;
                    // Parses everything after "id=": a message ending "id= 42" gives " 42",
                    // trimmed to 42. Any trailing text makes TryParse fail, and the method returns
                    // null.
                    if (int.TryParse(message.Substring(message.IndexOf("id=") + "id=".Length).Trim(), out id))
                    {
                        Logger.WriteLine(" LAP ID UPDATED " + id);
                        lap.Id = id;
                        return lap;
                    }
                }
                catch (Exception)
                {
                    //skip parsing exceptions
                }
            }

            return null;
        }  

        /// <summary>
        /// Removes live fixes at or after the given instant and saves the tracking. It deletes that
        /// calendar date's laps from the cloud when they have a server Id, then removes them from
        /// LapDetails; the summaries are not changed.
        /// </summary>
        public async Task ClearAsync(DateTimeOffset date)
        {
            CommonState.Account.LiveTracking.Items.RemoveAll(t => t.Time >= date);
            CommonState.Account.LiveTracking.SaveTodayTrackingAsync(date);

            var lapDeleted = LapDetails.Where(lap => lap.activityTime.Date == date.Date);
            if (lapDeleted != null && lapDeleted.Count() > 0)
            {
                foreach (var l in lapDeleted)
                {
                    if (l.Id > 0)
                        await CommonState._lapsTable.DeleteAsync(l);
                }
                LapDetails.RemoveAll(l => l.activityTime.Date == date.Date);
            }
        }
    }
}
