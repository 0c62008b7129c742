/*
 * Models one server table row that is either a training plan or one activity inside it, with every
 * stored field raising change notifications through ViewModel.SetValue. Stored setters also notify
 * the computed properties that depend on them. Runtime properties such as Progress, Current and
 * ActivityProgress stay out of JSON. Computed values read shared state in
 * CommonState.Account.Training: Activities collects this plan's rows from its Items, and the
 * status image looks up the plan in MyPlans and CurrentPlan. OnUpdated is the call to make after
 * progress records change in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;

namespace BelroVik
{
    // A training plan (activityOrder 0) or one activity of a plan (activityOrder 1, 2, ...); the plan's activities share its productId.
    [DataTable("TrainingPackage")]
    [DataContract]
    public class TrainingPackage : ViewModel
    {
        #region Stored fields

        int _id;
        [JsonProperty("id")]
        public int id
        {
            get { return _id; }
            // SetValue ignores equal values, so reassigning the same id raises nothing.
            set { SetValue(ref _id, value, nameof(id)); }
        }

        int _productId;
        [JsonProperty("productId")]
        public int productId
        {
            get { return _productId; }
            set { SetValue(ref _productId, value, nameof(productId)); }
        }

        string _userId;
        [JsonProperty("userId")]
        public string userId
        {
            get { return _userId; }
            set { SetValue(ref _userId, value, nameof(userId)); }
        }

        string _ownerId;
        [JsonProperty("ownerId")]
        public string ownerId
        {
            get { return _ownerId; }
            set { SetValue(ref _ownerId, value, nameof(ownerId)); }
        }

        string _tags;
        [JsonProperty("tags")]
        public string tags
        {
            get { return _tags; }
            set { SetValue(ref _tags, value, nameof(tags)); }
        }

        string _activityName;
        [JsonProperty("activityName")]
        public string activityName
        {
            get { return _activityName; }
            set { SetValue(ref _activityName, value, nameof(activityName)); }
        }

        string _activityDesc;
        [JsonProperty("activityDesc")]
        public string activityDesc
        {
            get { return _activityDesc; }
            set { SetValue(ref _activityDesc, value, nameof(activityDesc)); }
        }

        string _level;
        [JsonProperty("level")]
        public string level
        {
            get { return _level; }
            // Also notifies levelTranslated, which is derived from this key.
            set { SetValue(ref _level, value, nameof(level), nameof(levelTranslated)); }
        }

        int _activityTypeId;
        [JsonProperty("activityTypeId")]
        public int activityTypeId
        {
            get { return _activityTypeId; }
            // Five display properties derive from the type id, so each is notified here. A new
            // property computed from it needs its name added to this list for bindings to refresh.
            set { SetValue(ref _activityTypeId, value, nameof(activityTypeId), nameof(activityType), nameof(activitySymbol), nameof(image), nameof(IsVideo)); }
        }

        int _activityOrder;
        [JsonProperty("activityOrder")]
        public int activityOrder
        {
            get { return _activityOrder; }
            // Order 0 marks the plan row itself, so IsPackage is notified too.
            set { SetValue(ref _activityOrder, value, nameof(activityOrder), nameof(IsPackage)); }
        }

        int _featuredRank;
        [JsonProperty("featuredRank")]
        public int featuredRank
        {
            get { return _featuredRank; }
            set { SetValue(ref _featuredRank, value, nameof(featuredRank)); }
        }

        int _featuredByActivity;
        [JsonProperty("featuredByActivity")]
        public int featuredByActivity
        {
            get { return _featuredByActivity; }
            set { SetValue(ref _featuredByActivity, value, nameof(featuredByActivity)); }
        }

        // metres
        double _goalDist;
        [JsonProperty("goalDist")]
        public double goalDist
        {
            get { return _goalDist; }
            // Notifies the values computed from it. goalCount counts the four goals above zero:
            // goalDist 5000 and goalTime 1800 with no laps or vertical give 2. goalDistAdjusted
            // rounds the display value to one decimal and divides by the display value of one
            // metre. With a km factor of 0.001, 5234 m gives 5.234, then 5.2, then 5200 m, and
            // goalDistAdjustedConverted gives 5.2.
            set { SetValue(ref _goalDist, value, nameof(goalDist), nameof(goalDistAdjusted), nameof(goalDistAdjustedConverted), nameof(goalCount)); }
        }

        // metres
        double _goalVert;
        [JsonProperty("goalVert")]
        public double goalVert
        {
            get { return _goalVert; }
            set { SetValue(ref _goalVert, value, nameof(goalVert), nameof(goalCount)); }
        }

        double _goalLaps;
        [JsonProperty("goalLaps")]
        public double goalLaps
        {
            get { return _goalLaps; }
            set { SetValue(ref _goalLaps, value, nameof(goalLaps), nameof(goalCount)); }
        }

        double _goalTime;
        [JsonProperty("goalTime")]
        public double goalTime
        {
            get { return _goalTime; }
            set { SetValue(ref _goalTime, value, nameof(goalTime), nameof(goalCount)); }
        }

        // days
        double _duration;
        [JsonProperty("duration")]
        public double duration
        {
            get { return _duration; }
            // Notifies DurationWeeks, which is computed from this value.
            set { SetValue(ref _duration, value, nameof(duration), nameof(DurationWeeks)); }
        }

        string _intervalId;
        [JsonProperty("intervalId")]
        public string intervalId
        {
            get { return _intervalId; }
            set { SetValue(ref _intervalId, value, nameof(intervalId)); }
        }

        bool _isFree;
        [JsonProperty("isFree")]
        public bool isFree
        {
            get { return _isFree; }
            set { SetValue(ref _isFree, value, nameof(isFree)); }
        }

        bool _isOwned;
        [JsonProperty("isOwned")]
        public bool isOwned
        {
            get { return _isOwned; }
            set { SetValue(ref _isOwned, value, nameof(isOwned)); }
        }

        string _activityUrl;
        [JsonProperty("activityUrl")]
        public string activityUrl
        {
            get { return _activityUrl; }
            set { SetValue(ref _activityUrl, value, nameof(activityUrl)); }
        }

        // 0 to 1, of the whole plan
        double _progress;
        [JsonProperty("progress")]
        public double progress
        {
            get { return _progress; }
            // A plan with progress of 1 or more is complete and shows the done image, so both are
            // notified.
            set { SetValue(ref _progress, value, nameof(progress), nameof(IsComplete), nameof(activityStatusImage)); }
        }

        DateTime _startDate;
        [JsonProperty("startDate")]
        public DateTime startDate
        {
            get { return _startDate; }
            set { SetValue(ref _startDate, value, nameof(startDate)); }
        }

        DateTime _endDate;
        [JsonProperty("endDate")]
        public DateTime endDate
        {
            get { return _endDate; }
            set { SetValue(ref _endDate, value, nameof(endDate)); }
        }

        #endregion

        #region Schedule and progress (set by TrainingModel)

        /// <summary>
        /// With [DataContract] on the class, Json.NET serializes only marked members, and
        /// [IgnoreDataMember] keeps these runtime properties out of the table row as well.
        /// </summary>
        TrainingProgressModel _progressModel;
        [IgnoreDataMember]
        public TrainingProgressModel Progress
        {
            get { return _progressModel; }
            set { SetValue(ref _progressModel, value, nameof(Progress)); }
        }

        TrainingPackage _current;
        [IgnoreDataMember]
        public TrainingPackage Current
        {
            get { return _current; }
            set { SetValue(ref _current, value, nameof(Current)); }
        }

        TrainingProgress _activityProgress;
        [IgnoreDataMember]
        public TrainingProgress ActivityProgress
        {
            get { return _activityProgress; }
            // An activity's completion comes from this record, so IsComplete is notified with it.
            set { SetValue(ref _activityProgress, value, nameof(ActivityProgress), nameof(IsComplete)); }
        }

        ObservableCollection<TrainingPackage> _sortedActivities;
        [IgnoreDataMember]
        public ObservableCollection<TrainingPackage> SortedActivities
        {
            get { return _sortedActivities; }
            set { SetValue(ref _sortedActivities, value, nameof(SortedActivities)); }
        }

        Interval _currentInterval;
        [IgnoreDataMember]
        public Interval CurrentInterval
        {
            get { return _currentInterval; }
            set { SetValue(ref _currentInterval, value, nameof(CurrentInterval)); }
        }

        /// <summary>
        /// Every row with activityOrder 0 is a plan. Any other order is an activity of the plan
        /// with the same productId.
        /// </summary>
        [IgnoreDataMember]
        public bool IsPackage => activityOrder == 0;

        // The activities of this plan loaded into TrainingModel.Items.
        [IgnoreDataMember]
        public IEnumerable<TrainingPackage> Activities => CommonState.Account.Training.Items
            .Where(p => p.productId == productId && !p.IsPackage)
            .OrderBy(p => p.activityOrder);

        /// <summary>
        /// A plan is done at progress 1 or more. An activity is done only when its progress record
        /// exists and is complete, so a missing record gives false.
        /// </summary>
        [IgnoreDataMember]
        public bool IsComplete => IsPackage ? progress >= 1 : ActivityProgress != null && ActivityProgress.IsActivityComplete;

        /// <summary>
        /// Completed records of Progress, sorted by trainingDate ascending, or empty when Progress
        /// is not set. Each use enumerates Progress.Items again.
        /// </summary>
        IEnumerable<TrainingProgress> CompletedProgress => Progress == null
            ? Enumerable.Empty<TrainingProgress>()
            : Progress.Items.Where(p => p.IsActivityComplete).OrderBy(p => p.trainingDate);

        /// <summary>
        /// The completed record with the latest trainingDate, or null if there is none.
        /// </summary>
        [IgnoreDataMember]
        public TrainingProgress LastCompletedProgress => CompletedProgress.LastOrDefault();

        // The activities completed on the day of the last completed one.
        [IgnoreDataMember]
        public IEnumerable<TrainingProgress> LastCompletedProgressItems
        {
            get
            {
                var last = LastCompletedProgress;
                // Compares the date part of each value in its own offset. For example, two
                // completions at 08:00 and 19:00 on the same calendar day are both returned, while
                // one on the day before is not.
                return last == null ? Enumerable.Empty<TrainingProgress>() : CompletedProgress.Where(p => p.trainingDate.Date == last.trainingDate.Date);
            }
        }

        /// <summary>
        /// The latest incomplete record by trainingDate, or null when Progress is unset or every
        /// record is complete.
        /// </summary>
        [IgnoreDataMember]
        public TrainingProgress LastIncompleteProgress => Progress == null
            ? null
            : Progress.Items.Where(p => !p.IsActivityComplete).OrderBy(p => p.trainingDate).LastOrDefault();

        public void OnUpdated()
        {
            // Progress records change in place without going through this object's setters, so the
            // dependent properties are raised here by hand after an update.
            NotifyPropertyChanged(nameof(ActivityProgress), nameof(IsComplete), nameof(progress), nameof(activityStatusImage), nameof(SortedActivities));
        }

        #endregion

        #region Goals

        // Number of goals set on the activity; each counts for an equal part of its progress.
        [IgnoreDataMember]
        public double goalCount => new[] { goalDist, goalLaps, goalVert, goalTime }.Count(g => g > 0);

        // The distance goal rounded to the tenth of a km or mile shown to the user, in metres.
        [IgnoreDataMember]
        public double goalDistAdjusted => Math.Round(MathHelper.ConvertDistance(goalDist), 1) / MathHelper.ConvertDistance(1);

        // kilometres
        [IgnoreDataMember]
        public double goalDistAdjustedConverted => goalDistAdjusted * 0.001;

        #endregion

        #region Display

        /// <summary>
        /// Looked up by id on each access; it is not stored.
        /// </summary>
        [IgnoreDataMember]
        public ActivityType activityType => ActivityTypeModel.GetActivityById(activityTypeId);

        [IgnoreDataMember]
        public string activitySymbol => ActivityType.GetSymbolById(activityTypeId);

        [IgnoreDataMember]
        public string image => ActivityType.GetActivityImageById(activityTypeId);

        // An activity done by following its web page (opened from the plan's schedule).
        [IgnoreDataMember]
        public bool IsVideo => activityTypeId == 50001;

        [IgnoreDataMember]
        public string levelTranslated
        {
            get
            {
                // A null or empty level comes back as is. Otherwise the level is used as a
                // resource key, and a missing key or a failed lookup falls back to the raw level.
                if (string.IsNullOrEmpty(level))
                    return level;
                try
                {
                    return ElbeRio.Properties.Resources.ResourceManager.GetString(level, ElbeRio.Properties.Resources.Culture) ?? level;
                }
                catch { }
                return level;
            }
        }

        // Done, running (the current plan) or not started, as ActivityStatusConverter shows it.
        [IgnoreDataMember]
        public string activityStatusImage
        {
            get
            {
                // An activity row has progress only for itself, so the plan with the same
                // productId in MyPlans decides the status. Without such a plan, this row's own
                // progress is used.
                var plan = CommonState.Account.Training.MyPlans.FirstOrDefault(p => p.productId == productId) ?? this;
                // Complete is checked before current, so a finished current plan still shows the
                // check.
                if (plan.progress >= 1)
                    return "check.png";
                // The current plan is matched by productId, so its activities also show the pause
                // image.
                if (CommonState.Account.Training.CurrentPlan != null && CommonState.Account.Training.CurrentPlan.productId == productId)
                    return "pause.png";
                return "play.png";
            }
        }

        // A free or owned plan is used without a season pass (the footer's Start, the list's PRO mark).
        [IgnoreDataMember]
        public new bool IsValidLicense => isFree || isOwned || base.IsValidLicense;

        /// <summary>
        /// Rounds days up to whole weeks: 10 days give 2, 14 give 2, 15 give 3 and 0 gives 0.
        /// </summary>
        [IgnoreDataMember]
        public int DurationWeeks => (int)Math.Ceiling(duration / 7);

        /// <summary>
        /// Counts this plan's rows in the loaded Items on every call; the count is zero when they
        /// are not loaded.
        /// </summary>
        [IgnoreDataMember]
        public int ActivityCount => Activities.Count();

        /// <summary>
        /// Sums goalDistAdjusted, so the total uses each activity's rounded distance in metres, not
        /// the raw goalDist.
        /// </summary>
        [IgnoreDataMember]
        public double TotalDistanceGoal => Activities.Sum(a => a.goalDistAdjusted);

        /// <summary>
        /// Sums the raw vertical goals in metres without rounding.
        /// </summary>
        [IgnoreDataMember]
        public double TotalVerticalGoal => Activities.Sum(a => a.goalVert);

        #endregion
    }
}
