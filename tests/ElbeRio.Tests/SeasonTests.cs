using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BelroVik;
using Xunit;

namespace ElbeRio.Tests
{
	public class SeasonTests : AppTest
	{
		static readonly string[] SignUp = { "tap Sign up", "type E-mail sue@ex.com", "type First name Sue", "type Last name Sums", "set Weight 60",
			"type password secret1", "type confirmPassword secret1", "pick Country Germany", "tap DONE" };

		/// <summary>
		/// Invariant culture gives the yyyy-MM-dd form the date step expects in any locale.
		/// </summary>
		static string Date(int daysAgo) => DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

		/// <summary>
		/// Returns null when no row holds that day; the week view check relies on this.
		/// </summary>
		static string Row(string screen, int daysAgo) =>
			screen.Split('\n').FirstOrDefault(l => l.StartsWith("- row:") && l.Contains(" " + DateTime.Today.AddDays(-daysAgo).ToString("MMM d", CultureInfo.InvariantCulture) + " | "));

		// Enter workout from Season's menu: a skiing workout on the day, at the time, with distance and vertical.
		string EnterWorkout(int daysAgo, string time, string duration, double km, int meters)
		{
			Run("tap Settings", "tap ENTER WORKOUT", "set Date " + Date(daysAgo), "set Time " + time, "type hh:mm:ss " + duration,
				"set Distance " + km.ToString(CultureInfo.InvariantCulture), "set Elevation " + meters, "tap Settings");
			return Run("tap SAVE");
		}

		[Fact]
		public void EnteredWorkoutIsListedWithItsDistance()
		{
			Run(SignUp);
			Run("menu", "tap SEASON");
			Assert.Contains("| 10.0 | 500.0 |", Row(EnterWorkout(1, "9:00", "1:00:00", 10, 500), 1));
			// Kilometres entered are stored in metres.
			Assert.Contains("\"distance\": 10000.0", File.ReadAllText(Path.Combine(Home, "server", "Lap.json")));
		}

		// A new phone on the same backend: after the login Season lists the days as the first phone does.
		[Fact]
		public void SeasonOnANewPhoneComesFromTheBackend()
		{
			Run(SignUp);
			Run("menu", "tap SEASON");
			EnterWorkout(1, "9:00", "1:00:00", 10, 500);
			string first = EnterWorkout(3, "10:00", "0:30:00", 4.5, 100);
			string phone = Path.Combine(Home, "phone2");
			Directory.CreateDirectory(phone);
			// The new phone's server folder links to the first one's, so both read one backend.
			Directory.CreateSymbolicLink(Path.Combine(phone, "server"), Path.Combine(Home, "server"));
			Start(phone);
			Run("tap Log in", "type E-mail sue@ex.com", "type Password secret1", "tap Log in");
			string second = Run("menu", "tap SEASON");
			// Identical day rows on both phones show the totals came from the backend, not from
			// local data.
			Assert.Equal(Row(first, 1), Row(second, 1));
			Assert.Equal(Row(first, 3), Row(second, 3));
		}

		// Opening a day after a restart sends its laps again: the backend keeps each lap once and the totals stay.
		[Fact]
		public void LapsAreStoredOnce()
		{
			Run(SignUp);
			Run("menu", "tap SEASON");
			EnterWorkout(1, "9:00", "1:00:00", 10, 500);
			string before = Row(EnterWorkout(1, "14:00", "0:30:00", 4.5, 100), 1);
			Start(Home);
			// Opening the day after a restart sends its laps again.
			Run("menu", "tap SEASON", "tap " + DateTime.Today.AddDays(-1).ToString("MMM d", CultureInfo.InvariantCulture), "back");
			// Still two laps: the resent ones weren't added.
			Assert.Equal(2, File.ReadAllText(Path.Combine(Home, "server", "Lap.json")).Split("\"activityTime\"").Length - 1);
			Start(Home);
			Assert.Equal(before, Row(Run("menu", "tap SEASON"), 1));
		}

		// Two days entered by hand: the backend sums each day's laps; Week / Month / Last 30; imperial units; day details.
		[Fact]
		public void DaysTotalsViewsUnitsAndDetails()
		{
			Run(SignUp);
			Run("menu", "tap SEASON");
			EnterWorkout(1, "9:00", "1:00:00", 10, 500);
			EnterWorkout(1, "14:00", "0:30:00", 3, 100);
			string list = EnterWorkout(9, "10:00", "0:45:00", 7.5, 300);
			// Day 1 sums 10 + 3 = 13.0 km and 500 + 100 = 600 m.
			Assert.Contains("| 13.0 | 600.0 |", Row(list, 1));
			Assert.Contains("| 7.5 | 300.0 |", Row(list, 9));
			var summaries = CommonState._lapDailySummary.Where(s => s.userId == CommonState.Account.UserProfile.userId).ToListAsync().Result;
			// Newest first: two runs on day 1, one on day 9.
			Assert.Equal(new[] { 2, 1 }, summaries.OrderByDescending(s => s.runDate).Select(s => s.runCount));
			Assert.Equal(13000, summaries.Max(s => s.distance));

			Run("tap Settings");
			string week = Run("tap WEEK");
			// Today has a zero row in the week view; day 9 is outside it.
			Assert.Contains("| 0.0 | 0.0 | 0.0 | 0", Row(week, 0));
			Assert.Null(Row(week, 9));
			Run("tap Settings");
			// The month view lists day 9.
			Assert.NotNull(Row(Run("tap MONTH"), 9));

			Run("menu", "tap SETTINGS", "pick Units Imperial", "back", "menu", "tap SEASON");
			// 13 km ≈ 8.08 mi shows as 8.1; 600 m ≈ 1,968.5 ft shows as 1,969.
			Assert.Contains("| 8.1 | 1,969 |", Row(Screen, 1));
			string details = Run("tap " + DateTime.Today.AddDays(-1).ToString("MMM d", CultureInfo.InvariantCulture));
			Assert.Contains("[Plot] Elevation gain (ft)", details);
			Assert.Contains("[Plot] Speed (mph)", Run("tap chart"));
		}

		// A workout entered over the time that the GPS tracker recorded today is refused; the tracked day shows its track.
		[Fact]
		public void WorkoutOverlappingATrackedOneIsRefused()
		{
			Run(SignUp);
			Run("tap Skiing", "tap Run", "gps 50.000 14.0 200", "tap Start");
			for (int i = 1; i <= 3; i++)
				Run("gps " + (50 + i * 0.002).ToString("F3", CultureInfo.InvariantCulture) + " 14.0 200", "wait 1");
			Run("tap Stop", "menu", "tap SEASON");
			// A start two minutes ago falls inside the minutes just tracked.
			string refused = EnterWorkout(0, DateTime.Now.AddMinutes(-2).ToString("H:mm", CultureInfo.InvariantCulture), "0:30:00", 5, 200);
			Assert.Contains("[Alert] Duration: Please enter the workout details.", refused);
			Run("tap OK", "back");
			// The tracked distance stays, and the refused workout added nothing.
			Assert.Contains("| 0.4 |", Row(Screen, 0));
			Run("tap " + DateTime.Today.ToString("MMM d", CultureInfo.InvariantCulture), "tap Maps");
			Assert.Contains("[Map] ", Screen);
		}
	}
}
