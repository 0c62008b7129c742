/*
 * Extension methods that forward unit conversion and date formatting to Helpers and MathHelper.
 * They also format large numbers, check a folder for a file, read a whole server table query in
 * pages and remove matching items from an observable collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using PCLStorage;

namespace BelroVik
{
    public static class Extensions
    {
        public static string GetPrettyDate(this DateTimeOffset d)
        {
            return Helpers.GetPrettyDate(d);
        }

        public static string GetPrettyDate(this DateTime d)
        {
            return Helpers.GetPrettyDate(d);
        }

        public static double ConvertDistance(this double v)
        {
            return MathHelper.ConvertDistance(v);
        }

        public static double ConvertFt(this double v)
        {
            return MathHelper.ConvertFt(v);
        }

        public static double ConvertLiters(this double v)
        {
            return MathHelper.ConvertLiters(v);
        }

        public static double ConvertSpeed(this double v)
        {
            return MathHelper.ConvertSpeed(v);
        }

        public static double ConvertWeight(this double v)
        {
            return MathHelper.ConvertWeight(v);
        }

        public static double ConvertMeters(this double v)
        {
            return MathHelper.ConvertMeters(v);
        }

        public static string ConvertVerticalKiloFormat(this double v)
        {
            return MathHelper.ConvertVerticalKiloFormat(v);
        }

        public static string HeightToString(this double v)
        {
            return MathHelper.HeightToString(v);
        }

        /// <summary>
        /// Whole numbers with thousands separators from 1000 on, one decimal below.
        /// </summary>
        public static string KiloFormat(this double v)
        {
            // In an English culture, 1234.5 gives "1,235" and 12.34 gives "12.3". The test uses
            // the absolute value, so -1500 also gets the whole-number form.
            return Math.Abs(v) >= 1000 ? v.ToString("#,0") : v.ToString("F1");
        }

        public static async Task<bool> ContainsFileAsync(this IFolder folder, string fileName)
        {
            IList<IFile> files = await folder.GetFilesAsync();
            // Lists every file in the folder and compares names with ordinal, case-sensitive
            // string equality.
            return files.Any(f => f.Name == fileName);
        }

        /// <summary>
        /// All rows of the query, read page by page.
        /// </summary>
        public static async Task<List<T>> LoadAllAsync<T>(this IMobileServiceTableQuery<T> query, int pageSize)
        {
            List<T> result = new List<T>();
            while (true)
            {
                // Skipping by the count already read makes each request start after the previous
                // page, which lines up only if the query keeps the same order between requests.
                // With pageSize 50 and 120 rows, the pages hold 50, 50 and then 20 rows, and the
                // short page ends the loop; with exactly 100 rows, a third, empty request ends it.
                List<T> page = await query.Skip(result.Count).Take(pageSize).ToListAsync();
                result.AddRange(page);
                if (page.Count < pageSize)
                {
                    return result;
                }
            }
        }

        public static int RemoveAll<T>(this ObservableCollection<T> collection, Func<T, bool> predicate)
        {
            // The matches are copied first because removing from the collection while enumerating
            // it would throw. Each Remove raises its own change event, and the returned count is
            // the number of matches, duplicates included.
            List<T> items = collection.Where(predicate).ToList();
            foreach (T item in items)
            {
                collection.Remove(item);
            }
            return items.Count;
        }
    }
}
