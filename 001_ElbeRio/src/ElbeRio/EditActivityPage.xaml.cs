/*
 * Lets the user enter a workout by hand. The constructor seeds a Lap, reached through CurrentLap,
 * with the account's user, the current time and the last known coordinate. Slider handlers convert
 * each entered value into metric units on that Lap. The toolbar is rebuilt from
 * CommonState.LocationData.CurrentInputActivity when the page is built and each time it reappears,
 * and the metric panels are shown or hidden by the activity's calcMethod. Saving runs from the
 * toolbar menu through SaveAsync, which validates the input, adds or updates the lap through the
 * account's LapSummary, saves it and pops the page.
 */
using BelroVik;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditActivityPage : ContentPage
    {
        /// <summary>
        /// Backing store for CurrentLap; because the page is its own BindingContext, XAML bindings
        /// on CurrentLap follow the lap object stored here.
        /// </summary>
        public static readonly BindableProperty CurrentLapProperty =
           BindableProperty.Create(nameof(EditActivityPage.CurrentLap), typeof(Lap), typeof(EditActivityPage));

        /// <summary>
        /// Gets lap details.
        /// </summary>
        /// <value>lap record</value>
        public Lap CurrentLap {
            get {
                return (Lap)this.GetValue(CurrentLapProperty);
            }
            set {
                this.SetValue(CurrentLapProperty, value);
            }
        }
        /// <summary>
        /// Shows the selected activity's name and image, and is replaced each time the toolbar is
        /// rebuilt.
        /// </summary>
        ToolbarItem _activityToolbarItem;
        /// <summary>
        /// The activity the toolbar and panels were last built for, compared by reference with
        /// CommonState's current input activity.
        /// </summary>
        ActivityType _currentActivity;
        bool _first = true;
        DateTimeOffset _lastTime;
        /// <summary>
        /// Tracking points that SaveAsync appends to the account's tracking; nothing is saved or
        /// uploaded for them when it is empty.
        /// </summary>
        ObservableCollection<TrackingLocation> _locations = new ObservableCollection<TrackingLocation>();
        bool _isEdit;
        TrackingLocationsReportModel _viewModel;
        private DateTimeOffset _runTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="ElbeRio.EditActivityPage"/> class.
        /// </summary>
        public EditActivityPage()
        {
            InitializeComponent();
            // The lap starts at the current time, and its high and low latitude and longitude are
            // all set from the last known coordinate, so its bounds begin as a single point.
            this.CurrentLap = new Lap()
            {
                userId = CommonState.Account.UserProfile.userId,
                activityTime = DateTimeOffset.Now,
                LatitudeHigh = CommonState.LocationData.LastCoordinate.Latitude,
                LongitudeHigh = CommonState.LocationData.LastCoordinate.Longitude,
                LatitudeLow = CommonState.LocationData.LastCoordinate.Latitude,
                LongitudeLow = CommonState.LocationData.LastCoordinate.Longitude,

            };
            _currentActivity = CommonState.LocationData.CurrentInputActivity;
            _viewModel = new TrackingLocationsReportModel();
            this.BindingContext = this;
            startDate.Date = CurrentLap.activityTime.DateTime;
            // The time picker takes the time of day as an offset from midnight, so 14:05:30 gives
            // a TimeSpan of 14 h 5 min 30 s.
            startTime.Time = CurrentLap.activityTime.DateTime - CurrentLap.activityTime.DateTime.Date;
            // Defaults the picker to 30 minutes; SaveAsync reads the duration from the picker
            // rather than from the lap.
            this.durationPicker.SetDuration(TimeSpan.FromMinutes(30));
            this.UpdateActivityToolbarItem();
        }

        void distance_ValueChanged(object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            // The slider value is in miles or kilometres and the lap stores metres, so 5 becomes
            // 8046.72 m in imperial units or 5000 m in metric.
            if (CommonState.IsImperial)
            {
                CurrentLap.distance =1609.344 * this.distance.Value;
            }
            else
            {
                CurrentLap.distance = 1000 * this.distance.Value;

            }
        }

        void maxSpeed_ValueChanged(object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            // Converts mph or km/h to metres per second: 10 mph gives 4.4704, and 36 km/h gives
            // about 10.0.
            if (CommonState.IsImperial)
            {
                CurrentLap.MaxSpeed = .44704 * this.maxSpeed.Value;
            }
            else
            {
                CurrentLap.MaxSpeed = .277777778 * this.maxSpeed.Value;

            }
        }

        void avgSpeed_ValueChanged(object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            // Uses the same conversion as the maximum speed.
            if (CommonState.IsImperial)
            {
                CurrentLap.AverageSpeed = .44704 * this.avgSpeed.Value;
            }
            else
            {
                CurrentLap.AverageSpeed = .277777778 * this.avgSpeed.Value;

            }
        }

        void vertical_ValueChanged(object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            // Imperial input is in feet and is stored in metres, so 100 ft gives 30.48; metric
            // input is stored unchanged.
            if (CommonState.IsImperial)
            {
                CurrentLap.vertical =.3048 * this.vertical.Value;
            }
            else
            {
                CurrentLap.vertical = this.vertical.Value;
            }
        }
        /// <summary>
        /// On the appearing.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // If CommonState's current input activity changed while another page was on top, the
            // toolbar and panels are rebuilt here.
            this.UpdateActivityToolbarItem();

        }
        private void duration_ValueChanged(TimeSpan newValue)
        {
            // Stores the picked duration in seconds, so 30 minutes gives 1800.
            CurrentLap.Duration = newValue.TotalSeconds;
        }

        void UpdateActivityToolbarItem()
        {
            if (CommonState.LocationData.CurrentInputActivity != null)
            {
                // The constructor already sets _currentActivity to the current activity, so
                // without _first the reference check would skip building the toolbar on the first
                // call.
                if (CommonState.LocationData.CurrentInputActivity != _currentActivity || _first)
                {
                    _first = false;
                    _currentActivity = CommonState.LocationData.CurrentInputActivity;
                    // calcMethod 2 hides all five metric panels, and 0 and 1 show them all; any
                    // other value leaves visibility as it was.
                    if (_currentActivity.calcMethod == 2)
                    {
                        distancePanel.IsVisible = false;
                        maxSpeedPanel.IsVisible = false;
                        avgSpeedPanel.IsVisible = false;
                        verticalPanel.IsVisible = false;
                        stepsPanel.IsVisible = false;
                    }
                    else if (_currentActivity.calcMethod == 0)
                    {
                        distancePanel.IsVisible = true;
                        maxSpeedPanel.IsVisible = true;
                        avgSpeedPanel.IsVisible = true;
                        verticalPanel.IsVisible = true;
                        stepsPanel.IsVisible = true;
                    }
                    else if (_currentActivity.calcMethod == 1)
                    {
                        distancePanel.IsVisible = true;
                        maxSpeedPanel.IsVisible = true;
                        avgSpeedPanel.IsVisible = true;
                        verticalPanel.IsVisible = true;
                        stepsPanel.IsVisible = true;
                    }

                    string name = _currentActivity.activityName;
                    string image = _currentActivity.image;
                    try
                    {

                        // Looks up a localized name under a key such as Activity7 for
                        // activityTypeId 7. A null result keeps activityName, and any lookup
                        // exception is ignored.
                        name = Properties.Resources.ResourceManager.GetString(String.Format("Activity{0}", _currentActivity.activityTypeId), Properties.Resources.Culture) ?? name;
                    }
                    catch
                    {
                    }

                    // Clearing first keeps a rebuild from adding duplicate items.
                    ToolbarItems.Clear();

                    ToolbarItem menu = new ToolbarItem(
                        Properties.Resources.Settings,
                        "ic_action_core_overflow.png",
                        async () =>
                        {
                            // The sheet returns the pressed button's text, so only the upper-cased
                            // Save text triggers a save; Cancel or dismissal does nothing.
                            if (await DisplayActionSheet(Properties.Resources.Menu.ToUpper(), Properties.Resources.Cancel.ToUpper(), null, Properties.Resources.Save.ToUpper()) == Properties.Resources.Save.ToUpper())
                            {
                                await SaveAsync();
                            }
                        });
                    _activityToolbarItem = new ToolbarItem(
                        name,
                        image,
                        async () => {
                            // Opens the activity selector; the toolbar is refreshed from
                            // OnAppearing when this page shows again.
                            await Navigation.PushAsync(new ActivitySelectorPage(true));
                        });

                    this.ToolbarItems.Add(_activityToolbarItem);
                    this.ToolbarItems.Add(menu);
                }

            }

        }

        /// <summary>
        /// Checks run in order, and each failure shows an alert and returns before anything is
        /// stored.
        /// </summary>
        private async System.Threading.Tasks.Task SaveAsync()
        {
            TrackingLocationsReportModel viewModel=new TrackingLocationsReportModel();
            CurrentLap.userId = CommonState.Account.UserProfile.userId;
            if (_currentActivity == null)
            {
                // Select workout type first
                await this.DisplayAlert(Properties.Resources.Activity, Properties.Resources.MsgPleaseEnterWorkoutInfo,
                                 Properties.Resources.OK);

                return;
            }
            CurrentLap.activityType = _currentActivity.activityTypeId;
            // Accepts dates after the year 1900 and not later than now; only the date is compared.
            // The picked time of day is added to the date, so midnight plus 07:30 gives 07:30 that
            // day.
            if (startDate.Date.Year > 1900 && startDate.Date <= DateTime.Now)
            {
                CurrentLap.activityTime = startDate.Date + startTime.Time;
            }
            else
            {
                await DisplayAlert(Properties.Resources.Time, Properties.Resources.MsgPleaseEnterWorkoutInfo,
                                 Properties.Resources.OK);

                return;
            }
            // Loads the stored laps for the lap's day before the overlap data below is built.
            await CommonState.Account.LapSummary.LoadLapDetailsAsync(CurrentLap.activityTime.DateTime );

            // viewModel gets only the laps on the same calendar day and then loads tracking for
            // that date; the overlap check reads its Tracking.
            viewModel.Laps = CommonState.Account.LapSummary.LapDetails.Where(l => l.activityTime.Date == CurrentLap.activityTime.Date);
            await viewModel.LoadByDateAsync(null, CurrentLap.activityTime.Date);
            // A zero duration from the picker is rejected before it is copied to the lap.
            if (durationPicker.Duration.TotalSeconds == 0)
            {
                await this.DisplayAlert(Properties.Resources.Duration, Properties.Resources.MsgPleaseEnterWorkoutInfo,
                                 Properties.Resources.OK);

                return;
            }
            CurrentLap.Duration = durationPicker.Duration.TotalSeconds;


            // The field that must be non-zero depends on calcMethod: 1 needs a distance, 0 a
            // vertical and 2 a duration.
            if (_currentActivity.calcMethod == 1 && CurrentLap.distance == 0)
            {
                await this.DisplayAlert(Properties.Resources.Distance, Properties.Resources.MsgPleaseEnterWorkoutInfo,
                                 Properties.Resources.OK);

                return;
            }
            else if (_currentActivity.calcMethod == 0 && CurrentLap.vertical == 0)
            {
                await this.DisplayAlert(Properties.Resources.Vertical, Properties.Resources.MsgPleaseEnterWorkoutInfo,
                                 Properties.Resources.OK);

                return;
            }
            else if (_currentActivity.calcMethod == 2 && CurrentLap.Duration == 0)
            {
                await this.DisplayAlert(Properties.Resources.Duration, Properties.Resources.MsgPleaseEnterWorkoutInfo,
                                 Properties.Resources.OK);

                return;
            }


            if (!_isEdit)
            {
                // A new lap is rejected if it overlaps tracking already loaded for that day.
                if (TrackingLocationModel.IsOverlappingExisting(viewModel.Tracking, CurrentLap))
                {
                    await this.DisplayAlert(Properties.Resources.Duration, Properties.Resources.MsgPleaseEnterWorkoutInfo,
                                     Properties.Resources.OK);

                    return;
                }

                await CommonState.Account.LapSummary.AddLapAsync(CurrentLap, _lastTime, true);
            }
            else
            {
                await CommonState.Account.LapSummary.UpdateLapAsync(CurrentLap);

            }
            // Writes the summary after the lap has been added or updated.
            await CommonState.Account.LapSummary.SaveLapSummaryAsync(false);
            // Any collected tracking points are added to the account's tracking, saved for today
            // and then uploaded.
            if (_locations != null && _locations.Count > 0)
            {
                foreach (var t in _locations)
                {
                    CommonState.Account.AllTracking.Items.Add(t);
                }
                await CommonState.Account.AllTracking.SaveTodayTrackingAsync(_lastTime);
                await CommonState.Account.AllTracking.LocationSources.UploadTrackingLocationsAsync(DateTimeOffset.Now);
            }

            // Returns to the previous page only after every awaited save has completed.
            await Navigation.PopAsync();
        }


    }
}
