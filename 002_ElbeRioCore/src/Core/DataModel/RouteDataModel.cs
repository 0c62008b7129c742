/*
 * Keeps the app's route collections (the user's own tracks, favorites, nearby, showcase, country
 * and activity lists) and moves them between a local JSON cache, mobile service tables and an HTTP
 * routes API. Most loaders go through CacheDataLoader in two steps: a cache read fills a bound
 * collection so something shows at once, then a cloud fetch refreshes the same cache file and
 * collection. Recorded tracking points pass through ParseSegments and ParseRoutes into Route
 * objects that are appended to UserRoutes and saved to the user catalog. UploadMissingRoutesAsync
 * later inserts them into the table. The constructor builds the per-user catalog names, so it must
 * run before any save or load.
 */
namespace BelroVik
{
	using Microsoft.WindowsAzure.MobileServices;
	using PCLStorage;
	using System;
	using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
	using System.Runtime.Serialization;
	using System.Threading.Tasks;
    using Newtonsoft.Json;
    using SensorKit;
    using System.Threading;
    using System.IO;
    using System.Net.Http;

    /// <summary>
    /// A bindable holder of route state. Each setter hands SetValue the names of every property
    /// whose value depends on the change, so setting AllCountries also names AllCountriesByCount
    /// and setting selectedRoute also names CanStartRoute.
    /// </summary>
    public class RouteDataModel : ViewModel
	{
        /// <summary>
        /// AppendRouteAsync passes these two limits to ParseRoutes. A tracked segment is dropped
        /// when it has fewer than 40 raw points or fewer than 10 points left after reduction.
        /// </summary>
        private const int MIN_ROUTE_POINTS_ORIGINAL = 40;
        private const int MIN_ROUTE_POINTS_REDUCED = 10;
        private const int QUOTA_DELAY_MINUTE_MS = 60000;
        private const int QUOTA_DELAY_EACH_MS = 2000;
        private const int GEOCODE_RETRIES = 3;
        /// <summary>
        /// Only the length of this prefix is used: it is cut off the front of user ids to build
        /// file names, so "Winter:abc" yields "nearby_abc", "user_abc" and so on.
        /// </summary>
        private const string USER_ID_PREFIX = "Winter:";

		/// <summary>
		/// The constructor creates these table handles. LoadRouteHistoryForUserFromCloudAsync reads
		/// _routeInfoTable through CommonState.Account.Routes rather than through this instance.
		/// </summary>
		public IMobileServiceTable<Route> _routeTable = null;
		public IMobileServiceTable<RouteInfo> _routeInfoTable = null;
		public IMobileServiceTable<RouteReviews> _routeReviewsTable = null;

		/// <summary>
		/// These catalog names are static but assigned in the constructor. Every instance therefore
		/// shares the names built from the most recently constructed user id.
		/// </summary>
		private static string _catalogNearby;
		private static string _catalogFavorite;
		private static string _catalogFavoriteIds;
		private static string _catalogUser;

		/// <summary>
		/// The file's cache-then-cloud loaders all go through this loader. Each one supplies a
		/// fetch delegate and a callback that receives the result.
		/// </summary>
		private DataLoader CacheDataLoader { get; set; }
		private string _userId;
		private bool _isDataLoaded = false;
		/// <summary>
		/// The Nearby setter flips this flag. It stays false until some Nearby assignment happens,
		/// and an empty cache or an empty cloud result never makes one.
		/// </summary>
		public bool IsDataLoaded { 
			get { return _isDataLoaded; }
			set { SetValue(ref _isDataLoaded, value, new string[] { "IsDataLoaded" }); }
		}

		private Route _selectedRoute = null;
        /// <summary>
        /// AppendRouteAsync reads this route: when it has an id, a newly recorded route gets that
        /// id as its refId, which marks it as a repeat of the selected route.
        /// </summary>
        public Route selectedRoute
        {
			get { return _selectedRoute; }
			set { SetValue(ref _selectedRoute, value, new string[] { "selectedRoute", "CanStartRoute" }); }
        }

        private ObservableCollection<RouteCountries> _allCountryRoutes = new ObservableCollection<RouteCountries>();
        public ObservableCollection<RouteCountries> AllCountries
        {
            get { return _allCountryRoutes; }
            set { SetValue(ref _allCountryRoutes, value, new string[] { "AllCountries", "AllCountriesByCount" }); }
        }

        /// <summary>
        /// This list is recomputed on every read, with higher routeCount first. IgnoreDataMember
        /// keeps it out of data-contract serialization because it derives entirely from
        /// AllCountries.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<RouteCountries> AllCountriesByCount
        {
            get
            {
                return AllCountries.OrderByDescending(c => c.routeCount);
            }
        }

        private ObservableCollection<RouteActivity> _allActivityRoutes = new ObservableCollection<RouteActivity>();
        public ObservableCollection<RouteActivity> AllActivities
        {
            get { return _allActivityRoutes; }
            set { SetValue(ref _allActivityRoutes, value, new string[] { "AllActivities", "GPSActivities" }); }
        }

        /// <summary>
        /// Drops every activity whose id is listed in ActivityTypeModel.ExcludeInputActivities. It
        /// returns null rather than an empty sequence when AllActivities is null, so callers must
        /// check for null.
        /// </summary>
        public IEnumerable<RouteActivity> GPSActivities
        {
            get
            {
                if (AllActivities != null) {
                    return AllActivities.Where(i => !ActivityTypeModel.ExcludeInputActivities.Contains(i.activityTypeId));
                }
                return null;
            }
        }

        private ObservableCollection<Route> _nearby = new ObservableCollection<Route>();
		public ObservableCollection<Route> Nearby
		{
			get { return _nearby; }
            // IsDataLoaded is set before the new collection is stored. Any assignment, whether
            // from the cache or from the cloud, therefore marks the data as loaded.
            set { IsDataLoaded = true; SetValue(ref _nearby, value, new string[] { nameof(Nearby) }); }
		}

        private List<string> _favoriteIds = new List<string>();
        /// <summary>
        /// This id list is kept apart from Favorite so that IsFavorite can answer without the route
        /// objects being loaded. AddFavoriteAsync puts new ids at index 0. The setter also names
        /// Favorite, since both lists describe the same set.
        /// </summary>
        public List<string> FavoriteIds {
            get { return _favoriteIds; }
            set { SetValue(ref _favoriteIds, value, new string[] { nameof(Favorite), nameof(FavoriteIds) }); }
        }

        private ObservableCollection<Route> _favorite = new ObservableCollection<Route>();
        public ObservableCollection<Route> Favorite {
            get { return _favorite; }
            set { SetValue(ref _favorite, value, new string[] { nameof(Favorite) }); }
        }

        private ObservableCollection<Route> _showcase = new ObservableCollection<Route>();
        public ObservableCollection<Route> Showcase {
            get { return _showcase; }
            set { SetValue(ref _showcase, value, new string[] { nameof(Showcase) }); }
        }

        private ObservableCollection<Route> _userRoutes = new ObservableCollection<Route>();
        public ObservableCollection<Route> UserRoutes
        {
            get { return _userRoutes; }
            set { SetValue(ref _userRoutes, value, new string[] { "UserRoutes" }); }
        }

