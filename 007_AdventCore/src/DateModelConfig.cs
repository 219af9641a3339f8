namespace Advent.Core
{
    /// <summary>
    /// Calendar constants: one activity per day from the 1st to the 25th of December.
    /// </summary>
    public static class DateModelConfig
    {
        public const int MAX_DAYS = 25;
    }
}
