/*
 * Shows a profile as tabs, either for the signed-in account or for a team member matched by user
 * id, with a bar chart of that member's last-30 lap summaries and their photos. The constructor
 * installs an empty chart model, and OnAppearing loads the member's data on demand, rebuilds Plot
 * and sets the page's BindingContext. Tap handlers switch tabs, push detail pages or open the
 * store. The toolbar menu opens settings or removes the member, which only has an effect once
 * OnAppearing has found a member in Teams.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Plugin.Settings.Abstractions;
using BelroVik;
using BelroVik.ColorHelpers;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileDetailsPage : TabbedPage
    {
        /// <summary>
        /// Bindable so the chart view can bind to it; the default model only carries the main
        /// background colour, with no axes or series.
        /// </summary>
        public static readonly BindableProperty PlotProperty = BindableProperty.Create("Plot", typeof(PlotModel), typeof(ProfileDetailsPage), new PlotModel { Background = BelroVik.ColorHelpers.Color.AppFrameworkMainColor.ToOxyColor() }, BindingMode.OneWay);
        private IUser _user;
        private Team friend;
        /// <summary>
        /// Guards OnAppearing, which is async void, so a second appearance during a load returns
        /// early; it is reset both on success and in the catch block.
        /// </summary>
        private bool _isLoading = false;

        public PlotModel Plot
        {
            get { return (PlotModel)GetValue(PlotProperty); }
            set { SetValue(PlotProperty, value); }
        }

        public ProfileDetailsPage(IUser user)
        {
            Plot = new PlotModel { Background = BelroVik.ColorHelpers.Color.AppFrameworkMainColor.ToOxyColor() };

            InitializeComponent();
            _user = user;

            UpdateActivityToolbarItem();

            // The chart binds to the page itself, so it keeps reading Plot even after the page's
            // BindingContext is switched to the member or account.
            this.chart.BindingContext = this;
            var plot = new PlotModel () { Background = BelroVik.ColorHelpers.Color.AppFrameworkMainColor.ToOxyColor () };
            plot.Axes.Add (new CategoryAxis { Position = AxisPosition.Bottom, GapWidth = 0, IsAxisVisible = false, IsZoomEnabled = false, IsPanEnabled = false });
            // The value axis starts at zero with no padding; the chart rebuilt in OnAppearing
            // drops MaximumPadding = 0, so its bars get the axis's default top padding.
            plot.Axes.Add (new LinearAxis { Position = AxisPosition.Left, MinimumPadding = 0, MaximumPadding = 0, AbsoluteMinimum = 0, IsZoomEnabled = false, IsPanEnabled = false });

            this.Plot = plot;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                if (_isLoading)
                    return;
                _isLoading = true;
                // For another user, friend stays null when no team entry has that userId, and the
                // page then binds to null.
                if (!CommonState.Account.IsCurrentUser(_user.userId))
                {
                    friend = CommonState.Account.Teams.Items.FirstOrDefault(t => t.userId == _user.userId);
                    // An empty report list is treated as "not loaded yet", so a member whose
                    // report is already filled is not reloaded on later appearances.
                    if (friend != null && friend.Report.Items.Count == 0)
                    {
                        await friend.LoadAsync();
                        await friend.LapSummary.LoadCloud(true);
                        friend.Tracking.LocationSources.LoadAsync();
                        // Best ranking is computed only after the loads above, and the report is
                        // initialised last from the loaded team.
                        friend.bestRanking = LeaderboardActivity.CalcBestRanking(friend.Rankings);
                        friend.Report.InitTeam(friend);
                    }
                    if (friend != null && friend.LapSummary != null && friend.LapSummary.LapSummaryLast30 != null)
                    {
                        var plot = new PlotModel () { Background = BelroVik.ColorHelpers.Color.AppFrameworkMainColor.ToOxyColor () };
                        plot.Axes.Add (new CategoryAxis { Position = AxisPosition.Bottom, GapWidth = 0, IsAxisVisible = false, IsZoomEnabled = false, IsPanEnabled = false });
                        plot.Axes.Add (new LinearAxis { Position = AxisPosition.Left, MinimumPadding = 0, AbsoluteMinimum = 0, IsZoomEnabled = false, IsPanEnabled = false });

                        // ValueField names a property read from each LapSummaryLast30 item, giving
                        // one bar per item on the hidden category axis.
                        var columnSeries = new BarSeries { Title = Properties.Resources.Distance, ItemsSource = friend.LapSummary.LapSummaryLast30, ValueField = "DistanceConverted", FillColor = BelroVik.ColorHelpers.Color.AppFrameworkLightColor.ToOxyColor () };
                        plot.Series.Add (columnSeries);

                        this.Plot = plot;
                    }

                    this.BindingContext = friend;
                }
                else
                    this.BindingContext = CommonState.Account;
                if (CommonState.Account.Pics != null)
                {
                    // Photos are fetched by the viewed user's id in both branches, and only when
                    // the account has a Pics source.
                    this.photosControl.Pics = await CommonState.Account.Pics.LoadUserPics (this._user.userId);
                }

                // The spinner is hidden only after every load finishes; on any exception it is
                // logged and the spinner hidden the same way.
                _isLoading = false;
                this.progress.IsRunning = false;
                this.progress.IsVisible = false;
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
                _isLoading = false;
                this.progress.IsRunning = false;
                this.progress.IsVisible = false;
            }
        }

        async void reportView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as ReportingItem;
            if (item != null)
            {
                // Pro items without an active season pass send the user to the store instead of a
                // tab.
                if (!CommonState.License.IsActiveSeasonPass && item.IsPro)
                {
                    await Navigation.PushAsync(new StorePage());
                }
                else
                {
                    // The icon string picks the tab: "heart" opens the photos tab like "photos",
                    // and any unlisted icon opens the stats tab.
                    switch (item.Icon)
                    {
                        case "friends":
                            CurrentPage = friendsPage;
                            break;
                        case "photos":
                            CurrentPage = photosPage;
                            break;
                        case "heart":
                            CurrentPage = photosPage;
                            break;
                        default:
                            CurrentPage = statsPage;
                            break;
                    }
                }
            }
        }

        void statsView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as LapDailySummary;
            // Rows without a userId are ignored; the day page is titled with this profile's name.
            if (item != null && !string.IsNullOrEmpty(item.userId))
            {
                var dayDetailsPage = new DayDetailsPage(item.userId, item.runDate) { Title = _user.name };
                Navigation.PushAsync(dayDetailsPage);
            }
        }

        async void friendsView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as IUser;
            // A tapped item that is not an IUser is passed on as null.
            await this.UserClickedAction(item);
        }

        private void UpdateActivityToolbarItem()
        {
            // Clearing first keeps repeated calls from adding a second menu button.
            ToolbarItems.Clear();

            var settingsToolbarItem = new ToolbarItem(Properties.Resources.Settings, "ic_action_core_overflow.png", async () =>
            {
                var result = await DisplayActionSheet(Properties.Resources.Menu.ToUpper(), Properties.Resources.Cancel.ToUpper(), Properties.Resources.Delete.ToUpper(), Properties.Resources.Settings.ToUpper());

                // Results are compared with the same upper-cased labels used for the buttons;
                // Cancel or dismissing the sheet matches neither branch, so nothing happens.
                if (result == Properties.Resources.Settings.ToUpper())
                {
                    await Navigation.PushAsync(new SettingsPage());
                }
                else if (result == Properties.Resources.Delete.ToUpper())
                {
                    await RemoveFriend();
                }

            });

            ToolbarItems.Add(settingsToolbarItem);
        }

        private async Task RemoveFriend()
        {
            // friend is only set in OnAppearing for a non-current user found in Teams, so on one's
            // own profile Delete does nothing.
            if (friend == null)
            {
                return;
            }

            if (await DisplayAlert(Properties.Resources.Friends, Properties.Resources.RemoveFriend, Properties.Resources.Delete, Properties.Resources.Cancel))
            {
                // A null message means success; any other value is shown as the failure text, and
                // only on success is the team list reloaded from the cloud.
                var message = await CommonState.Account.Teams.RemoveTeamMemberAsync(friend);
                if (message != null)
                {
                    await DisplayAlert(Properties.Resources.RemoveFriendTitle, message, Properties.Resources.OK);
                }
                else
                {
                    await DisplayAlert(Properties.Resources.RemoveFriendTitle, string.Format(Properties.Resources.FriendRemoved, friend.displayName), Properties.Resources.OK);
                    await CommonState.Account.Teams.LoadCloudAsync();
                }
            }
        }
    }
}
