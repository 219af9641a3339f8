namespace Advent.Games.SantaDrop
{
    /// <summary>
    /// Payload of the events the Santa Drop UI sends (victory animation, dropper pause and
    /// unpause); it carries nothing, as their listeners ignore it.
    /// </summary>
    public class SantaDropEventData
    {
    }
}
