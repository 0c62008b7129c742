/*
 * Delegate type for a callback with no arguments and no result.
 */
namespace ElbeRio
{
    public delegate void RefreshMapViewHandler();
}
