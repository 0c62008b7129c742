/*
 * Builds the app's drawer-style root page, with a menu page as the master and a navigation page
 * wrapping the chosen screen as the detail. Menu taps do one of three things: replace the detail
 * stack through NavigateTo, push a page onto the current detail stack (settings, store, team,
 * profile), or open the help web site. PageForOption maps each page index to a new page instance.
 * Messages from other pages reach the same NavigateTo. _previousItem holds the highlighted menu
 * entry so NavigateTo can deselect it before marking the new one.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using BelroVik;


namespace ElbeRio
{
	public class RootPage : MasterDetailPage
    {
		/// <summary>
		/// Last item passed to NavigateTo; null until the constructor's first navigation.
		/// </summary>
		PageOptionItem _previousItem = null;

		public RootPage()
		{
			var menuPage = new MenuPage();
			menuPage.Icon = "ic_navigation_drawer.png";
			menuPage.Title = "ElbeRio";

			menuPage.Menu.ItemTapped += async  (sender, e) => {
				var item = e.Item as PageOptionItem;
                if (item != null)
                {
                    // These items push on top of the current detail stack, so back returns to the
                    // previous screen and the menu highlight is left unchanged.
                    if (item.Index == PageIndex.Settings || item.Index == PageIndex.Store || item.Index == PageIndex.Team)
                    {
                        await Detail.Navigation.PushAsync(PageForOption(item));
                        IsPresented = false;
                    }
                    else if (item.Index == PageIndex.Help)
                    {
                        Device.OpenUri(new Uri(CommonState.webSite));
                        IsPresented = false;
                    }
                    else
                    {
                        // Every other item replaces the whole detail stack and moves the
                        // highlight.
                        NavigateTo(item);
                    }
                }
            }; 

            menuPage.Store.Clicked += Store_Clicked;

            menuPage.ProfileTap = new TapGestureRecognizer
			{
				Command = new Command(() => {
                    var item = AppConstants.Pages.FirstOrDefault(p => p.Index == PageIndex.Profile);
                    Detail.Navigation.PushAsync(PageForOption(item));
                    IsPresented = false;

				}),
				NumberOfTapsRequired = 1
			};

			SubscribeToMessages ();

			menuPage.ProfilePanel.GestureRecognizers.Add (menuPage.ProfileTap);

			Master = menuPage;
			// The menu's first item becomes the start screen; First throws if the source is empty.
			// Detail is set here, which the push handlers rely on through Detail.Navigation.
			NavigateTo(menuPage.Menu.ItemsSource.Cast<PageOptionItem>().First());
		}

        async void Store_Clicked(object sender, EventArgs e)
        {
            var item = AppConstants.Pages.FirstOrDefault(p => p.Index == PageIndex.Store);
            await Detail.Navigation.PushAsync(PageForOption(item));
            IsPresented = false;
        }

		void NavigateTo(PageOptionItem option, params object[] args)
		{
			if (_previousItem != null)
				_previousItem.Selected = false;

			option.Selected = true;
			_previousItem = option;

			Page page = PageForOption (option, args);

			// A new NavigationPage each time drops the previous detail history.
			Detail = new NavigationPage(page)
			{
				BarBackgroundColor = AppConstants.AppFrameworkHighlightColor,
				BarTextColor = Color.White,
				Icon = "logo.png"
			};
			IsPresented = false;
		}

		/// <summary>
		/// Returns a fresh page on each call; args is read only for GPSTracker and ProfileDetails,
		/// and any unlisted index falls to a LocationPage without args.
		/// </summary>
		Page PageForOption(PageOptionItem option, params object[] args)
		{
			switch (option.Index) {
				case PageIndex.Home:
					return new HomePage ();
				case PageIndex.GPSTracker:
					return new LocationPage (args);
				case PageIndex.MultidayPlans:
					return new PlansPage ();
				case PageIndex.Intervals:
					return new IntervalsPage ();
				case PageIndex.Goals:
					return new GoalsPage ();
				case PageIndex.Profile:
					return new ProfilePage (false, false);
				case PageIndex.PhotoLibrary:
					return new PhotosPage ();
				case PageIndex.Store:
					return new StorePage ();
				case PageIndex.Friends:
					return new FriendsPage ();
				case PageIndex.StepCounter:
					return new PedometerPage ();
				case PageIndex.Leaders:
					return new LeadersPage ();
				case PageIndex.Routes:
					return new RoutesPage ();
				case PageIndex.BodyMetrics:
					return new BodyMetricsPage ();
				case PageIndex.Stats:
					return new HistoryPage(CommonState.Account.UserProfile, ReportViewTypes.Last30);
				case PageIndex.Settings:
					return new SettingsPage ();
                case PageIndex.ProfileDetails:
                    // With args holding a user as its first element, that user's details are
                    // shown, titled with their name; empty args or a first element that is not an
                    // IUser fall back to the signed-in account's profile.
                    if (args != null && args.Length > 0)
                    {
                        var user = args[0] as IUser;
                        if (user != null)
                            return new ProfileDetailsPage(user) { Title = user.name };
                    }
				    return new ProfileDetailsPage (CommonState.Account.UserProfile) { Title = CommonState.Account.UserProfile.name };
				case PageIndex.Weather:
					return new PlacesPage ();
				case PageIndex.Sensors:
					return new SensorsPage ();
				case PageIndex.Team:
					return new TeamPage ();
				default:
					return new LocationPage ();
			}
		}

		void SubscribeToMessages(){
			// The sender's object[] payload is forwarded as args to the LocationPage.
			MessagingCenter.Subscribe<Page, object[]>(this, "startTracking", (sender, arg) => {

				var page = AppConstants.Pages.FirstOrDefault (p => p.Index == PageIndex.GPSTracker);
				NavigateTo(page, arg);
			});

			MessagingCenter.Subscribe<Page,object[]>(this, "profileDetails", (sender, arg) => {

				var page = AppConstants.Pages.FirstOrDefault (p => p.Index == PageIndex.ProfileDetails);
				NavigateTo(page, arg);
			});

            // Unlike the menu's profile tap, which pushes, this replaces the detail stack with the
            // profile page.
            MessagingCenter.Subscribe<Page>(this, "profileEdit", (sender) => {

                var page = AppConstants.Pages.FirstOrDefault(p => p.Index == PageIndex.Profile);
                NavigateTo(page);
            });
		}
	}
}
