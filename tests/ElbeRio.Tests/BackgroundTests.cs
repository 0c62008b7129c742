/*
 * Exercises work that happens beyond a single tap: installing the shipped data, syncing a lap
 * recorded offline, detecting a jump from motion readings, moving a training plan forward and
 * posting automatically. Track feeds GPS fixes with one-second waits between Start and Stop.
 * SeasonPass plants a store purchase and opens Settings so the app reads it. The tests then check
 * screens, static CommonState values and the server or local JSON files. Guest skips registration,
 * while SignUp creates a server account that laps can be uploaded to.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BelroVik;
using Plugin.InAppBilling;
using Xunit;

namespace ElbeRio.Tests
{
	public class BackgroundTests : AppTest
	{
		static readonly string[] SignUp = { "tap Sign up", "type E-mail Jo@Ex.com", "type First name Jo", "type Last name Doe", "set Weight 80",
			"type height 182", "type password secret1", "type confirmPassword secret1", "pick Country Germany", "tap DONE" };
		static readonly string[] Guest = { "tap Log in later", "tap Cancel" };

		// Tracks from where the phone is a fix every step° north (0.002°: about 222 m), one second apart, then stops; all it printed.
		string Track(int fixes, bool start = true, double step = 0.002)
		{
			// Pass start as false when the caller has already tapped Start. The latitude is
			// formatted with InvariantCulture so the decimal separator stays a dot on any machine;
			// with the default step, three fixes end at 50.006.
			if (start)
				Run("gps 50.0 14.0 200", "tap Start");
			string printed = "";
			for (int i = 1; i <= fixes; i++)
				printed += Run("gps " + (50.0 + i * step).ToString("F3", CultureInfo.InvariantCulture) + " 14.0 200") + Run("wait 1");
			return printed + Run("tap Stop");
		}

		// A season pass bought in the store (the test's purchase); the settings page reads the store.
		void SeasonPass()
		{
			// The purchase is dated one day back so it is already in force; the loop dismisses
			// every alert the settings page opened before the pass is checked.
			CrossInAppBilling.SetPurchaseForTest(Licensing.ElbeRio1Year, DateTime.UtcNow.AddDays(-1));
			Run("menu", "tap SETTINGS", "back");
			while (Xamarin.Forms.Alert.Open.Count > 0)
				Run("tap OK");
			Assert.True(CommonState.License.IsActiveSeasonPass);
		}

		[Fact]
		public void StartInstallsTheShippedDataOnceAndAnExpiredPassUnlocksNothing()
		{
			string catalog = Path.Combine(Home, "local", "plans_elberio", "catalog_plans.json");
			Assert.True(File.Exists(catalog));
			Assert.True(File.Exists(Path.Combine(Home, "local", "intervals_elberio", "intervals.json")));
			File.Delete(catalog);
			// The restart must not bring the deleted catalog back, so the shipped data is
			// installed only on a folder's first start; the past expiry date leaves the pass
			// inactive and PRO still shown.
			ApplicationSettings.AppSettings.AddOrUpdateValue("SubscriptionExpDate", DateTime.Now.AddDays(-1));
			Start(Home);
			Assert.False(File.Exists(catalog));
			Assert.False(CommonState.License.IsActiveSeasonPass);
			Assert.Contains("| AIR TIME | PRO", Run(Guest));
		}

		[Fact]
		public void ALapRecordedOfflineReachesTheLapTableAtTheNextSync()
		{
			var started = DateTime.Now;
			Run(SignUp);
			Run("network off", "tap Skiing", "tap Run");
			Track(3);
			string laps = Path.Combine(Home, "server", "Lap.json");
			Assert.False(File.Exists(laps));
			Run("network on");
			// Polls at most 12 times, five seconds of driver time each, until the sync has written
			// the lap table.
			for (int i = 0; i < 12 && !File.Exists(laps); i++)
				Run("wait 5");
			Assert.Contains("\"activityType\": 1000", File.ReadAllText(laps));
			Assert.True(ApplicationSettings.AppSettings.GetValueOrDefault("LastSyncDate", DateTime.MinValue) > started);
		}

		[Fact]
		public void AFreeFallGapIsAJumpWhileSkiing()
		{
			Run(Guest);
			SeasonPass();
			// A baseline reading, then near-zero readings for about 1.5 s of driver time, then a
			// large reading; the screen then shows one second of air time, and one airtime file is
			// kept.
			Run("tap Start", "accel 0 0 1", "accel 0 0 0.1", "wait 1", "accel 0 0 0.05", "wait 0.5");
			Assert.Contains("| AIR TIME | 0:0:01", Run("accel 0.5 0.5 2.5"));
			Run("tap Stop");
			Assert.Single(Directory.GetFiles(Path.Combine(Home, "local", "_motion"), "airtime_*"));
		}

		[Fact]
		public void ATrackedDayMovesTheStartedPlan()
		{
			// The handler is removed in finally because CommonState is static and would otherwise
			// keep counting in later tests.
			int changes = 0;
			Action changed = () => changes++;
			CommonState.TrainingProgressChanged += changed;
			try
			{
				Run(SignUp);
				SeasonPass();
				Run("menu", "tap PLANS", "tap First 5K", "gps 50.0 14.0 200");
				Assert.Contains("[Button] Stop", Run("tap Start"));
				Track(3, false);
				Assert.True(changes > 0);
				string table = File.ReadAllText(Path.Combine(Home, "server", "TrainingProgress.json"));
				Assert.Contains("\"activityName\": \"Easy run\"", table);
				Assert.Contains("\"progress\": 0.148", table);
			}
			finally
			{
				CommonState.TrainingProgressChanged -= changed;
			}
		}

		[Fact]
		public void AReachedGoalIsPostedWithAutoPostOnAndTwitterSignedIn()
		{
			Run(Guest);
			Run("menu", "tap SETTINGS", "toggle Auto post updates", "toggle Twitter", "tap Log in");
			Run("menu", "tap GPS TRACKER", "tap Skiing", "tap Run");
			// Sixteen fixes 0.005° apart cover about 16 × 555 m ≈ 8.9 km, which
			// NoPostWithoutTwitter shows is enough to reach the day's distance goal.
			Assert.Contains("TWEET: #ElbeRio #Running", Track(16, step: 0.005));
		}

		[Fact]
		public void NoPostWithoutTwitter()
		{
			Run(Guest);
			Run("menu", "tap SETTINGS", "toggle Auto post updates", "back");
			Run("menu", "tap GPS TRACKER", "tap Skiing", "tap Run");
			Assert.DoesNotContain("TWEET", Track(16, step: 0.005));
			Assert.Contains(CommonState.Account.LapSummary.LapDetails, l => l.IsTodayDistanceGoalAchieved);
		}
	}
}
