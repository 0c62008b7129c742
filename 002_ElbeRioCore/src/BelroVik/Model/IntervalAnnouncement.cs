/*
 * Seven announcement kinds, numbered 0 to 6 in the order written.
 */
namespace BelroVik
{
    public enum IntervalAnnouncement
    {
        IntervalStarted,
        IntervalCompleted,
        CurrentInterval,
        Prepare,
        KeepItUp,
        SlowDown,
        SpeedUp
    }
}
