namespace BelroVik
{
    // Activity type ids by name (sensor tags are matched against these names)
    public enum ActivityTypesEnum
    {
        Ski = 1,
        Snowboard = 2,
        Run = 1000,
        Bike = 1001,
        Walk = 1007
    }
}
