/*
 * Holds one timestamped three-axis sensor sample that serializes through its data-contract members
 * and exposes the vector's magnitude as Value.
 */
using System;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace BelroVik
{
    [DataContract]
    public class SensorReading : ViewModel
    {
        DateTimeOffset _timestamp;
        [DataMember]
        public DateTimeOffset Timestamp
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

        double _x;
        [DataMember]
        public double X
        {
            get
            {
                return _x;
            }
            set
            {
                // Each axis setter also names Value, because Value is computed from all three
                // axes.
                SetValue(ref _x, value, "X", "Value");
            }
        }


        double _y;
        [DataMember]
        public double Y
        {
            get
            {
                return _y;
            }
            set
            {
                SetValue(ref _y, value, "Y", "Value");
            }
        }
        
        double _z;
        [DataMember]
        public double Z
        {
            get
            {
                return _z;
            }
            set
            {
                SetValue(ref _z, value, "Z", "Value");
            }
        }

        /// <summary>
        /// Euclidean length of (X, Y, Z): 3, 4, 0 gives 5. It has no DataMember attribute, so it is
        /// not written out when the object is serialized.
        /// </summary>
        public double Value
        {
            get
            {
                return Math.Sqrt(X * X + Y * Y + Z * Z);
            }
        }
    }
}
