/*
 * Shows one route's details in tabs: a map of its reduced tracking points, a chart that switches
 * between elevation and speed over distance, report items, route users and an overflow menu of
 * route actions. The constructor binds the page to itself, makes sure the route has a report, then
 * builds the map and an empty placeholder chart. Each time the page appears, OnAppearing loads the
 * detail data, gives the points to the map and rebuilds the chart through SetPlotModel. Chart taps
 * flip _currentChart and rebuild it. The photo menu actions store a path in _filePath, which
 * Refresh, passed to the picture helpers as a callback, reads together with App.CroppedImage.
 */
using System;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelroVik;
using BelroVik.ColorHelpers;
using Xamarin.Forms.Maps;
using System.Linq;
using ElbeRio.Properties;
using Color = BelroVik.ColorHelpers.Color;
using AppResources = ElbeRio.Properties.Resources;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RouteDetailsPage : TabbedPage
    {
        /// <summary>
        /// Created in the constructor; its tracking points are only filled in OnAppearing once
        /// detail data has loaded.
        /// </summary>
        MapView _map;
        string _filePath;
        /// <summary>
        /// Only Elevation and Speed are used; OnChartTapped toggles between them and SetPlotModel
        /// reads this to pick which chart to build.
        /// </summary>
        ChartType _currentChart = ChartType.Elevation;
        /// <summary>
        /// Set for the whole run of SetPlotModel so a nested call returns at once instead of
        /// rebuilding the chart twice.
        /// </summary>
        bool _isSettingPlot;

        /// <summary>
        /// The default PlotModel is built once with the static field, so it is a single shared
        /// instance until the constructor assigns a page's own model.
        /// </summary>
        public static readonly BindableProperty PlotProperty = 
            BindableProperty.Create(propertyName: "Plot", 
            returnType: typeof(PlotModel), 
            declaringType: typeof(RouteDetailsPage), 
            defaultValue: new PlotModel
            {
                Background = Color.AppFrameworkMainColor.ToOxyColor()
            }, 
            defaultBindingMode: BindingMode.OneWay, 
            validateValue: null, 
            propertyChanged: null);

        public PlotModel Plot
        {
            get { return (PlotModel) GetValue(PlotProperty); }
            set { SetValue(PlotProperty, value); }
        }

        /// <summary>
        /// One-way with no change callback, so assigning Route later does not rebuild the map,
        /// chart or toolbar; only the constructor and OnAppearing do that work.
        /// </summary>
        public static readonly BindableProperty RouteProperty =
            BindableProperty.Create(propertyName: "Route",
                returnType: typeof(Route),
                declaringType: typeof(RouteDetailsPage),
                defaultValue: default(Route),
                defaultBindingMode: BindingMode.OneWay,
                validateValue: null,
                propertyChanged: null);



        public Route Route
        {
            get { return (Route)GetValue(RouteProperty); }
            set { SetValue(RouteProperty, value); }
        }

        /// <summary>
        /// route must not be null, because its Report and center coordinates are read right away.
        /// </summary>
        public RouteDetailsPage(Route route)
        {
            InitializeComponent();

            //For the ItemSource databinding
            BindingContext = this;

            Route = route;

            // A report is made only when the route has none; InitRoute fills it from this route so
            // the report list has items to show.
            if (Route.Report == null)
            {
                Route.Report = new ReportingModel();
                Route.Report.InitRoute(Route);
            }

            UpdateToolbar();


            //Map
            _map = new MapView(new MapSpan(new Position(route.centerLat, route.centerLon), 0.1, 0.1))
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                ShowMulticolorSpeed = false,
                IsUserLocationVisible = false
            };

            mapPlaceholder.Children.Add(_map);


            // Chart
            Plot = new PlotModel
            {
                Background = Color.AppFrameworkMainColor.ToOxyColor()
            };

            chart.Model = Plot;

            // The load is started without being awaited, so the constructor returns before the
            // route users are loaded.
            if (Route.RouteUsers == null)
                Route.LoadRouteUsersAsync();
        }

        /// <summary>
        /// Runs on every appearance, so detail data is reloaded and the map and chart are rebuilt
        /// each time the user returns to this page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await Route.LoadDetailDataAsync();
           
            // Load detail data from db and set-up the map
            if (Route.reducedDetails != null)
            {
                // The map gets a new collection built from the reduced points, and Refresh redraws
                // it with them.
                _map.Tracking = new System.Collections.ObjectModel.ObservableCollection<TrackingLocation>(Route.reducedDetails);
                _map.Refresh();
            }
      
            // When there are no points, SetPlotModel changes nothing and the placeholder chart
            // stays.
            SetPlotModel();
        }

        async void reportView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ReportingItem reportItem = e.Item as ReportingItem;

            // Only a pro item tapped without an active season pass opens the store; every other
            // tap does nothing here.
            if (reportItem != null && 
                !CommonState.License.IsActiveSeasonPass &&
                reportItem.IsPro)
            {
                await Navigation.PushAsync(new StorePage());
            }
        }

        async void routeUserView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            IUser user = e.Item as IUser;

            // user is null when the tapped item is not an IUser; it is passed on as it is.
            await this.UserClickedAction(user);
        }

        void OnChartTapped(object sender, EventArgs args)
        {
            if (_currentChart == ChartType.Elevation)
                _currentChart = ChartType.Speed;
            else
                _currentChart = ChartType.Elevation;

            SetPlotModel();
        }

        void OnNameTapped(object sender, EventArgs args)
        {
            // Only the route's owner can rename it; the entry starts with the current display
            // name.
            if (Route.userId == CommonState.Account.UserProfile.userId)
            {
                nameEntry.IsVisible = true;
                nameEntry.Text = Route.displayName;
            }
        }

        async void OnNameEntryCompleted(object sender, EventArgs args)
        {
            // An empty entry leaves the name unchanged; the entry is hidden in both cases.
            if (!string.IsNullOrEmpty(nameEntry.Text))
            {
                Route.name = nameEntry.Text;
                // UpdateAsync is not awaited, so the entry hides before the update finishes.
                CommonState.Account.Routes.UpdateAsync(Route);
            }

            nameEntry.IsVisible = false;
        }

        void SetPlotModel()
        {
            if (_isSettingPlot)
                return;
            _isSettingPlot = true;


            try
            {
                // Min would throw on an empty sequence, so the chart is built only when there is
                // at least one point.
                if (Route != null && Route.reducedDetails != null && Route.reducedDetails.Count() > 0)
                {
                    if (_currentChart == ChartType.Elevation)
                    {
                        // Both branches build the same legend and the same bottom distance axis;
                        // they differ only in the left axis, the Y data field and the order of the
                        // colors.
                        Plot = new PlotModel
                        {
                            Background = Color.AppFrameworkMainColor.ToOxyColor()
                        };
                        Plot.Legends.Add(new Legend
                        {
                            LegendPlacement = LegendPlacement.Outside, 
                            LegendOrientation = LegendOrientation.Horizontal, 
                            LegendPosition = LegendPosition.BottomCenter
                        });

                        Plot.Axes.Add(new LinearAxis
                        {
                            Position = AxisPosition.Left, 
                            Title = AppResources.ElevationGain, 
                            Unit = MathHelper.GetMetersUnits(), 
                            MaximumPadding = 0.1, 
                            IsZoomEnabled = false, 
                            IsPanEnabled = false
                        });
                        Plot.Axes.Add(new LinearAxis
                        {
                            Position = AxisPosition.Bottom, 
                            Title = AppResources.Distance, 
                            Unit = MathHelper.GetDistanceUnit(), 
                            MaximumPadding = 0.1, 
                            IsZoomEnabled = false, 
                            IsPanEnabled = false
                        });

                        // Limit is set to this minimum, so every value is at or above it and the
                        // series draws in Color and Fill. Example: altitudes from 120 to 180 give
                        // a limit of 120, and the whole area is drawn in the extra-dark line over
                        // the light fill.
                        var minValueY = Route.reducedDetails.Min(p => p.AltitudeConverted);

                        // The points are sorted by Time before RecalculateDistance, so the
                        // distance values on the X axis follow the order in which the points were
                        // recorded.
                        var detailData = MathHelper.RecalculateDistance(Route.reducedDetails.OrderBy(l => l.Time));

                        Plot.Series.Add(new TwoColorAreaSeries
                        {
                            ItemsSource = detailData, 
                            Fill = Color.AppFrameworkLightColor.ToOxyColor(), 
                            Color = Color.AppFrameworkExtraDarkColor.ToOxyColor(),
                            Color2 = Color.AppFrameworkHighlightColor.ToOxyColor(),
                            Fill2 = Color.AppFrameworkLightHighlightColor.ToOxyColor(),
                            DataFieldX = "DistanceConverted", 
                            DataFieldY = "AltitudeConverted", 
                            Limit = minValueY, 
                            InterpolationAlgorithm = InterpolationAlgorithms.CatmullRomSpline, 
                            StrokeThickness = 2, 
                            MarkerSize = 1 
                        });

                        // The new model is set both on the bindable Plot property and directly on
                        // the chart view.
                        chart.Model = Plot;
                    }
                         
                    else
                    {
                        Plot = new PlotModel
                        {
                            Background = Color.AppFrameworkMainColor.ToOxyColor()
                        };
                        Plot.Legends.Add(new Legend
                        {
                            LegendPlacement = LegendPlacement.Outside, 
                            LegendOrientation = LegendOrientation.Horizontal, 
                            LegendPosition = LegendPosition.BottomCenter
                        });

                        Plot.Axes.Add(new LinearAxis
                        {
                            Position = AxisPosition.Left, 
                            Title = AppResources.Speed, 
                            Unit = MathHelper.GetSpeedUnits(), 
                            MaximumPadding = 0.1, 
                            IsZoomEnabled = false, 
                            IsPanEnabled = false
                        });
                        Plot.Axes.Add(new LinearAxis
                        {
                            Position = AxisPosition.Bottom, 
                            Title = AppResources.Distance, 
                            Unit = MathHelper.GetDistanceUnit(), 
                            MaximumPadding = 0.1, 
                            IsZoomEnabled = false, 
                            IsPanEnabled = false
                        });

                        // The minimum speed is the limit here too, but the colors are swapped, so
                        // the speed chart draws in the highlight line and light highlight fill.
                        var minValueY = Route.reducedDetails.Min(p => p.SpeedConverted);

                        var detailData = MathHelper.RecalculateDistance(Route.reducedDetails.OrderBy(l => l.Time));

                        Plot.Series.Add(new TwoColorAreaSeries
                        {
                            ItemsSource = detailData, 
                            Fill2 = Color.AppFrameworkLightColor.ToOxyColor(), 
                            Color2 = Color.AppFrameworkExtraDarkColor.ToOxyColor(), 
                            Color = Color.AppFrameworkHighlightColor.ToOxyColor(),
                            Fill = Color.AppFrameworkLightHighlightColor.ToOxyColor(),
                            DataFieldX = "DistanceConverted", 
                            DataFieldY = "SpeedConverted", 
                            Limit = minValueY, 
                            InterpolationAlgorithm = InterpolationAlgorithms.CatmullRomSpline, 
                            StrokeThickness = 2, 
                            MarkerSize = 1 
                        });

                        chart.Model = Plot;
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLine(ex);
            }


            // Reached after both success and a caught error, so the guard is always cleared and
            // later calls can rebuild.
            _isSettingPlot = false;
        }

        void UpdateToolbar()
        {
            // Cleared first so repeated calls leave exactly one overflow item.
            ToolbarItems.Clear();

            if (Route == null)
                return;
            
            ToolbarItem settingsToolbarItem = new ToolbarItem(AppResources.Settings, "ic_action_core_overflow.png", async() => {
                    string menu = null;

                    // Other users' routes offer only the favorite toggle. For the owner, the
                    // favorite toggle is passed as the action sheet's destruction button, and the
                    // privacy, share and photo actions follow it.
                    if (Route.userId != CommonState.Account.UserProfile.userId)
                        menu = await DisplayActionSheet(AppResources.Menu.ToUpper(), AppResources.Cancel.ToUpper(), null, CommonState.Account.Routes.IsFavorite(Route) ? AppResources.ButtonDelFav.ToUpper() : AppResources.ButtonAddFav.ToUpper());
                    else
                        menu = await DisplayActionSheet(AppResources.Menu.ToUpper(), AppResources.Cancel.ToUpper(), CommonState.Account.Routes.IsFavorite(Route) ? AppResources.ButtonDelFav.ToUpper() : AppResources.ButtonAddFav.ToUpper(), Route.isPrivate ? AppResources.Reveal.ToUpper() : AppResources.Hide.ToUpper(), AppResources.ButtonShare.ToUpper(), AppResources.TakePicture.ToUpper(), AppResources.PhotoLibrary.ToUpper());

                    // The choice is matched by comparing against the same upper-cased resource
                    // strings, so labels must stay distinct after upper-casing; Cancel matches no
                    // branch and does nothing.
                    if (menu == AppResources.ButtonAddFav.ToUpper())
                    { // Favorite
                        if (Route != null)
                            await CommonState.Account.Routes.AddFavoriteAsync(Route);
                    }
                    else if (menu == AppResources.ButtonDelFav.ToUpper())
                    { // Unfavorite
                        if (Route != null)
                            await CommonState.Account.Routes.DelFavoriteAsync(Route);
                    }
                    else if (menu == AppResources.Hide.ToUpper())
                    { // Hide
                        // Hiding asks for confirmation first; revealing below does not.
                        if (await DisplayAlert(AppResources.Hide, AppResources.HideRouteDescription, AppResources.OK, AppResources.Cancel))
                        {
                            Route.isPrivate = !Route.isPrivate;

                            // The route list is saved first; UpdateAsync is called only when the
                            // route already has an id.
                            await CommonState.Account.Routes.SaveUserRoutesAsync();

                            if (Route.id != null)
                                await CommonState.Account.Routes.UpdateAsync(Route);
                        }
                    }
                    else if (menu == AppResources.Reveal.ToUpper())
                    {
                        Route.isPrivate = !Route.isPrivate;

                        await CommonState.Account.Routes.SaveUserRoutesAsync();

                        if (Route.id != null)
                            await CommonState.Account.Routes.UpdateAsync(Route);
                    }
                    else if (menu == AppResources.TakePicture.ToUpper())
                    {
                        // Refresh is handed to the helper as a callback; the returned path is kept
                        // for Refresh to use when it opens the photo page.
                        string filePath = await this.TakePictureAsync(Refresh);
                        _filePath = filePath;
                    }
                    else if (menu == AppResources.PhotoLibrary.ToUpper())
                    {
                        string filePath = await this.LoadPictureAsync(Refresh);
                        _filePath = filePath;
                    }
                    else if (menu == AppResources.ButtonShare.ToUpper())
                    {
                        await this.ShareRouteAsync(Route);
                    }
                });

            ToolbarItems.Add(settingsToolbarItem);

        }

        async void startButton_Click(object sender, EventArgs e)
        {
            // The route is recorded as the shared selected route before the startTracking message
            // is sent, so a subscriber can read it from either place.
            CommonState.Account.Routes.selectedRoute = Route;
            MessagingCenter.Send<Page, object[]>(this, "startTracking", new object[] { Route });
        }

        async void Refresh()
        {   
            try
            {
                // A photo page opens only when both a cropped image and a stored path exist,
                // stamped with the current time; any exception from it is caught and ignored.
                if (App.CroppedImage != null && _filePath != null) 
                    await Navigation.PushAsync(new PhotoDetailsPage(App.CroppedImage, DateTimeOffset.Now, _filePath, Route));
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// These three handlers call the same favorite and share operations as the overflow menu,
        /// without the menu or its owner check.
        /// </summary>
        async void unfavorite_Click(object sender, EventArgs e)
        {   
            await CommonState.Account.Routes.DelFavoriteAsync(Route);
        }

        async void favorite_Click(object sender, EventArgs e)
        {
            await CommonState.Account.Routes.AddFavoriteAsync(Route);
        }

        async void share_Click(object sender, EventArgs e)
        {
            await this.ShareRouteAsync(Route);
		}
    }
}
