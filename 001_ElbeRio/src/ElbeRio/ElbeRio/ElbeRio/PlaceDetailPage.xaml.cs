/*
 * Shows one resort in tabs: a map with a pin at the resort, its photos, a leaderboard, report
 * items and a trail map. The constructor makes sure the resort has a report model before the page
 * binds to itself, so bindings see a complete Resort. Photos and leaders load each time the page
 * appears. Tapped report items either send users without an active season pass to the store or
 * open website links, and the toolbar menu adds or removes the resort as a favorite.
 */
using System;
using BelroVik;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using ElbeRio;
using Plugin.Media.Abstractions;

namespace ElbeRio
{
	public partial class PlaceDetailPage : TabbedPage
    {
		/// <summary>
		/// Two-way bindable property; since the page is its own binding context, XAML bindings read
		/// the resort through it.
		/// </summary>
		public static readonly BindableProperty ResortProperty = BindableProperty.Create ("Resort", typeof(SnowReport), typeof(PlaceDetailPage), null, BindingMode.TwoWay);

		public SnowReport Resort
		{
			get { return (SnowReport)GetValue(ResortProperty); }
			set { SetValue(ResortProperty, value); }
		}

		public PlaceDetailPage(SnowReport resort) 
        {
			InitializeComponent();

			BindingContext = this;

			// A resort without a report gets a new ReportingModel built from it; an existing
			// report is kept as is.
			if (resort.Report == null) {
				resort.Report = new ReportingModel ();
				resort.Report.InitResort (resort);
			}
			// Assigned only after the report exists, so bindings never see a resort without one.
			Resort = resort;

			UpdateToolbar ();

			var position = new Position (resort.latitude, resort.longitude); // Latitude, Longitude
			// Centres the map on the resort with a 10-mile radius.
			map.MoveToRegion(MapSpan.FromCenterAndRadius (position, Distance.FromMiles (10)));
			var pin = new Pin {
				Type = PinType.Place,
				Position = position,
				Label = resort.resortName,
				Address = resort.resortAddress
			};
			map.Pins.Add (pin);
		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();
			if (Resort != null) 
            {
				var photosView = photosControl;
				// Runs on every appearance, so coming back to the page reloads photos and leaders.
				photosView.Pics = await CommonState.Account.Pics.LoadResortPics (Resort.resortId);
				photosView = null;

				var leaderboardView = leaderView;
				leaderboardView.ItemsSource = await CommonState.Achievements.LoadLeadersByResort (Resort.resortId);
				leaderboardView = null;
			}
		}

		async void leaderView_ItemTapped (object sender, ItemTappedEventArgs e)
		{
			var user = e.Item as IUser;
			await this.UserClickedAction (user);
		}

		async void reportView_ItemTapped (object sender, ItemTappedEventArgs e)
		{
			try {
				var obj = e.Item;
				var item = obj as ReportingItem;
				if (item != null) 
                {
					// A pro item without an active season pass opens the store page instead, and
					// the item itself is not handled.
					if (!CommonState.License.IsActiveSeasonPass && item.IsPro) 
                    {
						await Navigation.PushAsync (new StorePage());
						return;
					}

					switch (item.ReportingType) 
                    {
					case ReportingValueType.Website:
						{
							var text = item.GetString ();
							if (!String.IsNullOrEmpty (text)) {
								// Only non-empty text is opened; a malformed address throws and is
								// logged below.
								Device.OpenUri (new Uri(text));
							}
						}
						break;
					case ReportingValueType.Phone:
						{
							item.GetString ();
						}
						break;
					}
				}
			} catch (Exception exception) {
				// Logs and swallows the exception so a failure in this async void handler stays
				// inside it.
				Logger.WriteLine (exception);
			}
		}

		async void OnTrailMapTapped(object sender, EventArgs args)
        {
			await Navigation.PushAsync (new ZoomableImagePage (Resort.largeTrailMap, Resort.resortName));
		}

		void UpdateToolbar () 
        {
			// Clearing first means calling this again replaces the button rather than adding a
			// second one.
			ToolbarItems.Clear ();
			var buttonSettings = new ToolbarItem (ElbeRio.Properties.Resources.Settings, "ic_action_core_overflow.png", async () => 
                {
					// The sheet offers one option: add if the resort is not in the favorites,
					// otherwise remove. The choice is matched by comparing upper-cased resource
					// text.
					var action = await DisplayActionSheet (ElbeRio.Properties.Resources.Menu.ToUpper (), ElbeRio.Properties.Resources.Cancel.ToUpper (), null, new string[1]{ !CommonState.SnowReportViewModel.FavoriteResortIds.Contains (Resort.resortId) ? ElbeRio.Properties.Resources.ButtonAddFav.ToUpper () : ElbeRio.Properties.Resources.ButtonDelFav.ToUpper () });
					if (action == ElbeRio.Properties.Resources.ButtonAddFav.ToUpper ()) 
                    {
						if (Resort != null) 
                        {
							await CommonState.SnowReportViewModel.AddFavoriteAsync (Resort);
						}
					} 
                    else if (action == ElbeRio.Properties.Resources.ButtonDelFav.ToUpper ()) 
                    {
						if (Resort != null) 
                        {
							await CommonState.SnowReportViewModel.RemoveFavoriteAsync (Resort);
						}
					}
				}, ToolbarItemOrder.Default, 0);

			ToolbarItems.Add (buttonSettings);
		}
	}
}
