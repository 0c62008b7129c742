/*
 * Delegate type for callbacks that take an int index and a redraw flag.
 */
namespace ElbeRio
{
    public delegate void TrackingUpdatedHandler(int index, bool redraw);
}
