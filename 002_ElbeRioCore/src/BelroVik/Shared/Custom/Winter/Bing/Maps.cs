/*
 * Plain data classes shaped like a JSON geocoding reply, with no logic of their own. A
 * GeoCodeResult holds status, trace and attribution fields plus a list of ResourceSets. Each set
 * holds Resources, and each Resource carries an Address, a Point, GeocodePoints and a bounding
 * box. Property names are lowercase so that a deserializer that matches by exact name fills them
 * from keys spelled the same way.
 */
using System.Collections.Generic;

namespace BelroVik.Geo.Bing
{
    public class Address
    {
        public string countryRegion { get; set; }
        public string adminDistrict { get; set; }
        public string postalCode { get; set; }
        public string locality { get; set; }
        public string adminDistrict2 { get; set; }
        public string formattedAddress { get; set; }
        public string countryRegionIso2 { get; set; }
    }

    public class Point
    {
        public string type { get; set; }
        public IList<double> coordinates { get; set; }
    }

    public class GeocodePoint
    {
        public string type { get; set; }
        public IList<string> usageTypes { get; set; }
        public IList<double> coordinates { get; set; }
        public string calculationMethod { get; set; }
    }

    public class Resource
    {
        public Address address { get; set; }
        /// <summary>
        /// The double underscore is part of the property name, so a name-matching deserializer
        /// binds it only to a key spelled exactly that way.
        /// </summary>
        public string __type { get; set; }
        public string entityType { get; set; }
        public string confidence { get; set; }
        public Point point { get; set; }
        public IList<string> matchCodes { get; set; }
        public string name { get; set; }
        public IList<GeocodePoint> geocodePoints { get; set; }
        /// <summary>
        /// The bounding box is a flat list of numbers; nothing here fixes its length or the order
        /// of its values.
        /// </summary>
        public IList<double> bbox { get; set; }
    }

    public class ResourceSet
    {
        public IList<Resource> resources { get; set; }
        /// <summary>
        /// This count comes with the set as reported and is never checked against the resources
        /// list.
        /// </summary>
        public int estimatedTotal { get; set; }
    }

    public class GeoCodeResult
    {
        public string copyright { get; set; }
        public string brandLogoUri { get; set; }
        public string traceId { get; set; }
        public string statusDescription { get; set; }
        public int statusCode { get; set; }
        public IList<ResourceSet> resourceSets { get; set; }
        public string authenticationResultCode { get; set; }
    }
}
