/*
 * Two chart kinds: Elevation has the value 0 and Speed has the value 1.
 */
namespace ElbeRio
{
    public enum ChartType
    {
        Elevation,
        Speed
    }
}
