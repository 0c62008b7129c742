/*
 * Exercises the settings page: values kept over a restart, the unit switch as seen in Season,
 * store purchases and the social sign-in switches. OpenSettings enters as a guest by default. The
 * purchase tests follow the license through CommonState.License and the PRO marks in the menu, and
 * one subscribes to the Licensing messages to see which result the store reports.
 */
using System;
using System.Collections.Generic;
using BelroVik;
using Plugin.InAppBilling;
using Xamarin.Forms;
using Xunit;

namespace ElbeRio.Tests
{
	public class SettingsTests : AppTest
	{
		/// <summary>
		/// When guest is true the login prompt is dismissed first; otherwise only the menu steps
		/// run.
		/// </summary>
		string OpenSettings(bool guest = true)
		{
			if (guest)
				Run("tap Log in later", "tap Cancel");
			return Run("menu", "tap SETTINGS");
		}

		[Fact]
		public void SettingsAreKeptAfterARestartAndUnitsShowInSeasonStats()
		{
			OpenSettings();
			Run("pick Units Imperial", "set Countdown 5", "pick Voice cues By time", "type Time 0:2:30", "toggle Auto post updates");
			Assert.Contains("[Label] mi", Run("menu", "tap SEASON"));
			Start(Home);
			string screen = OpenSettings();
			// The time typed as 0:2:30 reads back normalised to 00:02:30.
			foreach (var line in new[] { "[Picker Units] Imperial", "[Stepper Countdown] 5", "[Picker Voice cues] By time", "[Entry Time] 00:02:30", "[Switch Auto post updates] on" })
				Assert.Contains(line, screen);
			Run("pick Units Metric");
			Assert.Contains("[Label] km", Run("menu", "tap SEASON"));
		}

		[Fact]
		public void UnpaidPurchaseIsRefused()
		{
			var messages = new List<string>();
			var listener = new object();
			// The listener is held with GC.KeepAlive at the end so both subscriptions stay in
			// place for the whole test.
			MessagingCenter.Subscribe<Licensing>(listener, "purchaseCancelled", sender => messages.Add("purchaseCancelled"));
			MessagingCenter.Subscribe<Licensing>(listener, "productPurchased", sender => messages.Add("productPurchased"));
			OpenSettings();
			string store = Run("tap Wheel diameter");
			Assert.Contains("== Store", store);
			// No purchase was set through the billing hook, so Buy monthly ends cancelled. No busy
			// mark is left, the buttons come back, only purchaseCancelled arrives, there is no
			// pass, and TRAILS stays PRO.
			string screen = Run("tap Buy monthly");
			Assert.DoesNotContain("[Busy]", screen);
			Assert.Contains("[Button] Buy yearly", screen);
			Assert.Equal(new[] { "purchaseCancelled" }, messages);
			Assert.False(CommonState.License.IsActiveSeasonPass);
			Assert.Contains("| TRAILS | PRO", Run("back", "menu"));
			GC.KeepAlive(listener);
		}

		[Fact]
		public void PurchaseSetInTheStoreReachesTheMenu()
		{
			Run("tap Log in later", "tap Cancel");
			Assert.Contains("| TRAILS | PRO", Run("menu"));
			// The purchase is set between showing the menu and tapping Settings. Opening Settings
			// is enough for the pass to be active, the PRO marks to go and the wheel stepper to
			// show 700.
			CrossInAppBilling.SetPurchaseForTest(Licensing.ElbeRio1Year, DateTime.UtcNow.AddDays(-1));
			string settings = Run("tap SETTINGS");
			Assert.True(CommonState.License.IsActiveSeasonPass);
			Assert.DoesNotContain("PRO", settings);
			Assert.Contains("[Stepper Wheel diameter] 700", settings);
			string menu = Run("menu");
			Assert.Contains("| TRAILS\n", menu.Replace("\r", ""));
			Assert.DoesNotContain("PRO", menu);
			Assert.Contains("[Alert] License: You now have access", Run("tap Premium features"));
		}

		[Fact]
		public void SocialSwitchesSignInFirst()
		{
			OpenSettings();
			// Turning Facebook on first opens its sign-in; after Log in the flag is still off, and
			// only a second toggle on a fresh settings page turns it on.
			Assert.Contains("== Facebook", Run("toggle Facebook"));
			Run("tap Log in");
			Assert.False(CommonState.Settings.IsFacebookOn);
			Assert.Contains("[Switch Facebook] on", Run("menu", "tap SETTINGS", "toggle Facebook"));
			Assert.True(CommonState.Settings.IsFacebookOn);
			Assert.Contains("== Twitter", Run("toggle Twitter"));
			// Cancelling the Twitter sign-in leaves sharing off and no Twitter account registered.
			Run("tap Cancel");
			Assert.False(CommonState.Settings.IsShareTwitter);
			Assert.False(CommonState.Account.IsTwitterRegistered);
		}
	}
}
