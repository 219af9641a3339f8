namespace Advent.Core
{
    /// <summary>
    /// State of one activity calendar day cell.
    /// </summary>
    public enum ActivityCalendarItemStatus
    {
        LOCKED,
        UNLOCKED,
        VISITED,
        CURRENT
    }
}
