namespace BelroVik
{
    // ActivityType.calcMethod values that rank a leaderboard other than by distance (1 distance, 2 time: ActivityTypeModel).
    public enum ActivityCalcMethod
    {
        Vertical = 0,
        Run = 3
    }
}
