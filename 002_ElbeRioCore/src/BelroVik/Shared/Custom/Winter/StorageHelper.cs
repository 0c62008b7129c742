/*
 * Helpers for files in PCLStorage local storage: single-entry zip and unzip, HTTP PUT uploads with
 * block-blob headers, HTTP downloads, delete, rename, DataContract deserialization,
 * preloaded-folder installation and avatar name lookup. ConvertLocationSourcesAsync ties most of
 * them together. It queries location-source records, downloads each uncached zip into a temp
 * folder, unzips it and deserializes its TrackingLocation array. It then merges the points per
 * user and day into a JSON file and zips that again. Several helpers catch every exception and
 * only log it or drop it, so their callers see failure as a null result or not at all.
 */
using System;
using System.Threading.Tasks;
using PCLStorage;
using System.Net.Http;
using System.IO;
using Microsoft.WindowsAzure.MobileServices;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Net.Http.Headers;
using Plugin.Settings.Abstractions;
using System.IO.Compression;
using FileAccess = PCLStorage.FileAccess;

namespace BelroVik
{
    public sealed class StorageHelper
    {
        /// <summary>
        /// Writes fileName into a new archive in the same folder, as one entry also named fileName.
        /// Without pathFormat the archive is named fileName plus ".zip", so "a.json" becomes
        /// "a.json.zip". Otherwise pathFormat is used as the archive name exactly as given. An
        /// existing archive of that name is replaced.
        /// </summary>
        public static async Task ZipFileAsync(IFolder folder, string fileName, string pathFormat = null)
        {
            using (Stream fsIn = await (await folder.GetFileAsync(fileName)).OpenAsync(FileAccess.Read))
            {
                string str = string.IsNullOrEmpty(pathFormat) ? $"{fileName}.zip" : pathFormat;
                // The usings nest so that the archive is disposed before its file stream;
                // ZipArchive writes its central directory on dispose, and the zip would be
                // incomplete if the stream closed first.
                using (Stream fsZip = await (await folder.CreateFileAsync(str, CreationCollisionOption.ReplaceExisting)).OpenAsync(FileAccess.ReadAndWrite))
                using (ZipArchive archive = new ZipArchive(fsZip, ZipArchiveMode.Create))
                {
                    ZipArchiveEntry entry = archive.CreateEntry(fileName);
                    using (Stream entryStream = entry.Open())
                    {
                        await fsIn.CopyToAsync(entryStream);
                    }
                }
            }
        }

