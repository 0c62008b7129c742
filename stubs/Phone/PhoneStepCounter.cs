// Stands in for the phone's step counter (the app's BelroVik.IStepProvider): a count of today's steps that grows
// by what the phone's user walks (`steps N`); each reading is the running total, as the phone's sensor gives it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelroVik;

namespace Phone
{
	public class PhoneStepCounter : IStepProvider
	{
		readonly List<StepItem> _readings = new List<StepItem> { new StepItem { Timestamp = DateTime.Today } };

		public bool IsAvailable
		{
			get { return true; }
		}

		public StepItem LastReading
		{
			get { return _readings.Last(); }
		}

		public event Action<StepItem> StepReadingChanged;

		public void Walk(int steps)
		{
			var reading = new StepItem { Timestamp = DateTime.Now, WalkingStepCount = LastReading.WalkingStepCount + steps };
			_readings.Add(reading);
			StepReadingChanged?.Invoke(reading);
		}

		// The running total at the start of today, then the last one of each hour since.
		public Task<List<StepItem>> GetTodayHourlyHistoryAsync()
		{
			var today = _readings.Where(r => r.Timestamp >= DateTime.Today).ToList();
			var hourly = today.Take(1).Concat(today.Skip(1).GroupBy(r => r.Timestamp.Hour).Select(g => g.Last()));
			return Task.FromResult(hourly.ToList());
		}
	}
}
