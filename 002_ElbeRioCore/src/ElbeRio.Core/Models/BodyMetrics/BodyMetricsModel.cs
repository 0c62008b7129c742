/*
 * Keeps a user's weight history: Items holds the readings in ascending time order, and Today is a
 * separate entry with goal figures derived from it. Data is loaded from a local JSON cache
 * (LoadLocalAsync). When the account is registered and online, LoadAsync also goes through the
 * cache, with the cloud table supplied as the loader. AddOrUpdate keeps one reading per calendar
 * day and relinks each reading's prevWeight to the one before it. It then writes the cache, pushes
 * the profile and uploads readings without an id. All members share the cache file name, the
 * CommonState account profile and the mobile table.
 */
using Microsoft.WindowsAzure.MobileServices;
using SensorKit;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.Serialization;

namespace BelroVik
{
    public class BodyMetricsModel : ViewModel
    {
        /// <summary>
        /// Both fields are static and shared by every instance. The constructor overwrites _file,
        /// so the most recently built model sets the file name that all instances read and write.
        /// </summary>
        private static string _folder = "body";
        private static string _file = "bodyMetrics";

        public IMobileServiceTable<BodyMetrics> _bodyMetricsTable;

        string _userId;

        /// <summary>
        /// _isAccountDirty is set by AddOrUpdate when today's weight changes. Only
        /// CheckUpdateAccountNeededAsync clears it, after uploading the profile.
        /// </summary>
        bool _isDataLoaded, _isAccountDirty;

        ReportingModel _report;
        BodyMetrics _today;

        /// <summary>
        /// Stops overlapping runs of UploadMissingItemsAsync; its finally block resets it.
        /// </summary>
        bool isUploading;

        DataLoader CacheDataLoader { get; set; }

        public bool IsDataLoaded
        {
            get { return _isDataLoaded; }
            set { SetValue(ref _isDataLoaded, value, "IsDataLoaded"); }
        }

        ObservableCollection<BodyMetrics> _items = new ObservableCollection<BodyMetrics>();
        public ObservableCollection<BodyMetrics> Items
        {
            get { return _items; }
            // Assigning a collection marks the data as loaded, so every path that replaces Items
            // also sets IsDataLoaded.
            set { IsDataLoaded = true; SetValue(ref _items, value, "Items", "ItemsDescending"); }
        }

        public IEnumerable<BodyMetrics> ItemsDescending
        {
            get
            {
                // Built fresh from Items on each read, newest first.
                return Items.OrderByDescending(b => b.activityTime);
            }
        }

        public ReportingModel Report
        {
            get { return _report; }
            set { SetValue(ref _report, value, "Report"); }
        }

        public BodyMetrics Today
        {
            get { return _today; }
            // Progress and the goal figures read Today, so they are named here as well.
            set { SetValue(ref _today, value, "Today", "Progress", "WeightGoalToGo", "WeightGoalToGoConverted"); }
        }

        [IgnoreDataMember]
        public double Progress
        {
            get
            {
                // If weight is above the goal, the result is goal/weight, e.g. goal 70 and weight
                // 80 give 0.875. At or below the goal it is 1, and with no weight it is 0.
                if (Today != null)
                    return Today.weight > 0 ? (Today.weight > CommonState.Settings.WeightGoal ? CommonState.Settings.WeightGoal / Today.weight : 1) : 0;

                return 0;
            }
        }

        [IgnoreDataMember]
        public double WeightGoalToGo
        {
            get
            {
                // The amount still to lose, e.g. 80 − 70 = 10. It is 0 once the weight is below
                // the goal.
                if (Today != null)
                    return Today.weight >= CommonState.Settings.WeightGoal ? Today.weight - CommonState.Settings.WeightGoal : 0;

                return 0;
            }
        }

        [IgnoreDataMember]
        public double Height
        {
            get { return CommonState.Account.UserProfile.height; }
        }

        [IgnoreDataMember]
        public string WeightGoalToGoConverted
        {
            // One decimal followed by the display unit, from the converted WeightGoalToGo.
            get { return $"{MathHelper.ConvertWeight(WeightGoalToGo):F1} {MathHelper.GetWeightUnit()}"; }
        }

        /// <summary>
        /// MinValue lets the first account update pass the 30-second throttle straight away.
        /// </summary>
        private DateTime _lastTimeAccountUpdated = DateTime.MinValue;

        public BodyMetricsModel(string userId)
        {
            _bodyMetricsTable = CommonState.MobileService.GetTable<BodyMetrics>();


            CacheDataLoader = new DataLoader(true);


            _userId = userId;

            // Drops as many leading characters as "Winter:" has. A userId shorter than that makes
            // Substring throw here.
            _file = $"body_{_userId.Substring("Winter:".Length)}";

            // Today starts at local midnight with the profile's stored weight, before any history
            // is loaded.
            Today = new BodyMetrics
            {
                activityTime = DateTime.Now.Date,
                userId = _userId,
                weight = CommonState.Account.UserProfile.weight
            };

            // Report is created last, once Today and the file name are set, and is given this
            // model.
            Report = new ReportingModel();
            Report.InitBodyMetrics(this);
        }

