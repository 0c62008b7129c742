/*
 * Turns a stream of single-value accelerometer readings into jumps and turns. The provider event
 * subscribed in the constructor shifts each reading into _last, and the one before it into _prev.
 * It then runs air-time detection, followed by turn detection. Air time opens when a reading drops
 * to a low threshold and closes at the next higher reading, which produces an AirTimeItem, a
 * Landed event and a save. Turns come from alternating minima and maxima, each confirmed by a run
 * of same-direction readings, and they are recorded only when a speed is known. Init checks the
 * current activity, resets state and starts the provider.
 */
using System;
using System.Linq;

namespace BelroVik
{
    public class AccelerometerModel : ViewModel
    {
        public delegate void LandedHandler(AirTimeItem airtimeItem);
        public delegate void TurnedHandler(TurnItem turn);

        #region events

        public event LandedHandler Landed;
        public event TurnedHandler Turned;

        #endregion events

        #region DataLoaders

        DataLoader CacheDataLoader { get; set; }

        #endregion DataLoaders

        #region Access fields

        /// <summary>
        /// Static, so the latest Init result or failure on any instance sets it for every instance.
        /// </summary>
        public static bool IsSupported { get; set; }

        public AirTimeModel AirTime
        {
            get { return _airTime; }
            set { SetValue(ref _airTime, value, nameof(AirTime)); }
        }

        public TurnModel Turns
        {
            get { return _turns; }
            set { SetValue(ref _turns, value, nameof(Turns)); }
        }

        public double totalAirTime
        {
            get { return _totalAirTime; }
            set { SetValue(ref _totalAirTime, value, nameof(totalAirTime)); }
        }

        public double lastAirTime
        {
            get { return _lastAirTime; }
            set { SetValue(ref _lastAirTime, value, nameof(lastAirTime)); }
        }
        #endregion

        #region Introspection

        IAccelerometerProvider _accelerometerProvider;
        /// <summary>
        /// MinValue means not in the air. Any later value is the wall-clock moment the current jump
        /// began.
        /// </summary>
        DateTimeOffset _airTimeStarted = DateTimeOffset.MinValue;
        /// <summary>
        /// Number of consecutive steps in one direction needed before a candidate turning point is
        /// accepted as a minimum or maximum.
        /// </summary>
        int _directionThreshold = 5;
        SensorReading _prev;
        SensorReading _last;
        SensorReading _lastMinMax;

        #endregion Introspection       

        #region Turns

        SensorReading _max;
        SensorReading _min;

        #endregion Turns

        public AccelerometerModel(IAccelerometerProvider accelerometerProvider)
        {
           _accelerometerProvider = accelerometerProvider;
            _accelerometerProvider.AccelerometerChanged += _accelerometerProvider_AccelerometerChanged;
            CacheDataLoader = new DataLoader(instantFetch: true);
        }


        public bool IsActivitySupported(int activityTypeId)
        {
            return ActivityTypeModel.AccelerometerActivitiesTypes.Contains(activityTypeId);
        }

        void _accelerometerProvider_AccelerometerChanged(SensorReading reading)
        {
            // move the reading forward
            _prev = _last;
            _last = reading;

            // Air time runs before turns on each reading. Turn detection also needs _prev, so the
            // first reading after construction only primes it for the next call.
            CalculateAirtime();
            CalculateTurns();
        }


        uint _desiredReportInterval;

        public void Init()
        {
            try
            {
                // With no current activity, or an activity type outside
                // ActivityTypeModel.AccelerometerActivitiesTypes, IsSupported is cleared and the
                // provider is never started.
                if (CommonState.LocationData.CurrentActivity == null || !IsActivitySupported(CommonState.LocationData.CurrentActivity.activityTypeId))
                {
                    IsSupported = false;
                    return;
                }

                ResetTurns();

                totalAirTime = 0;
                IsSupported = true;

                // this will subscribe and trigger ReadingChanged
                _accelerometerProvider.Init();
            }
            catch (Exception ex)
            {
                IsSupported = false;
                Logger.WriteLine(ex);
            }


        }

        /// <summary>
        /// Clears only the turn-detection state. The provider subscription, any open air-time timer
        /// and the collected items all stay as they are.
        /// </summary>
        public void Stop()
        {
            try
            {
                ResetTurns();
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }

        }

