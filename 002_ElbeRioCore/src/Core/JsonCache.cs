/*
 * Caches serializable values as JSON files in local storage, with an optional expiry file beside
 * each. GetAsync is the main path: it serves the cached file while its expiry lies in the future,
 * otherwise calls the fetch delegate. It stores a non-null fetch result through Set, and falls
 * back to the stale file when the fetch fails or gives null. All reads go through ReadTextAsync,
 * which returns null for a missing folder or file instead of throwing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PCLStorage;
using FileAccess = PCLStorage.FileAccess;

namespace BelroVik
{
    /// <summary>
    /// Keeps data as JSON files {folder}/{file}.json in the local storage.
    /// An expiry date, when given, is kept beside it in {file}.expires.
    /// </summary>
    public static class JsonCache
    {
        public static async Task<T> GetFromCache<T>(string folder, string file)
        {
            try
            {
                string json = await ReadTextAsync(folder, file + ".json");
                if (json != null)
                {
                    return JsonConvert.DeserializeObject<T>(json);
                }
            }
            catch (Exception ex)
            {
                // Read and deserialization errors are logged and become default(T), the same
                // result as a missing file.
                Logger.WriteLine(ex);
            }
            return default(T);
        }

        public static async Task Set<T>(string folder, string file, T value, DateTime? expireDate = null)
        {
            IFolder dir = await FileSystem.Current.LocalStorage.CreateFolderAsync(folder, CreationCollisionOption.OpenIfExists);
            // ReplaceExisting overwrites the earlier value, so each file name holds one value.
            await WriteTextAsync(dir, file + ".json", JsonConvert.SerializeObject(value));

            if (expireDate.HasValue)
            {
                // The expiry is stored as UTC round-trip text so that IsFreshAsync can compare it
                // with DateTime.UtcNow. ToUniversalTime treats a DateTime of Unspecified kind as
                // local time.
                await WriteTextAsync(dir, file + ".expires", expireDate.Value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
            }
            else if (await dir.ContainsFileAsync(file + ".expires"))
            {
                // Without a new expiry, any old one is deleted. The entry then never counts as
                // fresh, so each later GetAsync call fetches again and uses the file only as a
                // fallback.
                await (await dir.GetFileAsync(file + ".expires")).DeleteAsync();
            }
        }

        /// <summary>
        /// The cached value while it has not expired (and no refresh is forced), otherwise the fetched one,
        /// which is cached; if the fetch gives nothing the cached value is returned.
        /// </summary>
        public static async Task<T> GetAsync<T>(string folder, string file, Func<Task<T>> fetch, DateTime? expireDate = null, bool forceRefresh = false)
        {
            // A forced refresh goes straight to the fetch. A fresh entry that cannot be read also
            // falls through to it.
            if (!forceRefresh && await IsFreshAsync(folder, file))
            {
                T cached = await GetFromCache<T>(folder, file);
                if (cached != null)
                {
                    return cached;
                }
            }

            T value = default(T);
            try
            {
                value = await fetch();
            }
            catch (Exception ex)
            {
                // Fetch errors are logged rather than thrown, which leaves value null so that the
                // stale cache can be used.
                Logger.WriteLine(ex);
            }

            if (value != null)
            {
                await Set(folder, file, value, expireDate);
                return value;
            }
            // For example, if the expiry has passed and the fetch throws, the old JSON file is
            // returned, or default(T) if none was ever written.
            return await GetFromCache<T>(folder, file);
        }

        private static async Task<bool> IsFreshAsync(string folder, string file)
        {
            string text = await ReadTextAsync(folder, file + ".expires");
            // A missing expiry file means not fresh. RoundtripKind keeps the trailing "Z" as UTC
            // kind, so both sides of the comparison are UTC times.
            return text != null && DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) > DateTime.UtcNow;
        }

        private static async Task<string> ReadTextAsync(string folder, string fileName)
        {
            IFolder dir;
            try
            {
                dir = await FileSystem.Current.LocalStorage.GetFolderAsync(folder);
            }
            catch
            {
                return null; // no such folder yet
            }
            // GetFolderAsync may throw or return null for a missing folder; both cases give null,
            // as does a missing file.
            if (dir == null || !await dir.ContainsFileAsync(fileName))
            {
                return null;
            }

            using (Stream stream = await (await dir.GetFileAsync(fileName)).OpenAsync(FileAccess.Read))
            using (StreamReader reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }

        private static async Task WriteTextAsync(IFolder dir, string fileName, string text)
        {
            IFile f = await dir.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
            using (Stream stream = await f.OpenAsync(FileAccess.ReadAndWrite))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                await writer.WriteAsync(text);
            }
        }
    }
}
