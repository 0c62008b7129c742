/*
 * Checks the photo library feed, sharing, likes, comments and tag search against seeded server
 * tables. WriteServer writes three users, a confirmed two-way friendship between the first two,
 * and one photo each for the second and third user. The feed is expected to show the friend's
 * photo but not the stranger's. Photo writes a small file for the camera command, and each test
 * logs in as the first user before it drives the pages.
 */
using System.IO;
using BelroVik;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ElbeRio.Tests
{
	public class PhotosTests : AppTest
	{
		const string Ann = "Winter:aaaa0000-0000-0000-0000-000000000001", Bob = "Winter:bbbb0000-0000-0000-0000-000000000002", Cy = "Winter:cccc0000-0000-0000-0000-000000000003";
		static readonly string[] LogIn = { "tap Log in", "type E-mail ann@ex.com", "type Password secret1", "tap Log in" };

		// On the server: Ann, her friend Bob and a stranger Cy, each with a photo.
		void WriteServer()
		{
			Directory.CreateDirectory(Path.Combine(Home, "server"));
			Write("Profile", new JArray(User(1, Ann, "Ann Alp", "ann@ex.com"), User(2, Bob, "Bob Berg", "bob@ex.com"), User(3, Cy, "Cy Cole", "cy@ex.com")));
			// There is one row per direction, and both are confirmed; with these rows the friend's
			// photo appears in the feed and the stranger's does not.
			Write("Teams", new JArray(
				new JObject { ["id"] = 1, ["teamName"] = "Friends", ["ownerId"] = Ann, ["userId"] = Bob, ["displayName"] = "Bob Berg", ["isConfirmed"] = true },
				new JObject { ["id"] = 2, ["teamName"] = "Friends", ["ownerId"] = Bob, ["userId"] = Ann, ["displayName"] = "Ann Alp", ["isConfirmed"] = true }));
			Write("DailyPics", new JArray(Pic("p-bob", Bob, "Bob Berg", "Summit #Ski #alps", 8), Pic("p-cy", Cy, "Cy Cole", "Valley #ski", 9)));
		}

		void Write(string table, JArray rows) => File.WriteAllText(Path.Combine(Home, "server", table + ".json"), rows.ToString());

		static JObject User(int id, string userId, string name, string email) => new JObject
		{
			["id"] = id, ["userId"] = userId, ["name"] = name, ["email"] = email, ["userCode2"] = Encryption.Encrypt("secret1"), ["weight"] = 70
		};

		/// <summary>
		/// The hour follows a literal 0, so it must be a single digit to form a valid time; the
		/// stranger's photo (9) is the later of the two.
		/// </summary>
		static JObject Pic(string id, string userId, string name, string text, int hour) => new JObject
		{
			["id"] = id, ["userId"] = userId, ["name"] = name, ["description"] = text, ["fileName"] = id + ".jpg",
			["activityTime"] = "2026-01-05T0" + hour + ":00:00+00:00", ["__createdAt"] = "2026-01-05T0" + hour + ":00:00+00:00"
		};

		// A tiny JPEG for the camera.
		string Photo()
		{
			var file = Path.Combine(Home, "shot.jpg");
			File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 });
			return file;
		}

		[Fact]
		public void SharedPhotoIsInTheFeedThenLikedAndCommented()
		{
			WriteServer();
			Run(LogIn);
			string feed = Run("menu", "tap PHOTO LIBRARY");
			Assert.Contains("| Bob Berg | Summit #Ski #alps |", feed);
			Assert.DoesNotContain("Cy Cole", feed);
			// The photo command hands the file to the camera; TAKE PICTURE then opens the details
			// page, whose editor starts with the app's hashtag.
			Assert.Contains("[Editor] #ElbeRio", Run("photo " + Photo(), "tap Settings", "tap TAKE PICTURE"));
			Run("type text Sunset #ski", "tap Share");
			// The shared image is stored under local/daypics with a name that starts with the
			// leading part of the user id.
			Assert.Single(Directory.GetFiles(Path.Combine(Home, "local", "daypics"), "aaaa0000-*.jpg"));
			feed = Run("menu", "tap PHOTO LIBRARY");
			// The new photo must be the first row, directly above the friend's, with zero comments
			// and zero likes; \r?\n accepts either line ending.
			Assert.Matches(@"- row: \[Image\] [^\n]*aaaa0000-[^\n]*\| Ann Alp \| Sunset #ski \| just now \| &#xf075; \| 0 \| &#xf004; \| 0\r?\n- row: [^\n]*Bob Berg", feed);
			// A double tap adds a like; the heart icon then lists who liked the photo, and the
			// comment icon opens the comments page, and both are counted when the feed is shown
			// again.
			Assert.Contains("| Ann Alp | Sunset #ski | just now | &#xf075; | 0 | &#xf004; | 1", Run("doubletap aaaa0000"));
			Assert.Contains("- row: [Image] avatar_m.png | Ann Alp | just now", Run("tap &#xf004;"));
			string comments = Run("back", "tap &#xf075;", "type commentText Nice one");
			Assert.Contains("- row: [Image] avatar_m.png | Ann Alp | Nice one", comments);
			Assert.Contains("| Sunset #ski | just now | &#xf075; | 1 | &#xf004; | 1", Run("back"));
		}

		[Fact]
		public void ServerCountsTagsLikesAndCommentsFromTheStoredRows()
		{
			WriteServer();
			Run(LogIn);
			string tags = Run("menu", "tap PHOTO LIBRARY", "tap Search");
			// Tags are counted over all stored photos, including the stranger's, and case is
			// ignored: #Ski and #ski make 2 for ski, and alps has 1.
			Assert.Matches(@"- row: # \| ski \| Photo library \| 2\r?\n- row: # \| alps \| Photo library \| 1", tags);
			// Typing #AL still lists alps, so the search ignores the leading hash and the case.
			Assert.Contains("- row: # | alps", Run("type searchTags #AL"));
			string found = Run("tap alps");
			Assert.Contains("[Tabs] *alps* | Search", found);
			Assert.Contains("| Bob Berg | Summit #Ski #alps |", found);
			Assert.DoesNotContain("Cy Cole", found);
			// a like on the photo found by tag is the photo's like; a second double tap takes it back
			Assert.Contains("&#xf004; | 1", Run("doubletap p-bob"));
			Assert.Contains("| Bob Berg | Summit #Ski #alps | ", Run("menu", "tap PHOTO LIBRARY"));
			Assert.Contains("&#xf004; | 1", Screen);
			Assert.Contains("&#xf004; | 0", Run("doubletap p-bob"));
			// Likes add no rows to the comments table; it stays an empty array.
			Assert.Equal("[]", JArray.Parse(File.ReadAllText(Path.Combine(Home, "server", "DailyPicComments.json"))).ToString(Newtonsoft.Json.Formatting.None));
		}

		[Fact]
		public void CommentIsDeletedOnlyAfterConfirmingAndNoPhotoMeansNoShare()
		{
			WriteServer();
			Run(LogIn);
			Run("menu", "tap PHOTO LIBRARY", "tap &#xf075;", "type commentText First!");
			// Deleting a comment asks for confirmation: Cancel keeps it, OK removes it, and the
			// feed's comment count goes back to 0.
			Assert.Contains("[Alert] Delete: Confirm", Run("tap light_delete"));
			Assert.Contains("| Ann Alp | First! |", Run("tap Cancel"));
			Assert.DoesNotContain("First!", Run("tap light_delete", "tap OK"));
			Assert.Contains("&#xf075; | 0 |", Run("back"));
			// the user cancels the camera: no crop, no details page
			string screen = Run("tap Settings", "tap TAKE PICTURE");
			Assert.Contains("== Photo library", screen);
			Assert.DoesNotContain("[Editor]", screen);
		}
	}
}
