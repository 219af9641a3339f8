/*
 * Holds an ordered list of cards, where the last entry is the top card. A stack is filled from
 * space-separated notation, full suits or decks, or other stacks, and can be shuffled with Rand.
 * Cards are read and removed by index: an out-of-range index returns a new Card instead of
 * throwing, and the range methods stop when a card with suit 0 comes back. Predicates test whether
 * the whole sequence follows rank, suit or color patterns.
 */
using System.Collections.Generic;

namespace SolitaireEngine
{   
    public class Stack{
        public List<Card> cards;
        public object gameObject;
        public List<Stack> attachments;
        public float x;
        public float y;
        /// <summary>
        /// Direction in which the cards of the stack fan out on screen.
        /// </summary>
        public enum Orientation { Vertical, Horizontal }
        public Orientation orientation = Orientation.Vertical;
        public Stack()
        {
            cards = new List<Card> ();
            attachments = new List<Stack>();
        }
        /// <summary>
        /// Keeps the given list itself, not a copy, so changes through either the list or the stack
        /// are shared.
        /// </summary>
        public Stack (List<Card> cc)
        {
            cards = cc;
            attachments = new List<Stack>();
        }
        /// <summary>
        /// Builds a new list that refers to the same Card objects as the source stack.
        /// </summary>
        public Stack (Stack stack)
        {
            cards = new List<Card> ();
            attachments = new List<Stack>();
            AddStack (stack);
        }
        public Stack (string nota)
        {
            cards = new List<Card> ();
            attachments = new List<Stack>();
            AddNotation (nota);
        }

        public int Count {
            get {
                return cards.Count;
            }
        }
        public int CountOpenCards
        {
            get{
                
                int count = 0;
                foreach (Card c in cards)
                {
                    if (c.open)
                    {
                        count++;
                    }
                }

                return count;
            }
        }
        /// <summary>
        /// On an empty stack, TopCard returns a fresh Card that is not in the list, so nothing in
        /// the stack changes.
        /// </summary>
        public void OpenTopCard()
        {
            TopCard().open = true;
        }
        public void AddCard (string c)
        {
            AddNotation (c);
        }

        public void AddStack (string s)
        {
           AddNotation (s);
        }

        /// <summary>
        /// Splits on single spaces only and passes every token, including an empty one, to
        /// Card(string); cards are appended in order, so the last token ends on top.
        /// </summary>
        public void AddNotation (string nota)
        {
            
            foreach (string c in nota.Split (' ')) {
                AddCard (new Card (c));
            }
        }

        public Card AddCard (Card c)
        {
            this.cards.Add (c);
            return c;
        }

        public Card AddCard (Suit s, Rank r)
        {
            Card card = new Card (s, r);
            this.cards.Add (card);
            return card;
        }

        /// <summary>
        /// Adds ranks 1 through 13 in ascending order, so rank 13 ends on top.
        /// </summary>
        public void AddSuit (Suit s)
        {
            for (int i = 0; i < 13; i++) {
                AddCard (s, (Rank)(i + 1));
            }
        }

        /// <summary>
        /// Appends 52 unshuffled cards in the order clubs, diamonds, spades, hearts.
        /// </summary>
        public void AddDeck ()
        {
            AddSuit (Suit.Clubs);
            AddSuit (Suit.Diamonds);
            AddSuit (Suit.Spades);
            AddSuit (Suit.Hearts);
        }

        public void AddStack (Stack s)
        {
            foreach (Card c in s.cards) {
                AddCard (c);
            }
        }

        public void Clear ()
        {
            cards.Clear ();
        }

        /// <summary>
        /// Draws cards from a copy without replacement, using Next() modulo the remaining count, so
        /// the result is a reordering of the same cards.
        /// </summary>
        public void Shuffle (Rand r = null)
        {
            if (r == null) {
                r = Rand.Instance;
            }

            int num = cards.Count;
            List<Card> newcards = new List<Card> (cards);
            cards.Clear ();

            while (newcards.Count > 0 && num-- > 0) {
                int index = r.Next () % newcards.Count;
                Card card = (Card)newcards [index];
                cards.Add (card);
                newcards.Remove (card);
            }
        }

        /// <summary>
        /// Out of range returns a new Card that belongs to no stack.
        /// </summary>
        public Card CardAt (int idx)
        {
            if (idx < 0 || idx >= cards.Count) {
                return new Card ();
            }
            return cards [idx];
        }

        public Card this [int idx] {
            get {
                return CardAt (idx);
            }
        }

        public Stack CardsAt (int idx)
        {
            return CardsAt (idx, -1);
        }

        /// <summary>
        /// A count of -1 means to the end. The method copies references into a new Stack and leaves
        /// this one unchanged. For example, with 5 cards, CardsAt(3) asks for up to 5 cards
        /// starting at index 3.
        /// </summary>
        public Stack CardsAt (int idx, int count)
        {
            if (count == -1) {
                count = Count;
            }

            List<Card> toAdd = new List<Card> ();
            while (count-- > 0) {
                Card card = CardAt (idx++);
                if (card.suit == 0) {
                    break;
                }
                toAdd.Add (card);
            }

            return new Stack (toAdd);
        }

