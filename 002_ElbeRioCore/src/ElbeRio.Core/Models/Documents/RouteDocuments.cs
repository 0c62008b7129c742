/*
 * Plain data shapes for route documents: ActivitySegment groups a sequence number, an activity
 * type, a start time and a list of TrackingLocation points, while TrackPoint holds one position
 * with its speed, time and altitude.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;

using Microsoft.WindowsAzure.MobileServices;

namespace BelroVik 
{
    public class ActivitySegment
    {

        public int seq { get; set; }
        public int activityTypeId { get; set; }
        public DateTimeOffset startTime { get; set; }
        
        public List<TrackingLocation> locations { get; set; }
    }

    public class TrackPoint
    {
        public double lat { get; set; }
        public double lon { get; set; }

        public double speed { get; set; }

        public DateTimeOffset time { get; set; }

        public double alt { get; set; }
 
    }
}
