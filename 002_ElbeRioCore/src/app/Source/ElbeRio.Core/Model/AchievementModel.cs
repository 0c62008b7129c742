/*
 * Exposes the user's goals for distance, vertical, runs, steps, time, calories and weight as
 * bindable properties, along with progress figures and a top-ten leaderboard query for a resort.
 * Global goals live in CommonState.Settings. The Get/Set pairs that take an ActivityType keep a
 * per-activity copy in ApplicationSettings.AppSettings, keyed by goal name plus activity id; they
 * fall back to the global goal when no copy exists and write the global goal when the activity is
 * null. The Current* properties route through those pairs using
 * CommonState.LocationData.CurrentActivity. Distance and vertical are stored at a thousand times
 * their displayed value and time in seconds, and each property setter raises change notifications
 * by name so bound views refresh.
 */
using System;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using System.Linq;

namespace BelroVik
{
    /// <summary>
    /// MODEL:
    /// Handling all data for current achievements
    /// </summary>
    public sealed class AchievementModel : ViewModel
    {
        private DataLoader CacheDataLoader { get; set; }

        public AchievementModel()
        {
            CacheDataLoader = new DataLoader(true);
        }

        /// <summary>
        /// Queries the leaderboard table for one resort, sorted ascending by rankByVertical so rank
        /// 1 comes first, and keeps the first 10 rows. Any exception is swallowed and the method
        /// returns null, so callers must check for null before binding the result.
        /// </summary>
        public async Task<MobileServiceCollection<Leaderboard, Leaderboard>> LoadLeadersByResort(int resortId)
        {
            try
            {
                return await CommonState._leaderboardTable.Where(r => r.resortId == resortId).OrderBy(l => l.rankByVertical).Take(10).ToCollectionAsync();
            }
            catch
            {
            }

            return null;

        }




        /// <summary>
        /// Distance goal as shown to the user: the stored DistanceGoal divided by 1000. Setting 5
        /// stores 5000. Both this property and GoalDistance are re-announced because they read the
        /// same setting.
        /// </summary>
        public double GoalDistanceConverted
        {
            get { return CommonState.Settings.DistanceGoal/1000; }
            set
            {
                CommonState.Settings.DistanceGoal = value * 1000;
                OnPropertyChanged("GoalDistanceConverted");
                OnPropertyChanged("GoalDistance");
            }
        }

        public double CurrentDistanceGoal
        {
            get { return GetDistanceGoal(CommonState.LocationData.CurrentActivity); }
            set { 
                SetDistanceGoal(CommonState.LocationData.CurrentActivity, value);
                OnPropertyChanged("CurrentDistanceGoal");
            }
        }


        /// <summary>
        /// With an activity, reads that activity's setting and uses the global DistanceGoal as its
        /// default, so an activity that never had its own goal shows the global one. A null
        /// activity reads the global goal directly. Either way the result is divided by 1000 for
        /// display.
        /// </summary>
        public double GetDistanceGoal(ActivityType activity)
        {
            if (activity != null)
            {
                var key = "DistanceGoal" + activity.activityTypeId;
                return ApplicationSettings.AppSettings.GetValueOrDefault(key, CommonState.Settings.DistanceGoal) / 1000;
            }
            return CommonState.Settings.DistanceGoal / 1000;

        }

        /// <summary>
        /// Expects display units and stores val times 1000, so 2.5 becomes 2500. A non-null
        /// activity writes only its own setting and leaves the global goal untouched, yet the
        /// global-goal notifications are raised in both branches.
        /// </summary>
        public void SetDistanceGoal(ActivityType activity, double val)
        {
            if (activity != null)
            {
                var key = "DistanceGoal" + activity.activityTypeId;
                ApplicationSettings.AppSettings.AddOrUpdateValue(key, val*1000);
            }
            else
            {
                CommonState.Settings.DistanceGoal = val*1000;
            }

            OnPropertyChanged("GoalDistanceConverted");
            OnPropertyChanged("GoalDistance");

        }



        public double GoalDistance
        {
            get { return CommonState.Settings.DistanceGoal; }
        }


