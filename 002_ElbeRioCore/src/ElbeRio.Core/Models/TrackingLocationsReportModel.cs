using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace BelroVik
{
    /// <summary>
    /// Tracking and laps of one user on one day (day details, workout entry).
    /// </summary>
    public class TrackingLocationsReportModel : ViewModel
    {
        DateTimeOffset _currentDate = DateTimeOffset.Now;
        IEnumerable<Lap> _laps;
        ObservableCollection<TrackingLocation> _tracking;
        string _userDisplayName;

        public DateTimeOffset CurrentDate
        {
            get => _currentDate;
            set => SetValue(ref _currentDate, value, nameof(CurrentDate));
        }

        public IEnumerable<Lap> Laps
        {
            get => _laps;
            set => SetValue(ref _laps, value, nameof(Laps));
        }

        public ObservableCollection<TrackingLocation> Tracking
        {
            get => _tracking;
            set => SetValue(ref _tracking, value, nameof(Tracking));
        }

        public string UserDisplayName
        {
            get => _userDisplayName;
            set => SetValue(ref _userDisplayName, value, nameof(UserDisplayName));
        }

        /// <summary>
        /// Loads the tracking of the day, from the local cache or the user's location sources.
        /// </summary>
        /// <param name="userId">the user, null for the current user</param>
        public async Task LoadByDateAsync(string userId, DateTimeOffset date)
        {
            try
            {
                var tracking = new TrackingLocationModel(userId ?? CommonState.Account.UserProfile.userId);
                await tracking.LoadByTimeAsync(date);
                Tracking = new ObservableCollection<TrackingLocation>(tracking.GetTrackingLocationsByDate(date).OrderBy(t => t.Time));
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Recomputes the distance along the tracking and the cumulative distance of the laps.
        /// </summary>
        public void Recalculate()
        {
            if (Tracking != null && Tracking.Count > 1)
            {
                MathHelper.RecalculateDistance(Tracking);
            }

            if (Laps != null)
            {
                double total = 0;
                foreach (var lap in Laps.OrderBy(l => l.activityTime))
                {
                    total += lap.distance;
                    lap.cumulativeDistance = total;
                }
            }
        }
    }
}
