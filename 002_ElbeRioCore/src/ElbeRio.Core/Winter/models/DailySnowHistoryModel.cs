/*
 * Fetches the latest daily new-snow reports for one resort from the mobile service table and
 * exposes them as a bindable collection. DailySnowHistory is the row type mapped to the
 * DailySnowHistory table, and DailySnowHistoryModel queries it by the resort id given at
 * construction. Load must be called before Items holds anything; until then Items is null.
 */
namespace BelroVik
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Runtime.Serialization;
    using System.Linq.Expressions;
    using Newtonsoft.Json;
    using Microsoft.WindowsAzure.MobileServices;
    using PCLStorage;

    [DataTable("DailySnowHistory")]
    [DataContract]
    public class DailySnowHistory : ViewModel
    {

        private int _id;
        private int _resortId;
        private DateTime _reportDateTime;
        private double _newSnowMin;

        [JsonProperty("id")]
        public int Id
        {
            get { return _id; }
            set { SetValue(ref _id, value, new string[] { "Id" }); }
        }

        [JsonProperty("resortId")]
        public int resortId
        {
            get { return _resortId; }
            set { SetValue(ref _resortId, value, new string[] { "resortId" }); }
        }

        [JsonProperty("reportDateTime")]
        public DateTime reportDateTime
        {
            get { return _reportDateTime; }
            set { SetValue(ref _reportDateTime, value, new string[] { "reportDateTime" }); }
        }

        [JsonProperty("newSnowMin")]
        public double newSnowMin
        {
            get { return _newSnowMin; }
            set { SetValue(ref _newSnowMin, value, new string[] { "newSnowMin" }); }
        }
    }

    public class DailySnowHistoryModel : ViewModel
    {
        private DataLoader CacheDataLoader { get; set; }

        /// <summary>
        /// The table is obtained in a field initializer, so CommonState.MobileService must already
        /// be set when an instance is constructed.
        /// </summary>
        internal IMobileServiceTable<DailySnowHistory> _dailySnowHistoryTable = CommonState.MobileService.GetTable<DailySnowHistory>();

        int _resortId;

        public MobileServiceCollection<DailySnowHistory, DailySnowHistory> Items
        {
            get;
            set;
        }


        public DailySnowHistoryModel(int resortId)
        {
            _resortId = resortId;
            CacheDataLoader = new DataLoader(true);
        }

        public async Task Load()
        {

            // The filter, the newest-first ordering and Take(5) are all part of the query sent to
            // the service, so at most five reports come back, most recent first.
            var items = await (from dailySnowHistory in _dailySnowHistoryTable
                               where dailySnowHistory.resortId == _resortId
                               orderby dailySnowHistory.reportDateTime descending

                               select dailySnowHistory).Take(5).ToCollectionAsync();
            Items = items;
            // Items is a plain auto-property, so this explicit notification is what tells bindings
            // that the collection was replaced.
            OnPropertyChanged("Items");

        }
    }
}
