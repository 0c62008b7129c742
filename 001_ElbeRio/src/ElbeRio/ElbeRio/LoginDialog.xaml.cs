/*
 * Runs the sign-in flow as a carousel of pages: a selector, an email login page, and Facebook and
 * registration pages that are created once and added only when needed. The button handlers switch
 * CurrentPage between these pages. Messages subscribed in the constructor remove a finished page
 * and pass control to the login manager's ShowMainPage. Email login, password reset and skip each
 * end in either an alert or ShowMainPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginDialog : CarouselPage
	{
		
		ILoginManager _loginManager;

		OAuthLoginPage _facebookPage;
		ProfilePage _registerPage;

		public LoginDialog(ILoginManager loginManager)
		{
			InitializeComponent();

			_loginManager = loginManager;

			// When an OAuthLoginPage sends "authDone", the Facebook page is taken out of the
			// carousel before the main page is shown.
			MessagingCenter.Subscribe<OAuthLoginPage>(this, "authDone", (sender) => {
				// Remove the facebook page once we've done
				if (_facebookPage != null)
				{
					this.Children.Remove(_facebookPage);
				}

				_loginManager.ShowMainPage();
			});

			MessagingCenter.Subscribe<ProfilePage>(this, "profileDone", (sender) =>
			{
				// Remove the register page once done
				if (_registerPage != null)
				{
					// Remove the page
					this.Children.Remove(_registerPage);

					// If the selector is already current, clearing CurrentPage first makes the
					// assignment below a real change of value.
					if (this.CurrentPage == loginSelectorPage)
					{
						this.CurrentPage = null;
					}

					// Show the login selector page
					this.CurrentPage = loginSelectorPage;
					// Only an account with completed registration goes straight on to the main
					// page; otherwise the selector stays in view.
					if (BelroVik.CommonState.Account.IsRegistrationComplete)
					{
						_loginManager.ShowMainPage();
					}
				}
			});
		}

		void Login_Clicked (object sender, EventArgs e)
		{
			this.CurrentPage = loginPage;
		}

		void Back_Clicked (object sender, EventArgs e)
		{
			// Try to load the default page
			if (this.CurrentPage == loginSelectorPage)
			{
				this.CurrentPage = null;
			}

			this.CurrentPage = loginSelectorPage;
		}

		void Register_Clicked (object sender, EventArgs e)
		{
			this.ShowRegisterPage();
		}

		void ShowRegisterPage()
		{
			// The page is reused across visits, and the Contains check re-adds it after
			// "profileDone" has removed it without adding it twice.
			if (_registerPage == null)
			{
				_registerPage = new ProfilePage(true, false);
			}
			
			// If we haven't added the register page as a child
			// then add it first
			if (!this.Children.Contains(_registerPage))
			{
				this.Children.Add(_registerPage);
			}

			// Swap to the register page
			this.CurrentPage = _registerPage;
		}

		void Facebook_Clicked (object sender, EventArgs e)
		{
			// Same lazy create-and-attach pattern as the register page, so one Facebook page
			// instance is reused.
			if (_facebookPage == null)
			{
				_facebookPage = new OAuthLoginPage(SocialServiceType.Facebook);
			}

			if (!this.Children.Contains(_facebookPage))
			{
				this.Children.Add(_facebookPage);
			}

			this.CurrentPage = _facebookPage;            
		}

		async void ForgotPassword_Clicked(object sender, EventArgs e)
		{
			// With no email entered, the user is prompted for one and no reset request is sent.
			if (string.IsNullOrEmpty(email.Text))
			{
				await DisplayAlert(Properties.Resources.Password, Properties.Resources.PasswordChangeEmail, Properties.Resources.OK);
                email.Text = "";
                return;
			}
            
			var action = await DisplayAlert(Properties.Resources.Password, Properties.Resources.MsgPasswordReset, Properties.Resources.OK, Properties.Resources.Cancel);
			if (action)
			{
				var email_to_reset = email.Text.Trim();
				var res = await BelroVik.CommonState.Account.ResetPasswordAsync(email_to_reset);
				// A non-null result counts as failure; null is success and leads to the main page.
				if(res != null)
				{
					await DisplayAlert(Properties.Resources.Password, Properties.Resources.PasswordRequestFailed, Properties.Resources.OK);
                    email.Text = "";
				}
				else
                {

                    await DisplayAlert(Properties.Resources.Password, Properties.Resources.PasswordRequestSuccess, Properties.Resources.OK);

					_loginManager.ShowMainPage();
				}                
			}
		}

		async void Skip_Clicked(object sender, EventArgs e)
		{
			// Accepting opens registration; cancelling continues to the main page without an
			// account.
			var action = await DisplayAlert(Properties.Resources.Account, Properties.Resources.AccountRegisterInfo, Properties.Resources.SignUp, Properties.Resources.Cancel);
			if (action)
			{
				this.ShowRegisterPage();
			}
			else
			{
				_loginManager.ShowMainPage();
			}
		}

		async void EmailLogin_Clicked (object sender, EventArgs e)
		{
			// Controls are disabled while the login request runs; the panel is re-enabled only on
			// failure.
			progress.IsRunning = true;
			panelLogin.IsEnabled = false;
			emailLoginButton.IsEnabled = false;

			var hash = BelroVik.Encryption.Encrypt(password.Text);
			
			string err = await BelroVik.CommonState.Account.LoginWinterAsync(email.Text, password.Text, hash);

			emailLoginButton.IsEnabled = true;
			progress.IsRunning = false;

			// A null or empty result means success; any other text is put into the retry alert.
			if (string.IsNullOrEmpty(err))
			{
				_loginManager.ShowMainPage();
			}
			else
			{
				await DisplayAlert(Properties.Resources.MsgLoginTitle, String.Format(Properties.Resources.MsgLoginAgain, err), Properties.Resources.OK);	
				panelLogin.IsEnabled = true;
			}
				
		}
	}
}
