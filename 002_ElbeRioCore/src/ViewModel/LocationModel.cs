/*
 * Keeps the current location, the chosen activity and the tracking session state, and drives
 * spoken progress updates while tracking runs. The location provider pushes each fix into
 * LocationChanged, which updates LastPosition and through it LastCoordinate; the fix goes on to
 * the lap summary only when tracking is on and not paused. SetTrackingStartedAsync switches
 * sessions. Starting creates a one-second timer whose ticks add to the duration and call
 * CheckAnnouncement, and stopping disposes the timer and saves the session. The on and pause flags
 * live in CommonState, so this class reads them rather than keeping its own copy.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;


namespace BelroVik
{
    // <summary>
    // Main model to handle location.
    // </summary>
    public sealed class LocationModel : ViewModel
    {
        // <summary> Weak accuracy threshold in meters. </summary>
        public double ACCURACY_WEAK = 20.0;
        // <summary> Average accuracy threshold in meters. </summary>
        public double ACCURACY_AVERAGE = 10.0;
        // <summary> Good accuracy threshold in meters. </summary>
        public double ACCURACY_GOOD = 5.0;
        //  <summary> Movement tracking threshold in meters. </summary>
        private double _movementThreshold = 20.0;

        /// <summary>
        /// Created on each start and disposed on stop. It is null while tracking is off, and the
        /// stop branch checks for that before disposing.
        /// </summary>
        private TimerHelper _secondsTimer;

        // <summary> The time when tracking started. </summary>
        private DateTimeOffset _trackingStarted;
        private ILocationProvider _locationProvider;
        // <summary> Provides cache of last coordinate. </summary>
        private Point _lastCoordinate = new Point(39.4818, -106.0535);
        private ActivityType _activity;
        private ActivityType _inputActivity;
        /// <summary>
        /// Seconds of unpaused tracking, advanced by one on each timer tick.
        /// </summary>
        private double _todayDuration;

        public ILocationProvider LocationProvider
        {
            get { return _locationProvider; }
            set { _locationProvider = value; }
        }
        public Point LastCoordinate
        {
            get
            {
                return _lastCoordinate;
            }
            set
            {
                // Raises the change notification, then stores both parts in app settings so the
                // constructor can restore this position on the next launch.
                SetValue(ref _lastCoordinate, value, "LastCoordinate");
                // There is no point in firing a bunch of notification, so won't mark these properties as derived from Location.
                // This may break in the future.
                ApplicationSettings.AppSettings.AddOrUpdateValue("LastCoordinateLat", _lastCoordinate.Latitude);
                ApplicationSettings.AppSettings.AddOrUpdateValue("LastCoordinateLon", _lastCoordinate.Longitude);
            }
        }
        // <summary> Last known activity. </summary>
        public ActivityType CurrentActivity
        {
            set
            {
                // Setting the activity also reports the change to CommonState and overwrites
                // CurrentInputActivity, so the two match until the input value is set on its own.
                SetValue(ref _activity, value, "CurrentActivity");
                CommonState.OnActivityChanged(value);
                CurrentInputActivity = value;
            }
            get { return _activity; }
        }
        public ActivityType CurrentInputActivity
        {
            set
            {
                SetValue(ref _inputActivity, value, "CurrentInputActivity");
            }
            get { return _inputActivity; }
        }

        // <summary> Returns True if tracking is started. </summary>
        public bool IsTrackingStarted
        {
            get
            {
                return CommonState.IsTrackingOn;
            }
        }

        public bool IsLocationConfigured
        {
            get
            {
                // Passed straight through from the provider; InitialPosition raises the change
                // notification for it.
                return _locationProvider.IsLocationConfigured;
            }
        }

        public void ConfigureLocation()
        {
            _locationProvider.ConfigureLocation();
        }

        // <summary> Gets a value indicating whether tracking is stopped. </summary>
        /// <value><c>true</c> if this instance is tracking stopped; otherwise, <c>false</c>.</value>
        public bool IsTrackingStopped
        {
            get { return !IsTrackingStarted; }
        }

       

        public LocationModel(ILocationProvider locationProvider)
        {
            _locationProvider = locationProvider;
            // Subscribing here means fixes reach this model for its whole life, whether or not
            // tracking is on; the handler does the filtering by tracking state.
            _locationProvider.LocationChanged += this._locationProvider_LocationChanged; ;
            _locationProvider.InitialPosition += this._locationProvider_InitialPosition; ;
            int actity = CommonState.Settings.LastActivityId;

            // A stored id of 0 means no activity was saved yet, so the default activity is used;
            // any other id is looked up.
            if (actity==0)
            {
                CurrentActivity = ActivityTypeModel.GetDefaultActivity();
            } else
            {
                CurrentActivity = ActivityTypeModel.GetActivityById(actity);
            }
            CommonState.Settings.LastActivityId = CurrentActivity.activityTypeId;

            Point loc = null;
            double lat = ApplicationSettings.AppSettings.GetValueOrDefault("LastCoordinateLat", 0.0);
            double lon = ApplicationSettings.AppSettings.GetValueOrDefault("LastCoordinateLon", 0.0);
            // A stored 0 for either part is read as no saved value, which is also the default
            // passed to GetValueOrDefault.
            if (lon != 0 && lat != 0)
            {
                loc = new Point(lat, lon);
            }
            if (loc != null)
            {
                LastCoordinate = loc;
            }
        }

        private void _locationProvider_InitialPosition(double lat, double lon)
        {
            // The first position replaces the cached coordinate, and the LastCoordinate setter
            // also persists it.
            LastCoordinate = new Point(lat, lon);
            OnPropertyChanged("IsLocationConfigured");
        }

        private async void _locationProvider_LocationChanged(TrackingLocation last)
        {
            // LastPosition is updated for every fix, even while tracking is off or paused.
            LastPosition = last;
            if (IsTrackingStarted && !CommonState.IsTrackingPaused)
            {
                // Stamps the fix with the current activity before it is stored.
                last.activityTypeId = CurrentActivity.activityTypeId;
                if (IsTrackingStarted && CurrentActivity!=null && CurrentActivity.calcMethod == 0)
                {
                    // For activities with calcMethod 0, the snow report is refreshed on every
                    // tracked fix, and the returned task is not awaited.
                    CommonState.SnowReportViewModel.RefreshAsync(false);
                }

                // Only fixes that arrive while tracking is on and not paused reach the lap
                // summary. Because the handler is async void, an exception here is not passed back
                // to the provider's event.
                await CommonState.Account.LapSummary.AddTrackLocationAsync(last);
            }
        }


        // <summary> Turns tracking on or off (true to begin tracking, false to end tracking). </summary>
        public async Task SetTrackingStartedAsync(bool isStarted, bool suppressSummary = false)
        {
            try
            {
                if (!isStarted)
                {

                    // The flag is cleared first, so a location fix or announcement check that
                    // arrives during the awaited saves below no longer treats tracking as running.
                    CommonState.IsTrackingOn = false;
                    if (_secondsTimer != null)
                    {
                        _secondsTimer.Dispose();
                        _secondsTimer = null;
                    }
                    CommonState.AccelerometerData.Stop();

                    if (CommonState.Account.Training.CurrentInterval != null)
                    {
                        CommonState.Account.Training.CurrentInterval.Stop();
                    }

                    // Resetting the announcement baselines lets the next session announce as soon
                    // as its first threshold is met.
                    _lastAnnouncementTime = DateTimeOffset.MinValue;
                    _lastAnnouncedDistance = 0;

                    // add last Lap
                    await CommonState.Account.LapSummary.AddLastLapAsync();
                    // The last lap is added before this block, so the saved tracking and routes
                    // include it. The two upload calls are started without awaiting, so the method
                    // can return before they finish.
                    if (CommonState.Account.LiveTracking != null && CommonState.Account.LiveTracking.IsTrackingAvailable)
                    {
                        await CommonState.Account.LiveTracking.SaveTodayTrackingAsync(DateTimeOffset.Now);
                        await CommonState.Account.Routes.AppendRouteAsync(CommonState.Account.LiveTracking.Items, CommonState.LocationData.CurrentActivity);
                        CommonState.Account.Routes.selectedRoute = null;
                        CommonState.Account.LiveTracking.LocationSources.UploadTrackingLocationsAsync(DateTimeOffset.Now);
                        CommonState.Account.Routes.UploadMissingRoutesAsync();
                    }
                    // Clearing the interval means the next start without a new interval speaks the
                    // generic activity start.
                    CommonState.Account.Training.CurrentPlan = null;
                    CommonState.Account.Training.CurrentInterval = null;
                }
                else
                {
                    // reset location and activity values for the newly started activity
                    CommonState.Account.LapSummary.ResetTodayTracking();
                    CommonState.IsTrackingPaused = false;
                    CommonState.IsTrackingOn = isStarted;
                    _trackingStarted = DateTimeOffset.Now;
                    _lastAnnouncementTime = DateTimeOffset.MinValue;
                    _lastAnnouncedDistance = 0;

                    // The fresh timer fires every 1000 ms, and each tick adds one second to
                    // TodayDuration when tracking is not paused.
                    _secondsTimer = new TimerHelper();
                    _secondsTimer.Elapsed += new EventHandler(_secondsTimer_Tick);
                    _secondsTimer.Interval = 1000;
                    _secondsTimer.Start();
                    _locationProvider.Init(false);
                    if (CurrentActivity.calcMethod == 0)
                    {
                        CommonState.SnowReportViewModel.RefreshAsync(false);
                    }
                    // With a training interval, the interval is started instead of speaking the
                    // activity start, so only one of the two runs.
                    if (CommonState.Account.Training.CurrentInterval != null)
                    {
                        CommonState.Account.Training.CurrentInterval.Start();
                    }
                    else
                    {
                        CommonState.OnSpeakActivityStart(CurrentActivity);
                    }
                    CommonState.Settings.LastActivityId = CurrentActivity.activityTypeId;
                    CommonState.AccelerometerData.Init();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, and the notifications below still fire, so
                // bindings refresh even after a start or stop that only partly ran.
                Logger.WriteLine(e);
            }
            OnPropertyChanged("IsTrackingStarted");
            OnPropertyChanged("IsTrackingStopped");
            OnPropertyChanged("TrackingStatus");
            OnPropertyChanged("LocationStatus");
        }




        // <summary> Gets the tracking duration since the last tracking session started. </summary>
        /// <value> The tracking duration. </value>
        public double TodayDuration
        {
            get { return _todayDuration; }
            // Only this setter and the timer tick change the value; starting or stopping tracking
            // leaves it as it is.
            set { _todayDuration = value; }
        }

        public TimeSpan ActivityDuration
        {
            // Converts the counted seconds; for example, 125 becomes 2 minutes 5 seconds.
            get { return TimeSpan.FromSeconds(_todayDuration); }
        }

        private void _secondsTimer_Tick(object sender, EventArgs e)
        {
            // time that has not been paused
            if (!CommonState.IsTrackingPaused)
            {
                _todayDuration++;  // Add one second
                OnPropertyChanged("ActivityDuration");
                // Announcement checks run only on unpaused ticks, so at most once a second.
                CheckAnnouncement();
            }
        }

        private DateTimeOffset _lastAnnouncementTime = DateTimeOffset.MinValue;
        private double _lastAnnouncedDistance = 0;
        private TrackingLocation _lastPosition;
        private bool _isCheckingAnnouncement = false;

        /// <summary>
        /// Checks the announcement.  It is called every second.
        /// It uses a timer to announce at the proper time and distance.  
        /// It it if it is time for an announcement and then announces.
        ///
        /// </summary>
        private void CheckAnnouncement()
        {
            // Requires speech on, tracking running and not paused. The flag set below guards
            // against re-entry while a check is in progress.
            if (!_isCheckingAnnouncement && CommonState.Settings.IsSpeechOn &&
                CommonState.LocationData.IsTrackingStarted && !CommonState.IsTrackingPaused)
            {
                // While a training interval is tracking, this check does nothing and leaves
                // announcements to the interval.
                if (CommonState.Account.Training.CurrentInterval == null ||
                    !CommonState.Account.Training.CurrentInterval.IsTrackingStarted)
                {
                    // Activities with calcMethod 0 get no time or distance announcements.
                    if (CurrentActivity.calcMethod != 0)
                    {
                        _isCheckingAnnouncement = true;
                        if (CommonState.Settings.IsAnnounceByTime)
                        {
                            double freqSeconds = CommonState.Settings.AnnouncementFreqSec;

                            // Example: with a frequency of 60 seconds and the last announcement 75
                            // seconds ago, a distance above the last announced value triggers one.
                            // The initial MinValue time makes the first check pass at once, and a
                            // frequency of 0 turns time announcements off.
                            if (freqSeconds > 0 && DateTimeOffset.Now - _lastAnnouncementTime >= TimeSpan.FromSeconds(freqSeconds))
                            {
                                if (CommonState.Account.LapSummary.ActivityMetrics.Distance > _lastAnnouncedDistance)
                                    AnnounceActivity();
                            }
                        }
                        else
                        {
                            double freqDistance = CommonState.Settings.AnnouncementFreqDistanceConverted;
                            // Example: with a frequency of 1000 and a last announced distance of
                            // 2500, a current distance of 3600 gives 1100, so it announces and the
                            // baseline becomes 3600.
                            if (CommonState.Account.LapSummary.ActivityMetrics.Distance - _lastAnnouncedDistance >= freqDistance)
                            {
                                AnnounceActivity();
                            }
                        }
                        _isCheckingAnnouncement = false;
                    }
                }
            }
        }

        private void AnnounceActivity()
        {
            // Both baselines are updated before speaking, so later checks measure from this call
            // even when there is no lap to speak.
            _lastAnnouncementTime = DateTimeOffset.Now;
            _lastAnnouncedDistance = CommonState.Account.LapSummary.ActivityMetrics.Distance;
            Lap lap = CommonState.Account.LapSummary.LapDetails.LastOrDefault();
            if (lap != null)
            {
                CommonState.OnSpeakActivity(CommonState.Account.LapSummary.ActivityMetrics, lap);
            }
        }

        // <summary> Last known position. </summary>
        /// <value> The last known position. </value>
        public TrackingLocation LastPosition
        {
            set
            {
                // LastAltitude is notified along with LastPosition because it is derived from it;
                // a null position leaves LastCoordinate unchanged.
                SetValue(ref _lastPosition, value, "LastPosition", "SignalStrength", "LastAltitude");
                if (_lastPosition != null)
                {
                    LastCoordinate = new Point(_lastPosition.Latitude, _lastPosition.Longitude);
                }
            }
            get { return _lastPosition; }
        }

        public double LastAltitude
        {
            get
            {
                // Returns 0 until a position has been received.
                if (LastPosition != null)
                    return LastPosition.Altitude;
                else
                    return 0;
            }
        }
    }
}
