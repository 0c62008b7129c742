/*
 * Holds weather forecasts for a resort and derives display values from them. Forecast is the row
 * type for the Forecast table. Its setters route every change through SetValue with the property
 * names to report. Its ignored members turn the icon code into a symbol string and pick the
 * imperial or metric text. ForecastModel fetches every forecast row for the resort id given at
 * construction, replaces Items with them and raises a change notification; Items stays null until
 * Load completes.
 */
namespace BelroVik
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Newtonsoft.Json;
    using Microsoft.WindowsAzure.MobileServices;
    using PCLStorage;

    [DataTable("Forecast")]
    [DataContract]
    public class Forecast : ViewModel
    {

        private int _id;
        private int _resortId;
        private string _resortName;
        private string _state;
        private string _country;
        private DateTime _reportDateTime;
        private double _lat;
        private double _lon;
        private DateTime _date;
        private double _high;
        private double _low;
        private string _conditions;
        private string _icon;
        private double _pop;
        private double _qpf_allday;
        private double _snow_allday;
        private double _snow_day;
        private double _snow_night;
        private double _maxwind;
        private string _maxwind_dir;
        private double _maxhumidity;
        private string _fcttext;
        private string _fcttext_metric;

        /// <summary>
        /// Each property stores into its backing field through SetValue, passing the names to
        /// report as changed; the JsonProperty name is the JSON name used when rows are sent or
        /// received.
        /// </summary>
        [JsonProperty("id")]
        public int id
        {
            get { return _id; }
            set { SetValue(ref _id, value, new string[] { "id" }); }
        }

        [JsonProperty("resortId")]
        public int resortId
        {
            get { return _resortId; }
            set { SetValue(ref _resortId, value, new string[] { "resortId" }); }
        }

        [JsonProperty("resortName")]
        public string resortName
        {
            get { return _resortName; }
            set { SetValue(ref _resortName, value, new string[] { "resortName" }); }
        }

        [JsonProperty("state")]
        public string state
        {
            get { return _state; }
            set { SetValue(ref _state, value, new string[] { "state" }); }
        }

        [JsonProperty("country")]
        public string country
        {
            get { return _country; }
            set { SetValue(ref _country, value, new string[] { "country" }); }
        }

        [JsonProperty("reportDateTime")]
        public DateTime reportDateTime
        {
            get { return _reportDateTime; }
            set { SetValue(ref _reportDateTime, value, new string[] { "reportDateTime" }); }
        }

        [JsonProperty("lat")]
        public double lat
        {
            get { return _lat; }
            set { SetValue(ref _lat, value, new string[] { "lat" }); }
        }

        [JsonProperty("lon")]
        public double lon
        {
            get { return _lon; }
            set { SetValue(ref _lon, value, new string[] { "lon" }); }
        }

        [JsonProperty("date")]
        public DateTime date
        {
            get { return _date; }
            set { SetValue(ref _date, value, new string[] { "date" }); }
        }

        [JsonProperty("high")]
        public double high
        {
            get { return _high; }
            set { SetValue(ref _high, value, new string[] { "high" }); }
        }

        [JsonProperty("low")]
        public double low
        {
            get { return _low; }
            set { SetValue(ref _low, value, new string[] { "low" }); }
        }

        [JsonProperty("conditions")]
        public string conditions
        {
            get { return _conditions; }
            set { SetValue(ref _conditions, value, new string[] { "conditions" }); }
        }

        [JsonProperty("icon")]
        public string icon
        {
            get { return _icon; }
            set { SetValue(ref _icon, value, new string[] { "icon" }); }
        }

        [JsonProperty("pop")]
        public double pop
        {
            get { return _pop; }
            set { SetValue(ref _pop, value, new string[] { "pop" }); }
        }

        [JsonProperty("qpf_allday")]
        public double qpf_allday
        {
            get { return _qpf_allday; }
            set { SetValue(ref _qpf_allday, value, new string[] { "qpf_allday" }); }
        }

        [JsonProperty("snow_allday")]
        public double snow_allday
        {
            get { return _snow_allday; }
            set { SetValue(ref _snow_allday, value, new string[] { "snow_allday" }); }
        }

        [JsonProperty("snow_day")]
        public double snow_day
        {
            get { return _snow_day; }
            set { SetValue(ref _snow_day, value, new string[] { "snow_day" }); }
        }

        [JsonProperty("snow_night")]
        public double snow_night
        {
            get { return _snow_night; }
            set { SetValue(ref _snow_night, value, new string[] { "snow_night" }); }
        }

        [JsonProperty("maxwind")]
        public double maxwind
        {
            get { return _maxwind; }
            set { SetValue(ref _maxwind, value, new string[] { "maxwind" }); }
        }

        [JsonProperty("maxwind_dir")]
        public string maxwind_dir
        {
            get { return _maxwind_dir; }
            set { SetValue(ref _maxwind_dir, value, new string[] { "maxwind_dir" }); }
        }

        [JsonProperty("maxhumidity")]
        public double maxhumidity
        {
            get { return _maxhumidity; }
            set { SetValue(ref _maxhumidity, value, new string[] { "maxhumidity" }); }
        }

        [JsonProperty("fcttext")]
        public string fcttext
        {
            get { return _fcttext; }
            // Names textForecast as well as its own property, since textForecast is computed from
            // this field in imperial mode and has no setter of its own to report changes.
            set { SetValue(ref _fcttext, value, new string[] { "fcttext", "textForecast" }); }
        }

        [JsonProperty("fcttext_metric")]
        public string fcttext_metric
        {
            get { return _fcttext_metric; }
            // Likewise names textForecast, which returns this field when CommonState.IsImperial is
            // false.
            set { SetValue(ref _fcttext_metric, value, new string[] { "fcttext_metric", "textForecast" }); }
        }

        /// <summary>
        /// Maps lowercase icon codes to symbol strings for the light variant; it is static, so one
        /// table is shared by all instances.
        /// </summary>
        [IgnoreDataMember]
        private static Dictionary<string, string> weatherLight = new Dictionary<string, string>() { { "chancerain", "R" }, { "chancetstorms", "Y" }, { "chanceflurries", "U" }, { "chancesleet", "U" }, { "chancesnow", "W" }, { "clear", "B" }, { "cloudy", "N" }, { "fog", "M" }, { "hazy", "Y" }, { "mostlysunny", "H" }, { "mostlycloudy", "Y" }, { "partlycloudy", "H" }, { "partlysunny", "H" }, { "rain", "Q" }, { "sunny", "B" }, { "snow", "W" } };

        [IgnoreDataMember]
        public string weatherSymbolLight
        {
            get
            {
                // The icon is lowercased before lookup, so "Snow" and "snow" find the same entry.
                // A null, empty or unmapped icon such as "tornado" falls back to the partlycloudy
                // entry, so the getter never returns null.
                if (!string.IsNullOrEmpty(this.icon) && weatherLight.ContainsKey(icon.ToLower()))
                    return weatherLight[icon.ToLower()];
                return weatherLight["partlycloudy"];
            }
        }

        /// <summary>
        /// Counterpart table for weatherSymbolDark, looked up the same way as weatherLight.
        /// </summary>
        [IgnoreDataMember]
        private static Dictionary<string, string> weatherDark = new Dictionary<string, string>() { { "chancerain", "R" }, { "chancetstorms", "Y" }, { "chanceflurries", "U" }, { "chancesleet", "U" }, { "chancesnow", "W" }, { "clear", "B" }, { "cloudy", "N" }, { "fog", "M" }, { "hazy", "Y" }, { "mostlysunny", "H" }, { "mostlycloudy", "Y" }, { "partlycloudy", "H" }, { "partlysunny", "H" }, { "rain", "Q" }, { "sunny", "B" }, { "snow", "W" } };

        [IgnoreDataMember]
        public string weatherSymbolDark
        {
            get
            {
                // Same lowercase lookup and partlycloudy fallback as weatherSymbolLight, against
                // weatherDark.
                if (!string.IsNullOrEmpty(this.icon) && weatherDark.ContainsKey(icon.ToLower()))
                    return weatherDark[icon.ToLower()];
                return weatherDark["partlycloudy"];
            }
        }

        [IgnoreDataMember]
        public string textForecast
        {
            get
            {
                // The choice is made on each read, so after CommonState.IsImperial changes the
                // other text appears the next time this is read; the getter itself raises no
                // notification.
                if (CommonState.IsImperial)
                    return this.fcttext;
                else
                    return this.fcttext_metric;
            }
        }
    }

    public class ForecastModel : ViewModel
    {
        private DataLoader CacheDataLoader { get; set; }

        /// <summary>
        /// As in the other models, the table comes from CommonState.MobileService in a field
        /// initializer, so the service must exist before construction.
        /// </summary>
        internal IMobileServiceTable<Forecast> _forecastTable = CommonState.MobileService.GetTable<Forecast>();

        int _resortId;

        public MobileServiceCollection<Forecast, Forecast> Items
        {
            get;
            set;
        }


        public ForecastModel(int resortId)
        {

            CacheDataLoader = new DataLoader(true);
            _resortId = resortId;
        }

        public async Task Load()
        {

            // No ordering or limit is applied: every forecast for the resort comes back, in
            // whatever order the service returns them.
            var items = await (from forecast in _forecastTable
                               where forecast.resortId == _resortId
                               select forecast).ToCollectionAsync();
            Items = items;
            // Explicit notification is needed because Items is an auto-property.
            OnPropertyChanged("Items");

        }



        /// <summary>
        /// Fetches the resort's forecasts as a List through LoadAllAsync with 1000 as its argument.
        /// Any exception is logged and null is returned, so a caller sees failure only as a null
        /// result.
        /// </summary>
        private async Task<List<Forecast>> LoadAsync()
        {


            try
            {
                return await _forecastTable.Where(forecast => forecast.resortId == _resortId).LoadAllAsync(1000);

            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }
            return null;

        }
    }

}
