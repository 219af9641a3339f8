namespace Advent.Tangrams
{
    /// <summary>
    /// Payload of the "VictoryAnimationTriggered" event sent when a tangram level is completed; the
    /// event itself is the message, so it carries no data.
    /// </summary>
    public class VictoryAnimationTriggeredEventData
    {
    }
}
