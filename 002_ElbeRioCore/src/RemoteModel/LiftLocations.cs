/*
 * Holds one row of the remote LiftLocations table: ids, a type string, and longitude and latitude,
 * each set through SetValue. Two members are marked to be ignored by data-contract serialization
 * and are for use inside the app. One is a Point built lazily from lat and lon; the other is a
 * Distance value filled in by callers.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.MobileServices;

namespace BelroVik
{
    [DataContract]
	[DataTable("LiftLocations")]
	public class LiftLocations : ViewModel
	{
		private int _id;
		private int _locationId;
		private int _liftId;
		private int _resortId;
		private string _type;
		private double _lon;
		private double _lat;
        private Point _coord;

        [JsonProperty("id")]
		public int Id
		{
			get { return _id; }
			set { SetValue(ref _id, value, "Id"); }
		}
		
		[JsonProperty("locationId")]
		public int locationId
		{
			get { return _locationId; }
			set { SetValue(ref _locationId, value, "locationId"); }
		}
		
		[JsonProperty("liftId")]
		public int liftId
		{
			get { return _liftId; }
			set { SetValue(ref _liftId, value, "liftId"); }
		}
		
		[JsonProperty("resortId")]
		public int resortId
		{
			get { return _resortId; }
			set { SetValue(ref _resortId, value, "resortId"); }
		}
		
		[JsonProperty("type")]
		public string type
		{
			get { return _type; }
			set { SetValue(ref _type, value, "type"); }
		}
		
		[JsonProperty("lon")]
		public double lon
		{
			get { return _lon; }
			set { SetValue(ref _lon, value, "lon"); }
		}
		
		[JsonProperty("lat")]
		public double lat
		{
			get { return _lat; }
			set { SetValue(ref _lat, value, "lat"); }
		}
        [IgnoreDataMember]
        public Point Coordinate
        {
            get
            {
                // A lat or lon equal to 0 counts as unset and gives null. Once built, the Point is
                // cached and is not rebuilt if lat or lon change later.
                if (_coord == null && lat != 0 && lon != 0)
                {
                    _coord = new Point(lat, lon);
                }
                return _coord;
            }
        }

        [IgnoreDataMember]
        public double Distance { get; set; }
    }
}
