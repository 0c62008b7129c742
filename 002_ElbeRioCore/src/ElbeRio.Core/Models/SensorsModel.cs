/*
 * Holds the user's sensors, saved as JSON in a per-user file and mirrored to the SensorData table,
 * next to the sensors found by the last kit scan. CombinedSensors lists the user's sensors first,
 * then scanned sensors the user does not own yet. UpdateCombinedSensorMeasurements folds all user
 * sensors into one set of figures, and Report is built lazily from this model. The flow is
 * LoadLocalAsync to restore, ScanAsync or Sync to merge new history, the upload methods to push
 * rows and Delete to drop a sensor. Uploads return silently when the account is unregistered or
 * offline, and failures are logged, not thrown.
 */
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SensorKitSDK;

namespace BelroVik
{
    /// <summary>
    /// The user's sensors (kept locally and in the SensorData table), the sensors found by the last scan
    /// and the measurements of all the user's sensors together.
    /// </summary>
    public class SensorsModel : ViewModel
    {
        private static string _folder = "sensors";

        private IMobileServiceTable<SensorDataModel> _sensorDataTable;
        private ObservableCollection<SensorDataModel> _userSensors = new ObservableCollection<SensorDataModel>();
        /// <summary>
        /// Replaced on each scan with the kit's sensor list at that moment.
        /// </summary>
        private List<SensorModel> _scanned = new List<SensorModel>();
        private ReportingModel _report;
        /// <summary>
        /// Makes a second UploadMissingSensorDataAsync call that starts while one is running return
        /// at once; the finally block resets it even when an upload throws.
        /// </summary>
        private bool _isUploading;

        private double _stressMax;
        private double _stressAvg;
        private int _turnCount;
        private double _tgmax;
        private double _tgavg;
        private int _airCount;
        private double _airgmax;

        public SensorsModel()
        {
            _sensorDataTable = CommonState.MobileService.GetTable<SensorDataModel>();
        }

        /// <summary>
        /// Built from the current profile on every access, so after an account change reads and
        /// writes go to a different file.
        /// </summary>
        private string File => $"sensors_{CommonState.Account.UserProfile.UserIdGuid}";

        public ObservableCollection<SensorDataModel> UserSensors
        {
            get { return _userSensors; }
            // Replacing the collection also notifies CombinedSensors. Add and Remove do not, so
            // LoadLocalAsync, ScanAsync and Delete raise it themselves.
            set { SetValue(ref _userSensors, value, "UserSensors", "CombinedSensors"); }
        }

        /// <summary>
        /// The user's sensors, then the scanned sensors that are not the user's yet.
        /// </summary>
        public IEnumerable<ISensorModel> CombinedSensors =>
            UserSensors.Cast<ISensorModel>().Concat(_scanned.Where(s => !UserSensors.Any(u => u.Instance.Id == s.Id))).ToList();

        public ReportingModel Report
        {
            get
            {
                // Built on first read; the setter stores a report without calling
                // InitSensorSummary.
                if (_report == null)
                {
                    _report = new ReportingModel();
                    _report.InitSensorSummary(this);
                }
                return _report;
            }
            set { SetValue(ref _report, value, "Report"); }
        }

        #region Measurements of all sensors
        public double stressMax
        {
            get { return _stressMax; }
            set { SetValue(ref _stressMax, value, "stressMax"); }
        }

        public double stressAvg
        {
            get { return _stressAvg; }
            set { SetValue(ref _stressAvg, value, "stressAvg"); }
        }

        public int TurnCount
        {
            get { return _turnCount; }
            set { SetValue(ref _turnCount, value, "TurnCount"); }
        }

        public double tgmax
        {
            get { return _tgmax; }
            set { SetValue(ref _tgmax, value, "tgmax"); }
        }

        public double tgavg
        {
            get { return _tgavg; }
            set { SetValue(ref _tgavg, value, "tgavg"); }
        }

        public int AirCount
        {
            get { return _airCount; }
            set { SetValue(ref _airCount, value, "AirCount"); }
        }

        public double airgmax
        {
            get { return _airgmax; }
            set { SetValue(ref _airgmax, value, "airgmax"); }
        }
        #endregion

        /// <summary>
        /// Item types without a case of their own fall back to the sensor icon.
        /// </summary>
        public static string GetSensorItemIconById(SensorItemTypes type)
        {
            switch (type)
            {
                case SensorItemTypes.Summary:
                    return ReportingModel.GetCharById("stats");
                case SensorItemTypes.Turn:
                    return ReportingModel.GetCharById("splits");
                case SensorItemTypes.Jump:
                    return ReportingModel.GetCharById("airtime");
                default:
                    return ReportingModel.GetCharById("sensor");
            }
        }

