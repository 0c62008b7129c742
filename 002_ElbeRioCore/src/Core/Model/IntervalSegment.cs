/*
 * Tracks one segment of a workout interval as it runs, measured either by time or by distance, and
 * is also stored as a table row and bound to the UI. Start clears the shared counters; a time
 * segment then runs a 5-second timer whose tick works out elapsed time, updates progress and calls
 * UpdateTrackingTime, while a distance segment relies on the caller feeding UpdateTrackingDistance
 * with distance increments. Both paths share _intervalDuration, _intervalDist, _lastPace and the
 * two announcement flags, which Reset clears. Both paths raise Completed once the target is
 * reached. CurrentInterval must be set before Start or any tracking call, because those methods
 * dereference it without a null check.
 */
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Runtime.Serialization;

namespace BelroVik
{
    [DataContract, DataTable("IntervalSegment")]
    public class IntervalSegment : ViewModel
    {
        /// <summary>
        /// Completed is raised only after Reset, so handlers see the segment's counters already
        /// zeroed.
        /// </summary>
        public delegate void CompletedHandler(IntervalSegment segment);
        public event CompletedHandler Completed;

        TimerHelper _timer;
        DateTimeOffset _startTime;
        double _intervalDist = 0;
        double _lastPace = 0;
        bool _isIntervalStartAnnounced = false;
        bool _isIntervalPrepareAnnounced = false;

        /// <summary>
        /// Pace thresholds as multiples of the target pace, where a larger pace means slower; with
        /// a target of 0.3, a last pace above 0.375 counts as too slow and one below 0.18 as too
        /// fast.
        /// </summary>
        double SLOW_PACE_RATIO = 1.25d;
        double FAST_PACE_RATIO = 0.6d;

        TimeSpan _intervalDuration = TimeSpan.FromSeconds(0);
        DateTimeOffset _lastPaceAnnouncement = DateTimeOffset.MinValue;
        double _progress;   // 0 to 1

        [IgnoreDataMember]
        public double progress
        {
            get { return _progress; }
            set
            {
                var newValue = value;
                // Only the upper end is clamped; a negative value would pass through unchanged.
                if (newValue > 1)
                    newValue = 1;
                SetValue(ref _progress, newValue, "progress");

                if (CurrentInterval != null)
                {
                    // The parent's progress counts earlier segments as whole units plus this one's
                    // fraction, e.g. seqId 2, half done and 4 items gives (2 + 0.5) / 4 = 0.625.
                    if (CurrentInterval.Items != null && CurrentInterval.Items.Count > 0)
                    {
                        //sum each completed interval separately
                        CurrentInterval.progress = (seqId + newValue) / CurrentInterval.Items.Count;
                    }
                    // Raised even when the parent has no items, so the UI refreshes its selected
                    // segment on every progress change.
                    CurrentInterval.NotifyPropertyChanged("SelectedItem");
                }
            }
        }

        public void Start()
        {
            // Reset runs first so a restarted segment does not inherit elapsed time, distance or
            // announcement flags from an earlier run.
            Reset();

            if (intervalType == (int)IntervalTypes.Time)
            {
                // At this point _intervalDuration is zero and the start flag is false, so this
                // call announces the segment start at once; for seqId 0 the call is skipped.
                if (seqId > 0)
                    UpdateTrackingTime();

                _timer = new TimerHelper();
                _timer.Elapsed += _timer_Tick;
                // Because checks run only on ticks, completion can be detected up to about 5
                // seconds after the duration has passed.
                _timer.Interval = 5000; //every 5 seconds - needed for announcement, sound events; we wont' move glass until progress reach 100% (end of segment!)
                _timer.Start();
            }
            else
            {
                // A zero-distance update fires the start announcement, since _intervalDist is
                // still 0; it does nothing unless intervalType is Distance.
                if (seqId > 0)
                    UpdateTrackingDistance(0, TimeSpan.FromSeconds(0));
            }
        }