        public double GoalCalories
        {
            get { return CommonState.Settings.CaloriesGoal; }
            set
            {
                CommonState.Settings.CaloriesGoal = value;
                OnPropertyChanged("GoalCalories");
            }
        }

        public int GoalRuns
        {
            get { return CommonState.Settings.RunGoal; }
            set
            {
                CommonState.Settings.RunGoal = value;
                OnPropertyChanged("GoalRuns");
            }
        }


        /// <summary>
        /// Exposed as double for binding, but the int cast truncates toward zero, so setting 2.9
        /// stores 2 runs.
        /// </summary>
        public double CurrentRunGoal
        {
            get { return GetRunGoal(CommonState.LocationData.CurrentActivity); }
            set {
                SetRunGoal(CommonState.LocationData.CurrentActivity, (int)value);
                OnPropertyChanged("CurrentRunGoal");
            }
        }

        public int GetRunGoal(ActivityType activity)
        {
            if (activity != null)
            {
                var key = "RunGoal" + activity.activityTypeId;
                return ApplicationSettings.AppSettings.GetValueOrDefault(key, CommonState.Settings.RunGoal);
            }
            return CommonState.Settings.RunGoal;
        }


        /// <summary>
        /// Only GoalRuns is announced here; the CurrentRunGoal notification comes from the property
        /// setter, so a direct call does not refresh bindings to CurrentRunGoal.
        /// </summary>
        public void SetRunGoal(ActivityType activity, int val)
        {
            if (activity != null)
            {
                var key = "RunGoal" + activity.activityTypeId;
                ApplicationSettings.AppSettings.AddOrUpdateValue(key, val);
            }
            else
            {
                CommonState.Settings.RunGoal = val;
            }
            OnPropertyChanged("GoalRuns");
        }


        public int GoalSteps
        {
            get { return CommonState.Settings.StepGoal; }
            set
            {
                CommonState.Settings.StepGoal = value;
                OnPropertyChanged("GoalSteps");
            }
        }

        public int CurrentStepGoal
        {
            get { return GetStepGoal(CommonState.LocationData.CurrentActivity); }
            set
            {
                SetStepGoal(CommonState.LocationData.CurrentActivity, value);
                OnPropertyChanged("CurrentStepGoal");
            }
        }

        /// <summary>
        /// Unlike the other goals, the per-activity key is the fixed string "StepGoal" with no
        /// activity id. Every non-null activity therefore reads and writes one shared stored value,
        /// which defaults to the global StepGoal.
        /// </summary>
        public int GetStepGoal(ActivityType activity)
        {
            if (activity != null)
            {
                var key = "StepGoal";
                return ApplicationSettings.AppSettings.GetValueOrDefault(key, CommonState.Settings.StepGoal);
            }
            return CommonState.Settings.StepGoal;
        }

        public void SetStepGoal(ActivityType activity, int val)
        {
            if (activity != null)
            {
                var key = "StepGoal";
                ApplicationSettings.AppSettings.AddOrUpdateValue(key, val);
            }
            else
            {
                CommonState.Settings.StepGoal = val;
            }
            OnPropertyChanged("GoalSteps");
            OnPropertyChanged("CurrentStepGoal");
        }

        /// <summary>
        /// Time goal in minutes for display, while TimeGoal itself holds whole seconds. A stored
        /// 5400 reads as 90. Setting 1.5 stores 90 seconds, and the int cast drops any fraction of
        /// a second.
        /// </summary>
        public double GoalTimeConverted
        {
            get { return ((double) CommonState.Settings.TimeGoal/60); }
            set
            {
                CommonState.Settings.TimeGoal = (int)(value * 60);
                OnPropertyChanged("GoalTime");
                OnPropertyChanged("GoalTimeConverted");            
            }
        }

        public TimeSpan CurrentTimeGoal
        {
            get { return GetTimeGoal(CommonState.LocationData.CurrentActivity); }
            set { 
                SetTimeGoal(CommonState.LocationData.CurrentActivity, value);
                OnPropertyChanged("CurrentTimeGoal");
            }
        }

