/*
 * Stores one sensor row of a user and the measurements derived from it, serialized with lower-case
 * JSON names, while Report and the computed properties stay out of the data contract. Assigning
 * Instance passes the model to Report.InitSensor. LoadLastHistoryAsync merges newer history from
 * the SensorKit sensor with the same Id into Instance, then calls UpdateMeasurements to recompute
 * turn, jump and stress figures. DeleteAsync drops one history item, recomputes and saves the
 * account's sensors. Every setter goes through SetValue and also names the computed properties
 * that read the changed value, so they are notified too.
 */
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SensorKitSDK;

namespace BelroVik
{
    /// <summary>
    /// One sensor of the user (a row of the SensorData table): the sensor with its history and the measurements taken from it.
    /// </summary>
    [DataTable("SensorData")]
    [DataContract]
    public class SensorDataModel : ViewModel, ISensorModel
    {
        #region fields
        /// <summary>
        /// Backing fields. In this class each is written only through SetValue in its property's
        /// setter, so a write always goes with a change notification.
        /// </summary>
        private string _id;
        private string _userId;
        private SensorModel _instance;
        private ReportingModel _report;
        private double _stress;
        private double _stressAvg;
        private int _turns;
        private double _turnGMax;
        private double _turnGAvg;
        private double _travg;
        private int _air;
        private double _airGMax;
        private int _steps;
        #endregion fields

        public SensorDataModel()
        {
            // Report must exist before Instance is assigned, because the Instance setter calls
            // Report.InitSensor on it.
            Report = new ReportingModel();
        }

        #region Properties

        [JsonProperty(PropertyName = "id")]
        public string id
        {
            get { return _id; }
            set { SetValue(ref _id, value, "id"); }
        }

        [JsonProperty(PropertyName = "userId")]
        public string userId
        {
            get { return _userId; }
            set { SetValue(ref _userId, value, "userId"); }
        }

        [JsonProperty(PropertyName = "sensor")]
        public SensorModel Instance
        {
            get { return _instance; }
            set
            {
                // Name, Tag, IsLive and IsSubscribed read Instance, so they are notified with it.
                // InitSensor runs only when SetValue returns true and the new sensor is not null,
                // so clearing Instance leaves Report as it was.
                if (SetValue(ref _instance, value, "Instance", "Name", "Tag", "IsLive", "IsSubscribed") && value != null)
                {
                    Report.InitSensor(this);
                }
            }
        }

        [IgnoreDataMember]
        public ReportingModel Report
        {
            get { return _report; }
            set { SetValue(ref _report, value, "Report"); }
        }

        [JsonProperty(PropertyName = "stress")]
        public double stress
        {
            get { return _stress; }
            set { SetValue(ref _stress, value, "stress"); }
        }

        [JsonProperty(PropertyName = "stressAvg")]
        public double stressAvg
        {
            get { return _stressAvg; }
            set { SetValue(ref _stressAvg, value, "stressAvg"); }
        }

        [JsonProperty(PropertyName = "turns")]
        public int turns
        {
            get { return _turns; }
            set { SetValue(ref _turns, value, "turns"); }
        }

        [JsonProperty(PropertyName = "turnGMax")]
        public double TurnGMax
        {
            get { return _turnGMax; }
            set { SetValue(ref _turnGMax, value, "TurnGMax"); }
        }

        [JsonProperty(PropertyName = "turnGAvg")]
        public double TurnGAvg
        {
            get { return _turnGAvg; }
            set { SetValue(ref _turnGAvg, value, "TurnGAvg"); }
        }

        [JsonProperty(PropertyName = "travg")]
        public double travg
        {
            get { return _travg; }
            set { SetValue(ref _travg, value, "travg"); }
        }

        [JsonProperty(PropertyName = "air")]
        public int air
        {
            get { return _air; }
            // AirCount mirrors air, so both names are notified.
            set { SetValue(ref _air, value, "air", "AirCount"); }
        }

        [JsonProperty(PropertyName = "airGMax")]
        public double AirGMax
        {
            get { return _airGMax; }
            set { SetValue(ref _airGMax, value, "AirGMax"); }
        }

        [JsonProperty(PropertyName = "steps")]
        public int steps
        {
            get { return _steps; }
            set { SetValue(ref _steps, value, "steps"); }
        }
        #endregion Properties

        #region Computed Properties

        [IgnoreDataMember]
        public string Name => Instance?.Name;

        [IgnoreDataMember]
        public string Tag => Instance?.Tag;

        [IgnoreDataMember]
        public bool IsLive => Instance != null && Instance.IsLive;

        [IgnoreDataMember]
        public bool IsSubscribed => Instance != null && Instance.IsSubscribed;

        [IgnoreDataMember]
        public int AirCount => air;

