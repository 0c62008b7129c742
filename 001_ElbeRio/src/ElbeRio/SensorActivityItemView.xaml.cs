/*
 * Builds a Xamarin.Forms view that shows the given symbol as text over a background of the given
 * color.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SensorActivityItemView : ContentView
	{
        public SensorActivityItemView (string symbol, Color color)
		{
			// Must run first, because it creates the XAML-named grid and icon elements that the
			// next lines set.
			InitializeComponent ();

            grid.BackgroundColor = color;
            icon.Text = symbol;
        }

	}
}