        public void Reset()
        {
            _progress = 0;
            _startTime = DateTimeOffset.Now;
            _lastPace = 0;

            _intervalDuration = TimeSpan.FromSeconds(0);
            _intervalDist = 0;
            _isIntervalStartAnnounced = false;
            _isIntervalPrepareAnnounced = false;
        }

        /// <summary>
        /// Exceptions from disposal or Reset are logged and swallowed, so Stop never throws.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
                Reset();
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            if (CurrentInterval.IsTrackingPaused)    //on pause, don't trigger any sound event!
            {
                // Moving the start time forward keeps paused time out of the count: 30 s elapsed
                // before a pause still reads 30 s at the first tick after resuming.
                _startTime = DateTimeOffset.Now - _intervalDuration;
                return;
            }

            _intervalDuration = DateTimeOffset.Now - _startTime;
            UpdateTrackingTime();

            //update vertical time bar separately from progress bar..
            if (duration > 0)
            {
                // E.g. 45 s elapsed of a 60 s duration gives 0.75.
                progress = _intervalDuration.TotalSeconds / duration;
            }

            //reach end of this segment..
            if (_intervalDuration >= TimeSpan.FromSeconds(duration))
            {
                // The timer is not stopped here; Reset sets a new start time, so unless a
                // Completed handler calls Stop, ticks continue timing a fresh run.
                Reset();

                if (Completed != null)
                    Completed(this);
            }
        }

        /// <summary>
        /// Each call makes at most one announcement, checked in order: segment start, then the
        /// 15-second warning for the next segment, then pace.
        /// </summary>
        public void UpdateTrackingTime()
        {
            if (CurrentInterval.IsTrackingPaused)    //on pause, don't trigger any sound event!
                return;

            /*------------------------------------------------------------------
				Sound Announcements
			------------------------------------------------------------------*/
            if (_intervalDuration == TimeSpan.FromSeconds(0) && _isIntervalStartAnnounced == false)
            {
                //start of this segment
                CommonState.OnSpeakIntervalStart(CurrentInterval, this, IntervalAnnouncement.CurrentInterval);
                _isIntervalStartAnnounced = true;
                return;
            }

            // E.g. with a 120 s duration the warning is due from 105 s on; if there is no next
            // segment the flag stays false and the check repeats on every call.
            if (_intervalDuration + TimeSpan.FromSeconds(15) >= TimeSpan.FromSeconds(duration) && _isIntervalPrepareAnnounced == false)
            {
                var next = CurrentInterval.GetNext();
                if (next != null)
                {
                    //see next interval, 15 secs before reach end of current interval!
                    CommonState.OnSpeakIntervalStart(CurrentInterval, next, IntervalAnnouncement.Prepare);
                    _isIntervalPrepareAnnounced = true;
                    return;
                }
            }

            CheckPaceAnnouncement();
        }

        /// <summary>
        /// newDistance is the distance added since the last call and lastDuration is the time it
        /// took; time segments also call this to keep distance and pace current for pace checks.
        /// </summary>
        public void UpdateTrackingDistance(double newDistance, TimeSpan lastDuration)
        {
            if (CurrentInterval.IsTrackingPaused)    //on pause, don't trigger any sound event!
                return;

            _intervalDist += newDistance;
            if (newDistance > 0)
                _lastPace = lastDuration.TotalSeconds / newDistance; //sec per mi/km

            // For any other intervalType only distance and pace accumulate; progress,
            // announcements and completion are handled by the timer path.
            if (intervalType == (int)IntervalTypes.Distance)
            {
                _intervalDuration += lastDuration;

                //update the progress bar
                if (distance > 0)
                {
                    progress = _intervalDist / distance;
                }

                /*--------------------------------------------------------------
					Sound Announcements
				--------------------------------------------------------------*/
                if (_intervalDist == 0 && _isIntervalStartAnnounced == false)
                {
                    //start of this segment
                    CommonState.OnSpeakIntervalStart(CurrentInterval, this, IntervalAnnouncement.CurrentInterval);
                    _isIntervalStartAnnounced = true;
                    return;
                }

                // 15 / pace is the distance covered in 15 s at the target pace; with pace 0.3 that
                // is 50, so a 400 segment warns from 350 on.
                if (pace > 0 && _intervalDist + 15 / pace >= distance && _isIntervalPrepareAnnounced == false)
                {
                    var next = CurrentInterval.GetNext();
                    if (next != null)
                    {
                        //see next interval, 15 secs before reach end of current interval!
                        CommonState.OnSpeakIntervalStart(CurrentInterval, next, IntervalAnnouncement.Prepare);
                        _isIntervalPrepareAnnounced = true;
                        return;
                    }
                }

                // A pace announcement returns before the completion check, so completion then
                // waits for the next update.
                if (CheckPaceAnnouncement())
                    return;

                if (_intervalDist >= distance)
                {
                    Reset();

                    if (Completed != null)
                        Completed(this);
                }
            }
        }

