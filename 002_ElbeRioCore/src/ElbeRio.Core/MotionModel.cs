/*
 * Turns step-provider readings into today's step, distance and time figures held in the Today
 * metrics object. Readings come either from the provider's StepReadingChanged event or from the
 * timer started by StartPolling, and both routes end in UpdateTodayData. GetTodayHistoryAsync
 * loads the hourly history and stores its first entry as the baseline that later readings are
 * subtracted from. For Today to count from that entry, it has to run before readings are applied.
 * Static helpers convert run and walk times to calories and step counts to distance.
 */
using System;
using System.Threading.Tasks;

namespace BelroVik
{
    public class MotionModel : ViewModel
    {
        IStepProvider _stepProvider;

        TimerHelper _pollTimer;

        DataLoader CacheDataLoader { get; set; }

        public ActivityType CASUAL_RUNNING { get; set; }
        public ActivityType CASUAL_WALKING { get; set; }

        /// <summary>
        /// Static, so it holds the availability of the provider passed to the most recently built
        /// instance.
        /// </summary>
        public static bool IsSupported { get; set; }
        public static bool IsSupportedChecked { get; set; }

        bool _usingSimulator = false;

        bool _isActivated = true;
        public bool IsActivated
        {
            get
            {
                return _isActivated;
            }
            set
            {
                SetValue(ref _isActivated, value);
            }
        }

        bool _isDataLoaded = false;
        public bool IsDataLoaded
        {
            get
            {
                return _isDataLoaded;
            }
            set
            {
                SetValue(ref _isDataLoaded, value);
            }
        }

        MotionMetrics _today;
        public MotionMetrics Today
        {
            get
            {
                return _today;
            }
            set
            {
                SetValue(ref _today, value);
            }
        }

        MotionMetrics _week;
        public MotionMetrics Week
        {
            get
            {
                return _week;
            }
            set
            {
                SetValue(ref _week, value);
            }
        }

        MotionMetrics _month;
        public MotionMetrics Month
        {
            get
            {
                return _month;
            }
            set
            {
                SetValue(ref _month, value);
            }
        }

        public MotionModel(IStepProvider stepProvider)
        {
            CacheDataLoader = new DataLoader(true);

            _stepProvider = stepProvider;
            IsSupported = _stepProvider.IsAvailable;

            // This subscription lets the provider push new readings between timer polls.
            _stepProvider.StepReadingChanged += _stepProvider_StepReadingChanged;

            Today = new MotionMetrics(this);
            Week = new MotionMetrics(this);
            Month = new MotionMetrics(this);

            OnPropertyChanged("StepGoal");
            OnPropertyChanged("ProgressToday");
        }

        public async Task Init()
        {
            
        }

        /// <summary>
        /// Adds run and walk calories, each from the MET of its activity type (looked up by id) and
        /// the profile weight. A loaded user profile is required.
        /// </summary>
        public static double GetCalories(TimeSpan runTime, TimeSpan walkTime)
        {
            ActivityType aRun = ActivityTypeModel.GetActivityById(1100);
            ActivityType aWalk = ActivityTypeModel.GetActivityById(1101);

            return MathHelper.CalculateCalories(aRun.MET, CommonState.Account.UserProfile.weight, runTime.TotalSeconds) + MathHelper.CalculateCalories(aWalk.MET, CommonState.Account.UserProfile.weight, walkTime.TotalSeconds);
        }

        /// <summary>
        /// Multiplies each count by its stride, using the settings stride when it is above zero and
        /// the profile stride otherwise. For example, 1000 walking steps at 0.7 plus 200 running
        /// steps with no set run stride and a profile stride of 1.1 gives 700 + 220 = 920.
        /// </summary>
        public static Double GetDistance(Double walkingSteps, Double runningSteps)
        {
            Double sw = CommonState.Settings.StrideWalk;
            Double sr = CommonState.Settings.StrideRun;

            return walkingSteps * (sw > 0 ? sw : CommonState.Account.UserProfile.StrideWalking) + runningSteps * (sr > 0 ?  sr : CommonState.Account.UserProfile.StrideRunning);
        }

        /// <summary>
        /// The timer is created here, so StopPolling needs this to have run first. Each tick, at an
        /// interval of 5000, reapplies the provider's latest reading.
        /// </summary>
        public void StartPolling()
        {
            _pollTimer = new TimerHelper();
            _pollTimer.Elapsed += _pollTimer_Tick;
            _pollTimer.Interval = 5000;
            _pollTimer.Start();
        }

        public void StopPolling()
        {
            _pollTimer.Stop();
        }

        async void _pollTimer_Tick(object sender, EventArgs e)
        {
            await LoadAsync();
        }

        public async Task LoadAsync()
        {
            if(_stepProvider != null)
            {
                UpdateTodayData(_stepProvider.LastReading);
            }
        }

        void _stepProvider_StepReadingChanged(StepItem reading)
        {
            UpdateTodayData(reading);
        }

        public StepItem LastReading
        {
            get
            {
                return _stepProvider.LastReading;
            }
        }

        /// <summary>
        /// Subtracts the baseline counts captured by GetTodayHistoryAsync, so Today shows steps
        /// since the first history entry. A null reading changes nothing.
        /// </summary>
        private void UpdateTodayData(StepItem reading)
        {
            if (reading != null)
            {
                ActivityType aWalk = ActivityTypeModel.GetActivityById(1101);

                Today.WalkingSteps = reading.WalkingStepCount - Today._firstWalkingSteps;
                Today.RunningSteps = reading.RunningStepCount - Today._firstRunningSteps;

                // Estimates walk time as Today's distance divided by the walking activity's speed:
                // 800 at a speed of 1.6 gives 500 seconds.
                Today.WalkTime = TimeSpan.FromSeconds(Today.Distance / aWalk.speed);

                // IsStepGoal is only ever set to true here, so once the goal is reached it stays
                // set.
                if (CommonState.Settings.StepGoal <= Today.Steps)
                {
                    Today.IsStepGoal = true;
                }

                IsDataLoaded = true;
                OnPropertyChanged("Today");
            }
        }

        public async Task GetTodayHistoryAsync()
        {
            try
            {
                if (_stepProvider != null)
                { 
                    var now = DateTimeOffset.Now;

                    var history = await _stepProvider.GetTodayHourlyHistoryAsync();

                    if (history != null && history.Count > 0)
                    {
                        // The uint casts drop any fractional part of the baseline counts.
                        Today._firstWalkingSteps = (uint)history[0].WalkingStepCount;
                        Today._firstRunningSteps = (uint)history[0].RunningStepCount;
                        Today._firstRunTime = history[0].RunTime;
                        Today._firstWalkTime = history[0].WalkTime;

                        // Replaces Today's item list with the whole history rather than appending
                        // to it.
                        Today.Items = new System.Collections.ObjectModel.ObservableCollection<StepItem>(history);

                        IsDataLoaded = true;
                        OnPropertyChanged("Today");
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }
    }
}
