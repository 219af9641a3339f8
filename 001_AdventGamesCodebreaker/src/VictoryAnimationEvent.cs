namespace Advent.Games.Codebreaker
{
    /// <summary>
    /// Event payload of "VictoryAnimationTriggered" sent when a won game's answer has been revealed.
    /// It carries nothing; the victory animation only needs the event itself.
    /// </summary>
    public class VictoryAnimationEvent
    {
    }
}
