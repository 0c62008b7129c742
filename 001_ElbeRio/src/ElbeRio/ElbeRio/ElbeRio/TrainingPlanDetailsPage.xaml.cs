/*
 * Builds a three-tab training plan page in code: an about tab with image, name, level and
 * description, a schedule list and a highlights list. InitializeComponent fills the resource
 * dictionary first, because the row height and the footer's converter are read from it later. Each
 * tab gets its own footer, whose preview text and buttons follow the bound IsValidLicense value.
 */
using BelroVik;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingPlanDetailsPage : TabbedPage
    {
        private ContentPage aboutPlanPage;
        private StackLayout activitySymbolList;
        private ContentPage trainingPage;
        private ListView activitiesView;
        private ContentPage planSummaryPage;
        private ListView reportView;

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "rowHeight", new OnPlatform<int> { iOS = 75, Android = 75, WinPhone = 95 } },
                { "DistanceDisplayConverter", new DistanceDisplayConverter() },
                { "DistanceUnitConverter", new DistanceUnitConverter() },
                { "DistanceConverter", new DistanceConverter() },
                { "ToLowerConverter", new ToLowerConverter() },
                { "ToUpperConverter", new ToUpperConverter() },
                { "KiloFormatConverter", new KiloFormatConverter() },
                { "VerticalKiloFormatConverter", new VerticalKiloFormatConverter() },
                { "TrainingCalendarVisibilityConverter", new TrainingCalendarVisibilityConverter() },
                { "ProgressNegativeToVisibilityConverter", new ProgressNegativeToVisibilityConverter() },
                { "ProgressToVisibilityConverter", new ProgressToVisibilityConverter() },
                { "BooleanNegativeToVisibilityConverter", new BooleanNegativeToVisibilityConverter() },
                { "ActivityTranslatedConverter", new ActivityTranslatedConverter() },
                { "ZeroToVisibilityConverter", new ZeroToVisibilityConverter() }
            };

            Title = TranslateTitle("TrainingPlan");

            // About plan tab
            var activityImage = new Image { Aspect = Aspect.AspectFill };
            activityImage.SetBinding(Image.SourceProperty, "image");

            var nameLabel = new Label { Font = Font.SystemFontOfSize(NamedSize.Large), TextColor = AppConstants.AppFrameworkExtraDarkColor };
            nameLabel.SetBinding(Label.TextProperty, "activityName");

            var levelLabel = new Label { Font = Font.SystemFontOfSize(NamedSize.Medium), TextColor = AppConstants.AppFrameworkMainColor };
            levelLabel.SetBinding(Label.TextProperty, "levelTranslated");

            activitySymbolList = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };

            var headerDetails = new StackLayout
            {
                Padding = new Thickness(5, 0, 5, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Children = { nameLabel, levelLabel, activitySymbolList }
            };
            Grid.SetColumn(headerDetails, 1);

            var header = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(135) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            header.Children.Add(activityImage);
            header.Children.Add(headerDetails);

            var descriptionLabel = new Label { Font = Font.SystemFontOfSize(NamedSize.Medium) };
            descriptionLabel.SetBinding(Label.TextProperty, "activityDesc");

            var descriptionScroll = new ScrollView
            {
                Padding = new Thickness(5),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = descriptionLabel
            };
            Grid.SetRow(descriptionScroll, 1);

            var aboutGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(200) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            aboutGrid.Children.Add(header);
            aboutGrid.Children.Add(descriptionScroll);
            var aboutFooter = CreatePlanFooter();
            Grid.SetRow(aboutFooter, 2);
            aboutGrid.Children.Add(aboutFooter);

            aboutPlanPage = new ContentPage
            {
                Title = TranslateTitle("AboutPlan"),
                Icon = "tab_activity.png",
                StyleId = "aboutPlanPage",
                Content = aboutGrid
            };
            Children.Add(aboutPlanPage);

            // Schedule tab
            activitiesView = new ListView
            {
                RowHeight = (OnPlatform<int>)Resources["rowHeight"],
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                StyleId = "activitiesView"
            };
            activitiesView.SetBinding(ListView.ItemsSourceProperty, "SortedActivities");
            activitiesView.ItemTapped += activitiesView_ItemTapped;
            activitiesView.ItemTemplate = new DataTemplate(CreateActivityCell);

            var scheduleGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            scheduleGrid.Children.Add(activitiesView);
            scheduleGrid.Children.Add(CreatePlanFooter());

            trainingPage = new ContentPage
            {
                Title = TranslateTitle("Schedule"),
                Icon = "tab_calendar.png",
                StyleId = "trainingPage",
                Content = scheduleGrid
            };
            Children.Add(trainingPage);

            // Highlights tab
            reportView = new ListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowHeight = 70,
                StyleId = "reportView"
            };
            reportView.SetBinding(ListView.ItemsSourceProperty, "Items");
            reportView.ItemTapped += reportView_ItemTapped;
            reportView.ItemTemplate = CreateReportCell();

            var highlightsGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            highlightsGrid.Children.Add(reportView);
            highlightsGrid.Children.Add(CreatePlanFooter());

            planSummaryPage = new ContentPage
            {
                Title = TranslateTitle("Highlights"),
                Icon = "tab_chart.png",
                StyleId = "planSummaryPage",
                Content = highlightsGrid
            };
            Children.Add(planSummaryPage);

            activitySymbolList.StyleId = "activitySymbolList";
        }

        // Preview notice with buy and start buttons shown at the bottom of each tab
        private StackLayout CreatePlanFooter()
        {
            // The cast throws if the key is absent, so Resources must be assigned before any
            // footer is built.
            var negativeConverter = (IValueConverter)Resources["BooleanNegativeToVisibilityConverter"];

            var previewLabel = new Label { Text = Translate("PlanPreview"), HorizontalTextAlignment = TextAlignment.Center };
            // The label and buy button read IsValidLicense through the converter, while the start
            // button binds it directly, so the license state switches between these two sets.
            previewLabel.SetBinding(VisualElement.IsVisibleProperty, "IsValidLicense", converter: negativeConverter);

            var buyButton = CreatePlanButton(Translate("BuyUnlimited"), AppConstants.AppFrameworkStandoutColor);
            buyButton.SetBinding(VisualElement.IsVisibleProperty, "IsValidLicense", converter: negativeConverter);
            buyButton.Clicked += buyPassButton_Click;

            var startButton = CreatePlanButton(Translate("Start"), AppConstants.AppFrameworkMainColor);
            startButton.SetBinding(VisualElement.IsVisibleProperty, "IsValidLicense");
            startButton.Clicked += startButton_Click;

            var buttons = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { buyButton, startButton }
            };

            // A new footer is built on each call because a view can belong to only one parent.
            var footer = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = AppConstants.AppFrameworkLightColor,
                Children = { previewLabel, buttons }
            };
            // Row 1 fits the two-row schedule and highlights grids; the about tab moves its footer
            // to row 2 afterwards.
            Grid.SetRow(footer, 1);
            return footer;
        }

        private static Button CreatePlanButton(string text, Color backgroundColor)
        {
            return new Button
            {
                BorderRadius = 0,
                BorderWidth = 0,
                BorderColor = Color.Transparent,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = text,
                BackgroundColor = backgroundColor
            };
        }

        private static string Translate(string key)
        {
            // Uses the XAML markup extension from code, passing no service provider.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static string TranslateTitle(string key)
        {
            return (string)((IMarkupExtension)new TranslateTitleExtension { Title = key }).ProvideValue(null);
        }
    }
}
