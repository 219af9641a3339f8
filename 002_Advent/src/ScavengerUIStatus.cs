/// <summary>
/// State of one day's cell in the scavenger hunt status modal.
/// </summary>
public enum ScavengerUIStatus
{
    INACTIVE,
    ACTIVE,
    FOUND
}
