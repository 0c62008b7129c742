/*
 * Holds a fixed in-code catalogue of activity types and leaderboard groups and offers it two ways.
 * Static lookups always search the private _catalogue list, while per-instance observable
 * collections are seeded from the same lists and can be bound or replaced. Once Items is replaced
 * the two can disagree, because GetActivityNameById and GetDefaultActivityPace search Items.
 * TrackingItems, InputActivities and GPSActivities are rebuilt from Items on each read.
 * InputActivities keeps the step counter ids 1100 and 1101, which GPSActivities drops.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BelroVik
{
    // The activity catalogue: every activity type the app tracks or plans, and the leaderboard groups.
    public class ActivityTypeModel : ViewModel
    {
        // How laps and summaries of an activity are counted (ActivityType.calcMethod).
        public enum ActivitySummaryCalculationMethodType
        {
            /// <summary>
            /// Create stores these as ints in calcMethod, and 0 also means Vertical in
            /// ActivityCalcMethod, so the numbers must stay as they are.
            /// </summary>
            VERTICAL = 0,
            DISTANCE = 1,
            TIME = 2
        }

        // The ids the app names (Activity{id} texts, ActivityTypesEnum, MotionModel): 1 ski, 1000 run, 1001 bike, 1007 walk,
        // 1100/1101 step counter run/walk, and the plan-only ActivityName ids.
        static readonly List<ActivityType> _catalogue = new List<ActivityType>
        {
            Create(1, "Skiing", ActivitySummaryCalculationMethodType.VERTICAL, true, 0, 5.3, 15),
            Create(1000, "Running", ActivitySummaryCalculationMethodType.DISTANCE, true, 1000, 9.8, 4),
            Create(1001, "Cycling", ActivitySummaryCalculationMethodType.DISTANCE, true, 5000, 7.5, 8),
            Create(1007, "Walking", ActivitySummaryCalculationMethodType.DISTANCE, true, 1000, 3.5, 1.5),
            Create(1100, "Running Steps", ActivitySummaryCalculationMethodType.DISTANCE, true, 1000, 9.8, 3),
            Create(1101, "Walking Steps", ActivitySummaryCalculationMethodType.DISTANCE, true, 1000, 3.5, 1.5),
            Create((int)ActivityName.Rest, "Rest", ActivitySummaryCalculationMethodType.TIME, false, 0, 1.0, 1.5),
            Create((int)ActivityName.Custom, "Custom", ActivitySummaryCalculationMethodType.TIME, false, 0, 4.0, 1.5)
        };

        /// <summary>
        /// Each group's activityTypeId points at a catalogue entry (1, 1000, 1001 or 1007); the
        /// step counter and plan-only activities have no group.
        /// </summary>
        static readonly List<ActivityGroup> _groups = new List<ActivityGroup>
        {
            new ActivityGroup { id = 1, activityGroupId = 1, activityTypeId = 1, groupName = "Skiing", activityName = "Skiing" },
            new ActivityGroup { id = 2, activityGroupId = 2, activityTypeId = 1000, groupName = "Running", activityName = "Running" },
            new ActivityGroup { id = 3, activityGroupId = 3, activityTypeId = 1001, groupName = "Cycling", activityName = "Cycling" },
            new ActivityGroup { id = 4, activityGroupId = 4, activityTypeId = 1007, groupName = "Walking", activityName = "Walking" }
        };

        /// <summary>
        /// These id lists are public, static and mutable, so a change made anywhere affects every
        /// instance; GPSActivities reads ExcludeInputActivities on each call.
        /// </summary>
        public static List<int> AccelerometerActivitiesTypes = new List<int> { 1 };
        public static List<int> CyclingActivitiesTypes = new List<int> { 1001 };
        public static List<int> SplitActivitiesTypes = new List<int> { 1000, 1001, 1007 };
        public static List<int> IntervalActivitiesTypes = new List<int> { 1000, 1001, 1007 };
        // Tracked by the step counter or entered by hand, never by GPS.
        public static List<int> ExcludeInputActivities = new List<int> { 1100, 1101 };

        /// <summary>
        /// Sets id and activityTypeId to the same value; every lookup here matches on
        /// activityTypeId. Create(1000, "Running", DISTANCE, true, 1000, 9.8, 4) gives both ids
        /// 1000, calcMethod 1, lapDistance 1000, MET 9.8 and speed 4.
        /// </summary>
        static ActivityType Create(int id, string name, ActivitySummaryCalculationMethodType calcMethod, bool isTracking, double lapDistance, double met, double speed)
        {
            return new ActivityType
            {
                id = id,
                activityTypeId = id,
                activityName = name,
                calcMethod = (int)calcMethod,
                isTracking = isTracking,
                lapDistance = lapDistance,
                MET = met,
                speed = speed
            };
        }

        /// <summary>
        /// Each instance gets its own collection, but it holds the same ActivityType objects as
        /// _catalogue, so editing an item here also changes what the static lookups return.
        /// </summary>
        ObservableCollection<ActivityType> _items = new ObservableCollection<ActivityType>(_catalogue);
        public ObservableCollection<ActivityType> Items
        {
            get { return _items; }
            // Also passes the derived names, since those properties are computed from Items and
            // have no fields of their own.
            set { SetValue(ref _items, value, nameof(Items), nameof(TrackingItems), nameof(InputActivities), nameof(GPSActivities)); }
        }

        ObservableCollection<ActivityGroup> _activityGroups = new ObservableCollection<ActivityGroup>(_groups);
        public ObservableCollection<ActivityGroup> Groups
        {
            get { return _activityGroups; }
            set { SetValue(ref _activityGroups, value, nameof(Groups)); }
        }

        // Activities that record laps.
        public ObservableCollection<ActivityType> TrackingItems => new ObservableCollection<ActivityType>(Items.Where(a => a.isTracking));

        // Activities that can be entered by hand (EditActivityPage).
        public ObservableCollection<ActivityType> InputActivities => TrackingItems;

        // Activities that can be tracked by GPS (ActivitySelectorPage).
        public IEnumerable<ActivityType> GPSActivities => Items.Where(a => a.isTracking && !ExcludeInputActivities.Contains(a.activityTypeId));

        /// <summary>
        /// Searches _catalogue, not Items, and gives null for an unknown id: 1001 gives Cycling,
        /// while 2 (Snowboard in ActivityTypesEnum) gives null.
        /// </summary>
        public static ActivityType GetActivityById(int id)
        {
            return _catalogue.FirstOrDefault(a => a.activityTypeId == id);
        }

        public static ActivityType GetDefaultActivity()
        {
            // Returns the first catalogue entry, Skiing (1), so reordering the list changes the
            // default.
            return _catalogue[0];
        }

        // "1000,1007" (LapDailySummary.activityTypes) to the activities it names.
        public static List<ActivityType> ParseActivityTypes(string s)
        {
            // Never null: null or empty input gives an empty list.
            var activities = new List<ActivityType>();
            if (!string.IsNullOrEmpty(s))
            {
                foreach (var part in s.Split(','))
                {
                    int id;
                    // Each part is trimmed. Non-numbers and unknown ids are skipped without error,
                    // while order and duplicates are kept: "1000, x,2,1000" gives Running,
                    // Running.
                    var activity = int.TryParse(part.Trim(), out id) ? GetActivityById(id) : null;
                    if (activity != null)
                        activities.Add(activity);
                }
            }
            return activities;
        }

        public string GetActivityNameById(int id)
        {
            var activity = Items.FirstOrDefault(a => a.activityTypeId == id);
            // Searches Items and gives null when no item has that id.
            return activity != null ? activity.activityNameTranslated : null;
        }

        public double GetDefaultActivityPace(int activityTypeId, PaceTypes paceType)
        {
            var activity = Items.FirstOrDefault(a => a.activityTypeId == activityTypeId);
            return activity != null ? activity.GetActivityPace(paceType) : 0;
        }
    }
}