        // The average g-force of the jumps in the history, as TurnGAvg is of the turns.
        [IgnoreDataMember]
        public double AirGAvg => Instance == null ? 0 : Instance.AirHistory.Select(i => i.GForce).DefaultIfEmpty(0).Average();

        #endregion Computed Properties

        public Task SetLogging(bool enabled)
        {
            return Instance.SetLogging(enabled);
        }

        public Task SetAutoUpdates(bool enabled)
        {
            return Instance.SetAutoUpdates(enabled);
        }

        /// <summary>
        /// Takes the history that the sensor recorded after the last item kept here, then updates the measurements.
        /// </summary>
        public Task LoadLastHistoryAsync()
        {
            // Looks for the SensorKit sensor with this Id. If none is found, or it is the very
            // object already held, nothing is merged and the measurements are only recomputed.
            var sensor = SensorKit.Instance.Sensors.FirstOrDefault(s => s.Id == Instance.Id);
            if (sensor != null && sensor != Instance)
            {
                // Only items newer than the newest kept item are appended. For example, if the
                // kept turns end at 09:02 and the sensor now also has a turn at 09:04, only that
                // turn is added, giving 4 turns.
                Instance.TurnHistory = Instance.TurnHistory.Concat(After(sensor.TurnHistory, Instance.TurnHistory)).ToList();
                Instance.AirHistory = Instance.AirHistory.Concat(After(sensor.AirHistory, Instance.AirHistory)).ToList();
                Instance.SummaryHistory = Instance.SummaryHistory.Concat(After(sensor.SummaryHistory, Instance.SummaryHistory)).ToList();
                Instance.Name = sensor.Name;
                Instance.IsLive = sensor.IsLive;
                Instance.IsSubscribed = sensor.IsSubscribed;
                Instance.LastSync = sensor.LastSync;
                Instance.AirCount = sensor.AirCount;
                Instance.stressAvg = sensor.stressAvg;
                Instance.Value = sensor.Value;
                // The properties here were changed on Instance itself, so their notifications are
                // raised by hand.
                NotifyPropertyChanged("Instance", "Name", "IsLive", "IsSubscribed");
            }
            UpdateMeasurements();
            return Task.CompletedTask;
        }

        private static IEnumerable<T> After<T>(IEnumerable<T> recorded, IEnumerable<T> kept) where T : SensorItem
        {
            // With an empty kept history, last is DateTime.MinValue and the whole recorded history
            // is taken. An item whose timestamp equals the newest kept one is treated as already
            // kept and is skipped.
            var last = kept.Any() ? kept.Max(i => i.timestamp) : DateTime.MinValue;
            return recorded.Where(i => i.timestamp > last).ToList();
        }

        /// <summary>
        /// Measurements from the history; stress is the highest average the sensor reported.
        /// </summary>
        public void UpdateMeasurements()
        {
            // stress never goes down: it keeps the larger of its current value and the sensor's
            // latest average. If stress is 41 and the sensor now reports 32.5, it stays 41.
            stressAvg = Instance.stressAvg;
            stress = Math.Max(stress, Instance.stressAvg);

            // Materialized once so Count, Max and Average don't each enumerate the history. An
            // empty history gives 0 rather than letting Max or Average throw. Turns of 1.8, 2.4
            // and 2.0 give turns 3, TurnGMax 2.4 and TurnGAvg about 2.07.
            var t = Instance.TurnHistory.ToList();
            turns = t.Count;
            TurnGMax = t.Count > 0 ? t.Max(i => i.GForce) : 0;
            TurnGAvg = t.Count > 0 ? t.Average(i => i.GForce) : 0;

            air = Instance.AirHistory.Count();
            // The maximum covers the jumps' GForce and the summaries' airgmax together. With one
            // jump at 3.1 and a summary at 3.4 it is 3.4; deleting that summary drops it to 3.1.
            // DefaultIfEmpty keeps Max from throwing when both are empty.
            AirGMax = Instance.AirHistory.Select(i => i.GForce).Concat(Instance.SummaryHistory.Select(i => i.airgmax)).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// Removes a turn, jump or summary from the history and saves the user's sensors.
        /// </summary>
        public async Task DeleteAsync(SensorItem item)
        {
            // Each history is replaced by a filtered copy rather than edited in place. An item of
            // none of the three types removes nothing, but the measurements are still recomputed
            // and saved.
            if (item is SensorTurnItem turn)
                Instance.TurnHistory = Instance.TurnHistory.Where(i => i != turn).ToList();
            else if (item is SensorAirItem jump)
                Instance.AirHistory = Instance.AirHistory.Where(i => i != jump).ToList();
            else if (item is SensorSummaryItem summary)
                Instance.SummaryHistory = Instance.SummaryHistory.Where(i => i != summary).ToList();

            UpdateMeasurements();
            // Saves the account's whole sensor collection, not only this row.
            await CommonState.Account.Sensors.SaveAsync();
        }
    }
}
