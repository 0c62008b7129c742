// Stand-in for Xamarin.Forms.Maps (not served here): a map that keeps its type, pins and region; nothing is drawn.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
	public struct Position
	{
		public Position(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}

	public struct Distance
	{
		public Distance(double meters)
		{
			Meters = meters;
		}

		public double Meters { get; }

		public static Distance FromMiles(double miles)
		{
			return new Distance(miles * 1609.344);
		}
	}

	public sealed class MapSpan
	{
		public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
		{
			Center = center;
			LatitudeDegrees = latitudeDegrees;
			LongitudeDegrees = longitudeDegrees;
		}

		public Position Center { get; private set; }
		public double LatitudeDegrees { get; private set; }
		public double LongitudeDegrees { get; private set; }

		// One degree of latitude is about 111.32 km; a degree of longitude shrinks with cos(latitude).
		public static MapSpan FromCenterAndRadius(Position center, Distance radius)
		{
			var km = radius.Meters / 1000;
			return new MapSpan(center, 2 * km / 111.32, 2 * km / (111.32 * Math.Cos(center.Latitude * Math.PI / 180)));
		}
	}

	public enum MapType { Street, Satellite, Hybrid }

	public enum PinType { Generic, Place, SavedPin, SearchResult }

	public class Pin
	{
		public PinType Type { get; set; }
		public Position Position { get; set; }
		public string Label { get; set; }
		public string Address { get; set; }
	}

	public class Map : View
	{
		public Map()
		{
		}

		public Map(MapSpan region)
		{
			VisibleRegion = region;
		}

		public MapType MapType { get; set; }
		public bool IsShowingUser { get; set; }
		public IList<Pin> Pins { get; } = new List<Pin>();
		public MapSpan VisibleRegion { get; private set; }

		public void MoveToRegion(MapSpan mapSpan)
		{
			// Sets VisibleRegion at once; in Xamarin.Forms.Maps, the native map's renderer sets
			// VisibleRegion only after the map has moved.
			VisibleRegion = mapSpan;
		}
	}
}
