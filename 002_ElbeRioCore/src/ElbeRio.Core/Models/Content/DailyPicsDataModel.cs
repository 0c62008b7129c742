/*
 * The constructor fetches four Azure Mobile tables from CommonState.MobileService, and every query
 * method runs against them. Each feed, tag and comment load catches its exception, logs it and
 * returns null, so callers must handle null. The upload path runs in order. SaveImageAsync writes
 * the bytes locally and adds the pic to the "missing" cache. UploadAsync inserts the row when it
 * has no id, uploads the file when a fileUrl is set, and then drops the cache entry.
 * UploadMissingItemsAsync retries every queued pic, one at a time.
 */
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PCLStorage;

namespace BelroVik
{
    /// <summary>
    /// Photos of the day: the feeds of the user, friends and resorts, likes and comments, hash tags.
    /// Pictures are kept in the local folder "daypics" and listed in "missing" until uploaded.
    /// </summary>
    public class DailyPicsDataModel : ViewModel
    {
        /// <summary>
        /// This folder name is shared by SaveImageAsync, UploadAsync and the missing-list cache, so
        /// changing it strands pictures already saved.
        /// </summary>
        public static string picsFolder = "daypics";
        private static string _missingFile = "missing";
        /// <summary>
        /// The feed and tag queries pass this page size to ToCollectionAsync.
        /// </summary>
        private const int PageSize = 10;

        private IMobileServiceTable<DailyPics> _dailyPicsTable;
        private IMobileServiceTable<DailyPicTags> _dailyPicTagsTable;
        private IMobileServiceTable<DailyPicTagSummary> _dailyPicTagSummaryTable;
        private IMobileServiceTable<DailyPicComments> _dailyPicCommentsTable;

        /// <summary>
        /// Set while UploadMissingItemsAsync runs, so that a second call made meanwhile returns at
        /// once.
        /// </summary>
        private bool _isUploading;

        public DailyPicsDataModel()
        {
            _dailyPicsTable = CommonState.MobileService.GetTable<DailyPics>();
            _dailyPicTagsTable = CommonState.MobileService.GetTable<DailyPicTags>();
            _dailyPicTagSummaryTable = CommonState.MobileService.GetTable<DailyPicTagSummary>();
            _dailyPicCommentsTable = CommonState.MobileService.GetTable<DailyPicComments>();
        }

        #region Feeds

