/*
 * Describes one detected turn as a serializable record: its timestamp, radius, speed, acceleration
 * and duration in seconds, with the duration also offered as a TimeSpan.
 */
using System;
using System.Runtime.Serialization;

namespace BelroVik
{
    [DataContract]
    public class TurnItem : ViewModel
    {
        DateTimeOffset _timeStamp;
        [DataMember]
        public DateTimeOffset Timestamp
        {
            get
            {
                return _timeStamp;
            }
            set
            {
                SetValue(ref _timeStamp, value);
            }
        }

        double _radius;
        [DataMember]
        public double radius
        {
            get
            {
                return _radius;
            }
            set
            {
                SetValue(ref _radius, value);
            }
        }

        double _speed;
        [DataMember]
        public double speed
        {
            get
            {
                return _speed;
            }
            set
            {
                SetValue(ref _speed, value);
            }
        }

        double _acceleration;
        [DataMember]
        public double acceleration
        {
            get
            {
                return _acceleration;
            }
            set
            {
                SetValue(ref _acceleration, value);
            }
        }

        double _duration;
        [DataMember]
        public double duration
        {
            get
            {
                return _duration;
            }
            set
            {
                // durationTime is named too, because it converts this same value.
                SetValue(ref _duration, value, "duration", "durationTime");
            }
        }

        /// <summary>
        /// Kept out of serialization because it is rebuilt from duration on each read: 2.5 seconds
        /// reads as 00:00:02.5.
        /// </summary>
        [IgnoreDataMember]
        public TimeSpan durationTime
        {
            get
            {
                return TimeSpan.FromSeconds(duration);
            }
        }
    }
}