        /// <summary>
        /// This is false when nothing is selected. Otherwise it defers to the selected route's own
        /// CanStartRoute.
        /// </summary>
        public bool CanStartRoute
        {
            get
            {
                return selectedRoute != null && selectedRoute.CanStartRoute;
            }
        }
        
        /// <summary>
        /// userId must be at least as long as USER_ID_PREFIX. Substring throws
        /// ArgumentOutOfRangeException for a shorter id, and a null id throws
        /// NullReferenceException. Nothing here catches either exception.
        /// </summary>
        public RouteDataModel(string userId) {
            _routeTable = CommonState.MobileService.GetTable<Route>();
            _routeInfoTable = CommonState.MobileService.GetTable<RouteInfo>();
            _routeReviewsTable = CommonState.MobileService.GetTable<RouteReviews>();
            
            CacheDataLoader = new DataLoader(true);
			_userId = userId;
			_catalogNearby = String.Format("nearby_{0}", _userId.Substring(USER_ID_PREFIX.Length));
			_catalogFavorite = String.Format("favorite_{0}", _userId.Substring(USER_ID_PREFIX.Length));
            _catalogFavoriteIds = String.Format("favoriteIds_{0}", _userId.Substring(USER_ID_PREFIX.Length));
			_catalogUser = String.Format("user_{0}", _userId.Substring(USER_ID_PREFIX.Length));
        }

		/// <summary>
		/// Writes the whole UserRoutes collection to the user catalog. Through SaveAsync, an empty
		/// collection writes nothing.
		/// </summary>
		public async Task SaveUserRoutesAsync() {
			await SaveAsync(_catalogUser, UserRoutes);
		}

		/// <summary>
		/// Null or empty input is skipped, so emptying a collection never clears its cached file.
		/// Write failures are logged and swallowed, and the caller sees no error.
		/// </summary>
		public async Task SaveAsync(string catalog, IEnumerable<Route> items) {
			try {
				if (items != null && items.Count() > 0) {
					await JsonCache.Set<Route[]>(_folder, catalog, items.ToArray());
				}
			}
			catch (Exception ex) { Logger.WriteLine(ex); }
		}

		/// <summary>
		/// Routes are inserted one at a time in order. Each single insert logs its own failure, so
		/// one bad route does not stop the rest.
		/// </summary>
		public async Task InsertAsync(IEnumerable<Route> items) {
			if (items != null && items.Count() > 0) {
				foreach(var item in items) {
					await InsertAsync(item);
				}
			}
		}

		/// <summary>
		/// Only routes without an id are sent. The service fills the id in on success, and
		/// UploadMissingRoutesAsync treats a non-null id after this call as proof that the insert
		/// worked. A null route throws inside the try and is only logged.
		/// </summary>
		public async Task InsertAsync(Route route) {
			try {
				if (route.id == null) {
					await _routeTable.InsertAsync(route);
				}
			} catch (Exception ex) { Logger.WriteLine(ex); }
		}

		/// <summary>
		/// Reads only from the local cache and never from the cloud. Each of the three parts runs
		/// only while its target is still empty, so repeated calls do not reload or duplicate data.
		/// </summary>
		public async Task LoadLocalAsync() {
			try {
                if (FavoriteIds == null || FavoriteIds.Count == 0) {
					string[] favoriteIds = await JsonCache.GetFromCache<string[]>(_folder, _catalogFavoriteIds);
					if (favoriteIds != null) {
						FavoriteIds = new List<string>(favoriteIds);
					}
                }
                // Takes only cached routes that have no id (never uploaded), plus the latest route
                // that started today. For cache [A id 08:00 today, B no id yesterday, C id 18:00
                // today], UserRoutes gets B, then C, and C's detail data is loaded.
                if (UserRoutes.Count == 0) {
					await CacheDataLoader.LoadAsync(
						() => {
							return JsonCache.GetFromCache<List<Route>>(_folder, _catalogUser);
						},
						async (List<Route> result) => {
							if (result != null && result.Count > 0) {
								// Get latest available route
								foreach(Route r in result) {
									if (r.id == null) {
										UserRoutes.Add(r);
									}
								}
                                // Sorting ascending and then taking the last match picks today's
                                // route with the greatest start time. The Contains check stops
                                // that route being added twice when it had no id and was already
                                // taken in the loop above.
                                Route latest= result.OrderBy(r => r.startTime).LastOrDefault(r => r.startTime.Date == DateTime.Now.Date);
                                if (latest != null) {
                                    if (!UserRoutes.Contains(latest))
                                    {
                                        UserRoutes.Add(latest);
                                    }
									await latest.LoadLocalDetailDataAsync();
                                }
							}
						});
                }
                // Showcase routes come from their own folder, not the per-user routes folder. The
                // cached list replaces the collection only when it is non-empty.
                if (Showcase.Count == 0) {
                    await CacheDataLoader.LoadAsync(
                        () => {
                            return JsonCache.GetFromCache<List<Route>>(_showcaseFolderName, _showcaseRoutes);
                        },
                        (List<Route> result) => {
                            if (result != null && result.Count > 0) {
                                Showcase = new ObservableCollection<Route>(result);
                            }
                        });
                }
			} catch (Exception ex) { Logger.WriteLine(ex); }
		}

        /// <summary>
        /// A cached list replaces Favorite only when it is non-empty, so an empty or missing file
        /// leaves the current collection alone. AddFavoriteAsync relies on this to merge with what
        /// is already on disk.
        /// </summary>
        public async Task LoadFavoritesAsync() {
            await CacheDataLoader.LoadAsync(
                () => {
                    return JsonCache.GetFromCache<List<Route>>(_folder, _catalogFavorite);
                },
                (List<Route> result) => {
                    if (result != null && result.Count > 0) {
                        Favorite = new ObservableCollection<Route>(result);
                    }
                });
        }

		/// <summary>
		/// Two passes run in order. The cached nearby list fills Nearby at once, and then, only
		/// when online, the cloud result refreshes both the cache file and Nearby. Neither pass
		/// clears Nearby when its result is empty.
		/// </summary>
		public async Task LoadNearbyFromCloud() {
			try {
                // Immediate return of Nearby catalog if it exists
                await CacheDataLoader.LoadAsync(
                    () => {
                        return JsonCache.GetFromCache<List<Route>>(_folder, _catalogNearby);
                    },
                    (List<Route> result) => {
						if (result != null && result.Count > 0) {
							Nearby = new ObservableCollection<Route>(result);
						}
                    });
                if (CommonState.IsOnline) {
                    await CacheDataLoader.LoadAsync(
                        () => {
                            // Use JsonCache.GetAsync with refreshIfOlderThan [null] to use IRefreshOverride to refresh
                            return JsonCache.GetAsync(_folder, _catalogNearby,
                                () => {
                                    // The cloud loader returns null on any failure, and the
                                    // callback then ignores that null, leaving the cached list in
                                    // place.
                                    return LoadNearbyRoutesFromCloudAsync();
                                }, null, true);
                        },
                        (List<Route> result) => {
							if (result != null && result.Count > 0) {
								Nearby = new ObservableCollection<Route>(result);
							}
                        });
                }
			} catch (Exception ex) { Logger.WriteLine(ex); }
		}

