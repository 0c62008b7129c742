/*
 * Converts tracks to and from compact text using the Google encoded polyline scheme. Each number
 * is stored as its difference from the previous point, split into 5-bit chunks that are mapped to
 * printable characters. EncodeGooglePolyline and Decode work with latitude and longitude pairs,
 * while EncodeCompressed and DecodeCompressed carry five values per point, so each string must go
 * back through its matching decoder. EncodeValue and DecodeValue hold the character coding that
 * all four share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace BelroVik
{
    public static class GeoHelper
    {
        /// <summary>
        /// Google encoded polyline of the points (5 decimals).
        /// </summary>
        public static string EncodeGooglePolyline(IEnumerable<TrackingLocation> points)
        {
            StringBuilder sb = new StringBuilder();
            // Deltas start from zero, so the first point is written in full; for example, latitude
            // 52.5 becomes 5250000.
            long lastLat = 0, lastLon = 0;
            foreach (TrackingLocation p in points)
            {
                long lat = (long)Math.Round(p.Latitude * 1e5);
                long lon = (long)Math.Round(p.Longitude * 1e5);
                EncodeValue(sb, lat - lastLat);
                EncodeValue(sb, lon - lastLon);
                lastLat = lat;
                lastLon = lon;
            }
            return sb.ToString();
        }

        public static IEnumerable<Point> Decode(string encodedPoints)
        {
            List<Point> result = new List<Point>();
            int index = 0;
            long lat = 0, lon = 0;
            while (index < encodedPoints.Length)
            {
                lat += DecodeValue(encodedPoints, ref index);
                lon += DecodeValue(encodedPoints, ref index);
                // Running sums turn the deltas back into units of 1e-5 degrees, which are then
                // divided back to degrees; digits beyond the fifth decimal were lost when
                // encoding.
                result.Add(new Point(lat / 1e5, lon / 1e5));
            }
            return result;
        }

        /// <summary>
        /// Polyline-style encoding of the route details: latitude, longitude (1e-5 degrees),
        /// altitude (dm), time (s) and speed (cm/s) as deltas to the previous point.
        /// </summary>
        public static string EncodeCompressed(IEnumerable<TrackingLocation> points)
        {
            StringBuilder sb = new StringBuilder();
            // Keeps one running total per field in the order latitude, longitude, altitude, time,
            // speed, and the decoder reads them in that same order.
            long[] last = new long[5];
            foreach (TrackingLocation p in points)
            {
                // Altitude is stored in tenths (12.34 becomes 123), time in whole Unix seconds and
                // speed in hundredths (3.456 becomes 346).
                long[] values = {
                    (long)Math.Round(p.Latitude * 1e5),
                    (long)Math.Round(p.Longitude * 1e5),
                    (long)Math.Round(p.Altitude * 10),
                    p.Time.ToUnixTimeSeconds(),
                    (long)Math.Round(p.Speed * 100)
                };
                for (int i = 0; i < values.Length; i++)
                {
                    EncodeValue(sb, values[i] - last[i]);
                    last[i] = values[i];
                }
            }
            return sb.ToString();
        }

        public static IEnumerable<TrackingLocation> DecodeCompressed(string encodedDetails)
        {
            List<TrackingLocation> result = new List<TrackingLocation>();
            int index = 0;
            long[] values = new long[5];
            while (index < encodedDetails.Length)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] += DecodeValue(encodedDetails, ref index);
                }
                // Time comes back as the same instant in local time, without the sub-second part
                // that was dropped when encoding.
                result.Add(new TrackingLocation
                {
                    Latitude = values[0] / 1e5,
                    Longitude = values[1] / 1e5,
                    Altitude = values[2] / 10.0,
                    Time = DateTimeOffset.FromUnixTimeSeconds(values[3]).ToLocalTime(),
                    Speed = values[4] / 100.0
                });
            }
            return result;
        }

        /// <summary>
        /// Static map images come from Google, which is not reached from here: no image.
        /// </summary>
        public static Task<Stream> GetGoogleStaticMapAsync(string encodedPoints, object options)
        {
            // Returns a completed task whose result is null, so callers get no stream.
            return Task.FromResult<Stream>(null);
        }

        static void EncodeValue(StringBuilder sb, long value)
        {
            // Shifting left frees the low bit for the sign, and negative values are inverted so
            // that bit is set: -1 gives ~(-2) = 1, while 1 gives 2.
            long v = value < 0 ? ~(value << 1) : (value << 1);
            // Low 5 bits go first, 0x20 marks that more chunks follow, and adding 63 keeps the
            // characters printable. For example, 100 becomes 200, written as 'g' (8 | 0x20, plus
            // 63) followed by 'E' (6 plus 63).
            while (v >= 0x20)
            {
                sb.Append((char)((0x20 | (v & 0x1f)) + 63));
                v >>= 5;
            }
            sb.Append((char)(v + 63));
        }

        static long DecodeValue(string encoded, ref int index)
        {
            long result = 0;
            int shift = 0;
            int b;
            do
            {
                // Reverses EncodeValue: 'g' gives 40, which adds 8 and has the continue bit set;
                // 'E' gives 6, which adds 6 << 5 = 192 for 200. The loop also stops at the end of
                // the string.
                b = encoded[index++] - 63;
                result |= (long)(b & 0x1f) << shift;
                shift += 5;
            } while (b >= 0x20 && index < encoded.Length);
            // Undoes the sign step: 200 is even and gives 100, and 1 is odd and gives ~0 = -1.
            return (result & 1) != 0 ? ~(result >> 1) : (result >> 1);
        }
    }
}