        public async Task<MobileServiceCollection<DailyPics, DailyPics>> LoadDailyPics(string userId, DateTimeOffset date)
        {
            try
            {
                // The day is taken in the caller's offset. For example, 15:30 at +01:00 gives
                // start 00:00 +01:00 and end 24 hours later. The filter below includes start and
                // excludes end.
                var start = new DateTimeOffset(date.Date, date.Offset);
                var end = start.AddDays(1);
                return await _dailyPicsTable
                    .Where(p => p.userId == userId && p.activityTime >= start && p.activityTime < end)
                    .OrderByDescending(p => p.createdAt).ToCollectionAsync(PageSize);
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        public async Task<MobileServiceCollection<DailyPics, DailyPics>> LoadUserPics(string userId)
        {
            try
            {
                // Pics are listed newest first.
                return await _dailyPicsTable.Where(p => p.userId == userId).OrderByDescending(p => p.createdAt).ToCollectionAsync(PageSize);
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        public async Task<MobileServiceCollection<DailyPics, DailyPics>> LoadResortPics(int resortId)
        {
            try
            {
                return await _dailyPicsTable.Where(p => p.resortId == resortId).OrderByDescending(p => p.createdAt).ToCollectionAsync(PageSize);
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// Pictures of the user and of the user's friends.
        /// </summary>
        public async Task<MobileServiceCollection<DailyPics, DailyPics>> LoadAllFriendsPics()
        {
            try
            {
                // The current user's own id always comes first. When Teams is null, only the
                // user's own pics are loaded.
                var userIds = new List<string> { CommonState.Account.UserProfile.userId };
                if (CommonState.Account.Teams != null)
                {
                    // Only Items is read, so pending friend requests add no ids.
                    userIds.AddRange(CommonState.Account.Teams.Items.Select(t => t.userId));
                }
                // The list of ids is captured into the query filter, so the feed is pics by any of
                // these users, newest first.
                return await _dailyPicsTable.Where(p => userIds.Contains(p.userId)).OrderByDescending(p => p.createdAt).ToCollectionAsync(PageSize);
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        #endregion

        #region Tags

        public async Task<MobileServiceCollection<DailyPicTags, DailyPicTags>> LoadPicsByTag(string hashTag)
        {
            try
            {
                // The hash tag must match exactly, including case and any leading '#'.
                return await _dailyPicTagsTable.Where(t => t.hashTag == hashTag).OrderByDescending(t => t.createdAt).ToCollectionAsync(PageSize);
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// The most used hash tags.
        /// </summary>
        public async Task<MobileServiceCollection<DailyPicTagSummary, DailyPicTagSummary>> LoadTop()
        {
            try
            {
                // Summary rows are sorted by tagCount, highest first, and only the first page is
                // returned.
                return await _dailyPicTagSummaryTable.OrderByDescending(t => t.tagCount).ToCollectionAsync(PageSize);
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// Hash tags containing the search text.
        /// </summary>
        public async Task<IEnumerable> SearchAsync(string search)
        {
            try
            {
                // For example, "  #Ski " becomes "ski". A null search throws here, which the catch
                // turns into a null result.
                var s = search.Trim().TrimStart('#').ToLower();
                // This returns a plain list, not a paged collection like the other loads. Both
                // sides are lowercased, so the match ignores case.
                return await _dailyPicTagSummaryTable
                    .Where(t => t.hashTag != null && t.hashTag.ToLower().Contains(s))
                    .OrderByDescending(t => t.tagCount).ToListAsync();
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        #endregion

        #region Likes and comments

        public async Task<MobileServiceCollection<DailyPicComments, DailyPicComments>> LoadLikesAndCommentsAsync(string picId)
        {
            try
            {
                // Likes and comments come back oldest first; LikeUnlikeImageConverter reads such a
                // list to pick its icon.
                return await _dailyPicCommentsTable.Where(c => c.picId == picId).OrderBy(c => c.createdAt).ToCollectionAsync();
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// Likes the pic (comment null) or comments on it.
        /// </summary>
        /// <returns>the new like or comment, null when it failed</returns>
        public async Task<DailyPicComments> LikeOrCommentAsync(IDailyPic pic, string comment)
        {
            try
            {
                // The name and avatar are copied from the current profile, so the row can be shown
                // without another lookup. A null comment makes the row a like.
                var item = new DailyPicComments
                {
                    picId = pic.id,
                    userId = CommonState.Account.UserProfile.userId,
                    name = CommonState.Account.UserProfile.name,
                    avatar = CommonState.Account.UserProfile.userImage,
                    comment = comment
                };
                // The same instance that was inserted is returned. Any failure returns null
                // instead of throwing.
                await _dailyPicCommentsTable.InsertAsync(item);
                return item;
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            return null;
        }

        /// <summary>
        /// A like is just a row, so unliking deletes that row; errors are logged and not thrown.
        /// </summary>
        public async Task UnlikeAsync(DailyPicComments like)
        {
            await DeleteCommentAsync(like);
        }

        public async Task DeleteCommentAsync(DailyPicComments comment)
        {
            try
            {
                await _dailyPicCommentsTable.DeleteAsync(comment);
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
        }

        #endregion

        #region Upload

        /// <summary>
        /// Saves the picture in the local pics folder and lists it as not uploaded yet.
        /// </summary>
        public static async Task SaveImageAsync(byte[] image, DailyPics pic)
        {
            try
            {
                // OpenIfExists keeps the pictures saved earlier.
                var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(picsFolder, CreationCollisionOption.OpenIfExists);
                // The file is named by pic.fileName, so saving again under the same name
                // overwrites the earlier picture.
                using (var fs = await (await folder.CreateFileAsync(pic.fileName, CreationCollisionOption.ReplaceExisting)).OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                {
                    await fs.WriteAsync(image, 0, image.Length);
                    fs.Flush();
                }

                // A missing cache starts as an empty list. Checking fileName stops a second save
                // of the same picture from adding a second entry.
                var missing = await JsonCache.GetFromCache<List<DailyPics>>(picsFolder, _missingFile) ?? new List<DailyPics>();
                if (!missing.Any(p => p.fileName == pic.fileName))
                {
                    missing.Add(pic);
                    await JsonCache.Set(picsFolder, _missingFile, missing);
                }
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
        }

        /// <summary>
        /// Adds the pic to the DailyPics table (the service makes its hash tags) and uploads the picture to the file url the service gave.
        /// </summary>
        public async Task UploadAsync(DailyPics pic)
        {
            // When offline or not registered, the method returns without touching the missing
            // list, so the pic stays queued for UploadMissingItemsAsync.
            if (!CommonState.Account.IsRegisteredAndAddedToDatabase || !CommonState.IsOnline)
                return;

            try
            {
                // A null id means the row was never inserted. On a retry of a pic that already has
                // an id, the insert is skipped.
                if (pic.id == null)
                {
                    await _dailyPicsTable.InsertAsync(pic);
                    var cached = await JsonCache.GetFromCache<List<DailyPics>>(picsFolder, _missingFile);
                    // The queued copy is replaced by the instance just inserted, so a later retry
                    // carries its id and skips the insert. A pic that was not queued is not added.
                    if (cached != null && cached.RemoveAll(p => p.fileName == pic.fileName) > 0)
                    {
                        cached.Add(pic);
                        await JsonCache.Set(picsFolder, _missingFile, cached);
                    }
                }

                // With no fileUrl, the file upload is skipped.
                if (!string.IsNullOrEmpty(pic.fileUrl))
                {
                    var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(picsFolder, CreationCollisionOption.OpenIfExists);
                    await StorageHelper.UploadFileAsync(folder, pic.fileName, pic.fileUrl);
                }

                // The list is read again and this pic is dropped from it. If any earlier step
                // threw, control never reaches here and the entry stays queued.
                var missing = await JsonCache.GetFromCache<List<DailyPics>>(picsFolder, _missingFile);
                if (missing != null && missing.RemoveAll(p => p.fileName == pic.fileName) > 0)
                {
                    await JsonCache.Set(picsFolder, _missingFile, missing);
                }
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
        }

        public async Task UploadMissingItemsAsync()
        {
            // Returns at once while another run is in progress.
            if (_isUploading)
                return;

            _isUploading = true;
            try
            {
                var missing = await JsonCache.GetFromCache<List<DailyPics>>(picsFolder, _missingFile);
                if (missing != null)
                {
                    // Each pic is awaited in turn, so uploads never overlap. UploadAsync logs its
                    // own failures, so one failed pic does not stop the loop.
                    foreach (var pic in missing)
                    {
                        await UploadAsync(pic);
                    }
                }
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
            finally
            {
                // Cleared in finally, so a failed run does not block later calls.
                _isUploading = false;
            }
        }

        #endregion
    }
}
