/*
 * Holds every resort's SnowReport, filled first from the local JSON cache and then from the
 * backend, and builds its ranked lists from that one list on each read; all lists but
 * FavoriteResorts stop at 20. LoadAsync restores the saved favourite ids and fills AllReports.
 * RefreshAsync fetches lighter SnowReportLite rows at most every 15 minutes unless forced, merges
 * them into the existing reports and rewrites the cache. It then picks CurrentResort from the last
 * known position. The favourite methods change the id list in place and save it after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelroVik
{
    // The snow reports of all resorts (SnowReport table), the lists PlacesPage shows, the favourites and the resort the user is at.
    public class SnowReportModel : ViewModel
    {
        static string _folder = "snowreports";
        static string _reportsFile = "snowReports";
        static string _favoritesFile = "favoriteResortIds";

        // How often the changing figures (snow, lifts open, weather) are fetched again.
        static readonly TimeSpan RefreshInterval = TimeSpan.FromMinutes(15);
        // The user is at a resort when within this distance (metres) of it.
        const double ProximityDistance = 5000;
        const int ListSize = 20;

        /// <summary>
        /// MinValue makes the first timed RefreshAsync always due.
        /// </summary>
        DateTime _lastRefresh = DateTime.MinValue;

        private DataLoader CacheDataLoader { get; set; }

        public SnowReportModel()
        {
            CacheDataLoader = new DataLoader(true);
        }

        List<SnowReport> _allReports;
        public List<SnowReport> AllReports
        {
            get { return _allReports; }
            // Every derived list is computed from this one, so each is notified too.
            set { SetValue(ref _allReports, value, nameof(AllReports), nameof(NearbyResorts), nameof(MostSnowResorts), nameof(BestSnowResorts), nameof(OpenResorts), nameof(OpenSummerResorts), nameof(FavoriteResorts)); }
        }

        SnowReport _currentResort;
        public SnowReport CurrentResort
        {
            get { return _currentResort; }
            set { SetValue(ref _currentResort, value, nameof(CurrentResort)); }
        }

        List<int> _favoriteResortIds = new List<int>();
        public List<int> FavoriteResortIds
        {
            get { return _favoriteResortIds; }
            // Add and Remove on the existing list bypass this setter, which is why
            // SaveFavoritesAsync raises these names itself.
            set { SetValue(ref _favoriteResortIds, value, nameof(FavoriteResortIds), nameof(FavoriteResorts)); }
        }

        /// <summary>
        /// A null AllReports gives an empty sequence, so the lists come back empty, not throwing,
        /// before the first load.
        /// </summary>
        IEnumerable<SnowReport> Reports => AllReports ?? new List<SnowReport>();

        public IEnumerable<SnowReport> NearbyResorts => Reports.OrderBy(r => r.Distance).Take(ListSize).ToList();

        public IEnumerable<SnowReport> MostSnowResorts => Reports.OrderByDescending(r => r.avgBaseDepthMax).Take(ListSize).ToList();

        /// <summary>
        /// Reports with newSnowMax of 0 or less are dropped, so this list can hold fewer than 20
        /// even when there are many resorts.
        /// </summary>
        public IEnumerable<SnowReport> BestSnowResorts => Reports.Where(r => r.newSnowMax > 0).OrderByDescending(r => r.newSnowMax).Take(ListSize).ToList();

        // resortStatus 1 to 4: open, 8: summer fun (SnowReport.resortStatusDisplay)
        public IEnumerable<SnowReport> OpenResorts => Reports.Where(r => r.resortStatus >= 1 && r.resortStatus <= 4).OrderBy(r => r.Distance).Take(ListSize).ToList();

        public IEnumerable<SnowReport> OpenSummerResorts => Reports.Where(r => r.resortStatus == 8).OrderBy(r => r.Distance).Take(ListSize).ToList();

        /// <summary>
        /// Not capped; favourite ids with no matching report simply do not appear.
        /// </summary>
        public IEnumerable<SnowReport> FavoriteResorts => Reports.Where(r => FavoriteResortIds.Contains(r.resortId)).OrderBy(r => r.Distance).ToList();

        public async Task LoadAsync()
        {
            var ids = await JsonCache.GetFromCache<int[]>(_folder, _favoritesFile);
            // With no favourites file the empty default list stays.
            if (ids != null)
            {
                FavoriteResortIds = new List<int>(ids);
            }

            // A result that reaches the callback replaces AllReports; the second source lets
            // JsonCache fall back to LoadFromCloudAsync and keep its answer for one day.
            await CacheDataLoader.LoadCacheThenRefreshAsync(
                () => JsonCache.GetFromCache<List<SnowReport>>(_folder, _reportsFile),
                () => JsonCache.GetAsync<List<SnowReport>>(_folder, _reportsFile, () => LoadFromCloudAsync(), DateTime.Now.AddDays(1)),
                (result) =>
                {
                    // Null or empty results, as from an offline cloud load, are ignored, so a
                    // filled list is not replaced by nothing here.
                    if (result != null && result.Count > 0)
                    {
                        // Distances are set before publishing, so the sorted lists are right on
                        // the first notification.
                        UpdateDistances(result);
                        AllReports = result;
                    }
                });
        }

        private async Task<List<SnowReport>> LoadFromCloudAsync()
        {
            try
            {
                if (CommonState.IsOnline)
                {
                    // Stamped before the query, so even a failed fetch holds off the next timed
                    // refresh for 15 minutes.
                    _lastRefresh = DateTime.Now;
                    return await CommonState.MobileService.GetTable<SnowReport>().Where(r => r.resortId != 0).LoadAllAsync(1000);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }
            // Offline or after an error the result is null, which the LoadAsync callback ignores.
            return null;
        }

        // Fetches the changing figures when due (or forced), then finds the nearby resorts and the one the user is at.
        public async Task RefreshAsync(bool force)
        {
            // Example: last refresh at 10:00; an unforced call at 10:14 skips the fetch and one at
            // 10:16 runs it. The proximity and notification steps below run either way.
            if (force || DateTime.Now - _lastRefresh > RefreshInterval)
            {
                _lastRefresh = DateTime.Now;
                if (AllReports == null)
                {
                    // With no reports yet, a full load stands in for the merge.
                    await LoadAsync();
                }
                else if (CommonState.IsOnline)
                {
                    try
                    {
                        // Merges figures into the existing SnowReport objects; rows for resorts
                        // not in AllReports are skipped, and no report is added or removed.
                        var updates = await CommonState.MobileService.GetTable<SnowReportLite>().Where(r => r.resortId != 0).LoadAllAsync(1000);
                        foreach (var update in updates)
                        {
                            var report = AllReports.FirstOrDefault(r => r.resortId == update.resortId);
                            if (report != null)
                            {
                                report.Update(update);
                            }
                        }
                        // Written back with a one-day expiry, so the next LoadAsync cache read
                        // starts from the merged figures.
                        await JsonCache.Set(_folder, _reportsFile, AllReports.ToArray(), DateTime.Now.AddDays(1));
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLine(e);
                    }
                }
            }

            // A failed or offline first load leaves AllReports null, and there is nothing to place
            // the user in.
            if (AllReports == null)
            {
                return;
            }

            var resort = GetProximityResort();
            if (resort != CurrentResort)
            {
                CurrentResort = resort;
                // Lifts is set before loading, so each report starts its lift load at most once,
                // even if that load fails.
                if (resort != null && resort.Lifts == null)
                {
                    resort.Lifts = new LiftModel(resort.resortId);
                    await resort.Lifts.LoadAsync();
                }
            }

            // Raised on every call because distances and merged figures may have changed the order
            // or content of the lists.
            NotifyPropertyChanged(nameof(NearbyResorts), nameof(OpenResorts), nameof(OpenSummerResorts), nameof(FavoriteResorts), nameof(MostSnowResorts), nameof(BestSnowResorts));
        }

        private static void UpdateDistances(List<SnowReport> reports)
        {
            var here = CommonState.LocationData != null ? CommonState.LocationData.LastCoordinate : null;
            // Without a position the old distances are kept, not reset.
            if (here == null)
            {
                return;
            }

            foreach (var report in reports)
            {
                report.Distance = MathHelper.CalculateDistance(here.Latitude, here.Longitude, report.latitude, report.longitude);
            }
        }

        // The resort the user is at: the nearest one within ProximityDistance of the last position.
        public SnowReport GetProximityResort()
        {
            if (AllReports == null || CommonState.LocationData == null || CommonState.LocationData.LastCoordinate == null)
            {
                return null;
            }

            // Distances are recomputed first, since the position may have moved since the reports
            // were loaded.
            UpdateDistances(AllReports);
            // Example: resorts at 3,200 m and 4,800 m give the 3,200 m one; if the nearest is at
            // 6,000 m the result is null.
            return AllReports.Where(r => r.Distance <= ProximityDistance).OrderBy(r => r.Distance).FirstOrDefault();
        }

        public async Task AddFavoriteAsync(SnowReport r)
        {
            // A repeated add changes and saves nothing.
            if (!FavoriteResortIds.Contains(r.resortId))
            {
                FavoriteResortIds.Add(r.resortId);
                await SaveFavoritesAsync(r);
            }
        }

        public async Task RemoveFavoriteAsync(SnowReport r)
        {
            // Remove returns false for an id that is not in the list, and then nothing is saved.
            if (FavoriteResortIds.Remove(r.resortId))
            {
                await SaveFavoritesAsync(r);
            }
        }

        private async Task SaveFavoritesAsync(SnowReport r)
        {
            NotifyPropertyChanged(nameof(FavoriteResortIds), nameof(FavoriteResorts));
            // The report's own IsFavorite binding has to refresh as well.
            r.NotifyPropertyChanged(nameof(SnowReport.IsFavorite));
            await JsonCache.Set(_folder, _favoritesFile, FavoriteResortIds.ToArray());
        }
    }
}
