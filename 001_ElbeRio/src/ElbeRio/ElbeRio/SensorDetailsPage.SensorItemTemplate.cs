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

                var egGrid = new Grid
                {
                    ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }, new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) } },
                    RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, new RowDefinition { Height = GridLength.Auto } }
                };

                var egLayoutHeart = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };
                var egLabelHeart = new Label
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
                egLayoutHeart.Children.Add(egLabelHeart);
                var egLabelTurns = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = AppConstants.AppFrameworkExtraDarkColor
                };
                egLabelTurns.SetBinding(Label.TextProperty, "turns");
                egLayoutHeart.Children.Add(egLabelTurns);
                egGrid.Children.Add(egLayoutHeart);

                var egLabelTurnsCaption = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = Translate("Turns"),
                    TextColor = AppConstants.AppFrameworkLightColor
                };
                Grid.SetRow(egLabelTurnsCaption, 1);
                egGrid.Children.Add(egLabelTurnsCaption);

                var egLayoutAim = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(egLayoutAim, 1);
                var egLabelFootsteps = new Label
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
                egLayoutAim.Children.Add(egLabelFootsteps);
                var egLabelJumps = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = AppConstants.AppFrameworkExtraDarkColor
                };
                egLabelJumps.SetBinding(Label.TextProperty, "aircount");
                egLayoutAim.Children.Add(egLabelJumps);
                egGrid.Children.Add(egLayoutAim);

                var egLabelJumpsCaption = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = Translate("Jumps"),
                    TextColor = AppConstants.AppFrameworkLightColor
                };
                Grid.SetColumn(egLabelJumpsCaption, 1);
                Grid.SetRow(egLabelJumpsCaption, 1);
                egGrid.Children.Add(egLabelJumpsCaption);

                cell.View = egGrid;
                return cell;
            });
        }
    }
}
