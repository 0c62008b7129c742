/*
 * Keeps the current user's list of LocationSources rows, one per tracked day, cached as JSON in
 * the tracking folder and refreshed from the service table. It also moves each day's tracking file
 * between the phone and the service. LoadLocalAsync reads only the cache, while LoadAsync reads
 * the cache and then refreshes through JsonCache.GetAsync, with a table query as the source.
 * LoadTrackingLocationsAsync finds a day's row, then downloads, unzips and reads its points.
 * UploadTrackingLocationsAsync zips a saved day, inserts or updates its row, sends the zip when
 * the row has a fileUrl, and rewrites the cache that the load methods read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PCLStorage;

namespace BelroVik
{
    // The tracking files of a user kept on the service: one LocationSources row per day, pointing at the zipped
    // tracking_{user}_{yyyyMMdd}.json of TrackingLocationModel (uploaded to the row's fileUrl).
    public class LocationSourcesDataModel : ViewModel
    {
        /// <summary>
        /// _userId is the full id that rows are filtered and written with; _user is the same id
        /// with its first seven characters cut off, and only file names use it.
        /// </summary>
        private string _userId;
        private string _user;
        private string _cacheFile;

        private DataLoader CacheDataLoader { get; set; }

        ObservableCollection<LocationSources> _items = new ObservableCollection<LocationSources>();
        public ObservableCollection<LocationSources> Items
        {
            get { return _items; }
            set { SetValue(ref _items, value, nameof(Items)); }
        }

        public LocationSourcesDataModel(string userId)
        {
            _userId = userId;
            // Only the length of "Winter:" is removed; the prefix itself is not checked. For
            // example, "Winter:abc" gives "abc" and the cache file "locationSources_abc". An id
            // shorter than seven characters throws ArgumentOutOfRangeException.
            _user = userId.Substring("Winter:".Length);
            _cacheFile = "locationSources_" + _user;
            CacheDataLoader = new DataLoader(true);
        }

        /// <summary>
        /// For user "abc" this yields "tracking_abc_" followed by the eight-digit year, month and
        /// day. date.Date drops the time of day but keeps the date as seen in the value's own
        /// offset.
        /// </summary>
        private string TrackingFile(DateTimeOffset date) => string.Format("tracking_{0}_{1:yyyyMMdd}", _user, date.Date);

        public async Task LoadLocalAsync()
        {
            await CacheDataLoader.LoadAsync(
                () => JsonCache.GetFromCache<List<LocationSources>>(TrackingLocationModel.trackingFolder, _cacheFile),
                (result) =>
                {
                    // An empty or missing cache leaves Items as it was instead of clearing it.
                    if (result != null && result.Count > 0)
                    {
                        Items = new ObservableCollection<LocationSources>(result);
                    }
                });
        }

        public async Task LoadAsync()
        {
            // The first delegate reads the cache, and the second loads through JsonCache with
            // LoadFromCloudAsync as the source. The same callback handles each result and skips
            // null or empty ones, so a failed or offline cloud load keeps the cached items.
            await CacheDataLoader.LoadCacheThenRefreshAsync(
                () => JsonCache.GetFromCache<List<LocationSources>>(TrackingLocationModel.trackingFolder, _cacheFile),
                () => JsonCache.GetAsync<List<LocationSources>>(TrackingLocationModel.trackingFolder, _cacheFile, () => LoadFromCloudAsync(), null, true),
                (result) =>
                {
                    if (result != null && result.Count > 0)
                    {
                        Items = new ObservableCollection<LocationSources>(result);
                    }
                });
        }

        private async Task<List<LocationSources>> LoadFromCloudAsync()
        {
            try
            {
                // When offline or after a logged exception this returns null, which the LoadAsync
                // callback ignores.
                if (CommonState.IsOnline)
                {
                    // Filters on the full _userId, the same value UploadTrackingLocationsAsync
                    // writes into new rows.
                    return await CommonState._locationSourcesTable.Where(l => l.userId == _userId).LoadAllAsync(1000);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }
            return null;
        }

        // Downloads and unzips the tracking file of the date into the tracking folder, and reads it.
        public async Task<List<TrackingLocation>> LoadTrackingLocationsAsync(DateTimeOffset date)
        {
            // Rows are loaded only when the list is empty, so repeated calls reuse the list
            // already in Items.
            if (Items.Count == 0)
            {
                await LoadAsync();
            }

            var file = TrackingFile(date);
            // A row without a URL cannot be downloaded, so a day whose row lacks fileUrl returns
            // null, the same as a day with no row.
            var source = Items.FirstOrDefault(l => l.fileName == file + ".json.zip" && !string.IsNullOrEmpty(l.fileUrl));
            if (source == null)
            {
                return null;
            }

            var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(TrackingLocationModel.trackingFolder, CreationCollisionOption.OpenIfExists);
            // The unzip runs only after the download succeeds. Either step failing returns null,
            // so callers cannot tell a failure from a missing day.
            if (!await StorageHelper.DownloadFileAsync(folder, source.fileUrl, source.fileName)
                || string.IsNullOrEmpty(await StorageHelper.UnzipFileAsync(folder, source.fileName)))
            {
                return null;
            }

            // The unzipped points are read under the bare file name, the same key
            // UploadTrackingLocationsAsync reads them with before zipping.
            return await JsonCache.GetFromCache<List<TrackingLocation>>(TrackingLocationModel.trackingFolder, file);
        }

        // Zips the saved tracking of the date, records it in the LocationSources table and uploads it to the row's fileUrl.
        public async Task UploadTrackingLocationsAsync(DateTimeOffset date)
        {
            // Unregistered accounts and offline devices return here without logging anything.
            if (!CommonState.Account.IsRegisteredAndAddedToDatabase || !CommonState.IsOnline)
            {
                return;
            }

            try
            {
                var file = TrackingFile(date);
                var locations = await JsonCache.GetFromCache<List<TrackingLocation>>(TrackingLocationModel.trackingFolder, file);
                // A day with no saved points gets no row and no upload.
                if (locations == null || locations.Count == 0)
                {
                    return;
                }

                var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(TrackingLocationModel.trackingFolder, CreationCollisionOption.OpenIfExists);
                // The row's fileName below expects this to produce the file name plus ".json.zip"
                // in the same folder.
                await StorageHelper.ZipFileAsync(folder, file + ".json");

                // Reusing a row with the same file name makes repeat uploads of a day update that
                // row rather than add a new one.
                var source = Items.FirstOrDefault(l => l.fileName == file + ".json.zip");
                if (source == null)
                {
                    source = new LocationSources { userId = _userId, activityTime = date.Date, fileName = file + ".json.zip" };
                }
                // The row's distance is the last point's cumulative distance after recalculation,
                // and its position is the first point. The count check above guarantees Last and
                // [0] have a point to read.
                source.distance = MathHelper.RecalculateDistance(locations).Last().Distance;
                source.latitude = locations[0].Latitude;
                source.longitude = locations[0].Longitude;

                // Id 0 marks a row that has never been inserted. Items.Add runs only after the
                // insert returns, so a failed insert adds nothing locally and a later sync retries
                // the day.
                if (source.Id == 0)
                {
                    await CommonState._locationSourcesTable.InsertAsync(source);
                    Items.Add(source);
                }
                else
                {
                    await CommonState._locationSourcesTable.UpdateAsync(source);
                }

                // The URL comes from the row as returned by the table. Without one the row is
                // still kept, but no file is sent.
                if (!string.IsNullOrEmpty(source.fileUrl))
                {
                    await StorageHelper.UploadFileAsync(folder, source.fileName, source.fileUrl);
                }

                // The upload date is recorded whether or not a file was sent.
                CommonState.Settings.LastLocationUploadDate = DateTime.Now;
                // Rewriting the cache lets LoadLocalAsync see a newly added row.
                await JsonCache.Set(TrackingLocationModel.trackingFolder, _cacheFile, Items.ToArray());
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }
        }

        // Uploads the saved tracking days that have no LocationSources row yet.
        public async Task SyncMissingTrackingAsync()
        {
            IList<IFile> files;
            try
            {
                // Any failure, including a missing folder, is treated as having nothing to sync.
                var folder = await FileSystem.Current.LocalStorage.GetFolderAsync(TrackingLocationModel.trackingFolder);
                files = await folder.GetFilesAsync();
            }
            catch
            {
                return; // nothing tracked yet
            }

            var prefix = "tracking_" + _user + "_";
            // Only the current user's unzipped tracking files are considered.
            foreach (var f in files.Where(f => f.Name.StartsWith(prefix) && f.Name.EndsWith(".json")))
            {
                // Checks against Items as currently loaded. A row still at Id 0 does not count as
                // synced.
                if (Items.Any(l => l.fileName == f.Name + ".zip" && l.Id != 0))
                {
                    continue;
                }

                DateTime date;
                // Reads the eight characters after the prefix as the day, and names whose
                // characters do not parse are skipped. The DateTime converts to DateTimeOffset
                // with the local offset, so TrackingFile rebuilds the same name. Days are uploaded
                // one after another.
                if (DateTime.TryParseExact(f.Name.Substring(prefix.Length, 8), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    await UploadTrackingLocationsAsync(date);
                }
            }
        }
    }
}
