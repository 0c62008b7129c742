/*
 * Shows a user's daily activity history as a list and an OxyPlot bar chart, with a second tab
 * listing saved routes. Each time the page appears, the history refresh command picks a lap
 * summary source. That source is either the signed-in account's own summary or, after loading, the
 * summary of the team member whose userId matches. UpdateDefaultView then hands off to the method
 * for the current report view. Those methods fill listView newest-first and keep an oldest-first
 * copy that SetChart uses to rebuild the plot from scratch. Tapping the chart flips between
 * distance and elevation, and a toolbar action sheet switches the period, pages back through older
 * days or opens workout entry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using BelroVik;
using System.Collections.ObjectModel;
using Microcharts;
using SkiaSharp;
using Microcharts.Forms;
using OxyPlot.Annotations;
using Color = BelroVik.ColorHelpers.Color;


namespace ElbeRio {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryPage : TabbedPage {
        /// <summary>
        /// Default value is a blank model with the app's main background colour; the constructor
        /// replaces it, and SetChart replaces it again on every rebuild.
        /// </summary>
        public static readonly BindableProperty PlotProperty =
            BindableProperty.Create("Plot", typeof(PlotModel), typeof(HistoryPage), new PlotModel { Background = Color.AppFrameworkMainColor.ToOxyColor()  }, BindingMode.OneWay);

        /// <summary>
        /// Whose history is shown: its userId decides between the own-account and team-member
        /// paths, and its name becomes the day details page title.
        /// </summary>
        private IUser _user;
        /// <summary>
        /// Source of all list and chart data; it stays null until RefreshHistoryCommand finds a
        /// summary, and every period method and OnMore do nothing while it is null.
        /// </summary>
        private LapDailySummaryModel _lapSummary;
        private bool _isLoaded = false, _isLoading = false;
        /// <summary>
        /// Both are set together by the week, month and last-30 methods: the descending copy feeds
        /// the list, and the ascending copy gives chart categories and bars in left-to-right date
        /// order.
        /// </summary>
        IEnumerable<LapDailySummary> _currentData, _currentDataSorted;

        public PlotModel Plot {
            get { return (PlotModel)GetValue(PlotProperty); }
            set { SetValue(PlotProperty, value); }
        }

        /// <summary>
        /// Starts as Distance, the first enum value, which matches the initial title, unit and
        /// value field below.
        /// </summary>
        ChartType currentChart;
        enum ChartType { Distance, Elevation };
        /// <summary>
        /// Raises a change notification so bindings on this page, whose BindingContext is the page
        /// itself, see each update.
        /// </summary>
        public bool IsRefreshing {
            get => _isRefreshing;
            set {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        bool _isRefreshing = false;

        /// <summary>
        /// A new Command is built on every read. Routes are loaded only when the list is null or
        /// empty; otherwise the existing list is just rebound.
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand => new Command(async () => {
            IsRefreshing = true;
            if (CommonState.Account.Routes.UserRoutes == null || CommonState.Account.Routes.UserRoutes.Count == 0) {
                await CommonState.Account.Routes.LoadRefreshHistory(false);
            }
            routesView.ItemsSource = CommonState.Account.Routes.UserRoutes;
            IsRefreshing = false;
        });


        public bool IsHistoryRefreshing {
            get => _isHistoryRefreshing;
            set {
                _isHistoryRefreshing = value;
                OnPropertyChanged(nameof(IsHistoryRefreshing));
            }
        }

        bool _isHistoryRefreshing = false;

        /// <summary>
        /// For the own account this reuses the account's LapSummary and reloads location sources
        /// only when online. For another user it loads the matching team member, then its lap
        /// summary and location sources. With no match, _lapSummary keeps its previous value.
        /// </summary>
        public System.Windows.Input.ICommand RefreshHistoryCommand => new Command(async () => {
            IsHistoryRefreshing = true;
            if (CommonState.Account.IsCurrentUser(_user.userId)) {
                _lapSummary = CommonState.Account.LapSummary;
                if (CommonState.IsOnline) {
                    await CommonState.Account.AllTracking.LocationSources.LoadAsync();
                }
            } else {
                // Every item is cast to Team, so an item of another type throws
                // InvalidCastException.
                var friend = CommonState.Account.Teams.Items.FirstOrDefault((t) => ((Team)t).userId == _user.userId);
                if (friend != null) {
                    await friend.LoadAsync();
                    await friend.LapSummary.Load(true);
                    await friend.Tracking.LocationSources.LoadAsync();
                    _lapSummary = friend.LapSummary;
                }
            }
            // Redraws with whichever report view is current, so a period chosen from the toolbar
            // survives a refresh.
            UpdateDefaultView(_currentReportView);

            IsHistoryRefreshing = false;
        });


        ReportViewTypes _currentReportView = ReportViewTypes.Week;
        string currentChartTitle = ElbeRio.Properties.Resources.Distance;
        /// <summary>
        /// The converter is called with a null value only to obtain the unit label text.
        /// </summary>
        string currentUnit = (string)new DistanceUnitConverter().Convert(null, typeof(string), null, null);
        string currentValueField = "DistanceDisplayConverted";
        /// <summary>
        /// Prefix of the x-axis title; SetChart appends the shown date range.
        /// </summary>
        string _currentXaxesTitle = ElbeRio.Properties.Resources.Last+"30";
        /// <summary>
        /// Page size for GetNext; OnMore sets it to match the period being paged.
        /// </summary>
        int take = 30;
        /// <summary>
        /// The routes tab loads lazily: the first time it becomes current with no routes yet,
        /// RefreshCommand runs. History data is not loaded here; OnAppearing does that.
        /// </summary>
        public HistoryPage(IUser user, ReportViewTypes reportView) {
            InitializeComponent();

            CurrentPageChanged += (sender, e) => {

                if (CurrentPage == routesPage) {
                    if(CommonState.Account.Routes.UserRoutes == null||CommonState.Account.Routes.UserRoutes.Count==0) {
                        RefreshCommand.Execute(null);
                    }
                }
            };

            Plot = new PlotModel() {
                Background = Color.AppFrameworkMainColor.ToOxyColor()
            };

            BindingContext = this;
            _user = user;
            _currentReportView = reportView;
            currentUnit = (string)new DistanceUnitConverter().Convert(null, typeof(string), null, null);
            UpdateToolbar();
        }

        /// <summary>
        /// Only LapDailySummary items with a userId open day details; Lap items shown by ToToday
        /// cast to null and are ignored.
        /// </summary>
        void listView_ItemTapped(object sender, ItemTappedEventArgs e) {
            var item = e.Item as BelroVik.LapDailySummary;
            if (item != null &&  !string.IsNullOrEmpty(item.userId)) {
                Navigation.PushAsync(new DayDetailsPage(item.userId, item.runDate)  {Title = _user.name});
            }
        }

        /// <summary>
        /// Number of days already paged past; it grows with each More and goes back to 0 when a
        /// page comes back empty.
        /// </summary>
        int skip = 0;
        /// <summary>
        /// Moves back by one period length. From the toolbar the view is always Last30: skip 0
        /// becomes 30 with take 30, then 60, and so on. Week would step by 7 and Month by 31, and
        /// Today returns without paging.
        /// </summary>
        void OnMore() {
            if (_lapSummary != null) {
                switch (_currentReportView) {
                    case ReportViewTypes.Today:
                        return;
                    case ReportViewTypes.Week:
                        skip += 7;
                        take = 7;
                        break;
                    case ReportViewTypes.Month:
                        skip += 31;
                        take = 31;
                        break;
                    case ReportViewTypes.Last30:
                        skip += 30;
                        take = 30;
                        break;
                }
                // When no older days remain, paging wraps to the newest page so the list is never
                // left stale.
                if (!GetNext()) {

                    skip = 0;
                    GetNext();
                } 
                   
            }

        }

        /// <summary>
        /// Replaces only the list; the chart and _currentData stay as they were. It returns false
        /// on null or empty data so the caller can wrap.
        /// </summary>
        bool GetNext() {
            var data = _lapSummary.GetLapSummaryNext(skip,take);
            if(data != null&&data.Count()>0) {
                listView.ItemsSource = new ObservableCollection<LapDailySummary>(data.OrderByDescending((l) => l.runDate));
                return true;
            }
            return false;
        }


        /// <summary>
        /// Runs the refresh on every appearance, including after returning from pushed pages;
        /// Execute is not awaited.
        /// </summary>
        async protected override void OnAppearing() {
            base.OnAppearing();

            RefreshHistoryCommand.Execute(null);


        }



        /// <summary>
        /// Each report view value calls its own fill method; any other value changes nothing.
        /// </summary>
        public void UpdateDefaultView(ReportViewTypes defaultView) {
                switch (defaultView) {
                    case ReportViewTypes.Today:
                        ToToday();
                        break;
                    case ReportViewTypes.Week:
                        ToWeek();
                        break;
                    case ReportViewTypes.Month:
                        ToMonth();
                        break;
                    case ReportViewTypes.Last30:
                        ToLast30();
                        break;

                }
         }

        /// <summary>
        /// Lists individual Lap items newest activityTime first. It leaves the chart and
        /// _currentData untouched, so the chart keeps the last period drawn.
        /// </summary>
        void ToToday() {
            if (_lapSummary != null) {
                var data = _lapSummary.TodayLaps;
                if (data != null && data.Count() > 0) {
                    listView.ItemsSource = new ObservableCollection<Lap>(data.OrderByDescending((l)=>l.activityTime));
                    
                }
            }
        }

        /// <summary>
        /// Null or empty week data leaves the previous list and chart in place.
        /// </summary>
        void ToWeek() {
            if (_lapSummary != null) {
                var data = _lapSummary.LapSummaryWeek;
                if (data != null && data.Count() > 0) {
                    _currentData = new ObservableCollection<LapDailySummary>(data.OrderByDescending((l) => l.runDate));
                    _currentDataSorted = new ObservableCollection<LapDailySummary>(data.OrderBy((l) => l.runDate));
                    listView.ItemsSource = _currentData;
                    SetChart();

                }
            }
        }

        /// <summary>
        /// Same flow as ToWeek, fed by the month summary.
        /// </summary>
        void ToMonth() {
            if (_lapSummary != null) {
                var data = _lapSummary.LapSummaryMonth;
                if (data != null && data.Count() > 0) {
                    _currentData = new ObservableCollection<LapDailySummary>(data.OrderByDescending((l) => l.runDate));
                    _currentDataSorted = new ObservableCollection<LapDailySummary>(data.OrderBy((l) => l.runDate));
                    listView.ItemsSource = _currentData;
                    SetChart();
                }
            }
        }

        /// <summary>
        /// Same flow as ToWeek, fed by the last-30 summary.
        /// </summary>
        void ToLast30() {
            if (_lapSummary != null) {
                var data = _lapSummary.LapSummaryLast30;
                if (data != null && data.Count() > 0) {
                    _currentData =new ObservableCollection<LapDailySummary>( data.OrderByDescending((l) => l.runDate));
                    _currentDataSorted = new ObservableCollection<LapDailySummary>(data.OrderBy((l) => l.runDate));
                    listView.ItemsSource = _currentData;
                    SetChart();
                }
            }
        }

        /// <summary>
        /// Builds a new PlotModel each time rather than changing the bound one, then assigns it to
        /// both Plot and chart.Model. Any exception is logged and the earlier chart stays, for
        /// example when no period data has loaded yet and _currentDataSorted is null.
        /// </summary>
        void SetChart() {

            try {

        
                var newPlot = new PlotModel();

                newPlot.Background = Color.AppFrameworkMainColor.ToOxyColor();
                Plot = newPlot;

                // axes
                var catAxis = new CategoryAxis();
                Plot.Axes.Add(catAxis);
                catAxis.Position = AxisPosition.Bottom;
                catAxis.IsZoomEnabled = false;
                catAxis.IsPanEnabled = false;
                catAxis.GapWidth = 0.1;

                catAxis.MaximumPadding = 0.0;
                catAxis.MinimumPadding = 0.0;

                catAxis.MinorStep = 1;
                catAxis.MajorStep = 1;
                catAxis.Title = _currentXaxesTitle;

                catAxis.MinorStep = 1;
                // One category per day, in ascending date order, so label index n lines up with
                // bar n from the same collection.
                catAxis.Labels.AddRange(_currentDataSorted.Select(x=>String.Format("{0:MMM dd}",x.runDate.Date)));
                // The range endpoints are the smallest and largest formatted label strings.
                catAxis.Title = catAxis.Title + ": "+_currentDataSorted.Min((x)=>String.Format("{0:MMM dd}", x.runDate.Date))+"-"+ _currentDataSorted.Max((x) => String.Format("{0:MMM dd}", x.runDate.Date));

                // Label spacing per period: every day for a week, every fifth day for a month, and
                // every third or fourth for last 30.
                switch(_currentReportView) {
                    case ReportViewTypes.Week:
                        catAxis.MajorStep = 1;
                        var weekDays = _currentDataSorted.ToList();
                        // The axis position is rounded to an index; positions outside the data
                        // give no label, and others give the first two letters of the English
                        // DayOfWeek name, for example Monday becomes "Mo".
                        catAxis.LabelFormatter = (x) => {
                            var index = (int)Math.Round(x);
                            if (index < 0 || index >= weekDays.Count) {
                                return string.Empty;
                            }
                            return weekDays[index].runDate.DayOfWeek.ToString().Substring(0,2);
                        };
                        break;
                    case ReportViewTypes.Month:
                        catAxis.MajorStep = 5;
                        break;
                    case ReportViewTypes.Last30:
                        // Fewer than 10 days gives a label every 3rd day; for example, 25 days
                        // gives one every 4th.
                        if(_currentDataSorted.Count() <10) {
                            catAxis.MajorStep = 3;
                            catAxis.MinorStep = 1;
                        } else {
                            catAxis.MajorStep = 4;
                        }
                        catAxis.MinorStep = 1;
                        break;
                }

                // Zero bottom padding keeps the bars on the axis floor, and 6% top padding leaves
                // headroom above the tallest bar.
                var valueAxes = new LinearAxis();
                Plot.Axes.Add(valueAxes);
                valueAxes.Position = AxisPosition.Left;
                valueAxes.IsZoomEnabled = false;
                valueAxes.IsPanEnabled = false;
                valueAxes.Title = currentChartTitle;
                valueAxes.Unit = currentUnit;
                valueAxes.MaximumPadding = 0.06;
                valueAxes.MinimumPadding = 0;

                // OxyPlot reads the property named by currentValueField from each item, so that
                // name must exist on LapDailySummary.
                var series1 = new BarSeries();
                Plot.Series.Add(series1);
                series1.ItemsSource = _currentDataSorted;
                series1.Title = currentChartTitle;
                series1.ValueField = currentValueField;
                series1.IsVisible = true;
                series1.StrokeThickness = 1;

                // The fill colour tells the two chart types apart.
                if (currentChart == ChartType.Distance) {
                    series1.FillColor = Color.AppFrameworkLightColor.ToOxyColor();
                }
                if (currentChart == ChartType.Elevation) {
                    series1.FillColor = Color.AppFrameworkLightHighlightColor.ToOxyColor();
                }


                Plot.InvalidatePlot(true);

                foreach (var a in Plot.Series.OfType<BarSeries>()) {
                    var m = a.MaxY;
                }


                Plot.Annotations.Add(new TextAnnotation() {
                    TextPosition = new DataPoint(60, 60),
                    Text = "TextAnnotation",
                    ToolTip = "This is a tool tip for the TextAnnotation",
                });


                // The no-data test uses the raw distance and vertical fields, not the displayed
                // field. The annotation appears only when both maxima are 0.
                var max = _currentDataSorted.Max((l) => l.vertical);

                if (_currentDataSorted.Max((l) => l.distance) == 0 && max == 0) {
                    series1.BaseValue = 0;
                    Plot.Annotations.Add(new TextAnnotation() {
                        TextPosition = new DataPoint(20, 20),
                        Text = "NO DATA",
                        ToolTip = "This is a tool tip for the TextAnnotation",
                    });
                } else {
                    // Elevation axis labels are shown as fractions of 1000 marked with K.
                    if (currentChart == ChartType.Elevation) {
                        valueAxes.FormatAsFractions = true;
                        valueAxes.FractionUnit = 1000;
                        valueAxes.FractionUnitSymbol = "K";
                    }
                }




                // Clears any earlier axis state so ranges are worked out for the new data before
                // display.
                Plot.ResetAllAxes();
                chart.Model = Plot;
                chart.Model.InvalidatePlot(true);
            } catch (Exception ex) {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Switches title, chart type, value field and unit together so they stay consistent;
        /// callers must run SetChart afterwards to redraw.
        /// </summary>
        void SwitchChartType() {
            if(currentChart == ChartType.Distance) {
                currentChartTitle = ElbeRio.Properties.Resources.Elevation;
                currentChart = ChartType.Elevation;
                currentValueField = "VerticalTotalConverted";
                currentUnit = (string)new MetersUnitConverter().Convert(null, typeof(string), null, null);
            } else if(currentChart == ChartType.Elevation) {
                currentChartTitle = ElbeRio.Properties.Resources.Distance;
                currentChart = ChartType.Distance;
                currentValueField = "DistanceDisplayConverted";
                currentUnit = (string)new DistanceUnitConverter().Convert(null, typeof(string), null, null);

            }
        }



        /// <summary>
        /// Rebuilds a single overflow item that opens an action sheet. The chosen text is compared
        /// with upper-cased resource strings, so the buttons and the comparisons must use the same
        /// ToUpper forms. Cancel or dismissal matches no branch and changes nothing.
        /// </summary>
        private void UpdateToolbar() {
                ToolbarItems.Clear();

                var settingsToolbarItem =
                    new ToolbarItem(ElbeRio.Properties.Resources.Settings, "ic_action_core_overflow.png", async () => {
                        var result =
                         await DisplayActionSheet(ElbeRio.Properties.Resources.Menu.ToUpper(), ElbeRio.Properties.Resources.Cancel.ToUpper(), null, ElbeRio.Properties.Resources.Week.ToUpper(), ElbeRio.Properties.Resources.Month.ToUpper(), ElbeRio.Properties.Resources.Last.ToUpper(), ElbeRio.Properties.Resources.More.ToUpper(),ElbeRio.Properties.Resources.EnterWorkout.ToUpper());
                        if (result == ElbeRio.Properties.Resources.Today.ToUpper()) {
                            _currentReportView = ReportViewTypes.Today;
                            ToToday();
                        } else if (result == ElbeRio.Properties.Resources.Week.ToUpper()) {
                            // The view and the axis title are set before the fill method so that
                            // SetChart picks them up.
                            _currentReportView = ReportViewTypes.Week;
                            _currentXaxesTitle = ElbeRio.Properties.Resources.Week;
                            ToWeek();
                        } else if (result == ElbeRio.Properties.Resources.Month.ToUpper()) {
                            _currentReportView = ReportViewTypes.Month;
                            _currentXaxesTitle = ElbeRio.Properties.Resources.Month;
                            ToMonth();
                        } else if (result == ElbeRio.Properties.Resources.Last.ToUpper()) {
                            _currentReportView = ReportViewTypes.Last30;
                            _currentXaxesTitle = ElbeRio.Properties.Resources.Last + "30";
                            ToLast30();
                        } else if (result == ElbeRio.Properties.Resources.More.ToUpper()) {
                            // Forces Last30 so OnMore pages in 30-day steps; skip carries over
                            // between More taps.
                            _currentReportView = ReportViewTypes.Last30;
                            OnMore();
                        } else if (result == ElbeRio.Properties.Resources.EnterWorkout.ToUpper()) {
                            // Workout entry needs completed registration; otherwise the profile
                            // page opens instead.
                            if (CommonState.Account.IsRegistrationComplete)
                                await Navigation.PushAsync(new EditActivityPage());
                            else await Navigation.PushAsync(new ProfilePage(false, false));
                        }
                    });

                ToolbarItems.Add(settingsToolbarItem);
             
        }

        /// <summary>
        /// Toggles the chart type, then rebuilds the chart from the current sorted data.
        /// </summary>
        private void OnChartTapped(object sender, EventArgs args) {
            SwitchChartType();
            SetChart();
        }

        /// <summary>
        /// Only Route items open route details.
        /// </summary>
        async void routesView_ItemTapped(object sender, ItemTappedEventArgs e) {
            var item = e.Item as BelroVik.Route;
            if(item != null) {
                await Navigation.PushAsync(new RouteDetailsPage(item));
            }
        }
    }
}
