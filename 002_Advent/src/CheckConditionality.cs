namespace AssetManager
{
    /// <summary>
    /// Conditions an editor session can force, to try the other platform's layout.
    /// </summary>
    public static class CheckConditionality
    {
        public enum EditorValues
        {
            NONE,
            FORCE_MOBILE,
            FORCE_DESKTOP
        }
    }
}
