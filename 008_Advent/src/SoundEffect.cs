/// <summary>
/// Names for shared sound effects.
/// </summary>
public enum SoundEffect
{
    Click,
    Deal,
    MoveCard,
    Shuffle,
    Win,
    Loss,
    NewGame,
    Undo,
    Redo,
    MoveCardFail,
    Hint
}
