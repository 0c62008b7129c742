// Stands in for the phone's GPS receiver (the app's BelroVik.ILocationProvider): each fix that the phone's
// user gives (`gps LAT LON ALT`) is reported with the time it came and the speed from the fix before it.
using System;
using BelroVik;

namespace Phone
{
	public class PhoneGps : ILocationProvider
	{
		public TrackingLocation LastLocation { get; private set; }

		// The GPS of this phone is switched on.
		public bool IsLocationConfigured
		{
			get { return true; }
		}

		public event Action<double, double> InitialPosition;
		public event Action<TrackingLocation> LocationChanged;

		// On the phone this opens the location settings.
		public void ConfigureLocation()
		{
			Console.WriteLine("OPEN: location settings");
		}

		public void Init(bool flag)
		{
			if (LastLocation != null)
				InitialPosition?.Invoke(LastLocation.Latitude, LastLocation.Longitude);
		}

		public void Feed(double latitude, double longitude, double altitude)
		{
			var fix = new TrackingLocation { Time = DateTimeOffset.Now, Latitude = latitude, Longitude = longitude, Altitude = altitude, Accuracy = 5 };
			var last = LastLocation;
			if (last != null && fix.Time > last.Time)
				fix.Speed = Meters(last, fix) / (fix.Time - last.Time).TotalSeconds;
			LastLocation = fix;
			if (last == null)
				InitialPosition?.Invoke(latitude, longitude);
			LocationChanged?.Invoke(fix);
		}

		// Great-circle distance (haversine).
		static double Meters(TrackingLocation a, TrackingLocation b)
		{
			double rad = Math.PI / 180, dLat = (b.Latitude - a.Latitude) * rad, dLon = (b.Longitude - a.Longitude) * rad;
			double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(a.Latitude * rad) * Math.Cos(b.Latitude * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
			return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
		}
	}
}
