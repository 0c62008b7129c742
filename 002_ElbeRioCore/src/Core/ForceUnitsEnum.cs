/*
 * Unit override stored as an int by SettingsModel.ForceUnits; None is its default.
 */
namespace BelroVik
{
    public enum ForceUnitsEnum
    {
        None,
        Metric,
        Imperial
    }
}