        public void UpdateCombinedSensorMeasurements()
        {
            var sensors = UserSensors.ToList();
            var withTurns = sensors.Where(s => s.turns > 0).ToList();
            // With no sensors, DefaultIfEmpty gives 0 instead of Max throwing.
            stressMax = sensors.Select(s => s.stress).DefaultIfEmpty(0).Max();
            // A plain mean over all sensors, so sensors with an average of 0 pull it down.
            stressAvg = sensors.Select(s => s.stressAvg).DefaultIfEmpty(0).Average();
            TurnCount = sensors.Sum(s => s.turns);
            tgmax = sensors.Select(s => s.TurnGMax).DefaultIfEmpty(0).Max();
            // Weighted by turns: 10 turns at 2.0 g and 30 turns at 1.0 g give (20 + 30) / 40 =
            // 1.25. The withTurns check avoids dividing when there are no turns.
            tgavg = withTurns.Count > 0 ? withTurns.Sum(s => s.TurnGAvg * s.turns) / TurnCount : 0;
            AirCount = sensors.Sum(s => s.air);
            airgmax = sensors.Select(s => s.AirGMax).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// Adds the user's sensors saved on the phone.
        /// </summary>
        public async Task LoadLocalAsync()
        {
            var saved = await JsonCache.GetFromCache<List<SensorDataModel>>(_folder, File);
            if (saved != null)
            {
                // Skips saved entries without a sensor and those whose sensor Id is already
                // listed, so a repeated load does not duplicate them.
                foreach (var sensor in saved.Where(s => s.Instance != null && !UserSensors.Any(u => u.Instance.Id == s.Instance.Id)))
                {
                    UserSensors.Add(sensor);
                }
                // Figures come from the saved fields; no history is merged here.
                UpdateCombinedSensorMeasurements();
                OnPropertyChanged("CombinedSensors");
            }
        }

        public async Task SaveAsync()
        {
            try
            {
                // Writes the whole list. A failure is only logged, so callers cannot tell it
                // happened.
                await JsonCache.Set(_folder, File, UserSensors.ToArray());
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Looks for sensors and takes the new history of the user's sensors.
        /// </summary>
        public async Task ScanAsync()
        {
            // The kit is initialised on every scan, and its current list becomes the scanned set.
            SensorKit.Instance.Init();
            _scanned = SensorKit.Instance.Sensors.ToList();
            foreach (var sensor in UserSensors)
            {
                // Sensors are merged one after another. Combined figures are recomputed by Sync,
                // LoadLocalAsync and Delete, not here.
                await sensor.LoadLastHistoryAsync();
            }
            await SaveAsync();
            OnPropertyChanged("CombinedSensors");
        }

        /// <summary>
        /// Takes the new history of the sensor, saves it and sends it to the service.
        /// </summary>
        public async Task Sync(SensorDataModel sensor)
        {
            // Merging and saving come before the upload, so the local file holds the new history
            // even when the upload is skipped.
            await sensor.LoadLastHistoryAsync();
            await SaveAsync();
            await UploadAsync(sensor);
            UpdateCombinedSensorMeasurements();
        }

        /// <summary>
        /// Sends the measurements of all the user's sensors to the service.
        /// </summary>
        public async Task UpdateOnlineUserSensors()
        {
            // Iterates over a copy, so the collection can change during the awaits.
            foreach (var sensor in UserSensors.ToList())
            {
                await UploadAsync(sensor);
            }
        }

        /// <summary>
        /// Adds the user's sensors that the service does not have yet.
        /// </summary>
        public async Task UploadMissingSensorDataAsync()
        {
            if (_isUploading)
                return;

            _isUploading = true;
            try
            {
                // Only sensors that have never been inserted are sent.
                foreach (var sensor in UserSensors.Where(s => s.id == null).ToList())
                {
                    await UploadAsync(sensor);
                }
            }
            finally
            {
                _isUploading = false;
            }
        }

        private async Task UploadAsync(SensorDataModel sensor)
        {
            if (!CommonState.Account.IsRegisteredAndAddedToDatabase || !CommonState.IsOnline)
                return;

            try
            {
                // The insert fills the sensor's id from the service response. Saving right after
                // keeps that id locally, so the next upload becomes an update.
                if (sensor.id == null)
                {
                    await _sensorDataTable.InsertAsync(sensor);
                    await SaveAsync();
                }
                else
                {
                    await _sensorDataTable.UpdateAsync(sensor);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Forgets the sensor, on the phone and on the service.
        /// </summary>
        public async Task Delete(SensorDataModel reading)
        {
            // Removed and saved locally first, so a failed remote delete is only logged and leaves
            // the row on the service.
            UserSensors.Remove(reading);
            await SaveAsync();
            // A sensor that was never inserted has no row to delete.
            if (reading.id != null)
            {
                try
                {
                    await _sensorDataTable.DeleteAsync(reading);
                }
                catch (Exception ex)
                {
                    Logger.WriteLine(ex);
                }
            }
            UpdateCombinedSensorMeasurements();
            OnPropertyChanged("CombinedSensors");
        }
    }
}
