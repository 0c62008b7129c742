/*
 * Builds the row template for a list of report entries: each row is a three-column grid holding an
 * icon glyph, a title and a right-aligned value with its unit beneath it. The rows bind to
 * DisplayIcon, Title, DisplayValue and DisplayUnit on whatever item each row shows. The title's
 * converter is looked up under the key ToUpperConverter, first in the page's own resources and
 * then in the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
	public partial class TrainingPlanDetailsPage : TabbedPage
	{		
        private DataTemplate CreateReportCell()
        {
            // The factory lambda runs for each cell the list creates, so every row gets its own
            // controls and repeats the converter lookup.
            return new DataTemplate(() =>
            {
                var iconLabel = new Label
                {
                    FontSize = 36,
                    TextColor = AppConstants.AppFrameworkLightColor,
                    HorizontalOptions = LayoutOptions.Center,
                    FontFamily = Device.RuntimePlatform == Device.iOS
                        ? "winter"
                        : Device.RuntimePlatform == Device.Android ? "winter.ttf#winter" : null
                };
                iconLabel.SetBinding(Label.TextProperty, new Binding("DisplayIcon"));

                var iconGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                iconGrid.Children.Add(iconLabel);

                object converter = null;
                // A failed TryGetValue leaves converter null, so the application-level lookup can
                // still fill it; if neither dictionary has the key, the title is shown without
                // conversion.
                if (Resources == null || !Resources.TryGetValue("ToUpperConverter", out converter))
                {
                    Application.Current?.Resources?.TryGetValue("ToUpperConverter", out converter);
                }

                var titleLabel = new Label
                {
                    TextColor = AppConstants.AppFrameworkMainColor,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    VerticalOptions = LayoutOptions.Center
                };
                // A resource that is not an IValueConverter turns into null here, so the binding
                // then runs without a converter.
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title", converter: converter as IValueConverter));
                Grid.SetColumn(titleLabel, 1);

                var valueLabel = new Label
                {
                    TextColor = AppConstants.AppFrameworkExtraDarkColor,
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    HorizontalOptions = LayoutOptions.End
                };
                valueLabel.SetBinding(Label.TextProperty, new Binding("DisplayValue"));

                var unitLabel = new Label
                {
                    TextColor = AppConstants.AppFrameworkMainColor,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.End
                };
                unitLabel.SetBinding(Label.TextProperty, new Binding("DisplayUnit"));

                var valueStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0,
                    Padding = new Thickness(0, 0, 10, 0)
                };
                valueStack.Children.Add(valueLabel);
                valueStack.Children.Add(unitLabel);
                Grid.SetColumn(valueStack, 2);

                var grid = new Grid();
                // The icon column is fixed at 60, Auto sizes the value column to its stack, and
                // the star column takes the rest: a 360-wide row with an 80-wide value stack
                // leaves 220 for the title.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // With no column set, the icon grid stays in column 0.
                grid.Children.Add(iconGrid);
                grid.Children.Add(titleLabel);
                grid.Children.Add(valueStack);

                return new ViewCell { View = grid };
            });
        }
	}
}
