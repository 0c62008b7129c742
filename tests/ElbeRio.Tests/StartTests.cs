/*
 * Smoke test: after the guest login, every menu entry must be listed and must open without a line
 * that starts with "!".
 */
using Xunit;

namespace ElbeRio.Tests
{
	public class StartTests : AppTest
	{
		[Fact]
		public void LoginThenMenuOpensEveryPage()
		{
			Assert.Contains("[Button] Log in later", Screen);
			Assert.Contains("== GPS tracker", Run("tap Log in later", "tap Cancel"));
			string menu = Run("menu");
			string[] entries = { "GPS TRACKER", "TRAILS", "LEADERS", "PHOTO LIBRARY", "INTERVALS", "PLANS", "FRIENDS", "STEP COUNTER", "WEIGHT", "SENSORS", "GOALS", "SEASON", "TEAM", "SETTINGS", "HELP" };
			foreach (var entry in entries)
				Assert.Contains("| " + entry, menu);
			foreach (var entry in entries)
			{
				string screen = Run("menu", "tap " + entry);
				// Prefixing "\n" makes the check catch a "!" on the first line as well.
				Assert.DoesNotContain("\n!", "\n" + screen);
				// TEAM and SETTINGS are left with back before the next entry is opened from the
				// menu.
				if (entry == "HELP")
					Assert.Contains("OPEN: https://", screen);
				else if (entry == "TEAM" || entry == "SETTINGS")
					Run("back");
			}
		}
	}
}
