/*
 * Exposes IntervalTypes.Time as the int constant 0, for int fields such as intervalType.
 */
namespace BelroVik
{
    public static class IntervalType
    {
        public const int Time = (int)IntervalTypes.Time;
    }
}
