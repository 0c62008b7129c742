/*
 * Holds one Microcharts Chart in a settable property; the class stores nothing else.
 */
using Microcharts;
using Xamarin.Forms;

namespace ElbeRio
{
    public class SensorChart
    {
        public Chart ChartData { get; set; }
    }
}
