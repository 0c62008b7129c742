/*
 * Tests the Trails pages against a Route table written into the backend folder, and against routes
 * the tracker records. WriteRoutes puts four rows of another user there, one of them private. The
 * tests check the country counts, favourites, search, renaming and hiding through the screen and
 * through Route.json. RecordRun gives a signed-up user a route of their own to list, rename and
 * hide.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ElbeRio.Tests
{
	public class TrailsTests : AppTest
	{
		static readonly string[] SignUp = { "tap Sign up", "type E-mail ann@ex.com", "type First name Ann", "type Last name Alp", "set Weight 60",
			"type password secret1", "type confirmPassword secret1", "pick Country Austria", "tap DONE" };

		// Routes of another user in the backend's Route table: two public ones in Austria, one in Germany, one hidden in Austria.
		void WriteRoutes()
		{
			// Austria has two public rows and one private, Germany one.
			var rows = new JArray(
				Row("r1", "Nordkette Trail", 1000, "AT", "Austria", false),
				Row("r2", "Inn Cycle Path", 1001, "AT", "Austria", false),
				Row("r3", "Isar Walk", 1007, "DE", "Germany", false),
				Row("r4", "Secret Path", 1000, "AT", "Austria", true));
			Directory.CreateDirectory(Path.Combine(Home, "server"));
			File.WriteAllText(Path.Combine(Home, "server", "Route.json"), rows.ToString());
		}

		/// <summary>
		/// The creation time takes the id's digit as the day of the month, so r4 is the newest row
		/// and r1 the oldest.
		/// </summary>
		static JObject Row(string id, string name, int activity, string iso, string country, bool hidden) => new JObject
		{
			["id"] = id, ["__createdAt"] = "2026-01-0" + id[1] + "T09:00:00+00:00", ["userId"] = "Winter:cara", ["name"] = name,
			["activityTypeId"] = activity, ["countryIso"] = iso, ["country"] = country, ["city"] = "Innsbruck", ["isPrivate"] = hidden,
			["distance"] = 5000, ["lat"] = 47.3, ["lon"] = 11.4, ["centerLat"] = 47.3, ["centerLon"] = 11.4
		};

		// A zigzag run north (every fix a corner, so the route keeps its points), then Stop.
		void RecordRun()
		{
			Run("tap Skiing", "tap Running", "tap Start");
			// 45 fixes, each 0.0002° further north, with the longitude switching between two
			// values every fix and the altitude up one metre per fix.
			for (int i = 0; i < 45; i++)
				Run(string.Format(CultureInfo.InvariantCulture, "gps {0:F5} {1:F5} {2}", 47.26 + 0.0002 * i, 11.39 + (i % 2) * 0.0006, 600 + i));
			Run("tap Stop");
		}

		[Fact]
		public void CountryListOpensARouteThatBecomesAFavourite()
		{
			WriteRoutes();
			string countries = Run("tap Log in later", "tap Cancel", "menu", "tap Trails");
			// Secret Path is private and not counted, so Austria shows 2.
			Assert.Contains("| Austria | 2", countries);
			Assert.Contains("| Germany | 1", countries);
			string austria = Run("tap Austria");
			Assert.Contains("| Nordkette Trail |", austria);
			Assert.Contains("| Inn Cycle Path |", austria);
			Assert.DoesNotContain("Isar Walk", austria);
			Assert.DoesNotContain("Secret Path", austria);
			// The route page's button shows one glyph before the route is a favourite and the
			// other after; the tests tap them to add and remove it.
			Assert.Contains("[Button] &#xf006;", Run("tap Nordkette"));
			Assert.Contains("[Button] &#xf005;", Run("tap Settings", "tap ADD TO FAVORITES"));
			string favourites = Run("back", "tap Settings", "tap FAVORITE");
			Assert.Contains("[Label] Favorite", favourites);
			Assert.Contains("| Nordkette Trail |", favourites);
			// LAST lists Isar Walk from another country, but not the private route.
			string last = Run("tap Settings", "tap LAST");
			Assert.Contains("| Isar Walk |", last);
			Assert.DoesNotContain("Secret Path", last);
		}

		[Fact]
		public void RecordedRouteIsCountedRenamedFoundAndHidden()
		{
			Run(SignUp);
			RecordRun();
			Assert.Contains("| Running | 1", Run("menu", "tap Trails", "tap Activity"));
			Assert.Contains("| Running 2.", Run("tap Settings", "tap MY ROUTES"));
			Assert.Contains(" points, 47.26", Run("tap Running 2."));
			Assert.Contains("[Plot] Speed", Run("tap Charts", "tap chart"));
			Assert.Contains("| Ann Alp", Run("tap Most active"));
			// Renaming through the map title writes the new name to the backend's Route.json.
			Assert.Contains("== Zigzag Hill", Run("tap Maps", "tap RUNNING 2.", "type nameEntry Zigzag Hill"));
			Assert.Contains("\"name\": \"Zigzag Hill\"", File.ReadAllText(Path.Combine(Home, "server", "Route.json")));
			Assert.Contains("| Zigzag Hill |", Run("back", "tap Settings", "tap SEARCH", "type search zigzag"));
			// Once hidden, the route's settings offer REVEAL and search no longer finds it, but
			// LAST still lists it.
			Run("tap Zigzag", "tap Settings", "tap HIDE", "tap OK");
			Assert.Contains("REVEAL", Run("tap Settings"));
			Assert.DoesNotContain("Zigzag Hill |", Run("tap CANCEL", "back", "tap Settings", "tap SEARCH", "type search zigzag"));
			Assert.Contains("| Zigzag Hill |", Run("tap Settings", "tap LAST"));
		}

		[Fact]
		public void FavouriteIsKeptAfterARestartUntilRemoved()
		{
			WriteRoutes();
			Run(SignUp);
			// The favourite is set by tapping the glyph on the Isar route; after the restart it is
			// still under FAVORITE, and tapping the other glyph removes it.
			Run("menu", "tap Trails", "tap Germany", "tap Isar", "tap &#xf006;");
			Start(Home);
			string favourites = Run("menu", "tap Trails", "tap Settings", "tap FAVORITE");
			Assert.Contains("| Isar Walk |", favourites);
			Assert.Contains("[Button] &#xf005;", Run("tap Isar"));
			Run("tap &#xf005;", "back", "tap Settings", "tap FAVORITE");
			Assert.DoesNotContain("Isar Walk", Screen);
		}
	}
}
