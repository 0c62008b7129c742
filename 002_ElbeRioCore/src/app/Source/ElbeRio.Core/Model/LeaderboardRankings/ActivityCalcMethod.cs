namespace BelroVik
{
    public enum ActivityCalcMethod
    {
        Vertical,
        Run
    }
}
