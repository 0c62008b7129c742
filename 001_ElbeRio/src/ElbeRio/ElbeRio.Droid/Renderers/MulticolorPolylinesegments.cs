/*
 * Draws a list of tracking points on a Google map as polylines. The single-colour path draws one
 * line in a given colour. The multicolour path cuts the points into short chunks that share their
 * end points. Each chunk is coloured by the midpoint of its speed range, placed within the whole
 * list's speed range on a green-to-yellow-to-red scale.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using BelroVik;

namespace ElbeRio
{
    public class MulticolorPolylineSegment
    {
        Color _segmentColor = Color.Red;

        public Color SegmentColor {
            get {
                return _segmentColor;
            }
            set {
                _segmentColor = value;
            }
        }

        public static void AddSingleColorSegment (GoogleMap map, IList<TrackingLocation> locations, Color color)
        {
            // Fewer than two points draws nothing.
            if (map == null || locations == null || locations.Count < 2)
                return;

            var polylineOptions = new PolylineOptions ()
				.Visible (true)
				.InvokeColor (color)
				.InvokeWidth (WIDTH);	
			
            for (int x = 0; x < locations.Count; x++) {
				// Points with both latitude and longitude exactly 0 are skipped.
				if (locations[x].Latitude != 0 || locations[x].Longitude != 0)
                polylineOptions.Add (new LatLng (locations[x].Latitude, locations[x].Longitude));
			}

			map.AddPolyline (polylineOptions);
        }

		/// <summary>
		/// Line width used by every polyline drawn here.
		/// </summary>
		static float WIDTH = 10;
		
        public static void AddMulticolorSegments (GoogleMap map, IList<TrackingLocation> locations)
        {
            if (map == null || locations == null || locations.Count < 2)
                return;
            
            // Chunk length: below 200 points a line is flushed every 2 points, otherwise every
            // Count/100. For example, 1000 points give 10 per chunk, about 100 chunks.
            int multiplier = locations.Count < 200 ? 2 : locations.Count / 100;

            PolylineOptions currentLine = new PolylineOptions ().Visible (true).InvokeWidth (WIDTH);

            // The overall speed range is the scale every chunk colour is measured against.
            double minSpeed = locations.Min (s => s.Speed);
            double maxSpeed = locations.Max (s => s.Speed);

            double min = double.MaxValue;
            double max = 0;

            for (int x = 0; x < locations.Count; x++) {
                var location = locations [x];

                if (location.Speed < minSpeed)
                    minSpeed = location.Speed;

                if (location.Speed > maxSpeed)
                    maxSpeed = location.Speed;

                // min and max track only the current chunk and reset after each flush.
                if (location.Speed < min)
                    min = location.Speed;

                if (location.Speed > max)
                    max = location.Speed;
                
                var loc = new LatLng (location.Latitude, location.Longitude);
                currentLine.Add (loc);

                // x = 0 flushes at once, a one-point line. Each new line starts with the flushed
                // point, so consecutive chunks join without gaps.
                if (x % multiplier == 0) {
                    var baseAverageSpeed = (max+min)/2;

                    var color = GetSegmentColor (baseAverageSpeed, minSpeed, maxSpeed);

                    currentLine.InvokeColor (color);
                    map.AddPolyline (currentLine);

                    currentLine = new PolylineOptions ().Visible (true).InvokeWidth (WIDTH);
                    currentLine.Add (loc);

                    min = double.MaxValue;
                    max = 0;
                }

            }

            // Draws the points left after the last flush.
            if (currentLine.Points != null && currentLine.Points.Count > 0) {
                var baseAverageSpeed = (max+min)/2;

                var color = GetSegmentColor (baseAverageSpeed, minSpeed, maxSpeed);

                currentLine.InvokeColor (color);
                map.AddPolyline (currentLine);

                currentLine = new PolylineOptions ().Visible (true).InvokeWidth (WIDTH);

                min = double.MaxValue;
                max = 0;
            }
        }

        static Color GetSegmentColor(double current, double min, double max)
        {
            // Maps current to a 0–1 fraction of the range; with one speed throughout, the range is
            // zero, so the colour is red.
            if (max != min)
            {
                return PercentToColor((current - min) / (max - min));
            } else {
                // the color scale is based on the max and min speeds, if this
                // happens, there is only 1 speed and this should be red.
                return Color.Red; 
            }
        }

        /// <summary>
        /// Below 0.5 green stays full and red rises; from 0.5 red stays full and green falls. For
        /// example, 0.25 gives (127, 255, 0) and 0.75 gives (255, 128, 0). Values outside 0–1 give
        /// red.
        /// </summary>
        static Color PercentToColor(double percent) {
            if (percent < 0 || percent > 1)
                return Color.Red;

            int g, r;

            if (percent < 0.5)
            {
                g = 255;
                r = (int)(255 * percent / 0.5);
            }
            else
            {
                r = 255;
                g = 255 - (int)(255 * (percent - 0.5) / 0.5);
            }	
                
            if (g == 0 && r == 0) {
                return Color.Red;
            }

            return Color.Rgb (r, g, 0);
        }
    }
}