        /// <summary>
        /// The nearby query is a custom parameter set sent with the last known coordinate, not a
        /// table filter. Errors at any level are logged, and the method returns null instead of
        /// throwing.
        /// </summary>
        private async Task<List<Route>> LoadNearbyRoutesFromCloudAsync()
        {
            try
            {
                Dictionary<string, string> nearbyParams = new Dictionary<string, string>();
                nearbyParams.Add("nearby", "true");
                nearbyParams.Add("lat", String.Format("{0}",CommonState.LocationData.LastCoordinate.Latitude));
                nearbyParams.Add("lon", String.Format("{0}",CommonState.LocationData.LastCoordinate.Longitude));
                nearbyParams.Add("appId", "0");
                List<Route> result = null;

                // An 8-second token is passed to Task.Run. The inner try means a failed query
                // leaves result null rather than faulting the task.
                var cancellationToken = new CancellationTokenSource(TimeSpan.FromSeconds(8)).Token;
                try
                {
                    await Task.Run(async () =>
                    {
                        try
                        {
                            result = await _routeTable.WithParameters(nearbyParams).ToListAsync();
                        }
                        catch (Exception ex) { Logger.WriteLine(ex); }
                    }, cancellationToken);
                }
                catch (Exception ex) { Logger.WriteLine(ex); }

                return result;
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// Sends the same nearby parameters but returns a MobileServiceCollection, with no cache,
        /// no token and no offline check. It returns null on failure.
        /// </summary>
        public async Task<MobileServiceCollection<Route,Route>> LoadNearbyIncrementalRoutesFromCloud() 
        {
            try {
				Dictionary<string, string> nearbyParams = new Dictionary<string, string>();
				nearbyParams.Add("nearby", "true");
				nearbyParams.Add("lat", String.Format("{0}", CommonState.LocationData.LastCoordinate.Latitude));
				nearbyParams.Add("lon", String.Format("{0}", CommonState.LocationData.LastCoordinate.Longitude));
				nearbyParams.Add("appId", "0");

				MobileServiceCollection<Route, Route> result = await _routeTable.WithParameters(nearbyParams).ToCollectionAsync();

				return result;
			} catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// Resolves the route that a repeat points to through its refId. The result is a list of at
        /// most one route, or null when route or refId is null or the query fails.
        /// </summary>
        private async Task<List<Route>> LoadRouteByRefFromCloudAsync(Route route)
        {
            try
            {
                if (route!= null && route.refId != null)
                {
                    return await _routeTable.Where(r => r.id == route.refId).Take(1).ToListAsync();
                }
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// Looks first in UserRoutes, then in Favorite, and goes to the cloud only on a miss.
        /// Nearby is not searched here. It returns null for a null id, a route not found anywhere,
        /// or any error.
        /// </summary>
        public async Task<Route> LoadRouteByIdAsync(string routeId)
        {
            try
            {
                if (routeId != null)
                {
                    // Check User Routes
                    Route result = UserRoutes.FirstOrDefault(r => r.id == routeId);
                    if (result != null) {
                        return result;
                    }
                    // Check Favorites
                    result = Favorite.FirstOrDefault(r => r.id == routeId);
                    if (result != null)
                    {
                        return result;
                    }

                    return await LoadRouteByIdCloudAsync(routeId);
                }
            }
			catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// Asks the table for at most one route with this id. It returns null when nothing matches,
        /// when the id is null, or when the call throws.
        /// </summary>
        public async Task<Route> LoadRouteByIdCloudAsync(string routeId)
        {
            try
            {
                if (routeId != null)
                {
					List<Route> result = await _routeTable.Where(r => r.id == routeId).Take(1).ToListAsync();
                    if (result != null)
                    {
                        return result.FirstOrDefault();
                    }
				}
			}
			catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

		/// <summary>
		/// Filters review rows whose own id equals routeId. It returns null when offline or when
		/// routeId is null, so callers cannot tell that apart from a failed query.
		/// </summary>
		public async Task<MobileServiceCollection<RouteReviews, RouteReviews>> LoadReviews(string routeId) {
			try {
				if (routeId != null && CommonState.IsOnline) {
					return await _routeReviewsTable.Where(r => r.id == routeId).ToCollectionAsync();
				}
			} catch (Exception ex) { Logger.WriteLine(ex); }
			return null;
		}

        /// <summary>
        /// Returns null for a blank or whitespace query. Otherwise the trimmed text goes to the
        /// service as a searchQuery parameter. Exceptions are swallowed without logging, so a
        /// failure looks the same as no search.
        /// </summary>
        public async Task<MobileServiceCollection<Route, Route>> SearchAsync(string query) {
            try {
                if (!String.IsNullOrWhiteSpace(query)) {
                    query = query.Trim();
                    Dictionary<string, string> searchParams = new Dictionary<string, string>();
                    searchParams.Add("searchQuery", query);
                    searchParams.Add("appId", "0");

                    return await _routeTable.WithParameters(searchParams).ToCollectionAsync();
                }
			} catch { }
			return null;
        }

        /// <summary>
        /// Returns the 20 most recently created routes from every user. On any error it returns
        /// null without logging.
        /// </summary>
        public async Task<MobileServiceCollection<Route, Route>> GetLatestAsync()
        {
            try
            {
                return await _routeTable.OrderByDescending(r => r.createdAt).Take(20).ToCollectionAsync();
            }
            catch { }
			return null;
		}

		/// <summary>
		/// Folder and file names shared by the cache loaders. Per-route files are named route_{id}
		/// inside this routes folder.
		/// </summary>
		private static string _folder = "routes";
		private static string _countryRoutes = "countryRoutes";
		private static string _activityRoutes = "activityRoutes";
        private static string _showcaseRoutes = "showcaseRoutes";
		private static string _imagesFolderName = "images";
        private static string _showcaseFolderName = "routes_showcase";

        /// <summary>
        /// DateTime.MinValue means the value has not yet been read from settings.
        /// LoadRefreshHistory loads the persisted value the first time it sees this.
        /// </summary>
        private DateTime _lastTimeRouteHistoryRefreshed = DateTime.MinValue;

		/// <summary>
		/// Guards LoadRefreshHistory against overlapping calls. A second call made while one is
		/// still awaiting returns at once.
		/// </summary>
		private bool _isLoadingRouteHistory = false;
		/// <summary>
		/// Works for any user id passed in, not only this instance's user. It reads that user's
		/// cached catalog and takes the routes from the given day. For today, or for a past day
		/// with nothing cached, it also queries the cloud, merges by id, and rewrites the catalog
		/// when new routes were added.
		/// </summary>
		public async Task<IList<Route>> LoadRoutesForUserByDate(string userId, DateTimeOffset date) {
			try {
				string routesUserFile = String.Format("user_{0}", userId.Substring(USER_ID_PREFIX.Length));
				List<Route> allUserRoutes = new List<Route>(), userDayRoutes = new List<Route>();

				await CacheDataLoader.LoadAsync(
					() => {
						return JsonCache.GetFromCache<List<Route>>(_folder, routesUserFile);
					},
					(List<Route> result) => {
						if (result != null && result.Count > 0) {
							allUserRoutes = new List<Route>(result);
							var itemsDay = result.Where(r => r.startTime.Date == date.Date);
							if (itemsDay != null && itemsDay.Count() > 0) {
								userDayRoutes = new List<Route>(itemsDay);
							}
						}
					});

				// This reduces to "today, or no cached routes for that day". Past days that
				// already have cached routes never go to the cloud.
				if (date.Date == DateTimeOffset.Now.Date || (date.Date != DateTimeOffset.Now.Date && userDayRoutes.Count == 0)) {
					List<Route> routes = await LoadRoutesForUserByDateFromCloudAsync(userId, date);
					if (routes != null && routes.Count > 0) {
						// Cloud routes whose id is already in the day list are skipped. With
						// cached [r1] and cloud [r1, r2], the day list becomes [r1, r2].
						if (userDayRoutes.Count > 0) {
							// Merge
							foreach (Route route in routes) {
								if (!userDayRoutes.Any(r => r.id == route.id)) {
									userDayRoutes.Add(route);
								}
							}
						}
						else {
							userDayRoutes = routes;
						}
					}
					// The catalog file is rewritten only when at least one day route was missing
					// from it, which avoids a write on every call.
					bool dirty = false;
					foreach(Route route in userDayRoutes) {
						if (!allUserRoutes.Any(r => r.id == route.id)) {
							allUserRoutes.Add(route);
							dirty = true;
						}
					}
					if (dirty && allUserRoutes.Count > 0) {
						await JsonCache.Set<Route[]>(_folder, routesUserFile, allUserRoutes.ToArray());
					}
				}
				return userDayRoutes;
			} catch { }
			return null;
		}

		private async Task<List<Route>> LoadRoutesForUserByDateFromCloudAsync(string userId, DateTimeOffset date)
		{
			try {
				if (CommonState.IsOnline) {
					// The window runs from midnight of the requested date up to, but not
					// including, the next midnight.
					DateTime start = date.Date, end = date.Date.AddDays(1);

					return await _routeTable.Where(r => r.userId == userId && r.startTime >= start && r.startTime < end ).ToListAsync();
				}
			} catch (Exception ex) { Logger.WriteLine(ex); }
			return null;
		}

		/// <summary>
		/// Every assignment is also written to app settings under the same key. The throttle in
		/// LoadRefreshHistory therefore survives restarts.
		/// </summary>
		public DateTime LastTimeRouteHistoryRefreshed {
			get { return _lastTimeRouteHistoryRefreshed; }
            set { 
				_lastTimeRouteHistoryRefreshed = value;
				ApplicationSettings.AppSettings.AddOrUpdateValue(
					"LastTimeRouteHistoryRefreshed", _lastTimeRouteHistoryRefreshed);
			}
        }

		/// <summary>
		/// Fills UserRoutes from the cache when it is empty. Then it queries the cloud if forced,
		/// if there are still no routes, or if more than 12 hours have passed since the last
		/// refresh. New RouteInfo rows are converted to Routes and appended, and the catalog is
		/// saved when anything was added.
		/// </summary>
		public async Task LoadRefreshHistory(bool force = false) {
			try {
				if (_isLoadingRouteHistory) {
					return;
				}
				_isLoadingRouteHistory = true;
				string routesFile = String.Format("user_{0}", _userId.Substring(USER_ID_PREFIX.Length));
				#region Immediate Cache collections
				if (UserRoutes == null || UserRoutes.Count == 0) {
					await CacheDataLoader.LoadAsync(
						() => {
							return JsonCache.GetFromCache<List<Route>>(_folder, routesFile);
						},
						(List<Route> result) => {
							if (result != null && result.Count > 0) {
								UserRoutes = new ObservableCollection<Route>(result);
							}
						});
				}
				#endregion Immediate Cache collections

				// The persisted time is loaded through the backing field so that the setter does
				// not write it straight back.
				if (LastTimeRouteHistoryRefreshed == DateTime.MinValue) {
					_lastTimeRouteHistoryRefreshed = ApplicationSettings.AppSettings.GetValueOrDefault("LastTimeRouteHistoryRefreshed", DateTime.MinValue);
				}
				if (force || UserRoutes == null || UserRoutes.Count == 0 || (DateTime.Now - LastTimeRouteHistoryRefreshed) > TimeSpan.FromHours(12)) {
					// The timestamp is stored before the fetch. A failed or empty fetch still
					// counts as a refresh and blocks the next one for 12 hours unless force is
					// set.
					LastTimeRouteHistoryRefreshed = DateTime.Now;
					DateTimeOffset? first = null, last = null;
					if (UserRoutes != null && UserRoutes.Count > 0) {
						// The span of start times already held. The history query then asks only
						// for routes outside this span; for example, with routes from the 3rd to
						// the 9th it asks for starts before the 3rd or after the 9th.
						first = UserRoutes.Min(r => r.startTime);
						last = UserRoutes.Max(r => r.startTime);
					}
					List<RouteInfo> routes = await LoadRouteHistoryForUserFromCloudAsync(first, last);
					if (routes != null && routes.Count > 0) {
						bool dirty = false;
						foreach (RouteInfo routeInfo in routes) {
							if (!UserRoutes.Any(r => r.id == routeInfo.id)) {
								// A JSON round trip copies each RouteInfo property into the Route
								// property of the same name. Properties that exist only on Route
								// keep their defaults.
								Route route = JsonConvert.DeserializeObject<Route>(JsonConvert.SerializeObject(routeInfo));

								UserRoutes.Add(route);
								dirty = true;
							}
						}
						if (dirty) {
							await JsonCache.Set<Route[]>(_folder, routesFile, UserRoutes.ToArray());
						}
					}
				}
    		}
			catch (Exception ex) { Logger.WriteLine(ex); }
			// This sits after the catch, so the guard is cleared even when the load throws. The
			// early return above happens before this call sets the flag.
			_isLoadingRouteHistory = false;
		}

		/// <summary>
		/// Reads the per-route file route_{id}. On a miss it fetches the route from the table and
		/// caches it, so later calls are served locally. It returns null for an empty id, a missing
		/// route or an error.
		/// </summary>
		public async Task<Route> GetRouteDataAsync(string routeId) {
			Route route = null;
			try {
				if (!String.IsNullOrEmpty(routeId)) {
					string routeFile = String.Format("route_{0}", routeId);
					route = await JsonCache.GetFromCache<Route>(_folder, routeFile);
					if (route == null) {
						route = await LoadRouteByIdCloudAsync(routeId);
                        if (route != null) {
                            await JsonCache.Set<Route>(_folder, routeFile, route);
                        }
                    }
				}
			}
			catch (Exception ex) { Logger.WriteLine(ex); }

			return route;
		}

		/// <summary>
		/// Reads the per-route cache file only. It returns null when the route is not cached;
		/// unlike GetRouteDataAsync it never falls back to the cloud.
		/// </summary>
		public async Task<Route> GetLocalRouteDataAsync(string routeId) {
			Route route = null;
			try {
				if (!String.IsNullOrEmpty(routeId)) {
					string routeFile = String.Format("route_{0}", routeId);
					route = await JsonCache.GetFromCache<Route>(_folder, routeFile);
				}
			}
			catch (Exception ex) { Logger.WriteLine(ex); }

			return route;
		}

        /// <summary>
        /// When both bounds are given, only rows starting before first or after last are requested.
        /// Otherwise all of the user's rows are. Both queries return the 20 newest by createdAt,
        /// and the method returns null when offline or on error.
        /// </summary>
        private async Task<List<RouteInfo>> LoadRouteHistoryForUserFromCloudAsync (DateTimeOffset? first, DateTimeOffset? last)
        {
            try
            {
                if (CommonState.IsOnline)
                {
                    if (first.HasValue && first.HasValue && last.HasValue && last.HasValue) {
						return await CommonState.Account.Routes._routeInfoTable.Where(r => r.userId == _userId && (r.startTime < first.Value || r.startTime > last.Value)).OrderByDescending(r => r.createdAt).Take(20).ToListAsync();
					}
                    return await CommonState.Account.Routes._routeInfoTable.Where(r => r.userId == _userId).OrderByDescending(r => r.createdAt).Take(20).ToListAsync();
                }
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// Returns every route with this activity type, newest first, with no size limit. It
        /// returns null when offline or on any error.
        /// </summary>
        public async Task<MobileServiceCollection<Route, Route>> SearchByActivityQuery(int activityTypeId)
        {
            try
            {
                if (CommonState.IsOnline)
                {
                    return await _routeTable.Where(r => r.activityTypeId == activityTypeId).OrderByDescending(r => r.createdAt).ToCollectionAsync();
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Matches routes whose city or name contains the query, giving the 20 newest. The null
        /// check on name is part of the query filter; city has no such check.
        /// </summary>
        public async Task<MobileServiceCollection<Route, Route>> SearchByQuery(string query)
        {
            try
            {
                return await _routeTable.Where(r =>
                   r.city.Contains(query) ||
                   (r.name != null && r.name.Contains(query))
                    ).OrderByDescending(r => r.createdAt).Take(20).ToCollectionAsync();
            }
            catch { }
			return null;
		}
        /// <summary>
        /// An exact match on countryIso, newest first, with no size limit. Errors return null
        /// without logging.
        /// </summary>
        public async Task<MobileServiceCollection<Route, Route>> SearchByCountryIso(string countryIso)
        {
            try
            {
                return await _routeTable.Where(r =>
                   r.countryIso == countryIso
                    ).OrderByDescending(r => r.createdAt).ToCollectionAsync();
            }
            catch { }
			return null;
		}

        /// <summary>
        /// Runs only when the account is registered in the database and the device is online. Each
        /// route without an id is inserted. On success its details are cached and it, or its
        /// primary route, is favorited. Once the loop ends, the catalog is saved and one route is
        /// posted.
        /// </summary>
        public async Task UploadMissingRoutesAsync()
        {
            if (!(CommonState.Account.IsRegisteredAndAddedToDatabase && CommonState.IsOnline)) {
                return;
            }
            if (UserRoutes != null && UserRoutes.Count > 0) {
                Route lastRouteInsertedToday = null;
                bool dirty = false;
                foreach (Route route in UserRoutes) {
                    // Each route has its own try block, so one failed insert or favorite does not
                    // stop the remaining uploads.
                    try {
                        if (route.id == null) {
                            await InsertAsync(route);
                            if (route.id != null) {
                                if (route.IsLoadedDetails) {
                                    String routeFile = String.Format("route_{0}", route.id);
                                    await JsonCache.Set<Route>(_folder, routeFile, route);
                                }
                                // Only the latest route from today is posted. If routes from 09:00
                                // and 17:00 today both upload, only the 17:00 one is handed to
                                // CommonState.OnPostRoute, and only once the loop is done.
                                if (route.startTime.Date == DateTimeOffset.Now.Date) {
                                    // Keep to post at the end
                                    if (lastRouteInsertedToday == null || route.startTime > lastRouteInsertedToday.startTime) {
                                        lastRouteInsertedToday = route;
                                    }
                                }
                                dirty = true;

                                // For a repeated route, the primary route it refers to is
                                // favorited instead. If that route cannot be found, the new route
                                // itself is favorited.
                                Route favRoute = route;
                                if (route.refId != null) {
                                    Route primaryRoute = await GetPrimaryRouteAsync(route);
                                    if (primaryRoute != null) {
                                        favRoute = primaryRoute;
                                    }
                                }
                                await AddFavoriteAsync(favRoute);
                            }
                        }
                    } catch (Exception ex) { Logger.WriteLine(ex); }
                }
                if (dirty) {
					await SaveUserRoutesAsync();
					if (lastRouteInsertedToday != null) {
						Logger.WriteLine("POSTING ROUTE {0} {1}", lastRouteInsertedToday.id, lastRouteInsertedToday.startTime);
						CommonState.OnPostRoute(lastRouteInsertedToday);
					}
				}
			}
		}

        /// <summary>
        /// Rewrites each local catalog that holds this route. Then, only when registration is
        /// complete and the device is online, it pushes the route to the table. The return there
        /// leaves the method entirely, so the Nearby notification fires only in that online case.
        /// </summary>
        public async Task UpdateAsync(Route route)
		{
            try
            {
                if (route != null && route.id != null)
                {
                    if (Nearby.Any(r => r.id == route.id))
                    {
                        await SaveAsync(_catalogNearby, Nearby);
                    }
                    if (UserRoutes.Any(r => r.id == route.id))
                    {
                        await SaveAsync(_catalogUser, UserRoutes);
                    }
	                try {
						if (!CommonState.Account.IsRegistrationComplete || !CommonState.IsOnline) {
		                    return;
						}
		                if (route.id != null)
		                {
		                    await _routeTable.UpdateAsync(route);
		                }
	                }
	                catch (Exception ex) { Logger.WriteLine(ex); }
	                OnPropertyChanged(nameof(Nearby));
                }
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
        }

        /// <summary>
        /// Checks the id list only, so it works before Favorite is loaded. A route with a null id
        /// is never a favorite, and a null route throws.
        /// </summary>
        public bool IsFavorite(Route route)
        {
            if (route.id != null && FavoriteIds.Contains(route.id)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// New favorites go to the front of both lists. Both cache files are written, and both this
        /// model and the route are notified so that bound views update. Duplicates and routes
        /// without an id are ignored.
        /// </summary>
        public async Task AddFavoriteAsync(Route route)
        {
            if (route != null && route.id != null && !IsFavorite(route)) {
                FavoriteIds.Insert(0, route.id);
                // Loads any cached favorites first. Otherwise the save below would replace the
                // cached catalog with a list holding only the new route.
                if (Favorite.Count == 0) {
                    await LoadFavoritesAsync();
                }
                Favorite.Insert(0, route);
                await JsonCache.Set<string[]>(_folder, _catalogFavoriteIds, FavoriteIds.ToArray());
                await SaveAsync(_catalogFavorite, Favorite);
                NotifyPropertyChanged(nameof(Favorite), nameof(FavoriteIds));
                route.NotifyPropertyChanged(nameof(Route.IsFavorite));
            }
        }

        /// <summary>
        /// Removes the route only when its id is in FavoriteIds and a matching route is in
        /// Favorite. If Favorite has not been loaded, the id stays and nothing changes.
        /// </summary>
        public async Task DelFavoriteAsync(Route route)
        {
            if (route != null && route.id != null && IsFavorite(route)) {
                Route favorite = Favorite.FirstOrDefault(r => r.id == route.id);
                if (favorite != null){
                    FavoriteIds.Remove(favorite.id);
                    Favorite.Remove(favorite);
                    await JsonCache.Set<string[]>(_folder, _catalogFavoriteIds, FavoriteIds.ToArray());
                    // The write goes straight through JsonCache instead of SaveAsync because
                    // SaveAsync skips empty lists. Removing the last favorite must still write an
                    // empty catalog.
                    await JsonCache.Set<Route[]>(_folder, _catalogFavorite, Favorite.ToArray());
                    NotifyPropertyChanged(nameof(Favorite), nameof(FavoriteIds));
                    route.NotifyPropertyChanged(nameof(Route.IsFavorite));
                }
            }
        }

        /// <summary>
        /// Resolves the route that refId points to by searching UserRoutes, then Nearby, then
        /// Favorite, and only then the cloud. It returns null when refId is null or the route is
        /// not found anywhere.
        /// </summary>
        public async Task<Route> GetPrimaryRouteAsync(Route route)
        {
            if (route != null && route.refId != null ) {
                // Check User Routes
                Route primary = null;
                primary = UserRoutes.FirstOrDefault(r => r.id == route.refId);
                if (primary != null)
                {
                    return primary;
                }
                primary = Nearby.FirstOrDefault(r => r.id == route.refId);
                if (primary != null)
                {
                    return primary;
                }
                primary = Favorite.FirstOrDefault(r => r.id == route.refId);
                if (primary != null)
                {
                    return primary;
                }
                if (primary == null) {
                    var result = await LoadRouteByRefFromCloudAsync(route);
                    if (result != null && result.Count > 0)
                    {
                        return result.FirstOrDefault();
                    }
                }
            }
            return null;
        }

        #region Route Tracking

        /// <summary>
        /// Keeps the points at indices 0, k, 2k and so on, plus the final point when it falls
        /// between those. k is 2 below 200 points, otherwise count/100. Six points give indices 0,
        /// 2, 4 and 5. Null input or fewer than 2 points gives an empty list.
        /// </summary>
        public static IEnumerable<TrackingLocation> ReduceBySpeed(IEnumerable<TrackingLocation> locations)
        {
			List<TrackingLocation> result = new List<TrackingLocation>();
			int count = locations == null ? 0 : locations.Count();
			if (locations == null || count < 2) {
				return result;
			}
			int skipInterval = count < 200 ? 2 : count / 100;
			
			double min = locations.Min(s => s.Speed);
	        double max = locations.Max(s => s.Speed);
	        double minThreshold = double.MaxValue;
	        double maxThreshold = 0.0;

			TrackingLocation last = null, location = null;
			for (int i = 0; i < count; i++) {
				location = locations.ElementAt(i);

				if (location.Speed < min) { min = location.Speed; }
				if (location.Speed > max) { max = location.Speed; }
				if (location.Speed < minThreshold) { minThreshold = location.Speed; }
				if (location.Speed > maxThreshold) { maxThreshold = location.Speed; }
				last = location;
				if (i % skipInterval == 0) {
                    double threshold = (minThreshold + maxThreshold) / 2;
					location = locations.ElementAt(i);
					result.Add(location);
					last = null;
                    minThreshold = double.MaxValue;
                    maxThreshold = 0;
				}
			}
			if (last != null) {
                double threshold = (minThreshold + maxThreshold) / 2;
				result.Add(location);
				last = null;
                minThreshold = double.MaxValue;
	            maxThreshold = 0;
			}

			return result;
		}

		/// <summary>
		/// Splits points into runs that share an activity. A new segment starts at the first point,
		/// at every change of activity, and where the distance from prev is over 1000. Each segment
		/// records its first point's time. Empty input gives an empty list.
		/// </summary>
		public static List<ActivitySegment> ParseSegments(IList<TrackingLocation> locations) 
		{
			List<ActivitySegment> segments = new List<ActivitySegment>();
			ActivitySegment segment = null;
			TrackingLocation prev = null;
			foreach(TrackingLocation location in locations) {
				// Check if we need to start a new segment
				if (segment == null || 
					segment.activityTypeId != location.activityTypeId ||
                    // Activity change or big jump
				    (prev != null && MathHelper.CalculateDistance(prev.Latitude, prev.Longitude, location.Latitude, location.Longitude) > 1000)) {
					segment = new ActivitySegment { seq = 0, activityTypeId = location.activityTypeId, startTime = location.Time, locations = new List<TrackingLocation>() };
					segments.Add(segment);
					// Reset prev
					prev = null;
				}
				segment.locations.Add(location);
				if (segment.locations.Count > 1) {
					prev = segment.locations[segment.locations.Count - 2];
				} else {
					prev = null;
				}
			}
			return segments;
		}

		/// <summary>
		/// Parses the points for this activity with the minimum point limits and keeps only the
		/// last resulting route. It is added unless UserRoutes already has one for the same user,
		/// activity and start time, which stops the same recording being appended twice. It then
		/// saves the catalog and requests a map image.
		/// </summary>
		public async Task AppendRouteAsync(IList<TrackingLocation> locations, ActivityType activityType) {
			if (locations != null && locations.Count > 0 && activityType != null)
			{
				List<Route> routes = ParseRoutes(locations, _userId, MIN_ROUTE_POINTS_ORIGINAL, MIN_ROUTE_POINTS_REDUCED, activityType);
				if (routes != null && routes.Count > 0) {
					Route route = routes.LastOrDefault();
					if (route != null) {
						var alreadyAdded = UserRoutes.Any(r => r.userId == _userId && r.activityTypeId == activityType.activityTypeId && r.startTime == route.startTime);
						if (!alreadyAdded) {
							// Check if user was repeating a route
							if (selectedRoute != null && selectedRoute.id != null) {
								// Links the new route to the selected route.
								// UploadMissingRoutesAsync later uses that link to favorite the
								// primary route.
								route.refId = selectedRoute.id;
							}
							UserRoutes.Add(route);

							if (route.id != null && route.IsLoadedDetails) {
								String routeFile = String.Format("route_{0}", route.id);
								await JsonCache.Set<Route>(_folder, routeFile, route);
							}

							await SaveUserRoutesAsync();
							GetRouteImageAsync(route);
						}
					}
				}
			}
		}

		/// <summary>
		/// Asks GeoHelper for a map image of the route's encoded points. When the stream has
		/// content, it writes the image to routes/images under a name built from the user id
		/// without prefix, the activity id and the start time, replacing any file of the same name.
		/// </summary>
		public async Task GetRouteImageAsync(Route route) {
			using (Stream imageStream = await GeoHelper.GetGoogleStaticMapAsync(route.encPoints, null)) {
				if (imageStream != null && imageStream.Length > 0) {
					string routeImageFileName = String.Format("tmpRoute_{0}_{1}_{2:yyyyMMddhhmmssffff}.png",
						route.userId.Substring(USER_ID_PREFIX.Length).ToLower(),
						route.activityTypeId,
						route.startTime);
					using (Stream fs = await (await (await (await FileSystem.Current.LocalStorage.CreateFolderAsync(_folder, CreationCollisionOption.OpenIfExists))
						.CreateFolderAsync(_imagesFolderName, CreationCollisionOption.OpenIfExists))
						.CreateFileAsync(routeImageFileName, CreationCollisionOption.ReplaceExisting))
						.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
					{
						await imageStream.CopyToAsync(fs);
						fs.Flush();
					}
				}
			}
		}

		/// <summary>
		/// Builds one Route per segment that survives the filters: at least 2 raw points, the
		/// optional raw and reduced minimums, and the optional activity filter. A zero minimum
		/// disables that check. Each route carries distance, elevation, speed, duration, a center
		/// and radius, and two encodings of the reduced points.
		/// </summary>
		public static List<Route> ParseRoutes(IList<TrackingLocation> locations, string userId = null, int minPointsOriginal = 0, int minPointsReduced = 0, ActivityType filterActivity = null) {
			List<Route> result = new List<Route>();
			List<ActivitySegment> segments = ParseSegments(locations);
			foreach (ActivitySegment segment in segments) {
				if (segment.locations.Count < 2 || (minPointsOriginal > 0 && segment.locations.Count < minPointsOriginal)) {
					Logger.WriteLine(String.Format("SKIP TOO FEW {0} POINTS", segment.locations.Count));
					continue;
				}
				if (filterActivity != null && filterActivity.activityTypeId != segment.activityTypeId) {
					continue;
				}
				// Douglas–Peucker reduction with a tolerance of 0.00015. The reduced points feed
				// the center, radius and encodings, while the distance and elevation stats use all
				// raw points.
				List<TrackingLocation> reducedPointList = RamerDouglasPeucker.DouglasPeuckerReduction(segment.locations, 0.00015);
				if (reducedPointList.Count < 2 || (minPointsReduced > 0 && reducedPointList.Count < minPointsReduced)) {
					Logger.WriteLine(String.Format("SKIP TOO FEW REDUCED {0} POINTS", reducedPointList.Count));
					continue;
				}
			
				TrackingLocation locationFirst = segment.locations.First();
				Route route = new Route { userId = userId, activityTypeId = segment.activityTypeId, startTime = segment.startTime, lat = locationFirst.Latitude, lon = locationFirst.Longitude};
				TrackingLocation last = null;
				double maxElevation = 0;
				double minElevation = double.MaxValue;
				double maxSpeed = 0;
				double avgSpeed = 0;
				int speedSamples = 0;
				foreach (TrackingLocation current in segment.locations)
				{
					// Stats are taken over consecutive pairs, so the first point's altitude and
					// speed never enter max, min or average. Gain adds only rises: altitudes 100,
					// 110, 105, 120 give 10+15=25. Altitudes of zero or below are left out of min
					// and max.
					if (last != null) {
						route.distance += MathHelper.CalculateDistance(current.Latitude, current.Longitude, last.Latitude, last.Longitude);
						double dElevation = current.Altitude - last.Altitude;
						route.elevationGain += (dElevation > 0.0 ? dElevation : 0.0);
						if (current.Altitude > 0 && current.Altitude > maxElevation)
							maxElevation = current.Altitude;
						if (current.Altitude > 0 && current.Altitude < minElevation)
							minElevation = current.Altitude;
						if (current.Speed > maxSpeed)
							maxSpeed = current.Speed;
						if (current.Speed > 0)
							avgSpeed += (current.Speed - avgSpeed) / ++speedSamples;
					}
					last = current;
				}
				// The MaxValue start value means no positive altitude was seen, and then 0 is
				// stored.
				route.minElevation = minElevation == double.MaxValue ? 0 : minElevation;
				route.maxElevation = maxElevation;
				route.maxSpeed = maxSpeed;
				route.averageSpeed = avgSpeed;
				// Duration is in seconds from the first to the last raw point. bestTime starts
				// equal to it.
				route.duration = (segment.locations.Last().Time - locationFirst.Time).TotalSeconds;
				route.bestTime = route.duration;
				// The center comes from the reduced points, and the radius is the greatest
				// distance from that center to any reduced point.
				Point path_center = MathHelper.GetBoundingCircleCenter(reducedPointList);
				route.centerLat = path_center.Latitude;
				route.centerLon = path_center.Longitude;
				foreach(TrackingLocation loc in reducedPointList) {
					double radius = MathHelper.CalculateDistance(path_center.Latitude, path_center.Longitude, loc.Latitude, loc.Longitude);
					if (route.radius < radius)
						route.radius = radius;
				}
				route.encPoints = GeoHelper.EncodeGooglePolyline(reducedPointList);
				route.encDetails = GeoHelper.EncodeCompressed(reducedPointList);

				result.Add(route);
				Logger.WriteLine(String.Format("POINTS {0} REDUCED {1} bytes {2}", segment.locations.Count, reducedPointList.Count,route.encDetails.Length));
            }
			return result;
        }

        #endregion Route Tracking

        /// <summary>
        /// Fills AllCountries and AllActivities from the cache first. When online, activities and
        /// then countries are refreshed from the HTTP API, each through JsonCache so the cache file
        /// is updated as well. Non-empty results replace the collections; empty ones leave them
        /// unchanged.
        /// </summary>
        public async Task LoadCountriesFromApi()
        {
            try {
                await CacheDataLoader.LoadAsync(
                    () => {
                        return JsonCache.GetFromCache<List<RouteCountries>>(_folder, _countryRoutes);
                    },
                    (List<RouteCountries> result) => {
                        if (result != null && result.Count > 0) {
                            AllCountries = new ObservableCollection<RouteCountries>(result);
                        }
                    });
                await CacheDataLoader.LoadAsync(
                    () => {
                        return JsonCache.GetFromCache<List<RouteActivity>>(_folder, _activityRoutes);
                    },
                    (List<RouteActivity> result) => {
                        if (result != null && result.Count > 0) {
                            AllActivities = new ObservableCollection<RouteActivity>(result);
                        }
                    });
                if (CommonState.IsOnline) {
                    await CacheDataLoader.LoadAsync(
                        () => {
                            return JsonCache.GetAsync<List<RouteActivity>>(_folder, _activityRoutes,
                                () => {
                                    return LoadRouteActivitiesAsync();
                                }, null, true);
                        },
                        (List<RouteActivity> result) => {
                            if (result != null && result.Count > 0) {
                                AllActivities = new ObservableCollection<RouteActivity>(result);
                            }
                        });
                    await CacheDataLoader.LoadAsync(
                        () => {
                            return JsonCache.GetAsync<List<RouteCountries>>(_folder, _countryRoutes,
                                () => {
                                    return LoadRouteCountriesAsync();
                                }, null, true);
                        },
                        (List<RouteCountries> result) => {
                            if (result != null && result.Count > 0) {
                                AllCountries = new ObservableCollection<RouteCountries>(result);
                            }
                        });
                }
			} catch (Exception ex) { Logger.WriteLine(ex); }

        }

        /// <summary>
        /// Sends GET api/1.0/trails with a JSON Accept header and the X-ApiKey header, then
        /// deserializes an array of RouteCountries. It returns null for a failed status, an empty
        /// array or any exception.
        /// </summary>
        public async Task<List<RouteCountries>> LoadRouteCountriesAsync()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(CommonState.API_ROUTES);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("X-ApiKey", CommonState.API_ROUTES_KEY);

                    HttpResponseMessage response = await client.GetAsync("api/1.0/trails");
                    if (response.IsSuccessStatusCode)
                    {
                        // Get the content of the response
                        string data = await response.Content.ReadAsStringAsync();
                        RouteCountries[] routeData = JsonConvert.DeserializeObject<RouteCountries[]>(data);
                        if (routeData != null && routeData.Length > 0)
                        {
                             return new List<RouteCountries>(routeData);
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// Same request pattern as the country list, against api/1.0/activity. It returns null when
        /// the response is not successful, holds no entries, or throws.
        /// </summary>
        public async Task<List<RouteActivity>> LoadRouteActivitiesAsync()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(CommonState.API_ROUTES);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("X-ApiKey", CommonState.API_ROUTES_KEY);

                    HttpResponseMessage response = await client.GetAsync("api/1.0/activity");
                    if (response.IsSuccessStatusCode)
                    {
                        // Get the content of the response
                        string data = await response.Content.ReadAsStringAsync();
                        RouteActivity[] routeData = JsonConvert.DeserializeObject<RouteActivity[]>(data);
                        if (routeData != null && routeData.Length > 0)
                        {
                            return new List<RouteActivity>(routeData);
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// A plain dictionary keyed by activityTypeId, filled by LoadRoutesByActivity. Neither
        /// updating it nor its setter notifies bindings.
        /// </summary>
        private Dictionary<int, List<Route>> _routesByActivity = new Dictionary<int, List<Route>>();
        public Dictionary<int, List<Route>> RoutesByActivity
        {
            get { return _routesByActivity; }
            set { _routesByActivity = value; }
        }

        /// <summary>
        /// Reads the cache file routesByActivity_{id}, then refreshes it through the API. Each
        /// non-empty result replaces the dictionary entry for the activity, so the later refresh
        /// wins over the cached list.
        /// </summary>
        public async Task LoadRoutesByActivity(ActivityType activity) {
            string routesFile = String.Format("routesByActivity_{0}", activity.activityTypeId);
            await CacheDataLoader.LoadCacheThenRefreshAsync(
                () => {
                    return JsonCache.GetFromCache<List<Route>>(_folder, routesFile);
                },
                () => {
                    // Force refresh in future instead of offset
                    return JsonCache.GetAsync<List<Route>>(_folder, routesFile,
                        () => {
                            return LoadRoutesByActivityAsync(activity);
                        }, DateTime.Now.AddDays(1), false);
                },
                (List<Route> result) => {
                    if (result != null && result.Count > 0) {
                        if (!RoutesByActivity.Keys.Contains(activity.activityTypeId)) {
                            RoutesByActivity.Add(activity.activityTypeId, result);
                        }
                        else {
                            RoutesByActivity[activity.activityTypeId] = result;
                        }
                    }
                }
            ); 
        }
        /// <summary>
        /// Builds api/1.0/activity/{lowercase canonicalName}, with /skip appended when given. For
        /// example, canonicalName "Running" with skip 20 gives api/1.0/activity/running/20. It
        /// returns null on failure or when no routes come back.
        /// </summary>
        public async Task<List<Route>> LoadRoutesByActivityAsync(ActivityType activity, int? skip = null)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(CommonState.API_ROUTES);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("X-ApiKey", CommonState.API_ROUTES_KEY);

                    string resourceString = String.Format("api/1.0/activity/{0}",
                     activity.canonicalName.ToLower()
                    );
                    if (skip != null) {
                        resourceString += "/" + skip.Value;
                    }
                    HttpResponseMessage response = await client.GetAsync(resourceString);
                    if (response.IsSuccessStatusCode)
                    {
                        // Get the content of the response
                        string data = await response.Content.ReadAsStringAsync();
                        IEnumerable<Route> apiData = ParseApiResults(data);
                        if (apiData != null && apiData.Count() > 0)
                        {
                            return new List<Route>(apiData);
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// A plain dictionary keyed by the country code exactly as LoadRoutesByCountry receives it,
        /// while the cache file name uses the lower-cased code. It raises no change notifications.
        /// </summary>
        private Dictionary<string, List<Route>> _routesByCountry = new Dictionary<string, List<Route>>();
        public Dictionary<string, List<Route>> RoutesByCountry
        {
            get { return _routesByCountry; }
            set { _routesByCountry = value; }
        }
        /// <summary>
        /// countryIso must not be null: ToLower throws before the null check in
        /// LoadRoutesByCountryAsync is reached. The cached list and then the API list each replace
        /// the entry for this code when non-empty.
        /// </summary>
        public async Task LoadRoutesByCountry(string countryIso) {
            string routesFile = String.Format("routesByCountry_{0}", countryIso.ToLower());
            await CacheDataLoader.LoadCacheThenRefreshAsync(
                () => {
                    return JsonCache.GetFromCache<List<Route>>(_folder, routesFile);
                },
                () => {
                    // Force refresh in future instead of offset
                    return JsonCache.GetAsync<List<Route>>(_folder, routesFile,
                        () => {
                            return LoadRoutesByCountryAsync(countryIso);
                        }, DateTime.Now.AddDays(1), false);
                },
                (List<Route> result) => {
                    if (result != null && result.Count > 0) {
                        if (!RoutesByCountry.Keys.Contains(countryIso)) {
                            RoutesByCountry.Add(countryIso, result);
                        }
                        else {
                            RoutesByCountry[countryIso] = result;
                        }
                    }
                }
            ); 
        }

        /// <summary>
        /// Returns null at once for a null or empty code. Otherwise it requests
        /// api/1.0/country/{lowercase code}, so "DE" with skip 40 becomes api/1.0/country/de/40.
        /// </summary>
        public async Task<List<Route>> LoadRoutesByCountryAsync(string countryIso, int? skip = null)
        {
            if (String.IsNullOrEmpty(countryIso)) {
                return null;
            }
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(CommonState.API_ROUTES);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Add("X-ApiKey", CommonState.API_ROUTES_KEY);

                    string resourceString = String.Format("api/1.0/country/{0}",
                     countryIso.ToLower()
                    );
                    if (skip != null) {
                        resourceString += "/" + skip.Value;
                    }
                    HttpResponseMessage response = await client.GetAsync(resourceString);
                    if (response.IsSuccessStatusCode)
                    {
                        // Get the content of the response
                        string data = await response.Content.ReadAsStringAsync();
                        IEnumerable<Route> apiData = ParseApiResults(data);
                        if (apiData != null && apiData.Count() > 0)
                        {
                            return new List<Route>(apiData);
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// Deserializes a JSON array of routes. With NullValueHandling.Ignore, JSON nulls leave the
        /// Route property at its default instead of assigning null. Malformed JSON is logged and
        /// null is returned.
        /// </summary>
        public static IEnumerable<Route> ParseApiResults(string data)
        {
            try
            {
                return JsonConvert.DeserializeObject<Route[]>(
                    data,
                    new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
            return null;
        }
	}
}
