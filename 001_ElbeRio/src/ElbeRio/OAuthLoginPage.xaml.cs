/*
 * Modal sign-in page for one social service. Login gives the profile a fresh random token for that
 * service, saves and pushes the profile, sends "authDone" and closes. Cancel just closes.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelroVik;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OAuthLoginPage : ContentPage
	{
		public SocialServiceType serviceType { get; set; }

		public OAuthLoginPage(SocialServiceType type)
		{
			InitializeComponent();

			serviceType = type;
			Title = type.ToString();
			serviceLabel.Text = type.ToString();
		}

		// Stands in for the service's own sign-in: the account gets an access token for the service
		async void Login_Clicked(object sender, EventArgs e)
		{
			// The "N" format gives 32 hex digits without dashes.
			var token = Guid.NewGuid().ToString("N");
			// LiveConnect matches no case and gets no token, but saving, the message and closing
			// still run.
			switch (serviceType)
			{
				case SocialServiceType.Facebook:
					CommonState.Account.UserProfile.fbToken = token;
					break;
				case SocialServiceType.Twitter:
					CommonState.Account.UserProfile.twitterToken = token;
					break;
			}
			// Writes the profile to the settings and raises the registration flags' change events
			// before the backend update.
			CommonState.Account.OnAccountLoaded();
			await CommonState.Account.UpdateCurrentProfileAsync();

			MessagingCenter.Send(this, "authDone");
			await CloseAsync();
		}

		async void Cancel_Clicked(object sender, EventArgs e)
		{
			await CloseAsync();
		}

		async System.Threading.Tasks.Task CloseAsync()
		{
			// Pops only while this page is on the modal stack, so a second close, or a page that
			// was pushed normally, does nothing.
			if (Navigation.ModalStack.Contains(this))
			{
				await Navigation.PopModalAsync();
			}
		}
	}
}
