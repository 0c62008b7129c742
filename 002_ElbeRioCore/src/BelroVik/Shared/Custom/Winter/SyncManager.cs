/*
 * Periodic background upload of account data. Init starts a TimerHelper that fires every 45
 * seconds and restores the last sync time from settings. Each tick runs on the thread pool and
 * calls SyncAsync only when no sync is running and more than 15 minutes have passed since the last
 * completed one. SyncAsync proceeds only when tracking is off, data is loaded and registration is
 * complete. It then uploads laps, live tracking, routes, all tracking, body metrics, pictures and
 * sensor data in that order and records the completion time.
 */
using System;
using System.Threading.Tasks;
using static BelroVik.ApplicationSettings;

namespace BelroVik
{
    public class SyncManager
    {
        private TimerHelper _timer;
        public bool IsSynchronizing { get; set; }
        public bool IsInitialized { get; set; }

        /// <summary>
        /// Holds local DateTime.Now values. The MinValue default makes the first eligible tick sync
        /// when no time was saved.
        /// </summary>
        private DateTime _lastSyncDate = DateTime.MinValue;
        TimeSpan TIME_ELAPSED = TimeSpan.FromSeconds(45);
        TimeSpan TIME_BETWEEN_SYNC = TimeSpan.FromMinutes(15);

        public SyncManager()
        {
            IsSynchronizing = false;
            IsInitialized = false;
        }

        public void Init()
        {
            // The guard keeps repeated Init calls from adding a second timer or a second handler.
            if (!IsInitialized)
            {
                _timer = new TimerHelper();
                _timer.Elapsed += _timer_Elapsed;
                _timer.Interval = TIME_ELAPSED.TotalMilliseconds; // every 45 sec.
                _timer.Start();

                _lastSyncDate = AppSettings.GetValueOrDefault("LastSyncDate", DateTime.MinValue);

                Logger.WriteLine($"SYNC INIT, LAST={_lastSyncDate}");
                IsInitialized = true;
            }
        }

        /// <summary>
        /// An event handler has to be async void, so exceptions are caught here. The catch resets
        /// IsSynchronizing, so one failed section does not block all later ticks.
        /// </summary>
        private async void _timer_Elapsed(object sender, EventArgs e)
        {
            try
            {
                await Task.Run(async () =>
                {
                    // If the last sync was at 10:00, ticks up to 10:15 skip, and the first tick
                    // after 10:15 syncs.
                    if (IsInitialized && !IsSynchronizing && DateTime.Now - _lastSyncDate > TIME_BETWEEN_SYNC)
                    {
                        Logger.WriteLine("SYNC ATTEMPT");
                        await SyncAsync();
                    }
                });
            }
            catch (Exception ex)
            {
                IsSynchronizing = false;
                Logger.WriteLine($"SYNC FAILED: {ex.Message}");
            }
        }

        private async Task SyncAsync()
        {
            // When a precondition fails nothing changes, including _lastSyncDate, so the next tick
            // checks again.
            if (!CommonState.IsTrackingOn && CommonState.IsDataLoaded && CommonState.Account != null && CommonState.Account.IsRegistrationComplete)
            {
                IsSynchronizing = true;
                if (CommonState.Account.LapSummary != null)
                {
                    Logger.WriteLine("SYNC LAPS...");
                    await CommonState.Account.LapSummary.UploadAllLapsToCloudAsync();
                }
                if (CommonState.Account.LiveTracking != null && CommonState.Account.LiveTracking.LocationSources != null)
                {
                    Logger.WriteLine("SYNC LIVETRACKING...");
                    await CommonState.Account.LiveTracking.LocationSources.SyncMissingTrackingAsync();
                }
                if (CommonState.Account.Routes != null && CommonState.Account.Routes.UserRoutes != null)
                {
                    Logger.WriteLine("SYNC ROUTES...");
                    await CommonState.Account.Routes.UploadMissingRoutesAsync();
                }
                if (CommonState.Account.AllTracking != null && CommonState.Account.AllTracking.LocationSources != null)
                {
                    Logger.WriteLine("SYNC ALLTRACKING...");
                    await CommonState.Account.AllTracking.LocationSources.SyncMissingTrackingAsync();
                }
                if (CommonState.Account.Body != null)
                {
                    Logger.WriteLine("SYNC BODY METRICS...");
                    await CommonState.Account.Body.UploadMissingItemsAsync();
                }
                if (CommonState.Account.Pics != null)
                {
                    Logger.WriteLine("SYNC PICS...");
                    await CommonState.Account.Pics.UploadMissingItemsAsync();
                }
                if (CommonState.Account.Sensors != null)
                {
                    Logger.WriteLine("SYNC SENSORS...");
                    await CommonState.Account.Sensors.UploadMissingSensorDataAsync();
                }
                // The time is saved only after every step has finished. A throw skips this, so the
                // next due tick retries the whole sequence.
                _lastSyncDate = DateTime.Now;
                AppSettings.AddOrUpdateValue("LastSyncDate", _lastSyncDate);
                IsSynchronizing = false;
                Logger.WriteLine($"SYNC COMPLETE, LAST={_lastSyncDate}");
            }
        }
    }
}
