/*
 * Holds a route count for one place (country, ISO code, state, city), optionally narrowed to an
 * activity type. The flag URL is worked out from countryIso on each read and is not serialized.
 */
using System.Runtime.Serialization;

using SensorKit;

namespace BelroVik
{
    [DataContract]
    public class RouteCountries : ViewModel
    {
        int? _activityTypeId;
        string _country;
        string _countryIso;
        string _state;
        string _city;
        int _routeCount;

        public RouteCountries()
        {
        }

        /// <summary>
        /// Nullable, so an entry can stand for routes of every activity type rather than one.
        /// </summary>
        [DataMember]
        public int? activityTypeId
        {
            get { return _activityTypeId; }
            set { SetValue(ref _activityTypeId, value, "activityTypeId"); }
        }

        [DataMember]
        public string country
        {
            get { return _country; }
            set { SetValue(ref _country, value, "country"); }
        }
        
        [DataMember]
        public string countryIso
        {
            get { return _countryIso; }
            // countryFlag is named in the same SetValue call, since its getter reads countryIso.
            set { SetValue(ref _countryIso, value, "countryIso", "countryFlag"); }
        }

        [DataMember]
        public string state
        {
            get { return _state; }
            set { SetValue(ref _state, value, "state"); }
        }

        [DataMember]
        public string city
        {
            get { return _city; }
            set { SetValue(ref _city, value, "city"); }
        }

        [DataMember]
        public int routeCount
        {
            get { return _routeCount; }
            set { SetValue(ref _routeCount, value, "routeCount"); }
        }

        [IgnoreDataMember]
        public string countryFlag
        {
            get
            {
                // The ISO code is first mapped to a flag code, and only a non-empty result is
                // turned into a URL.
                var flag = CountriesModel.GetFlagByIsoCode(countryIso);

                if (!string.IsNullOrEmpty(flag))
                    return CountriesModel.GetFlagUrl(flag);

                // A null or empty flag lookup yields null rather than a URL built from an empty
                // code.
                return null;
            }
        }
    }
}
