/*
 * Tests the weight and goals pages for a signed-up user: weigh-ins saved to the backend's
 * BodyMetrics table, an offline save synced after a restart, goals shown on other pages, deletion,
 * and pounds. Table reads a backend table file by name, and Day matches the date layout of the
 * chart rows. Each test signs up first, so the account and its userId exist before any table is
 * read or written.
 */
using System;
using System.Globalization;
using System.IO;
using BelroVik;
using Xunit;

namespace ElbeRio.Tests
{
	public class WeightGoalsTests : AppTest
	{
		static readonly string[] SignUp = { "tap Sign up", "type E-mail wes@ex.com", "type First name Wes", "type Last name Scale", "set Weight 70",
			"type password secret1", "type confirmPassword secret1", "pick Country Germany", "tap DONE" };

		static string Day(int daysAgo) => DateTime.Today.AddDays(-daysAgo).ToString("MMM d, yyyy", CultureInfo.InvariantCulture);

		/// <summary>
		/// File.ReadAllText throws if the table has not been written yet.
		/// </summary>
		string Table(string name) => File.ReadAllText(Path.Combine(Home, "server", name + ".json"));

		[Fact]
		public void SavedWeightIsListed()
		{
			Run(SignUp);
			// "tap 70" opens the entry from the current weight, the 70 kg given at sign-up.
			Run("menu", "tap WEIGHT", "tap 70", "type weightEntry 72.5");
			Assert.Contains("| WEIGHT | 72.5 | kg", Run("tap &#xf00c;"));
			Assert.Contains("- row: " + Day(0) + " | 72.5 | kg", Run("tap Charts"));
			Assert.Contains("\"weight\": 72.5", Table("BodyMetrics"));
		}

		// A weigh-in saved offline reaches the backend at the first sync after the next start, and is kept with its id.
		[Fact]
		public void AWeighInSavedOfflineIsSyncedAfterARestart()
		{
			Run(SignUp);
			// Saved with the network off, so the backend gets nothing until a later sync.
			Run("network off", "menu", "tap WEIGHT", "tap 70", "type weightEntry 71.5", "tap &#xf00c;", "network on");
			Start(Home);
			string table = Path.Combine(Home, "server", "BodyMetrics.json");
			// Polls up to 12 times with 5 s waits, about a minute, for the sync to create the
			// table file.
			for (int i = 0; i < 12 && !File.Exists(table); i++)
				Run("wait 5");
			Assert.Contains("\"weight\": 71.5", Table("BodyMetrics"));
			// The local record now carries the id it was given, not a null one.
			Assert.DoesNotContain("\"id\":null", File.ReadAllText(Directory.GetFiles(Path.Combine(Home, "local", "body"))[0]));
		}

		[Fact]
		public void GoalsSetAreKeptAndShownOnWeightAndSteps()
		{
			Run(SignUp);
			// The goals are changed with no save step; the restart shows they were kept.
			Run("menu", "tap GOALS", "set Steps 6000", "set Weight 68", "type hh:mm:ss 1:30:00");
			Start(Home);
			string goals = Run("menu", "tap GOALS");
			Assert.Contains("[Stepper Steps] 6000", goals);
			Assert.Contains("[Stepper Weight] 68", goals);
			Assert.Contains("[Entry hh:mm:ss] 01:30:00", goals);
			Assert.Contains("[Label] 6,000", Run("menu", "tap STEP COUNTER"));
			// 70 kg from sign-up against the 68 kg goal leaves 2.0 kg.
			Assert.Contains("| GOALS | 2.0 | kg", Run("menu", "tap WEIGHT"));
			Assert.Contains("line: Goals 68 kg", Run("tap Charts"));
		}

		// Weigh-ins of earlier days come from the backend; a deleted one leaves the list, the chart and the table.
		[Fact]
		public void EarlierWeighInsAreChartedAndOneIsDeleted()
		{
			Run(SignUp);
			string user = CommonState.Account.UserProfile.userId;
			// Two earlier weigh-ins of this user are written straight into the table; the restart
			// loads them.
			File.WriteAllText(Path.Combine(Home, "server", "BodyMetrics.json"), "[" +
				"{\"id\":\"w1\",\"userId\":\"" + user + "\",\"activityTime\":\"" + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd") + "T00:00:00+00:00\",\"weight\":74.0}," +
				"{\"id\":\"w2\",\"userId\":\"" + user + "\",\"activityTime\":\"" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + "T00:00:00+00:00\",\"weight\":73.2}]");
			Start(Home);
			Run("menu", "tap WEIGHT", "tap 70", "type weightEntry 72.5", "tap &#xf00c;");
			// 72.5 − 73.2 (yesterday) = −0.7.
			Assert.Contains("CHANGE (LAST) | -0.7 | kg", Screen);
			string chart = Run("tap Charts");
			Assert.Contains("3 points, 72.5 to 74", chart);
			Assert.Contains("- row: " + Day(1) + " | 73.2 | kg  (Change, Delete)", chart);
			// The Delete tapped removes today's 72.5, as the checks after it show: two points left
			// and no 72.5 in the table.
			Assert.Contains("[Alert] Delete", Run("tap Delete"));
			string after = Run("tap OK");
			Assert.Contains("2 points, 73.2 to 74", after);
			Assert.DoesNotContain(Day(0), after);
			Assert.DoesNotContain("72.5", Table("BodyMetrics"));
		}

		// In imperial units the weight is typed in pounds and kept in kilograms.
		[Fact]
		public void WeightInPoundsIsKeptInKilograms()
		{
			Run(SignUp);
			Start(Home);
			// 70 kg shows as 154 lb (70 × 2.2046 ≈ 154.3); 160 lb is kept as 160 / 2.2046 ≈ 72.57
			// kg.
			Run("menu", "tap SETTINGS", "pick Units Imperial", "back", "menu", "tap WEIGHT", "tap 154", "type weightEntry 160");
			Assert.Contains("| WEIGHT | 160.0 | lb", Run("tap &#xf00c;"));
			Assert.Equal(72.57, CommonState.Account.Body.Today.weight, 2);
		}
	}
}
