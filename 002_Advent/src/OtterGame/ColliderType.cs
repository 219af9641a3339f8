namespace OtterGame
{
    /// <summary>
    /// Tells OtterCollisionHandler how to treat what the otter touched.
    /// </summary>
    public enum ColliderType
    {
        Collectible,
        Obstacle
    }
}