        public IEnumerable<BodyMetrics> ItemsChart {
            get {
                // One point per calendar day, using that day's highest weight, in ascending order.
                // The points are new BodyMetrics objects carrying only time and weight. The result
                // is null, not empty, when there are no items.
                if (Items.Count > 0)
                {
                    return Items
                        .OrderBy(b => b.activityTime)
                        .GroupBy(b => new DateTime(b.activityTime.Year, b.activityTime.Month, b.activityTime.Day))
                        .Select(g => new BodyMetrics { activityTime = g.Key, weight = g.Max(s => s.weight) });
                }

                return null;
            }
        }

public void UpdateHeight(double newHeight)
        {
            CommonState.Account.UserProfile.height = newHeight;
            // Changes only the shared profile in memory. Items and Today are re-announced because
            // BMI and Progress depend on it.
            NotifyPropertyChanged("Items", "ItemsDescending", "Today", "Progress", "Height");
        }

        public void UpdateWeight(double newWeight)
        {
            CommonState.Account.UserProfile.weight = newWeight;
            // Updates Today and the profile only; unlike AddOrUpdate, it neither saves the cache
            // nor marks the account for upload.
            Today.weight = newWeight;
            NotifyPropertyChanged("Items", "ItemsDescending", "Today", "Progress");
        }

