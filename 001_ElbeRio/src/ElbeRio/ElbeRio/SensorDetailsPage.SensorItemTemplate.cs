using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#if __ANDROID__
#elif __IOS__
#else
#endif

namespace ElbeRio
{
    public partial class SensorDetailsPage : TabbedPage
    {
        /// <summary>
        /// Template of a sensor item: turns and jumps with their captions
        /// and a context action to delete the item.
        /// </summary>
        /// <returns></returns>
        private DataTemplate CreateSensorItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();
                var deleteItem = new MenuItem
                {
                    Text = Translate("Delete"),
                    IsDestructive = true
                };
                deleteItem.Clicked += sensorItem_Delete;
                deleteItem.SetBinding(MenuItem.CommandParameterProperty, ".");
                cell.ContextActions.Add(deleteItem);

                var grid = new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) } },
                    RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, new RowDefinition { Height = GridLength.Auto } }
                };

                var turnsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };
                var turnsIcon = new Label
                {
                    FontSize = 24,
                    TextColor = AppConstants.AppFrameworkLightColor,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = "\ue084",
                    FontFamily = new OnPlatform<string>
                    {
                        iOS = "winter",
                        Android = "winter.ttf#winter"
                    }
                };
                turnsLayout.Children.Add(turnsIcon);
                var turnsLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = AppConstants.AppFrameworkExtraDarkColor
                };
                turnsLabel.SetBinding(Label.TextProperty, "turns");
                turnsLayout.Children.Add(turnsLabel);
                grid.Children.Add(turnsLayout);

                var turnsCaption = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = Translate("Turns"),
                    TextColor = AppConstants.AppFrameworkLightColor
                };
                Grid.SetRow(turnsCaption, 1);
                grid.Children.Add(turnsCaption);

                var jumpsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(jumpsLayout, 1);
                var jumpsIcon = new Label
                {
                    FontSize = 24,
                    TextColor = AppConstants.AppFrameworkLightColor,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = "\ue004",
                    FontFamily = new OnPlatform<string>
                    {
                        iOS = "winter",
                        Android = "winter.ttf#winter"
                    }
                };
                jumpsLayout.Children.Add(jumpsIcon);
                var jumpsLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = AppConstants.AppFrameworkExtraDarkColor
                };
                jumpsLabel.SetBinding(Label.TextProperty, "aircount");
                jumpsLayout.Children.Add(jumpsLabel);
                grid.Children.Add(jumpsLayout);

                var jumpsCaption = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = Translate("Jumps"),
                    TextColor = AppConstants.AppFrameworkLightColor
                };
                Grid.SetColumn(jumpsCaption, 1);
                Grid.SetRow(jumpsCaption, 1);
                grid.Children.Add(jumpsCaption);

                cell.View = grid;
                return cell;
            });
        }
    }
}
