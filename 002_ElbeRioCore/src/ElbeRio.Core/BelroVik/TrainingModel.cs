/*
 * Holds one user's training data: the plan catalog, the plans the user has added, the plan in use
 * and per-activity progress records. Load fills intervals and the catalog from a local JSON cache,
 * merges catalog rows from the cloud training package table, then restores the user's plans with
 * their progress and recomputes each plan's schedule. While an activity runs, SetProgressAsync
 * copies lap totals into the current progress record, scores them against the activity's goals,
 * saves locally and to the cloud, and updates the plan's overall progress. Activity rows in Items
 * are added only by LoadPlanDetailsAsync, so lookups by activity id find nothing until a plan's
 * details are loaded. Setters also raise change notifications for the computed views that depend
 * on them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Diagnostics;
using Newtonsoft.Json;

namespace BelroVik
{
    public class TrainingModel : ViewModel
    {
        /// <summary>
        /// User id from the constructor; its first "Winter:".Length characters are cut off to build
        /// per-user file names, and the full id is stamped on new progress records.
        /// </summary>
        private string _userId = null;
        /// <summary>
        /// Starts out pointing at the app's shared interval folder; Load replaces it.
        /// </summary>
        private IntervalModel _intervals = new IntervalModel("intervals_" + CommonState.shortAppName.ToLower(), "intervals");
        /// <summary>
        /// Per-user intervals, created by Load in the data folder.
        /// </summary>
        private IntervalModel _myIntervals;
        /// <summary>
        /// Stays null unless a cached catalog is found in Load; LoadPlanDetailsAsync attaches
        /// intervals to activity rows only when this is set.
        /// </summary>
        private IntervalModel _planIntervals;
        private Interval _currentInterval = null;
        /// <summary>
        /// Plan and activity rows, keyed by productId and activityOrder; queries skip rows whose
        /// IsPackage is true when they want activities only.
        /// </summary>
        private ObservableCollection<TrainingPackage> _items = new ObservableCollection<TrainingPackage>();
        private ObservableCollection<TrainingPackage> _catalog = new ObservableCollection<TrainingPackage>();
        /// <summary>
        /// Copies of catalog plans that the user added, persisted by SaveMyPlansAsync to a per-user
        /// file.
        /// </summary>
        private ObservableCollection<TrainingPackage> _myPlans = new ObservableCollection<TrainingPackage>();
        private TrainingPackage _currentPlan = null;

        public IntervalModel Intervals
        {
            get { return _intervals; }
            set
            {
                SetValue(ref _intervals, value, nameof(Intervals));
            }
        }

        public IntervalModel MyIntervals
        {
            get { return _myIntervals; }
            set
            {
                SetValue(ref _myIntervals, value, nameof(MyIntervals));
            }
        }

        public IntervalModel PlanIntervals
        {
            get { return _planIntervals; }
            set
            {
                SetValue(ref _planIntervals, value, nameof(PlanIntervals));
            }
        }

        public Interval CurrentInterval
        {
            get { return _currentInterval; }
            set
            {
                SetValue(ref _currentInterval, value, nameof(CurrentInterval));
            }
        }

        public ObservableCollection<TrainingPackage> Items
        {
            get { return _items; }
            set
            {
                // Replacing the collection notifies every computed view built from it.
                SetValue(ref _items, value, nameof(Items), nameof(Packages), nameof(TopFeaturedPackages), nameof(NotMyPackages), nameof(PackagesByActivity), nameof(PackageActivityGroups));
            }
        }

        public ObservableCollection<TrainingPackage> Catalog
        {
            get { return _catalog; }
            set
            {
                SetValue(ref _catalog, value, nameof(Catalog), nameof(Packages), nameof(NotMyPackages), nameof(PackagesByActivity));
            }
        }

        public ObservableCollection<TrainingPackage> MyPlans
        {
            get { return _myPlans; }
            set
            {
                SetValue(ref _myPlans, value, nameof(MyPlans), nameof(MyPlansSorted));
            }
        }

        /// <summary>
        /// Current plan first, then the other plans in MyPlans order, matched by productId. For
        /// example, with plans 5, 7, 9 and current plan 7, the result is 7, 5, 9. With no current
        /// plan, MyPlans itself is returned.
        /// </summary>
        public IEnumerable<TrainingPackage> MyPlansSorted
        {
            get
            {
                List<TrainingPackage> plans = new List<TrainingPackage>();
                if (CurrentPlan != null)
                {
                    plans.Add(CurrentPlan);

                    // Filtering by productId keeps the current plan from appearing twice; it is
                    // listed first even if MyPlans does not contain it.
                    var otherPlans = MyPlans.Where(p => p.productId != CurrentPlan.productId);
                    if (otherPlans != null && otherPlans.Count() > 0)
                    {
                        plans.AddRange(otherPlans);
                    }

                    return plans;
                }

                return MyPlans;
            }
        }

        /// <summary>
        /// Folder that holds the per-user plan files written by SaveMyPlansAsync and read by Load.
        /// </summary>
        public static string trainingFolder = "training";

        DataLoader CacheDataLoader { get; set; }

        public TrainingModel(string userId)
        {
            // The constructor only stores state; nothing is loaded until Load runs.
            CacheDataLoader = new DataLoader(true);
            _userId = userId;
        }

        /// <summary>
        /// Setting a plan also records its productId in settings so Load can restore it later;
        /// setting null leaves the stored id unchanged.
        /// </summary>
        public TrainingPackage CurrentPlan
        {
            get { return _currentPlan; }
            set
            {
                SetValue(ref _currentPlan, value, nameof(CurrentPlan), nameof(IsTrainingInProgress), nameof(IsCurrentPlanSet), nameof(CurrentPlanDisplay));

                if (value != null)
                {
                    CommonState.Settings.LastTrainingPackage = value.productId;
                }
            }
        }

        /// <summary>
        /// True only when the current plan has a current progress record whose activity type equals
        /// the activity type in CommonState.LocationData.
        /// </summary>
        public bool IsTrainingInProgress
        {
            get
            {
                return (CurrentPlan != null && CurrentPlan.Progress != null && CurrentPlan.Progress.Current != null && CommonState.LocationData.CurrentActivity != null && CurrentPlan.Progress.Current.activityTypeId == CommonState.LocationData.CurrentActivity.activityTypeId);
            }
        }

        public bool IsCurrentPlanSet
        {
            get
            {
                return (CurrentPlan != null && CommonState.LocationData.CurrentActivity != null);
            }
        }

        /// <summary>
        /// The Items row for the current progress record while that record is incomplete; null when
        /// training is not in progress, when the step is complete, or when the row has not been
        /// loaded.
        /// </summary>
        public TrainingPackage ActivePlanStep
        {
            get
            {
                if (CommonState.LocationData.CurrentActivity != null && IsTrainingInProgress)
                {
                    if (!CurrentPlan.Progress.Current.IsActivityComplete)
                    {
                        return Items.FirstOrDefault(p => p.id == CurrentPlan.Progress.Current.activityId);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Shows "plan name - activity name" for an unfinished step, only the plan name if the
        /// step's row is not in Items, and "Basic Workout" in every other case.
        /// </summary>
        public string CurrentPlanDisplay
        {
            get
            {
                if (CommonState.LocationData.CurrentActivity != null && IsTrainingInProgress)
                {
                    if (!CurrentPlan.Progress.Current.IsActivityComplete)
                    {
                        var item = Items.FirstOrDefault(p => p.id == CurrentPlan.Progress.Current.activityId);
                        if (item != null)
                        {
                            return string.Format("{0} - {1}", CurrentPlan.activityName, item.activityName);
                        }
                        return CurrentPlan.activityName;
                    }
                }
                return "Basic Workout";
            }
        }

        /// <summary>
        /// Does nothing unless training is in progress and the current step is unfinished. The
        /// totals overwrite the record's fields instead of adding to them.
        /// </summary>
        public async Task SetProgressAsync(LapDailySummary summary)
        {
            if (CommonState.LocationData.CurrentActivity != null && IsTrainingInProgress)
            {
                if (!CurrentPlan.Progress.Current.IsActivityComplete)
                {
                    CurrentPlan.Progress.Current.distance = summary.distance;
                    CurrentPlan.Progress.Current.calories = summary.kcal;
                    CurrentPlan.Progress.Current.vertical = summary.vertical;
                    CurrentPlan.Progress.Current.laps = summary.runCount;
                    CurrentPlan.Progress.Current.duration = summary.dayActivityTotalDuration;

                    // Goals come from the step's row in Items; without that row, the copied totals
                    // stay in memory unsaved and no score is computed.
                    var lastActivity = Items.FirstOrDefault(p => p.id == CurrentPlan.Progress.Current.activityId);
                    if (lastActivity == null)
                    {
                        return;
                    }

                    // Each goal with a positive target adds its achieved fraction divided by
                    // goalCount, capped at 1/goalCount. For example, with goalCount 2, an adjusted
                    // distance goal of 10 and 5 covered, the score is 0.25; 4 of 4 laps adds 0.5,
                    // giving 0.75.
                    var initialProgress = 0.0;
                    if (lastActivity.goalDist > 0)
                    {
                        // The check uses goalDist, but the divisor is goalDistAdjusted.
                        var p = CurrentPlan.Progress.Current.distance / lastActivity.goalDistAdjusted;
                        if (p >= 1)
                        {
                            initialProgress = (1 / lastActivity.goalCount);
                            // A goal flag is set once that goal's target is met; this method never
                            // clears a flag.
                            CurrentPlan.Progress.Current.isDistGoal = true;
                        }
                        else
                        {
                            initialProgress = (p / lastActivity.goalCount);
                        }
                    }
                    if (lastActivity.goalLaps > 0)
                    {
                        var p = CurrentPlan.Progress.Current.laps / lastActivity.goalLaps;
                        if (p >= 1)
                        {
                            initialProgress += (1 / lastActivity.goalCount);
                            CurrentPlan.Progress.Current.isRunGoal = true;
                        }
                        else
                        {
                            initialProgress += (p / lastActivity.goalCount);
                        }
                    }
                    if (lastActivity.goalVert > 0)
                    {
                        var p = CurrentPlan.Progress.Current.vertical / lastActivity.goalVert;
                        if (p >= 1)
                        {
                            initialProgress += (1 / lastActivity.goalCount);
                            CurrentPlan.Progress.Current.isVertGoal = true;
                        }
                        else
                        {
                            initialProgress += (p / lastActivity.goalCount);
                        }
                    }
                    if (lastActivity.goalTime > 0)
                    {
                        var p = CurrentPlan.Progress.Current.time / lastActivity.goalTime;
                        if (p >= 1)
                        {
                            initialProgress += (1 / lastActivity.goalCount);
                            CurrentPlan.Progress.Current.isTimeGoal = true;
                        }
                        else
                        {
                            initialProgress += (p / lastActivity.goalCount);
                        }
                    }

					// The summed score is clamped so the stored progress never exceeds 1.0.
					if (initialProgress >= 1.0) 
					{
						CurrentPlan.Progress.Current.progress = 1.0;
					}
                    else
                    {
                        CurrentPlan.Progress.Current.progress = initialProgress;
                    }
                    // The date is compared by calendar day in InitCurrentPlanAsync and
                    // RecalculatePlanScheduleAsync.
                    CurrentPlan.Progress.Current.trainingDate = DateTime.Now;

					if (lastActivity != null)
					{
						// Copies the record onto the matching row in SortedActivities, which
						// RecalculatePlanScheduleAsync builds, and raises updates on both the plan
						// and the row so bound views refresh.
						var a = CurrentPlan.SortedActivities.FirstOrDefault(a2 => a2.id == lastActivity.id);
                        if (a != null) 
						{
							a.ActivityProgress = CurrentPlan.Progress.Current;

                            CurrentPlan.OnUpdated();
                            a.OnUpdated();
						}
					}

                    // Both saves start without being awaited, so the method continues while they
                    // run.
                    CurrentPlan.Progress.SaveProgressAsync();
                    CurrentPlan.Progress.SaveProgressCloudAsync(CurrentPlan.Progress.Current);

					// Recomputes the plan-level progress from the step just scored.
					UpdateTotalPlanProgress(lastActivity, CurrentPlan);
                }
            }
        }

		/// <summary>
		/// Sets the plan's overall progress. It becomes 1.0 when no incomplete activity row exists
		/// at or after lastActivity's order. Otherwise it is the number of completed progress
		/// records divided by the number of activity rows, for example 3 of 12 gives 0.25.
		/// </summary>
		public void UpdateTotalPlanProgress(TrainingPackage lastActivity, TrainingPackage plan) 
		{
			if (lastActivity == null || plan == null)
				return;

            // Only rows at or after the given step's order are checked, so incomplete earlier rows
            // do not keep the plan below 1.0.
            var next = Items.FirstOrDefault(p => p.productId == plan.productId && !p.IsPackage && p.activityOrder >= lastActivity.activityOrder && !p.IsComplete);
			if (next == null)
				plan.progress = 1.0;
			else 
			{
                // If a plan has no activity rows in Items, next is null, so the 1.0 branch applies
                // instead of a division by zero.
                var activityCount = Items.Count(p => p.productId == plan.productId && !p.IsPackage);      
                var progress = (double)plan.Progress.Items.Count(p => p.IsActivityComplete) / activityCount;
                // Capped at 1 because completed records are counted separately from the rows in
                // Items.
                plan.progress = progress > 1 ? 1 : progress;
			}

			// The notification is raised first; the local and cloud saves then start without being
			// awaited, and the cloud save updates only plans that already have a positive id.
			CommonState.OnTrainingProgressChanged();
			SaveMyPlansAsync ();
			SavePackageCloudAsync (plan);
		}

        /// <summary>
        /// Decides which step of the current plan should run now, points
        /// CommonState.LocationData.CurrentActivity at its activity type and makes its progress
        /// record current.
        /// </summary>
        public async Task InitCurrentPlanAsync()
        {
            if (CurrentPlan == null)
            {
                return;
            }

            // An unfinished record is resumed before a new step is looked for.
            var lastProgress = CurrentPlan.LastIncompleteProgress;
            if (lastProgress == null)
            {
                var lastCompleted = CurrentPlan.LastCompletedProgress;

                TrainingPackage nextActivity = null;
                if (lastCompleted != null)
                {
                    var lastActivity = Items.FirstOrDefault(p => p.id == lastCompleted.activityId);
                    // Picks the first row of the plan, skipping Custom types, that either has a
                    // higher order than the last completed step once that completion's date is
                    // before today, or has the same order and an activity type not yet completed
                    // in that step. For example, if order 3 was finished yesterday, the first row
                    // with order above 3 is chosen; if it was finished today, only other types at
                    // order 3 qualify.
                    nextActivity = Items.FirstOrDefault(p => p.productId == CurrentPlan.productId && !p.IsPackage && p.activityTypeId != (int)ActivityName.Custom && 
                        ((p.activityOrder > lastActivity.activityOrder && (DateTime.Now.Date - lastCompleted.trainingDate.Date).TotalDays > 0)  || 
                         (p.activityOrder == lastActivity.activityOrder && !CurrentPlan.LastCompletedProgressItems.Any(i => i.activityTypeId == p.activityTypeId))));
                }
                else
                {
                    // With nothing completed yet, the plan's first activity row in Items order is
                    // used.
                    nextActivity = Items.FirstOrDefault(p => p.productId == CurrentPlan.productId && !p.IsPackage);
                }
                if (nextActivity != null)
                {
                    // First throws when CommonState.Activity has no item of that activity type.
                    CommonState.LocationData.CurrentActivity = CommonState.Activity.Items.First(a => a.activityTypeId == nextActivity.activityTypeId);

                    // Starts the chosen step with progress 0, reusing an existing record for it if
                    // there is one.
                    await AddProgressAsync(CurrentPlan, nextActivity, DateTimeOffset.Now, 0);
                }
            }
            else
            {
                CommonState.LocationData.CurrentActivity = CommonState.Activity.Items.First(a => a.activityTypeId == lastProgress.activityTypeId);

                if (CommonState.LocationData.CurrentActivity.activityTypeId == lastProgress.activityTypeId)
                {
                    // Makes the resumed record current and sends it to the cloud without awaiting.
                    CurrentPlan.Progress.Current = lastProgress;
                    CurrentPlan.Progress.SaveProgressCloudAsync(CurrentPlan.Progress.Current);
                }
            }
        }

        /// <summary>
        /// Creates or updates the progress record for one activity of a plan, makes it current,
        /// awaits the local save, starts the cloud save and recomputes the plan total. A missing
        /// progress model is created first.
        /// </summary>
        public async Task AddProgressAsync(TrainingPackage plan, TrainingPackage activity, DateTimeOffset date, double progress)
        {
            if (plan.Progress == null)
            {
                plan.Progress = new TrainingProgressModel(_userId, plan.productId);
            }

            // A record is matched by productId and activityId; on a match, its progress and date
            // are overwritten.
            var p = plan.Progress.Items.FirstOrDefault(p2 => p2.productId == activity.productId && p2.activityId == activity.id);
            if (p != null)
            {
                p.progress = progress;
                p.trainingDate = date;
                plan.Progress.Current = p;
            }
            else
            {
                p = new TrainingProgress()
                {
                    productId = activity.productId,
                    activityId = activity.id,
                    activityTypeId = activity.activityTypeId,
                    activityName = activity.activityName,
                    ownerId = activity.ownerId,
                    userId = _userId,
                    productName = plan.activityName,

                    trainingDate = date,
                    progress = progress
                };

                plan.Progress.Items.Add(p);
                plan.Progress.Current = p;
            }

            await plan.Progress.SaveProgressAsync();
            plan.Progress.SaveProgressCloudAsync(plan.Progress.Current);

            UpdateTotalPlanProgress(activity, plan);
        }

        /// <summary>
        /// Catalog ordered by featuredRank, highest first, then by activityTypeId; the query runs
        /// again each time it is enumerated.
        /// </summary>
        public IEnumerable<TrainingPackage> Packages
        {
            get
            {
                var groups = Catalog
                    .OrderByDescending(p => p.featuredRank)
                    .ThenBy(p => p.activityTypeId);
                return groups;
            }
        }

        /// <summary>
        /// Catalog entries whose productId is not already in MyPlans, in the same order as
        /// Packages.
        /// </summary>
        public IEnumerable<TrainingPackage> NotMyPackages
        {
            get
            {
                var groups = Catalog
                    .Where(p => !MyPlans.Any(my => my.productId == p.productId))
                    .OrderByDescending(p => p.featuredRank)
                    .ThenBy(p => p.activityTypeId);
                return groups;
            }
        }

        public IEnumerable<TrainingPackage> TopFeaturedPackages
        {
            get
            {
                // Holds only the highest-ranked catalog entry, or is empty when the catalog is
                // empty.
                return Packages.Take(1);
            }
        }

        /// <summary>
        /// Groups by an ActivityKey built from each package; packages share a group only where
        /// those keys compare equal under ActivityKey's own equality. Groups appear in the order in
        /// which their first member comes after sorting by featuredByActivity.
        /// </summary>
        public ObservableCollection<KeyedList<ActivityKey, TrainingPackage>> PackagesByActivity
        {
            get
            {
                var groups = Packages
                    .OrderByDescending(p => p.featuredByActivity)
                    .GroupBy(p => new ActivityKey { 
                        activityTypeId = p.activityTypeId, 
                        activityName = CommonState.Activity.GetActivityNameById(p.activityTypeId),
                        activitySymbol = p.activitySymbol 
                    })
                    .Select(packagesByActivity => new KeyedList<ActivityKey, TrainingPackage>(packagesByActivity));

                return new ObservableCollection<KeyedList<ActivityKey, TrainingPackage>>(groups);
            }
        }

        public ObservableCollection<ActivityKey> PackageActivityGroups
        {
            get
            {
                // Builds the whole grouping again on each read, just to take its keys.
                return new ObservableCollection<ActivityKey>(PackagesByActivity.Select(p => p.Key));
            }
        }

        /// <summary>
        /// Like PackagesByActivity but over NotMyPackages; featuredRank is part of the key, and the
        /// groups are ordered by that rank, highest first.
        /// </summary>
        public ObservableCollection<KeyedList<ActivityKey, TrainingPackage>> NotMyPackagesByActivity
        {
            get
            {
                var groups = NotMyPackages
                        .OrderByDescending(p => p.featuredRank)
                        .GroupBy(p => new ActivityKey { 
                            activityTypeId = p.activityTypeId, 
                            activityName = CommonState.Activity.GetActivityNameById(p.activityTypeId),
                            activitySymbol = p.activitySymbol,
                            featuredRank = p.featuredRank
                        })
                        .Select(packagesByActivity => new KeyedList<ActivityKey, TrainingPackage>(packagesByActivity))
                        .OrderByDescending(g => g.Key.featuredRank);
                return new ObservableCollection<KeyedList<ActivityKey, TrainingPackage>>(groups);
            }
        }
            
        /// <summary>
        /// Lets callers refresh bindings after changing collections in place, which these setters
        /// do not see.
        /// </summary>
        public void NotifyPropertiesChanged()
        {
            OnPropertyChanged("Packages");
            OnPropertyChanged("Items");
            OnPropertyChanged("TopFeaturedPackages");
            OnPropertyChanged("NotMyPackages");
            OnPropertyChanged("MyPlans");
            OnPropertyChanged("CurrentPlan");
            OnPropertyChanged("CurrentPlanDisplay");
        }

        /// <summary>
        /// Static, so it is shared by every TrainingModel instance; a schedule recalculation that
        /// starts while another is running returns at once without doing anything.
        /// </summary>
        static bool isRecalculatingPlans = false;
        public async Task RecalculateMyPlansScheduleAsync()
        {
            // Plans are awaited one after another, so these calls never block each other through
            // the flag.
            foreach (var p in MyPlans)
            {
                await RecalculatePlanScheduleAsync(p, true);
            }
        }

        public async Task GetNextActivity(TrainingPackage plan)
        {
            var p = CurrentPlan;
        }

        /// <summary>
        /// Chains start and end dates over the plan's activities in plan.Activities order. Each
        /// start depends on the previous activity's end date and on this activity's progress, and
        /// each end is the start plus its duration in days. With autoProgress set, rest days that
        /// follow a completed step are marked done.
        /// </summary>
        public async Task RecalculatePlanScheduleAsync(TrainingPackage plan, bool autoProgress)
        {
            try
            {
                if (isRecalculatingPlans)
                {
                    return;
                }

                isRecalculatingPlans = true;
                // Missing activities are loaded from the local plan file into Items first.
                if (plan.Activities == null || plan.Activities.Count() == 0)
                {
                    await LoadPlanDetailsAsync(plan.productId);
                }

                var activities = plan.Activities;
                if (activities != null && activities.Count() > 0)
                {
                    DateTime lastDate = DateTime.MinValue;
                    DateTime dateTime = DateTime.MinValue;
                    // The progress of the last activity that had a record; it carries forward past
                    // activities without one.
                    double previousProgress = 0.0;

                    var nextDate = DateTime.Now;
                    foreach (var activity in activities)
                    {
                        if (activity.Current == null)
                        {
                            // An activity without Current uses itself.
                            activity.Current = activity;
                        }

                        if (activity.ActivityProgress == null)
                        {
                            if (plan.Progress != null)
                            {
                                // A progress record is attached from the plan's saved records by
                                // activity id, so it stays null when no record matches.
                                activity.ActivityProgress = plan.Progress.Items.FirstOrDefault(p => p.activityId == activity.id);
                            }
                            else
                            {
                                activity.ActivityProgress = new TrainingProgress();
                            }
                        }

                        // The previous end date is set, so this is not the first activity.
                        if (dateTime != DateTime.MinValue)
                        {
                            // The previous activity's window has passed: a step that is
                            // unfinished, not started or has no record starts today, and a
                            // finished step keeps its training date.
                            if (DateTime.Now.Date >= dateTime)
                            {
                                if (activity.ActivityProgress != null)
                                {
                                    if (activity.ActivityProgress.progress > 0 && activity.ActivityProgress.progress < 1)
                                    {
                                        nextDate = DateTime.Now.Date;
                                    }
                                    else if (activity.ActivityProgress.progress == 0)
                                    {
                                        nextDate = DateTime.Now.Date;
                                    }
                                    else
                                    {
                                        nextDate = activity.ActivityProgress.trainingDate.DateTime;
                                    }
                                }
                                else
                                {
                                    nextDate = DateTime.Now.Date;
                                }
                            }
                            else
                            {
                                // Otherwise this step starts when the previous one ends.
                                nextDate = dateTime;
                            }
                        }
                        else
                        {
                            // For the first activity, a partly done step is moved to today, and
                            // its progress is reset if it was last trained before today. Any other
                            // step with a record starts on its training date; without a record,
                            // nextDate keeps its starting value, the current time.
                            if (activity.ActivityProgress != null)
                            {
                                if (activity.ActivityProgress.progress > 0 && activity.ActivityProgress.progress < 1)
                                {
                                    nextDate = DateTime.Now.Date;
                                    if (activity.ActivityProgress.trainingDate.Date < DateTime.Now.Date)
                                    {
                                        activity.ActivityProgress.Reset();
                                    }
                                }
                                else
                                {
                                    nextDate = activity.ActivityProgress.trainingDate.DateTime.Date;
                                }
                            }
                        }

                        // A record with a default training date yields DateTime.MinValue, which is
                        // replaced by the current time.
                        if (nextDate == DateTime.MinValue)
                        {
                            nextDate = DateTime.Now;
                        }

                        activity.Current.startDate = nextDate.Date;
                        // For example, a start of 10 March with a duration of 2 gives an end of 12
                        // March.
                        activity.Current.endDate = (nextDate + TimeSpan.FromDays(activity.Current.duration)).Date;

                        // Applies only after the first activity, when the previous progress was
                        // exactly 1.0, this step is a Rest, its start has passed and no saved
                        // record exists (id 0); the rest day is then recorded as complete on the
                        // day after the previous step's start.
                        if (autoProgress && dateTime > DateTime.MinValue && previousProgress == 1.0f && activity.Current.activityTypeId == (int)ActivityName.Rest && DateTime.Now > activity.Current.startDate)
                        {
                            // Auto update rest days if progress hasn't been started
                            if (activity.ActivityProgress == null || (activity.ActivityProgress != null && activity.ActivityProgress.id == 0))
                            {
                                await AddProgressAsync(plan, activity.Current, lastDate.AddDays(1), 1.0);
                            }
                        }

                        lastDate = activity.Current.startDate;
                        dateTime = activity.Current.endDate;

                        if (activity.ActivityProgress != null)
                        {
                            previousProgress = activity.ActivityProgress.progress;
                        }
                    }
                }

                if (activities != null)
                {
                    // SortedActivities follows activityOrder, whatever order the schedule loop
                    // used.
                    var orderedActivities = activities.OrderBy(a => a.activityOrder);
                    if (orderedActivities != null)
                    {
                        plan.SortedActivities = new ObservableCollection<TrainingPackage>(orderedActivities);
                    }
                }

                // The flag is cleared on both the normal path and the exception path, so one
                // failure does not block later recalculations.
                isRecalculatingPlans = false;
            }
            catch (Exception ex)
            {
                isRecalculatingPlans = false;

                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Adds a copy of a plan to MyPlans unless one with the same productId is already there.
        /// </summary>
        public void AddToMyPlans(TrainingPackage plan, bool isOwned)
        {
            var isExisting = MyPlans.Any(p => p.productId == plan.productId);
            if (isExisting)
            {
                return;
            }

            // A JSON round trip makes a separate copy, so later edits do not touch the catalog
            // entry.
            var newPlan = JsonConvert.DeserializeObject<TrainingPackage>(JsonConvert.SerializeObject(plan));
            // An id of 0 makes MergePackageCloudAsync insert the plan instead of updating it.
            newPlan.id = 0;
            newPlan.isOwned = isOwned;

            newPlan.userId = CommonState.Account.UserProfile.userId;
            MyPlans.Add(newPlan);

            // Both saves start without being awaited.
            SaveMyPlansAsync();
            MergePackageCloudAsync(newPlan);
        }


        /// <summary>
        /// Intervals and the catalog are loaded only when _userId is the signed-in user; saved
        /// plans are loaded for any user id.
        /// </summary>
        public async Task Load()
        {
            try
            {
                if (CommonState.Account.IsCurrentUser(_userId))
                {
                    var plan_folder = "plans_" + CommonState.shortAppName.ToLower();
                    var interval_folder = "intervals_" + CommonState.shortAppName.ToLower();
                    var catalogFile = "catalog_plans";

                    Intervals = new IntervalModel(interval_folder, "intervals");
                    Intervals.Load();

                    // The per-user intervals file is named after the id with its first
                    // "Winter:".Length characters removed.
                    MyIntervals = new IntervalModel(CommonState.dataFolder, "intervals_" + _userId.Substring("Winter:".Length));
                    await MyIntervals.Load();

                    // The first pass uses the cached catalog file; PlanIntervals is created only
                    // when that file has entries.
                    await CacheDataLoader.LoadAsync(
                        () => { return JsonCache.GetFromCache<List<TrainingPackage>>(plan_folder, catalogFile); }, 
                        (result) =>
                        {
                            if (result != null && result.Count > 0)
                            {
                                Catalog = new ObservableCollection<TrainingPackage>(result);

                                PlanIntervals = new IntervalModel(interval_folder, "intervals_plans");
                            }
                        });

                    // the plans of the TrainingPackage table replace the shipped ones of the same product
                    await CacheDataLoader.LoadAsync(LoadCatalogAsync, (result) =>
                        {
                            if (result != null && result.Count > 0)
                            {
                                // Cloud rows replace cached rows with the same productId, and new
                                // products are appended. For example, cached products {1, 2} and
                                // cloud products {2, 3} give {1, 2 from the cloud, 3}.
                                Catalog = new ObservableCollection<TrainingPackage>(Catalog.Where(c => !result.Any(r => r.productId == c.productId)).Concat(result));
                            }
                        });
                }

                var file = "trainingPlans_" + _userId.Substring("Winter:".Length);
                // Not awaited, so Load can return before MyPlans, progress and the current plan
                // are restored.
                CacheDataLoader.LoadAsync(
                    () => { return JsonCache.GetFromCache<List<TrainingPackage>>(TrainingModel.trainingFolder, file); }, 
                    async (result) =>
                    {
                        if (result != null && result.Count > 0)
                        {
                            MyPlans = new ObservableCollection<TrainingPackage>(result);

                            foreach (var plan in MyPlans)
                            {
                                // Each saved plan gets a fresh progress model read from storage.
                                plan.Progress = new TrainingProgressModel(_userId, plan.productId);
                                await plan.Progress.LoadAsync();

                                if (plan.Progress != null && plan.Progress.Items != null && plan.Progress.Items.Count > 0)
                                {
                                    foreach (var p in plan.Progress.Items)
                                    {
                                        // Only rows already in Items receive their record here;
                                        // the others get theirs later in
                                        // RecalculatePlanScheduleAsync from plan.Progress.Items.
                                        var activity = Items.FirstOrDefault(a => a.id == p.activityId);
                                        if (activity != null)
                                        {
                                            activity.ActivityProgress = p;
                                        }
                                    }
                                }
                            }

                            // Restores the plan that was last selected, using the productId stored
                            // by the CurrentPlan setter.
                            if (CommonState.Account.IsCurrentUser(_userId) && CommonState.Settings.LastTrainingPackage > 0)
                            {
                                CurrentPlan = MyPlans.FirstOrDefault(f => f.productId == CommonState.Settings.LastTrainingPackage);
                            }

                            // Schedules are recomputed only after the plans and their progress are
                            // restored.
                            await RecalculateMyPlansScheduleAsync();
                        }
                    });
             }
            catch
            {}
        }

        /// <summary>
        /// Requests up to 1000 plan header rows (activityOrder 0) that have no user and carry this
        /// app's tag, leaving out one fixed productId. Returns null on failure, and the caller
        /// skips null results.
        /// </summary>
        private async Task<List<TrainingPackage>> LoadCatalogAsync()
        {
            try
            {
                return await CommonState._trainingPackageTable.Where(r => r.activityOrder == 0 && r.userId == null && r.tags == ("com.daltedor." + CommonState.shortAppName.ToLower()) && r.productId != 190001).LoadAllAsync(1000);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
            return null;
        }

        /// <summary>
        /// Reads a plan's activity rows from the cached file plan_&lt;productId&gt; and adds those
        /// not yet in Items.
        /// </summary>
        private async Task LoadPlanDetailsAsync(int productId)
        {
            var data_folder = "plans_" + CommonState.shortAppName.ToLower();
            var file = "plan_" + productId;

            var result = await JsonCache.GetFromCache<TrainingPackage[]>(data_folder, file);
            if (result != null && result.Count() > 0)
            {
                foreach (var item in result)
                {
                    // Rows are unique by the requested productId and activityOrder, so if the file
                    // repeats an order, the first row wins.
                    if (!Items.Any(p => p.productId == productId && p.activityOrder == item.activityOrder))
                    {
                        Items.Add(item);

                        if (!string.IsNullOrEmpty(item.intervalId) && PlanIntervals != null)
                        {
                            // The interval is resolved by intervalId only when PlanIntervals was
                            // loaded.
                            item.CurrentInterval = PlanIntervals.Items.FirstOrDefault(i => i.intervalId == item.intervalId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requests up to 1000 rows owned by this user that have no tags; returns null on failure.
        /// </summary>
        private async Task<List<TrainingPackage>> LoadMyPlansAsync()
        {
            try
            {
                return await CommonState._trainingPackageTable.Where(r => r.userId == _userId && r.tags == null).LoadAllAsync(1000);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
            return null;
        }

        /// <summary>
        /// Updates only plans that already have a cloud id; there is no online check here, and
        /// failures are logged.
        /// </summary>
        public async Task SavePackageCloudAsync(TrainingPackage plan)
        {
            try
            {
                if (plan != null && plan.id > 0)
                {
                    await CommonState._trainingPackageTable.UpdateAsync(plan);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Skipped when the account is not registered in the database or the app is offline;
        /// otherwise inserts plans with id 0 and updates the rest.
        /// </summary>
        public async Task MergePackageCloudAsync(TrainingPackage plan)
        {
            try
            {
                if (!CommonState.Account.IsRegisteredAndAddedToDatabase || !CommonState.IsOnline)
                {
                    return;
                }

                if (plan != null)
                {

                    if (plan.id == 0)
                    {
                        await CommonState._trainingPackageTable.InsertAsync(plan);
                    }
                    else
                    {
                        await CommonState._trainingPackageTable.UpdateAsync(plan);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        public async Task SaveMyPlansAsync()
        {
            try
            {
                // An empty MyPlans writes nothing, so any existing file stays as it is.
                if (MyPlans.Count > 0)
                {
                    var file = "trainingPlans_" + _userId.Substring("Winter:".Length);
                    await JsonCache.Set(TrainingModel.trainingFolder, file, MyPlans.ToArray());
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Inserts the plan, then each activity under the plan's productId, but only when the
        /// insert left both id and productId nonzero. Nothing is sent when offline, when the
        /// account is not registered, or when the activity list is empty.
        /// </summary>
        public async Task PublishPlanAsync(TrainingPackage plan, IEnumerable<TrainingPackage> activities)
        {
            try
            {
                if (!CommonState.Account.IsRegisteredAndAddedToDatabase || !CommonState.IsOnline)
                {
                    return;
                }

                if (plan != null && activities != null && activities.Count() > 0)
                {
                    await CommonState._trainingPackageTable.InsertAsync(plan);

                    if (plan.id != 0 && plan.productId != 0)
                    {
                        foreach (var activity in activities)
                        {
                            activity.productId = plan.productId;
                            await CommonState._trainingPackageTable.InsertAsync(activity);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }
    }
}
