/*
 * Collects a session's turns, keeps their summed duration and stores the whole model as JSON in a
 * cache entry keyed by user and day. Add keeps duration matched to Items. GetTurns gives a
 * time-bounded view of Items, and SaveAsync writes the model at most one save at a time.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace BelroVik
{
    [DataContract]
    public class TurnModel : ViewModel
    {
        string _folder = "_motion";

        /// <summary>
        /// Set while a save runs, so a SaveAsync call that overlaps it skips instead of writing at
        /// the same time.
        /// </summary>
        bool _isSaving;

        double _duration = 0;
        [DataMember]
        public double duration
        {
            get
            {
                return _duration;
            }
            set
            {
                SetValue(ref _duration, value, "duration", "durationTime");
            }
        }

        [IgnoreDataMember]
        public TimeSpan durationTime
        {
            get
            {
                return TimeSpan.FromSeconds(duration);
            }
        }

        ObservableCollection<TurnItem> _items = new ObservableCollection<TurnItem>();
        [DataMember]
        public ObservableCollection<TurnItem> Items
        {
            get
            {
                return _items;
            }
            set
            {
                SetValue(ref _items, value);
            }
        }

        /// <summary>
        /// Both ends are inclusive. The query is lazy, so it reflects Items at the time the result
        /// is enumerated.
        /// </summary>
        public IEnumerable<TurnItem> GetTurns(DateTimeOffset start, DateTimeOffset end)
        {
            return Items.Where(a => a.Timestamp >= start && a.Timestamp <= end);
        }

        public void Add(TurnItem item)
        {
            Items.Add(item);

            // Only items added through this method count toward duration.
            duration += item.duration;
        }

        public async Task SaveAsync()
        {
            try
            {
                // An empty model is never saved.
                if (!_isSaving && Items.Count > 0)
                {
                    _isSaving = true;
                    // The key drops a fixed-length prefix from the user id and appends today's
                    // date as yyyyMMdd, so every save on one day uses the same key. A user id
                    // shorter than that prefix throws, and the catch logs it.
                    await JsonCache.Set(_folder, string.Format("turns_{0}_{1:yyyyMMdd}", CommonState.Account.UserProfile.userId.Substring("Winter:".Length), DateTimeOffset.Now.Date), this);
                    _isSaving = false;
                }
            }
            catch(Exception ex)
            {
                // Clears the guard on failure so that later saves are not blocked.
                _isSaving = false;
                Logger.WriteLine(ex);
            }
        }
    }
}
