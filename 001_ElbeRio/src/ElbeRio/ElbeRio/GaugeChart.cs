using Microcharts;

namespace ElbeRio
{
    // A gauge of the entries with a caption in its middle.
    public class GaugeChart : Chart
    {
        /// <summary>
        /// The text drawn in the middle of the gauge.
        /// </summary>
        public string Caption { get; set; }

        public float CaptionTextSize { get; set; }

        public float LineSize { get; set; }
    }
}
