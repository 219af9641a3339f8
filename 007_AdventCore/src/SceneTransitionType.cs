namespace Advent.Core
{
    /// <summary>
    /// How a scene change is presented. Fade and fade are the same value: callers use both
    /// spellings.
    /// </summary>
    public enum SceneTransitionType
    {
        None,
        Fade,
        fade = Fade,
        COLOR
    }
}