        /// <summary>
        /// Returns true when it spoke. Once the guard passes, exactly one of the three messages is
        /// always chosen. _lastPaceAnnouncement is not cleared by Reset, so the one-minute throttle
        /// carries across segments.
        /// </summary>
        public bool CheckPaceAnnouncement()
        {
            //check pace, annouce "slow down" or "speed up" if it exceeds threshhold..
            //once per minute in case invalid GPS update..
            if (_intervalDuration > TimeSpan.FromSeconds(0) && _intervalDist > 0 &&
                (DateTimeOffset.Now - _lastPaceAnnouncement) > TimeSpan.FromMinutes(1))
            {
                if (_lastPace > pace * SLOW_PACE_RATIO)
                {
                    //too slow
                    CommonState.OnSpeakIntervalStart(CurrentInterval, this, IntervalAnnouncement.SpeedUp);
                    _lastPaceAnnouncement = DateTimeOffset.Now;
                    return true;
                }
                else if (_lastPace < pace * FAST_PACE_RATIO)
                {
                    //way too fast
                    CommonState.OnSpeakIntervalStart(CurrentInterval, this, IntervalAnnouncement.SlowDown);
                    _lastPaceAnnouncement = DateTimeOffset.Now;
                    return true;
                }
                else
                {
                    //keep it up!
                    CommonState.OnSpeakIntervalStart(CurrentInterval, this, IntervalAnnouncement.KeepItUp);
                    _lastPaceAnnouncement = DateTimeOffset.Now;
                    return true;
                }
            }
            return false;
        }

        //====================================================
        // SQLite Table
        //====================================================

        [DataMember]
        public string id
        {
            get { return _id; }
            set { SetValue(ref _id, value, "id"); }
        }
        string _id;

        [DataMember]
        public string intervalId
        {
            get { return _intervalId; }
            set { SetValue(ref _intervalId, value, "intervalId"); }
        }
        string _intervalId;

        [DataMember]
        public int seqId
        {
            get { return _seqId; }
            set { SetValue(ref _seqId, value, "seqId"); }
        }
        int _seqId;

        [DataMember]
        public int intervalType
        {
            get { return _intervalType; }
            // Changing the type also notifies every property whose value or visibility depends on
            // it.
            set { SetValue(ref _intervalType, value, "intervalType", "IsTime", "IsDistance", "duration", "distance", "distanceConverted"); }
        }
        int _intervalType;

        [DataMember]
        public double pace
        {
            get { return _pace; }
            set { SetValue(ref _pace, value, "pace", "speed", "paceTime", "min", "max"); }
        }
        double _pace;

		[DataMember]
        public double duration
        {
            get { return _duration; }
            set { SetValue(ref _duration, value, "duration", "durationTime"); }
        }
        double _duration;

        [DataMember]
        public double distance
        {
            get { return _distance; }
            set { SetValue(ref _distance, value, "distance", "distanceConverted"); }
        }
        double _distance;

        [IgnoreDataMember]
        public TimeSpan durationTime
        {
            get
            {
                // duration is held in seconds.
                return TimeSpan.FromSeconds(_duration);
            }
        }

        Interval _interval;
        [IgnoreDataMember]
        public Interval CurrentInterval      //for sound bites
        {
            get { return _interval; }
            set
            {
                // min and max read through CurrentInterval, so they are notified when it changes.
                SetValue(ref _interval, value, "CurrentInterval", "min", "max");
            }
        }

