/*
 * Holds one recorded position: time, latitude and longitude, altitude, speed and accuracy,
 * optional LiftId and PisteId, and a tracking group, activity type and direction, all serialized
 * as data contract members. The IgnoreDataMember members derive a Point and MathHelper-converted
 * speed, altitude and distance from the stored values.
 */
using System;
using System.Runtime.Serialization;



namespace BelroVik
{
    [DataContract]
    public class TrackingLocation
    {
        [DataMember]
        public DateTimeOffset Time { get; set; }

        [DataMember]
        public double Latitude { get; set; }

        [DataMember]
        public double Longitude { get; set; }

        [DataMember]
        public double Altitude { get; set; }

        [DataMember]
        public double Speed { get; set; }

        [DataMember]
        public double Accuracy { get; set; }

        [DataMember]
        public int? LiftId { get; set; }

        [DataMember]
        public int? PisteId { get; set; }


        int _trackingGroupId;
        [DataMember]
        public int TrackingGroupId 
        {
            get => _trackingGroupId;
            set => _trackingGroupId = value;
        }

        int _activityTypeId;
        [DataMember]
        public int activityTypeId 
        {
            get => _activityTypeId;
            set => _activityTypeId = value;
        }

        int _direction;
        [DataMember]
        public int Direction 
        {
            get => _direction;
            set => _direction = value;
        }



        [IgnoreDataMember]
        public Point Coordinate => new Point(Latitude, Longitude);

        [IgnoreDataMember]
        public double SpeedConverted => MathHelper.ConvertSpeed(this.Speed);

        [IgnoreDataMember]
        public double AltitudeConverted => MathHelper.ConvertMeters(this.Altitude);

        /// <summary>
        /// Time.DateTime keeps the clock time of the stored offset with DateTimeKind.Unspecified;
        /// it is not converted to local time or UTC.
        /// </summary>
        [IgnoreDataMember]
        public DateTime PointDateTime => Time.DateTime;


        /// <summary>
        /// Distance is excluded from serialization, so it is lost when a point goes through the
        /// JSON cache or is cloned with JsonConvert, as SaveSplitReportAsync does.
        /// </summary>
        double _distance;
        [IgnoreDataMember]
        public double Distance
        {
            get => _distance;
            set => _distance = value;

        }

        [IgnoreDataMember]
        public double DistanceConverted => MathHelper.ConvertDistance(Distance);

    }
}
