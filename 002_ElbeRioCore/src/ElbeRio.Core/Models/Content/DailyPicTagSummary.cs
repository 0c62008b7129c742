/*
 * Models one row of the DailyPicTagSummary mobile-service table: a hash tag with its tag count and
 * row id. Each property maps to a lower-case JSON name. Each setter stores its value through the
 * ViewModel SetValue helper and passes the name given for binding.
 */
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace BelroVik
{
    [DataTable("DailyPicTagSummary")]
    [DataContract]
    public class DailyPicTagSummary : ViewModel
    {
		#region fields
        private string _id;
        private String _hashTag;
        /// <summary>
        /// An int, so it stays zero when the server row leaves it out.
        /// </summary>
        private int _tagCount;
		#endregion fields

        #region Properties

        [JsonProperty(PropertyName = "id")]
        public string id
        {
            get { return _id; }

            set
            {
                SetValue(ref _id, value, "Id");
            }
        }

        [JsonProperty(PropertyName = "hashTag")]
        public String hashTag
        {
            get { return _hashTag; }
            set
            {
                SetValue(ref _hashTag, value, "hashTag");
            }
        }

        [JsonProperty(PropertyName = "tagCount")]
        public int tagCount
        {
            get { return _tagCount; }
            set
            {
                SetValue(ref _tagCount, value, "tagCount");
            }
        }
        #endregion Properties
     }
}
