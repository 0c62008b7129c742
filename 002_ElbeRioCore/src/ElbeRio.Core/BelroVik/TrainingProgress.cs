/*
 * One progress record of a user on one activity of a training plan, stored as a server table row,
 * with each field raising change notifications through ViewModel.SetValue. Beside the product and
 * activity ids and names, it carries the measured distance, vertical, calories, laps and duration.
 * Progress runs from 0 to 1, with 1 or more meaning complete. Reset clears the measured values and
 * goal flags while keeping the same record.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;

namespace BelroVik
{
    // The progress of one user on one activity of a training plan (TrainingProgressModel.Items).
    [DataTable("TrainingProgress")]
    [DataContract]
    public class TrainingProgress : ViewModel
    {
        int _id;
        [JsonProperty("id")]
        public int id
        {
            get { return _id; }
            set { SetValue(ref _id, value, nameof(id)); }
        }

        string _userId;
        [JsonProperty("userId")]
        public string userId
        {
            get { return _userId; }
            set { SetValue(ref _userId, value, nameof(userId)); }
        }

        string _ownerId;
        [JsonProperty("ownerId")]
        public string ownerId
        {
            get { return _ownerId; }
            set { SetValue(ref _ownerId, value, nameof(ownerId)); }
        }

        int _productId;
        [JsonProperty("productId")]
        public int productId
        {
            get { return _productId; }
            set { SetValue(ref _productId, value, nameof(productId)); }
        }

        string _productName;
        [JsonProperty("productName")]
        public string productName
        {
            get { return _productName; }
            set { SetValue(ref _productName, value, nameof(productName)); }
        }

        int _activityId;
        [JsonProperty("activityId")]
        public int activityId
        {
            get { return _activityId; }
            set { SetValue(ref _activityId, value, nameof(activityId)); }
        }

        int _activityTypeId;
        [JsonProperty("activityTypeId")]
        public int activityTypeId
        {
            get { return _activityTypeId; }
            set { SetValue(ref _activityTypeId, value, nameof(activityTypeId)); }
        }

        string _activityName;
        [JsonProperty("activityName")]
        public string activityName
        {
            get { return _activityName; }
            set { SetValue(ref _activityName, value, nameof(activityName)); }
        }

        // 0 to 1
        double _progress;
        [JsonProperty("progress")]
        public double progress
        {
            get { return _progress; }
            // Notifies IsActivityComplete, which turns true at 1.
            set { SetValue(ref _progress, value, nameof(progress), nameof(IsActivityComplete)); }
        }

        DateTimeOffset _trainingDate;
        [JsonProperty("trainingDate")]
        public DateTimeOffset trainingDate
        {
            get { return _trainingDate; }
            // TrainingPackage groups completions by the date part of this value in its own offset.
            set { SetValue(ref _trainingDate, value, nameof(trainingDate)); }
        }

        double _distance;
        [JsonProperty("distance")]
        public double distance
        {
            get { return _distance; }
            set { SetValue(ref _distance, value, nameof(distance)); }
        }

        double _vertical;
        [JsonProperty("vertical")]
        public double vertical
        {
            get { return _vertical; }
            set { SetValue(ref _vertical, value, nameof(vertical)); }
        }

        double _calories;
        [JsonProperty("calories")]
        public double calories
        {
            get { return _calories; }
            set { SetValue(ref _calories, value, nameof(calories)); }
        }

        double _laps;
        [JsonProperty("laps")]
        public double laps
        {
            get { return _laps; }
            set { SetValue(ref _laps, value, nameof(laps)); }
        }

        double _duration;
        [JsonProperty("duration")]
        public double duration
        {
            get { return _duration; }
            // time is an alias of duration, so it is notified with it.
            set { SetValue(ref _duration, value, nameof(duration), nameof(time)); }
        }

        // Time spent on the activity, checked against the plan's goalTime.
        [IgnoreDataMember]
        public double time => duration;

        bool _isDistGoal;
        [JsonProperty("isDistGoal")]
        public bool isDistGoal
        {
            get { return _isDistGoal; }
            // Within this class, only Reset changes the four goal flags.
            set { SetValue(ref _isDistGoal, value, nameof(isDistGoal)); }
        }

        bool _isRunGoal;
        [JsonProperty("isRunGoal")]
        public bool isRunGoal
        {
            get { return _isRunGoal; }
            set { SetValue(ref _isRunGoal, value, nameof(isRunGoal)); }
        }

        bool _isTimeGoal;
        [JsonProperty("isTimeGoal")]
        public bool isTimeGoal
        {
            get { return _isTimeGoal; }
            set { SetValue(ref _isTimeGoal, value, nameof(isTimeGoal)); }
        }

        bool _isVertGoal;
        [JsonProperty("isVertGoal")]
        public bool isVertGoal
        {
            get { return _isVertGoal; }
            set { SetValue(ref _isVertGoal, value, nameof(isVertGoal)); }
        }

        /// <summary>
        /// Values above 1 also count as complete, while a new or reset record is incomplete.
        /// </summary>
        [IgnoreDataMember]
        public bool IsActivityComplete => progress >= 1;

        // Starts the activity over (progress left unfinished on an earlier day).
        public void Reset()
        {
            // Each assignment goes through its setter, so bindings see every field return to zero.
            // Ids, names and trainingDate are kept, so the record still refers to the same
            // activity and day.
            progress = 0;
            distance = 0;
            vertical = 0;
            calories = 0;
            laps = 0;
            duration = 0;
            isDistGoal = false;
            isRunGoal = false;
            isTimeGoal = false;
            isVertGoal = false;
        }
    }
}
