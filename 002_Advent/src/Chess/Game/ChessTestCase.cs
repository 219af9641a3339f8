/*
 * Names the prepared test positions. Values from PvpWinInOne onward are treated as
 * human-versus-human by an ordering comparison, so the member order matters.
 */
namespace Chess.Game
{
    /// <summary>Prepared positions that TestCases loads through GameManager.LoadTestCase.</summary>
    public enum ChessTestCase
    {
        PawnPromotion,
        DoubleCheck,
        WinInOne,
        LoseInOne,
        StalemateInOne,
        InsufficientMaterialInOne,
        PvpWinInOne,
        PvpLoseInOne,
        PvpStalemateInOne,
        PvpInsufficientMaterialInOne
    }
}