        /// <summary>
        /// Per-activity time goals are stored as a double count of seconds, with the global
        /// TimeGoal cast to double as the default. The result is wrapped in a TimeSpan, so 5400
        /// seconds gives 1 h 30 min.
        /// </summary>
        public TimeSpan GetTimeGoal(ActivityType activity)
        {
            if (activity != null)
            {
                var key = "TimeGoal" + activity.activityTypeId;
                return TimeSpan.FromSeconds(ApplicationSettings.AppSettings.GetValueOrDefault(key, (double)CommonState.Settings.TimeGoal));
            }
            return TimeSpan.FromSeconds(CommonState.Settings.TimeGoal);

        }

        /// <summary>
        /// A null val writes nothing in either branch, but the time notifications are still raised.
        /// The global branch truncates to whole seconds, while the per-activity branch keeps
        /// fractional seconds.
        /// </summary>
        public void SetTimeGoal(ActivityType activity, TimeSpan? val)
        {
            if (activity != null)
            {
                var key = "TimeGoal" + activity.activityTypeId;
                if (val.HasValue && val.HasValue)
                    ApplicationSettings.AppSettings.AddOrUpdateValue(key, val.Value.TotalSeconds);
            }
            else
            {
                if (val.HasValue && val.HasValue)
                    CommonState.Settings.TimeGoal = (int)val.Value.TotalSeconds;
            }
            OnPropertyChanged("GoalTime");
            OnPropertyChanged("GoalTimeConverted");

        }



        public double GoalTime
        {
            get { return CommonState.Settings.TimeGoal; }
            
        }


        /// <summary>
        /// Lets callers make views bound to these names re-read their values without changing any
        /// goal.
        /// </summary>
        public void UpdateDisplay()
        {
            OnPropertyChanged("GoalVertical");
            OnPropertyChanged("TopVerticalWinter");
        }

        /// <summary>
        /// Uses the same thousand-fold scaling as distance: setting 3 stores a VerticalGoal of
        /// 3000.
        /// </summary>
        public double GoalVerticalConverted
        {
            get { return CommonState.Settings.VerticalGoal/1000; }
            set
            {
                CommonState.Settings.VerticalGoal = value*1000;
                OnPropertyChanged("GoalVertical");
                OnPropertyChanged("GoalVerticalConverted");
            }
        }


        public double GoalVertical
        {
            get { return CommonState.Settings.VerticalGoal; }
        }

        public double CurrentVerticalGoal
        {
            get { return GetVerticalGoal(CommonState.LocationData.CurrentActivity); }
            set { 
                SetVerticalGoal(CommonState.LocationData.CurrentActivity, value);
                OnPropertyChanged("CurrentVerticalGoal");
            }
        }

        /// <summary>
        /// Mirrors GetDistanceGoal: reads the per-activity value with the global VerticalGoal as
        /// default, and both paths divide by 1000.
        /// </summary>
        public double GetVerticalGoal(ActivityType activity)
        {
            if (activity != null)
            {
                var key = "VerticalGoal" + activity.activityTypeId;
                return ApplicationSettings.AppSettings.GetValueOrDefault(key, CommonState.Settings.VerticalGoal) / 1000;
            }
            return CommonState.Settings.VerticalGoal/1000;

        }

        /// <summary>
        /// Takes display units and multiplies by 1000 before storing. The CurrentVerticalGoal
        /// notification is left to the property setter.
        /// </summary>
        public void SetVerticalGoal(ActivityType activity, double val)
        {
            if (activity != null)
            {
                var key = "VerticalGoal" + activity.activityTypeId;
                ApplicationSettings.AppSettings.AddOrUpdateValue(key, val*1000);
            }
            else
            {
                CommonState.Settings.VerticalGoal = val*1000;
            }

            OnPropertyChanged("GoalVerticalConverted");
            OnPropertyChanged("GoalVertical");
        }




        
        /// <summary>
        /// Both bounds switch on CommonState.IsImperial. Neither raises a notification itself, so
        /// bound views only see a unit change when they re-read them.
        /// </summary>
        public double MaxVertical {
            get
            {
                if (CommonState.IsImperial)
                    return 90000;
                return 30000;//30,000 meters
            }
        }

