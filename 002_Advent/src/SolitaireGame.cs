/// <summary>
/// Which solitaire a board plays; also the key of the per-game board cache.
/// </summary>
public enum SolitaireGame
{
    NOTASSIGNED,
    KLONDIKE,
    SPIDER,
    TRIPEAKS,
    AcesUp
}
