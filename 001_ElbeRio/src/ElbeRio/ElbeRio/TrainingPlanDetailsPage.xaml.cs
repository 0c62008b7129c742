/*
 * Builds the row shown for each training-plan activity as a three-column grid: a left column with
 * the activity or video icon and a date badge, a middle column with the name and goal figures, and
 * a right column with the order number or a check mark. Every view gets its values from bindings
 * on the row's binding context, mostly through the Current path plus ActivityProgress, so the cell
 * shows nothing until that context is set. Converters are fetched by key through GetConverter,
 * which searches the page's resources before the application's.
 */
using ElbeRio.Core;
using Xamarin.Forms;

namespace ElbeRio
{
    public partial class TrainingPlanDetailsPage : TabbedPage
    {
        /// <summary>
        /// Each call creates a new set of views, so no view is shared between rows; the result is
        /// typed as object although it is always a ViewCell.
        /// </summary>
        internal object CreateActivityCell()
        {
            var activityImage = new Image { HeightRequest = 32d };
            activityImage.SetBinding(Image.SourceProperty, new Binding("Current.activityType.image"));
            // The same IsVideo value drives videoImage directly below, so which of the two icons
            // appears depends on what this converter returns for that flag.
            activityImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Current.IsVideo", converter: GetConverter("BooleanNegativeToVisibilityConverter")));

            var videoImage = new Image { HeightRequest = 32d, Source = ImageSource.FromFile("video.png") };
            videoImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("Current.IsVideo"));

            var monthLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, Font = Font.SystemFontOfSize(NamedSize.Micro) };
            // The month and day labels read the same startDate with different .NET formats; for 5
            // March in an English culture they show "Mar" and "05".
            monthLabel.SetBinding(Label.TextProperty, new Binding("Current.startDate", stringFormat: "{0:MMM}"));

            var dayLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, Font = Font.SystemFontOfSize(NamedSize.Micro) };
            dayLabel.SetBinding(Label.TextProperty, new Binding("Current.startDate", stringFormat: "{0:dd}"));

            var dateLayout = new StackLayout { VerticalOptions = LayoutOptions.End, Padding = 0d, BackgroundColor = AppConstants.AppFrameworkMainColor, Children = {
                monthLabel,
                dayLabel
            } };
            // The path is Current itself, so the converter receives the whole item and is
            // re-evaluated only when Current changes, not when one of its properties does.
            dateLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Current", converter: GetConverter("TrainingCalendarVisibilityConverter")));

            var activityTypeLabel = new Label { TextColor = AppConstants.AppFrameworkExtraDarkColor };
            activityTypeLabel.SetBinding(Label.TextProperty, new Binding("Current.activityTypeId", converter: GetConverter("ActivityTranslatedConverter")));
            // Uses the same IsVideo converter as activityImage, while activityNameLabel binds
            // IsVideo directly, so the type label and the name label switch together with the
            // icons.
            activityTypeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Current.IsVideo", converter: GetConverter("BooleanNegativeToVisibilityConverter")));

            var activityNameLabel = new Label { TextColor = AppConstants.AppFrameworkExtraDarkColor };
            activityNameLabel.SetBinding(Label.TextProperty, new Binding("Current.activityName"));
            activityNameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Current.IsVideo"));

            var distanceLabel = new Label { Font = Font.SystemFontOfSize(NamedSize.Small), TextColor = AppConstants.AppFrameworkDarkColor };
            // The string format is applied to the converter's result; a numeric result such as
            // 12.345 is shown as "12.3".
            distanceLabel.SetBinding(Label.TextProperty, new Binding("Current.goalDistAdjustedConverted", converter: GetConverter("DistanceConverter"), stringFormat: "{0:F1}"));

            var distanceLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0d, Padding = 0d, VerticalOptions = LayoutOptions.Center, Children = {
                new Image { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, HeightRequest = 14, WidthRequest = 14, Source = ImageSource.FromFile("dark_location.png")},
                distanceLabel
            } };
            // Visibility follows goalDist while the text shows goalDistAdjustedConverted, so the
            // two are decided from different values.
            distanceLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Current.goalDist", converter: GetConverter("ZeroToVisibilityConverter")));

            var elevationLabel = new Label { Font = Font.SystemFontOfSize(NamedSize.Small), TextColor = AppConstants.AppFrameworkDarkColor };
            elevationLabel.SetBinding(Label.TextProperty, new Binding("Current.goalVert", converter: GetConverter("VerticalKiloFormatConverter")));

            var elevationLayout = new StackLayout { VerticalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Spacing = 0d, Padding = 0d, Children = {
                new Image { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, HeightRequest = 14, WidthRequest = 14, Source = ImageSource.FromFile("dark_elevation.png")},
                elevationLabel
            } };
            // Elevation text and visibility both come from goalVert, the visibility going through
            // the same zero converter used for distance.
            elevationLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Current.goalVert", converter: GetConverter("ZeroToVisibilityConverter")));

            var orderLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Font = Font.SystemFontOfSize(NamedSize.Large), TextColor = Color.White };
            orderLabel.SetBinding(Label.TextProperty, new Binding("Current.activityOrder"));
            // orderLabel and checkImage both read ActivityProgress, one through the negative
            // converter and one through the plain one, so the right column switches between the
            // order number and the check mark.
            orderLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ActivityProgress", converter: GetConverter("ProgressNegativeToVisibilityConverter")));

            var checkImage = new Image { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Source = ImageSource.FromFile("check.png") };
            checkImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ActivityProgress", converter: GetConverter("ProgressToVisibilityConverter")));

            var leftLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = AppConstants.AppFrameworkStandoutColor, Children = {
                activityImage,
                videoImage,
                dateLayout
            } };

            var middleLayout = new StackLayout { Padding = new Thickness(5,5,0,0), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Children = {
                activityTypeLabel,
                activityNameLabel,
                new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0d, Padding = 0d, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Children = {
                    distanceLayout,
                    elevationLayout
                } }
            } };
            // Columns are set through the attached Grid property; leftLayout is given none, so it
            // falls in column 0, and all three views use the default row 0.
            Grid.SetColumn(middleLayout, 1);

            var rightLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Padding = 0d, BackgroundColor = AppConstants.AppFrameworkMainColor, Children = {
                orderLabel,
                checkImage
            } };
            Grid.SetColumn(rightLayout, 2);

            // Columns are 60, star and 50 with no spacing or padding, so in a 360-wide row the
            // middle column gets 250.
            return new ViewCell()
            {
                View = new Grid
                {
                    ColumnSpacing = 0d,
                    RowSpacing = 0d,
                    Padding = 0d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(50) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    },
                    Children =
                    {
                        leftLayout,
                        middleLayout,
                        rightLayout
                    }
                }
            };
        }

        /// <summary>
        /// Each binding above calls this once while the cell is built, so the lookup runs for every
        /// row created.
        /// </summary>
        private IValueConverter GetConverter(string key)
        {
            object value;
            // Resources is checked for null before TryGetValue; a key found on the page takes
            // priority over the same key in the application.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (IValueConverter)value;
            // The cast throws InvalidCastException if the resource under this key is not an
            // IValueConverter.
            return (IValueConverter)Application.Current.Resources[key];
        }
    }
}
