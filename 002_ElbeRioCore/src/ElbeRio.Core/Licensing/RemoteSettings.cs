using System;
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;

namespace BelroVik
{
    // A setting the service hands out until expDate (e.g. "Promotion", "Promotion-de"), read by Licensing.
    [DataTable("RemoteSettings")]
    [DataContract]
    public class RemoteSettings
    {
        [JsonProperty("id")]
        public int id { get; set; }

        [JsonProperty("settingName")]
        public string settingName { get; set; }

        [JsonProperty("settingValue")]
        public string settingValue { get; set; }

        [JsonProperty("expDate")]
        public DateTime expDate { get; set; }
    }
}
