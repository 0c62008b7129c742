/*
 * Time has the value 0 and Distance the value 1.
 */
namespace BelroVik
{
    public enum IntervalTypes
    {
        Time,
        Distance
    }
}
