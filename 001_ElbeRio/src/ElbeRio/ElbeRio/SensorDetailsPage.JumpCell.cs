/*
 * Builds, in code rather than XAML, the list cell that shows one jump: a three-column grid of
 * altitude, air time and G-force readings, each an icon glyph beside a bound value, with
 * translated captions under altitude and air time. Small static helpers create the styled labels
 * and pair each icon with its value, and CreateJumpItemCell assembles them and adds a destructive
 * Delete context action. All value bindings resolve against the cell's binding context, so the
 * cell needs an item bound to it, as in a list item template.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microcharts.Forms;
using SkiaSharp;
using System.Collections.ObjectModel;
using SensorKit.BtSensors;
using SensorKit.Fitness;

namespace ElbeRio
{
	public partial class SensorDetailsPage : TabbedPage
	{
		/// <summary>
		/// iOS names the icon font by family alone, while Android gives the font file and the
		/// family after '#'; any other platform gets null.
		/// </summary>
		private static string IconFontFamily
		{
			get
			{
				switch (Device.RuntimePlatform)
				{
					case Device.iOS:
						return "winter";
					case Device.Android:
						return "winter.ttf#winter";
					default:
						return null;
				}
			}
		}

		private static string Translate(string text)
		{
			// Calls the translation markup extension directly from code, passing a null service
			// provider and casting the result to a string.
			return (string)((IMarkupExtension)new TranslateExtension { Text = text }).ProvideValue(null);
		}

		private static Label CreateIconLabel(string glyph)
		{
			return new Label
			{
				FontSize = 24,
				TextColor = AppConstants.AppFrameworkLightColor,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Text = glyph,
				FontFamily = IconFontFamily
			};
		}

		private static Label CreateValueLabel(BindingBase binding)
		{
			var label = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				VerticalOptions = LayoutOptions.Center,
				TextColor = AppConstants.AppFrameworkExtraDarkColor
			};
			label.SetBinding(Label.TextProperty, binding);
			return label;
		}

		private static Label CreateCaptionLabel(string text)
		{
			return new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				Text = Translate(text),
				TextColor = AppConstants.AppFrameworkLightColor
			};
		}

		private static StackLayout CreateReading(Label icon, Label value)
		{
			return new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center,
				Children = { icon, value }
			};
		}

		private ViewCell CreateJumpItemCell()
		{
			var deleteItem = new MenuItem
			{
				Text = Translate("Delete"),
				IsDestructive = true
			};
			deleteItem.Clicked += sensorItem_Delete;
			// The "." binding hands the cell's whole bound item to the Clicked handler as the menu
			// item's CommandParameter.
			deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));

			var grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			// Row 0 takes the remaining height for the readings, and row 1 sizes itself to fit the
			// captions.
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var altitude = CreateReading(
				CreateIconLabel("\uE084"),
				CreateValueLabel(new Binding("altitude", converter: FindConverter("MetersConverter"), converterParameter: "{0:F2}")));
			grid.Children.Add(altitude);

			var altitudeCaption = CreateCaptionLabel("Altitude");
			altitudeCaption.HorizontalOptions = LayoutOptions.Center;
			Grid.SetRow(altitudeCaption, 1);
			grid.Children.Add(altitudeCaption);

			var airTime = CreateReading(
				CreateIconLabel("\uE004"),
				CreateValueLabel(new Binding("duration", stringFormat: "{0:F2}")));
			Grid.SetColumn(airTime, 1);
			grid.Children.Add(airTime);

			var airTimeCaption = CreateCaptionLabel("AirTime");
			Grid.SetColumn(airTimeCaption, 1);
			Grid.SetRow(airTimeCaption, 1);
			grid.Children.Add(airTimeCaption);

			var gForce = CreateReading(
				CreateIconLabel("\uF063"),
				CreateValueLabel(new Binding("GForce", stringFormat: "{0:F1}G")));
			Grid.SetColumn(gForce, 2);
			grid.Children.Add(gForce);

			var cell = new ViewCell();
			cell.ContextActions.Add(deleteItem);
			cell.View = grid;
			return cell;
		}
	}
}
