/*
 * Shows ski resort snow reports from the shared CommonState.SnowReportViewModel in a tabbed page
 * with a places list and a search tab. Each time the page appears, RefreshCommand loads the
 * reports if none exist yet, refreshes them, and lists nearby resorts. The toolbar's action sheet
 * either swaps the places list to another collection or switches to the search tab. Pressing
 * search filters all reports by resort name into the search list, and tapping a report opens its
 * detail page. The page is its own binding context, so bindings can read the two refreshing flags,
 * which raise OnPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelroVik;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlacesPage : TabbedPage
    {
        private BelroVik.SnowReportModel Model;
        private IEnumerable<SnowReport> SearchResults;
        private IEnumerable<SnowReport> NearbyResorts;

        private bool _isSearchRefreshing;
        public bool IsSearchRefreshing
        {
            get { return _isSearchRefreshing; }
            set
            {
                _isSearchRefreshing = value;
                OnPropertyChanged(nameof(IsSearchRefreshing));
            }
        }

        /// <summary>
        /// Each access builds a new Command, so every Execute call runs with fresh state.
        /// </summary>
        public ICommand RefreshSearchCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsSearchRefreshing = true;
                    // The term is captured before the bar is cleared and hidden, because clearing
                    // it first would leave nothing to search for.
                    var searchTerm = searchBar.Text;
                    searchBar.Text = "";
                    searchBar.IsVisible = false;
                   
                        if (!string.IsNullOrWhiteSpace(searchTerm))
                        {
                        // Matching is a case-insensitive substring test on the trimmed term; for
                        // example, " zer " becomes "zer" and matches "Zermatt". The query is lazy,
                        // so Count() and the collection constructor each enumerate AllReports.
                        var result = CommonState.SnowReportViewModel.AllReports.Where(r => r.resortName.ToLower().Contains(searchTerm.Trim().ToLower()));

                        // With no matches, or with a blank term, the search list keeps whatever it
                        // showed before.
                        if ((result != null) && (result.Count() > 0))
                            {
                                searchView.ItemsSource = new ObservableCollection<SnowReport>(result);
                            }
                        }

                    IsSearchRefreshing = false;
                });
            }
        }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    // The first load happens only while AllReports is still null. RefreshAsync
                    // then runs on every refresh, whether or not a load just happened.
                    if(CommonState.SnowReportViewModel.AllReports == null)
                    {                      
                        await CommonState.SnowReportViewModel.LoadAsync();
                    }
                    await CommonState.SnowReportViewModel.RefreshAsync(false);
                    // Refreshing always resets the places list to nearby resorts, replacing any
                    // filter chosen from the toolbar.
                    this.placesView.ItemsSource = CommonState.SnowReportViewModel.NearbyResorts;
                    IsRefreshing = false;
                });
            }
        }

        public PlacesPage()
        {
            InitializeComponent();

            BindingContext = this;

            UpdateToolbar();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing also fires when navigating back from a detail page, so each return
            // triggers another refresh.
            RefreshCommand.Execute(null);
        }


        private void UpdateToolbar()
        {
            // Clearing first keeps repeated calls from stacking duplicate toolbar items.
            ToolbarItems.Clear();

            var settingsToolbarItem = new ToolbarItem
            {
                Text = Properties.Resources.Settings,
                Icon = "ic_action_core_overflow.png",
                Order = ToolbarItemOrder.Primary,
                Command = new Command( async () =>
                {
                    // DisplayActionSheet returns the text of the chosen button. Each branch
                    // compares against the same upper-cased resource string, so a choice matches
                    // only if both sides are upper-cased the same way. Cancel matches no branch
                    // and leaves the list unchanged.
                    var action = await this.DisplayActionSheet(Properties.Resources.Menu.ToUpper(), Properties.Resources.Cancel.ToUpper(), null, Properties.Resources.Nearby.ToUpper(), Properties.Resources.MaxBase.ToUpper(), Properties.Resources.Powder.ToUpper(), Properties.Resources.OpenResorts.ToUpper(), Properties.Resources.OpenSummerResorts.ToUpper(), Properties.Resources.Favorite.ToUpper(), Properties.Resources.Search.ToUpper());
                    if(action == Properties.Resources.Nearby.ToUpper())
                    {
                        this.placesView.ItemsSource = CommonState.SnowReportViewModel.NearbyResorts;
                    }
                    else if (action == Properties.Resources.MaxBase.ToUpper())
                    {
                        this.placesView.ItemsSource = CommonState.SnowReportViewModel.MostSnowResorts;
                    }
                    else if (action == Properties.Resources.Powder.ToUpper())
                    {
                        this.placesView.ItemsSource = CommonState.SnowReportViewModel.BestSnowResorts;
                    }
                    else if (action == Properties.Resources.OpenResorts.ToUpper())
                    {
                        this.placesView.ItemsSource = CommonState.SnowReportViewModel.OpenResorts;
                    }
                    else if (action == Properties.Resources.OpenSummerResorts.ToUpper())
                    {
                        this.placesView.ItemsSource = CommonState.SnowReportViewModel.OpenSummerResorts;
                    }
                    else if (action == Properties.Resources.Favorite.ToUpper())
                    {
                        this.placesView.ItemsSource = CommonState.SnowReportViewModel.FavoriteResorts;
                    }
                    else if (action == Properties.Resources.Search.ToUpper())
                    {
                        // Search does not filter the places list; it only moves to the search tab,
                        // where the search bar drives RefreshSearchCommand.
                        this.CurrentPage = this.pageSearch;
                    }

                })
            };
            ToolbarItems.Add(settingsToolbarItem);

        }

        void searchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            RefreshSearchCommand.Execute(null);
        }

        async void listView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The as cast yields null for any item that is not a SnowReport, and such taps are
            // ignored.
            var snowReport = e.Item as SnowReport;
            if (snowReport != null)
            {
                await Navigation.PushAsync(new PlaceDetailPage(snowReport));
            }

        }
    }
}
