/*
 * Mutable latitude and longitude pair; the constructor sets both, and either may change later.
 */
namespace BelroVik
{
    public class Point
    {
        public Point(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
