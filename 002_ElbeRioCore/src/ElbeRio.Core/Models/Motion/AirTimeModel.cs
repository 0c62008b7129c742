/*
 * Records jumps as timestamped air-time items with a running total, persisted per user and per
 * day. AccelerometerModel's landing detection calls Add, which appends an item and increases
 * duration. SaveAsync writes the whole model, items and total together, to the motion folder.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BelroVik
{
    [DataContract]
    public class AirTimeItem : ViewModel
    {

        private DateTimeOffset _timeStamp;
        [DataMember]
        public DateTimeOffset Timestamp
        {
            get { return _timeStamp; }
            set { SetValue(ref _timeStamp, value, nameof(Timestamp)); }
        }

        private double _acceleration;
        [DataMember]
        public double acceleration
        {
            get { return _acceleration; }
            set { SetValue(ref _acceleration, value, nameof(acceleration)); }
        }


        private double _duration;
        [DataMember]
        public double duration
        {
            get { return _duration; }
            set { SetValue(ref _duration, value, nameof(duration), nameof(durationTime)); }
        }

        /// <summary>
        /// Derived from duration in seconds, which is why the duration setter names it as well.
        /// </summary>
        [IgnoreDataMember]
        public TimeSpan durationTime => TimeSpan.FromSeconds(duration);
    }

    [DataContract]
    public class AirTimeModel : ViewModel
    {
        string _folder = "_motion";

        private double _duration;
        [DataMember]
        public double duration
        {
            get { return _duration; }
            set { SetValue(ref _duration, value, nameof(duration)); }
        }

        private bool _isSaving;


        ObservableCollection<AirTimeItem> _items = new ObservableCollection<AirTimeItem>();
        [DataMember]
        public ObservableCollection<AirTimeItem> Items
        {
            get { return _items; }
            set { SetValue(ref _items, value, nameof(Items)); }
        }

        /// <summary>
        /// Sums the durations of items whose start Timestamp falls inside the inclusive range; no
        /// match gives 0.
        /// </summary>
        public double GetAirtime(DateTimeOffset start, DateTimeOffset end)
        {
            var f = Items.Where(a => a.Timestamp >= start && a.Timestamp <= end);
            if (f != null && f.Count() > 0)
            {
                return f.Sum(a => a.duration);
            }
            return 0;
        }


        public void Add(AirTimeItem item)
        {
            Items.Add(item);
            duration += item.duration;
        }

        public async Task SaveAsync()
        {
            try
            {
                // _isSaving skips a save while an earlier one is still awaited, and an empty model
                // is never written.
                if (!_isSaving && Items.Count > 0)
                {
                    _isSaving = true;
                    // The key drops as many leading characters of userId as the literal prefix
                    // has, then adds today's local date as yyyyMMdd. Each save on a given day
                    // therefore overwrites that day's file. A userId shorter than the prefix
                    // throws, and the exception is logged.
                    await JsonCache.Set<AirTimeModel>(_folder, $"airtime_{CommonState.Account.UserProfile.userId.Substring("Winter:".Length)}_{DateTimeOffset.Now.Date:yyyyMMdd}", this);
                    _isSaving = false;
                }
            }
            catch (Exception ex)
            {
                // Cleared on failure as well, so one failed save does not block later saves.
                _isSaving = false;
                Logger.WriteLine(ex);
            }
        }
    }
}
