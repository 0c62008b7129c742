// Stand-in for OxyPlot.Xamarin.Forms (not served here): the view that shows an OxyPlot PlotModel (from OxyPlot.Core).
using OxyPlot;
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
	public class PlotView : View
	{
		public static readonly BindableProperty ModelProperty = BindableProperty.Create("Model", typeof(PlotModel), typeof(PlotView));

		public PlotModel Model
		{
			get { return (PlotModel)GetValue(ModelProperty); }
			set { SetValue(ModelProperty, value); }
		}
	}
}
