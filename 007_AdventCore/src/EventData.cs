namespace Advent.Core
{
    /// <summary>
    /// Empty payload for events that carry no data, such as "onLogoutSuccessful".
    /// </summary>
    public class EventData
    {
    }
}
