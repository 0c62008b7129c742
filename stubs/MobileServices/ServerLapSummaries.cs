// Stand-in for the mobile service's computed LapDailySummary table (not served here): the service summed each user's
// stored Lap rows per day (the lap's own date); the app only reads these rows. Computed here each time the app reads them.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    internal static class ServerLapSummaries
    {
        internal static JArray Computed(string table, JArray rows)
        {
            return table == "LapDailySummary" ? DailySummaries() : rows;
        }

        private static double Sum(IGrouping<string, JObject> laps, string field)
        {
            return laps.Sum(l => Math.Abs((double?)l[field] ?? 0));
        }

        private static bool Any(IGrouping<string, JObject> laps, string field)
        {
            return laps.Any(l => (bool?)l[field] ?? false);
        }

        private static DateTimeOffset TimeOf(JObject lap)
        {
            return DateTimeOffset.Parse((string)lap["activityTime"], CultureInfo.InvariantCulture);
        }

        private static string Local(DateTime time)
        {
            return time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        // One row per user and day: the day's totals, first and last lap, best speed and the activity types in order.
        private static JArray DailySummaries()
        {
            var days = TableStore.ReadAll<JObject>("Lap").Where(l => l["userId"] != null && l["activityTime"] != null)
                .OrderBy(TimeOf).GroupBy(l => (string)l["userId"] + "|" + TimeOf(l).Date.ToString("yyyyMMdd"));
            var summaries = new JArray();
            foreach (var day in days)
            {
                var duration = Sum(day, "duration");
                var distance = Sum(day, "distance");
                summaries.Add(new JObject
                {
                    ["id"] = summaries.Count + 1,
                    ["userId"] = day.First()["userId"],
                    ["runDate"] = Local(TimeOf(day.First()).Date),
                    ["vertical"] = Sum(day, "vertical"),
                    ["runCount"] = day.Count(),
                    ["maxSpeed"] = day.Max(l => (double?)l["maxSpeed"] ?? 0),
                    ["averageSpeed"] = duration > 0 ? distance / duration : day.Average(l => (double?)l["averageSpeed"] ?? 0),
                    ["dayRunDuration"] = duration,
                    ["dayActivityTotalDuration"] = duration,
                    ["dayFistRunTime"] = Local(TimeOf(day.First()).DateTime),
                    ["dayLastRunTime"] = Local(TimeOf(day.Last()).DateTime),
                    ["isRunGoalAchieved"] = Any(day, "isRunGoal"),
                    ["isVertGoalAchieved"] = Any(day, "isVertGoal"),
                    ["isDistGoal"] = Any(day, "isDistGoal"),
                    ["isTimeGoal"] = Any(day, "isTimeGoal"),
                    ["resortId"] = day.Select(l => (int?)l["resortId"] ?? 0).LastOrDefault(r => r != 0),
                    ["distance"] = distance,
                    ["airTimeSec"] = Sum(day, "airTimeSec"),
                    ["kcal"] = Sum(day, "kcal"),
                    ["activityTypes"] = string.Join(",", day.Select(l => (int?)l["activityType"] ?? 0).Distinct()),
                    ["slope"] = day.Max(l => (double?)l["slope"] ?? 0),
                    ["pace"] = day.Average(l => (double?)l["pace"] ?? 0),
                    ["steps"] = (int)Sum(day, "steps")
                });
            }
            return summaries;
        }
    }
}
