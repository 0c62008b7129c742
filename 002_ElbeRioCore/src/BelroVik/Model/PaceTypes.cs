/*
 * Low is 0, Medium 1 and High 2; IntervalsPage casts picker indexes to these values.
 */
namespace BelroVik
{
    public enum PaceTypes
    {
        Low,
        Medium,
        High
    }
}
