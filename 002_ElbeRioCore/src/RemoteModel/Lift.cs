/*
 * Holds one row of the remote Lifts table. Each private field backs a property bound to a JSON key
 * of the same name, and every setter goes through the base class's SetValue with that property's
 * name. Id and liftId are stored and serialized as separate values.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.MobileServices;

namespace BelroVik
{
    [DataContract]
	[DataTable("Lifts")]
	public class Lift : ViewModel
	{
		private int _id;
		private int _liftId;
		private int _resortId;
		private string _liftName;
		private string _liftType;
		private int _occupancy;
		

		[JsonProperty("id")]
		public int Id
		{
			get { return _id; }
			set { SetValue(ref _id, value, "Id"); }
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
		
		[JsonProperty("liftName")]
		public string liftName
		{
			get { return _liftName; }
			set { SetValue(ref _liftName, value, "liftName"); }
		}
		
		[JsonProperty("liftType")]
		public string liftType
		{
			get { return _liftType; }
			set { SetValue(ref _liftType, value, "liftType"); }
		}
		
		/// <summary>
		/// Occupancy is an integer with no range check, so any value is stored as given.
		/// </summary>
		[JsonProperty("occupancy")]
		public int occupancy
		{
			get { return _occupancy; }
			set { SetValue(ref _occupancy, value, "occupancy"); }
		}
	}
}