        public double MinVertical
        {
            get
            {
                if (CommonState.IsImperial)
                    return 5000;
                return 1000; //1,000 meters
            }
        }


        /// <summary>
        /// Measures against the global GoalRuns, not the per-activity goal, and counts each
        /// LapDetails entry as one run. A goal of 10 with 7 laps returns 3, and 12 laps returns 0
        /// rather than a negative number. A null lap list counts as zero laps.
        /// </summary>
        public int RunsToGo {
            get
            {
                var laps = CommonState.Account.LapSummary.LapDetails;
                var runBal = GoalRuns - (laps != null ? laps.Count : 0);
                if(runBal>0)
                    return runBal;
                return 0;
            }
        }


        /// <summary>
        /// Works in stored units against the global GoalVertical. A null summary leaves the whole
        /// goal outstanding. A goal of 3000 with 3200 done today returns 0.
        /// </summary>
        public double VerticalToGo
        {
            get
            {
                var summary = CommonState.Account.LapSummary;
                var vertBal = GoalVertical - (summary != null ? summary.TodayMetrics.Vertical : 0);
                if (vertBal > 0)
                    return vertBal;
                return 0;
            }
        }



        /// <summary>
        /// Built only when a vertical goal is set, otherwise empty. The vertical passes through
        /// MathHelper.ConvertMeters and prints with no decimals, followed by the unit text, the
        /// word Runs and the run goal.
        /// </summary>
        public string GoalSummaryFormatted
        {
            get
            {
                if (GoalVertical > 0)
                    return string.Format("{0:F0} {1} Runs {2}",
                        MathHelper.ConvertMeters(GoalVertical), 
                        MathHelper.GetMetersUnits(), 
                        GoalRuns
                        );


                return "";
            }
        }

        /// <summary>
        /// True when any lap carries its run-goal flag. A missing summary, a null lap list or an
        /// empty one all give false.
        /// </summary>
        public bool IsTodayRunGoalAchieved
        {
            get
            {
                if (CommonState.Account.LapSummary == null)
                    return false;

                var laps = CommonState.Account.LapSummary.LapDetails;
                if (laps != null && laps.Count > 0)
                {
                    return laps.Any(r => r.IsTodayRunGoalAchieved);
                }
                return false;
            }
        }

        public bool IsTodayVertGoalAchieved
        {
            get
            {
                if (CommonState.Account.LapSummary == null)
                    return false;

                var laps = CommonState.Account.LapSummary.LapDetails;
                if (laps != null && laps.Count > 0)
                {
                    return laps.Any(r => r.IsTodayVertGoalAchieved);
                }
                return false;
            }
        }

        /// <summary>
        /// True if any lap reports either today's run goal or today's vertical goal as achieved.
        /// </summary>
        public bool IsAnyAchievements
        {
            get { return IsTodayRunGoalAchieved || IsTodayVertGoalAchieved; }
        }



        public double GoalWeight
        {
            get { return CommonState.Settings.WeightGoal; }
        }


        /// <summary>
        /// Weight has no per-activity copy and always reads and writes the global WeightGoal.
        /// Setting it announces GoalWeight through SetWeightGoal, then this property and its
        /// converted form.
        /// </summary>
        public double CurrentWeightGoal
        {
            get { return GetWeightGoal(); }
            set {
                SetWeightGoal(value);
                NotifyPropertyChanged("CurrentWeightGoal", "CurrentWeightGoalConverted");
            }
        }

        /// <summary>
        /// Converted for display by MathHelper.ConvertWeight. It has no setter and refreshes only
        /// through the CurrentWeightGoal notification.
        /// </summary>
        public double CurrentWeightGoalConverted
        {
            get { return MathHelper.ConvertWeight(CurrentWeightGoal); }
        }

        public double GetWeightGoal()
        {
            return CommonState.Settings.WeightGoal;
        }

        public void SetWeightGoal(double val)
        {
            CommonState.Settings.WeightGoal = val;
            OnPropertyChanged("GoalWeight");
        }
    }
}
