namespace SolitaireEngine
{
    /// <summary>
    /// Spider rules on top of the game file's stack rules: a finished run, King down to Ace in one
    /// suit and face up on top of a tableau, goes to the next empty foundation on its own.
    /// </summary>
    public class SolGame_spider : SolGame
    {
        public SolGame_spider() : base()
        {
        }

        protected override void AfterMove()
        {
            foreach (Tableau tableau in FindStacks<Tableau>())
            {
                int start = tableau.Count - 13;
                if (start < 0 || tableau[start].rank != Rank.King)
                {
                    continue;
                }
                Stack run = tableau.CardsAt(start);
                if (run.CountOpenCards != 13 || !run.IsDescendingRank() || !run.IsSameSuit())
                {
                    continue;
                }
                foreach (Foundation foundation in FindStacks<Foundation>())
                {
                    if (foundation.Count == 0)
                    {
                        tableau.MoveCards(start, foundation);
                        break;
                    }
                }
            }
        }
    }
}