        public async Task AddOrUpdate(BodyMetrics metrics)
        {
            try
            {
                // A reading dated today also becomes Today's weight and the profile's weight. It
                // marks the account so CheckUpdateAccountNeededAsync will push the profile.
                if (metrics.activityTime.Date == DateTimeOffset.Now.Date)
                {
                    Today.weight = metrics.weight;
                    CommonState.Account.UserProfile.weight = metrics.weight;
                    CommonState.Settings.UserProfile = CommonState.Account.UserProfile;

                    _isAccountDirty = true;
                }

                // Readings are matched by calendar date, so a second entry on the same day
                // overwrites the first instead of adding a duplicate.
                var item = Items.FirstOrDefault(b => b.activityTime.Date == metrics.activityTime.Date);

                if (item != null)
                {
                    item.activityTime = metrics.activityTime;
                    item.weight = metrics.weight;
                }
                else
                {
                    Items.Add(metrics);
                }

                // Walks the readings oldest first, giving each one its predecessor's weight.
                // Example: 80 then 79 then today 78 sets 79's prevWeight to 80 and 78's to 79.
                // Today, a separate object, also receives 79.
                BodyMetrics prevItem = null;
                var ordered = Items.OrderBy(b => b.activityTime);
                foreach (var item2 in ordered)
                {
                    if (prevItem != null)
                    {
                        item2.prevWeight = prevItem.weight;

                        if (item2.activityTime.Date == DateTimeOffset.Now.Date)
                        {
                            Today.prevWeight = prevItem.weight;
                        }
                    }

                    prevItem = item2;
                }

                if (ordered.Count() > 0)
                {
                    // The lazy ordered query is copied into a new collection. This stores Items in
                    // time order and raises the Items notifications.
                    Items = new ObservableCollection<BodyMetrics>(ordered);
                }

                // The cache is written before any network call, so a local change is kept even
                // when offline.
                await SaveAsync();

                NotifyPropertyChanged("Items", "ItemsDescending", "Today", "Progress", "WeightGoalToGo", "WeightGoalToGoConverted");

                // Profile upload comes before item upload; each checks online state on its own.
                await CheckUpdateAccountNeededAsync();

                await UploadMissingItemsAsync();
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        public async Task CheckUpdateAccountNeededAsync()
        {
            // Runs only when the account is marked dirty and the app is online, and at most once
            // every 30 seconds.
            if (_isAccountDirty && CommonState.IsOnline && (DateTime.Now - _lastTimeAccountUpdated) > TimeSpan.FromSeconds(30))
            {
                // The time is stamped before the await, so calls within 30 seconds are skipped
                // while an upload is running. If the upload throws, the dirty flag stays set.
                _lastTimeAccountUpdated = DateTime.Now;
                await CommonState.Account.UpdateCurrentProfileAsync();

                _isAccountDirty = false;
            }
        }

        public async Task LoadLocalAsync()
        {
            try
            {
                await CacheDataLoader.LoadAsync(
                    () => JsonCache.GetFromCache<List<BodyMetrics>>(_folder, _file),
                    result =>
                    {
                        // An empty or missing cache leaves Items and IsDataLoaded unchanged.
                        if (result != null && result.Count() > 0)
                        {
                            var ordered = result.OrderBy(b => b.activityTime);
                            Items = new ObservableCollection<BodyMetrics>(ordered);

                            if (Items.Any(b => b.activityTime.Date < DateTimeOffset.Now.Date))
                            {
                                // Today.prevWeight comes from the latest reading dated before
                                // today. Example: readings of 80 (Monday) and 79 (Tuesday), viewed
                                // on Wednesday, set it to 79.
                                var lastTrend = Items
                                    .Where(b => b.activityTime.Date < DateTimeOffset.Now.Date)
                                    .OrderBy(b => b.activityTime)
                                    .LastOrDefault();

                                if (lastTrend != null)
                                {
                                    Today.prevWeight = lastTrend.weight;
                                }
                            }
                            
                            IsDataLoaded = true;
                        }
                    }
                );
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        public async Task LoadAsync()
        {
            try
            {
                // Does nothing unless the account is registered in the database and the app is
                // online.
                if (!CommonState.Account.IsRegisteredAndAddedToDatabase || !CommonState.IsOnline)
                {
                    return;
                }

                // Only fills an empty collection, so data loaded earlier or added locally is not
                // replaced.
                if (Items.Count == 0)
                {
                    await CacheDataLoader.LoadAsync(
                        () => JsonCache.GetAsync(_folder, _file, () => LoadFromCloudAsync()),
                        result =>
                        {
                            if (result != null && result.Count() > 0)
                            {
                                var ordered = result.OrderBy(b => b.activityTime);
                                Items = new ObservableCollection<BodyMetrics>(ordered);

                                if (Items.Any(b => b.activityTime.Date < DateTimeOffset.Now.Date))
                                {
                                    var lastTrend = Items
                                        .Where(b => b.activityTime.Date < DateTimeOffset.Now.Date)
                                        .OrderBy(b => b.activityTime)
                                        .LastOrDefault();

                                    if (lastTrend != null)
                                    {
                                        Today.prevWeight = lastTrend.weight;
                                    }
                                }
                            }
                        }
                    );
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        async Task<List<BodyMetrics>> LoadFromCloudAsync()
        {
            try
            {
                if (CommonState.IsOnline)
                {
                    // Returns this user's 20 most recently created rows. The result is null when
                    // offline or when the query fails.
                    return await _bodyMetricsTable
                        .Where(r => r.userId == _userId)
                        .OrderByDescending(r => r.createdAt)
                        .Take(20).ToListAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }

            return null;
        }

        public async Task DeleteAsync(BodyMetrics metrics)
        {
            try
            {
                if (Items.Contains(metrics))
                {
                    // Only readings that already have a server id are deleted remotely. A failed
                    // remote delete is logged and the reading is still removed locally.
                    if (metrics.id != null)
                    {
                        try
                        {
                            await _bodyMetricsTable.DeleteAsync(metrics);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLine(ex);
                        }
                    }

                    Items.Remove(metrics);
                    NotifyPropertyChanged("Items", "ItemsDescending");
                }

                // Writes the cache even when Items is now empty. SaveAsync skips an empty list, so
                // this call is what stores the removal of the last reading.
                await JsonCache.Set(_folder, _file, Items.ToArray());
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        public async Task SaveAsync()
        {
            try
            {
                // An empty list is never written, so an existing cache file is left as it was.
                if (Items.Count > 0)
                {
                    await JsonCache.Set(_folder, _file, Items.ToArray());
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        public async Task InsertAsync(BodyMetrics metrics)
        {
            try
            {
                // Readings that already have an id are not sent again. The insert's result is
                // written back into the object and gives it its id, which UploadMissingItemsAsync
                // then saves.
                if (metrics.id == null)
                {
                    await _bodyMetricsTable.InsertAsync(metrics);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        public async Task UploadMissingItemsAsync()
        {
            // A second call made while an upload is running returns at once. The finally block
            // clears the flag on every exit, including the early return below.
            if (isUploading)
                return;

            isUploading = true;

            try
            {
                if (!CommonState.Account.IsRegisteredAndAddedToDatabase || !CommonState.IsOnline)
                {
                    return;
                }

                if (Items != null && Items.Count > 0)
                {
                    var dirty = false;

                    foreach (var setId in Items)
                    {
                        try
                        {
                            if (setId.id == null)
                            {
                                await InsertAsync(setId);
                                // dirty is set after every attempt, because InsertAsync catches
                                // and logs its own failures.
                                dirty = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLine(ex);
                        }
                    }

                    if (dirty)
                    {
                        // Rewrites the cache so that newly assigned ids survive a restart.
                        await SaveAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
            finally
            {
                isUploading = false;
            }
        }
    }
}
