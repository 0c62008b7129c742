using System.Globalization;
using BelroVik;
using Xunit;

namespace ElbeRio.Tests
{
	public class StepsTests : AppTest
	{
		static readonly string[] SignUp = { "tap Sign up", "type E-mail sam@ex.com", "type First name Sam", "type Last name Step", "set Weight 70",
			"type password secret1", "type confirmPassword secret1", "pick Country Germany", "tap DONE" };

		[Fact]
		public void StepsFedAddUpToTodaysTotal()
		{
			Run(SignUp);
			Run("menu", "tap STEP COUNTER");
			// The phone's counter is one for the whole test run: today's count goes on from what it was.
			double steps = Phone.StepCounter.LastReading.WalkingStepCount + 2000;
			// These two feeds add 1,200 + 800 = 2,000 to the earlier reading.
			Run("steps 1200");
			string screen = Run("steps 800");
			// "#,#" groups thousands with the invariant culture, e.g. 12345 shows as 12,345.
			Assert.Contains("| STEPS | " + steps.ToString("#,#", CultureInfo.InvariantCulture), screen);
			// StrideWalking is taken as metres: 2,000 steps at 0.7 gives 1.40 km.
			double km = steps * CommonState.Account.UserProfile.StrideWalking / 1000;
			Assert.Contains("| DISTANCE | " + km.ToString("F2", CultureInfo.InvariantCulture) + " | km", screen);
			Assert.DoesNotContain("| CALORIES | 0.0 |", screen);
		}

		// The step goal set on GoalsPage is the page's goal once the counter is polled again; Mute and PRO rows.
		[Fact]
		public void GoalChangeMuteAndProRows()
		{
			Run("tap Log in later", "tap Cancel", "menu", "tap STEP COUNTER", "steps 100");
			// The wait lets the counter be polled again, which is when the new goal shows.
			Run("tap Set goals", "set Steps 90000", "back", "wait 6");
			Assert.Contains("[Label] 90,000", Screen);
			Assert.True(CommonState.Settings.IsSpeechOn);
			Run("tap Settings", "tap MUTE");
			Assert.False(CommonState.Settings.IsSpeechOn);
			Assert.Contains("[UNMUTE]", Run("tap Settings"));
			Run("tap CANCEL");
			// Without a license, the PACE row opens the store.
			Assert.Contains("== Store", Run("tap PACE"));
		}
	}
}
