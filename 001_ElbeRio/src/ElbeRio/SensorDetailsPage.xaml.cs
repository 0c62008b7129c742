using Newtonsoft.Json;
using ElbeRio.Core;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Microcharts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;
using OxyPlot.Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ElbeRio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SensorDetailsPage : TabbedPage
	{
	}
}
