/*
 * Holds vendor store locations for the current app, cached locally as JSON, and measures each
 * one's distance from the user's last known coordinate. VendorLocation is one record: its address
 * setters also name the composed Address, and its distance is computed on the device rather than
 * stored. VendorLocationModel loads the cached list through its data loader, replaces Items, and
 * then fills in every distance with Recalculate. SaveAsync writes Items back under the same key.
 * States gives the distinct states, headed by a placeholder entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;

namespace BelroVik
{
    /// <summary>
    /// Mapped to the VendorLocation mobile service table. Coordinate, Address and distance are not
    /// DataMember properties, so they are left out of serialization.
    /// </summary>
    [DataContract, DataTable("VendorLocation")]
    public class VendorLocation : ViewModel
    {
        public VendorLocation()
        {
        }

        private string _id;
        [DataMember]
        public string id
        {
            get { return _id; }
            set { SetValue(ref _id, value, "Id"); }
        }

        private string _name;
        [DataMember]
        public string name
        {
            get { return _name; }
            set { SetValue(ref _name, value, nameof(name)); }
        }

        private string _address1;
        [DataMember]
        public string address1
        {
            get { return _address1; }
            // Each address part also names Address in SetValue, because Address is composed from
            // all five parts.
            set { SetValue(ref _address1, value, nameof(address1), nameof(Address)); }
        }

        private string _address2;
        [DataMember]
        public string address2
        {
            get { return _address2; }
            set { SetValue(ref _address2, value, nameof(address2), nameof(Address)); }
        }

        private string _city;
        [DataMember]
        public string city
        {
            get { return _city; }
            set { SetValue(ref _city, value, nameof(city), nameof(Address)); }
        }


        private string _state;
        [DataMember]
        public string state
        {
            get { return _state; }
            set { SetValue(ref _state, value, nameof(state), nameof(Address)); }
        }

        private string _zip;
        [DataMember]
        public string zip
        {
            get { return _zip; }
            set { SetValue(ref _zip, value, nameof(zip), nameof(Address)); }
        }

        private string _phone;
        [DataMember]
        public string phone
        {
            get { return _phone; }
            set { SetValue(ref _phone, value, nameof(phone)); }
        }

        private double _lon;
        [DataMember]
        public double lon
        {
            get { return _lon; }
            set { SetValue(ref _lon, value, nameof(lon)); }
        }

        private double _lat;
        [DataMember]
        public double lat
        {
            get { return _lat; }
            set { SetValue(ref _lat, value, nameof(lat)); }
        }

        private string _tags;
        [DataMember]
        public string tags
        {
            get { return _tags; }
            set { SetValue(ref _tags, value, nameof(tags)); }
        }

        private string _vendorUrl;
        [DataMember]
        public string vendorUrl
        {
            get { return _vendorUrl; }
            set { SetValue(ref _vendorUrl, value, nameof(vendorUrl)); }
        }

        [IgnoreDataMember]
        public Point Coordinate
        {
            get
            {
                return new Point(lat, lon);
            }
        }

        [IgnoreDataMember]
        public string Address
        {
            // Puts a space after address1 and commas between the other parts, and a null part
            // becomes empty text. For example, 12 A Rd with no address2, city Town, state ST and
            // zip 12345 gives "12 A Rd , Town, ST, 12345".
            get
            {
                return $"{address1} {address2}, {city}, {state}, {zip}";
            }
        }

        /// <summary>
        /// Not serialized, so it stays 0 until Recalculate has run with a known coordinate,
        /// including after every Load.
        /// </summary>
        private double _distance;
        [IgnoreDataMember]
        public double distance
        {
            get { return _distance; }
            set { SetValue(ref _distance, value, nameof(distance)); }
        }

    }


    public class VendorLocationModel : ViewModel
    {

        /// <summary>
        /// Computed once, when the model is constructed. The app name must already be set at that
        /// point, or ToLower throws on null. A later change to the app name does not move the cache
        /// key.
        /// </summary>
        private string _dataFile = $"vendorlocations_{CommonState.shortAppName.ToLower()}";
        private IMobileServiceTable<VendorLocation> _vendorLocationTable;

        DataLoader CacheDataLoader { get; set; }

        public VendorLocationModel()
        {
            _vendorLocationTable = CommonState.MobileService.GetTable<VendorLocation>();
            CacheDataLoader = new DataLoader(instantFetch: true);
        }

        private ObservableCollection<VendorLocation> _items = new ObservableCollection<VendorLocation>();
        public ObservableCollection<VendorLocation> Items
        {
            get { return _items; }
            // Any assignment sets IsDataLoaded before the collection is stored. States is named
            // too, because it is computed from Items.
            set { IsDataLoaded = true; SetValue(ref _items, value, nameof(Items), nameof(States)); }
        }

        private bool _isDataLoaded;
        public bool IsDataLoaded
        {
            get { return _isDataLoaded; }
            set { SetValue(ref _isDataLoaded, value, nameof(IsDataLoaded)); }
        }

        public async Task SaveAsync()
        {
            try
            {
                await JsonCache.Set(CommonState.dataFolder, _dataFile, Items.ToArray());
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        public async Task Load()
        {
            try
            {
                // Only a non-empty cached list replaces Items. Distances are then computed from
                // the last coordinate, and IsDataLoaded is set again, although the Items setter
                // has already set it. Any exception here is swallowed without logging.
                await CacheDataLoader.LoadAsync(() => JsonCache.GetFromCache<List<VendorLocation>>(CommonState.dataFolder, _dataFile),
                                                                          (List<VendorLocation> result) =>
                                                                          {
                                                                              if ((result?.Count ?? 0) > 0)
                                                                              {
                                                                                  Items = new ObservableCollection<VendorLocation>(result);
                                                                                  Recalculate(Items);
                                                                                  IsDataLoaded = true;
                                                                              }
                                                                          });


            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates distance in place on every record, measured from the user's last coordinate to
        /// the record's lat and lon. It does nothing when the list is null or empty or no
        /// coordinate is known yet, so earlier distances stay as they were.
        /// </summary>
        public void Recalculate(IEnumerable<VendorLocation> locs)
        {
            if (locs == null || locs.Count() == 0 || CommonState.LocationData.LastCoordinate == null)
                return;

            foreach (var loc in locs)
            {
                loc.distance = MathHelper.CalculateDistance(CommonState.LocationData.LastCoordinate.Latitude, CommonState.LocationData.LastCoordinate.Longitude, loc.lat, loc.lon);
            }
        }

        public IEnumerable<string> States
        {
            get
            {
                try
                {
                    if (IsDataLoaded && Items != null && Items.Count > 0)
                    {
                        // The placeholder is always the first element, ahead of every real state.
                        var states = new List<string>() { "--- STATE ---" };

                        // Sorts before removing duplicates, and Distinct keeps the first-seen
                        // order, so CA, WA, CA give CA then WA after the placeholder. A null state
                        // sorts first and appears once. The whole getter returns null when nothing
                        // is loaded or building the list throws.
                        var o = Items.OrderBy(item => item.state).Select(item => item.state).Distinct();
                        states.AddRange(o);
                        return states;
                    }

                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }

    }
}
