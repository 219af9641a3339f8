namespace Advent.Core
{
    /// <summary>
    /// What AdjustByPlatform does on a tablet: reuse the mobile or desktop layout, or its own.
    /// </summary>
    public enum TabletAdjustMode
    {
        MatchMobile,
        MatchDesktop,
        Custom
    }
}
