/*
 * Code-behind for a tabbed routes page whose search tab lists routes in one of several modes,
 * while separate tabs list countries and activities to pick from. Toolbar choices, the search
 * button, and taps on a country or activity each set `_searchMode` (plus any one-shot criterion),
 * then run `RefreshSearchCommand`, which loads data through `CommonState.Account.Routes` and binds
 * the result to `searchView`. Most modes load from the model only when its cached list is empty,
 * so later refreshes reuse what is already held. `OnAppearing` shows the user's own routes and
 * fills the country list on first display.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using BelroVik;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoutesPage : TabbedPage
    {
        private readonly TaskScheduler _scheduler = TaskScheduler.FromCurrentSynchronizationContext();
        private bool _isNearbyLoaded;
        /// <summary>
        /// Lowercased ISO code used once as the key into `RoutesByCountry`; the Country refresh
        /// clears it after loading.
        /// </summary>
        private string _searchCountryIso;
        /// <summary>
        /// Activity picked on the activities tab, consumed and cleared by the next Activity-mode
        /// refresh, like `_searchCountryIso`.
        /// </summary>
        private ActivityType _searchActivityType;
        /// <summary>
        /// Chooses which branch `RefreshSearchCommand` runs; it starts as `Text`, the enum's first
        /// member.
        /// </summary>
        private SearchMode _searchMode;
        /// <summary>
        /// Set in the constructor to `CommonState.Account.Routes`, so `Model` and that path name
        /// the same object unless the account's `Routes` is replaced later.
        /// </summary>
        private RouteDataModel Model { get; set; }
        private MobileServiceCollection<Route, Route> SearchResults { get; set; }

        /// <summary>
        /// One member per source the search tab can show; each maps to one branch of
        /// `RefreshSearchCommand`.
        /// </summary>
        private enum SearchMode
        {
            Text,
            Nearby,
            Favorite,
            Latest,
            Country,
            Activity,
            UserRoutes
        }

        public RoutesPage()
        {
            InitializeComponent();
            Model = CommonState.Account.Routes;
            // The page binds to itself so XAML can reach the refresh commands and `Is…Refreshing`
            // flags.
            BindingContext = this;
            UpdateToolbar();
        }

        #region Get Views
        private bool _isSearchRefreshing;
        /// <summary>
        /// Raises `PropertyChanged` so a bound refresh indicator follows the load state.
        /// </summary>
        public bool IsSearchRefreshing { get { return _isSearchRefreshing; } set { _isSearchRefreshing = value; OnPropertyChanged("IsSearchRefreshing"); } }

        public ICommand RefreshSearchCommand
        {
            get
            {
                // The getter builds a new `Command` on each read. Because the action is async,
                // `Execute` returns at the first `await`, so callers such as `search_Pressed` do
                // not wait for the load.
                return new Command(async () =>
                {
                    IsSearchRefreshing = true;

                    if (_searchMode == SearchMode.Nearby)
                    {
                        // Nearby routes are fetched from the cloud only when none are held;
                        // otherwise the cached list is shown again.
                        if (CommonState.Account.Routes.Nearby == null || CommonState.Account.Routes.Nearby.Count == 0)
                            await CommonState.Account.Routes.LoadNearbyFromCloud();
                        searchView.ItemsSource = CommonState.Account.Routes.Nearby;
                    }
                    else if (_searchMode == SearchMode.Text)
                    {
                        searchLabel.Text = "";
                        searchLabel.IsVisible = false;
                        string text = search.Text;
                        // A blank or whitespace query leaves the current list in place and runs no
                        // search.
                        if (!string.IsNullOrWhiteSpace(text))
                            searchView.ItemsSource = await CommonState.Account.Routes.SearchAsync(text);
                    }
                    else if (_searchMode == SearchMode.Favorite)
                    {
                        // Favorites are loaded only when favourite ids exist but no route objects
                        // are held for them. With no ids, the empty `Favorite` list is bound as
                        // is.
                        if (Model.FavoriteIds.Count > 0 && Model.Favorite.Count == 0)
                            await CommonState.Account.Routes.LoadFavoritesAsync();
                        searchView.ItemsSource = CommonState.Account.Routes.Favorite;
                    }
                    else if (_searchMode == SearchMode.Latest)
                        searchView.ItemsSource = await CommonState.Account.Routes.GetLatestAsync();
                    else if (_searchMode == SearchMode.Country)
                    {
                        if (_searchCountryIso != null)
                        {
                            await CommonState.Account.Routes.LoadRoutesByCountry(_searchCountryIso);
                            // The key check guards against a load that added no entry for this
                            // code. If it is missing, the previous list stays on screen.
                            if (CommonState.Account.Routes.RoutesByCountry.ContainsKey(_searchCountryIso))
                                searchView.ItemsSource = CommonState.Account.Routes.RoutesByCountry[_searchCountryIso];
                            // Clearing the code makes a later pull-to-refresh in Country mode do
                            // nothing until another country is tapped.
                            _searchCountryIso = null;
                        }
                    }
                    else if (_searchMode == SearchMode.Activity)
                    {
                        if(_searchActivityType != null)
                        {
                            await CommonState.Account.Routes.LoadRoutesByActivity(_searchActivityType);
                            // Activity results are keyed by `activityTypeId`, not by the
                            // `ActivityType` object stored in `_searchActivityType`.
                            if (CommonState.Account.Routes.RoutesByActivity.ContainsKey(_searchActivityType.activityTypeId))
                                searchView.ItemsSource = CommonState.Account.Routes.RoutesByActivity[_searchActivityType.activityTypeId];
                            _searchActivityType = null;
                        }
                    }
                    else if (_searchMode == SearchMode.UserRoutes)
                    {
                        // User routes are loaded through the history call only when the list is
                        // null or empty.
                        if (Model.UserRoutes == null || Model.UserRoutes.Count == 0)
                            await CommonState.Account.Routes.LoadRefreshHistory(false);
                        searchView.ItemsSource = CommonState.Account.Routes.UserRoutes;
                    }
                    IsSearchRefreshing = false;
                });
            }
        }

        private void search_Pressed(object sender, EventArgs e)
        {
            // The search box always switches to text mode, whatever mode was showing before.
            _searchMode = SearchMode.Text;
            RefreshSearchCommand.Execute(null);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Each time the page appears with user routes held, the search tab is reset to show
            // them, replacing whatever search was showing.
            if (CommonState.Account.Routes.UserRoutes.Count > 0)
                SetUserRoutes();
            // Countries are requested only while the by-count list is missing or empty, so
            // returning to the page does not reload them.
            if (CommonState.Account.Routes != null && (Model.AllCountriesByCount == null || Model.AllCountriesByCount.Count() == 0))
            {
                RefreshCountriesCommand.Execute(null);
            }
        }


        private async void routesView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Route route = e.Item as Route;
            if (route != null)
                await Navigation.PushAsync(new RouteDetailsPage(route)); 
        }

        private async void UpdateToolbar()
        {
            ToolbarItems.Clear();
            // The single overflow item opens an action sheet. Choices are matched against the same
            // upper-cased resource strings passed to it, so Cancel or a dismissed sheet matches no
            // branch and changes nothing.
            ToolbarItem setting = new ToolbarItem(Properties.Resources.Settings, "ic_action_core_overflow.png", async () =>
            {
                string choice = await DisplayActionSheet(Properties.Resources.Menu.ToUpper(),
                    Properties.Resources.Cancel.ToUpper(), 
                    null, 
                    Properties.Resources.MyRoutes.ToUpper(),Properties.Resources.Nearby.ToUpper(), 
                    Properties.Resources.Favorite.ToUpper(), 
                    Properties.Resources.Last.ToUpper(),
                    Properties.Resources.Search.ToUpper());
                if (choice == Properties.Resources.Nearby.ToUpper())
                {
                    CurrentPage = searchPage;
                    searchLabel.Text = Properties.Resources.Nearby;
                    searchLabel.IsVisible = true;
                    search.Text = "";
                    _searchMode = SearchMode.Nearby;
                    RefreshSearchCommand.Execute(null);
                }
                else if (choice == Properties.Resources.Favorite.ToUpper())
                {
                    CurrentPage = searchPage;
                    searchLabel.Text = Properties.Resources.Favorite;
                    searchLabel.IsVisible = true;
                    search.Text = "";
                    _searchMode = SearchMode.Favorite;
                    RefreshSearchCommand.Execute(null);
                }
                else if (choice == Properties.Resources.MyRoutes.ToUpper())
                {
                    // `SetUserRoutes` binds the current list first; the refresh then loads it from
                    // history if it was empty.
                    SetUserRoutes();
                    RefreshSearchCommand.Execute(null);
                }
                else if (choice == Properties.Resources.Last.ToUpper())
                {
                    CurrentPage = searchPage;
                    searchLabel.Text = Properties.Resources.Last;
                    searchLabel.IsVisible = true;
                    search.Text = "";
                    _searchMode = SearchMode.Latest;
                    RefreshSearchCommand.Execute(null);
                }
                
                else if (choice == Properties.Resources.Search.ToUpper())
                {
                    CurrentPage = searchPage;
                    searchLabel.Text = "";
                    searchLabel.IsVisible = false;
                    search.Text = "";
                    // Search only prepares an empty text query and runs nothing; results come when
                    // the user submits via `search_Pressed`.
                    _searchMode = SearchMode.Text;
                }
            }, ToolbarItemOrder.Default);

            ToolbarItems.Add(setting);
        }

        /// <summary>
        /// Moves to the search tab in UserRoutes mode and binds the cached list directly, with no
        /// load; callers run the refresh command when loading is wanted.
        /// </summary>
        private void SetUserRoutes()
        {
            CurrentPage = searchPage;
            searchView.ItemsSource = CommonState.Account.Routes.UserRoutes;
            searchLabel.Text = Properties.Resources.MyRoutes;
            searchLabel.IsVisible = true;
            search.Text = "";
            _searchMode = SearchMode.UserRoutes;
        }
        #endregion
        #region Intent.
        private async void startButton_Click(object sender, EventArgs e)
        {
            // Sends a "startTracking" message with the page as sender and `{ true }` as arguments;
            // whatever subscribes to it performs the tracking.
            MessagingCenter.Send<Page, object[]>(this, "startTracking", new object[] { true });
        }

        #endregion 

        #region Country
        public bool IsCountriesRefreshing { get { return _isCountriesRefreshing; } set { _isCountriesRefreshing = value; OnPropertyChanged("IsCountriesRefreshing"); } }

        public ICommand RefreshCountriesCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsCountriesRefreshing = true;
                    // One API call supplies both countries and activities, so it runs if either
                    // list is missing or empty.
                    if (CommonState.Account.Routes.AllCountries == null || CommonState.Account.Routes.AllCountries.Count == 0 ||
                        CommonState.Account.Routes.AllActivities == null || CommonState.Account.Routes.AllActivities.Count == 0)
                        await CommonState.Account.Routes.LoadCountriesFromApi();
                    // Countries are shown in the model's by-count order; the same refresh also
                    // fills the activities tab.
                    countriesView.ItemsSource = CommonState.Account.Routes.AllCountriesByCount;
                    activitiesView.ItemsSource = CommonState.Account.Routes.GPSActivities;
                    IsCountriesRefreshing = false;
                });
            }
        }

        private async void countries_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            RouteCountries rc = e.Item as RouteCountries;
            if (rc != null && !string.IsNullOrEmpty(rc.countryIso))
            {
                CurrentPage = searchPage;
                search.Text = "";
                searchLabel.Text = rc.country;
                searchLabel.IsVisible = true;
                // The ISO code is lowercased before use as the `RoutesByCountry` key. The label
                // shows the country name.
                _searchCountryIso = rc.countryIso.ToLower();
                _searchMode = SearchMode.Country;
                RefreshSearchCommand.Execute(null);
            }
        }

        #endregion

        #region Activity

        /// <summary>
        /// Backing field for `IsCountriesRefreshing`, declared here though the property is in the
        /// Country region.
        /// </summary>
        private bool _isCountriesRefreshing;
        private bool _isActivitiesRefreshing;
        public bool IsActivitiesRefreshing { get { return _isActivitiesRefreshing; } set { _isActivitiesRefreshing = value; OnPropertyChanged("IsActivitiesRefreshing"); } }

        public ICommand RefreshActivitiesCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsActivitiesRefreshing = true;
                    // Unlike the countries refresh, this always calls the API, even when
                    // activities are already held.
                    await CommonState.Account.Routes.LoadCountriesFromApi();
                    activitiesView.ItemsSource = CommonState.Account.Routes.GPSActivities;
                    IsActivitiesRefreshing = false;

                });
            }
        }
        #endregion


        private async void activities_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            RouteActivity at = e.Item as RouteActivity;
            if (at != null)
            {
                CurrentPage = searchPage;
                search.Text = "";
                // The label shows the translated activity name, while the stored `ActivityType`
                // drives the lookup.
                searchLabel.Text = at.activityType.activityNameTranslated;
                searchLabel.IsVisible = true;
                _searchActivityType = at.activityType;
                _searchMode = SearchMode.Activity;
                RefreshSearchCommand.Execute(null);
            }
        }
    }
}
