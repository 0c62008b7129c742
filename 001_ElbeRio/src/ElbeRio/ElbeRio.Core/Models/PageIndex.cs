/*
 * Twenty page identifiers whose int values follow the order written, from Home at 0 to Weather at
 * 19, so reordering them changes every value after the move.
 */
namespace ElbeRio
{
    public enum PageIndex
    {
        Home,
        GPSTracker,
        Profile,
        ProfileDetails,
        Settings,
        Store,
        Team,
        Friends,
        Goals,
        Help,
        Intervals,
        Leaders,
        MultidayPlans,
        PhotoLibrary,
        Routes,
        Sensors,
        Stats,
        StepCounter,
        BodyMetrics,
        Weather
    }
}