        [IgnoreDataMember]
        public double min        //for triggering color level change in SegmentView
        {
            get {
                if (CurrentInterval != null)
                    return CurrentInterval.min;
                return 0;
            }
        }

        [IgnoreDataMember]
        public double max        //for triggering color level change in SegmentView
        {
            get
            {
                if (CurrentInterval != null)
                    return CurrentInterval.max;
                return 0;
            }
        }

        [IgnoreDataMember]
        public bool IsTime { get
            {
                return intervalType == (int)IntervalTypes.Time;
            }
            set {
                // Setting false selects Distance. Recalculate runs after every change, so
                // CurrentInterval must not be null here.
                if (value)
                    intervalType = (int) IntervalTypes.Time;
                else
                    intervalType = (int) IntervalTypes.Distance;

                CurrentInterval.Recalculate();
            }
        }

        [IgnoreDataMember]
        public bool IsDistance { get
            {
                return intervalType == (int)IntervalTypes.Distance;
            }
            set {
                // Mirror of IsTime: false selects Time, and CurrentInterval must again be set.
                if (value)
                    intervalType = (int)IntervalTypes.Distance;
                else
                    intervalType = (int)IntervalTypes.Time;

                CurrentInterval.Recalculate();
            }
        }

        bool _isSelected;
        [IgnoreDataMember]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetValue(ref _isSelected, value, "IsSelected"); }
        }

        double _percent;
        [IgnoreDataMember]
        public double percent
        {
            get { return _percent; }
            set { SetValue(ref _percent, value, "percent"); }
        }

        [IgnoreDataMember]
        public TimeSpan paceTime
        {
            get
            {
                // 26.8224 is 1609.344 / 60 and 16.6666667 is 1000 / 60, which turn seconds per
                // metre into minutes per mile or per kilometre.
                if (CommonState.IsImperial)
                    return TimeSpan.FromMinutes(pace * 26.8224d);
                else
                    return TimeSpan.FromMinutes(pace * 16.6666667d);
            }
        }

        // + avoids "conversion loss" in case set speed with metric, convert it & get speed with imperial
        [IgnoreDataMember]
        public double speed
        {
            get
            {
                // Speed is the reciprocal of pace, e.g. pace 0.25 gives 4; zero pace reads as zero
                // speed.
                if (pace > 0)
                    return 1 / pace;

                return 0;
            }

            set
            {
                // Speeds below the interval's minimum set pace to 0. Otherwise _pace is written
                // with only "pace" notified, so paceTime and paceType are raised by hand while
                // speed, min and max are not.
                if (value >= CurrentInterval.minSpeed)
                {
                    SetValue(ref _pace, 1 / value, "pace");
                    OnPropertyChanged("paceTime");
                    OnPropertyChanged("paceType");
                }
                else
                    pace = 0;
            }
        }

        [IgnoreDataMember]
        public int paceType
        {
            get { return (int)GetSegmentPaceType(); }
        }

        [IgnoreDataMember]
        public double distanceConverted
        {
            //miles
            get
            {
                // 0.00062137 is miles per metre, so distance is held in metres.
                if (CommonState.IsImperial)
                    return distance * 0.00062137;

                //km
                return distance * 0.001;
            }
        }

        /// <summary>
        /// Classifies the segment by comparing its speed with the activity's reference speed times
        /// the high and medium ratios; a zero pace counts as Low.
        /// </summary>
        public PaceTypes GetSegmentPaceType()
        {
            if (pace != 0)
            {
                var speed = 1 / pace;

                if (speed >= CurrentInterval.activityType.speed * ActivityType.SPEED_RATIO_HIGH)
                    return PaceTypes.High;
                else if (speed >= CurrentInterval.activityType.speed * ActivityType.SPEED_RATIO_MED)
                    return PaceTypes.Medium;
                else
                    return PaceTypes.Low;
            }
            else
                return PaceTypes.Low;
        }
    }
}
