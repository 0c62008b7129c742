/*
 * Holds the user's settings as bindable properties that read and write the app settings store on
 * every access, keyed by each property's name. The default given in each getter is used until a
 * value is saved. Setters save first and then raise PropertyChanged. A few values are derived
 * rather than stored: the license flag, the distance announcement in metres and the unit list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace BelroVik
{
    /// <summary>
    /// The user's settings (CommonState.Settings), kept in the app settings store under the property names.
    /// </summary>
    public class SettingsModel : ViewModel
    {
        private static ISettings Store
        {
            // This class caches nothing, so each get reads the store and the values survive
            // between launches.
            get { return ApplicationSettings.AppSettings; }
        }

        public IEnumerable<string> Units
        {
            get { return new string[] { "Imperial", "Metric" }; }
        }

        public ForceUnitsEnum ForceUnits
        {
            // The value is stored as an int, so an unknown stored number casts to an undefined
            // ForceUnitsEnum value rather than failing.
            get { return (ForceUnitsEnum)Store.GetValueOrDefault(nameof(ForceUnits), (int)ForceUnitsEnum.None); }
            // Unlike ViewModel.SetValue, these setters save and notify even when the value is
            // unchanged. Saving before notifying lets handlers read the new value.
            set { Store.AddOrUpdateValue(nameof(ForceUnits), (int)value); NotifyPropertyChanged(nameof(ForceUnits)); }
        }

        public bool IsLicensed
        {
            // Uses the same test as ViewModel.IsValidLicense, and raises no change event when the
            // license changes.
            get { return CommonState.License != null && CommonState.License.IsActiveSeasonPass; }
        }

        public Profile UserProfile
        {
            get
            {
                // The profile is stored as a JSON string, with the empty string standing for no
                // profile. Each get deserializes a new Profile, so edits to a returned object are
                // not saved until it is assigned back.
                string json = Store.GetValueOrDefault(nameof(UserProfile), string.Empty);
                return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Profile>(json);
            }
            set { Store.AddOrUpdateValue(nameof(UserProfile), value == null ? string.Empty : JsonConvert.SerializeObject(value)); NotifyPropertyChanged(nameof(UserProfile)); }
        }

        public bool IsSpeechOn
        {
            get { return Store.GetValueOrDefault(nameof(IsSpeechOn), true); }
            set { Store.AddOrUpdateValue(nameof(IsSpeechOn), value); NotifyPropertyChanged(nameof(IsSpeechOn)); }
        }

        public bool IsAnnounceByTime
        {
            get { return Store.GetValueOrDefault(nameof(IsAnnounceByTime), false); }
            set { Store.AddOrUpdateValue(nameof(IsAnnounceByTime), value); NotifyPropertyChanged(nameof(IsAnnounceByTime)); }
        }

        public double AnnouncementFreqSec
        {
            // The default of 300 seconds is five minutes.
            get { return Store.GetValueOrDefault(nameof(AnnouncementFreqSec), 300.0); }
            set { Store.AddOrUpdateValue(nameof(AnnouncementFreqSec), value); NotifyPropertyChanged(nameof(AnnouncementFreqSec)); }
        }

        // in km or miles, as the user sees it
        public double AnnouncementFreqDistance
        {
            get { return Store.GetValueOrDefault(nameof(AnnouncementFreqDistance), 1.0); }
            // Also notifies the converted value, since that value is computed from this one.
            set { Store.AddOrUpdateValue(nameof(AnnouncementFreqDistance), value); NotifyPropertyChanged(nameof(AnnouncementFreqDistance), nameof(AnnouncementFreqDistanceConverted)); }
        }

        // in meters
        public double AnnouncementFreqDistanceConverted
        {
            // For example, 2 becomes 3218.688 m when CommonState.IsImperial is true and 2000 m
            // otherwise. A change of units raises nothing here, so a binding refreshes only
            // through NotifyChanged or NotifyPropertyChanged.
            get { return AnnouncementFreqDistance * (CommonState.IsImperial ? 1609.344 : 1000); }
        }

        public double Countdown
        {
            get { return Store.GetValueOrDefault(nameof(Countdown), 3.0); }
            set { Store.AddOrUpdateValue(nameof(Countdown), value); NotifyPropertyChanged(nameof(Countdown)); }
        }

        public bool IsFacebookOn
        {
            get { return Store.GetValueOrDefault(nameof(IsFacebookOn), false); }
            set { Store.AddOrUpdateValue(nameof(IsFacebookOn), value); NotifyPropertyChanged(nameof(IsFacebookOn)); }
        }

        public bool IsShareTwitter
        {
            get { return Store.GetValueOrDefault(nameof(IsShareTwitter), false); }
            set { Store.AddOrUpdateValue(nameof(IsShareTwitter), value); NotifyPropertyChanged(nameof(IsShareTwitter)); }
        }

        public bool IsAutoPostOn
        {
            get { return Store.GetValueOrDefault(nameof(IsAutoPostOn), false); }
            set { Store.AddOrUpdateValue(nameof(IsAutoPostOn), value); NotifyPropertyChanged(nameof(IsAutoPostOn)); }
        }

        public double DistanceGoal
        {
            // The default goals are used until the user saves their own: 5000 distance, 1000
            // vertical, 10 runs, 3600 time, 10000 steps, 500 calories and 70 weight.
            get { return Store.GetValueOrDefault(nameof(DistanceGoal), 5000.0); }
            set { Store.AddOrUpdateValue(nameof(DistanceGoal), value); NotifyPropertyChanged(nameof(DistanceGoal)); }
        }

        public double VerticalGoal
        {
            get { return Store.GetValueOrDefault(nameof(VerticalGoal), 1000.0); }
            set { Store.AddOrUpdateValue(nameof(VerticalGoal), value); NotifyPropertyChanged(nameof(VerticalGoal)); }
        }

        public int RunGoal
        {
            get { return Store.GetValueOrDefault(nameof(RunGoal), 10); }
            set { Store.AddOrUpdateValue(nameof(RunGoal), value); NotifyPropertyChanged(nameof(RunGoal)); }
        }

        public int TimeGoal
        {
            get { return Store.GetValueOrDefault(nameof(TimeGoal), 3600); }
            set { Store.AddOrUpdateValue(nameof(TimeGoal), value); NotifyPropertyChanged(nameof(TimeGoal)); }
        }

        public int StepGoal
        {
            get { return Store.GetValueOrDefault(nameof(StepGoal), 10000); }
            set { Store.AddOrUpdateValue(nameof(StepGoal), value); NotifyPropertyChanged(nameof(StepGoal)); }
        }

        public double CaloriesGoal
        {
            get { return Store.GetValueOrDefault(nameof(CaloriesGoal), 500.0); }
            set { Store.AddOrUpdateValue(nameof(CaloriesGoal), value); NotifyPropertyChanged(nameof(CaloriesGoal)); }
        }

        public double WeightGoal
        {
            get { return Store.GetValueOrDefault(nameof(WeightGoal), 70.0); }
            set { Store.AddOrUpdateValue(nameof(WeightGoal), value); NotifyPropertyChanged(nameof(WeightGoal)); }
        }

        public double StrideWalk
        {
            // Both stride lengths default to 0, so a reader sees zero until a value is saved.
            get { return Store.GetValueOrDefault(nameof(StrideWalk), 0.0); }
            set { Store.AddOrUpdateValue(nameof(StrideWalk), value); NotifyPropertyChanged(nameof(StrideWalk)); }
        }

        public double StrideRun
        {
            get { return Store.GetValueOrDefault(nameof(StrideRun), 0.0); }
            set { Store.AddOrUpdateValue(nameof(StrideRun), value); NotifyPropertyChanged(nameof(StrideRun)); }
        }

        // wheel diameter in mm
        public double WheelSize
        {
            get { return Store.GetValueOrDefault(nameof(WheelSize), 700.0); }
            set { Store.AddOrUpdateValue(nameof(WheelSize), value); NotifyPropertyChanged(nameof(WheelSize)); }
        }

        public double GearRatio
        {
            get { return Store.GetValueOrDefault(nameof(GearRatio), 2.5); }
            set { Store.AddOrUpdateValue(nameof(GearRatio), value); NotifyPropertyChanged(nameof(GearRatio)); }
        }

        // ski length in m
        public double SkiLength
        {
            get { return Store.GetValueOrDefault(nameof(SkiLength), 1.7); }
            set { Store.AddOrUpdateValue(nameof(SkiLength), value); NotifyPropertyChanged(nameof(SkiLength)); }
        }

        public int LastActivityId
        {
            // The stored ids default to 0 until a first value is saved.
            get { return Store.GetValueOrDefault(nameof(LastActivityId), 0); }
            set { Store.AddOrUpdateValue(nameof(LastActivityId), value); NotifyPropertyChanged(nameof(LastActivityId)); }
        }

        public int LastTrainingPackage
        {
            get { return Store.GetValueOrDefault(nameof(LastTrainingPackage), 0); }
            set { Store.AddOrUpdateValue(nameof(LastTrainingPackage), value); NotifyPropertyChanged(nameof(LastTrainingPackage)); }
        }

        public DateTime LastLocationUploadDate
        {
            // Defaults to DateTime.MinValue until an upload date is saved, so any real date
            // compares later than it.
            get { return Store.GetValueOrDefault(nameof(LastLocationUploadDate), DateTime.MinValue); }
            set { Store.AddOrUpdateValue(nameof(LastLocationUploadDate), value); NotifyPropertyChanged(nameof(LastLocationUploadDate)); }
        }

        public void NotifyChanged(string propertyName)
        {
            // A public single-name wrapper around NotifyPropertyChanged. It raises a change on a
            // property whose inputs live outside this class, such as
            // AnnouncementFreqDistanceConverted.
            NotifyPropertyChanged(propertyName);
        }
    }
}
