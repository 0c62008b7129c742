// Stands in for the phone's accelerometer (the app's BelroVik.IAccelerometerProvider): once started it reports
// the readings that a test hands it (Feed); the phone lying on the table reports none.
using System;
using BelroVik;

namespace Phone
{
	public class PhoneAccelerometer : IAccelerometerProvider
	{
		public bool IsStarted { get; private set; }

		public event Action<SensorReading> AccelerometerChanged;

		public void Init()
		{
			IsStarted = true;
		}

		public void Feed(double x, double y, double z)
		{
			if (IsStarted)
				AccelerometerChanged?.Invoke(new SensorReading { Timestamp = DateTimeOffset.Now, X = x, Y = y, Z = z });
		}
	}
}
