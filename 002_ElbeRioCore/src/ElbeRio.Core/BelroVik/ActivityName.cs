namespace BelroVik
{
    // Activity type ids of the plan-only activities
    public enum ActivityName
    {
        Rest = 50001,
        Custom = 50002
    }
}
