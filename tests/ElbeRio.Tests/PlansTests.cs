/*
 * Checks the plans pages against a backend TrainingPackage table written by the test and the plans
 * the app itself ships, such as First 5K with productId 100, which is never written here. The
 * catalog groups plans by activity. Opening a free plan's schedule puts it into MyPlans, which
 * survives a restart. A PRO plan, and starting any plan, lead to the Store until a season pass is
 * bought.
 */
using System;
using System.IO;
using System.Linq;
using BelroVik;
using Plugin.InAppBilling;
using Xunit;

namespace ElbeRio.Tests
{
	public class PlansTests : AppTest
	{
		/// <summary>
		/// Skips logging in, dismisses the dialog that follows, then opens PLANS from the menu.
		/// </summary>
		static readonly string[] OpenPlans = { "tap Log in later", "tap Cancel", "menu", "tap PLANS" };

		// Two plans of the app in the backend's TrainingPackage table (the catalog rows; a plan's activities ship as plan_<productId>.json): a free run, a PRO ride.
		void WritePlans()
		{
			Directory.CreateDirectory(Path.Combine(Home, "server"));
			File.WriteAllText(Path.Combine(Home, "server", "TrainingPackage.json"), @"[
 {""id"":201,""productId"":201,""activityOrder"":0,""activityName"":""10K runner"",""level"":""Intermediate"",""activityTypeId"":1000,""duration"":7,""isFree"":true,""tags"":""com.daltedor.elberio""},
 {""id"":211,""productId"":211,""activityOrder"":0,""activityName"":""Bike century"",""level"":""Advanced"",""activityTypeId"":1001,""duration"":14,""isFree"":false,""tags"":""com.daltedor.elberio""}]");
		}

		/// <summary>
		/// A schedule row's date column as the page prints it, offset by days from today. Day(2) is
		/// the day after tomorrow.
		/// </summary>
		static string Day(int days) => DateTime.Now.Date.AddDays(days).ToString("MMM | dd ");

		[Fact]
		public void FreePlanLandsInMyPlansWithItsSchedule()
		{
			WritePlans();
			// The free plan's activities ship as a local file. Type ids 50001 and 50002 are
			// ActivityName.Custom and Rest.
			Directory.CreateDirectory(Path.Combine(Home, "local", "plans_elberio"));
			File.WriteAllText(Path.Combine(Home, "local", "plans_elberio", "plan_201.json"), @"[
 {""id"":22,""productId"":201,""activityOrder"":1,""activityName"":""Stretching video"",""activityTypeId"":50001,""duration"":1,""activityUrl"":""https://example.com/stretch""},
 {""id"":23,""productId"":201,""activityOrder"":2,""activityName"":""Day off"",""activityTypeId"":50002,""duration"":1}]");
			Run(OpenPlans);
			string plan = Run("tap 10K runner", "tap Schedule");
			Assert.Contains(Day(0) + "| Stretching video | 1", plan);
			// The rest day is listed by its type name, Rest, not by its activityName.
			Assert.Contains(Day(1) + "| Rest | 2", plan);
			Run("back", "tap First 5K", "tap Schedule");
			Assert.Contains(Day(0) + "| Running | 3.0", Screen);
			Assert.Contains(Day(2) + "| Running | 5.0", Screen);

			Start(Home);
			Run(OpenPlans);
			// Only the two free plans' schedules were opened before the restart, and both are
			// still in MyPlans afterwards.
			Assert.Equal(new[] { 100, 201 }, CommonState.Account.Training.MyPlans.Select(p => p.productId).OrderBy(p => p));
			Assert.Contains(Day(2) + "| Running | 5.0", Run("tap First 5K", "tap Schedule"));
			Assert.Contains("== " + DateTime.Now.Date.ToString("dd MMM yyyy"), Run("tap 3.0"));
		}

		[Fact]
		public void CatalogJoinsTheShippedPlansAndTheTableByActivity()
		{
			WritePlans();
			string plans = Run(OpenPlans).Replace("\r", "");
			// Catalog rows are grouped under their activity. The duration of 7 days shows as 1 Wk,
			// and 14 days as 2 Wk.
			Assert.Contains("-- Running\n- row: [Image] activity_light_e07e.png | First 5K", plans);
			Assert.Contains("| 10K runner | 1 | Wk | | | Intermediate | [Image] play.png | 0 %", plans);
			Assert.Contains("-- Cycling\n- row: [Image] activity_light_e06b.png | Bike century | 2 | Wk | | | Advanced | PRO", plans);
			// Three entries: the two table rows plus the shipped First 5K.
			Assert.Equal(3, CommonState.Account.Training.Catalog.Count);
		}

		[Fact]
		public void ProPlanIsAPreviewAndStartNeedsASeasonPass()
		{
			WritePlans();
			Run(OpenPlans);
			// Without a pass, the PRO plan opens as a preview with no Start button, and buying
			// leads to the Store without adding any plan.
			string pro = Run("tap Bike century");
			Assert.Contains("[Label] Plan preview", pro);
			Assert.DoesNotContain("[Button] Start", pro);
			Assert.Contains("== Store", Run("tap Buy unlimited"));
			Assert.Empty(CommonState.Account.Training.MyPlans);

			// Even the free First 5K needs a season pass to start.
			Assert.Contains("== Store", Run("back", "back", "tap First 5K", "tap Start"));
			Assert.Null(CommonState.Account.Training.CurrentPlan);

			// The purchase is dated a day back, so it is already in force. The next Run visits the
			// Store once more, waits, then leaves it before starting.
			CrossInAppBilling.SetPurchaseForTest(Licensing.ElbeRio1Year, DateTime.UtcNow.AddDays(-1));
			Run("back", "tap Start", "wait 1", "back");
			Assert.True(CommonState.License.IsActiveSeasonPass);
			Assert.Contains("== GPS tracker", Run("tap Start"));
			Assert.Equal(100, CommonState.Account.Training.CurrentPlan.productId);
			Assert.Contains("[Label] First 5K", Screen);
		}
	}
}
