// Stand-in for the mobile service's computed photo tables (not served here): the service derived the DailyPicTags
// rows (one per photo and hash tag of its description), the DailyPicTagSummary rows (photos per hash tag) and the
// like and comment counts of each photo from the stored DailyPics and DailyPicComments rows; the app only reads them.
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    internal static class ServerPhotos
    {
        internal static JArray Computed(string table, JArray rows)
        {
            switch (table)
            {
                case "DailyPics": return WithCounts(rows);
                case "DailyPicTags": return new JArray(Tags());
                case "DailyPicTagSummary":
                    return new JArray(Tags().GroupBy(t => (string)t["hashTag"])
                        .Select(g => new JObject { ["id"] = g.Key, ["hashTag"] = g.Key, ["tagCount"] = g.Count() }));
                default: return rows;
            }
        }

        // A like is a comment row without text.
        private static JArray WithCounts(JArray pics)
        {
            var comments = TableStore.ReadAll<JObject>("DailyPicComments");
            foreach (var pic in pics.OfType<JObject>())
            {
                var mine = comments.Where(c => (string)c["picId"] == (string)pic["id"]).ToList();
                pic["likeCount"] = mine.Count(c => c["comment"] == null || c["comment"].Type == JTokenType.Null);
                pic["commentCount"] = mine.Count - (int)pic["likeCount"];
            }
            return pics;
        }

        // The tag rows carry the photo's columns and its id, so their likes and comments are the photo's.
        private static JObject[] Tags()
        {
            return TableStore.ReadAll<JObject>("DailyPics").SelectMany(pic =>
                Regex.Matches((string)pic["description"] ?? "", @"#(\w+)").Select(m => m.Groups[1].Value.ToLowerInvariant()).Distinct()
                    .Select(tag =>
                    {
                        var row = (JObject)pic.DeepClone();
                        row["picId"] = pic["id"];
                        row["hashTag"] = tag;
                        return row;
                    })).ToArray();
        }
    }
}
