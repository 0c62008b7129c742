/*
 * Enum of four report view choices, numbered 0 to 3 in declaration order.
 */
namespace BelroVik
{
    public enum ReportViewTypes
    {
        Today,
        Week,
        Month,
        Last30
    }
}
