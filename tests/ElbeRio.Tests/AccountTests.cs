/*
 * Drives the app through text commands (Run, Start) and checks the screen text it returns, along
 * with the JSON rows the backend keeps under server/. The tests cover sign-up and its survival
 * across a restart, login and password reset from a second phone that shares the backend, the
 * one-account-per-e-mail rule, and the account page saving the profile and avatar.
 */
using System.IO;
using BelroVik;
using Xunit;

namespace ElbeRio.Tests
{
	public class AccountTests : AppTest
	{
		/// <summary>
		/// Fills every sign-up field and taps DONE. The e-mail is typed in mixed case; the first
		/// test checks that it is stored lower-cased.
		/// </summary>
		static readonly string[] SignUp = { "tap Sign up", "type E-mail Jo@Ex.com", "type First name Jo", "type Last name Doe", "set Weight 80",
			"type height 182", "type password secret1", "type confirmPassword secret1", "pick Country Germany", "toggle Male", "tap DONE" };

		// Another phone: a fresh data folder that shares this one's backend (server/).
		string StartOtherPhone()
		{
			// The backend files are copied, not shared, so whatever the second phone writes
			// afterwards lands only in other/server. ForgotPassword relies on this to read its
			// request there.
			string other = Path.Combine(Home, "other");
			Directory.CreateDirectory(Path.Combine(other, "server"));
			foreach (var file in Directory.GetFiles(Path.Combine(Home, "server")))
				File.Copy(file, Path.Combine(other, "server", Path.GetFileName(file)));
			return Start(other);
		}

		[Fact]
		public void SignUpOpensTheMenuAndIsKeptAfterARestart()
		{
			Assert.Contains("== GPS tracker", Run(SignUp));
			// Carriage returns are removed so the "\n" in the expectation matches whatever
			// Environment.NewLine the screen text uses. The newline also stops the check from
			// matching a longer first name.
			Assert.Contains("[Label] Jo\n", Run("menu").Replace("\r", ""));
			Assert.Contains("\"email\": \"jo@ex.com\"", File.ReadAllText(Path.Combine(Home, "server", "Profile.json")));
			// A restart on the same data folder goes straight to the tracker page, so the
			// signed-up profile is still held.
			Assert.Contains("== GPS tracker", Start(Home));
			Assert.Contains("[Label] Doe", Run("menu"));
		}

		[Fact]
		public void LoginOnAnotherPhone()
		{
			Run(SignUp);
			StartOtherPhone();
			Run("tap Log in", "type E-mail jo@ex.com", "type Password wrong");
			Assert.Contains("[Alert] Log in: Could not log in", Run("tap Log in"));
			// After a failed login, the typed e-mail stays in its field, both after dismissing the
			// alert and after leaving the page and coming back.
			Assert.Contains("[Entry E-mail] jo@ex.com", Run("tap OK"));
			Assert.Contains("[Entry E-mail] jo@ex.com", Run("tap Back", "tap Log in"));
			Assert.Contains("== GPS tracker", Run("type Password secret1", "tap Log in"));
			Assert.Contains("[Label] Jo", Run("menu"));
			Assert.True(CommonState.Account.IsSavedProfileComplete);
		}

		[Fact]
		public void AnEmailIsRegisteredOnce()
		{
			Run(SignUp);
			StartOtherPhone();
			Run(SignUp);
			Assert.Contains("Email already exists", Screen);
			Assert.False(CommonState.Account.IsRegistrationComplete);
		}

		[Fact]
		public void ForgotPassword()
		{
			Run(SignUp);
			StartOtherPhone();
			Run("tap Log in");
			// Three cases in turn: no e-mail typed, an e-mail with no account, and the registered
			// e-mail.
			Assert.Contains("[Alert] Password: Please enter your email address first.", Run("tap Forgot password"));
			Run("tap OK", "type E-mail nobody@ex.com", "tap Forgot password");
			Assert.Contains("[Alert] Password: The password request failed.", Run("tap OK"));
			Run("tap OK", "type E-mail jo@ex.com", "tap Forgot password", "tap OK");
			Assert.Contains("[Alert] Password: A password reset was sent", Screen);
			Assert.Contains("\"email\": \"jo@ex.com\"", File.ReadAllText(Path.Combine(Home, "other", "server", "UserRequest.json")));
		}

		[Fact]
		public void AccountPageSavesTheProfileAndThePickedAvatar()
		{
			Run(SignUp);
			Run("menu", "tap Jo", "type First name Joanna");
			// Tapping the current avatar lists the choices as rows; tapping one picks it for the
			// page.
			Assert.Contains("- row: [Image] avatar_f_b.png", Run("tap avatar_f.png"));
			Assert.Contains("[Image] avatar_f_b.png", Run("tap avatar_f_b"));
			Run("type password secret2", "type confirmPassword secret2", "tap DONE");
			string menu = Run("menu");
			Assert.Contains("[Image] avatar_f_b.png", menu);
			Assert.Contains("[Label] Joanna", menu);
			string row = File.ReadAllText(Path.Combine(Home, "server", "Profile.json"));
			Assert.Contains("\"imageUrl\": \"/Assets/avatars/avatar_f_b.png\"", row);
			// The new password is stored as Encryption.Encrypt's output, so the expected value is
			// computed the same way rather than written out.
			Assert.Contains("\"userCode2\": \"" + Encryption.Encrypt("secret2") + "\"", row);
		}
	}
}
