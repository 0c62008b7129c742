/*
 * Holds, for one activity type, how many routes exist; the icon and ActivityType are computed from
 * activityTypeId on each read and are not serialized.
 */
using System.Runtime.Serialization;

using SensorKit;

namespace BelroVik
{
    [DataContract]
    public class RouteActivity : ViewModel
    {
        int _activityTypeId;
        int _routeCount;

        public RouteActivity()
        {
        }

        [DataMember]
        public int activityTypeId
        {
            get { return _activityTypeId; }
            // The derived icon and type names are passed to SetValue with this one, because both
            // getters are computed from this id.
            set { SetValue(ref _activityTypeId, value, "activityTypeId", "activityFontIcon", "activityType"); }
        }

        [DataMember]
        public int routeCount
        {
            get { return _routeCount; }
            set { SetValue(ref _routeCount, value, "routeCount"); }
        }

        [IgnoreDataMember]
        public string activityFontIcon
        {
            // Looked up afresh on every read, so changing activityTypeId is enough to change the
            // icon.
            get { return ActivityType.GetActivityFontIconById(activityTypeId); }
        }

        [IgnoreDataMember]
        public ActivityType activityType
        {
            get { return ActivityTypeModel.GetActivityById(activityTypeId); }
        }
    }
}
