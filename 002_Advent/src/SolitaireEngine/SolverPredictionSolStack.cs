namespace SolitaireEngine
{
    /// <summary>
    /// Throw-away stack the solver fills with cards it could reach later (from the talon or the
    /// waste); referencedStack is the real stack the cards lie in.
    /// </summary>
    public class SolverPredictionSolStack : SolStack
    {
        public SolStack referencedStack;

        public SolverPredictionSolStack(SolStack referencedStack) : base()
        {
            this.referencedStack = referencedStack;
        }
    }
}
