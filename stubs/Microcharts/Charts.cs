// Stand-in for Microcharts (not served here): charts that keep their entries and settings; nothing is drawn.
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
	public class Entry
	{
		public Entry(float value)
		{
			Value = value;
		}

		public float Value { get; private set; }
		public string Label { get; set; }
		public string ValueLabel { get; set; }
		public SKColor Color { get; set; }
		public SKColor TextColor { get; set; }
	}

	/// <summary>
	/// Microcharts charts draw themselves on a SkiaSharp canvas; this Chart has no drawing members.
	/// </summary>
	public abstract class Chart
	{
		public IEnumerable<Entry> Entries { get; set; }
		public float LabelTextSize { get; set; } = 16;
	}

	public enum LineMode { None, Spline, Straight }

	public class LineChart : Chart
	{
		public float LineSize { get; set; } = 3;
		public LineMode LineMode { get; set; } = LineMode.Spline;
	}

	public class BarChart : Chart
	{
	}

	public class DonutChart : Chart
	{
		public float HoleRadius { get; set; }
	}

	public class RadarChart : Chart
	{
	}

	public class Legend
	{
	}
}
