/*
 * Carries one step reading split into walking and running counts and times, serialized through its
 * data-contract members. Steps and ActiveTime are derived as sums, and the setters for the parts
 * announce them.
 */
using System;
using System.Runtime.Serialization;

namespace BelroVik
{
    [DataContract]
    public class StepItem : ViewModel
    {
        DateTime _timestamp;
        [DataMember]
        public DateTime Timestamp
        {
            get
            {
                return _timestamp;
            }
            set
            {
                SetValue(ref _timestamp, value);
            }
        }

        double _walkingStepCount;
        [DataMember]
        public double WalkingStepCount
        {
            get
            {
                return _walkingStepCount;
            }
            set
            {
                // Steps is named next to both count setters because it sums them.
                SetValue(ref _walkingStepCount, value, "WalkingStepCount", "Steps");
            }
        }

        double _runningStepCount;
        [DataMember]
        public double RunningStepCount
        {
            get
            {
                return _runningStepCount;
            }
            set
            {
                SetValue(ref _runningStepCount, value, "RunningStepCount", "Steps");
            }
        }

        /// <summary>
        /// Sum of the two counts, computed on each read: 1200 walking plus 300 running gives 1500.
        /// </summary>
        [DataMember]
        public double Steps
        {
            get
            {
                return RunningStepCount + WalkingStepCount;
            }
        }

        TimeSpan _runTime;
        [DataMember]
        public TimeSpan RunTime
        {
            get
            {
                return _runTime;
            }
            set
            {
                SetValue(ref _runTime, value, "RunTime", "ActiveTime");
            }
        }

        TimeSpan _walkTime;
        [DataMember]
        public TimeSpan WalkTime
        {
            get
            {
                return _walkTime;
            }
            set
            {
                SetValue(ref _walkTime, value, "WalkTime", "ActiveTime");
            }
        }

        TimeSpan _activeTime;
        [DataMember]
        public TimeSpan ActiveTime
        {
            // Walking time plus running time, recomputed on each read, so 20 minutes walking and
            // 10 running reads as 30 minutes.
            get
            {
                return WalkTime + RunTime;
            }
        }
    }
}
