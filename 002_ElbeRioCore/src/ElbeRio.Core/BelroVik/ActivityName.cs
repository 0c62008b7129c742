namespace BelroVik
{
    // Activity type ids of the plan-only activities; Custom is opened from its page (TrainingPackage.IsVideo)
    public enum ActivityName
    {
        Rest = 50002,
        Custom = 50001
    }
}
