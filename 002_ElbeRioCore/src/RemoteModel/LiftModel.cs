using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelroVik
{
	// The lifts of a resort and the points along them (SnowReport.Lifts), to name the lift of a lap.
	public class LiftModel : ViewModel
	{
		// A lift counts for a lap only when the track passes this close (metres) to one of its points.
		const double MaxLiftDistance = 100;

		int _resortId;
		List<Lift> _lifts = new List<Lift>();
		List<LiftLocations> _locations = new List<LiftLocations>();

		public LiftModel(int resortId)
		{
			_resortId = resortId;
		}

		public async Task LoadAsync()
		{
			try
			{
				_lifts = await CommonState.MobileService.GetTable<Lift>().Where(l => l.resortId == _resortId).ToListAsync();
				_locations = await CommonState.MobileService.GetTable<LiftLocations>().Where(l => l.resortId == _resortId).ToListAsync();
			}
			catch (Exception ex)
			{
				Logger.WriteLine(ex);
			}
		}

		// The lift with a point nearest to the track, or null when none is near.
		public Lift MostLikelyLiftOrDefault(IEnumerable<TrackingLocation> locations)
		{
			var track = locations.ToList();
			if (track.Count == 0)
				return null;

			foreach (var point in _locations)
			{
				point.Distance = track.Min(t => MathHelper.CalculateDistance(point.lat, point.lon, t.Latitude, t.Longitude));
			}

			var nearest = _locations.Where(p => p.Distance <= MaxLiftDistance).OrderBy(p => p.Distance).FirstOrDefault();
			return nearest == null ? null : _lifts.FirstOrDefault(l => l.liftId == nearest.liftId);
		}
	}
}
