namespace SolitaireEngine
{
    /// <summary>
    /// A move of the card at cardIndex (and those above it) from one stack to another.
    /// Equals is value equality; == stays reference equality.
    /// </summary>
    public class Move
    {
        public enum MoveType
        {
            Move,
            OpenTop,
            Deal,
            Redeal
        }

        public SolStack fromStack;
        public SolStack toStack;
        public int cardIndex;
        public MoveType moveType;

        /// <summary>
        /// Same target, type and card, taken from the same real stack in the same way: a prediction
        /// equals another prediction of that card from the same referenced stack, but never a real
        /// move.
        /// </summary>
        public override bool Equals(object obj)
        {
            Move other = obj as Move;
            if (other == null)
            {
                return false;
            }
            if (toStack != other.toStack || moveType != other.moveType)
            {
                return false;
            }
            if ((fromStack is SolverPredictionSolStack) != (other.fromStack is SolverPredictionSolStack))
            {
                return false;
            }
            if (Source(fromStack) != Source(other.fromStack))
            {
                return false;
            }
            return fromStack[cardIndex] == other.fromStack[other.cardIndex];
        }

        public override int GetHashCode()
        {
            int h = toStack == null ? 0 : toStack.GetHashCode();
            return h * 31 + (int)moveType;
        }

        static SolStack Source(SolStack s)
        {
            SolverPredictionSolStack p = s as SolverPredictionSolStack;
            return p != null ? p.referencedStack : s;
        }
    }
}
