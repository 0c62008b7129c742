/*
 * Shows SensorKit's user list, set anew on each appearance. A tapped user opens
 * TeamUserSensorsPage when a season pass is active, and the store page otherwise.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SensorKitSDK;
using BelroVik;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TeamPage : ContentPage
	{
		public TeamPage()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// the team's athletes as SensorKit reports them
			teamView.ItemsSource = SensorKit.Instance.Users;
		}

		async void teamView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var user = e.Item as UserData;
			// Taps on anything but a UserData are ignored.
			if (user == null)
				return;

			if (!CommonState.License.IsActiveSeasonPass)
			{
				await Navigation.PushAsync(new StorePage());
				return;
			}

			await Navigation.PushAsync(new TeamUserSensorsPage(user));
		}
	}
}
