namespace Chess
{
    /// <summary>Payload of "VictoryAnimationTriggered" when a chess game is won.</summary>
    public class CheckmateVictoryEventContext
    {
    }
}