        /// <summary>
        /// Matches on suit and rank only, ignoring the open flag, and returns the lowest index or
        /// -1.
        /// </summary>
        public int FindCard (Card c)
        {
            for (int i = 0; i < cards.Count; i++) {
                Card candidate = (Card)cards [i];
                if (candidate.suit == c.suit && candidate.rank == c.rank) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A card that is not found gives index -1, so nothing is removed and a new Card is
        /// returned.
        /// </summary>
        public Card RemoveCard (Card c)
        {
            return RemoveCardAt (FindCard (c));
        }

        public Card RemoveCardAt (int idx)
        {
            Card card = CardAt (idx);
            if (idx >= 0 && idx < cards.Count) {
                cards.RemoveAt (idx);
            }
            return card;
        }

        public Stack RemoveCardsAt (int idx)
        {
            return RemoveCardsAt (idx, - 1);
        }

        /// <summary>
        /// Removes at the same idx each time because later cards shift down, which keeps the
        /// original order. For example, [a,b,c,d] with RemoveCardsAt(1,2) returns [b,c] and leaves
        /// [a,d].
        /// </summary>
        public Stack RemoveCardsAt (int idx, int count)
        {
            if (count == -1) {
                count = Count;
            }

            List<Card> toRemove = new List<Card> ();
            while (count-- > 0) {
                Card card = RemoveCardAt (idx);
                if (card.suit == 0) {
                    break;
                }
                toRemove.Add (card);
            }

            return new Stack (toRemove);
        }

        public Card TopCard ()
        {
            return CardAt (Count - 1);
        }

        /// <summary>
        /// On an empty stack, idx is -1, nothing is removed and a new Card is returned.
        /// </summary>
        public Card PopCard ()
        {
            int idx = Count - 1;
            Card card = CardAt (idx);
            RemoveCardAt (idx);

            return card;
        }

        /// <summary>
        /// Moves the cards from idx to the top onto toStack, keeping their order, so they land on
        /// its top.
        /// </summary>
        public void MoveCards (int idx, Stack toStack)
        {
            Stack removed = RemoveCardsAt (idx, Count);
            toStack.AddStack (removed);
        }

        public int CountCloseCards ()
        {
            int count = 0;
            foreach (Card c in cards) {
                if (c.open == false) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Each card must be exactly one rank above the previous one, so 3,4,5 passes and 3,5
        /// fails. Empty and one-card stacks pass, and a card of Rank.Unknown skips the next
        /// comparison.
        /// </summary>
        public bool IsAscendingRank ()
        {
            Rank lastRank = Rank.Unknown;
            foreach (Card c in cards) {
                if (lastRank != Rank.Unknown) {
                    if ((int)lastRank + 1 != (int)c.rank) {
                        return false;
                    }
                }
                lastRank = c.rank;
            }
            return true;
        }

        public bool IsDescendingRank ()
        {
            Rank lastRank = Rank.Unknown;
            foreach (Card c in cards) {
                if (lastRank != Rank.Unknown) {
                    if ((int)lastRank - 1 != (int)c.rank) {
                        return false;
                    }
                }
                lastRank = c.rank;
            }
            return true;
        }

        /// <summary>
        /// Each adjacent step may go up or down by one independently, so 3,4,3 passes.
        /// </summary>
        public bool IsAscendingOrDescendingRank ()
        {
            Rank lastRank = Rank.Unknown;
            foreach (Card c in cards) {
                if (lastRank != Rank.Unknown) {
                    if (((int)lastRank - 1 != (int)c.rank) && (int)lastRank + 1 != (int)c.rank) {
                        return false;
                    }
                }
                lastRank = c.rank;
            }
            return true;
        }

        public bool IsSameSuit ()
        {
            Suit lastSuit = Suit.Unknown;
            foreach (Card c in cards) {
                if (lastSuit != Suit.Unknown) {
                    if (lastSuit != c.suit) {
                        return false;
                    }
                }
                lastSuit = c.suit;
            }
            return true;
        }

        public bool IsSameRank ()
        {
            Rank lastRank = Rank.Unknown;
            foreach (Card c in cards) {
                if (lastRank != Rank.Unknown) {
                    if (lastRank != c.rank) {
                        return false;
                    }
                }
                lastRank = c.rank;
            }
            return true;
        }

        public bool IsSameColor ()
        {
            SuitColor lastColor = SuitColor.Unknown;
            foreach (Card c in cards) {
                if (lastColor != SuitColor.Unknown) {
                    if (lastColor != c.GetColor ()) {
                        return false;
                    }
                }
                lastColor = c.GetColor ();
            }
            return true;
        }

        /// <summary>
        /// Only adjacent cards are compared, and each pair must differ in color.
        /// </summary>
        public bool IsAlternatingColors ()
        {
            SuitColor lastColor = SuitColor.Unknown;
            foreach (Card c in cards) {
                if (lastColor != SuitColor.Unknown) {
                    if (lastColor == c.GetColor ()) {
                        return false;
                    }
                }
                lastColor = c.GetColor ();
            }
            return true;
        }

        /// <summary>
        /// Face-down cards print as "??" so hidden cards stay hidden, with single spaces between
        /// entries.
        /// </summary>
        public string Print ()
        {
            string text = "";
            foreach (Card card in cards) {
                if (text.Length > 0) {
                    text += " ";
                }
                if (!card.open) {
                    text += "??";
                } else {
                    text += card.GetNotation ();   
                }
            }
            return text;
        }
    }

}
