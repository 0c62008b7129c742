/*
 * Builds a tabbed sensor-details screen in code. InitializeComponent creates the named controls,
 * registers them in a name scope, binds them through converters and wires their event handlers. It
 * then adds a Sensor tab and a History tab. The constructor then re-reads each control by name
 * into its field, so InitializeComponent must run first.
 */
using Microcharts.Forms;
using BelroVik;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorDetailsPage : TabbedPage
    {
        private ContentPage sensorPage;
        private Picker tagPicker;
        private ListView reportView, sensorTurnsView, sensorJumpsView, sensorSummaryView;
        private Label chartTitle;

        public SensorDetailsPage()
        {
            InitializeComponent();            
            this.sensorPage = this.FindByName<ContentPage>("sensorPage");
            this.tagPicker = this.FindByName<Picker>("tagPicker");
			this.reportView = this.FindByName<ListView>("reportView");
            this.chartTitle = this.FindByName<Label>("chartTitle");
            this.sensorTurnsView = this.FindByName<ListView>("sensorTurnsView");
            this.sensorJumpsView = this.FindByName<ListView>("sensorJumpsView");
            this.sensorSummaryView = this.FindByName<ListView>("sensorSummaryView");
        }

        private void InitializeComponent()
        {
            var sensorIconConverter = new SensorIconConverter();
            var toLowerConverter = new ToLowerConverter();

            sensorPage = new ContentPage { StyleId = "sensorPage" };
            tagPicker = new Picker { StyleId = "tagPicker" };
            reportView = new ListView { StyleId = "reportView" };
            chartTitle = new Label { StyleId = "chartTitle" };
            sensorTurnsView = new ListView { StyleId = "sensorTurnsView" };
            sensorJumpsView = new ListView { StyleId = "sensorJumpsView" };
            sensorSummaryView = new ListView { StyleId = "sensorSummaryView" };

            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("sensorPage", sensorPage);
            nameScope.RegisterName("tagPicker", tagPicker);
            nameScope.RegisterName("reportView", reportView);
            nameScope.RegisterName("chartTitle", chartTitle);
            nameScope.RegisterName("sensorTurnsView", sensorTurnsView);
            nameScope.RegisterName("sensorJumpsView", sensorJumpsView);
            nameScope.RegisterName("sensorSummaryView", sensorSummaryView);

            Resources = new ResourceDictionary
            {
                { "rowHeight", new OnPlatform<int> { iOS = 75, Android = 75, WinPhone = 85 } },
                { "BooleanNegativeToVisibilityConverter", new BooleanNegativeToVisibilityConverter() },
                { "ToUpperConverter", new ToUpperConverter() },
                { "ToLowerConverter", toLowerConverter },
                { "SensorIconConverter", sensorIconConverter },
                { "SensorTagConverter", new SensorTagConverter() },
                { "SensorTypesIconConverter", new SensorTypesIconConverter() },
                { "MetersConverter", new MetersConverter() }
            };
            this.SetBinding(Page.TitleProperty, "Sensor.Instance.Name");

            // Sensor tab
            sensorPage.Title = ProvideText(new TranslateTitleExtension { Title = "Sensor" });
            sensorPage.Icon = "tab_map.png";

            var sensorGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(150) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var headerGrid = new Grid
            {
                BackgroundColor = AppConstants.AppFrameworkDarkColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(60) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };

            var sensorIconLabel = new Label
            {
                FontSize = 24,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = new OnPlatform<string> { iOS = "winter", Android = "winter.ttf#winter" }
            };
            sensorIconLabel.SetBinding(Label.TextProperty, "Sensor.Instance", converter: sensorIconConverter);
            headerGrid.Children.Add(sensorIconLabel);

            var sensorNameLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 2, 2, 0),
                FontSize = 12,
                TextColor = Color.White
            };
            sensorNameLabel.SetBinding(Label.TextProperty, "Sensor.Instance.Name", BindingMode.OneWay);
            Grid.SetColumn(sensorNameLabel, 1);
            headerGrid.Children.Add(sensorNameLabel);

            tagPicker.TextColor = Color.White;
            tagPicker.BackgroundColor = AppConstants.AppFrameworkDarkColor;
            tagPicker.VerticalOptions = LayoutOptions.Center;
            tagPicker.Title = ProvideText(new TranslateExtension { Text = "Tag" });
            tagPicker.SelectedIndexChanged += tagPicker_SelectedIndexChanged;
            tagPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            Grid.SetColumn(tagPicker, 2);
            headerGrid.Children.Add(tagPicker);

            sensorGrid.Children.Add(headerGrid);

            var spotlightGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(80) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetRow(spotlightGrid, 1);

            var spotlightIconLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = AppConstants.AppFrameworkLightColor,
                HorizontalOptions = LayoutOptions.Center,
                FontFamily = new OnPlatform<string> { iOS = "winter", Android = "winter.ttf#winter" },
                FontSize = new OnPlatform<double> { iOS = 42, Android = 52, WinPhone = 52 }
            };
            spotlightIconLabel.SetBinding(Label.TextProperty, "Report.Spotlight.DisplayIcon");
            spotlightGrid.Children.Add(spotlightIconLabel);

            var spotlightLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(spotlightLayout, 1);

            var spotlightValueLayout = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0
            };

            var spotlightValueLabel = new Label
            {
                TextColor = AppConstants.AppFrameworkExtraDarkColor,
                FontSize = new OnPlatform<double> { iOS = 52, Android = 60, WinPhone = 60 }
            };
            spotlightValueLabel.SetBinding(Label.TextProperty, "Report.Spotlight.DisplayValue");
            spotlightValueLayout.Children.Add(spotlightValueLabel);

            var spotlightTitleLabel = new Label
            {
                TextColor = AppConstants.AppFrameworkMainColor,
                Font = Font.SystemFontOfSize(NamedSize.Medium)
            };
            spotlightTitleLabel.SetBinding(Label.TextProperty, "Report.Spotlight.Title", converter: toLowerConverter);
            spotlightValueLayout.Children.Add(spotlightTitleLabel);

            spotlightLayout.Children.Add(spotlightValueLayout);

            var spotlightUnitLayout = new StackLayout
            {
                Padding = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center
            };

            var spotlightUnitLabel = new Label
            {
                TextColor = AppConstants.AppFrameworkMainColor,
                Font = Font.SystemFontOfSize(NamedSize.Small)
            };
            spotlightUnitLabel.SetBinding(Label.TextProperty, "Report.Spotlight.DisplayUnit");
            spotlightUnitLayout.Children.Add(spotlightUnitLabel);

            spotlightLayout.Children.Add(spotlightUnitLayout);
            spotlightGrid.Children.Add(spotlightLayout);

            var syncLayout = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(syncLayout, 2);

            var lastSyncLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = AppConstants.AppFrameworkMainColor,
                HorizontalOptions = LayoutOptions.Center
            };
            lastSyncLabel.SetBinding(Label.TextProperty, "Sensor.Instance.LastSync", BindingMode.OneWay, stringFormat: "{0:d}");
            syncLayout.Children.Add(lastSyncLabel);

            var syncButton = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                BackgroundColor = AppConstants.AppFrameworkDarkColor,
                Text = "\uF021",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                BorderRadius = 35,
                HeightRequest = 70,
                WidthRequest = 70,
                BorderWidth = 0,
                BorderColor = Color.Transparent,
                FontFamily = new OnPlatform<string> { iOS = "FontAwesome", Android = "fontawesome.ttf#FontAwesome" }
            };
            syncButton.Clicked += sync_Clicked;
            syncLayout.Children.Add(syncButton);

            var syncLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = AppConstants.AppFrameworkMainColor,
                Text = ProvideText(new TranslateExtension { Text = "Sync" }),
                HorizontalOptions = LayoutOptions.Center
            };
            syncLayout.Children.Add(syncLabel);

            spotlightGrid.Children.Add(syncLayout);
            sensorGrid.Children.Add(spotlightGrid);

            var summaryChartsGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                }
            };
            Grid.SetRow(summaryChartsGrid, 2);
            var summaryChartTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            summaryChartTap.Tapped += OnSummaryChartTapped;
            summaryChartsGrid.GestureRecognizers.Add(summaryChartTap);

            var stressChartView = new ChartView
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(0)
            };
            stressChartView.SetBinding(ChartView.ChartProperty, "StressChart", BindingMode.OneWay);
            summaryChartsGrid.Children.Add(stressChartView);

            var maxVsAvgChartView = new ChartView
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(0)
            };
            maxVsAvgChartView.SetBinding(ChartView.ChartProperty, "MaxVsAvgChart", BindingMode.OneWay);
            Grid.SetColumn(maxVsAvgChartView, 1);
            summaryChartsGrid.Children.Add(maxVsAvgChartView);

            sensorGrid.Children.Add(summaryChartsGrid);

            reportView.VerticalOptions = LayoutOptions.FillAndExpand;
            reportView.RowHeight = 70;
            reportView.SetBinding(ListView.ItemsSourceProperty, "Sensor.Report.ItemsGrouped", BindingMode.OneWay);
            reportView.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
            reportView.IsPullToRefreshEnabled = true;
            reportView.IsGroupingEnabled = true;
            reportView.GroupDisplayBinding = new Binding("Key");
            reportView.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
            reportView.ItemTapped += reportView_ItemTapped;
            reportView.GroupHeaderTemplate = CreateHeaderTemplate();
            reportView.ItemTemplate = CreateValueTemplate();
            Grid.SetRow(reportView, 3);
            sensorGrid.Children.Add(reportView);

            sensorPage.Content = sensorGrid;
            Children.Add(sensorPage);

            // History tab
            var historyPage = new ContentPage
            {
                Title = ProvideText(new TranslateTitleExtension { Title = "History" }),
                Icon = "tab_chart.png"
            };

            var historyGrid = new Grid
            {
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition { Height = new GridLength(7, GridUnitType.Star) }
                }
            };

            var chartGrid = new Grid
            {
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var chartTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            chartTap.Tapped += OnChartTapped;
            chartGrid.GestureRecognizers.Add(chartTap);

            var historyChartView = new ChartView { Margin = new Thickness(0) };
            historyChartView.SetBinding(ChartView.ChartProperty, "ChartData", BindingMode.OneWay);
            chartGrid.Children.Add(historyChartView);

            historyGrid.Children.Add(chartGrid);

            var chartTitleGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = AppConstants.AppFrameworkDarkColor
            };
            Grid.SetRow(chartTitleGrid, 1);

            chartTitle.Text = ProvideText(new TranslateExtension { Text = "Jumps" });
            chartTitle.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            chartTitle.TextColor = Color.White;
            chartTitle.HorizontalOptions = LayoutOptions.Center;
            chartTitle.VerticalOptions = LayoutOptions.Center;
            chartTitleGrid.Children.Add(chartTitle);

            historyGrid.Children.Add(chartTitleGrid);

            sensorTurnsView.IsVisible = false;
            sensorTurnsView.VerticalOptions = LayoutOptions.Start;
            sensorTurnsView.RowHeight = 75;
            sensorTurnsView.ItemTemplate = new DataTemplate(CreateTurnItemCell);
            Grid.SetRow(sensorTurnsView, 2);
            historyGrid.Children.Add(sensorTurnsView);

            sensorJumpsView.IsVisible = false;
            sensorJumpsView.VerticalOptions = LayoutOptions.Start;
            sensorJumpsView.RowHeight = 75;
            sensorJumpsView.ItemTemplate = new DataTemplate(CreateJumpItemCell);
            Grid.SetRow(sensorJumpsView, 2);
            historyGrid.Children.Add(sensorJumpsView);

            sensorSummaryView.VerticalOptions = LayoutOptions.Start;
            sensorSummaryView.RowHeight = 75;
            sensorSummaryView.ItemTemplate = CreateSensorItemTemplate();
            Grid.SetRow(sensorSummaryView, 2);
            historyGrid.Children.Add(sensorSummaryView);

            historyPage.Content = historyGrid;
            Children.Add(historyPage);
        }

        /// <summary>
        /// The extension's ProvideValue is called with no service provider, and its result is cast
        /// to string.
        /// </summary>
        private static string ProvideText(IMarkupExtension extension)
        {
            return (string)extension.ProvideValue(null);
        }
    }
}
