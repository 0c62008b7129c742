/*
 * Tests interval workouts: building, saving and reloading an own interval through the pages, and
 * listing the shipped free and PRO intervals. It also checks the totals an Interval keeps as
 * segments are appended and removed. The first two tests drive the phone as a guest; the third
 * builds an Interval directly and checks its arithmetic.
 */
using System.IO;
using BelroVik;
using Xunit;

namespace ElbeRio.Tests
{
	public class IntervalsTests : AppTest
	{
		static readonly string[] OpenIntervals = { "tap Log in later", "tap Cancel", "menu", "tap INTERVALS" };

		[Fact]
		public void OwnIntervalIsSavedAndListedAfterRestart()
		{
			Run(OpenIntervals);
			// The segments are 1 min at high pace, then three 2-min segments at low pace, and the
			// last one is removed: 1 + 2 + 2 = 5 minutes, which is the 00:05:00 total, and three
			// segments are left.
			Run("tap New interval", "type Interval name My sprints", "pick Activity Running",
				"pick Pace High", "type Minutes 1", "tap Add segment",
				"pick Pace Low", "type Minutes 2", "tap Add segment", "tap Add segment", "tap Add segment", "tap Remove last");
			Assert.Contains("[Label] 00:05:00", Screen);
			Assert.Contains("| My sprints | 00:05:00", Run("tap Save"));
			Run("tap New interval", "type Interval name Hills", "type Minutes 3", "tap Add segment", "tap Save");
			string table = File.ReadAllText(Path.Combine(Home, "server", "Interval.json"));
			// Splitting on the name counts how often it occurs, so exactly one row per name shows
			// that each Save wrote its interval once.
			Assert.Equal(1, table.Split("My sprints").Length - 1);
			Assert.Equal(1, table.Split("Hills").Length - 1);
			// Four segment rows: three from the first interval and one from Hills.
			Assert.Equal(4, File.ReadAllText(Path.Combine(Home, "server", "IntervalSegment.json")).Split("\"seqId\"").Length - 1);

			Start(Home);
			string list = Run(OpenIntervals);
			Assert.Contains("| My sprints | 00:05:00", list);
			Assert.Equal(3, CommonState.Account.Training.MyIntervals.Items[0].Items.Count);
		}

		[Fact]
		public void ShippedFreeIntervalRunsInTheTrackerAndProOneOpensTheStore()
		{
			string list = Run(OpenIntervals);
			Assert.Contains("-- Running\n- row: [Image] Interval_runpyramid.jpeg | Run pyramid | 00:02:30", list.Replace("\r", ""));
			Assert.Contains("| Bike hills | 00:12:00 | | | 2.8 | PRO", list);
			Assert.Contains("| Run pyramid | 00:02:30 | | | 0.3\n", list.Replace("\r", ""));

			Assert.Contains("== Store", Run("tap Bike hills"));
			Assert.Null(CommonState.Account.Training.CurrentInterval);

			string tracker = Run("back", "tap Run pyramid");
			Assert.Contains("== GPS tracker", tracker);
			Assert.Contains("SAY: Interval started. Running  1 minutes at low pace.", tracker);
			Assert.Equal("Run pyramid", CommonState.Account.Training.CurrentInterval.name);
			Assert.True(CommonState.Account.Training.CurrentInterval.IsTrackingStarted);
		}

		[Fact]
		public void TotalsCountTimeAndDistanceSegmentsAndFollowRemoval()
		{
			Run(OpenIntervals);
			var interval = new Interval { activityTypeId = 1000 };
			interval.Append(new IntervalSegment { intervalType = (int)IntervalTypes.Time, duration = 60, pace = 0.5, CurrentInterval = interval });
			interval.Append(new IntervalSegment { intervalType = (int)IntervalTypes.Distance, distance = 1000, pace = 0.3, CurrentInterval = interval });
			// The time segment adds 60 s and 120 m, and the distance segment adds 1000 m and 300
			// s, giving 360 s and 1120 m; the second segment's share is 300/360, and its seqId is
			// its index.
			Assert.Equal(360, interval.totalDuration, 6);
			Assert.Equal(1120, interval.distance, 6);
			Assert.Equal(1, interval.Items[1].seqId);
			Assert.Equal(300.0 / 360, interval.Items[1].percent, 6);

			interval.RemoveLast();
			// With one segment left it holds the whole duration, so its percent is recomputed to
			// 1.
			Assert.Equal(60, interval.totalDuration, 6);
			Assert.Equal(1, interval.Items[0].percent, 6);
		}
	}
}
