// Stand-in for Xamarin.Forms (not served here): visual elements, views and the layouts (Grid, StackLayout,
// ScrollView, ContentView). Nothing is measured or drawn: they keep what the code and the XAML set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
	public class VisualElement : Element
	{
		public static readonly BindableProperty IsVisibleProperty =
			BindableProperty.Create("IsVisible", typeof(bool), typeof(VisualElement), true);
		public static readonly BindableProperty BackgroundColorProperty =
			BindableProperty.Create("BackgroundColor", typeof(Color), typeof(VisualElement));

		ResourceDictionary _resources;
		INavigation _navigation;

		public INavigation Navigation
		{
			get { return _navigation ?? (_navigation = new PageNavigation(this)); }
		}

		public bool IsVisible
		{
			get { return (bool)GetValue(IsVisibleProperty); }
			set { SetValue(IsVisibleProperty, value); }
		}

		public Color BackgroundColor
		{
			get { return (Color)GetValue(BackgroundColorProperty); }
			set { SetValue(BackgroundColorProperty, value); }
		}

		public bool IsEnabled { get; set; } = true;
		public double HeightRequest { get; set; } = -1;
		public double WidthRequest { get; set; } = -1;
		public double MinimumWidthRequest { get; set; } = -1;
		public double MinimumHeightRequest { get; set; } = -1;
		/// <summary>
		/// Opacity is not kept within 0 to 1 here, unlike Xamarin.Forms, which clamps it.
		/// </summary>
		public double Opacity { get; set; } = 1;
		public bool InputTransparent { get; set; }

		public ResourceDictionary Resources
		{
			get { return _resources ?? (_resources = new ResourceDictionary()); }
			set { _resources = value; }
		}

		/// <summary>
		/// Empty, and nothing in these layouts calls it, since nothing is sized. In Xamarin.Forms
		/// it runs each time the element gets a new width and height, so overrides of it do not run
		/// under this stub.
		/// </summary>
		protected virtual void OnSizeAllocated(double width, double height)
		{
		}
	}

	public interface IGestureRecognizer
	{
	}

	public class View : VisualElement
	{
		public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Fill;
		public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
		public Thickness Margin { get; set; }
		public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
	}

	public abstract class Layout : View
	{
		public Thickness Padding { get; set; }
	}

	[ContentProperty("Children")]
	public abstract class Layout<T> : Layout where T : View
	{
		protected Layout()
		{
			Children = new ChildList<T>(Adopt, Release);
		}

		public IList<T> Children { get; private set; }

		public override IEnumerable<Element> LogicalChildren
		{
			get { return Children; }
		}
	}

	public class StackLayout : Layout<View>
	{
		public StackOrientation Orientation { get; set; }
		public double Spacing { get; set; } = 6;
	}

	public sealed class RowDefinition
	{
		public GridLength Height { get; set; } = GridLength.Star;
	}

	public sealed class ColumnDefinition
	{
		public GridLength Width { get; set; } = GridLength.Star;
	}

	public class Grid : Layout<View>
	{
		/// <summary>
		/// There is no value check here: a negative row or column, or a span below 1, is stored.
		/// Xamarin.Forms rejects such values with ArgumentException.
		/// </summary>
		public static readonly BindableProperty RowProperty = BindableProperty.Create("Row", typeof(int), typeof(Grid));
		public static readonly BindableProperty ColumnProperty = BindableProperty.Create("Column", typeof(int), typeof(Grid));
		public static readonly BindableProperty RowSpanProperty = BindableProperty.Create("RowSpan", typeof(int), typeof(Grid), 1);
		public static readonly BindableProperty ColumnSpanProperty = BindableProperty.Create("ColumnSpan", typeof(int), typeof(Grid), 1);

		public double RowSpacing { get; set; } = 6;
		public double ColumnSpacing { get; set; } = 6;
		public IList<RowDefinition> RowDefinitions { get; set; } = new List<RowDefinition>();
		public IList<ColumnDefinition> ColumnDefinitions { get; set; } = new List<ColumnDefinition>();

		public static void SetRow(BindableObject bindable, int value)
		{
			bindable.SetValue(RowProperty, value);
		}

		public static void SetColumn(BindableObject bindable, int value)
		{
			bindable.SetValue(ColumnProperty, value);
		}

		public static int GetRow(BindableObject bindable)
		{
			return (int)bindable.GetValue(RowProperty);
		}

		public static int GetColumn(BindableObject bindable)
		{
			return (int)bindable.GetValue(ColumnProperty);
		}

		// Children in reading order: by row, then by column (a Grid's children may be added in any order).
		public override IEnumerable<Element> LogicalChildren
		{
			// Xamarin.Forms instead lists a layout's children in the order they were added.
			get { return Children.OrderBy(GetRow).ThenBy(GetColumn); }
		}
	}

	[ContentProperty("Content")]
	public class ScrollView : Layout
	{
		View _content;

		public View Content
		{
			get { return _content; }
			set { Release(_content); _content = value; Adopt(value); OnPropertyChanged(); }
		}

		public override IEnumerable<Element> LogicalChildren
		{
			get { return _content == null ? Enumerable.Empty<Element>() : new Element[] { _content }; }
		}
	}

	[ContentProperty("Content")]
	public class ContentView : Layout
	{
		View _content;

		public View Content
		{
			get { return _content; }
			set { Release(_content); _content = value; Adopt(value); OnPropertyChanged(); }
		}

		public override IEnumerable<Element> LogicalChildren
		{
			get { return _content == null ? Enumerable.Empty<Element>() : new Element[] { _content }; }
		}
	}
}
