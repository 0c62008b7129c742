// Stand-in for Microcharts.Forms (not served here): the view that shows a Microcharts chart.
using Xamarin.Forms;

namespace Microcharts.Forms
{
	public class ChartView : View
	{
		public static readonly BindableProperty ChartProperty = BindableProperty.Create("Chart", typeof(Chart), typeof(ChartView));

		public Chart Chart
		{
			get { return (Chart)GetValue(ChartProperty); }
			set { SetValue(ChartProperty, value); }
		}
	}
}
