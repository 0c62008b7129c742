/*
 * Three unit systems to choose between: metric, imperial and nautical.
 */
namespace BelroVik
{
    public enum MeasurementUnits
    {
        Metric,
        Imperial,
        Nautical
    }
}
