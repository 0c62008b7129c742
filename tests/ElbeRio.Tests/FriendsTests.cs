/*
 * Checks friend invitations, acceptance, rejection and removal between two phones that share one
 * backend. WriteServer seeds two registered users and laps for the second one. BobHome gives the
 * second phone its own data folder, whose server directory is a symbolic link to Home's.
 * BobInvitesAnn sends an invitation from that phone, then starts again on Home, logs in as the
 * first user and leaves the Requests tab on screen. The assertions read the screens and the Teams
 * table that both phones write to.
 */
using System.IO;
using BelroVik;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ElbeRio.Tests
{
	public class FriendsTests : AppTest
	{
		const string Ann = "Winter:aaaa0000-0000-0000-0000-000000000001", Bob = "Winter:bbbb0000-0000-0000-0000-000000000002";

		static string[] LogIn(string email) => new[] { "tap Log in", "type E-mail " + email, "type Password secret1", "tap Log in" };

		// Ann's phone is Home; Bob's phone has its own data folder on the same backend.
		string BobHome
		{
			get
			{
				// The folder is created on first access only. Unlike the copy in AccountTests, the
				// symbolic link makes both phones read and write the same server tables, so an
				// invitation sent on one phone is seen on the other.
				var home = Path.Combine(Home, "bob");
				if (!Directory.Exists(home))
				{
					Directory.CreateDirectory(home);
					Directory.CreateSymbolicLink(Path.Combine(home, "server"), Path.Combine(Home, "server"));
				}
				return home;
			}
		}

		void WriteServer()
		{
			Directory.CreateDirectory(Path.Combine(Home, "server"));
			// Both users get the same encrypted password, so LogIn works with either e-mail.
			Write("Profile", new JArray(User(1, Ann, "Ann Alp", "ann@ex.com"), User(2, Bob, "Bob Berg", "bob@ex.com")));
			Write("Lap", new JArray(Lap(1, Bob, "2026-01-05", 8000, 100), Lap(2, Bob, "2026-01-05", 4000, 50), Lap(3, Bob, "2026-01-07", 3000, 20)));
		}

		void Write(string table, JArray rows) => File.WriteAllText(Path.Combine(Home, "server", table + ".json"), rows.ToString());

		static JObject User(int id, string userId, string name, string email) => new JObject
		{
			["id"] = id, ["userId"] = userId, ["name"] = name, ["email"] = email, ["userCode2"] = Encryption.Encrypt("secret1"), ["weight"] = 70
		};

		static JObject Lap(int id, string userId, string day, double distance, double vertical) => new JObject
		{
			["id"] = id, ["userId"] = userId, ["activityType"] = 1000, ["distance"] = distance, ["vertical"] = vertical, ["activityTime"] = day + "T10:00:00+00:00"
		};

		// Bob finds Ann by name and invites her; Ann opens her requests.
		string BobInvitesAnn()
		{
			WriteServer();
			// WriteServer has already run, so the seeded tables are visible through the link when
			// this phone starts.
			Start(BobHome);
			Run(LogIn("bob@ex.com"));
			Run("menu", "tap FRIENDS", "tap Search", "type searchBar ann");
			Assert.Contains("[Alert] Friends: Invite Ann Alp", Run("tap Ann Alp"));
			Assert.Contains("[Alert] Invite: Your invitation was sent.", Run("tap OK"));
			Start(Home);
			Run(LogIn("ann@ex.com"));
			return Run("menu", "tap FRIENDS", "tap Requests");
		}

		[Fact]
		public void InviteAcceptAndBothListEachOther()
		{
			Assert.Contains("Bob Berg", BobInvitesAnn());
			Assert.Contains("[Alert] Friends: Congratulations, you are now connected with Bob Berg.", Run("tap Bob Berg", "tap Confirm"));
			Assert.Contains("Bob Berg", Run("tap OK", "tap Friends"));
			Start(BobHome);
			Assert.Contains("Ann Alp", Run("menu", "tap FRIENDS"));
		}

		[Fact]
		public void FriendsProfileShowsFiguresFromTheLapsAndDeleteRemovesBothSides()
		{
			BobInvitesAnn();
			Run("tap Bob Berg", "tap Confirm", "tap OK", "tap Friends");
			string profile = Run("tap Bob Berg");
			// From the seeded laps: two distinct days; 8000 + 4000 + 3000 = 15000 m, shown as
			// 15.00 km; 100 + 50 + 20 = 170 m of elevation gain.
			Assert.Contains("| DAYS | 2", profile);
			Assert.Contains("| DISTANCE | 15.00 | km", profile);
			Assert.Contains("| ELEVATION GAIN | 170.0 | m", profile);
			Assert.Contains("Jan 5 |", Run("tap Stats"));
			Run("tap Settings", "tap DELETE");
			Assert.Contains("Bob Berg was removed from your friends.", Run("tap Delete"));
			// After the delete the Teams table is an empty array, so the friendship rows for both
			// directions are gone.
			Assert.Equal("[]", File.ReadAllText(Path.Combine(Home, "server", "Teams.json")).Trim());
		}

		[Fact]
		public void RejectedRequestIsGoneOnBothSides()
		{
			BobInvitesAnn();
			Assert.Contains("[Alert] Friend request", Run("tap Bob Berg", "tap Reject"));
			Assert.DoesNotContain("Bob Berg", Run("tap OK"));
			Assert.Equal("[]", File.ReadAllText(Path.Combine(Home, "server", "Teams.json")).Trim());
		}

		[Fact]
		public void UnregisteredUserIsSentToTheAccountPage()
		{
			WriteServer();
			Run("tap Log in later", "tap Cancel", "menu", "tap FRIENDS", "tap New users");
			// The user never logs in, so tapping a new user raises a registration alert instead of
			// an invite, and OK leads to the account page.
			Assert.Contains("[Alert] Registration", Run("tap Bob Berg"));
			Assert.Contains("== Account", Run("tap OK"));
		}
	}
}