        /// <summary>
        /// Extracts only the first entry into the same folder, replacing any file of that name, and
        /// returns the entry's name. Returns null when the archive is absent or has no entries. Any
        /// further entries are ignored.
        /// </summary>
        public static async Task<string> UnzipFileAsync(IFolder folder, string fileName)
        {
            if (await folder.ContainsFileAsync(fileName))
            {
                using (Stream fsZip = await (await folder.GetFileAsync(fileName)).OpenAsync(FileAccess.Read))
                using (ZipArchive archive = new ZipArchive(fsZip))
                {
                    ZipArchiveEntry entry = archive.Entries.FirstOrDefault();
                    if (entry != null)
                    {
                        // entry.Name drops any directory part of the entry path, so the output
                        // always lands directly in folder.
                        IFile outFile = await folder.CreateFileAsync(entry.Name, CreationCollisionOption.ReplaceExisting);
                        using (Stream stream = entry.Open())
                        using (Stream fsOut = await outFile.OpenAsync(FileAccess.ReadAndWrite))
                        {
                            await stream.CopyToAsync(fsOut);
                        }

                        return entry.Name;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sends the whole file in one HTTP PUT to fileUrl, which must be absolute or the Uri
        /// constructor throws. The headers match an Azure Blob Storage Put Blob request. No
        /// authorization header is added, so any access rights must come from fileUrl itself.
        /// </summary>
        public static async Task UploadFileAsync(IFolder folder, string fileName, string fileUrl)
        {
            using (var client = new HttpClient())
            {
                using (Stream s = await (await folder.GetFileAsync(fileName)).OpenAsync(FileAccess.Read))
                using (var sc = new StreamContent(s))
                {
                    sc.Headers.Add("Content-Type", "application/octet-stream");
                    sc.Headers.Add("x-ms-blob-type", "BlockBlob");

                    using (HttpResponseMessage response = await client.PutAsync(new Uri(fileUrl, UriKind.Absolute), sc))
                    {
                        // A non-success status throws HttpRequestException here, so the log line
                        // is written only after a successful upload.
                        response.EnsureSuccessStatusCode();
                        Logger.WriteLine("CLOUD UPLOADED " + fileName);
                    }
                }
            }
        }
        /// <summary>
        /// Does the same upload as the folder overload but opens the file by full path; fileName
        /// appears only in the log message.
        /// </summary>
        public static async Task UploadFileAsync(string filePath, string fileName, string fileUrl)
        {
            using (var client = new HttpClient())
            {
                using (Stream s = await (await FileSystem.Current.GetFileFromPathAsync(filePath)).OpenAsync(FileAccess.Read))
                using (var sc = new StreamContent(s))
                {
                    sc.Headers.Add("Content-Type", "application/octet-stream");
                    sc.Headers.Add("x-ms-blob-type", "BlockBlob");

                    using (HttpResponseMessage response = await client.PutAsync(new Uri(fileUrl, UriKind.Absolute), sc))
                    {
                        response.EnsureSuccessStatusCode();
                        Logger.WriteLine($"CLOUD UPLOADED {fileName} -> {fileName}");
                    }
                }
            }
        }

        /// <summary>
        /// Writes the body only for 200 OK. Any other status, including other 2xx codes, is logged
        /// and returns false.
        /// </summary>
        public static async Task<bool> DownloadFileAsync(IFolder folder, string url, string fileName)
        {
            using (var client = new HttpClient())
            using (HttpResponseMessage response = await client.GetAsync(url))
            {
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Stream temp = await response.Content.ReadAsStreamAsync();
                    // The target file is created only after the status check, so a failed download
                    // leaves an existing file of that name untouched.
                    using (Stream fs = await (await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting)).OpenAsync(FileAccess.ReadAndWrite))
                    {
                        await temp.CopyToAsync(fs);
                        fs.Flush();
                        return true;
                    }
                }
                Logger.WriteLine("NOT FOUND " + url);
                return false;
            }
        }

        /// <summary>
        /// Deletes key from local storage, or from subfolder dir, which is created if it does not
        /// exist. Every exception, including one for a missing file, is swallowed, so the returned
        /// task never reports a failure.
        /// </summary>
        public static async Task DeleteFileAsync(string key, string dir = null)
        {
            try
            {
                IFolder folder = FileSystem.Current.LocalStorage;
                if (dir != null)
                {
                    folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(dir, CreationCollisionOption.OpenIfExists);
                }
                IFile file = await folder.GetFileAsync(key);
                if (file != null)
                {
                    await file.DeleteAsync();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Renames key+oldExt to key+newExt in the same folder, so key "t1" with ".tmp" and ".json"
        /// turns t1.tmp into t1.json. FailIfExists makes the rename fail when the target already
        /// exists, and that error is swallowed like any other.
        /// </summary>
        public static async Task RenameFileAsync(string key, string oldExt, string newExt, string dir = null)
        {
            try
            {
                IFolder folder = FileSystem.Current.LocalStorage;
                if (dir != null)
                {
                    folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(dir, CreationCollisionOption.OpenIfExists);
                }
                IFile file = await folder.GetFileAsync(key + oldExt);
                if (file != null)
                {
                    await file.RenameAsync(key + newExt, NameCollisionOption.FailIfExists);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deserializes the file key with a DataContractSerializer built for type, which reads the
        /// DataContract XML a matching serializer wrote. A missing file, a wrong type or bad
        /// content are all logged and return null, so a caller cannot tell one failure from
        /// another. Callers cast the object result, as ConvertLocationSourcesAsync does with "as
        /// TrackingLocation[]".
        /// </summary>
        public static async Task<object> LoadFromBinaryFile(string key, Type type, string dir = null)
        {
            try
            {
                IFolder folder = FileSystem.Current.LocalStorage;
                if (dir != null)
                {
                    folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(dir, CreationCollisionOption.OpenIfExists);
                }
                IFile file = await folder.GetFileAsync(key);
                using (Stream fs = await file.OpenAsync(FileAccess.Read))
                {
                    DataContractSerializer ser = new DataContractSerializer(type);
                    return ser.ReadObject(fs);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
                return null;
            }
        }

        internal static async Task CheckInstallPreloadedFiles(string folder, bool force = false, bool checkMissing = false)
        {
            await Task.Run(async () =>
            {
                // The flag key is built from the folder name, so folder "maps" reads
                // "InstalledFoldermaps". A true value returns before any check, even when force is
                // set, and this method only reads the flag.
                if (ApplicationSettings.AppSettings.GetValueOrDefault($"InstalledFolder{folder}", false)) return; // Installed before, pointless to attempt install again.

                bool needToInstall = false;
                IFolder existingFolder = null;
                try
                {
                    // Any failure to open the folder is taken to mean the folder is absent.
                    existingFolder = await FileSystem.Current.LocalStorage.GetFolderAsync(folder);
                }
                catch
                {
                    needToInstall = true;
                }

                if (!needToInstall && existingFolder != null)
                {
                    try
                    {
                        IList<IFile> files = await existingFolder.GetFilesAsync();
                        // An empty folder counts as not installed. A failure while listing files
                        // is swallowed and leaves needToInstall false.
                        if (files == null || files.Count == 0)
                        {
                            needToInstall = true;
                        }
                    }
                    catch { }
                }

                if (needToInstall | force)
                {
                    try
                    {
                        // Install errors are swallowed, so the caller gets no sign that
                        // installation failed.
                        await CommonState.AppHelper.InstallDataFolderAsync(folder);
                    }
                    catch { }
                }
            });
        }

        public static string GetResourceFolder(string folder)
        {
            return CommonState.AppHelper.GetResourceFolder(folder);
        }

        /// <summary>
        /// Copies the file named from, found in the local storage root, into dir or into the root,
        /// keeping the source's own name file.Name. Any error is logged and not rethrown.
        /// </summary>
        internal static async Task CopyFileFromInstallToLocalStorageAsync(string from, string to, string dir = null)
        {
            try
            {
                IFile file = await FileSystem.Current.LocalStorage.GetFileAsync(from);

                IFolder destinationFolder = FileSystem.Current.LocalStorage;
                if (dir != null)
                {
                    bool createNewFolder = false;
                    try
                    {
                        destinationFolder = await FileSystem.Current.LocalStorage.GetFolderAsync(dir);
                    }
                    catch
                    {
                        // A failed lookup sets the flag to create the folder; OpenIfExists also
                        // covers a folder that appears between the two calls.
                        createNewFolder = true;
                    }
                    if (createNewFolder)
                    {
                        destinationFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync(dir, CreationCollisionOption.OpenIfExists);
                    }
                }

                using (Stream fromStream = await file.OpenAsync(FileAccess.Read))
                using (Stream toStream = await (await destinationFolder.CreateFileAsync(file.Name, CreationCollisionOption.ReplaceExisting)).OpenAsync(FileAccess.ReadAndWrite))
                {
                    await fromStream.CopyToAsync(toStream);
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Rebuilds per-day tracking files from stored location sources. Records with a userId
        /// whose fileName ends in _pistes.zip or _lifts.zip are grouped by user and calendar day.
        /// Each group's zips are fetched into _tempLocsJS when not already there, then unzipped and
        /// deserialized. All points of a group are sorted by Time into
        /// tracking_&lt;user&gt;_&lt;yyyyMMdd&gt;.json and zipped. A failing file is logged and
        /// skipped, while any other failure ends the whole run.
        /// </summary>
        public async Task ConvertLocationSourcesAsync()
        {
            try
            {
                Logger.WriteLine("* CONVERTING...");

                string folderName = "_tempLocsJS";
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(folderName, CreationCollisionOption.OpenIfExists);

                // The suffix filter runs in memory on the loaded rows. items is a deferred Where
                // over that loaded list, so Count() and each foreach rerun it over the same
                // objects, and the activityTime set below carries into the grouping.
                IEnumerable<LocationSources> items = (await CommonState._locationSourcesTable.Where(l => l.userId != null).LoadAllAsync(1000)).Where(l => !string.IsNullOrEmpty(l.fileName) && (l.fileName.EndsWith("_pistes.zip") || l.fileName.EndsWith("_lifts.zip")));
                if (items != null && items.Count() > 0)
                {
                    foreach (LocationSources loc in items)
                    {
                        LocationSources newLoc = ParseLocationFileName(loc.fileName);
                        // Only records without a stored time take it from the file name:
                        // "12_20170115_abc_pistes.zip" gives 2017-01-15. Records whose names don't
                        // parse keep MinValue and are dropped by the next filter.
                        if (newLoc != null && loc.activityTime == DateTimeOffset.MinValue)
                            loc.activityTime = newLoc.activityTime;
                    }

                    // The key is userId plus the date part of activityTime, so one user's pistes
                    // and lifts files from the same day merge into one output.
                    var groups = items.Where(loc => loc.activityTime != DateTimeOffset.MinValue).GroupBy(loc => new { loc.userId, Date = loc.activityTime.Date }).Select(g =>
                        new { g.Key, Locations = g });
                    foreach (var group in groups)
                    {
                        List<TrackingLocation> newLocs = new List<TrackingLocation>();
                        String userId = null;
                        DateTimeOffset time = DateTimeOffset.MinValue;
                        foreach (LocationSources loc in group.Locations)
                        {
                            userId = loc.userId;
                            time = loc.activityTime;
                            try
                            {
                                // A zip already in the temp folder is reused instead of downloaded
                                // again.
                                bool ok = await folder.ContainsFileAsync(loc.fileName);
                                if (!ok)
                                {
                                    // The URL uses CommonState.mobileServicesPrefix as the storage
                                    // account name and locationsrc as the container.
                                    string url = $"http://{CommonState.mobileServicesPrefix}.blob.core.windows.net/locationsrc/{loc.fileName}";
                                    Logger.WriteLine("* DOWNLOADING LocationSources " + url);
                                    ok = await DownloadFileAsync(folder, url, loc.fileName);
                                }

                                if (ok)
                                {
                                    string newFileName = await UnzipFileAsync(folder, loc.fileName);
                                    if (string.IsNullOrEmpty(newFileName))
                                    {
                                        // An archive with no entries adds nothing to this group.
                                        continue;
                                    }
                                    // The unzipped file is read from the temp folder by name; a
                                    // failed read gives null and adds no points.
                                    var tempLocs = await LoadFromBinaryFile(newFileName, typeof(TrackingLocation[]), folder.Name) as TrackingLocation[];
                                    if (tempLocs != null && tempLocs.Count() > 0)
                                    {
                                        newLocs.AddRange(tempLocs);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLine(ex);
                            }
                        }

                        if (newLocs.Count > 0)
                        {
                            // userId and time come from the last record of the group, which all
                            // share user and date. Substring drops the length of "Winter:", so
                            // "Winter:abc" on 2017-01-15 gives tracking_abc_20170115.
                            string resultFile = $"tracking_{userId.Substring("Winter:".Length)}_{time:yyyyMMdd}";
                            await JsonCache.Set(folderName, resultFile, newLocs.OrderBy(n => n.Time));
                            // ZipFileAsync looks for resultFile + ".json" in the same temp folder
                            // and writes the archive beside it.
                            await ZipFileAsync(folder, resultFile + ".json");
                        }

                        userId = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Parses names made of exactly four underscore-separated parts:
        /// &lt;resortId&gt;_&lt;yyyyMMdd&gt;_&lt;user&gt;_&lt;suffix&gt;.
        /// "12_20170115_abc_lifts.zip" gives resortId 12, time 2017-01-15 and userId "Winter:abc".
        /// With DateTimeStyles.None and no offset in the text, the parsed time takes the local
        /// zone's offset. Any other part count, or an id or date that fails to parse, returns null.
        /// </summary>
        public static LocationSources ParseLocationFileName(string f)
        {
            if (!string.IsNullOrEmpty(f))
            {
                string[] fArr = f.Split(new char[] { '_' });
                if (fArr != null && fArr.Length == 4)
                {
                    int resortId = 0;
                    if (!int.TryParse(fArr[0], out resortId))
                    {
                        return null;
                    }
                    DateTimeOffset time = DateTimeOffset.MinValue;
                    if (!DateTimeOffset.TryParseExact(fArr[1], "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out time))
                    {
                        return null;
                    }
                    string userId = "Winter:" + fArr[2];
                    return new LocationSources { activityTime = time, fileName = f, resortId = resortId, userId = userId };
                }
            }
            return null;
        }

        /// <summary>
        /// An empty URL gives the default male or female image. Two fixed user1.png URLs, compared
        /// in lowercase, map to m_ski_1.png. Any other value has "/Assets/avatars/" removed, so
        /// "/Assets/avatars/f_ski_2.png" becomes "f_ski_2.png", and URLs without that part pass
        /// through unchanged.
        /// </summary>
        public static string GetAvatar(string imageUrl, bool isSkier = true, bool isFemale = false)
        {
            if (string.IsNullOrEmpty(imageUrl))
            {
                if (isFemale)
                    return "avatar_f.png";
                return "avatar_m.png";
            }
            if (imageUrl.ToLower() == "http://belrovik.example/images/user1.png" ||
                imageUrl.ToLower() == "http://sdcservice.example/images/user1.png")
                return "m_ski_1.png";
            return imageUrl.Replace("/Assets/avatars/", "");
        }
    }
}
