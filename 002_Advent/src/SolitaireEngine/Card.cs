namespace SolitaireEngine
{
    /// <summary>
    /// One playing card. Cards are compared by reference: the same card object moves between stacks.
    /// The notation is two letters, rank then suit ("AS", "TD", "KH"); "??" is the unknown card.
    /// </summary>
    public class Card
    {
        const string RankLetters = "?A23456789TJQK";
        const string SuitLetters = "?CDSH";

        public Suit suit;
        public Rank rank;
        public bool open;
        /// <summary>
        /// The sprite's GameObject, set by the board when it builds the sprites.
        /// </summary>
        public object gameObject;
        /// <summary>
        /// Target world position that the board animates the sprite towards.
        /// </summary>
        public float x;
        public float y;
        /// <summary>
        /// Frames to wait before animating, used for the trail of a dragged run.
        /// </summary>
        public int delayAnimation;

        public Card()
        {
        }

        public Card(Suit s, Rank r)
        {
            suit = s;
            rank = r;
        }

        /// <summary>
        /// Anything that is not a two-letter code (such as the empty token of a double space) gives
        /// the unknown card.
        /// </summary>
        public Card(string notation)
        {
            if (notation == null || notation.Length != 2)
            {
                return;
            }
            int r = RankLetters.IndexOf(char.ToUpperInvariant(notation[0]));
            int s = SuitLetters.IndexOf(char.ToUpperInvariant(notation[1]));
            if (r <= 0 || s <= 0)
            {
                return;
            }
            rank = (Rank)r;
            suit = (Suit)s;
        }

        /// <summary>
        /// Inverse of GetHash, open state included.
        /// </summary>
        public Card(int hash)
        {
            open = (hash & 1) == 1;
            rank = (Rank)((hash >> 1) & 15);
            suit = (Suit)(hash >> 5);
        }

        public SuitColor GetColor()
        {
            switch (suit)
            {
                case Suit.Diamonds:
                case Suit.Hearts:
                    return SuitColor.Red;
                case Suit.Clubs:
                case Suit.Spades:
                    return SuitColor.Black;
                default:
                    return SuitColor.Unknown;
            }
        }

        public string GetNotation()
        {
            int r = (int)rank;
            int s = (int)suit;
            if (r <= 0 || r >= RankLetters.Length || s <= 0 || s >= SuitLetters.Length)
            {
                return "??";
            }
            return "" + RankLetters[r] + SuitLetters[s];
        }

        /// <summary>
        /// 0..51 in sprite order: clubs, diamonds, hearts, spades, each Ace to King. -1 for a card
        /// that is not a real card.
        /// </summary>
        public int GetIndex()
        {
            int order;
            switch (suit)
            {
                case Suit.Clubs: order = 0; break;
                case Suit.Diamonds: order = 1; break;
                case Suit.Hearts: order = 2; break;
                case Suit.Spades: order = 3; break;
                default: return -1;
            }
            if (rank == Rank.Unknown)
            {
                return -1;
            }
            return order * 13 + (int)rank - 1;
        }

        /// <summary>
        /// Suit, rank and open state packed in one int: suit * 32 + rank * 2 + open.
        /// </summary>
        public int GetHash()
        {
            return ((int)suit << 5) | ((int)rank << 1) | (open ? 1 : 0);
        }
    }
}
