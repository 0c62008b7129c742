/*
 * A tabbed page compiled from XAML, whose constructor just loads that markup.
 */
using ElbeRio.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Android.Content;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SensorDetailsPage : TabbedPage
	{
		public SensorDetailsPage()
		{
			// Creates the tabs and children declared in the page's XAML.
			InitializeComponent();
		}
	}
}
