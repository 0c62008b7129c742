/*
 * Bindable model of one row in the mobile service's Route table. It holds stored values such as
 * start point, center, radius, elevation, speed statistics and address parts, and computed
 * properties for images, display text, distances from the device and locality. Each stored setter
 * goes through the ViewModel base SetValue, passing its own name and the names of computed
 * properties that read it. The distances read the shared CommonState location, and
 * LoadRouteUsersAsync fills RouteUsers from the profiles table. GetCanonicalName builds a URL slug
 * from activity, country, state, city, name and id, using the static DashedName, UndashedName and
 * country and state converters, which other code can also call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace BelroVik
{
    /// <summary>
    /// DataTable binds this class to the service table named Route; under DataContract, Newtonsoft
    /// serializes only members marked DataMember or JsonProperty, so the IgnoreDataMember computed
    /// properties stay on the client.
    /// </summary>
    [DataTable("Route")]
    [DataContract]
    public class RouteInfo : ViewModel, IUser
    {

        public RouteInfo()
        {

        }


        /// <summary>
        /// Backing fields for the bindable properties; each setter hands its field to SetValue with
        /// its own name and the names of computed properties that read it.
        /// </summary>
        string _id;
        DateTime _createdAt;
        string _userId;
        int _activityTypeId;
        DateTimeOffset _startTime;
        string _name;
        string _refId;
        double _distance;
        double _lat;
        double _lon;
        double _centerLat;
        double _centerLon;
        double _radius;
        double _elevationGain;
        double _maxElevation;
        double _minElevation;
        double _averageSpeed;
        double _maxSpeed;
        double _totalRuns;
        double _totalUsers;
        double _bestTime;
        bool _isPrivate;
        bool _isShared;
        double _duration;
        double _rating;
        string _countryIso;
        string _country;
        string _state;
        string _county;
        string _city;
        string _address;
        string _postalCode;
        ReportingModel _report;

        List<Profile> _routeUsers;

        /// <summary>
        /// id drives imageUrl, featuredImage, webSiteUrl, IsFavorite and GetCanonicalName; its
        /// setter passes "Id" plus the two image property names to SetValue.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string id
        {
            get => _id;
            set => SetValue(ref _id, value, "Id", nameof(imageUrl), nameof(featuredImage));
        }

        /// <summary>
        /// Mapped to the service's __createdAt system column rather than marked as a DataMember.
        /// </summary>
        [JsonProperty(PropertyName = "__createdAt")]
        public DateTime createdAt
        {
            get => _createdAt;
            set => SetValue(ref _createdAt, value, nameof(createdAt));
        }

        [DataMember]
        public string userId
        {
            get => _userId;
            set => SetValue(ref _userId, value, nameof(userId));
        }

        /// <summary>
        /// activityTypeId selects the activity for activityType, activityImage and
        /// activityFontIcon; the setter also names activityImage.
        /// </summary>
        [DataMember]
        public int activityTypeId
        {
            get => _activityTypeId;
            set => SetValue(ref _activityTypeId, value, nameof(activityTypeId), nameof(activityImage));
        }

        /// <summary>
        /// Serialized through DtoPreservingOffsetConverter under the JSON name startTime; it is
        /// also part of the temporary imageUrl when there is no id.
        /// </summary>
        [JsonConverter(typeof(DtoPreservingOffsetConverter))]
        [JsonProperty(PropertyName = "startTime")]
        public DateTimeOffset startTime
        {
            get => _startTime;
            set => SetValue(ref _startTime, value, nameof(startTime));
        }

        /// <summary>
        /// An empty name makes displayName fall back to activity and distance, and makes
        /// GetCanonicalName skip the name-based slug.
        /// </summary>
        [DataMember]
        public string name
        {
            get => _name;
            set => SetValue(ref _name, value, nameof(name), nameof(displayName));
        }

        [DataMember]
        public string refId
        {
            get => _refId;
            set => SetValue(ref _refId, value, nameof(refId));
        }

        [DataMember]
        public double distance
        {
            get => _distance;
            set => SetValue(ref _distance, value, nameof(distance));
        }

        /// <summary>
        /// lat and lon are the point that distToStart measures to; centerLat and centerLon below
        /// are the point that distToCenter measures to.
        /// </summary>
        [DataMember]
        public double lat
        {
            get => _lat;
            set => SetValue(ref _lat, value, nameof(lat), nameof(distToCenter));
        }

        [DataMember]
        public double lon
        {
            get => _lon;
            set => SetValue(ref _lon, value, nameof(lon), nameof(distToCenter));
        }

        [DataMember]
        public double centerLat
        {
            get => _centerLat;
            set => SetValue(ref _centerLat, value, nameof(centerLat));
        }

        [DataMember]
        public double centerLon
        {
            get => _centerLon;
            set => SetValue(ref _centerLon, value, nameof(centerLon));
        }

        [DataMember]
        public double radius
        {
            get => _radius;
            set => SetValue(ref _radius, value, nameof(radius));
        }

        [DataMember]
        public double elevationGain
        {
            get => _elevationGain;
            set => SetValue(ref _elevationGain, value, nameof(elevationGain));
        }

        [DataMember]
        public double maxElevation
        {
            get => _maxElevation;
            set => SetValue(ref _maxElevation, value, nameof(maxElevation));
        }

        [DataMember]
        public double minElevation
        {
            get => _minElevation;
            set => SetValue(ref _minElevation, value, nameof(minElevation));
        }

        [DataMember]
        public double averageSpeed
        {
            get => _averageSpeed;
            set => SetValue(ref _averageSpeed, value, nameof(averageSpeed));
        }

        [DataMember]
        public double maxSpeed
        {
            get => _maxSpeed;
            set => SetValue(ref _maxSpeed, value, nameof(maxSpeed));
        }

        [DataMember]
        public double totalRuns
        {
            get => _totalRuns;
            set => SetValue(ref _totalRuns, value, nameof(totalRuns));
        }

        [DataMember]
        public double totalUsers
        {
            get => _totalUsers;
            set => SetValue(ref _totalUsers, value, nameof(totalUsers));
        }

        [DataMember]
        public double bestTime
        {
            get => _bestTime;
            set => SetValue(ref _bestTime, value, nameof(bestTime));
        }

        [DataMember]
        public bool isPrivate
        {
            get => _isPrivate;
            set => SetValue(ref _isPrivate, value, nameof(isPrivate));
        }

        [DataMember]
        public bool isShared
        {
            get => _isShared;
            set => SetValue(ref _isShared, value, nameof(isShared));
        }

        /// <summary>
        /// Duration in seconds, as durationTime reads it through TimeSpan.FromSeconds.
        /// </summary>
        [DataMember]
        public double duration 
        {
            get => _duration;
            set => SetValue(ref _duration, value, nameof(duration), nameof(durationTime));
        }

        /// <summary>
        /// overall rating for all users ranking this route
        /// </summary>
        /// <value>The rating.</value>
        [DataMember]
        public double rating 
        {
            get => _rating;
            set => SetValue(ref _rating, value, nameof(rating));
        }

        /// <summary>
        /// countryFlag looks this up through CountriesModel, so the setter also names countryFlag.
        /// </summary>
        [DataMember]
        public string countryIso
        {
            get => _countryIso;
            set => SetValue(ref _countryIso, value, nameof(countryIso), nameof(countryFlag));
        }

        [DataMember]
        public string country
        {
            get => _country;
            set => SetValue(ref _country, value, nameof(country));
        }

        [DataMember]
        public string state 
        {
            get => _state;
            set => SetValue(ref _state, value, nameof(state));
        }

        /// <summary>
        /// county, city and address each notify locality, which returns the first non-empty one of
        /// them in that order.
        /// </summary>
        [DataMember]
        public string county
        {
            get => _county;
            set => SetValue(ref _county, value, nameof(county), nameof(locality));
        }

        [DataMember]
        public string city
        {
            get => _city;
            set => SetValue(ref _city, value, nameof(city), nameof(locality));
        }

        [DataMember]
        public string address
        {
            get => _address;
            set => SetValue(ref _address, value, nameof(address), nameof(locality));
        }

        [DataMember]
        public string postalCode
        {
            get => _postalCode;
            set => SetValue(ref _postalCode, value, nameof(postalCode));
        }

        /// <summary>
        /// Reads the backing field as seconds, e.g. a duration of 3725 gives 1 hour, 2 minutes and
        /// 5 seconds.
        /// </summary>
        [IgnoreDataMember]
        public TimeSpan durationTime
        {
            get => TimeSpan.FromSeconds(this._duration);
        }

        /// <summary>
        /// With an id the image comes from the CDN, e.g. id "AB12" gives
        /// {cdnUrl}/routes/route_ab12.png; with no id but a userId a temporary relative path is
        /// built; with neither the result is null.
        /// </summary>
        [IgnoreDataMember]
        public string imageUrl
        {
            get
            {
                if(!string.IsNullOrEmpty(this.id))
                {
                    return string.Format("{0}/routes/route_{1}.png", CommonState.cdnUrl, this.id.ToLower());
                }
                else if (!string.IsNullOrEmpty(userId))
                {
                    // Substring drops the first seven characters, the length of "Winter:", so
                    // userId must be at least that long or this throws
                    // ArgumentOutOfRangeException; activityTypeId and startTime are appended to
                    // the name.
                    return string.Format("routes/images/tmpRoute_{0}_{1}_{2:yyyyMMddhhmmssffff}.png", this.userId.Substring("Winter:".Length).ToLower(), this.activityTypeId, this.startTime);
                }

                return null;
            }
        }

        /// <summary>
        /// A local asset path built from the lowercased id, e.g. /Assets/routes/route_ab12.jpg;
        /// null when there is no id.
        /// </summary>
        [IgnoreDataMember]
        public string featuredImage
        {
            get
            {
                if (!string.IsNullOrEmpty(id))
                {
                    return $"/Assets/routes/route_{id.ToLower()}.jpg";
                }

                return null;
            }
        }

        /// <summary>
        /// Resolved on every read; displayName and GetCanonicalName both allow for a null result.
        /// </summary>
        [IgnoreDataMember]
        public ActivityType activityType => ActivityTypeModel.GetActivityById(activityTypeId);

        /// <summary>
        /// Uses name when it is set. Otherwise it gives the translated activity name followed by
        /// the converted distance with one decimal and MathHelper's unit string, e.g. a converted
        /// 12.34 shows as 12.3. With no matching activity, only the distance text is returned.
        /// </summary>
        [IgnoreDataMember]
        public string displayName
        {
            get
            {
                if(string.IsNullOrEmpty(name))
                {
                    var activity = activityType;

                    if(activity != null)
                    {
                        return $"{ activity.activityNameTranslated } {MathHelper.ConvertDistance(this.distance):F1}{MathHelper.GetDistanceUnit()}";
                    }

                    return $"{MathHelper.ConvertDistance(this.distance):F1}{MathHelper.GetDistanceUnit()}";
                }

                return name;
            }

        }

        [IgnoreDataMember]
        public string activityImage => ActivityType.GetActivityIconById(this.activityTypeId);

        /// <summary>
        /// Only routes with an id get a site link, formed as CommonState.webSite, a slash and
        /// GetCanonicalName().
        /// </summary>
        [IgnoreDataMember]
        public string webSiteUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(this.id))
                {
                    var canonical = GetCanonicalName();
                    return $"{CommonState.webSite}/{canonical}";
                }

                return null;
            }
        }

        [IgnoreDataMember]
        public string activityFontIcon => ActivityType.GetActivityFontIconById(this.activityTypeId);


        [IgnoreDataMember]
        public ReportingModel Report
        {
            get => _report;
            set => SetValue(ref _report, value, nameof(Report));
        }

        /// <summary>
        /// Distance from the last known device coordinate to the route center; a missing coordinate
        /// and any exception from CalculateDistance both give 0, so 0 also means unknown.
        /// </summary>
        [IgnoreDataMember]
        public double distToCenter
        {
            get
            {
                if(CommonState.LocationData.LastCoordinate != null)
                {
                    try
                    {
                        return MathHelper.CalculateDistance(
                            CommonState.LocationData.LastCoordinate.Latitude,
                            CommonState.LocationData.LastCoordinate.Longitude, 
                            this.centerLat, 
                            this.centerLon
                        );
                    }
                    catch (Exception)
                    {

                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Same as distToCenter, but measured to lat and lon, with the same fallback to 0.
        /// </summary>
        [IgnoreDataMember]
        public double distToStart
        {
            get
            {
                if (CommonState.LocationData.LastCoordinate != null)
                {
                    try
                    {
                        return MathHelper.CalculateDistance(
                            CommonState.LocationData.LastCoordinate.Latitude,
                            CommonState.LocationData.LastCoordinate.Longitude,
                            this.lat,
                            this.lon
                        );
                    }
                    catch (Exception)
                    {

                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Two lookups, ISO code to flag and then flag to URL; null when countryIso yields no flag.
        /// </summary>
        [IgnoreDataMember]
        public string countryFlag
        {
            get
            {
                var flag = CountriesModel.GetFlagByIsoCode(countryIso);
                if (!string.IsNullOrEmpty(flag))
                {
                    return CountriesModel.GetFlagUrl(flag);
                }
                return null;
            }
        }

        [IgnoreDataMember]
        public string locality
        {
            get
            {
                if(!string.IsNullOrEmpty(county))
                {
                    return county;
                }

                if (!string.IsNullOrEmpty(city))
                {
                    return city;
                }

                if (!string.IsNullOrEmpty(address))
                {
                    return address;
                }

                return null;
            }
        }

        /// <summary>
        /// Because distToCenter and distToStart return 0 when there is no last coordinate or the
        /// calculation throws, this is also true in those cases.
        /// </summary>
        [IgnoreDataMember]
        public bool CanStartRoute
        {
            get
            {
                // 500 meters away from route location
                if (distToCenter <= 500 || distToStart <= 500)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Not serialized; LoadRouteUsersAsync fills it.
        /// </summary>
        [IgnoreDataMember]
        public List<Profile> RouteUsers
        {
            get => _routeUsers;
            set => SetValue(ref _routeUsers, value, nameof(RouteUsers));
        }


        /// <summary>
        /// Queries the profiles table with routeUsers=true and routeId set to this id. Without an
        /// id nothing happens; on any exception the error is logged and RouteUsers keeps its
        /// previous value.
        /// </summary>
        public async Task LoadRouteUsersAsync()
        {
            try
            {
                if (id != null)
                {
                    var parameters = new Dictionary<string, string>();
                    parameters.Add("routeUsers", "true");
                    parameters.Add("routeId", this.id);

                    RouteUsers = await CommonState._profilesTable.WithParameters(parameters).ToListAsync();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }
        }

        /// <summary>
        /// An empty owner id counts as the current user, so a route with no userId is treated as
        /// the user's own.
        /// </summary>
        [IgnoreDataMember]
        public bool IsCurrentUser
        {
            get
            {
                if (string.IsNullOrEmpty(_userId) || CommonState.Account.IsCurrentUser(_userId))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True only when the route has an id that is listed in the account's favorite route ids.
        /// </summary>
        [IgnoreDataMember]
        public bool IsFavorite
        {
            get
            {
                if (id != null && CommonState.Account.Routes.FavoriteIds.Contains(id))
                {
                    return true;
                }

                return false;
            }
        }


        /// <summary>
        /// Builds a slug: the activity, country, state and city parts are joined with '/'. With an
        /// id and a name, the result is the escaped dashed name plus the id; with an id and no
        /// name, it is the path plus '-' and the id, with every '/' turned into '-'. Example:
        /// activity "Cross Country", country "Austria", city "St. Anton", no state, id "x1" and no
        /// name give cross-country-austria-st-anton-x1; with the name "Big Loop" the result is
        /// big-loop-x1.
        /// </summary>
        public string GetCanonicalName()
        {
            string canonical = null;


            // activity type
            var activityType = this.activityType;
            // The untranslated activityName is used; a null activityType leaves this part out.
            var activityCanonical = DashedName(activityType?.activityName); // to canonical 
            
            //
            // country
            //
            var country = ConvertCountryToCanonical(this.country);

            //
            // state
            //
            var state = ConvertStateToCanonical(this.state);

            //
            // city
            //
            var city = DashedName(this.city);

            
            if (!string.IsNullOrEmpty(activityCanonical))
            {
                canonical += activityCanonical;
            }

            // Country comes from ConvertCountryToCanonical with iso false, so two- and
            // three-letter codes become lowercase two-letter codes and full names are only dashed;
            // each part gets a '/' prefix only when something precedes it, so missing parts leave
            // no empty segments.
            if (!string.IsNullOrEmpty(country))
            {
                if (!string.IsNullOrEmpty(canonical))
                {
                    canonical += "/" + country;
                }
                else
                {
                    canonical += country;
                }
                
            }

            if (!string.IsNullOrEmpty(state))
            {
                if (!string.IsNullOrEmpty(canonical))
                {
                    canonical += "/" + state;
                }
                else
                {
                    canonical += state;
                }

            }

            if (!string.IsNullOrEmpty(city))
            {
                if (!string.IsNullOrEmpty(canonical))
                {
                    canonical += "/" + city;
                }
                else
                {
                    canonical += city;
                }


            }

            // With an id the slug always ends in the id, and a non-empty name replaces the whole
            // location path.
            if (!string.IsNullOrEmpty(this.id))
            {
                // in case only Id show and no name...
                if (!string.IsNullOrEmpty(this.name))
                {
                    // Routes named with only numbers can have issues with id's
                    // For naming be a little more intentional with the '-' placement 
                    var nameConvert = Uri.EscapeDataString(DashedName(this.name));
                    // A dashed name that already ends in '-' is joined to the id directly, e.g.
                    // "Run -" becomes run-- and then run--x1; otherwise a '-' is inserted, as in
                    // big-loop-x1.
                    if (!nameConvert.EndsWith("-"))
                    {
                        canonical = nameConvert + "-" + this.id;
                    }
                    else
                    {
                        canonical = nameConvert + this.id;
                    }
                    

                    return canonical;
                }
                
                
                // Without a name, the id follows the location path after a '-', or stands alone
                // when there is no path.
                if (!string.IsNullOrEmpty(canonical))
                {
                    canonical += "-" + this.id;
                }
                else
                {
                    canonical += this.id;
                }


                // '/' not allowed
                if (!string.IsNullOrEmpty(canonical))
                {
                    // Flattens the path separators, e.g. cross-country/austria-x1 becomes
                    // cross-country-austria-x1.
                    canonical = canonical.Replace("/", "-");
                }
            }


            // Without an id the result keeps its '/' separators, and it is null when every part
            // was empty.
            return canonical;
        }

        /// <summary>
        /// Replaces spaces and encoded spaces with '-', drops every '.', and lowercases, e.g. "St.
        /// Anton" gives st-anton; null or empty input gives null.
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
        /// Turns every '-' into a space, e.g. new-york gives new york; null or empty input gives
        /// null.
        /// </summary>
        public static string UndashedName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }


            name = name.Replace("-", " ");

            return name;

        }


        /// <summary>
        /// Maps a state in both directions. Two-letter input is looked up uppercased in
        /// abbrevToState and returns the full state name lowercased. Longer input is dashed, looked
        /// up in stateToAbbrev, and returns the abbreviation lowercased. Anything not found comes
        /// back dashed.
        /// </summary>
        public static string ConvertStateToCanonical(string stateName)
        {
            stateName = UndashedName(stateName);
            if (string.IsNullOrEmpty(stateName))
            {
                return null;
            }

            // abbreviation for 2 way lookup
            if (stateName.Length == 2)
            {
                if (CountriesModel.abbrevToState.ContainsKey(stateName.ToUpper()))
                {
                    return CountriesModel.abbrevToState[stateName.ToUpper()].ToLower();
                }
            }
            else
            {
                // Dashing again lowercases the name and restores the dashes that UndashedName
                // removed, so the stateToAbbrev lookup uses a lowercase dashed key such as
                // new-york.
                stateName = RouteInfo.DashedName(stateName);
                if (CountriesModel.stateToAbbrev.ContainsKey(stateName))
                {
                    return CountriesModel.stateToAbbrev[stateName].ToLower();
                }
            }


            return RouteInfo.DashedName(stateName);
        }

        /// <summary>
        /// Maps a country to a lowercase two-letter code when it can. Two letters are matched
        /// against code2, three letters against code, and full names only when iso is true,
        /// compared case-insensitively. Anything unmatched comes back dashed, e.g. "United States"
        /// with iso false gives united-states.
        /// </summary>
        public static string ConvertCountryToCanonical(string countryName, bool iso = false)
        {
            var countries = CountriesModel.Items;

            countryName = UndashedName(countryName);
            if (string.IsNullOrEmpty(countryName))
            {
                return null;
            }

            // 2 digit abbreviation
            if (countryName.Length == 2)
            {
                // The input is lowercased for the code2 comparison and uppercased for the code
                // comparison below; a match is returned as its code2 lowercased.
                var country = countries.FirstOrDefault(c => c.code2 == countryName.ToLower());
                if (country != null)
                {
                    return country.code2.ToLower();
                }
            }
            else if (countryName.Length == 3) // 3 digit abbreviation
            {
                var country = countries.FirstOrDefault(c => c.code == countryName.ToUpper());
                if (country != null)
                {
                    return country.code2.ToLower();
                }
            }
            else if (iso) // country name
            {
                var country = countries.FirstOrDefault(c => c.name.ToLower() == countryName.ToLower());
                if (country != null)
                {
                    return country.code2.ToLower();
                }
            }

            return DashedName(countryName);
        }
    }
}
