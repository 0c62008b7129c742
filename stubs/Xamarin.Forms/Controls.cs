// Stand-in for Xamarin.Forms (not served here): the controls. They keep the state that code and XAML set and
// raise their events; the Send* methods are the phone's hooks for what a user does on the screen.
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Xamarin.Forms
{
	[ContentProperty("Text")]
	public class Label : View
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(Label));
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(Label));

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}

		/// <summary>
		/// FontSize starts at a fixed 14 here, as it does on Button and the input views.
		/// Xamarin.Forms starts it at the platform's default named size and makes it bindable.
		/// </summary>
		public double FontSize { get; set; } = 14;
		public string FontFamily { get; set; }
		public FontAttributes FontAttributes { get; set; }
		public TextAlignment HorizontalTextAlignment { get; set; }
		public TextAlignment VerticalTextAlignment { get; set; }
		public LineBreakMode LineBreakMode { get; set; } = LineBreakMode.WordWrap;

		public Font Font
		{
			get { return Font.SystemFontOfSize(FontSize, FontAttributes); }
			set { FontSize = value.SizeFor(GetType()); FontAttributes = value.FontAttributes; }
		}
	}

	public class Button : View
	{
		public string Text { get; set; }
		public Color TextColor { get; set; }
		public Color BorderColor { get; set; }
		public double BorderWidth { get; set; }
		public int BorderRadius { get; set; }
		public double FontSize { get; set; } = 14;
		public string FontFamily { get; set; }
		public FileImageSource Image { get; set; }
		/// <summary>
		/// Setting Command here neither watches CanExecuteChanged nor updates IsEnabled, as
		/// Xamarin.Forms does. CanExecute is checked only when SendClicked runs.
		/// </summary>
		public ICommand Command { get; set; }
		public object CommandParameter { get; set; }

		public Font Font
		{
			get { return Font.SystemFontOfSize(FontSize); }
			set { FontSize = value.SizeFor(GetType()); }
		}

		public event EventHandler Clicked;

		// Phone hook: the user taps the button.
		public void SendClicked()
		{
			if (Command != null && Command.CanExecute(CommandParameter))
				Command.Execute(CommandParameter);
			Clicked?.Invoke(this, EventArgs.Empty);
		}
	}

	public class Image : View
	{
		public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(ImageSource), typeof(Image));

		public ImageSource Source
		{
			get { return (ImageSource)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		public Aspect Aspect { get; set; }
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string oldTextValue, string newTextValue)
		{
			OldTextValue = oldTextValue;
			NewTextValue = newTextValue;
		}

		public string OldTextValue { get; private set; }
		public string NewTextValue { get; private set; }
	}

	// Entry, Editor and SearchBar: a Text that the user types (TwoWay by default) and TextChanged.
	public abstract class InputView : View
	{
		public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(InputView),
			null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public string Placeholder { get; set; }
		public Color TextColor { get; set; }
		public double FontSize { get; set; } = 14;

		public event EventHandler<TextChangedEventArgs> TextChanged;
	}

	public class Entry : InputView
	{
		public bool IsPassword { get; set; }
		public Keyboard Keyboard { get; set; } = Keyboard.Default;

		public event EventHandler Completed;

		// Phone hook: the user ends typing (after setting Text).
		public void SendCompleted()
		{
			Completed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class Editor : InputView
	{
		public event EventHandler Completed;

		// Phone hook: the user ends typing (after setting Text).
		public void SendCompleted()
		{
			Completed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class SearchBar : InputView
	{
		public event EventHandler SearchButtonPressed;

		// Phone hook: the user presses the search key (after setting Text).
		public void SendSearchButtonPressed()
		{
			SearchButtonPressed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class Picker : View
	{
		public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(Picker),
			-1, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Picker)b).SelectedIndexChanged?.Invoke(b, EventArgs.Empty));

		public Picker()
		{
			var items = new ObservableCollection<string>();
			items.CollectionChanged += (s, e) => SelectedIndex = Math.Min(SelectedIndex, Items.Count - 1);
			Items = items;
		}

		public string Title { get; set; }
		public Color TextColor { get; set; }
		public System.Collections.Generic.IList<string> Items { get; private set; }

		// As in Xamarin.Forms the index stays within -1 .. Items.Count - 1; set it to pick an item.
		public int SelectedIndex
		{
			get { return (int)GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, Math.Max(-1, Math.Min(value, Items.Count - 1))); }
		}

		public event EventHandler SelectedIndexChanged;
	}

	public class DatePicker : View
	{
		DateTime _date = DateTime.Today;

		// As in Xamarin.Forms, the picker keeps the day only.
		public DateTime Date
		{
			get { return _date; }
			set { _date = value.Date; }
		}
	}

	public class TimePicker : View
	{
		public TimeSpan Time { get; set; }
	}

	public class ValueChangedEventArgs : EventArgs
	{
		public ValueChangedEventArgs(double oldValue, double newValue)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		public double OldValue { get; private set; }
		public double NewValue { get; private set; }
	}

	public class Stepper : View
	{
		public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(double), typeof(Stepper),
			0.0, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Stepper)b).ValueChanged?.Invoke(b, new ValueChangedEventArgs((double)o, (double)n)));

		/// <summary>
		/// This stub does not keep the value between Minimum and Maximum, whereas Xamarin.Forms
		/// clamps it to that range. Code or a Binding can store 150 while Maximum is 100.
		/// </summary>
		public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public double Minimum { get; set; }
		public double Maximum { get; set; } = 100;
		public double Increment { get; set; } = 1;

		public event EventHandler<ValueChangedEventArgs> ValueChanged;
	}

	public class Slider : View
	{
		public double Minimum { get; set; }
		public double Maximum { get; set; } = 1;
	}

	public class ToggledEventArgs : EventArgs
	{
		public ToggledEventArgs(bool value)
		{
			Value = value;
		}

		public bool Value { get; private set; }
	}

	public class Switch : View
	{
		public static readonly BindableProperty IsToggledProperty = BindableProperty.Create("IsToggled", typeof(bool), typeof(Switch),
			false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));

		public bool IsToggled
		{
			get { return (bool)GetValue(IsToggledProperty); }
			set { SetValue(IsToggledProperty, value); }
		}

		public event EventHandler<ToggledEventArgs> Toggled;
	}

	public class ActivityIndicator : View
	{
		public bool IsRunning { get; set; }
		public Color Color { get; set; }
	}

	public class BoxView : View
	{
		public static readonly BindableProperty ColorProperty = BindableProperty.Create("Color", typeof(Color), typeof(BoxView));

		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}
	}
}
