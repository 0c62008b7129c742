/*
 * Holds one route record for data binding and table sync. Every stored property goes through
 * SetValue, which also names the derived properties that read that field. Setting encPoints or
 * encDetails decodes the string at once into reducedPoints or reducedDetails. Derived values are
 * rebuilt on every read from the stored fields and shared CommonState, such as image paths,
 * display name, distances from the last known coordinate, locality and the web slug. The detail
 * strings load lazily, and the fetch is skipped once both strings are present.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Plugin.Connectivity;


namespace BelroVik
{
    /// <summary>
    /// Bound to the "Route" table. DataMember and JsonProperty members carry the stored record.
    /// IgnoreDataMember members are computed or client-only and are kept out of serialization.
    /// </summary>
    [DataTable("Route")]
    [DataContract]
    public class Route : ViewModel, IUser
    {
        /// <summary>
        /// Empty constructor. All state arrives later through the property setters.
        /// </summary>
        public Route () { }

        #region Data Properties

        string _id;
        [JsonProperty (PropertyName = "id")]
        public string id {
            get { return _id; }
            // Besides Id, imageUrl and featuredImage are notified, because both paths are built
            // from id.
            set { SetValue (ref _id, value, "Id", "imageUrl", "featuredImage");}
        }

        DateTime _createdAt;
        /// <summary>
        /// Read from the JSON field "__createdAt", not "createdAt".
        /// </summary>
        [JsonProperty(PropertyName = "__createdAt")]
        public DateTime createdAt {
            get { return _createdAt; }
            set { SetValue(ref _createdAt, value, "createdAt"); }
        }

        string _userId;
        [DataMember]
        public string userId {
            get { return _userId; }
            set { SetValue(ref _userId, value, "userId"); }
        }

        int _activityTypeId;
        [DataMember]
        public int activityTypeId {
            get { return _activityTypeId; }
            // Also notifies activityImage, whose icon is looked up from this id.
            set { SetValue(ref _activityTypeId, value, "activityTypeId", "activityImage"); }
        }

        DateTimeOffset _startTime;
        [JsonProperty(PropertyName = "startTime")]
        [JsonConverter(typeof(DtoPreservingOffsetConverter))]
        public DateTimeOffset startTime {
            get {
                return _startTime;
            }
            set {
                SetValue(ref _startTime, value, "startTime");
            }
        }

        string _name;
        [DataMember]
        public string name
        {
            get { return _name; }
            // Also notifies displayName, which falls back to a generated label when name is empty.
            set { SetValue(ref _name, value, "name", "displayName"); }
        }

        string _refId;
        [DataMember]
        public string refId {
            get { return _refId; }
            set { SetValue(ref _refId, value, "refId"); }
        }

        double _distance;
        [DataMember]
        public double distance {
            get { return _distance; }
            set { SetValue(ref _distance, value, "distance"); }
        }

        double _lat;
        [DataMember]
        public double lat {
            get { return _lat; }
            set { SetValue(ref _lat, value, "lat", "distToCenter"); }
        }

        double _lon;
        [DataMember]
        public double lon {
            get { return _lon; }
            set { SetValue(ref _lon, value, "lon", "distToCenter"); }
        }

        double _centerLat;
        [DataMember]
        public double centerLat {
            get { return _centerLat; }
            set { SetValue(ref _centerLat, value, "centerLat"); }
        }

        double _centerLon;
        [DataMember]
        public double centerLon
        {
            get { return _centerLon; }
            set { SetValue(ref _centerLon, value, "centerLon"); }
        }

        double _radius;
        [DataMember]
        public double radius {
            get { return _radius; }
            set { SetValue(ref _radius, value, "radius"); }
        }

        double _elevationGain;
        [DataMember]
        public double elevationGain {
            get { return _elevationGain; }
            set { SetValue(ref _elevationGain, value, "elevationGain"); }
        }

        double _maxElevation;
        [DataMember]
        public double maxElevation {
            get { return _maxElevation; }
            set { SetValue(ref _maxElevation, value, "maxElevation"); }
        }

        double _minElevation;
        [DataMember]
        public double minElevation {
            get { return _minElevation; }
            set { SetValue(ref _minElevation, value, "minElevation"); }
        }
        
        double _averageSpeed;
        [DataMember]
        public double averageSpeed {
            get { return _averageSpeed; }
            set { SetValue(ref _averageSpeed, value, "averageSpeed"); }
        }

        double _maxSpeed;
        [DataMember]
        public double maxSpeed {
            get { return _maxSpeed; }
            set { SetValue(ref _maxSpeed, value, "maxSpeed"); }
        }

        double _totalRuns;
        [DataMember]
        public double totalRuns {
            get { return _totalRuns; }
            set { SetValue(ref _totalRuns, value, "totalRuns"); }
        }

        double _totalUsers;
        [DataMember]
        public double totalUsers {
            get { return _totalUsers; }
            set { SetValue(ref _totalUsers, value, "totalUsers"); }
        }

        double _bestTime;
        [DataMember]
        public double bestTime {
            get { return _bestTime; }
            set { SetValue(ref _bestTime, value, "bestTime"); }
        }

        bool _isPrivate;
        [DataMember]
        public bool isPrivate {
            get { return _isPrivate; }
            set {
                SetValue(ref _isPrivate, value, "isPrivate");
            }
        }

        bool _isShared;
        [DataMember]
        public bool isShared {
            get { return _isShared; }
            set { SetValue(ref _isShared, value, "isShared"); }
        }

        string _encPoints;
        [DataMember]
        public string encPoints {
            get { return _encPoints; }
            set {
                // The string is decoded on every set. Setting null or an empty string stores it
                // but leaves the previous reducedPoints in place.
                SetValue(ref _encPoints, value, "encPoints");
                // Precaculate Reduction
                if (!string.IsNullOrEmpty(_encPoints))
                {
                    reducedPoints = GeoHelper.Decode(_encPoints);
                }
            }
        }

        string _encDetails;
        [DataMember]
        public string encDetails {
            get { return _encDetails; }
            set {
                // Works like encPoints, but uses GeoHelper.DecodeCompressed. An empty or null
                // value leaves reducedDetails unchanged.
                SetValue(ref _encDetails, value, "encDetails");
                // Precaculate Reduction
                if (!string.IsNullOrEmpty(_encDetails))
                {
                    reducedDetails = GeoHelper.DecodeCompressed(_encDetails);
                }
            }
        }

        double _duration;
        [DataMember]
        public double duration {
            get { return _duration; }
            // Stored in seconds. durationTime is notified with it because it is derived from this
            // value.
            set { SetValue(ref _duration, value, "duration", "durationTime"); }
        }

        double _rating;
        [DataMember]
        public double rating {
            get { return _rating; }
            set { SetValue(ref _rating, value, "rating"); }
        }

        string _countryIso;
        [DataMember]
        public string countryIso {
            get { return _countryIso; }
            // Also notifies countryFlag, which is resolved from this ISO code.
            set { SetValue(ref _countryIso, value, "countryIso", "countryFlag"); }
        }

        string _country;
        [DataMember]
        public string country {
            get { return _country; }
            set { SetValue(ref _country, value, "country"); }
        }

        string _state;
        [DataMember]
        public string state {
            get { return _state; }
            set { SetValue(ref _state, value, "state"); }
        }

        string _county;
        [DataMember]
        public string county {
            get { return _county; }
            // county, city and address each notify locality, which picks the first non-empty of
            // the three.
            set { SetValue(ref _county, value, "county", "locality"); }
        }

        string _city;
        [DataMember]
        public string city {
            get { return _city; }
            set { SetValue(ref _city, value, "city", "locality"); }
        }

        string _address;
        [DataMember]
        public string address {
            get { return _address; }
            set { SetValue(ref _address, value, "address", "locality"); }
        }

        string _postalCode;
        [DataMember]
        public string postalCode {
            get { return _postalCode; }
            set { SetValue(ref _postalCode, value, "postalCode"); }
        }

        string _description;
        [DataMember]
        public string description {
            get { return _description; }
            set { SetValue(ref _description, value, "description"); }
        }

        /// <summary>
        /// Not serialized. It is only filled by the encPoints setter or by direct assignment.
        /// </summary>
        IEnumerable<Point> _reducedPoints;
        [IgnoreDataMember]
        public IEnumerable<Point> reducedPoints {
            get { return _reducedPoints;}
            set { SetValue(ref _reducedPoints, value, "reducedPoints");}
        }

        IEnumerable<TrackingLocation> _reducedDetails;
        [IgnoreDataMember]
        public IEnumerable<TrackingLocation> reducedDetails {
            get { return _reducedDetails;}
            set { SetValue(ref _reducedDetails, value, "reducedDetails");}
        }

        [IgnoreDataMember]
        public TimeSpan durationTime {
            get {
                // Interprets duration as seconds, so 3725 becomes a TimeSpan of 1:02:05.
                return TimeSpan.FromSeconds(_duration);
            }
        }

        // Derived Properties
        [IgnoreDataMember]
        public string imageUrl {
            get {
                // A saved route (with an id) gets a CDN path built from the lowercased id. An
                // unsaved route gets a local temporary path instead. Null is returned when neither
                // id nor userId is set.
                if (!String.IsNullOrEmpty(id)) {
                    return string.Format("{0}/routes/route_{1}.png", CommonState.cdnUrl, id.ToLower());
                }
                else if (!String.IsNullOrEmpty(userId)) {
                    // The prefix length of "Winter:" (7 characters) is cut from userId. For
                    // example, "Winter:ABC" becomes "abc". This assumes userId is at least that
                    // long. The activity type id and startTime keep temporary names apart.
                    return string.Format("routes/images/tmpRoute_{0}_{1}_{2:yyyyMMddhhmmssffff}.png", userId.Substring("Winter:".Length).ToLower(), activityTypeId, startTime); // Temp image before saving to database
                }
                return null;
            }
        }

        [IgnoreDataMember]
        public string featuredImage {
            get {
                if (!String.IsNullOrEmpty(id)) {
                    // Local asset path, only for routes that have an id.
                    return string.Format("/Assets/routes/route_{0}.jpg", id.ToLower());
                }
                return null;
            }
        }

        [IgnoreDataMember]
        public ActivityType activityType {
            get {
                // Looked up again on every read, so it follows activityTypeId without caching.
                return ActivityTypeModel.GetActivityById(activityTypeId);
            }
        }

        [IgnoreDataMember]
        public string displayName {
            get {
                // With no name, a label is built from the activity's translated name and the
                // converted distance at one decimal. For example, a converted 5.26 prints as 5.3,
                // followed by the unit string. If the activity type is unknown, only the distance
                // and unit are used.
                if (string.IsNullOrEmpty(name)) {
                    var activityType = this.activityType;
                    if (activityType != null) {
                        return string.Format("{0} {1:F1}{2}", activityType.activityNameTranslated, MathHelper.ConvertDistance(distance), MathHelper.GetDistanceUnit());
                    }
                    return string.Format("{0:F1}{1}", MathHelper.ConvertDistance(distance), MathHelper.GetDistanceUnit());
                }
                return name;
            }
        }

        [IgnoreDataMember]
        public string activityImage {
            get {
                return ActivityType.GetActivityIconById(activityTypeId);
            }
        }

        [IgnoreDataMember]
        public string webSiteUrl {
            get {
                if (!String.IsNullOrEmpty(id)) {
                    // Joins the web site base with the slug from GetCanonicalName, and only when
                    // the route has an id.
                    var name = GetCanonicalName();
                    return string.Format("{0}/{1}", CommonState.webSite, name);
                }
                return null;
            }
        }

        [IgnoreDataMember]
        public string activityFontIcon {
            get {
                return ActivityType.GetActivityFontIconById(activityTypeId);
            }
        }

        ReportingModel _report;
        [IgnoreDataMember]
        public ReportingModel Report {
            get { return _report; }
            set { SetValue(ref _report, value, "Report"); }
        }

        [IgnoreDataMember]
        public double distToCenter {
            get {
                // Measures from the last known coordinate to the route center. It returns 0 both
                // when no coordinate exists and when the calculation throws, so 0 can also mean
                // unknown.
                if (CommonState.LocationData.LastCoordinate != null) {
                    try {
                        return MathHelper.CalculateDistance(CommonState.LocationData.LastCoordinate.Latitude, CommonState.LocationData.LastCoordinate.Longitude, centerLat, centerLon);
                    }
                    catch (Exception) {
                        return 0;
                    }
                }
                return 0;
            }
        }

        [IgnoreDataMember]
        public double distToStart {
            get {
                if (CommonState.LocationData.LastCoordinate != null) {
                    try {
                        // Same as distToCenter, but measured to the start point lat/lon.
                        return MathHelper.CalculateDistance(CommonState.LocationData.LastCoordinate.Latitude, CommonState.LocationData.LastCoordinate.Longitude, lat, lon);
                    }
                    catch (Exception) {
                        return 0;
                    }
                }
                return 0;
            }
        }

        [IgnoreDataMember]
        public string countryFlag {
            get {
                // Null when no flag image is known for countryIso.
                var flagImage = CountriesModel.GetFlagByIsoCode(countryIso);
                if (!string.IsNullOrEmpty(flagImage)) {
                    return CountriesModel.GetFlagUrl(flagImage);
                }
                return null;
            }
        }

        [IgnoreDataMember]
        public string locality {
            get {
                // Priority is county, then city, then address. An empty string counts as missing.
                if (!string.IsNullOrEmpty(county)) {
                    return county;
                }
                if (!string.IsNullOrEmpty(city)) {
                    return city;
                }
                if (!string.IsNullOrEmpty(address)) {
                    return address;
                }
                return null;
            }
        }

        [IgnoreDataMember]
        public bool CanStartRoute {
            get {
                // Either distance being within 500 is enough. Because both distance properties
                // return 0 without a location fix, the result is also true when there is no
                // coordinate.
                return distToCenter <= 500 || distToStart <= 500;
            }
        }

        List<Profile> _routeUsers;
        [IgnoreDataMember]
        public List<Profile> RouteUsers {
            get { return _routeUsers; }
            set { SetValue(ref _routeUsers, value, "RouteUsers");}
        }

        /// <summary>
        /// Queries the profiles table with the routeUsers and routeId parameters. It does nothing
        /// when id is null. Errors are logged and swallowed, so RouteUsers keeps its previous
        /// value.
        /// </summary>
        public async Task LoadRouteUsersAsync()
        {
            try
            {
                if (id != null) {
                    var parameters = new Dictionary<string, string>();
                    parameters.Add("routeUsers", "true");
                    parameters.Add("routeId", id);
                    RouteUsers = await CommonState._profilesTable
                    .WithParameters(parameters)
                    .ToListAsync();
                }
            }
            catch (Exception error)
            {
                Logger.WriteLine(error);
            }
        }

        #endregion

        #region User Properties
        [IgnoreDataMember]
        public bool IsCurrentUser
        {
            get
            {
                // A route with no userId is treated as the current user's own. Otherwise the
                // account decides.
                return string.IsNullOrEmpty(_userId) || CommonState.Account.IsCurrentUser(_userId);
            }
        }

        [IgnoreDataMember]
        public bool IsFavorite
        {
            get
            {
                // True only for a saved route whose id is in the account's favorite ids.
                if (id != null && CommonState.Account.Routes.FavoriteIds.Contains(id)) return true;
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Builds a path of activity type, country, state and city, joined with "/" and skipping
        /// empty parts. When there is an id, the result is reduced to one dash-joined segment.
        /// Without an id the slashes remain, and null comes back if every part is empty. Example
        /// with no name: type "Road Bike" and city "New York" give "road-bike/new-york". With id
        /// "Ab1" that becomes "road-bike/new-york-Ab1", then "road-bike-new-york-Ab1". The id keeps
        /// its case.
        /// </summary>
        public string GetCanonicalName()
        {
            string canonical = null;
            string typeName = null;

            // Uses the untranslated activityName, so the slug does not depend on the display
            // language.
            typeName = DashedName(activityType?.activityName);

            var canonicalRegion = ConvertCountryToCanonical(country);
            var canonicalState = ConvertStateToCanonical(state);
            var cityName = DashedName(city);

            if (!string.IsNullOrEmpty(typeName)) {
                // canonical starts as null. Concatenating a null string with += yields just
                // typeName.
                canonical += typeName;
            }

            if (!string.IsNullOrEmpty(canonicalRegion)) {
                if (!string.IsNullOrEmpty (canonical)) {
                    canonical = canonical + "/" + canonicalRegion;
                }
                else {
                    canonical += canonicalRegion;
                }
            }
            if (!string.IsNullOrEmpty(canonicalState)) {
                if (!string.IsNullOrEmpty(canonical)) {
                    canonical = canonical + "/" + canonicalState;
                }
                else {
                    canonical += canonicalState;
                }
            }
            if (!string.IsNullOrEmpty(cityName)) {
                if (!string.IsNullOrEmpty (canonical)) {
                    canonical = canonical + "/" + cityName;
                }
                else {
                    canonical += cityName;
                }
            }

            if (!string.IsNullOrEmpty(id))
            {
                // A named route ignores the location path entirely. Its slug is just the escaped
                // dashed name plus the id.
                if (!string.IsNullOrEmpty(name))
                {
                    // DashedName handles spaces and dots first. EscapeDataString then
                    // percent-encodes any characters left that are not URL-safe.
                    var canonicalName = Uri.EscapeDataString(DashedName(name));
                    // Prevents a double dash. "lake-loop" and "Ab1" give "lake-loop-Ab1", while
                    // "run-" and "Ab1" give "run-Ab1".
                    if (!canonicalName.EndsWith("-"))
                    {
                        canonical = canonicalName + "-" + id;
                        return canonical;
                    }
                    else
                    {
                        canonical = canonicalName + id;
                        return canonical;
                    }
                }
                else {
                    if (!string.IsNullOrEmpty (canonical)) {
                        canonical = canonical + "-" + id;
                    }
                    else {
                        canonical += id;
                    }
                }
                if (!string.IsNullOrEmpty(canonical))
                {
                    // Only reached on the unnamed path. The slashes become dashes so the
                    // id-bearing slug is one segment.
                    canonical = canonical.Replace("/", "-");
                }
            }
            return canonical;
        }

        /// <summary>
        /// Turns spaces and "%20" into dashes, drops dots and lowercases. For example, "St. Louis"
        /// becomes "st-louis". Null or empty input returns null.
        /// </summary>
        public static string DashedName(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                name = name.Replace(" ", "-");
                name = name.Replace("%20", "-");
                name = name.Replace(".", "");
                return name.ToLower();
            }
            return null;
        }

        /// <summary>
        /// Only reverses the dashes. Removed dots and original case are not restored.
        /// </summary>
        public static string UndashedName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            name = name.Replace("-", " ");
            return name;
        }

        /// <summary>
        /// Input is undashed first, so "new-york" and "new york" are treated alike. A two-letter
        /// input found in abbrevToState is expanded to the lowercased full name. A longer input is
        /// dashed and looked up in stateToAbbrev, which returns the lowercased abbreviation.
        /// Anything not found falls back to its dashed form.
        /// </summary>
        public static string ConvertStateToCanonical(string stateName) {
            stateName = UndashedName(stateName);
            if (string.IsNullOrEmpty(stateName)) {
                return null;
            }
            if (stateName.Length == 2) {
                if (CountriesModel.abbrevToState.ContainsKey (stateName.ToUpper ())) {
                    return CountriesModel.abbrevToState [stateName.ToUpper()].ToLower ();
                }
            }
            else {
                stateName = DashedName(stateName);
                if (CountriesModel.stateToAbbrev.ContainsKey (stateName)) {
                    return CountriesModel.stateToAbbrev [stateName].ToLower ();
                }
            }
            return DashedName (stateName);
        }

        /// <summary>
        /// A two-letter input is matched against code2 in lowercase. A three-letter input is
        /// matched against code in uppercase. Both return the lowercase code2. Full country names
        /// are matched only when iso is true. GetCanonicalName uses the default false, so a full
        /// name there simply becomes its dashed form.
        /// </summary>
        public static string ConvertCountryToCanonical(string countryName, bool iso = false) {
            var countries = CountriesModel.Items;
            countryName = UndashedName(countryName);
            if (string.IsNullOrEmpty(countryName)) {
                return null;
            }
            if (countryName.Length == 2) {
                var country = countries.FirstOrDefault ((c) => c.code2 == countryName.ToLower());
                if (country != null) {
                    return country.code2.ToLower ();
                }
            }
            else if (countryName.Length == 3) {
                var country = countries.FirstOrDefault ((c) => c.code == countryName.ToUpper ());
                if (country != null) {
                    return country.code2.ToLower ();
                }
            }
            else if(iso) {
                var country = countries.FirstOrDefault ((c) => c.name.ToLower () == countryName.ToLower ());
                if (country != null) {
                    return country.code2.ToLower ();
                }
            }
            return DashedName (countryName);
        }

        [IgnoreDataMember]
        public bool IsLoadedDetails
        {
            get
            {
                // Checks only for null, so empty strings count as loaded and will not trigger a
                // fetch.
                return encPoints != null && encDetails != null;
            }
        }

        /// <summary>
        /// Fetches the route by id from the account's route store and copies both encoded strings.
        /// Each setter then decodes its string. There is no try/catch here, so a failed fetch
        /// reaches the caller. A null result leaves the details unloaded.
        /// </summary>
        public async Task LoadDetailDataAsync() {
            if (!IsLoadedDetails)
            {
                var route = await CommonState.Account.Routes.GetRouteDataAsync(id);
                if (route != null)
                {
                    encDetails = route.encDetails;
                    encPoints = route.encPoints;
                }
            }
        }

        /// <summary>
        /// Same flow as LoadDetailDataAsync, but it reads through GetLocalRouteDataAsync instead of
        /// GetRouteDataAsync.
        /// </summary>
        public async Task LoadLocalDetailDataAsync() {
            if (!IsLoadedDetails)
            {
                var route = await CommonState.Account.Routes.GetLocalRouteDataAsync(id);
                if (route != null)
                {
                    encDetails = route.encDetails;
                    encPoints = route.encPoints;
                }
            }
        }

        public async Task LoadReviewsAsync() {
        }
    }
}
