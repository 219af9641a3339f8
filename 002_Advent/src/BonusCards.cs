/// <summary>
/// Whether the TriPeaks bonus card (extra combo when taken) is in play.
/// </summary>
public enum BonusCards
{
    OFF,
    ON
}
