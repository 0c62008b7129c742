/*
 * Builds one sensor list row in code rather than XAML: a ViewCell whose grid shows an item's time,
 * duration and G-force, plus a swipe or long-press delete action. The item's property values reach
 * the labels through bindings, while the captions and the menu text are translated once, when the
 * cell is built, through TranslateText. Deleting is handed to sensorItem_Delete, which receives
 * the row's bound item.
 */
#pragma warning disable
using Xamarin.Forms;
namespace ElbeRio
{
	public partial class SensorDetailsPage : global::Xamarin.Forms.TabbedPage
	{
		// Builds one row of the sensor item list.
		private global::Xamarin.Forms.ViewCell CreateTurnItemCell()
		{
			// Each call creates a new cell with its own controls, so no control instance is shared
			// between rows.
			var cell = new global::Xamarin.Forms.ViewCell();

			var deleteItem = new global::Xamarin.Forms.MenuItem();
			deleteItem.Clicked += sensorItem_Delete;
			// The path "." binds the whole item behind the row as the command parameter, so
			// sensorItem_Delete can tell which item to remove from the MenuItem alone.
			deleteItem.SetBinding(global::Xamarin.Forms.MenuItem.CommandParameterProperty, ".");
			deleteItem.Text = TranslateText("Delete");
			deleteItem.IsDestructive = true;
			cell.ContextActions.Add(deleteItem);

			var grid = new global::Xamarin.Forms.Grid();
			// The three star columns share the width equally, so 300 units of width gives each
			// column 100.
			grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(3, global::Xamarin.Forms.GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(3, global::Xamarin.Forms.GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(3, global::Xamarin.Forms.GridUnitType.Star) });
			// Row 0 takes the remaining height for the values, and row 1 is sized to fit the
			// captions beneath them.
			grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Star });
			grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });

			// Time
			var timeLabel = new global::Xamarin.Forms.Label
			{
				FontSize = global::Xamarin.Forms.Device.GetNamedSize(global::Xamarin.Forms.NamedSize.Medium, typeof(global::Xamarin.Forms.Label)),
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
				TextColor = AppConstants.AppFrameworkExtraDarkColor
			};
			// The colons are escaped so the pattern also works as a custom TimeSpan format; for a
			// DateTime value, hh is a 12-hour clock, so 14:05:09 would show as 02:05:09.
			timeLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "timestamp", stringFormat: "{0:hh\\:mm\\:ss}");
			// With no row or column set, the label sits in row 0, column 0.
			grid.Children.Add(timeLabel);

			var timeCaption = new global::Xamarin.Forms.Label
			{
				HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
				FontSize = global::Xamarin.Forms.Device.GetNamedSize(global::Xamarin.Forms.NamedSize.Small, typeof(global::Xamarin.Forms.Label)),
				Text = TranslateText("Time"),
				TextColor = AppConstants.AppFrameworkLightColor
			};
			global::Xamarin.Forms.Grid.SetRow(timeCaption, 1);
			grid.Children.Add(timeCaption);

			// Duration
			var durationStack = new global::Xamarin.Forms.StackLayout
			{
				Orientation = global::Xamarin.Forms.StackOrientation.Horizontal,
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center
			};
			// The stack's icon and value sit in row 0 of the middle column.
			global::Xamarin.Forms.Grid.SetColumn(durationStack, 1);

			var durationIcon = new global::Xamarin.Forms.Label
			{
				FontSize = 24,
				TextColor = AppConstants.AppFrameworkLightColor,
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
				HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
				Text = "\uE004",
				FontFamily = new global::Xamarin.Forms.OnPlatform<string> { iOS = "winter", Android = "winter.ttf#winter" }
			};
			durationStack.Children.Add(durationIcon);

			var durationLabel = new global::Xamarin.Forms.Label
			{
				FontSize = global::Xamarin.Forms.Device.GetNamedSize(global::Xamarin.Forms.NamedSize.Large, typeof(global::Xamarin.Forms.Label)),
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
				TextColor = AppConstants.AppFrameworkExtraDarkColor
			};
			// F2 keeps two decimals, so 3.14159 is shown as "3.14".
			durationLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "duration", stringFormat: "{0:F2}");
			durationStack.Children.Add(durationLabel);
			grid.Children.Add(durationStack);

			var durationCaption = new global::Xamarin.Forms.Label
			{
				FontSize = global::Xamarin.Forms.Device.GetNamedSize(global::Xamarin.Forms.NamedSize.Small, typeof(global::Xamarin.Forms.Label)),
				Text = TranslateText("Duration"),
				TextColor = AppConstants.AppFrameworkLightColor
			};
			global::Xamarin.Forms.Grid.SetColumn(durationCaption, 1);
			global::Xamarin.Forms.Grid.SetRow(durationCaption, 1);
			grid.Children.Add(durationCaption);

			// G-force
			var gForceStack = new global::Xamarin.Forms.StackLayout
			{
				Orientation = global::Xamarin.Forms.StackOrientation.Horizontal,
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center
			};
			// No caption is added for this column, so row 1 of column 2 stays empty.
			global::Xamarin.Forms.Grid.SetColumn(gForceStack, 2);

			var gForceIcon = new global::Xamarin.Forms.Label
			{
				FontSize = 24,
				TextColor = AppConstants.AppFrameworkLightColor,
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
				HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
				Text = "\uF063",
				FontFamily = new global::Xamarin.Forms.OnPlatform<string> { iOS = "winter", Android = "winter.ttf#winter" }
			};
			gForceStack.Children.Add(gForceIcon);

			var gForceLabel = new global::Xamarin.Forms.Label
			{
				FontSize = global::Xamarin.Forms.Device.GetNamedSize(global::Xamarin.Forms.NamedSize.Large, typeof(global::Xamarin.Forms.Label)),
				VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
				TextColor = AppConstants.AppFrameworkExtraDarkColor
			};
			// One decimal plus a literal suffix, so 2.47 is shown as "2.5G".
			gForceLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "GForce", stringFormat: "{0:F1}G");
			gForceStack.Children.Add(gForceLabel);
			grid.Children.Add(gForceStack);

			cell.View = grid;
			return cell;
		}

		/// <summary>
		/// Gives code-built controls the same translated text that TranslateExtension gives in
		/// XAML, by calling the extension directly.
		/// </summary>
		private static string TranslateText(string text)
		{
			var extension = new TranslateExtension { Text = text };
			// A null service provider is passed, so this depends on ProvideValue not needing one;
			// the cast throws if a non-string comes back, while null passes through.
			return (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)extension).ProvideValue(null);
		}
	}
}

#pragma warning restore
