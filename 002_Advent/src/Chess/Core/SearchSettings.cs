namespace Chess.Core
{
    /// <summary>
    /// FixedDepth searches fixedDepth plies once; IterativeDeepening searches deeper and deeper until
    /// EndSearch is called (or maxDepth is reached).
    /// </summary>
    public readonly struct SearchSettings
    {
        public enum SearchMode
        {
            IterativeDeepening,
            FixedDepth
        }

        public const int MaxDepth = 32;

        public readonly SearchMode mode;
        public readonly int fixedDepth;

        public SearchSettings (SearchMode mode, int fixedDepth)
        {
            this.mode = mode;
            this.fixedDepth = fixedDepth;
        }
    }
}
