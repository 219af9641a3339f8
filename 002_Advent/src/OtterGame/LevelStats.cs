namespace OtterGame
{
    /// <summary>
    /// Best results of one level, saved as JSON under Otter_LevelStats_&lt;level number&gt;.
    /// </summary>
    [System.Serializable]
    public class LevelStats
    {
        public int stars;
        public int highScore;
        public float bestTime;
    }
}
