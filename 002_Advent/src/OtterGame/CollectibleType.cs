namespace OtterGame
{
    /// <summary>
    /// The kinds of pickup a level holds; GameManager scores each and reacts to its effect.
    /// </summary>
    public enum CollectibleType
    {
        Fish,
        SantaHat,
        Present,
        Snowflake
    }
}
