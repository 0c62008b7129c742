/*
 * Builds the side menu page: a shared list of menu entries is filtered for device support, given
 * alternating colors and bound to the page's ListView, while the profile panel is bound to the
 * current account. Licensing messages make every entry re-announce its pro marker so bound rows
 * refresh. The constructor must call InitializeComponent before UpdateMenu, because UpdateMenu
 * writes to the generated menu control.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BelroVik;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuPage : ContentPage
	{
		public Xamarin.Forms.ListView Menu { get { return menu; } }

		public Xamarin.Forms.Button Store { get { return storeButton; } }

		public Xamarin.Forms.Grid ProfilePanel { get { return profile; } }

		public TapGestureRecognizer ProfileTap;

		/// <summary>
		/// Shared by all instances; UpdateMenu replaces it with the filtered copy, so later readers
		/// see only the entries actually shown.
		/// </summary>
		public static ObservableCollection<PageOptionItem> MenuPages = new ObservableCollection<PageOptionItem> {
			new PageOptionItem { Index = PageIndex.GPSTracker, Title = Properties.Resources.GPSTracker.ToUpper (), Icon = "location"},
			new PageOptionItem { Index = PageIndex.Routes, Title = Properties.Resources.Trails.ToUpper(), Icon = "trails", isPro = true},
			new PageOptionItem { Index = PageIndex.Leaders, Title = Properties.Resources.Leaders.ToUpper(), Icon = "leaders"},
			new PageOptionItem { Index = PageIndex.PhotoLibrary, Title = Properties.Resources.PhotoLibrary.ToUpper(), Icon = "photos"},
			new PageOptionItem { Index = PageIndex.Intervals, Title = Properties.Resources.Intervals.ToUpper(), Icon = "training", isPro = true},
			new PageOptionItem { Index = PageIndex.MultidayPlans, Title = Properties.Resources.Plans.ToUpper(), Icon = "calendar", isPro = true},
			new PageOptionItem { Index = PageIndex.Friends, Title = Properties.Resources.Friends.ToUpper(), Icon = "friends"},
			new PageOptionItem { Index = PageIndex.StepCounter, Title = Properties.Resources.StepCounter.ToUpper(), Icon = "feet"},
			new PageOptionItem { Index = PageIndex.BodyMetrics, Title = Properties.Resources.Weight.ToUpper(), Icon = "weight", isPro = true},
			new PageOptionItem { Index = PageIndex.Sensors, Title = Properties.Resources.Sensors.ToUpper(), Icon = "sensor"},
			new PageOptionItem { Index = PageIndex.Goals, Title = Properties.Resources.Goals.ToUpper(), Icon = "cup"},
			new PageOptionItem { Index = PageIndex.Stats, Title = Properties.Resources.Season.ToUpper(), Icon = "stats"},
			new PageOptionItem { Index = PageIndex.Team, Title = Properties.Resources.Team.ToUpper(), Icon = "team", isPro = true},
			new PageOptionItem { Index = PageIndex.Settings, Title = Properties.Resources.Settings.ToUpper(), Icon = "settings"},
			new PageOptionItem { Index = PageIndex.Help, Title = Properties.Resources.Help.ToUpper(), Icon = "help"}
		};

		public MenuPage()
		{
			InitializeComponent();
			UpdateMenu();
			this.profile.BindingContext = CommonState.Account;

			// Both the purchase and the license-update message from Licensing lead to the same
			// refresh.
			MessagingCenter.Subscribe<Licensing>(this, "productPurchased", (sender) => {
				this.UpdateMenuLicensePro();
			});
			MessagingCenter.Subscribe<Licensing>(this, "licenseUpdated", (sender) => {
				this.UpdateMenuLicensePro();
			});
		}

		private void UpdateMenuLicensePro()
		{
			if (MenuPages != null) {
				foreach (PageOptionItem item in MenuPages) {
					// Raising the change lets bound views re-read IsProVisible without rebuilding
					// the list.
					item.NotifyPropertyChanged("IsProVisible");
				}
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Set again on each appearance so a replaced CommonState.Account is picked up.
			this.profile.BindingContext = CommonState.Account;
		}

		void UpdateMenu() {
			List<PageIndex> excludedFromMenu = new List<PageIndex> ();
			// The step counter entry is dropped when motion sensing is unsupported.
			if (!MotionModel.IsSupported) {
				excludedFromMenu.Add (PageIndex.StepCounter);
			}

			var menuList = MenuPages.Where(
				page => !excludedFromMenu.Contains (page.Index)).ToList ();
			// Colors alternate by position after filtering. For example, with StepCounter removed,
			// Sensors moves from index 9 to 8 and takes the main color instead of the highlight
			// color.
			for (int i = 0; i < menuList.Count (); i++) {
				if (i % 2 == 0) {
					menuList [i].Color = AppConstants.AppFrameworkMainColor;
				} else {
					menuList [i].Color = AppConstants.AppFrameworkHighlightColor;
				}
			}

			MenuPages = new ObservableCollection<PageOptionItem>(menuList);

			menu.ItemsSource = MenuPages;
		}
	}
}
