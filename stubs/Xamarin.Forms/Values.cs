// Stand-in for Xamarin.Forms (not served here): value types (Color, Thickness, LayoutOptions, GridLength, Font),
// the enums that the app sets, Keyboard, ImageSource and OnPlatform<T>.
using System;
using System.Globalization;
using System.IO;

namespace Xamarin.Forms
{
	public struct Color
	{
		public Color(double r, double g, double b, double a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		public double R { get; }
		public double G { get; }
		public double B { get; }
		public double A { get; }

		public static readonly Color White = FromRgb(255, 255, 255);
		public static readonly Color Black = FromRgb(0, 0, 0);
		public static readonly Color Gray = FromRgb(128, 128, 128);
		public static readonly Color Red = FromRgb(255, 0, 0);
		public static readonly Color Transparent = FromRgba(255, 255, 255, 0);

		public static Color FromRgb(int r, int g, int b)
		{
			return FromRgba(r, g, b, 255);
		}

		public static Color FromRgba(int r, int g, int b, int a)
		{
			return new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
		}

		// "#RRGGBB" or "#AARRGGBB"
		public static Color FromHex(string hex)
		{
			// Only six- and eight-digit forms are read as colors here: "#F00" is taken as the
			// number 0xF00, giving R 0, G 15, B 0 and alpha 255, whereas Xamarin.Forms reads
			// "#RGB" and "#ARGB" digit by digit, so "#F00" is red.
			var v = uint.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
			var a = hex.TrimStart('#').Length == 8 ? (int)(v >> 24) : 255;
			return FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, a);
		}

		public override string ToString()
		{
			// Lists only A, R, G and B; the Xamarin.Forms string also gives Hue, Saturation and
			// Luminosity.
			return string.Format(CultureInfo.InvariantCulture, "[Color: A={0}, R={1}, G={2}, B={3}]", A, R, G, B);
		}
	}

	public struct Thickness
	{
		public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }

		public Thickness(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public double Left { get; }
		public double Top { get; }
		public double Right { get; }
		public double Bottom { get; }

		public static implicit operator Thickness(double uniformSize)
		{
			return new Thickness(uniformSize);
		}
	}

	public enum LayoutAlignment { Start, Center, End, Fill }

	public struct LayoutOptions
	{
		public LayoutOptions(LayoutAlignment alignment, bool expands)
		{
			Alignment = alignment;
			Expands = expands;
		}

		public LayoutAlignment Alignment { get; }
		public bool Expands { get; }

		public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
		public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
		public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
		public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
		public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
		public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
		public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
	}

	public enum GridUnitType { Absolute, Star, Auto }

	public struct GridLength
	{
		public GridLength(double value) : this(value, GridUnitType.Absolute) { }

		public GridLength(double value, GridUnitType type)
		{
			Value = value;
			GridUnitType = type;
		}

		public double Value { get; }
		public GridUnitType GridUnitType { get; }

		public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
		public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
	}

	public enum NamedSize { Default, Micro, Small, Medium, Large }

	[Flags]
	public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

	public struct Font
	{
		public double FontSize { get; private set; }
		public NamedSize NamedSize { get; private set; }
		public FontAttributes FontAttributes { get; private set; }

		public static Font SystemFontOfSize(NamedSize size, FontAttributes attributes = FontAttributes.None)
		{
			return new Font { NamedSize = size, FontAttributes = attributes };
		}

		public static Font SystemFontOfSize(double size, FontAttributes attributes = FontAttributes.None)
		{
			return new Font { FontSize = size, FontAttributes = attributes };
		}

		internal double SizeFor(Type elementType)
		{
			return FontSize > 0 ? FontSize : Device.GetNamedSize(NamedSize, elementType);
		}
	}

	public enum TextAlignment { Start, Center, End }

	public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }

	public enum StackOrientation { Vertical, Horizontal }

	public enum Aspect { AspectFit, AspectFill, Fill }

	public enum ScrollToPosition { MakeVisible, Start, Center, End }

	public enum ListViewCachingStrategy { RetainElement, RecycleElement }

	public class Keyboard
	{
		public static Keyboard Default { get; } = new Keyboard();
		public static Keyboard Numeric { get; } = new Keyboard();
	}

	public abstract class ImageSource
	{
		public static ImageSource FromFile(string file)
		{
			return new FileImageSource { File = file };
		}

		public static ImageSource FromStream(Func<Stream> stream)
		{
			return new StreamImageSource { Stream = stream };
		}

		public static implicit operator ImageSource(string source)
		{
			// Every string becomes a FileImageSource here, while Xamarin.Forms turns an absolute
			// URI that is not a file URI into a UriImageSource.
			return source == null ? null : FromFile(source);
		}
	}

	public sealed class FileImageSource : ImageSource
	{
		public string File { get; set; }

		public static implicit operator FileImageSource(string file)
		{
			return file == null ? null : new FileImageSource { File = file };
		}

		public override string ToString()
		{
			return File;
		}
	}

	public sealed class StreamImageSource : ImageSource
	{
		public Func<Stream> Stream { get; set; }
	}

	// The app runs as on Android, so the Android value is the one taken.
	public class OnPlatform<T>
	{
		public T iOS { get; set; }
		public T Android { get; set; }
		public T WinPhone { get; set; }

		public static implicit operator T(OnPlatform<T> onPlatform)
		{
			return onPlatform.Android;
		}
	}
}
