/*
 * Writes the sensorkit.json that SensorKit reads, with two sensors and two team users, then checks
 * the pages built from it. The checks cover the sensor list and detail figures, syncing only new
 * history, recomputing after a delete, tag and forget surviving a restart, and team details locked
 * behind a season pass.
 */
using System;
using System.IO;
using Plugin.InAppBilling;
using Xunit;

namespace ElbeRio.Tests
{
	public class SensorsTests : AppTest
	{
		// Two sensors with turns and jumps, two team users, as the phone's user writes them for SensorKit.
		const string Turns = "{'timestamp':'2026-12-10T09:00:00Z','GForce':1.8},{'timestamp':'2026-12-10T09:01:00Z','GForce':2.4},{'timestamp':'2026-12-10T09:02:00Z','GForce':2.0}";
		/// <summary>
		/// Single-quoted JSON; WriteKit replaces TURNS with the turn list. For Left ski the three
		/// turns give 3 turns, a maximum of 2.4 and an average shown as 2.1. Its one jump at 3.1
		/// and one summary with airgmax 3.4 make its jump maximum 3.4.
		/// </summary>
		const string Kit = "{'sensors':[" +
			"{'Id':'SK-01','Name':'Left ski','stressAvg':32.5,'TurnHistory':[TURNS]," +
			"'AirHistory':[{'timestamp':'2026-12-10T09:03:00Z','altitude':1.2,'duration':0.8,'GForce':3.1}]," +
			"'SummaryHistory':[{'timestamp':'2026-12-09T16:00:00Z','turns':95,'aircount':4,'airgmax':3.4}]}," +
			"{'Id':'SK-02','Name':'Right ski','stressAvg':41.0,'TurnHistory':[{'timestamp':'2026-12-10T09:00:30Z','GForce':2.2}]}]," +
			"'users':[{'name':'Anna','state':'AT','isFemale':true,'stressAvg':28,'sensorData':{'sensorSummary':[{'name':'Left ski','tag':'Ski','stressAvg':27,'air':3},{'name':'Right ski','tag':'Ski','stressAvg':29,'air':2}]}}," +
			"{'name':'Ben','state':'DE','stressAvg':45,'sensorData':{'sensorSummary':[{'name':'Board','tag':'Snowboard','stressAvg':45,'air':7}]}}]}";

		/// <summary>
		/// Passing a longer list lets a test make the sensor report turns it hasn't synced yet.
		/// </summary>
		void WriteKit(string turns = Turns) => File.WriteAllText(Path.Combine(Home, "sensorkit.json"), Kit.Replace("TURNS", turns));

		string OpenSensors() => Run("tap Log in later", "tap Cancel", "menu", "tap Sensors");

		[Fact]
		public void SensorsListedThenDetailHistory()
		{
			WriteKit();
			OpenSensors();
			string list = Run("tap Sync");
			Assert.Contains("| Left ski |", list);
			Assert.Contains("| Right ski |", list);

			string sensor = Run("tap Left ski");
			Assert.Contains("== Left ski", sensor);
			Assert.Contains("| TURNS | 3", sensor);
			Assert.Contains("| TURNS(MAX, G) | 2.4", sensor);
			Assert.Contains("| TURNS(AVG, G) | 2.1", sensor);
			Assert.Contains("| JUMPS | 1", sensor);
			Assert.Matches(@"\| 95 \|.*\| 4 \| Turns \| Jumps  \(Delete\)", Run("tap History"));
			Assert.Contains("| 2.4G | Time | Duration", Run("tap chart"));
		}

		[Fact]
		public void SpotlightCyclesOnChartTap()
		{
			WriteKit();
			OpenSensors();
			Run("tap Sync", "tap Left ski");
			// Each tap on the bar chart moves to the next figure. The checks show four steps
			// before turns(avg, g) comes back.
			Assert.Contains("[Label] turns(avg, g)", Run("tap chart BarChart"));
			string jumps = Run("tap chart BarChart");
			Assert.Contains("[Label] jumps(max, g)", jumps);
			Assert.Contains("[Chart BarChart] 3.4 | 3.1", jumps);
			Assert.Contains("[Label] stress(avg, %)", Run("tap chart BarChart"));
			Run("tap chart BarChart");
			Assert.Contains("[Label] turns(avg, g)", Run("tap chart BarChart"));
		}

		[Fact]
		public void SyncTakesOnlyNewHistoryAndDeleteRecomputes()
		{
			WriteKit();
			OpenSensors();
			Run("tap Sync", "tap Left ski", "back");
			// Adds one turn later than all the kept ones, so the next open appends just that turn:
			// 4 turns, with the maximum rising from 2.4 to 3.0.
			WriteKit(Turns + ",{'timestamp':'2026-12-10T09:04:00Z','GForce':3.0}");
			Run("menu", "tap Sensors");
			string sensor = Run("tap Left ski");
			Assert.Contains("| TURNS | 4", sensor);
			Assert.Contains("| TURNS(MAX, G) | 3.0", sensor);

			// The first Delete in the history removes the summary row. The jump maximum then falls
			// from 3.4 to the single jump's 3.1.
			Run("back", "menu", "tap Sensors", "tap Left ski", "tap History", "tap Delete");
			Assert.DoesNotContain("| 95 |", Run("tap OK"));
			Assert.Contains("| JUMPS(MAX, G) | 3.1", Run("tap Sensor"));
		}

		[Fact]
		public void TagAndForgetPersistAfterRestart()
		{
			WriteKit();
			OpenSensors();
			// Right ski is tagged Snowboard, and the first Forget in the list drops Left ski. The
			// bar then shows the tag with Right ski's stress average of 41.
			Run("tap Sync", "tap Left ski", "back", "tap Right ski", "pick Tag Snowboard", "back");
			string list = Run("tap Forget");
			Assert.Contains("[Chart BarChart] Snowboard 41", list);

			Start(Home);
			list = Run("tap Log in later", "tap Cancel", "menu", "tap Sensors");
			Assert.Matches(@"\| Right ski \|.*\| 41\.0 \|.*\| Snowboard  \(Forget\)", list);
			Assert.DoesNotContain("Left ski", list);
			Assert.Contains("[Picker Tag] Snowboard", Run("tap Right ski"));
		}

		[Fact]
		public void TeamUserDetailsNeedSeasonPass()
		{
			WriteKit();
			OpenSensors();
			// Team users are listed with their stress averages, but opening one leads to the Store
			// until there is a pass.
			string team = Run("tap Sync", "tap Team dashboard");
			Assert.Contains("| Anna | Stress | 28% |", team);
			Assert.Contains("| Ben | Stress | 45% |", team);
			Assert.Contains("== Store", Run("tap Anna"));

			CrossInAppBilling.SetPurchaseForTest("com.daltedor.elberio.android.subscription.duration1year", DateTime.UtcNow);
			// After the purchase, the test goes through SETTINGS and back to TEAM before opening
			// the user again. The gauge then shows the user's 28% against 100%, and the bars show
			// the user's two Ski sensors.
			Run("back", "back", "menu", "tap SETTINGS", "back", "menu", "tap TEAM");
			string user = Run("tap Anna");
			Assert.Contains("[Label] Anna", user);
			Assert.Contains("[Chart GaugeChart] 28% | 100%", user);
			Assert.Contains("[Chart BarChart] Ski 27 | Ski 29", user);
		}
	}
}
