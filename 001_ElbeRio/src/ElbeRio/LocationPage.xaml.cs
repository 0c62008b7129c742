/*
 * The workout tracking screen. Report tiles are bound to a ReportingModel, the start and stop
 * buttons to the shared location data, and a map shows live-tracking points. When the page is
 * built with any argument, its first appearance starts tracking unless tracking already runs, and
 * starting waits for the location permission request and a countdown. Each appearance refreshes
 * the activity button, the report and the target label.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Permissions.Abstractions;
using BelroVik;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LocationPage : ContentPage
	{
		ReportingModel _report = new ReportingModel();
		/// <summary>
		/// The activity the toolbar button currently shows; null until an appearance finds a
		/// current activity.
		/// </summary>
		ActivityType _currentActivity = null;
		/// <summary>
		/// Set only by the constructor and cleared on first use, so coming back to the page does
		/// not start tracking again.
		/// </summary>
		bool _isStartRequested;

		// args of "startTracking": a TrainingPackage, a Route, an Interval or true; the sender has set the plan, route or interval
		public LocationPage(params object[] args)
		{
			InitializeComponent();
			_report.Init();
			this.BindingContext = _report;
			startButton.BindingContext = CommonState.LocationData;
			stopButton.BindingContext = CommonState.LocationData;
			map.IsLiveUpdates = true;
			map.SetTracking(CommonState.Account.LiveTracking.Items);
			// Only the count matters here: any argument asks for a start, and the values are not
			// read.
			_isStartRequested = args != null && args.Length > 0;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			UpdateActivityToolbarItem();
			_report.UpdateFilteredItems();
			// Makes the spotlight tile re-read its value and unit even though the tile object
			// itself is unchanged.
			_report.Spotlight?.NotifyPropertyChanged("DisplayValue", "DisplayUnit");
			UpdateTarget();

			if (_isStartRequested)
			{
				_isStartRequested = false;
				// The start is skipped when tracking is already running.
				if (!CommonState.LocationData.IsTrackingStarted)
				{
					await StartTrackingAsync();
				}
			}
		}

		async void start_Click(object sender, EventArgs e)
		{
			await StartTrackingAsync();
		}

		async void stop_Click(object sender, EventArgs e)
		{
			await CommonState.LocationData.SetTrackingStartedAsync(false);
			UpdateTarget();
		}

		async System.Threading.Tasks.Task StartTrackingAsync()
		{
			await ((App)Application.Current).CheckRequestPermission(Permission.Location);
			// the countdown of the settings, on the start button
			for (int i = (int)CommonState.Settings.Countdown; i > 0; i--)
			{
				// A countdown of 3 shows 3, 2 and 1, one second apart, and then the start label
				// again. A value of 0 or less goes straight to the start.
				startButton.Text = i.ToString();
				await System.Threading.Tasks.Task.Delay(1000);
			}
			startButton.Text = ElbeRio.Properties.Resources.Start;
			await CommonState.LocationData.SetTrackingStartedAsync(true);
		}

		async void reportView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			ReportingItem item = e.Item as ReportingItem;
			// Pro tiles open the store unless a season pass is active; other taps do nothing.
			if (item != null && !CommonState.License.IsActiveSeasonPass && item.IsPro)
			{
				await Navigation.PushAsync(new StorePage());
			}
		}

		// The interval, plan or route that this workout follows
		void UpdateTarget()
		{
			var training = CommonState.Account.Training;
			string target = null;
			// Priority is the interval, then the plan, then the selected route. The interval's
			// name goes through the same translation the interval list uses. Routes is
			// null-checked because AccountModel creates it only in LoadUserModels.
			if (training.CurrentInterval != null)
				target = (string)new IntervalNameTranslatedConverter().Convert(training.CurrentInterval.name, typeof(string), null, null);
			else if (training.CurrentPlan != null)
				target = training.CurrentPlan.activityName;
			else if (CommonState.Account.Routes != null && CommonState.Account.Routes.selectedRoute != null)
				target = CommonState.Account.Routes.selectedRoute.displayName;

			targetLabel.Text = target;
			// The label is hidden when there is no target or its name is empty.
			targetLabel.IsVisible = !string.IsNullOrEmpty(target);
		}

		void UpdateActivityToolbarItem()
		{
			// The button is rebuilt only when the activity differs from the one shown, so
			// appearing again with the same activity keeps the existing button.
			if (CommonState.LocationData.CurrentActivity != null
				&& CommonState.LocationData.CurrentActivity != _currentActivity)
			{
				_currentActivity = CommonState.LocationData.CurrentActivity;

				// Cleared first, so the page never shows two activity buttons.
				this.ToolbarItems.Clear();
				this.ToolbarItems.Add(new ToolbarItem(_currentActivity.activityNameTranslated, _currentActivity.image, async () =>
				{
					// Opens the selector for the tracked activity. If the user changes
					// CurrentActivity there, the button follows at the next OnAppearing.
					await Navigation.PushAsync(new ActivitySelectorPage(isInputActivity: false));
				}, ToolbarItemOrder.Default, 0));
			}
		}
	}
}
