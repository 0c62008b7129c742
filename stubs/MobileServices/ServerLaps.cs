// Stand-in for the mobile service's Lap insert script (not served here): the service kept one lap per user and
// start time, and refused another with "Lap already exists ... id=N", from which the app takes the stored lap's id.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    internal static class ServerLaps
    {
        internal static void RefuseRepeat(string table, JArray rows, JObject lap)
        {
            if (table != "Lap")
                return;
            var stored = rows.FirstOrDefault(r => (string)r["userId"] == (string)lap["userId"] && (DateTimeOffset?)r["activityTime"] == (DateTimeOffset?)lap["activityTime"]);
            if (stored != null)
                throw new InvalidOperationException($"Lap already exists for this user and start time, id={stored["id"]}");
        }
    }
}
