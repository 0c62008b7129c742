/*
 * Tracks the live figures of one workout for binding: elapsed time, speed, distance, climb,
 * calories, hydration, and air time and turns from the accelerometer. Some setters recompute
 * dependent values at once: EndTime refreshes Hydration, and Speed refreshes MaxSpeed and Cadence.
 * Calculate, UpdateAverageSpeed, UpdateAirtime and UpdateTurns read samples from shared
 * CommonState collections and write results back through the setters, and Calculate ends by
 * recomputing Calories. Every one of these queries filters on StartTime. An unset start is
 * MinValue, which makes Duration zero and lets the queries take every stored sample.
 */
using System;
using System.Linq;

namespace BelroVik
{
    public class MetricsModel : ViewModel
    {
        /// <summary>
        /// MinValue marks a workout that has not started, and both Duration and CalculateCalories
        /// test for it.
        /// </summary>
        DateTimeOffset _startTime = DateTimeOffset.MinValue;
        public DateTimeOffset StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                SetValue(ref _startTime, value, "StartTime", "Calories");
            }
        }

        DateTimeOffset _endTime = DateTimeOffset.MinValue;
        public DateTimeOffset EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                // Hydration is recomputed from the new Duration only when an activity is set. It
                // uses the profile weight, or 75 when no profile is loaded. Without an activity,
                // Hydration keeps its last value.
                SetValue(ref _endTime, value, "EndTime", "Calories", "Hydration", "PaceTime");

                if (CommonState.LocationData.CurrentActivity != null)
                {
                    Hydration = MathHelper.CalculateDehydration(Duration, CommonState.Account.UserProfile != null ? CommonState.Account.UserProfile.weight : 75, CommonState.LocationData.CurrentActivity.MET, false);
                }
            }
        }

        /// <summary>
        /// Measures from StartTime to EndTime, or to the current clock while EndTime is unset. For
        /// example, a start of 10:00 with no end, read at 10:45, gives 45 minutes; no start gives
        /// zero.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                if (StartTime == DateTimeOffset.MinValue)
                {
                    return TimeSpan.FromSeconds(0);
                }

                var endTime = DateTimeOffset.MinValue;

                if (EndTime == DateTimeOffset.MinValue)
                {
                    endTime = DateTimeOffset.Now;
                }
                else
                {
                    endTime = EndTime;
                }

                return endTime - StartTime;
            }
        }

        double _altitude = 0;
        public double Altitude
        {
            get
            {
                return _altitude;
            }
            set
            {
                SetValue(ref _altitude, value);
            }
        }

        double _currentSpeed;
        public double Speed
        {
            get
            {
                return _currentSpeed;
            }
            set
            {
                SetValue(ref _currentSpeed, value, "Speed", "MaxSpeed", "AverageSpeed", "Cadence");

                // MaxSpeed only rises, and only for speeds below three times the activity's speed.
                // With an activity speed of 5, a reading of 16 is ignored while 14 can become the
                // new maximum. Without an activity it never updates.
                if (_currentSpeed > MaxSpeed && CommonState.LocationData.CurrentActivity != null && _currentSpeed < CommonState.LocationData.CurrentActivity.speed * 3)
                {
                    MaxSpeed = _currentSpeed;
                }

                // Cadence is derived from speed with the configured wheel size and gear ratio, and
                // only for activity types in the cycling list. For any other activity it keeps its
                // last value.
                if(CommonState.LocationData.CurrentActivity != null && ActivityTypeModel.CyclingActivitiesTypes.Contains(CommonState.LocationData.CurrentActivity.activityTypeId))
                {
                    Cadence = MathHelper.CalculateCadence(CommonState.Settings.WheelSize, CommonState.Settings.GearRatio, _currentSpeed);
                }
            }
        }

        double _maxSpeed = 0;
        public double MaxSpeed
        {
            get
            {
                return _maxSpeed;
            }
            set
            {
                SetValue(ref _maxSpeed, value);
            }
        }

        double _slope = 0;
        public double Slope
        {
            get
            {
                return _slope;
            }
            set
            {
                SetValue(ref _slope, value);
            }
        }

        int _steps = 0;
        public int Steps
        {
            get
            {
                return _steps;
            }
            set
            {
                SetValue(ref _steps, value);
            }
        }

        double _avgSpeed = 0;
        public double AverageSpeed
        {
            get
            {
                return _avgSpeed;
            }
            set
            {
                SetValue(ref _avgSpeed, value);
            }
        }

        double _vertical = 0;
        public double Vertical
        {
            get
            {
                return _vertical;
            }
            set
            {
                SetValue(ref _vertical, value);
            }
        }

        double _distance = 0;
        public double Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                SetValue(ref _distance, value, "Distance", "DistanceProgress", "PaceTime");
            }
        }

        /// <summary>
        /// Gives the fraction of the goal distance covered: 2500 of a 5000 goal gives 0.5. A goal
        /// of 0 returns 0 instead of dividing by zero.
        /// </summary>
        public double DistanceProgress
        {
            get
            {
                double goal = CommonState.Achievements.GoalDistance;
                if (goal != 0)
                {
                    return Distance / goal;
                }

                return 0;
            }
        }

        int _runCount = 0;
        public int RunCount
        {
            get
            {
                return _runCount;
            }
            set
            {
                SetValue(ref _runCount, value);
            }
        }

        double _cal = 0;
        public double Calories
        {
            get
            {
                return _cal;
            }
            set
            {
                SetValue(ref _cal, value);
            }
        }

        double _pace = 0;
        public double Pace
        {
            get
            {
                return _pace;
            }
            set
            {
                SetValue(ref _pace, value);
            }
        }

        public TimeSpan PaceTime
        {
            get
            {
                return MathHelper.GetPaceConverted(Distance, Duration);
            }
        }

        double _hydration = 0;
        public double Hydration
        {
            get
            {
                return _hydration;
            }
            set
            {
                SetValue(ref _hydration, value);
            }
        }

        double _cadence = 0;
        public double Cadence
        {
            get
            {
                return _cadence;
            }
            set
            {
                SetValue(ref _cadence, value);
            }
        }

        public MetricsModel()
        {
            // Sets the starting Hydration for zero elapsed time from the current activity's MET
            // and the profile weight, or 75 without a profile.
            Hydration = MathHelper.CalculateDehydration(TimeSpan.FromSeconds(0), CommonState.Account.UserProfile != null ?  CommonState.Account.UserProfile.weight : 75, CommonState.LocationData.CurrentActivity.MET, false);
        }

        double _airTime;
        public double airTime
        {
            get
            {
                return _airTime;
            }
            set
            {
                // airTimeSpan is named as well because it is the same seconds value shown as a
                // TimeSpan.
                SetValue(ref _airTime, value, "airTime", "airTimeSpan");
            }
        }

        public TimeSpan airTimeSpan
        {
            get
            {
                return TimeSpan.FromSeconds(_airTime);
            }
        }

        double _maxLandingG;
        public double maxLandingG
        {
            get
            {
                return _maxLandingG;
            }
            set
            {
                SetValue(ref _maxLandingG, value);
            }
        }

        int _turnCount;
        public int turnCount
        {
            get
            {
                return _turnCount;
            }
            set
            {
                SetValue(ref _turnCount, value);
            }
        }

        double _maxTurnRadius;
        public double maxTurnRadius
        {
            get
            {
                return _maxTurnRadius;
            }
            set
            {
                SetValue(ref _maxTurnRadius, value);
            }
        }

        double _maxTurnAcceleration;
        public double maxTurnAcceleration
        {
            get
            {
                return _maxTurnAcceleration;
            }
            set
            {
                SetValue(ref _maxTurnAcceleration, value);
            }
        }

        /// <summary>
        /// Totals the air-time items stamped between StartTime and now and records the hardest
        /// landing. If there are no items or no accelerometer support, the previous values stay.
        /// Exceptions are logged, not thrown.
        /// </summary>
        public void UpdateAirtime()
        {
            try
            {
                if (AccelerometerModel.IsSupported)
                {
                    var items = CommonState.AccelerometerData.AirTime.Items.Where(a => a.Timestamp >= StartTime && a.Timestamp <= DateTimeOffset.Now);
                    if (items != null && items.Count() > 0)
                    {
                        airTime = items.Sum(a => a.duration);
                        // Dividing by 9.81 expresses the peak acceleration in g, so 29.43 becomes
                        // 3.0.
                        maxLandingG = items.Max(a => a.acceleration) / 9.81;
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Counts the turns between StartTime and now and keeps the widest radius and the strongest
        /// acceleration in g. With no turns, turnCount becomes 0 but the two maxima keep their
        /// earlier values.
        /// </summary>
        public void UpdateTurns()
        {
            try
            {
                if (AccelerometerModel.IsSupported)
                {
                    var items = CommonState.AccelerometerData.Turns.GetTurns(StartTime, DateTimeOffset.Now);
                    if (items != null)
                    {
                        turnCount = items.Count();
                        if (turnCount > 0)
                        {
                            maxTurnRadius = items.Max(t => t.radius);
                            maxTurnAcceleration = items.Max(t => t.acceleration) / 9.81;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Changes AverageSpeed only when the current activity uses calcMethod 0. It then averages
        /// positive speeds since StartTime from points with negative Direction, and leaves
        /// AverageSpeed unchanged if none qualify. Unlike Calculate, it applies no cap at three
        /// times the activity speed.
        /// </summary>
        public void UpdateAverageSpeed()
        {
            try
            {
                var items = CommonState.Account.LiveTracking.Items.Where(
                    p => p.Speed > 0 &&
                    p.Time >= StartTime);

                if(items != null && items.Count() > 0 && CommonState.LocationData.CurrentActivity != null && CommonState.LocationData.CurrentActivity.calcMethod == 0)
                {
                    var negativeTriplets = CommonState.Account.LiveTracking.Items.Where(
                    p => p.Speed > 0 &&
                    p.Time >= StartTime &&
                    p.Direction < 0);

                    if (negativeTriplets != null && negativeTriplets.Count() > 0)
                    {
                        AverageSpeed = negativeTriplets.Average(
                        p => p.Speed);
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Updates AverageSpeed and Vertical from live-tracking points, then recalculates Calories
        /// even when no point qualifies.
        /// </summary>
        public void Calculate()
        {
            // A point counts only with positive speed and, when an activity is set, a speed below
            // three times the activity's. The query is lazy, so each Count, Average, Last and
            // ElementAt below re-evaluates it.
            var triplets = CommonState.Account.LiveTracking.Items.Where(
                p => p.Speed > 0 &&
                p.Time >= StartTime &&
                (CommonState.LocationData.CurrentActivity == null || p.Speed < CommonState.LocationData.CurrentActivity.speed * 3));

            if (triplets != null && triplets.Count() > 0)
            {
                // calcMethod 0 averages only the negative-Direction points and keeps the old
                // AverageSpeed if none exist. Any other method, or no activity, averages every
                // qualifying point.
                if (CommonState.LocationData.CurrentActivity != null && CommonState.LocationData.CurrentActivity.calcMethod == 0)
                {
                    var negativeTriplets = CommonState.Account.LiveTracking.Items.Where(
                        p => p.Speed > 0 &&
                        p.Time >= StartTime &&
                        p.Direction < 0 &&
                        p.Speed < CommonState.LocationData.CurrentActivity.speed * 3);

                    if (negativeTriplets != null && negativeTriplets.Count() > 0)
                    {
                        AverageSpeed = negativeTriplets.Average(
                        p => p.Speed);
                    }
                }
                else
                {
                    AverageSpeed = triplets.Average(
                    p => p.Speed);
                }

                if (triplets.Count() > 1)
                {
                    var triplet = triplets.Last();
                    var triplet2 = triplets.ElementAt(triplets.Count() - 2);
                    // Only the rise between the last two qualifying points is added, and descents
                    // add nothing: 120 then 123 adds 3, while 123 then 121 adds 0. Each call adds
                    // that last step again.
                    Vertical = Vertical + (triplet.Altitude > triplet2.Altitude ? triplet.Altitude - triplet2.Altitude : 0);
                }
            }

            CalculateCalories();
        }

        /// <summary>
        /// Computes Calories from the activity's MET, the profile weight (75 without a profile) and
        /// the seconds from StartTime to EndTime or to now, for example 1800 for half an hour.
        /// </summary>
        void CalculateCalories()
        {
            if (StartTime == DateTimeOffset.MinValue)
            {
                Calories = 0;
                return;
            }

            var endTime = DateTimeOffset.MinValue;

            if (EndTime == DateTimeOffset.MinValue)
            {
                endTime = DateTimeOffset.Now;
            }
            else
            {
                endTime = EndTime;
            }

            // With no activity there is no MET, so Calories keeps its previous value.
            if (CommonState.LocationData.CurrentActivity == null)
            {
                return;
            }

            Calories = MathHelper.CalculateCalories(CommonState.LocationData.CurrentActivity.MET, CommonState.Account.UserProfile != null ? CommonState.Account.UserProfile.weight : 75, (endTime - StartTime).TotalSeconds);
        }
    }
}