        void CalculateTurns()
        {

            try
            {
                if (_last == null || _prev == null)
                {
                    return;
                }


                if (_lastMinMax == null)
                {
                    _lastMinMax = _prev;
                }


                double prevReading = _prev.Value;
                double newReading = _last.Value;


                if (newReading < prevReading)
                {
                    // A fall after a rise restarts the count at -1 and marks the previous reading,
                    // the peak, as the candidate maximum.
                    if (_trend > 0)
                    {
                        _trend = -1;
                        _lastMinMax = _prev;
                    }
                    else
                    {
                        _trend -= 1;
                        // Once five falls in a row follow the candidate, it is confirmed as _max.
                        // Every further fall in the same run confirms it again, and a turn is
                        // recorded only when a minimum is already held. Example: readings 1, 2, 3,
                        // 4, 5, 6, 5, 4, 3, 2, 1 confirm 1 as _min on the rise to 6, then 6 as
                        // _max on the fall to 1, and that records a turn. Equal readings change
                        // nothing.
                        if (Math.Abs(_trend) >= _directionThreshold)
                        {
                            _max = _lastMinMax;
                            if (_min != null)
                            {
                                RecordTurn();
                            }
                        }
                    }

                }
                else if (newReading > prevReading)
                {
                    // Mirrors the falling case: a rise after a fall marks the previous reading,
                    // the valley, as the candidate minimum, and five rises confirm it as _min.
                    if (_trend < 0)
                    {
                        _trend = 1;
                        _lastMinMax = _prev;
                    }
                    else
                    {
                        _trend += 1;
                        if (Math.Abs(_trend) >= _directionThreshold)
                        {
                            _min = _lastMinMax;
                            if (_max != null)
                            {
                                RecordTurn();
                            }
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }

        }


        /// <summary>
        /// Builds a TurnItem only when the last position shows a positive speed and the lap summary
        /// reports IsDown. Either way the extremes are cleared afterwards, so the next turn needs a
        /// fresh minimum and maximum. _trend is not reset, so a run still under way keeps
        /// re-confirming its own extreme.
        /// </summary>
        void RecordTurn()
        {
            try
            {
                if (_min == null || _max == null)
                    return;

                double min = _min.Value;
                double max = _max.Value;
                double turnSpeed = 0;
                double acceleration = max * 9.81; // convert G to m/s^2
                double turnRadius = 0;

                // requires SPEED and TURNS

                if (CommonState.LocationData.LastPosition != null && CommonState.LocationData.LastPosition.Speed > 0 && CommonState.Account.LapSummary != null && CommonState.Account.LapSummary.IsDown)
                {
                    turnSpeed = CommonState.LocationData.LastPosition.Speed;
                    // Computes r = v²/a with a = max × 9.81. Speed 10 and max 2 give 100 / 19.62,
                    // about 5.10; a max of 0 or less leaves the radius at 0. The turn is dated at
                    // the minimum, and its duration runs from the minimum to the current reading.
                    turnRadius = max > 0 ? (turnSpeed * turnSpeed) / (max * 9.81) : 0; //r = v^2/acceleration

                    var t = new TurnItem()
                    {
                        Timestamp = _min.Timestamp,
                        duration = (_last.Timestamp - _min.Timestamp).TotalSeconds,
                        speed = turnSpeed,
                        acceleration = acceleration,
                        radius = turnRadius
                    };

                    Turns.Add(t);

                    if (CommonState.IsTrackingOn && CommonState.Account.LapSummary != null)
                    {
                        if (CommonState.Account.LapSummary.ActivityMetrics != null)
                        {
                            CommonState.Account.LapSummary.ActivityMetrics.UpdateTurns();
                        }
                        if (CommonState.Account.LapSummary.TodayMetrics != null)
                        {
                            CommonState.Account.LapSummary.TodayMetrics.UpdateTurns();
                        }
                    }

                    if (Turned != null)
                    {
                        Turned(t);
                    }

                    Turns.SaveAsync(); // SAVE   
                }

                _max = null;
                _min = null;
                _lastMinMax = null;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }


        void ResetTurns()
        {
            _max = null;
            _min = null;
            _lastMinMax = null;
            _trend = 0;
        }


        private TurnModel _turns = new TurnModel();
        int _trend = 0;
        AirTimeModel _airTime = new AirTimeModel();
        double _totalAirTime;
        double _lastAirTime;


        void CalculateAirtime()
        {
            try
            {
               var newReading = _last.Value;

                // At or below 0.30581 the device counts as airborne. The first such reading stamps
                // the start with the wall clock, and each later one sets lastAirTime to the
                // seconds elapsed so far. Any higher reading, at or above 2.038736 or in between,
                // goes to CheckLanding as the shock value.
                if (newReading <= 0.30581)
                {
                    if (_airTimeStarted > DateTimeOffset.MinValue)
                    {
                        // still in the air
                        lastAirTime = (DateTimeOffset.Now - _airTimeStarted).TotalSeconds;
                    }
                    else
                    {
                        _airTimeStarted = DateTimeOffset.Now;
                    }


                }
                else if (newReading >= 2.038736)
                {
                    // we are landed hard, log it.
                    CheckLanding(newReading);

                }
                else
                {
                    // we are landing, reset
                    CheckLanding(newReading);
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }



        }

        /// <summary>
        /// Closes a jump only if one is open; otherwise the reading is ignored. Example: a jump
        /// opened at time T and a reading of 2.5 handled 0.6 s later add 0.6 to totalAirTime. They
        /// record an item stamped T with duration 0.6 and acceleration 2.5, then reset the marker
        /// so the next low reading opens a new jump.
        /// </summary>
        void CheckLanding(double shock)
        {
            try
            {
                if (_airTimeStarted > DateTimeOffset.MinValue)
                {
                    lastAirTime = (DateTimeOffset.Now - _airTimeStarted).TotalSeconds;
                    totalAirTime += lastAirTime;

                    var airItem = new AirTimeItem() { Timestamp = _airTimeStarted, duration = lastAirTime, acceleration= shock };
                    AirTime.Add(airItem);
                    lastAirTime = 0;
                    _airTimeStarted = DateTimeOffset.MinValue;

                    if (CommonState.IsTrackingOn && CommonState.Account.LapSummary != null)
                    {
                        if (CommonState.Account.LapSummary.ActivityMetrics != null)
                        {
                            CommonState.Account.LapSummary.ActivityMetrics.UpdateAirtime();
                        }
                        if (CommonState.Account.LapSummary.TodayMetrics != null)
                        {
                            CommonState.Account.LapSummary.TodayMetrics.UpdateAirtime();
                        }
                    }


                    // Landed fires after the item is in AirTime and the metrics have been
                    // refreshed. The save that follows is not awaited, and AirTimeModel skips it
                    // if an earlier save is still running.
                    if (Landed != null)
                    {
                        Landed(airItem);
                    }


                    // Save a file / collection of all Air Time - this can be a background task.                
                    AirTime.SaveAsync();

                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }

        }
    }
}
