namespace SolitaireEngine
{
    /// <summary>
    /// Receives the cards dealt from the talon.
    /// </summary>
    public class Waste : SolStack
    {
    }
}
