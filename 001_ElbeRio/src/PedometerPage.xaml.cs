/*
 * Runs a pedometer screen: progress and goal views bind to shared motion state, and the page binds
 * to the account's step report. A toolbar overflow button opens an action sheet that leads to
 * stats, settings or workout entry, or toggles speech. Tapping a pro report item without an active
 * season pass opens the store. A purchase message makes the step report re-announce its licensed
 * flag.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelroVik;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PedometerPage : ContentPage
	{
		public PedometerPage()
		{
			InitializeComponent();
			progressView.BindingContext = CommonState.Motion;
			goal.BindingContext = CommonState.Motion;
			this.BindingContext = CommonState.Account.StepReport;
			UpdateActivityToolbarItem();

			// Re-raising "IsLicensed" lets bindings refresh after a purchase; this is skipped when
			// no step report exists.
			MessagingCenter.Subscribe<Licensing>(this, "productPurchased", (sender) => {
				if (CommonState.Account.StepReport != null)
					CommonState.Account.StepReport.NotifyModelChanged("IsLicensed");
			});
		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();
		}

		async void goals_Click(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new GoalsPage());
		}

		async void reportView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			ReportingItem item = e.Item as ReportingItem;
			// Taps on free items or on non-report objects do nothing; only pro items without a
			// season pass go to the store.
			if (item != null && !CommonState.License.IsActiveSeasonPass && item.IsPro)
			{
				await Navigation.PushAsync(new StorePage());
			}
		}

		private void UpdateActivityToolbarItem()
		{
			// Clearing first keeps repeated calls from stacking duplicate buttons.
			ToolbarItems.Clear();
			ToolbarItem item = new ToolbarItem(Properties.Resources.Settings, "ic_action_core_overflow.png", async () => 
			{
				// The last option is the opposite of the current speech state, so choosing it
				// flips IsSpeechOn; Cancel matches no branch below.
				string selection = await DisplayActionSheet(Properties.Resources.Menu.ToUpper(), Properties.Resources.Cancel.ToUpper(), null, Properties.Resources.Stats.ToUpper(), Properties.Resources.Settings.ToUpper(), Properties.Resources.EnterWorkout.ToUpper(), (CommonState.Settings.IsSpeechOn?Properties.Resources.Mute.ToUpper():Properties.Resources.Unmute.ToUpper()));
				// Each comparison upper-cases the resource because the sheet shows its options
				// upper-cased.
				if (selection == Properties.Resources.Settings.ToUpper())
				{
					await Navigation.PushAsync(new SettingsPage());
				}
				else if (selection == Properties.Resources.Mute.ToUpper())
				{
					CommonState.Settings.IsSpeechOn = false;
				}
				else if (selection == Properties.Resources.Unmute.ToUpper())
				{
					CommonState.Settings.IsSpeechOn = true;
				}
				else if (selection == Properties.Resources.EnterWorkout.ToUpper())
				{
					// Workout entry needs a finished registration; otherwise the profile page
					// opens instead.
					if (CommonState.Account.IsRegistrationComplete)
					{
						await Navigation.PushAsync(new EditActivityPage());
					} 
					else
					{
						await Navigation.PushAsync(new ProfilePage(false, false));
					}
				}
				else if (selection == Properties.Resources.Stats.ToUpper()) 
				{
					await Navigation.PushAsync(new HistoryPage(CommonState.Account.UserProfile, ReportViewTypes.Last30));
				}
			});
			ToolbarItems.Add(item);
		}
	}
}
