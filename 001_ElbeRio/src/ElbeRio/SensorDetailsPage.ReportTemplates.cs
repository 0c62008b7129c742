/*
 * Creates the page's two bindable properties and builds two list-cell templates in code instead of
 * XAML. The header template shows each group's Key on a strip in the app's main color. The value
 * template shows an icon glyph, an upper-cased title, and a value with its unit. The value block
 * is tied to IsLicensed, and a red "PRO" tag's visibility comes from IsLicensed through a
 * converter. Converters for these bindings are looked up by resource key each time a cell is
 * built.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Share;
using Plugin.Share.Abstractions;

using BelroVik;
using Microcharts;
using SkiaSharp;

namespace ElbeRio
{
	public partial class SensorDetailsPage : TabbedPage
	{
        /// <summary>
        /// Two-way bindable property whose default is the type's default value; the name "Sensor"
        /// is the key that bindings use.
        /// </summary>
        public static readonly BindableProperty SensorProperty =
            BindableProperty.Create("Sensor", typeof(SensorDataModel), typeof(SensorDetailsPage), default(SensorDataModel), BindingMode.TwoWay);

     public static readonly BindableProperty ReportProperty =
            BindableProperty.Create("Report", typeof(ReportingModel), typeof(SensorDetailsPage), default(ReportingModel), BindingMode.TwoWay);

        /// <summary>
        /// Page resources are checked before application resources, so a page entry shadows an
        /// application entry with the same key. If neither dictionary has the key, the result is
        /// null, and a Binding with no converter passes the value through unchanged. If the stored
        /// object is not an IValueConverter, the cast throws InvalidCastException.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (IValueConverter)value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return (IValueConverter)value;
            return null;
        }

        private DataTemplate CreateHeaderTemplate()
        {
            // The factory runs once per created cell, so every cell gets its own label and layout
            // instead of sharing views.
            return new DataTemplate(() =>
            {
                var keyLabel = new Label { TextColor = Color.White };
                keyLabel.SetBinding(Label.TextProperty, "Key");

                var layout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5),
                    BackgroundColor = AppConstants.AppFrameworkMainColor
                };
                layout.Children.Add(keyLabel);

                return new ViewCell { View = layout };
            });
        }

        private DataTemplate CreateValueTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // Column 0 is a fixed 60 units for the icon, column 1 takes the remaining width,
                // and column 2 grows to fit the value and unit.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var iconGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                var iconLabel = new Label
                {
                    FontSize = 36,
                    TextColor = AppConstants.AppFrameworkLightColor,
                    HorizontalOptions = LayoutOptions.Center
                };
                iconLabel.SetBinding(Label.TextProperty, "DisplayIcon");
                // The custom glyph font is named differently per platform: iOS uses the family
                // name, while Android uses the asset file name, then "#", then the family name.
                // Other platforms keep the default font.
                if (Device.RuntimePlatform == Device.iOS)
                    iconLabel.FontFamily = "winter";
                else if (Device.RuntimePlatform == Device.Android)
                    iconLabel.FontFamily = "winter.ttf#winter";
                iconGrid.Children.Add(iconLabel);
                // No column is set on the icon grid, so it sits in column 0.
                grid.Children.Add(iconGrid);

                var titleLabel = new Label
                {
                    TextColor = AppConstants.AppFrameworkMainColor,
                    Font = Font.SystemFontOfSize(NamedSize.Medium),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(titleLabel, 1);
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title", converter: FindConverter("ToUpperConverter")));
                grid.Children.Add(titleLabel);

                var valueLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0,
                    Padding = new Thickness(0, 0, 10, 0)
                };
                Grid.SetColumn(valueLayout, 2);
                // The value and unit block appears only when the item's IsLicensed is true.
                valueLayout.SetBinding(VisualElement.IsVisibleProperty, "IsLicensed");

                var valueLabel = new Label
                {
                    TextColor = AppConstants.AppFrameworkExtraDarkColor,
                    Font = Font.SystemFontOfSize(NamedSize.Large),
                    HorizontalOptions = LayoutOptions.End
                };
                valueLabel.SetBinding(Label.TextProperty, "DisplayValue");
                valueLayout.Children.Add(valueLabel);

                var unitLabel = new Label
                {
                    TextColor = AppConstants.AppFrameworkMainColor,
                    Font = Font.SystemFontOfSize(NamedSize.Small),
                    HorizontalOptions = LayoutOptions.End
                };
                unitLabel.SetBinding(Label.TextProperty, "DisplayUnit");
                valueLayout.Children.Add(unitLabel);
                grid.Children.Add(valueLayout);

                var proLabel = new Label
                {
                    TextColor = Color.White,
                    Font = Font.SystemFontOfSize(NamedSize.Small),
                    BackgroundColor = Color.Red,
                    Text = "PRO",
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };
                // The tag shares column 1 with the title and is end-aligned, so it overlaps the
                // right end of the title rather than taking its own column.
                Grid.SetColumn(proLabel, 1);
                // If no converter is found under this key, IsLicensed is bound directly, so the
                // tag would show exactly when the value block does.
                proLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLicensed", converter: FindConverter("BooleanNegativeToVisibilityConverter")));
                grid.Children.Add(proLabel);

                return new ViewCell { View = grid };
            });
        }

	} // end class
}
