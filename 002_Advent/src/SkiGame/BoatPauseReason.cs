namespace SkiGame
{
    /// <summary>
    /// Why the boat game is paused. BoatGameController stays paused while any reason is set.
    /// </summary>
    public enum BoatPauseReason
    {
        Menu,
        Settings,
        MusicPlayer,
        Onboarding,
        OtherMenu
    }
}
