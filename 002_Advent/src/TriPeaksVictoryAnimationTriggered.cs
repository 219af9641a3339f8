/// <summary>
/// Payload of the "VictoryAnimationTriggered" event that a solitaire board sends when it is won.
/// </summary>
public class TriPeaksVictoryAnimationTriggered
{
}
