/*
 * Holds the signed-in user's profile and every per-user data model. It works against the Profile
 * table for sign-in, registration, profile updates, password reset requests and user search. The
 * constructor restores the profile from the settings or creates a guest. LoadUserModels must then
 * run, because Routes, Training and the other models stay null until it does. Setting UserProfile
 * raises change events for the flags that read it, and OnAccountLoaded raises them for edits made
 * inside the profile. The account calls return null on success or an error text, logging
 * exceptions instead of throwing them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;

namespace BelroVik
{
    /// <summary>
    /// The user of the phone: the profile (kept in the settings, registered in the Profile table) and the user's models.
    /// </summary>
    public class AccountModel : ViewModel
    {
        /// <summary>
        /// Suffix of guest e-mail addresses; IsComplete treats any address that ends in it, in any
        /// letter case, as incomplete.
        /// </summary>
        public const string DEFAULT_EMAIL = "@elberio.local";
        public const string DEFAULT_USER = "Guest";
        /// <summary>
        /// Prefix of a guest's user id.
        /// </summary>
        const string USER_ID_PREFIX = "Winter:";
        /// <summary>
        /// Returned, not thrown, when another profile already has the e-mail address.
        /// </summary>
        const string EMAIL_EXISTS = "Email already exists";
        /// <summary>
        /// The requestType value that marks a password reset row in the UserRequest table.
        /// </summary>
        const int REQUEST_PASSWORD_RESET = 1;

        private Profile _userProfile;
        private LapDailySummaryModel _lapSummary;
        private RouteDataModel _routes;
        private TrainingModel _training;
        private TrackingLocationModel _allTracking;
        private TrackingLocationModel _liveTracking;
        private BodyMetricsModel _body;
        private DailyPicsDataModel _pics;
        private SensorsModel _sensors;
        private TeamModel _teams;
        private ReportingModel _stepReport;
        private ReportingModel _report;
        private IEnumerable _newUsers;
        /// <summary>
        /// Only this account's half of IsOnline; the getter also requires CommonState.IsOnline.
        /// </summary>
        private bool _isOnline;

        public AccountModel()
        {
            // The saved profile, or a new guest with its own user id
            _userProfile = CommonState.Settings.UserProfile;
            // A new guest is stored in the settings right away, where the next AccountModel looks
            // first.
            if (_userProfile == null)
            {
                // The same lowercase GUID builds both the guest's id, Winter:<guid>, and its
                // e-mail address, <guid>@elberio.local.
                string guid = Guid.NewGuid().ToString().ToLower();
                _userProfile = new Profile
                {
                    userId = USER_ID_PREFIX + guid,
                    email = guid + DEFAULT_EMAIL,
                    firstName = DEFAULT_USER,
                    lastName = DEFAULT_USER,
                    name = DEFAULT_USER,
                    createDate = DateTime.Now
                };
                CommonState.Settings.UserProfile = _userProfile;
            }
        }

        /// <summary>
        /// The models of the user's own data, made anew when another user logs in.
        /// </summary>
        public void LoadUserModels()
        {
            string userId = UserProfile.userId;
            // The shared mobile service gets this user id as CurrentUser before any model is
            // created.
            CommonState.MobileService.CurrentUser = new MobileServiceUser(userId);
            LapSummary = new LapDailySummaryModel(userId);
            Routes = new RouteDataModel(userId);
            // The local loads are started but not awaited, so their data may arrive after this
            // method has returned.
            Routes.LoadLocalAsync();
            Training = new TrainingModel(userId);
            LiveTracking = new TrackingLocationModel(userId);
            AllTracking = new TrackingLocationModel(userId);
            Body = new BodyMetricsModel(userId);
            Body.LoadLocalAsync();
            Pics = new DailyPicsDataModel();
            Teams = new TeamModel();
            Sensors = new SensorsModel();
            Sensors.LoadLocalAsync();
            // The step report is set up with InitSteps, not with the Init that the workout pages
            // use.
            StepReport = new ReportingModel();
            StepReport.InitSteps();
        }

        public Profile UserProfile
        {
            get { return _userProfile; }
            // One assignment raises change events for the profile and the four flags computed from
            // it, so bindings to all of them refresh together.
            set { SetValue(ref _userProfile, value, nameof(UserProfile), nameof(IsRegisteredAndAddedToDatabase), nameof(IsRegistrationComplete), nameof(IsFacebookRegistered), nameof(IsTwitterRegistered)); }
        }

        public LapDailySummaryModel LapSummary
        {
            get { return _lapSummary; }
            set { SetValue(ref _lapSummary, value, nameof(LapSummary)); }
        }

        public RouteDataModel Routes
        {
            get { return _routes; }
            set { SetValue(ref _routes, value, nameof(Routes)); }
        }

        public TrainingModel Training
        {
            get { return _training; }
            set { SetValue(ref _training, value, nameof(Training)); }
        }

        public TrackingLocationModel AllTracking
        {
            get { return _allTracking; }
            set { SetValue(ref _allTracking, value, nameof(AllTracking)); }
        }

        public TrackingLocationModel LiveTracking
        {
            get { return _liveTracking; }
            set { SetValue(ref _liveTracking, value, nameof(LiveTracking)); }
        }

        public BodyMetricsModel Body
        {
            get { return _body; }
            set { SetValue(ref _body, value, nameof(Body)); }
        }

        public DailyPicsDataModel Pics
        {
            get { return _pics; }
            set { SetValue(ref _pics, value, nameof(Pics)); }
        }

        public SensorsModel Sensors
        {
            get { return _sensors; }
            set { SetValue(ref _sensors, value, nameof(Sensors)); }
        }

        public TeamModel Teams
        {
            get { return _teams; }
            set { SetValue(ref _teams, value, nameof(Teams)); }
        }

        public ReportingModel StepReport
        {
            get { return _stepReport; }
            set { SetValue(ref _stepReport, value, nameof(StepReport)); }
        }

        // The user's own figures on ProfileDetailsPage
        public ReportingModel Report
        {
            get { return _report; }
            set { SetValue(ref _report, value, nameof(Report)); }
        }

        public IEnumerable NewUsers
        {
            get { return _newUsers; }
            set { SetValue(ref _newUsers, value, nameof(NewUsers)); }
        }

        // The user as ProfileDetailsPage shows it (as a friend's Team shows).
        public string name => UserProfile?.name;
        public string userImage => UserProfile?.userImage;
        public string countryFlag => UserProfile?.countryFlag;
        /// <summary>
        /// Null until LoadUserModels creates Teams.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Team> Friends => Teams?.Items;

        /// <summary>
        /// Connected to the backend with a registered profile.
        /// </summary>
        public bool IsOnline
        {
            // True only when this account was marked online and the app is online, so a lost
            // connection reads as offline without resetting the field.
            get { return _isOnline && CommonState.IsOnline; }
            set { SetValue(ref _isOnline, value, nameof(IsOnline)); }
        }

        public bool IsRegisteredAndAddedToDatabase
        {
            // Only a positive Id counts as registered; the constructor's guest sets no Id and so
            // reads false.
            get { return UserProfile != null && UserProfile.Id > 0; }
        }

        public bool IsRegistrationComplete
        {
            get { return IsComplete(UserProfile); }
        }

        public bool IsSavedProfileComplete
        {
            // Checks the copy in the settings, which can differ from UserProfile until
            // OnAccountLoaded or an update writes it back.
            get { return IsComplete(CommonState.Settings.UserProfile); }
        }

        public bool IsFacebookRegistered
        {
            // Any non-empty token counts as registered; null or empty counts as not registered.
            get { return !string.IsNullOrEmpty(UserProfile?.fbToken); }
        }

        public bool IsTwitterRegistered
        {
            get { return !string.IsNullOrEmpty(UserProfile?.twitterToken); }
        }

        // Registered in the database with an e-mail address of its own and a password
        private static bool IsComplete(Profile p)
        {
            return p != null && p.Id > 0 && !string.IsNullOrEmpty(p.userCode2) &&
                !string.IsNullOrEmpty(p.email) && !p.email.ToLower().EndsWith(DEFAULT_EMAIL.ToLower());
        }

        public bool IsCurrentUser(string userId)
        {
            // User ids compare without regard to case, so Winter:ABC matches winter:abc; a null id
            // matches no one.
            return userId != null && UserProfile != null && string.Equals(userId, UserProfile.userId, StringComparison.OrdinalIgnoreCase);
        }

        public void OnAccountLoaded()
        {
            // Call this after changing fields inside UserProfile. The property setter does not run
            // then, so this method stores the profile in the settings and raises the same change
            // events by hand.
            CommonState.Settings.UserProfile = UserProfile;
            NotifyPropertyChanged(nameof(UserProfile), nameof(IsRegisteredAndAddedToDatabase), nameof(IsRegistrationComplete), nameof(IsFacebookRegistered), nameof(IsTwitterRegistered));
            // Before LoadUserModels, Body is null and the weight is skipped.
            Body?.UpdateWeight(UserProfile.weight);
        }

        /// <summary>
        /// The user's report, from the user's own summary as a friend's Team gives it.
        /// </summary>
        public async Task LoadReportAsync()
        {
            var me = new Team { userId = UserProfile.userId };
            await me.LoadAsync();
            var report = new ReportingModel();
            report.InitTeam(me);
            // Report is replaced only after loading and initialization finish, so bindings never
            // see a half-built model.
            Report = report;
        }

        public async Task ConnectAsync()
        {
            try
            {
                string userId = UserProfile.userId;
                // Online requires a registered profile, a connection and a matching row in the
                // Profile table. The && order means the table is queried only when the first two
                // hold.
                IsOnline = IsRegisteredAndAddedToDatabase && CommonState.IsOnline &&
                    (await CommonState._profilesTable.Where(p => p.userId == userId).Take(1).ToListAsync()).Count > 0;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
                // Any failure leaves the account offline instead of throwing.
                IsOnline = false;
            }
        }

        /// <summary>
        /// Signs in with e-mail and password hash; returns null, or the reason it failed.
        /// </summary>
        public async Task<string> LoginWinterAsync(string email, string password, string hash)
        {
            try
            {
                // FindByEmailAsync trims and lowercases the address before the lookup.
                Profile profile = await FindByEmailAsync(email);
                // An unknown address and a wrong hash return the same message.
                if (profile == null || profile.userCode2 != hash)
                {
                    return "Invalid email or password";
                }

                // The order matters. The profile is set and stored before LoadUserModels reads its
                // userId, and CommonState.LoadUserDataAsync runs last, once the new models exist.
                UserProfile = profile;
                IsOnline = true;
                OnAccountLoaded();
                LoadUserModels();
                await CommonState.LoadUserDataAsync();
                return null;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Adds the profile to the Profile table; returns null, or the reason it failed.
        /// </summary>
        public async Task<string> RegisterWinterUserAsync(Profile p)
        {
            try
            {
                // The lookup lowercases the address, while the profile is inserted with p.email as
                // given.
                if (await FindByEmailAsync(p.email) != null)
                {
                    return EMAIL_EXISTS;
                }

                // createDate is set to now, and LoadNewUsersAsync orders users by it.
                p.createDate = DateTime.Now;
                // The insert comes first. UserProfile and the settings change only after it
                // succeeds, so a failed insert leaves the current user as it was.
                await CommonState._profilesTable.InsertAsync(p);
                UserProfile = p;
                IsOnline = true;
                // Unlike LoginWinterAsync, this does not rebuild the user models.
                CommonState.Settings.UserProfile = p;
                return null;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Saves the changed profile; returns null, or the reason it failed.
        /// </summary>
        public async Task<string> UpdateProfileAsync(Profile p)
        {
            try
            {
                Profile other = await FindByEmailAsync(p.email);
                // A profile may keep its own address; only another user's profile with that
                // address is a clash.
                if (other != null && other.userId != p.userId)
                {
                    return EMAIL_EXISTS;
                }

                // The settings copy is written only after the table update succeeds.
                await CommonState._profilesTable.UpdateAsync(p);
                CommonState.Settings.UserProfile = p;
                return null;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
                return ex.Message;
            }
        }

        public async Task UpdateCurrentProfileAsync()
        {
            // The settings are written every time, even for a guest; the table is updated only for
            // registered profiles.
            CommonState.Settings.UserProfile = UserProfile;
            if (IsRegisteredAndAddedToDatabase)
            {
                string error = await UpdateProfileAsync(UserProfile);
                // An error is only logged, and the method still completes normally.
                if (error != null)
                {
                    Logger.WriteLine(error);
                }
            }
        }

        /// <summary>
        /// Files a password reset request for the account of the e-mail address; returns null, or the reason it failed.
        /// </summary>
        public async Task<string> ResetPasswordAsync(string email)
        {
            try
            {
                Profile profile = await FindByEmailAsync(email);
                if (profile == null)
                {
                    return "Email not found";
                }

                // The request row gets a new GUID as its id and expires one day from now.
                await CommonState.MobileService.GetTable<UserRequest>().InsertAsync(new UserRequest
                {
                    userId = profile.userId,
                    email = profile.email,
                    requestType = REQUEST_PASSWORD_RESET,
                    requestId = Guid.NewGuid().ToString(),
                    expirationDate = DateTime.Now.AddDays(1)
                });
                return null;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Other users whose name contains the text, or whose e-mail address it is.
        /// </summary>
        public async Task<IEnumerable> SearchAsync(string s)
        {
            // Null or blank text returns an empty list without a query; "  Ann " is searched as
            // "ann".
            string text = (s ?? "").Trim().ToLower();
            if (text.Length == 0)
            {
                return new List<Profile>();
            }

            try
            {
                string me = UserProfile.userId;
                // Names match as case-insensitive substrings, while the e-mail address must equal
                // the lowercased text exactly. The user's own profile is left out, and at most 50
                // rows come back.
                return await CommonState._profilesTable
                    .Where(p => p.userId != me && ((p.name != null && p.name.ToLower().Contains(text)) || p.email == text))
                    .Take(50)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
                // A failure also returns an empty list.
                return new List<Profile>();
            }
        }

        /// <summary>
        /// The users who registered last.
        /// </summary>
        public async Task LoadNewUsersAsync()
        {
            try
            {
                string me = UserProfile.userId;
                // The 20 newest other users by createDate.
                NewUsers = await CommonState._profilesTable
                    .Where(p => p.userId != me)
                    .OrderByDescending(p => p.createDate)
                    .Take(20)
                    .ToListAsync();
            }
            catch (Exception ex)
            {
                // On failure, NewUsers keeps its previous value.
                Logger.WriteLine(ex);
            }
        }

        private static async Task<Profile> FindByEmailAsync(string email)
        {
            string mail = (email ?? "").Trim().ToLower();
            if (mail.Length == 0)
            {
                // Blank input finds nothing without a query, so callers treat it as an unknown
                // address.
                return null;
            }
            // Take(1) fetches a single row. If several rows share the address, the service decides
            // which one comes first.
            List<Profile> found = await CommonState._profilesTable.Where(p => p.email == mail).Take(1).ToListAsync();
            return found.FirstOrDefault();
        }
    }
}
