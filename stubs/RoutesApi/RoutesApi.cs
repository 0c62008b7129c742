// Stand-in for the routes REST API (CommonState.API_ROUTES, not served here): a small HTTP server on 127.0.0.1 that
// answers from the mobile service's Route rows ($ELBERIO_HOME/server/Route.json), for requests with the app's X-ApiKey:
//   api/1.0/trails                   the countries with their route counts (RouteCountries[])
//   api/1.0/activity                 the activities with their route counts (RouteActivity[])
//   api/1.0/activity/{name}[/skip]   the routes of an activity, by its canonical name (Route[], a page of 20)
//   api/1.0/country/{iso}[/skip]     the routes of a country (Route[], a page of 20)
// Hidden (isPrivate) routes are left out; routes are listed newest first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public static class RoutesApi
    {
        const int PageSize = 20;

        // apiKey: the key a request must carry; activityId: the activity type id of a canonical activity name (or null).
        public static void Start(int port, Func<string> apiKey, Func<string, int?> activityId)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    try
                    {
                        Answer(context, apiKey(), activityId);
                    }
                    catch (Exception e)
                    {
                        Reply(context, 500, new JValue(e.Message));
                    }
                }
            });
        }

        static void Answer(HttpListenerContext context, string apiKey, Func<string, int?> activityId)
        {
            if (context.Request.Headers["X-ApiKey"] != apiKey)
            {
                Reply(context, 401, new JValue("Unauthorized"));
                return;
            }
            var path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var rest = path.Length >= 3 && path[0] == "api" && path[1] == "1.0" ? path.Skip(2).ToArray() : new string[0];
            var routes = ServerRoutes.PublicRoutes().ToList();
            JToken result = null;
            if (rest.Length == 1 && rest[0] == "trails")
                result = new JArray(routes.Where(r => !string.IsNullOrEmpty((string)r["countryIso"]))
                    .GroupBy(r => ((string)r["countryIso"]).ToUpperInvariant())
                    .OrderByDescending(g => g.Count())
                    .Select(g => new JObject
                    {
                        ["country"] = g.Select(r => (string)r["country"]).FirstOrDefault(c => c != null) ?? g.Key,
                        ["countryIso"] = g.Key,
                        ["routeCount"] = g.Count()
                    }));
            else if (rest.Length == 1 && rest[0] == "activity")
                result = new JArray(routes.GroupBy(r => (int?)r["activityTypeId"] ?? 0)
                    .OrderByDescending(g => g.Count())
                    .Select(g => new JObject { ["activityTypeId"] = g.Key, ["routeCount"] = g.Count() }));
            else if ((rest.Length == 2 || rest.Length == 3) && rest[0] == "activity")
            {
                var id = activityId(rest[1].ToLowerInvariant());
                result = Page(routes.Where(r => id != null && (int?)r["activityTypeId"] == id), rest);
            }
            else if ((rest.Length == 2 || rest.Length == 3) && rest[0] == "country")
                result = Page(routes.Where(r => string.Equals((string)r["countryIso"], rest[1], StringComparison.OrdinalIgnoreCase)), rest);
            if (result == null)
                Reply(context, 404, new JValue("Not Found"));
            else
                Reply(context, 200, result);
        }

        // The newest routes, after the first {skip} when the path has one.
        static JArray Page(IEnumerable<JObject> routes, string[] rest)
        {
            int skip = rest.Length == 3 && int.TryParse(rest[2], out var n) ? n : 0;
            return new JArray(routes.OrderByDescending(r => (string)r["__createdAt"]).Skip(skip).Take(PageSize));
        }

        static void Reply(HttpListenerContext context, int status, JToken body)
        {
            var bytes = Encoding.UTF8.GetBytes(body.ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
