/*
 * Shows the training plans of the current account and opens a plan's workouts when one is tapped.
 * The page binds to the account's training data and keeps one toolbar item for the current
 * activity, which opens the activity selector. On each appearance it refreshes that item and loads
 * the catalog if it has none. A purchase message re-raises the packages binding.
 */
using Xamarin.Forms;
using BelroVik;
using PCLStorage;

namespace ElbeRio
{
	public partial class PlansPage : ContentPage
	{
		ToolbarItem _activityToolbarItem;
		/// <summary>
		/// Null until the first non-null current activity is seen, so the first update always
		/// builds the toolbar item.
		/// </summary>
		ActivityType _currentActivity = null;
		int pageSize = 2;

		public PlansPage()
		{
			InitializeComponent();
			this.BindingContext = CommonState.Account.Training;
			
			UpdateActivityToolbarItem();
            
			Xamarin.Forms.MessagingCenter.Subscribe<Licensing>(this, "productPurchased", (sender) =>
			{
				// Without training data the purchase message is ignored.
				if (CommonState.Account.Training != null)
				{
					// Refresh binding to Free/Pro display field
					CommonState.Account.Training.NotifyPropertyChanged("PackagesByActivity");
				}
			});
		}

		void plansView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			TrainingPackage plan = e.Item as TrainingPackage;
			if (plan != null)
			{
				// Show workouts for this plan
				Navigation.PushAsync(new TrainingPlanDetailsPage(plan) { Title = plan.activityName});
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Update activity toolbar item in case it's changed
			UpdateActivityToolbarItem();

			if (CommonState.Account.Training != null)
			{
				// Loads only when the catalog is null or empty, so returning to the page does not
				// reload it.
				if (CommonState.Account.Training.Catalog == null || CommonState.Account.Training.Catalog.Count == 0)
				{
					CommonState.Account.Training.Load();
				}
			}
		}

		void UpdateActivityToolbarItem()
		{

			// Rebuilds only when the activity changes, so repeated OnAppearing calls keep the
			// existing item.
			if (CommonState.LocationData.CurrentActivity != null
				&& CommonState.LocationData.CurrentActivity != _currentActivity)
			{
				_currentActivity = CommonState.LocationData.CurrentActivity;

				string activityName = _currentActivity.activityName;
				string activityImage = _currentActivity.image;
				// If the resource lookup throws, the activity's own name stays.
				try { activityName = Properties.Resources.ResourceManager.GetString($"Activity{_currentActivity.activityTypeId}", Properties.Resources.Culture); } catch { }

				// Clearing first leaves the activity item as the page's only toolbar item.
				this.ToolbarItems.Clear();
				// Add activity
				_activityToolbarItem = new ToolbarItem(activityName, activityImage, async () =>
				{
					await Navigation.PushAsync(new ActivitySelectorPage(isInputActivity: false));
				}, ToolbarItemOrder.Default, 0);
				this.ToolbarItems.Add(_activityToolbarItem);
			}

		}
	}
}
