/*
 * Simplifies a track with the Ramer-Douglas-Peucker algorithm, treating longitude and latitude as
 * flat x and y. The public method chooses the end points, Reduce recursively collects the indices
 * of the points to keep, and PerpendicularDistance measures how far a point lies from the line
 * through a segment's ends. The kept indices are sorted, so the result follows the order of the
 * track.
 */
using System;
using System.Collections.Generic;

namespace BelroVik
{
    public static class RamerDouglasPeucker
    {
        /// <summary>
        /// Reduces the points of a track to those that deviate more than the tolerance (degrees)
        /// from the line between their neighbours; first and last points are kept.
        /// </summary>
        public static List<TrackingLocation> DouglasPeuckerReduction(List<TrackingLocation> points, double tolerance)
        {
            // Null gives an empty list and fewer than three points give a copy, since with only
            // two ends there is nothing between them to drop.
            if (points == null || points.Count < 3)
            {
                return new List<TrackingLocation>(points ?? new List<TrackingLocation>());
            }

            int first = 0;
            int last = points.Count - 1;
            // Identical first and last points would make every distance a point distance
            while (last > first && points[first].Latitude == points[last].Latitude && points[first].Longitude == points[last].Longitude)
            {
                last--;
            }

            List<int> keep = new List<int> { first, last };
            Reduce(points, first, last, tolerance, keep);
            // If trailing points were skipped because they matched the first, the real last point
            // is added back, so a closed loop still ends where it started.
            if (last < points.Count - 1)
            {
                keep.Add(points.Count - 1);
            }
            keep.Sort();

            List<TrackingLocation> result = new List<TrackingLocation>();
            foreach (int i in keep)
            {
                result.Add(points[i]);
            }
            return result;
        }

        static void Reduce(List<TrackingLocation> points, int first, int last, double tolerance, List<int> keep)
        {
            double maxDistance = 0;
            int farthest = 0;
            for (int i = first + 1; i < last; i++)
            {
                double distance = PerpendicularDistance(points[first], points[last], points[i]);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    farthest = i;
                }
            }

            // farthest stays 0 when no interior point had a positive distance, for example when
            // all lie on the line, so this check stops recursion even for a negative tolerance.
            // Both halves share the farthest point as an end.
            if (maxDistance > tolerance && farthest != 0)
            {
                keep.Add(farthest);
                Reduce(points, first, farthest, tolerance, keep);
                Reduce(points, farthest, last, tolerance, keep);
            }
        }

        static double PerpendicularDistance(TrackingLocation a, TrackingLocation b, TrackingLocation p)
        {
            double dx = b.Longitude - a.Longitude;
            double dy = b.Latitude - a.Latitude;
            double length = Math.Sqrt(dx * dx + dy * dy);
            if (length == 0)
            {
                // When both ends coincide, this is the plain distance from the point to a.
                return Math.Sqrt(Math.Pow(p.Longitude - a.Longitude, 2) + Math.Pow(p.Latitude - a.Latitude, 2));
            }
            // The cross product divided by the segment length. For example, with (lon, lat) values
            // a=(0,0), b=(2,0) and p=(1,1), this gives |2·(0−1) − (0−1)·0| / 2 = 1.
            return Math.Abs(dx * (a.Latitude - p.Latitude) - (a.Longitude - p.Longitude) * dy) / length;
        }
    }
}
