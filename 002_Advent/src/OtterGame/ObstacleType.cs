namespace OtterGame
{
    /// <summary>
    /// Picks an obstacle's hit sound and how it reacts to the Santa hat mode.
    /// </summary>
    public enum ObstacleType
    {
        Slush,
        Ice,
        Rock,
        Branch,
        Wall,
        Hole
    }
}
