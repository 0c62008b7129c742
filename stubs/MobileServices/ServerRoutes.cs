// Stand-in for the mobile service's route scripts (not served here): the custom `WithParameters` queries that the
// service answered from the stored Route rows: nearby routes (nearby=true, lat, lon), free-text route search
// (searchQuery) and the users who ran a route (Profile: routeUsers=true, routeId). Hidden (isPrivate) routes are left out;
// a plain read of Route leaves out the hidden routes of users other than the client's current user.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    internal static class ServerRoutes
    {
        // How far from lat/lon a route's centre may be to count as nearby.
        private const double NearbyMeters = 50000;

        // The rows that the query with these parameters, asked by the user, starts from.
        internal static IEnumerable<T> Read<T>(string table, IDictionary<string, string> parameters, string userId)
        {
            IEnumerable<JObject> rows = null;
            if (table == "Route" && Has(parameters, "nearby", "true"))
                rows = Nearby(Number(parameters, "lat"), Number(parameters, "lon"));
            else if (table == "Route" && parameters.ContainsKey("searchQuery"))
                rows = Search(parameters["searchQuery"]);
            else if (table == "Profile" && Has(parameters, "routeUsers", "true"))
                rows = RouteUsers(parameters.TryGetValue("routeId", out var routeId) ? routeId : null);
            else if (table == "Route")
                rows = TableStore.ReadAll<JObject>("Route").Where(r => (bool?)r["isPrivate"] != true || (string)r["userId"] == userId);
            return rows == null ? TableStore.ReadAll<T>(table) : rows.Select(r => r.ToObject<T>()).ToList();
        }

        internal static IEnumerable<JObject> PublicRoutes()
        {
            return TableStore.ReadAll<JObject>("Route").Where(r => (bool?)r["isPrivate"] != true);
        }

        private static IEnumerable<JObject> Nearby(double lat, double lon)
        {
            return PublicRoutes()
                .Select(r => new { Row = r, Meters = Meters(lat, lon, (double?)r["centerLat"] ?? 0, (double?)r["centerLon"] ?? 0) })
                .Where(r => r.Meters <= NearbyMeters)
                .OrderBy(r => r.Meters)
                .Select(r => r.Row);
        }

        // Every word of the text in the route's name or place (case ignored), newest first.
        private static IEnumerable<JObject> Search(string text)
        {
            var words = (text ?? "").ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string[] fields = { "name", "description", "city", "county", "state", "country", "countryIso", "address", "postalCode" };
            return PublicRoutes()
                .Where(r => words.All(w => fields.Any(f => ((string)r[f] ?? "").ToLowerInvariant().Contains(w))))
                .OrderByDescending(r => (string)r["__createdAt"]);
        }

        // The profiles of the users who have a route with this id or one run after it (refId).
        private static IEnumerable<JObject> RouteUsers(string routeId)
        {
            var users = TableStore.ReadAll<JObject>("Route")
                .Where(r => routeId != null && ((string)r["id"] == routeId || (string)r["refId"] == routeId))
                .Select(r => (string)r["userId"]).Distinct().ToList();
            return TableStore.ReadAll<JObject>("Profile").Where(p => users.Contains((string)p["userId"]));
        }

        private static bool Has(IDictionary<string, string> parameters, string key, string value)
        {
            return parameters.TryGetValue(key, out var v) && string.Equals(v, value, StringComparison.OrdinalIgnoreCase);
        }

        // The app writes the numbers in the phone's culture.
        private static double Number(IDictionary<string, string> parameters, string key)
        {
            parameters.TryGetValue(key, out var text);
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var n)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out n) ? n : 0;
        }

        private static double Meters(double lat1, double lon1, double lat2, double lon2)
        {
            double rad = Math.PI / 180, dLat = (lat2 - lat1) * rad, dLon = (lon2 - lon1) * rad;
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
        }
    }
}
