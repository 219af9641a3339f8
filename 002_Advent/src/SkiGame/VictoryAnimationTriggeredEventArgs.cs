namespace SkiGame
{
    /// <summary>
    /// Payload of the "VictoryAnimationTriggered" event sent at the end of a run. It carries no
    /// data: the listener only starts the victory animation.
    /// </summary>
    public class VictoryAnimationTriggeredEventArgs
    {
    }
}
