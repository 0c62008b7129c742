/*
 * Drives the GPS tracker with scripted fixes and checks distance, voice cues, laps and the Season
 * row for the day. Ready dismisses the login, picks Run when the toolbar still shows Skiing, and
 * places the phone; Move then feeds fixes northwards. The files under local/laps and
 * local/tracking, and CommonState.Account.LapSummary, show what a run stored.
 */
using System;
using System.IO;
using System.Linq;
using BelroVik;
using Xunit;

namespace ElbeRio.Tests
{
	public class TrackerTests : AppTest
	{
		// From where the phone is, a fix every 0.002° of latitude north (about 222 m), one second apart;
		// the first fix is where the tracked distance begins.
		string Move(int fixes, double from = 50.0)
		{
			for (int i = 1; i <= fixes; i++)
				Run("gps " + (from + i * 0.002).ToString("F3", System.Globalization.CultureInfo.InvariantCulture) + " 14.0 200", "wait 1");
			return Screen;
		}

		// The guest's tracker with Run picked, the phone at latitude `at`.
		void Ready(double at = 50.0)
		{
			// Cleared so that a test sees only what was said after Ready.
			Phone.Speech.Said.Clear();
			if (Run("tap Log in later", "tap Cancel").Contains("[Toolbar] Skiing"))
				Run("tap Skiing", "tap Run");
			Run("gps " + at.ToString(System.Globalization.CultureInfo.InvariantCulture) + " 14.0 200");
		}

		/// <summary>
		/// Today's Season row, matched by the current culture's "MMM d".
		/// </summary>
		string Day(string screen) => screen.Split('\n').FirstOrDefault(l => l.StartsWith("- row:") && l.Contains(DateTime.Now.ToString("MMM d")));

		[Fact]
		public void RunIsTrackedAndSeasonListsTheDay()
		{
			Ready();
			string started = Run("tap Start");
			Assert.Contains("SAY: Running", started);
			Assert.Contains("[Button] Stop", started);
			// Three fixes give two gaps of about 222 m, 0.44 km.
			Assert.Contains("| DISTANCE/ACTIVITY | 0.44 | km", Move(3));
			Assert.Contains("[Button] Start", Run("tap Stop"));
			Assert.Contains("| 0.4 |", Day(Run("menu", "tap SEASON")));
			string laps = Path.Combine(Home, "local", "laps");
			Assert.Contains("\"activityType\":1000", File.ReadAllText(Directory.GetFiles(laps, "laps_*").Single()));
			// 50.006 is the third fix, so the track file holds the last fix.
			Assert.Contains("\"Latitude\":50.006", File.ReadAllText(Directory.GetFiles(Path.Combine(Home, "local", "tracking"), "tracking_*").Single()));
		}

		[Fact]
		public void EachKilometreIsALapAndIsAnnounced()
		{
			Ready();
			Run("tap Start");
			Move(6);
			string said = string.Join("|", Phone.Speech.Said);
			Assert.Contains("Distance 1.1 kilometers.", said);
			// Six fixes give five gaps: 5 × 222.4 m ≈ 1112 m, the first lap's distance rounded to
			// whole metres.
			Assert.Equal(1112, CommonState.Account.LapSummary.LapDetails.First().distance, 0);
			Run("tap Stop");
		}

		[Fact]
		public void VoiceCuesOffSaysNothing()
		{
			Ready();
			Run("menu", "tap SETTINGS", "toggle Voice cues", "back");
			Assert.DoesNotContain("SAY:", Run("tap Start"));
			Move(6);
			Run("tap Stop");
			Assert.Empty(Phone.Speech.Said);
		}

		[Fact]
		public void ASecondRunAfterARestartAddsToTheDay()
		{
			Ready();
			Run("tap Start");
			Move(3);
			Run("tap Stop");
			// A restart, then a second run from 51.0. Four fixes give three gaps (0.67 km), added
			// to the first run's 0.44 km for 1.1 km on the day, with two laps today.
			Start(Home);
			Ready(51.0);
			Run("tap Start");
			Move(4, 51.0);
			Run("tap Stop");
			Assert.Contains("| 1.1 |", Day(Run("menu", "tap SEASON")));
			Assert.Equal(2, CommonState.Account.LapSummary.TodayLaps.Count());
		}
	}
}
