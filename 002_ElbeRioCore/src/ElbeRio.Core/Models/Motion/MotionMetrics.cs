/*
 * Keeps walking and running time and step counts, and derives figures from them on each read:
 * active time, total steps, steps per minute, distance, goal progress, calories and hydration. The
 * time and step setters name their dependent figures in SetValue. The derived values keep no state
 * of their own; they call MotionModel, MathHelper and CommonState for formulas, the step goal and
 * the user's weight.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace BelroVik
{



    public class MotionMetrics : ViewModel
    {
        private MotionModel _model;

        public MotionMetrics(MotionModel model)
        {
            _model = model;
            // Both first-time fields start as the time elapsed since local midnight, so at 08:30
            // they hold 8 h 30 min.
            _firstRunTime = (DateTimeOffset.Now - DateTimeOffset.Now.Date);
            _firstWalkTime = (DateTimeOffset.Now - DateTimeOffset.Now.Date);
        }

        public uint _firstWalkingSteps;
        public uint _firstRunningSteps;
        public TimeSpan _firstWalkTime;
        public TimeSpan _firstRunTime;


        private TimeSpan _runTime;
        public TimeSpan RunTime
        {
            get { return _runTime; }
            set
            {
                var newValue = value;
                // A negative span is clamped to zero, so a difference that comes out negative is
                // stored as 00:00:00.
                if (newValue < TimeSpan.FromSeconds(0))
                {
                    newValue = TimeSpan.FromSeconds(0);
                }
                SetValue(ref _runTime, newValue, nameof(RunTime), nameof(ActiveTime), nameof(Calories), nameof(Hydration));
            }
        }

        private TimeSpan _walkTime;
        public TimeSpan WalkTime
        {
            get { return _walkTime; }
            set
            {
                var newValue = value;
                if (newValue < TimeSpan.FromSeconds(0))
                {
                    newValue = TimeSpan.FromSeconds(0);
                }
                SetValue(ref _walkTime, newValue, nameof(WalkTime), nameof(ActiveTime), nameof(Calories), nameof(Hydration));
            }
        }

        private TimeSpan _activeTime;
        public TimeSpan ActiveTime
        {
            get { return WalkTime + RunTime; }
        }

        private double _walkingSteps;
        public double WalkingSteps
        {
            get { return _walkingSteps; }
            // Steps, Progress, StepsPerMinute and Distance are all computed from the two step
            // counts, so both step setters name them.
            set { SetValue(ref _walkingSteps, value, nameof(WalkingSteps), nameof(Steps), nameof(Progress), nameof(StepsPerMinute), nameof(Distance)); }
        }

        private double _runningSteps;
        public double RunningSteps
        {
            get { return _runningSteps; }
            set { SetValue(ref _runningSteps, value, nameof(RunningSteps), nameof(Steps), nameof(Progress), nameof(StepsPerMinute), nameof(Distance)); }
        }

        public double Steps
        {
            get { return RunningSteps + WalkingSteps; }
        }

        private bool _isStepGoal;
        public bool IsStepGoal
        {
            get { return _isStepGoal; }
            set { SetValue(ref _isStepGoal, value, nameof(IsStepGoal)); }
        }



        public double StepsPerMinute
        {
            get
            {
                // With zero active time it returns 0 instead of dividing. For example, 1,200 steps
                // over 10 minutes give 120.
                if (ActiveTime.TotalMinutes > 0)
                {
                    return Steps / ActiveTime.TotalMinutes;
                }
                else
                {
                    return 0;
                }
            }
        }

        public double Distance
        {
            get
            {
                return MotionModel.GetDistance(WalkingSteps, RunningSteps);
            }
        }

        public int StepGoal
        {
            get
            {

                // Looked up on every access from the achievements store, for the current activity.
                return CommonState.Achievements.GetStepGoal(CommonState.LocationData.CurrentActivity);

            }
        }

        public double Progress
        {
            get
            {
                double goal = StepGoal;

                // Gives a fraction of the goal rather than a percentage: 5,000 steps against a
                // goal of 10,000 give 0.5, and a goal of 0 gives 0.
                if (goal != 0)
                {
                    return Steps / goal;
                }
                else
                {
                    return 0;
                }
            }
        }


        public double Calories
        {
            get
            {
                return MotionModel.GetCalories(RunTime, WalkTime);
            }
        }


        public double Hydration
        {
            get
            {
                // Uses the total active time, the profile weight and the MET of activity type
                // 1101. It throws if the user profile is missing.
                return MathHelper.CalculateDehydration(RunTime + WalkTime, CommonState.Account.UserProfile.weight, ActivityTypeModel.GetActivityById(1101).MET, false);
            }
        }


        private ObservableCollection<StepItem> _items;
        public ObservableCollection<StepItem> Items
        {
            get { return _items; }
            set { SetValue(ref _items, value, nameof(Items)); }
        }

        public async Task<System.Collections.Generic.IEnumerable<StepItem>> LoadDailyHistoryAsync(DateTimeOffset startDate)
        {
            return null;
        }
    }
}
