/*
 * Loads base-depth history for one resort in three views: all rows, rows from this calendar year,
 * and rows from the previous calendar year. SeasonHistory is the row type and adds
 * reportDateTimeMonthly, which moves a report onto the current year's calendar.
 * SeasonHistoryModel.Load runs the three queries one after another and raises change notifications
 * for all three collections only at the end.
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

    [DataTable("SeasonHistory")]
    [DataContract]
    public class SeasonHistory : ViewModel
    {

        private int _id;
        private int _resortId;
        private DateTime _reportDateTime;
        private double _avgBaseDepthMax;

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

        [JsonProperty("avgBaseDepthMax")]
        public double avgBaseDepthMax
        {
            get { return _avgBaseDepthMax; }
            set { SetValue(ref _avgBaseDepthMax, value, new string[] { "avgBaseDepthMax" }); }
        }

        /// <summary>
        /// Keeps the month and day of reportDateTime but uses the current year and midnight,
        /// clamping the day to the month's length. A 29 February report read in a non-leap year
        /// becomes 28 February, so rows from several years share one year's dates.
        /// </summary>
        [IgnoreDataMember]
        public DateTime reportDateTimeMonthly
        {
            get
            {
                var year = DateTime.Now.Year;
                return new DateTime(year, reportDateTime.Month, Math.Min(reportDateTime.Day, DateTime.DaysInMonth(year, reportDateTime.Month)));
            }
        }
    }

    public class SeasonHistoryModel : ViewModel
    {

        internal IMobileServiceTable<SeasonHistory> _seasonHistoryTable = CommonState.MobileService.GetTable<SeasonHistory>();

        int _resortId;

        public MobileServiceCollection<SeasonHistory, SeasonHistory> Items
        {
            get;
            set;
        }

        public MobileServiceCollection<SeasonHistory, SeasonHistory> CurrentYear
        {
            get;
            set;
        }

        public MobileServiceCollection<SeasonHistory, SeasonHistory> PreviousYear
        {
            get;
            set;
        }

        public SeasonHistoryModel(int resortId)
        {
            _resortId = resortId;
        }

        public async Task Load()
        {

            var items = await (from h in _seasonHistoryTable
                               where h.resortId == _resortId
                               select h).ToCollectionAsync();
            Items = items;

            // Now is read once, so both year boundaries come from the same instant, in local time.
            var now = DateTime.Now;

            // Covers 1 January of the current year onward, with no upper bound.
            var currentYearItems = await (from h in _seasonHistoryTable
                                          where h.resortId == _resortId
                                            && h.reportDateTime >= new DateTime(now.Year, 1, 1)
                                          select h).ToCollectionAsync();

            CurrentYear = currentYearItems;

            // Half-open range from 1 January of last year up to but excluding 1 January of this
            // year, so a row exactly on the boundary falls only in CurrentYear.
            var previousYearItems = await (from h in _seasonHistoryTable
                                           where h.resortId == _resortId
                                          && h.reportDateTime >= new DateTime(now.AddYears(-1).Year, 1, 1)
                                          && h.reportDateTime < new DateTime(now.Year, 1, 1)
                                           select h).ToCollectionAsync();

            PreviousYear = previousYearItems;

            // Notifications are raised only after all three queries finish; if one throws,
            // properties already assigned keep their new values but no notification is raised.
            OnPropertyChanged("Items");
            OnPropertyChanged("CurrentYear");
            OnPropertyChanged("PreviousYear");

        }
    }

}
