/*
 * Holds the app's process-wide state in static members: fixed names and settings, the models that
 * Init creates, one backend client with its tables, and events that carry speech, posting and
 * message requests to whoever handles them. The first use of the class runs the static field
 * initializers in textual order, then the static constructor, which calls Init. Init builds the
 * models in dependency order, starts the user data load without awaiting it, and binds the speech
 * and auto-post handlers. Calling Init again replaces the models it creates and the handlers it
 * sets, so references taken earlier still point at the old objects.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace BelroVik
{
    /// <summary>
    /// The app's shared state: names and addresses, the models, the backend tables and the app-wide events.
    /// </summary>
    public static class CommonState
    {
        public static string shortAppName = "ElbeRio";
        public static string longAppName = "ElbeRio";
        public static int appId = 0;
        /// <summary>
        /// Built from shortAppName during type initialization, which works only because
        /// shortAppName is declared above it; with the value above it reads "adr|elberio". Later
        /// changes to shortAppName do not update it.
        /// </summary>
        public static string Platform = "adr|" + shortAppName.ToLower();
        public static string PlatformName = "android";
        public static string[] DEFAULT_LANGUAGES = { "en" };
        public static string webSite = "https://www.elberio.example";
        public static string dataFolder = "data";
        public static string mobileServicesPrefix = "elberio";
        public static string twitterConsumerKey = "";
        public static string twitterConsumerSecret = "";

        // Servers on this machine; the phone sets the addresses
        public static string API_ROUTES
        {
            // The environment variable is read on every access, and the loopback default is used
            // only when it is unset.
            get { return Environment.GetEnvironmentVariable("ELBERIO_API_ROUTES") ?? "http://127.0.0.1:5080/"; }
        }
        public static string API_ROUTES_KEY = "elberio-routes";
        public static string cdnUrl
        {
            // Trailing slashes are trimmed, so the default value comes back without its final
            // slash.
            get { return (Environment.GetEnvironmentVariable("ELBERIO_CDN") ?? "http://127.0.0.1:5080/").TrimEnd('/'); }
        }

        /// <summary>
        /// Runs after every static field initializer, so the names, MobileService and the table
        /// fields already hold their values when Init starts.
        /// </summary>
        static CommonState()
        {
            Init();
        }

        /// <summary>
        /// The app's start: the models, in the order in which they read each other, and the licence.
        /// </summary>
        public static void Init()
        {
            IsTrackingOn = false;
            IsTrackingPaused = false;
            // SetUnits reads Settings.ForceUnits, so Settings must be created first.
            Settings = new SettingsModel();
            SetUnits();
            License = new Licensing();
            Activity = new ActivityTypeModel();
            SnowReportViewModel = new SnowReportModel();
            Account = new AccountModel();
            LocationData = new LocationModel(DependencyService.Get<ILocationProvider>());
            // On a repeated Init this stops the previous MotionModel's polling before it is
            // replaced; on the first run Motion is null and the call is skipped.
            Motion?.StopPolling();
            Motion = new MotionModel(DependencyService.Get<IStepProvider>());
            // Not awaited, so the history load continues while polling starts.
            Motion.GetTodayHistoryAsync();
            Motion.StartPolling();
            AccelerometerData = new AccelerometerModel(DependencyService.Get<IAccelerometerProvider>());
            Account.LoadUserModels();
            Achievements = new AchievementModel();
            License.Init();
            // Not awaited: it runs up to its first pending await and then Init carries on.
            // IsDataLoaded becomes true only later, so callers cannot assume the data is present
            // when Init returns.
            LoadUserDataAsync();

            // speech and auto-post answer the app's events (set, not added: Init may run again)
            var speech = new ElbeRio.SpeechHelper(DependencyService.Get<ElbeRio.ISpeak>());
            SpeakActivityStart = speech.SpeakActivityStart;
            SpeakActivity = (metrics, lap) => speech.SpeakActivity(metrics, lap);
            SpeakIntervalStart = speech.SpeakIntervalStart;
            // LocationData is read when the handler runs, so after a later Init the handler uses
            // the new LocationModel.
            PostActivity = (metrics, lap) => AutoPost(Helpers.ComposeSocialActivityMessage(metrics, LocationData.CurrentActivity));
            PostRoute = route => AutoPost(Helpers.ComposeSocialRouteMessage(route));
            MessageSent = null; // the App that starts next hooks it

            // The previous SyncManager, if there is one, is marked uninitialized before a new one
            // is created and initialized.
            if (Sync != null)
                Sync.IsInitialized = false;
            Sync = new SyncManager();
            Sync.Init();
        }

        // Connects a registered user to the backend; the user's local laps: the day summaries and today's laps, which new laps are added to;
        // online, today's laps go up and the days come from the backend; then the user's own figures
        internal static async Task LoadUserDataAsync()
        {
            // Each step is awaited in turn, and an exception in any of them ends the method before
            // IsDataLoaded is set.
            await Account.ConnectAsync();
            await Account.LapSummary.Load();
            await Account.LapSummary.LoadLocalLapDetailsAsync(DateTime.Now.Date);
            // This checks Account.IsOnline, not the network property below; when it is false the
            // upload and the cloud load are skipped and only local data is loaded.
            if (Account.IsOnline)
            {
                await Account.LapSummary.UploadAllLapsToCloudAsync();
                await Account.LapSummary.LoadCloud();
            }
            // Set before the report load, so the flag covers the lap data but not the report.
            IsDataLoaded = true;
            await Account.LoadReportAsync();
        }

        // The read-only data folders shipped with the app, installed once the app is there to install them
        static async void InstallDataFoldersAsync()
        {
            // Folder names are shortAppName in lower case with a prefix, for example
            // "plans_elberio" and "intervals_elberio"; the second install starts after the first
            // finishes.
            await StorageHelper.CheckInstallPreloadedFiles("plans_" + shortAppName.ToLower());
            await StorageHelper.CheckInstallPreloadedFiles("intervals_" + shortAppName.ToLower());
        }

        static void AutoPost(string message)
        {
            // Posts only when the user has turned auto-post on and a Twitter account is
            // registered; the post is started and not awaited.
            if (Settings.IsAutoPostOn && Account.IsTwitterRegistered)
                Helpers.PostTwitterAsync(message, null);
        }

        public static AccountModel Account { get; set; }
        public static SettingsModel Settings { get; set; }
        public static Licensing License { get; set; }
        public static LocationModel LocationData { get; set; }
        public static ActivityTypeModel Activity { get; set; }
        public static MotionModel Motion { get; set; }
        public static AchievementModel Achievements { get; set; }
        public static AccelerometerModel AccelerometerData { get; set; }
        public static SnowReportModel SnowReportViewModel { get; set; }
        public static SyncManager Sync { get; set; }

        static IAppHelper _appHelper;
        public static IAppHelper AppHelper
        {
            get { return _appHelper; }
            // Each assignment starts the data-folder install again, and because that method is
            // async void, the setter returns without waiting for it.
            set { _appHelper = value; InstallDataFoldersAsync(); }
        }

        // The phone's network
        public static bool IsOnline
        {
            // Read from the connectivity plugin on every access.
            get { return CrossConnectivity.Current.IsConnected; }
        }
        public static bool IsTrackingOn { get; set; }
        public static bool IsTrackingPaused { get; set; }
        public static bool IsDataLoaded { get; set; }

        #region Units
        public static MeasurementUnits CurrentUnits { get; set; }

        public static bool IsImperial
        {
            get { return CurrentUnits == MeasurementUnits.Imperial; }
        }

        // The units the user forced, otherwise those of the region
        public static void SetUnits()
        {
            // A forced Imperial or Metric setting wins; any other value falls back to the region.
            // For example, a region whose RegionInfo.IsMetric is false gives Imperial.
            switch (Settings.ForceUnits)
            {
                case ForceUnitsEnum.Imperial:
                    CurrentUnits = MeasurementUnits.Imperial;
                    break;
                case ForceUnitsEnum.Metric:
                    CurrentUnits = MeasurementUnits.Metric;
                    break;
                default:
                    CurrentUnits = RegionInfo.CurrentRegion.IsMetric ? MeasurementUnits.Metric : MeasurementUnits.Imperial;
                    break;
            }
        }
        #endregion

        #region Backend
        /// <summary>
        /// Created once during type initialization with the API_ROUTES value at that moment. Later
        /// changes to the environment variable do not reach it, and the tables below stay bound to
        /// this first client even if MobileService is replaced.
        /// </summary>
        public static MobileServiceClient MobileService { get; set; } = new MobileServiceClient(API_ROUTES);

        /// <summary>
        /// These fields must stay below MobileService, because static initializers run in textual
        /// order and above it they would call GetTable on null.
        /// </summary>
        public static IMobileServiceTable<Profile> _profilesTable = MobileService.GetTable<Profile>();
        public static IMobileServiceTable<Team> _teamsTable = MobileService.GetTable<Team>();
        public static IMobileServiceTable<UserLifetimeSummary> _userLifetimeSummaryTable = MobileService.GetTable<UserLifetimeSummary>();
        public static IMobileServiceTable<Lap> _lapsTable = MobileService.GetTable<Lap>();
        public static IMobileServiceTable<LapDailySummary> _lapDailySummary = MobileService.GetTable<LapDailySummary>();
        public static IMobileServiceTable<LocationSources> _locationSourcesTable = MobileService.GetTable<LocationSources>();
        public static IMobileServiceTable<TrainingPackage> _trainingPackageTable = MobileService.GetTable<TrainingPackage>();
        public static IMobileServiceTable<TrainingProgress> _trainingProgressTable = MobileService.GetTable<TrainingProgress>();
        public static IMobileServiceTable<Leaderboard> _leaderboardTable = MobileService.GetTable<Leaderboard>();
        public static IMobileServiceTable<LeaderboardActivity> _leaderboardActivityTable = MobileService.GetTable<LeaderboardActivity>();
        public static IMobileServiceTable<Orders> _orderTable = MobileService.GetTable<Orders>();
        public static IMobileServiceTable<RemoteSettings> _remoteSettingsTable = MobileService.GetTable<RemoteSettings>();
        #endregion

        #region Events the app hooks (speech, posting, messages)
        /// <summary>
        /// Init assigns the speech and posting events directly, replacing any handlers, and clears
        /// MessageSent. ActivityChanged, TrainingProgressChanged and DisplayStatisticsUpdated keep
        /// their subscribers across Init.
        /// </summary>
        public static event Action<object, string> MessageSent;
        /// <summary>
        /// Each On method raises its event only when a handler is attached and otherwise does
        /// nothing.
        /// </summary>
        public static void OnMessageSent(object sender, string message)
        {
            MessageSent?.Invoke(sender, message);
        }

        public static event Action<Interval, IntervalSegment, IntervalAnnouncement> SpeakIntervalStart;
        public static void OnSpeakIntervalStart(Interval interval, IntervalSegment segment, IntervalAnnouncement announcement)
        {
            SpeakIntervalStart?.Invoke(interval, segment, announcement);
        }

        public static event Action<ActivityType> SpeakActivityStart;
        public static void OnSpeakActivityStart(ActivityType activity)
        {
            SpeakActivityStart?.Invoke(activity);
        }

        public static event Action<MetricsModel, Lap> SpeakActivity;
        public static void OnSpeakActivity(MetricsModel activityMetrics, Lap lap)
        {
            SpeakActivity?.Invoke(activityMetrics, lap);
        }

        public static event Action<MetricsModel, Lap> PostActivity;
        public static void OnPostActivity(MetricsModel activityMetrics, Lap lap)
        {
            PostActivity?.Invoke(activityMetrics, lap);
        }

        public static event Action<Route> PostRoute;
        public static void OnPostRoute(Route route)
        {
            PostRoute?.Invoke(route);
        }

        public static event Action<ActivityType> ActivityChanged;
        public static void OnActivityChanged(ActivityType activity)
        {
            ActivityChanged?.Invoke(activity);
        }

        public static event Action TrainingProgressChanged;
        public static void OnTrainingProgressChanged()
        {
            TrainingProgressChanged?.Invoke();
        }

        // Summary of the last lap (null: cleared) for the app's statistics display
        public static event Action<LapDailySummary> DisplayStatisticsUpdated;
        public static void UpdateDisplayStatistics(LapDailySummary summary)
        {
            DisplayStatisticsUpdated?.Invoke(summary);
        }
        #endregion
    }
}
