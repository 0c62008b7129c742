// Stand-in for the mobile service's computed tables (not served here): the service derived the LeaderboardActivity rows,
// the UserLifetimeSummary rows and the users' totals in Profile and Teams rows from the stored Lap rows of all users;
// the app only reads them. Computed here each time the app reads those tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    internal static class ServerLeaders
    {
        // The service's ActivityGroup rows (activity type -> leaderboard group) when the server holds none.
        private static readonly JArray DefaultGroups = JArray.FromObject(new[]
        {
            new { activityGroupId = 1, activityTypeId = 1 },
            new { activityGroupId = 2, activityTypeId = 1000 },
            new { activityGroupId = 3, activityTypeId = 1001 },
            new { activityGroupId = 4, activityTypeId = 1007 }
        });

        internal static JArray Computed(string table, JArray rows)
        {
            switch (table)
            {
                case "LeaderboardActivity": return Leaderboard();
                case "UserLifetimeSummary": return LifetimeSummaries();
                case "Profile": return WithTotals(rows, "totalVertical");
                case "Teams": return WithTotals(rows, "vertical");
                default: return rows;
            }
        }

        private static List<JObject> Rows(string table)
        {
            return TableStore.ReadAll<JObject>(table);
        }

        private static double Sum(IEnumerable<JObject> laps, string field)
        {
            return laps.Sum(l => Math.Abs((double?)l[field] ?? 0));
        }

        // One row per user and activity group, ranked within the group: 1 = most distance / vertical / runs.
        private static JArray Leaderboard()
        {
            var groups = Rows("ActivityGroup");
            var groupOf = (groups.Count > 0 ? groups : DefaultGroups.Cast<JObject>())
                .GroupBy(g => (int)g["activityTypeId"]).ToDictionary(g => g.Key, g => (int)g.First()["activityGroupId"]);
            var profiles = Rows("Profile").GroupBy(p => (string)p["userId"]).ToDictionary(p => p.Key ?? "", p => p.First());
            var leaders = new List<JObject>();
            foreach (var group in Rows("Lap").Where(l => groupOf.ContainsKey((int?)l["activityType"] ?? 0) && l["userId"] != null)
                .GroupBy(l => groupOf[(int)l["activityType"]]))
            {
                var rows = group.GroupBy(l => (string)l["userId"]).Select(user =>
                {
                    profiles.TryGetValue(user.Key, out var profile);
                    return new JObject
                    {
                        ["userId"] = user.Key,
                        ["activityGroupId"] = group.Key,
                        ["leaderName"] = profile?["name"],
                        ["leaderPictureUrl"] = profile?["imageUrl"],
                        ["isFemale"] = profile?["isFemale"] ?? false,
                        ["isSkier"] = profile?["isSkier"] ?? false,
                        ["isSnowboarder"] = profile?["isSnowboarder"] ?? false,
                        ["country"] = profile?["state"],
                        ["distance"] = Sum(user, "distance"),
                        ["vertical"] = Sum(user, "vertical"),
                        ["runCount"] = user.Count()
                    };
                }).ToList();
                foreach (var row in rows)
                {
                    row["rankByDistance"] = 1 + rows.Count(r => (double)r["distance"] > (double)row["distance"]);
                    row["rankByVertical"] = 1 + rows.Count(r => (double)r["vertical"] > (double)row["vertical"]);
                    row["rankByRun"] = 1 + rows.Count(r => (int)r["runCount"] > (int)row["runCount"]);
                }
                leaders.AddRange(rows);
            }
            for (int i = 0; i < leaders.Count; i++)
                leaders[i]["id"] = i + 1;
            return new JArray(leaders);
        }

        private static JArray LifetimeSummaries()
        {
            var teams = Rows("Teams");
            var pics = Rows("DailyPics");
            return new JArray(Rows("Lap").Where(l => l["userId"] != null).GroupBy(l => (string)l["userId"]).Select(user =>
            {
                var userPics = pics.Where(p => (string)p["userId"] == user.Key).ToList();
                var types = user.Select(l => (int?)l["activityType"] ?? 0).Distinct().ToList();
                return new JObject
                {
                    ["id"] = user.Key,
                    ["userId"] = user.Key,
                    ["totalRunCount"] = user.Count(),
                    ["totalDistance"] = Sum(user, "distance"),
                    ["totalVertical"] = Sum(user, "vertical") * 3.2808399, // in feet, as the service kept it (ReportingValueType.Vertical)
                    ["totalKcal"] = Sum(user, "kcal"),
                    ["totalAirTimeSec"] = Sum(user, "airTimeSec"),
                    ["totalStepsCount"] = (int)Sum(user, "steps"),
                    ["totalDaysCount"] = user.Select(l => ((DateTimeOffset?)l["activityTime"])?.Date).Distinct().Count(),
                    ["countActivityTypes"] = types.Count,
                    ["activityTypes"] = string.Join(",", types),
                    ["totalFriendsCount"] = teams.Count(t => (string)t["ownerId"] == user.Key && (string)t["teamName"] == "Friends" && ((bool?)t["isConfirmed"] ?? false)),
                    ["totalPicCount"] = userPics.Count,
                    ["totalLikeCount"] = userPics.Sum(p => (int?)p["likeCount"] ?? 0)
                };
            }));
        }

        // A user's lifetime distance and vertical (and runs, in a Teams row) as the service kept them in the row.
        private static JArray WithTotals(JArray rows, string verticalField)
        {
            var laps = Rows("Lap").Where(l => l["userId"] != null).ToLookup(l => (string)l["userId"]);
            foreach (var row in rows.OfType<JObject>().Where(r => laps.Contains((string)r["userId"] ?? "")))
            {
                var user = laps[(string)row["userId"]];
                row["distance"] = Sum(user, "distance");
                row[verticalField] = Sum(user, "vertical");
                if (row.ContainsKey("runCount"))
                    row["runCount"] = user.Count();
            }
            return rows;
        }
    }
}
