/*
 * Severity levels numbered from Critical at 0, with NA last.
 */
namespace brariNo
{
    public enum AlarmSeverity
    {
        Critical = 0,
        Major,
        Minor,
        Warning,
        Indeterminate,
        NA
    }
}
