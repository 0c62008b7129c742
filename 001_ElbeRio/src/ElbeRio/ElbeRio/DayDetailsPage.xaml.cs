/*
 * Shows one day of a user's activity across tabs: a map route, the day's photos and a chart of lap
 * elevation or lap speed. Each time the page appears, RefreshCommand loads the day's laps, photos
 * and map tracking, but only on the first successful run. The data comes from the signed-in
 * account or from a matching team entry. It then pushes the route to the map, recalculates the
 * view model and rebuilds the chart. Tracking change notifications from the view model also redraw
 * the map and chart, and tapping the chart toggles between elevation and speed.
 */
using ElbeRio.Properties;

using Microcharts;

using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;

using BelroVik;

using SkiaSharp;

using SkiaSharp.Views.Forms;

using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DayDetailsPage : TabbedPage
    {
        /// <summary>
        /// Whose day is shown: null, empty or the current user's id selects the signed-in account's
        /// data, and any other id is looked up among the account's teams.
        /// </summary>
        private string _userId;
        /// <summary>
        /// Also serves as the page's BindingContext; SetPlotModel reads its Laps, and the map is
        /// fed from its Tracking.
        /// </summary>
        private TrackingLocationsReportModel _viewModel;
        private LapDailySummary _lapDailySummary;
        /// <summary>
        /// Set only at the end of a refresh that threw nothing, so a failed first load is retried
        /// on the next appearance, while later refreshes skip loading and only redraw.
        /// </summary>
        private bool _isLoaded = false;

        /// <summary>
        /// Chooses which chart SetPlotModel builds; OnChartTapped flips it between the two values.
        /// </summary>
        private ChartType _currentChart = ChartType.Elevation;
        private bool _isRefreshing;
        /// <summary>
        /// Re-entrancy guard so a SetPlotModel call made while one is already running returns at
        /// once.
        /// </summary>
        private bool _isSettingPlot;

        /// <summary>
        /// The default model is only a placeholder; the constructor assigns a fresh model for this
        /// page before InitializeComponent.
        /// </summary>
        public static readonly BindableProperty PlotProperty = BindableProperty.Create(
            nameof(Plot), typeof(OxyPlot.PlotModel), typeof(DayDetailsPage),
            new OxyPlot.PlotModel { Background = BelroVik.ColorHelpers.Color.AppFrameworkMainColor.ToOxyColor() }, BindingMode.OneWay);

        /// <summary>
        /// SetPlotModel replaces the whole model rather than editing it, then hands the new
        /// instance to the chart view.
        /// </summary>
        public OxyPlot.PlotModel Plot
        {
            get => (OxyPlot.PlotModel)GetValue(PlotProperty);
            set => SetValue(PlotProperty, value);
        }

        /// <summary>
        /// Raises change notification on the page itself, so bindings that observe the page can
        /// follow the busy state.
        /// </summary>
        public bool IsRefreshing
        {
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
            get => _isRefreshing;
        }

        /// <summary>
        /// The getter builds a new Command on every access; each execution sets IsRefreshing for
        /// its whole run, logs any exception, and the finally block clears the flag even on
        /// failure.
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand
        {
            get => new Command(async () =>
                {
                    IsRefreshing = true;
                    try
                    {
                    // Loading happens once per page; on later runs execution falls through to the
                    // map and chart refresh below.
                    if (!_isLoaded)
                    {
                        if (String.IsNullOrEmpty(_userId) || CommonState.Account.IsCurrentUser(_userId))
                        {
                            // загружаем данные по тренировкам для дневного графика
                            await CommonState.Account.LapSummary.LoadLapDetailsAsync(_viewModel.CurrentDate.DateTime);
                            // Keeps only laps whose activityTime falls on the same calendar date
                            // as CurrentDate, so the chart covers exactly this day.
                            _viewModel.Laps =
                                CommonState.Account.LapSummary.LapDetails
                                    .Where(l => l.activityTime.Date == _viewModel.CurrentDate.DateTime.Date);
                            // Summary entry whose runDate matches the day, or null when there is
                            // none.
                            _lapDailySummary = CommonState.Account.LapSummary.Items.FirstOrDefault(l => l.runDate.Date == _viewModel.CurrentDate.DateTime.Date);
                            photosControl.Pics =
                                await CommonState.Account.Pics.LoadDailyPics(CommonState.Account.UserProfile.userId,
                                                                            _viewModel.CurrentDate);
                        }
                        else
                        {
                            // If no team has this userId, no laps or photos are set, but map data
                            // is still loaded below.
                            var team = CommonState.Account.Teams.Items.FirstOrDefault(t => t.userId == _userId);
                            if (team != null)
                            {
                                // загружаем данные по тренировкам для дневного графика
                                await team.LapSummary.LoadLapDetailsAsync(_viewModel.CurrentDate.DateTime);
                                _viewModel.Laps = team.LapSummary.LapDetails.Where(l => l.activityTime.Date == _viewModel.CurrentDate.Date);

                                _viewModel.UserDisplayName = team.displayName;

                                photosControl.Pics =
                                    await CommonState.Account.Pics.LoadDailyPics(_userId,
                                                                             _viewModel.CurrentDate);
                            }
                        }

                        // The view model's loader is given a null user id for the signed-in
                        // account and the explicit id for anyone else.
                        if (String.IsNullOrEmpty(_userId) || CommonState.Account.IsCurrentUser(_userId))
                        {
                            // загружаем данные для карт за текущий день
                            await _viewModel.LoadByDateAsync(null, _viewModel.CurrentDate);
                        }
                        else
                        {
                            // загружаем данные для карт за текущий день
                            await _viewModel.LoadByDateAsync(_userId, _viewModel.CurrentDate);
                        }
                    }

                    //update maps
                    map.Route = _viewModel.Tracking;
                    // Runs on every refresh, not just the first, so the map is redrawn from
                    // whatever Tracking currently holds.
                    map.Refresh();

                    // Recalculate runs before SetPlotModel so that the chart is built from
                    // recalculated data.
                    _viewModel.Recalculate();

                    SetPlotModel();

                    _isLoaded = true;
                    }
                    catch (Exception ex) { Logger.WriteLine(ex); }
                    finally { IsRefreshing = false; }
                });
        }

        /// <summary>
        /// Plot is created before InitializeComponent, but chart is only bound to it afterwards
        /// because chart, a XAML-named element, exists only once InitializeComponent has run.
        /// </summary>
        public DayDetailsPage(string userId, DateTimeOffset dateTimeOffset)
        {
            Plot = new OxyPlot.PlotModel { Background = BelroVik.ColorHelpers.Color.AppFrameworkMainColor.ToOxyColor() };

            InitializeComponent();

            try
            {
                chart.Model = Plot;

                _viewModel = new TrackingLocationsReportModel();

                // Subscribed before CurrentDate is set; the handler ignores every property except
                // Tracking, so setting the date here does not redraw anything.
                _viewModel.PropertyChanged += _viewModel_PropertyChanged;

                _userId = userId;

                _viewModel.CurrentDate = dateTimeOffset;

                BindingContext = _viewModel;

                // Installs the settings toolbar item once; its handler reads map state at tap
                // time.
                UpdateToolbar();

                map.VerticalOptions = LayoutOptions.FillAndExpand;
                map.ShowMulticolorSpeed = true;
                map.IsUserLocationVisible = false;
            }
            catch { }
        }


        /// <summary>
        /// When Tracking changes to a non-null value, the map is repainted and the chart rebuilt,
        /// and the loading text is hidden for good; null values are ignored.
        /// </summary>
        private void _viewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(_viewModel.Tracking) && _viewModel.Tracking != null)
                {
                    //update maps
                    map.Tracking = _viewModel.Tracking;
                    map.Refresh();

                    SetPlotModel();
                    loadingChartText.IsVisible = false;
                }
            }
            catch { }
        }


        /// <summary>
        /// The body only starts the command and returns, so loading finishes after OnAppearing has
        /// returned.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            RefreshCommand.Execute(null);
        }

        /// <summary>
        /// Builds a new PlotModel for _currentChart from the view model's laps. When there are no
        /// laps, nothing changes and the chart keeps its previous model. The guard flag is cleared
        /// after the catch, so an exception inside cannot leave it stuck.
        /// </summary>
        private void SetPlotModel()
        {
            if (_isSettingPlot)
                return;

            _isSettingPlot = true;
            try
            {
                // Min and Max below would throw on an empty sequence, so both branches need at
                // least one lap.
                if (_viewModel != null && _viewModel.Laps != null && _viewModel.Laps.Count() > 0)
                {
                    if (_currentChart == ChartType.Elevation)
                    {
                        Plot = new OxyPlot.PlotModel()
                        {
                            Background = BelroVik.ColorHelpers.Color.AppFrameworkMainColor.ToOxyColor()
                        };
                        Plot.Legends.Add(new OxyPlot.Legends.Legend
                        {
                            LegendPlacement = LegendPlacement.Outside,
                            LegendOrientation = LegendOrientation.Horizontal,
                            LegendPosition = LegendPosition.BottomCenter
                        });
                        Plot.Axes.Add(new LinearAxis()
                        {
                            Position = AxisPosition.Left,
                            Title = Properties.Resources.ElevationGain,
                            Unit = BelroVik.MathHelper.GetMetersUnits(),

                            MaximumPadding = 0.1
                        });
                        Plot.Axes.Add(new DateTimeAxis() { Position = AxisPosition.Bottom, MaximumPadding = 0.1 });

                        // Lowest elevation becomes the series Limit: points above it use Color and
                        // Fill, points below use Color2 and Fill2. For laps at 120, 80 and 150,
                        // Limit is 80 and no point falls below it.
                        var min = _viewModel.Laps.Min(p => p.VerticalTotalConverted);

                        // Sorted by activityTime so the area is drawn left to right in time order.
                        var items = _viewModel.Laps.OrderBy(l => l.activityTime);

                        // DataFieldX and DataFieldY name Lap properties read by reflection, so
                        // renaming LapDateTime or VerticalTotalConverted would leave the series
                        // empty without a compile error.
                        Plot.Series.Add(new TwoColorAreaSeries()
                        {
                            ItemsSource = items,
                            Fill = BelroVik.ColorHelpers.Color.AppFrameworkLightColor.ToOxyColor(),
                            Color = BelroVik.ColorHelpers.Color.AppFrameworkExtraDarkColor.ToOxyColor(),
                            Color2 = BelroVik.ColorHelpers.Color.AppFrameworkHighlightColor.ToOxyColor(),
                            Fill2 = BelroVik.ColorHelpers.Color.AppFrameworkLightHighlightColor.ToOxyColor(),
                            DataFieldX = "LapDateTime",
                            DataFieldY = "VerticalTotalConverted",
                            Limit = min,
                            StrokeThickness = 2,
                            MarkerSize = 1
                        });

                        // Labels the highest point: the first lap holding the maximum sets the
                        // annotation position. For a maximum of 152.37, the text reads 152.4
                        // followed by the meters unit string.
                        var max = _viewModel.Laps.Max(p => p.VerticalTotalConverted);

                        Lap maxEl = _viewModel.Laps.FirstOrDefault(p => p.VerticalTotalConverted == max);

                        Plot.Annotations.Add(new TextAnnotation()
                        {
                            TextPosition = DateTimeAxis.CreateDataPoint(maxEl.LapDateTime, max),
                            Text = String.Format("{0:F1} {1}", max, BelroVik.MathHelper.GetMetersUnits()),
                            Background = BelroVik.ColorHelpers.Color.AppFrameworkExtraDarkColor.ToOxyColor(),
                            TextColor = OxyColors.White,
                            Stroke = OxyColors.Transparent
                        });

                        // The Plot setter only updates the bindable property, so the new model is
                        // also handed to the chart view directly.
                        chart.Model = Plot;
                    }
                    else
                    {
                        // Speed chart, the same layout as the elevation chart but with the speed
                        // axis title and units and with the colour roles swapped.
                        Plot = new OxyPlot.PlotModel()
                        {
                            Background = BelroVik.ColorHelpers.Color.AppFrameworkMainColor.ToOxyColor()
                        };
                        Plot.Legends.Add(new OxyPlot.Legends.Legend
                        {
                            LegendPlacement = LegendPlacement.Outside,
                            LegendOrientation = LegendOrientation.Horizontal,
                            LegendPosition = LegendPosition.BottomCenter
                        });
                        Plot.Axes.Add(new LinearAxis()
                        {
                            Position = AxisPosition.Left,
                            Title = Properties.Resources.Speed,
                            Unit = BelroVik.MathHelper.GetSpeedUnits(),

                            MaximumPadding = 0.1
                        });
                        Plot.Axes.Add(new DateTimeAxis() { Position = AxisPosition.Bottom, MaximumPadding = 0.1 });

                        // Lowest average speed is the Limit, just as the lowest elevation is for
                        // the elevation chart.
                        var min = _viewModel.Laps.Min(p => p.AverageSpeedConverted);

                        var items = _viewModel.Laps.OrderBy(l => l.activityTime);

                        Plot.Series.Add(new TwoColorAreaSeries()
                        {
                            ItemsSource = items,
                            Fill2 = BelroVik.ColorHelpers.Color.AppFrameworkLightColor.ToOxyColor(),
                            Color2 = BelroVik.ColorHelpers.Color.AppFrameworkDarkColor.ToOxyColor(),
                            Color = BelroVik.ColorHelpers.Color.AppFrameworkHighlightColor.ToOxyColor(),
                            Fill = BelroVik.ColorHelpers.Color.AppFrameworkLightHighlightColor.ToOxyColor(),
                            DataFieldX = "LapDateTime",
                            DataFieldY = "AverageSpeedConverted",
                            Limit = min,
                            StrokeThickness = 2,
                            MarkerSize = 1
                        });

                        var max = _viewModel.Laps.Max(p => p.AverageSpeedConverted);

                        // Speed is labelled with two decimals: a maximum of 12.345 becomes 12.35
                        // followed by the speed unit string.
                        Lap maxEl = _viewModel.Laps.FirstOrDefault(p => p.AverageSpeedConverted == max);

                        Plot.Annotations.Add(new TextAnnotation()
                        {
                            TextPosition = DateTimeAxis.CreateDataPoint(maxEl.LapDateTime, max),
                            Text = String.Format("{0:F2} {1}", max, BelroVik.MathHelper.GetSpeedUnits()),
                            Background = BelroVik.ColorHelpers.Color.AppFrameworkHighlightColor.ToOxyColor(),
                            TextColor = OxyColors.White,
                            Stroke = OxyColors.Transparent
                        });

                        chart.Model = Plot;
                    }
                }
            }
            catch (Exception ex) { Logger.WriteLine(ex); }

            // Reached whether or not the build threw, since the catch above swallows the
            // exception.
            _isSettingPlot = false;
        }

        /// <summary>
        /// Rebuilds the toolbar with a single settings item; its action sheet offers workout entry
        /// and map view, with Cancel returning without action.
        /// </summary>
        private void UpdateToolbar()
        {
            ToolbarItems.Clear();
            var itemSettings = new ToolbarItem(
                                    Properties.Resources.Settings,
                                    "ic_action_core_overflow.png",
                                    async () =>
                                    {
                                        // Labels are upper-cased to match how the sheet's entries
                                        // are built, since the selection is compared by exact
                                        // string.
                                        var colorOn = Properties.Resources.ColorSpeedMap.ToUpper() + " +";
                                        var colorOff = Properties.Resources.ColorSpeedMap.ToUpper();

                                        var selection =
                                            await
                                                DisplayActionSheet(Properties.Resources.Menu.ToUpper(),
                                                                   Properties.Resources.Cancel.ToUpper(), null,
                                                                   new[]
                                                                   { 
                                                                       Properties.Resources.EnterWorkout.ToUpper(),
                                                                       Properties.Resources.MapView.ToUpper()
                                                                   });
                                        if (selection == colorOn || selection == colorOff)
                                        {
                                            // The speed colouring is left unchanged while tracking
                                            // is on.
                                            if (CommonState.IsTrackingOn)
                                                return;

                                            map.ShowMulticolorSpeed = !map.ShowMulticolorSpeed;
                                            map.Refresh();
                                            return;
                                        }
                                        else if (selection == Properties.Resources.MapView.ToUpper())
                                        {
                                            // Switches to the maps tab and cycles Street, Hybrid,
                                            // Satellite, back to Street; any other map type is
                                            // left as it is.
                                            CurrentPage = mapsPage;
                                            if (map.MapType == MapType.Street)
                                                map.MapType = MapType.Hybrid;
                                            else if (map.MapType == MapType.Hybrid)
                                                map.MapType = MapType.Satellite;
                                            else if (map.MapType == MapType.Satellite)
                                                map.MapType = MapType.Street;

                                            return;
                                        }
                                        else if (selection == Properties.Resources.EnterWorkout.ToUpper())
                                        {
                                            // Users who have not finished registration are sent to
                                            // the profile page instead of the workout editor.
                                            if (!CommonState.Account.IsRegistrationComplete)
                                            {
                                                await Navigation.PushAsync(new ProfilePage(false, false));
                                                return;
                                            }
                                            await Navigation.PushAsync(new EditActivityPage());

                                            return;
                                        }
                                    });
            ToolbarItems.Add(itemSettings);
        }

        /// <summary>
        /// Each tap flips between elevation and speed and redraws at once; with no laps loaded the
        /// choice is stored but the chart stays as it was.
        /// </summary>
        private void OnChartTapped(object sender, EventArgs args)
        {
            if (_currentChart == ChartType.Elevation)
            {
                _currentChart = ChartType.Speed;
            }
            else
            {
                _currentChart = ChartType.Elevation;
            }

            SetPlotModel();
        }
    }
}
