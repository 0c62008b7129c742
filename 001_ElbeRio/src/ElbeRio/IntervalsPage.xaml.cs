/*
 * Lists interval workouts grouped by activity and lets the user build a new one. The activity
 * picker is filled in the order of IntervalActivitiesTypes, so a picker index maps straight back
 * to an id in that list. OnAppearing makes sure the interval models are loaded before UpdateList
 * builds the groups. NewInterval opens the edit panel on a draft; the segment buttons change the
 * draft and save_Clicked stores it. Tapping an interval hands it to tracking through
 * MessagingCenter.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelroVik;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class IntervalsPage : ContentPage
	{
		/// <summary>
		/// The draft being edited. It is null until NewInterval runs and again after a save, and
		/// each edit handler checks for that first.
		/// </summary>
		Interval _newInterval;

		public IntervalsPage()
		{
			InitializeComponent();

			foreach (var activityTypeId in ActivityTypeModel.IntervalActivitiesTypes)
				activityPicker.Items.Add(CommonState.Activity.GetActivityNameById(activityTypeId));
			// Picker positions follow the enum's declared order (0 Low, 1 Medium, 2 High);
			// addSegment_Clicked casts the index straight back.
			foreach (var paceType in Enum.GetNames(typeof(PaceTypes)))
				pacePicker.Items.Add(paceType);

			ToolbarItems.Add(new ToolbarItem(Properties.Resources.NewInterval, null, NewInterval));
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			// the user's own intervals come with the training's load; the catalog from the cache, else from the cloud
			var training = CommonState.Account.Training;
			if (training.MyIntervals == null)
			{
				await training.Load();
			}
			if (!training.Intervals.IsLoaded)
			{
				await training.Intervals.Load();
				if (!training.Intervals.IsLoaded)
				{
					await training.Intervals.LoadFromCloudAsync();
				}
			}
			UpdateList();
		}

		// The catalog's, the plans' and the user's own intervals, grouped by activity
		void UpdateList()
		{
			var training = CommonState.Account.Training;
			// Missing models are skipped, and groups from the three sources with equal
			// ActivityKeys merge into one. Groups are ordered by their activity's place in
			// IntervalActivitiesTypes; an activity not in that list gets -1 and comes first.
			intervalsView.ItemsSource = new[] { training.Intervals, training.PlanIntervals, training.MyIntervals }
				.Where(m => m != null)
				.SelectMany(m => m.IntervalsByActivity)
				.GroupBy(g => g.Key)
				.OrderBy(g => ActivityTypeModel.IntervalActivitiesTypes.IndexOf(g.Key.activityTypeId))
				.Select(g => new KeyedList<ActivityKey, Interval>(g.Key, g.SelectMany(i => i)))
				.ToList();
		}

		void NewInterval()
		{
			// A new GUID is the id, the current user is the owner, and the first interval activity
			// is the start, matching the picker index 0 set just below.
			_newInterval = new Interval
			{
				intervalId = Guid.NewGuid().ToString(),
				userId = CommonState.Account.UserProfile.userId,
				activityTypeId = ActivityTypeModel.IntervalActivitiesTypes[0]
			};
			activityPicker.SelectedIndex = 0;
			editPanel.BindingContext = _newInterval;
			editPanel.IsVisible = true;
		}

		void activityPicker_SelectedIndexChanged(object sender, EventArgs e)
		{
			// An index of -1 means nothing is selected and leaves the draft's activity as it is.
			if (_newInterval != null && activityPicker.SelectedIndex >= 0)
				_newInterval.activityTypeId = ActivityTypeModel.IntervalActivitiesTypes[activityPicker.SelectedIndex];
		}

		void addSegment_Clicked(object sender, EventArgs e)
		{
			double minutes;
			// Minutes are read with the invariant culture, so "2.5" is two and a half minutes and
			// "2,5" is rejected. Text that does not parse adds no segment.
			if (_newInterval == null || !double.TryParse(minutesEntry.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out minutes))
				return;

			// When no pace is picked, Medium is used.
			var paceType = pacePicker.SelectedIndex >= 0 ? (PaceTypes)pacePicker.SelectedIndex : PaceTypes.Medium;
			// Segments made here are always time-based, with the duration in seconds: 2.5 minutes
			// becomes 150. The pace is the activity's default for the chosen pace type.
			_newInterval.Append(new IntervalSegment
			{
				intervalId = _newInterval.intervalId,
				intervalType = IntervalType.Time,
				duration = minutes * 60,
				pace = CommonState.Activity.GetDefaultActivityPace(_newInterval.activityTypeId, paceType),
				CurrentInterval = _newInterval
			});
		}

		void removeLast_Clicked(object sender, EventArgs e)
		{
			if (_newInterval != null)
				_newInterval.RemoveLast();
		}

		async void save_Clicked(object sender, EventArgs e)
		{
			// A draft without segments is not saved, and the edit panel stays open.
			if (_newInterval == null || _newInterval.Items.Count == 0)
				return;

			_newInterval.name = nameEntry.Text;
			var myIntervals = CommonState.Account.Training.MyIntervals;
			// Relies on MyIntervals having been set when the page appeared.
			myIntervals.Items.Add(_newInterval);
			await myIntervals.SaveAsync();
			// SaveToCloudAsync sends every interval of its model: only the new one goes
			var upload = new IntervalModel(CommonState.dataFolder, null);
			upload.Items.Add(_newInterval);
			await upload.SaveToCloudAsync();

			// The draft and both entries are cleared, ready for the next NewInterval, and the list
			// is rebuilt so the saved interval shows.
			_newInterval = null;
			editPanel.IsVisible = false;
			nameEntry.Text = null;
			minutesEntry.Text = null;
			UpdateList();
		}

		async void intervalsView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var interval = e.Item as Interval;
			if (interval == null)
				return;

			// An interval the user holds no license for opens the store instead of starting.
			if (!interval.IsLicensed)
			{
				await Navigation.PushAsync(new StorePage());
				return;
			}

			// A running workout is stopped only after the user confirms; Cancel leaves everything
			// as it was.
			if (CommonState.IsTrackingOn)
			{
				if (!await DisplayAlert(Properties.Resources.Warning, Properties.Resources.WorkoutInProgressStop, Properties.Resources.OK, Properties.Resources.Cancel))
					return;

				await CommonState.LocationData.SetTrackingStartedAsync(false, false);
			}

			// The activity and the interval are set before the message is sent, so whatever
			// handles startTracking finds them already in place.
			CommonState.LocationData.CurrentActivity = interval.activityType;
			CommonState.Account.Training.CurrentInterval = interval;
			MessagingCenter.Send<Page, object[]>(this, "startTracking", new object[] { interval });
		}
	}
}
