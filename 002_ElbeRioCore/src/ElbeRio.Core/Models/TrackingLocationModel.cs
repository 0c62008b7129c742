/*
 * Keeps one user's tracking points in an observable Items collection. Items is filled from a
 * per-day JSON cache file in the tracking folder and, when the cache lacks that day, from
 * LocationSources through JsonCache.GetAsync. The file name is tracking_, then the user id without
 * its first seven characters, then _ and the date as yyyyMMdd; SaveTodayTrackingAsync writes a
 * day's points back under the same name. The constructor creates the DataLoader and
 * LocationSources that the loads use. The query methods filter Items by lap window or by calendar
 * date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace BelroVik
{
    public class TrackingLocationModel : ViewModel
    {
        /// <summary>
        /// Cache folder used by every load and save; it is a mutable static, so a change applies to
        /// all instances.
        /// </summary>
        public static string trackingFolder = "tracking";

        private DataLoader CacheDataLoader { get; set; }

        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        /// <value>The user identifier.</value>
        public string UserId 
        {
            get => _userId;
            set => _userId = value;
        }

        public LocationSourcesDataModel LocationSources { get; set; }

        ObservableCollection<TrackingLocation> _items = new ObservableCollection<TrackingLocation>();
        public ObservableCollection<TrackingLocation> Items
        {
            get => _items; 
            set => SetValue(ref _items, value, nameof(Items), nameof(IsTrackingAvailable));
        }


        /// <summary>
        /// The Items setter names this property, so replacing the collection refreshes it.
        /// </summary>
        public bool IsTrackingAvailable
        {
            get
            {
                if(Items != null && Items.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        string _userId;
        double _distance;

        /// <summary>
        /// A deferred filter over the collection held in Items at call time, inclusive at both
        /// ends: it covers activityTime through activityTime plus Duration seconds, e.g. a Duration
        /// of 90 gives a 90-second window.
        /// </summary>
        public IEnumerable<TrackingLocation> GetTrackingLocationsByLap(Lap lap)
        {
            return this.Items.Where(t => t.Time >= lap.activityTime && t.Time <= (lap.activityTime + TimeSpan.FromSeconds(lap.Duration)));
        }

        /// <summary>
        /// Compares each point's Date in its own offset with date.Date, so points match by the
        /// calendar day as recorded, not by UTC.
        /// </summary>
        public IEnumerable<TrackingLocation> GetTrackingLocationsByDate(DateTimeOffset date)
        {
            return this.Items.Where(t => t.Time.Date == date.Date);
        }



        public TrackingLocationModel(string userId)
        {
            CacheDataLoader = new DataLoader(true);

            _userId = userId;

            LocationSources = new LocationSourcesDataModel(_userId);

            // Only the current user's sources are loaded locally; the call is not awaited, so it
            // may still be running when the constructor returns.
            if (CommonState.Account.IsCurrentUser(_userId))
            {
                LocationSources.LoadLocalAsync();
            }

        }


        public double distance 
        {
            get => _distance;
            set => SetValue(ref _distance, value, nameof(distance));
        }


        /// <summary>
        /// Loads in two steps. First it reads the cache file alone. If Items is then empty or has
        /// no point on the date, including when it still holds another day, JsonCache.GetAsync is
        /// tried with LoadAsync(date) as the source. Only a non-empty result replaces Items, so
        /// otherwise the previous contents stay.
        /// </summary>
        public async Task LoadByTimeAsync(DateTimeOffset date)
        {
            // Drops the first seven characters of the user id, so _userId must be at least that
            // long.
            var file = string.Format("tracking_{0}_{1:yyyyMMdd}", _userId.Substring("Winter:".Length), date.Date);
            await CacheDataLoader.LoadAsync(
                () => JsonCache.GetFromCache<List<TrackingLocation>>(trackingFolder, file),
                (result) =>
                {
                    if (result != null && result.Count > 0)
                    {
                        Items = new ObservableCollection<TrackingLocation>(result);
                    }
                });

            // if the file exists then check to make sure it has above date...exists but empty
            if (Items == null || Items.Count == 0 || !Items.Any(t => t.Time.Date == date.Date))
            {
                await CacheDataLoader.LoadAsync(
                    () => JsonCache.GetAsync<List<TrackingLocation>>(trackingFolder, file, () => LoadAsync(date)),
                    (result) =>
                    {
                        if (result != null && result.Count > 0)
                        {
                            Items = new ObservableCollection<TrackingLocation>(result);
                        }
                    });
            }
        }

        /// <summary>
        /// Cache-only variant of LoadByTimeAsync; a missing or empty file leaves Items unchanged.
        /// </summary>
        public async Task LoadLocalByTimeAsync(DateTimeOffset date)
        {
            var file = string.Format("tracking_{0}_{1:yyyyMMdd}", _userId.Substring("Winter:".Length), date.Date);
            await CacheDataLoader.LoadAsync(
                () => JsonCache.GetFromCache<List<TrackingLocation>>(trackingFolder, file),
                (result) =>
                {
                    if (result != null && result.Count > 0)
                    {
                        Items = new ObservableCollection<TrackingLocation>(result);
                    }
                });

        }



        /// <summary>
        /// Fallback source for JsonCache.GetAsync; failures are logged and turned into null, which
        /// the callback ignores.
        /// </summary>
        private async Task<List<TrackingLocation>> LoadAsync(DateTimeOffset date)
        {
            try
            {
                return await LocationSources.LoadTrackingLocationsAsync(date);
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }

            return null;
        }


        /// <summary>
        /// Writes only the points whose Date equals date.Date; with none, nothing is written and
        /// any existing file is left as it is. Errors, including a user id that is too short, are
        /// logged rather than thrown.
        /// </summary>
        public async Task SaveTodayTrackingAsync(DateTimeOffset date)
        {
            try
            {
                
                var locations = this.Items.Where(tracking => tracking.Time.Date == date.Date);
                if (locations != null && locations.Count() > 0)
                {
                    await JsonCache.Set(trackingFolder, string.Format("tracking_{0}_{1:yyyyMMdd}", _userId.Substring("Winter:".Length), date.Date), locations.ToArray());
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }
        }

        /// <summary>
        /// Uses the same inclusive window as GetTrackingLocationsByLap; a null track list or lap
        /// gives false.
        /// </summary>
        public static bool IsOverlappingExisting(IEnumerable<TrackingLocation> tracks, Lap lap)
        {
            if (tracks != null && lap != null)
            {
                return tracks.Any(l => l.Time >= lap.activityTime && l.Time <= (lap.activityTime + TimeSpan.FromSeconds(lap.Duration)));
            }
            return false;
        }

        /// <summary>
        /// Needs at least two points. Every point is cloned through a JSON round trip and added to
        /// the list. At each index divisible by interval, the clone's Speed becomes the midpoint of
        /// the lowest and highest speed since the last reset, the clone is added again, and the
        /// range resets.
        /// </summary>
        public async Task SaveSplitReportAsync()
        {
            if (Items == null || Items.Count < 2)
            {
                return;
            }

            // Step between averaged points: 2 below 200 points, otherwise the count divided by
            // 100, e.g. 450 points gives 4.
            var interval = Items.Count < 200 ? 2 : Items.Count / 100;


            var points = new List<TrackingLocation>();
            // fist to last location
            // split report
            var min = Items.Min(s => s.Speed);
            var max = Items.Max(s => s.Speed);

            var minLap = Double.MaxValue;
            var maxLap = 0.0;

            for (int i = 0; i < Items.Count; i++)
            {
                var current = this.Items[i];

                if (current.Speed < min)
                    min = current.Speed;
                if (current.Speed > max)
                    max = current.Speed;

                if (current.Speed < minLap)
                    minLap = current.Speed;
                if (current.Speed > maxLap)
                    maxLap = current.Speed;

                var c = JsonConvert.DeserializeObject<TrackingLocation>(JsonConvert.SerializeObject(current));

                points.Add(c);
                if ((i % interval) == 0)
                {
                    // At i = 0 the range holds only that point, so the midpoint equals its own
                    // speed; later, speeds of 4 and 6 since the last reset give 5.
                    var average = (minLap + maxLap) / 2;
                    c.Speed = average;
                    points.Add(c);
                    minLap = Double.MaxValue;
                    maxLap = 0.0;
                }
            }

            if(points.Count > 0)
            {
                var average = (minLap + maxLap) / 2;
                minLap = Double.MaxValue;
                maxLap = 0.0;
            }

        }


    }
}
