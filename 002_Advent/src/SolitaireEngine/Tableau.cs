namespace SolitaireEngine
{
    /// <summary>
    /// A playing pile; its top card turns face up once it is uncovered and the stacks attached to it
    /// (the cards lying over it) are empty.
    /// </summary>
    public class Tableau : SolStack
    {
    }
}
