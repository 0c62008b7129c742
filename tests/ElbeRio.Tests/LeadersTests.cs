/*
 * Checks the leaders page against laps seeded into the server tables. WriteServer writes three
 * users and numbers the laps it is given, spreading them over days in turn. Leaders cuts the
 * printed screen down to the rows under one group heading and maps each row to the user name it
 * contains, so rank order can be compared directly.
 */
using System.IO;
using System.Linq;
using BelroVik;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ElbeRio.Tests
{
	public class LeadersTests : AppTest
	{
		const string Ann = "Winter:aaaa0000-0000-0000-0000-000000000001", Bob = "Winter:bbbb0000-0000-0000-0000-000000000002", Cy = "Winter:cccc0000-0000-0000-0000-000000000003";
		static readonly string[] LogIn = { "tap Log in", "type E-mail ann@ex.com", "type Password secret1", "tap Log in" };

		// Three users on the server, each with the laps given as (user, activity type, distance, vertical).
		void WriteServer(params (string user, int type, double distance, double vertical)[] laps)
		{
			Directory.CreateDirectory(Path.Combine(Home, "server"));
			Write("Profile", new JArray(User(1, Ann, "Ann Alp", "ann@ex.com"), User(2, Bob, "Bob Berg", "bob@ex.com"), User(3, Cy, "Cy Cole", "cy@ex.com")));
			// The day is 1 + i % 9, so up to nine laps fall on distinct days; with the first
			// test's input, Ann's laps at indices 0, 1 and 4 land on three days.
			Write("Lap", new JArray(laps.Select((l, i) => new JObject
			{
				["id"] = i + 1, ["userId"] = l.user, ["activityType"] = l.type, ["distance"] = l.distance, ["vertical"] = l.vertical,
				["activityTime"] = "2026-01-0" + (1 + i % 9) + "T10:00:00+00:00"
			})));
		}

		void Write(string table, JArray rows) => File.WriteAllText(Path.Combine(Home, "server", table + ".json"), rows.ToString());

		static JObject User(int id, string userId, string name, string email) => new JObject
		{
			["id"] = id, ["userId"] = userId, ["name"] = name, ["email"] = email, ["userCode2"] = Encryption.Encrypt("secret1"), ["weight"] = 70
		};

		// The names of a group's leaders, in the order the page lists them.
		static string[] Leaders(string screen, string group)
		{
			// Skips to the group's heading, then takes the consecutive row lines after it; if the
			// heading is missing, the result is empty.
			var lines = screen.Replace("\r", "").Split('\n').SkipWhile(l => l != "-- " + group).Skip(1).TakeWhile(l => l.StartsWith("- row:"));
			return lines.Select(l => new[] { "Ann Alp", "Bob Berg", "Cy Cole" }.First(l.Contains)).ToArray();
		}

		[Fact]
		public void LeadersByGroupInRankOrderAndTapOpensTheUser()
		{
			// Running (1000) totals: Ann 3000 + 2000 = 5000, Bob 8000 and Cy 1000, giving Bob,
			// Ann, Cy. Cycling (1001): Ann 20000 and Bob 15000.
			WriteServer((Ann, 1000, 3000, 50), (Ann, 1000, 2000, 30), (Bob, 1000, 8000, 20), (Cy, 1000, 1000, 90),
				(Ann, 1001, 20000, 300), (Bob, 1001, 15000, 100));
			Run(LogIn);
			string screen = Run("menu", "tap LEADERS");
			Assert.Equal(new[] { "Bob Berg", "Ann Alp", "Cy Cole" }, Leaders(screen, "RUNNING"));
			Assert.Equal(new[] { "Ann Alp", "Bob Berg" }, Leaders(screen, "CYCLING"));
			// Ann's running row: rank 2, 5.0 km and 50 + 30 = 80.0 m vertical.
			Assert.Contains("2 | [Image] avatar_m.png | Ann Alp | 5.0 | 80.0", screen);
			Assert.Contains("[Alert] Friends: Invite Bob Berg", Run("tap Bob Berg"));
			string own = Run("tap Cancel", "tap Ann Alp");
			Assert.Contains("== Ann Alp", own);
			Assert.Contains("| DAYS | 3", own);
			// Ann's own profile counts all her laps: 3000 + 2000 + 20000 = 25000 m, shown as 25.00
			// km.
			Assert.Contains("| DISTANCE | 25.00 | km", own);
		}

		[Fact]
		public void SkiingRanksByVerticalAndLapsOutsideTheGroupsStayOut()
		{
			// Skiing (1) ranks by vertical, so Bob's 300 beats Ann's 100 even though Ann covered
			// more distance; activity 1100 is in no group, so Cy is not shown at all.
			WriteServer((Ann, 1, 9000, 100), (Bob, 1, 2000, 300), (Cy, 1100, 50000, 0));
			Run(LogIn);
			string screen = Run("menu", "tap LEADERS");
			Assert.Equal(new[] { "Bob Berg", "Ann Alp" }, Leaders(screen, "SKIING"));
			Assert.DoesNotContain("Cy Cole", screen);
		}
	}
}
