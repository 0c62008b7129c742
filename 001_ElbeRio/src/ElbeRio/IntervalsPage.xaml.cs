using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelroVik;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class IntervalsPage : ContentPage
	{
		public IntervalsPage()
		{
			InitializeComponent();
			this.BindingContext = CommonState.Account.Training;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// the cached intervals, else those of the cloud
			var intervals = CommonState.Account.Training.Intervals;
			if (!intervals.IsLoaded)
			{
				await intervals.Load();
				if (!intervals.IsLoaded)
				{
					await intervals.LoadFromCloudAsync();
				}
			}
		}

		async void intervalsView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var interval = e.Item as Interval;
			if (interval == null)
				return;

			if (!interval.IsLicensed)
			{
				await Navigation.PushAsync(new StorePage());
				return;
			}

			if (CommonState.IsTrackingOn)
			{
				if (!await DisplayAlert(Properties.Resources.Warning, Properties.Resources.WorkoutInProgressStop, Properties.Resources.OK, Properties.Resources.Cancel))
					return;

				await CommonState.LocationData.SetTrackingStartedAsync(false, false);
			}

			CommonState.LocationData.CurrentActivity = interval.activityType;
			CommonState.Account.Training.CurrentInterval = interval;
			MessagingCenter.Send<Page, object[]>(this, "startTracking", new object[] { interval });
		}
	}
}
