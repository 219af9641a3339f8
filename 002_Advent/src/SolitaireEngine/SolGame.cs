using System;
using System.Collections.Generic;

namespace SolitaireEngine
{
    /// <summary>
    /// The model of one solitaire game: the stacks read from a game file, the deal, the rules
    /// (each stack's BuildRule and MoveRule), moves with undo and redo, the talon, auto-moves, the
    /// clock, and the queue of moves the board still has to show. Game classes add their own
    /// behaviour through the events.
    /// </summary>
    public class SolGame
    {
        public List<SolStack> stacks = new List<SolStack>();
        public Solver solver;

        /// <summary>
        /// Size of the board grid the stacks are placed on.
        /// </summary>
        public int width = 7;
        public int height = 4;

        public int score;
        public int combo;
        public int comboBonus;
        public int pyramidClearScore;
        public List<int> comboBonusCardLocations = new List<int>();
        public List<int> pyramidClearStacks = new List<int>();

        public bool isLoss;
        public bool timePaused;
        /// <summary>
        /// Releasing the pointer on the selected card plays it, so one tap is enough.
        /// </summary>
        public bool enablePointerUpCardSelection = true;

        /// <summary>
        /// Moves and deals made in this game, the last one first to be undone.
        /// </summary>
        public List<Move> history = new List<Move>();
        public int Moves;
        /// <summary>
        /// Seconds played, read by callers as game.Time.
        /// </summary>
        public float ElapsedTime;
        /// <summary>
        /// Seed of the current deal; Restart deals it again.
        /// </summary>
        public int seed;

        internal int decks = 1;
        internal int suits = 4;

        public event Action<SolStack, int, SolStack> OnMoveAndBuild;
        public event Action OnTalonDeal;
        public event Action<SolStack> OnAutoPlayToFoundation;
        public event Action<Move> OnBeforeWinCheck;
        public event Action OnNewSolGame;
        public event Func<bool> OnCheckGameOverCondition;

        /// <summary>
        /// One board state: every stack's cards with their open flags, and the score.
        /// </summary>
        class Snapshot
        {
            public List<List<KeyValuePair<Card, bool>>> piles = new List<List<KeyValuePair<Card, bool>>>();
            public int score;
            public int combo;
            public bool isLoss;
        }

        readonly List<Snapshot> undoStates = new List<Snapshot>();
        readonly List<KeyValuePair<Move, Snapshot>> redoStates = new List<KeyValuePair<Move, Snapshot>>();
        readonly Queue<Move> queuedMoves = new Queue<Move>();
        float lastTimeStamp = -1;

        public SolGame()
        {
            solver = new Solver(this);
        }

        /// <summary>
        /// The engine's game class for a file's type: the spider rules for "spider", the plain game
        /// otherwise.
        /// </summary>
        public static SolGame InstantiateGame(string file, string type)
        {
            if (type != null && type.ToLowerInvariant() == "spider")
            {
                return new SolGame_spider();
            }
            return new SolGame();
        }

        public void LoadText(string text)
        {
            Interpreter.LoadGame(this, text);
        }

        /// <summary>
        /// Shuffles and deals. Seed 0 picks a random seed; any other seed always gives the same deal.
        /// </summary>
        public void NewGame(int seed)
        {
            while (seed == 0)
            {
                seed = Rand.Instance.Next();
            }
            this.seed = seed;

            Deal(new Rand(seed));

            score = 0;
            combo = 0;
            Moves = 0;
            ElapsedTime = 0;
            lastTimeStamp = -1;
            isLoss = false;
            history.Clear();
            undoStates.Clear();
            redoStates.Clear();
            queuedMoves.Clear();

            if (OnNewSolGame != null)
            {
                OnNewSolGame();
            }
        }

        /// <summary>
        /// The same deal again from the start.
        /// </summary>
        public void Restart()
        {
            NewGame(seed);
        }

        void Deal(Rand rand)
        {
            Stack deck = new Stack();
            Suit[] suitOrder = suits == 1 ? new[] { Suit.Spades }
                : suits == 2 ? new[] { Suit.Spades, Suit.Hearts }
                : new[] { Suit.Clubs, Suit.Diamonds, Suit.Spades, Suit.Hearts };
            int suitDecks = decks * 4 / suitOrder.Length;
            for (int d = 0; d < suitDecks; d++)
            {
                foreach (Suit s in suitOrder)
                {
                    deck.AddSuit(s);
                }
            }
            deck.Shuffle(rand);

            foreach (SolStack stack in stacks)
            {
                stack.Clear();
            }
            foreach (SolStack stack in stacks)
            {
                for (int i = 0; i < stack.dealClosed + stack.dealOpen && deck.Count > 0; i++)
                {
                    Card card = deck.PopCard();
                    card.open = i >= stack.dealClosed;
                    stack.AddCard(card);
                }
            }
            foreach (SolStack stack in stacks)
            {
                if (stack.dealRest)
                {
                    while (deck.Count > 0)
                    {
                        Card card = deck.PopCard();
                        card.open = false;
                        stack.AddCard(card);
                    }
                }
            }
        }

        public bool IsWon()
        {
            int total = 0;
            int onFoundations = 0;
            int onTableaus = 0;
            bool hasFoundation = false;
            bool hasTableau = false;
            foreach (SolStack stack in stacks)
            {
                total += stack.Count;
                if (stack is Foundation)
                {
                    hasFoundation = true;
                    onFoundations += stack.Count;
                }
                if (stack is Tableau)
                {
                    hasTableau = true;
                    onTableaus += stack.Count;
                }
            }
            // With foundations every card must end there; without them (peaks) the tableaus must be
            // cleared.
            if (hasFoundation)
            {
                return total > 0 && onFoundations == total;
            }
            return hasTableau && onTableaus == 0;
        }

        public bool IsLoss()
        {
            return isLoss;
        }

        /// <summary>
        /// Can the cards from cardIndex to the top be picked up.
        /// </summary>
        public virtual bool CanMove(SolStack stack, int cardIndex)
        {
            if (cardIndex < 0 || cardIndex >= stack.Count)
            {
                return false;
            }
            MoveRule rule = stack.moveRule;
            if (rule.noMove)
            {
                return false;
            }
            if (rule.singleCardOnly && cardIndex != stack.Count - 1)
            {
                return false;
            }
            Stack run = stack.CardsAt(cardIndex);
            foreach (Card card in run.cards)
            {
                if (!card.open)
                {
                    return false;
                }
            }
            if (rule.sameSuitRun && !(run.IsDescendingRank() && run.IsSameSuit()))
            {
                return false;
            }
            if (rule.alternatingRun && !(run.IsDescendingRank() && run.IsAlternatingColors()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does stack to accept the cards (taken from stack from) by its build rule.
        /// </summary>
        public virtual bool CanBuild(SolStack to, Stack cards, SolStack from)
        {
            if (to == null || cards == null || cards.Count == 0 || to == from)
            {
                return false;
            }
            BuildRule rule = to.buildRule;
            if (rule.noBuild)
            {
                return false;
            }
            if (rule.oneCard && cards.Count != 1)
            {
                return false;
            }
            Card first = cards[0];
            if (to.Count == 0)
            {
                if (rule.kingOnEmpty && first.rank != Rank.King)
                {
                    return false;
                }
                if (rule.aceOnEmpty && first.rank != Rank.Ace)
                {
                    return false;
                }
                return true;
            }

            Card top = to.TopCard();
            if (!top.open)
            {
                return false;
            }
            int step = (int)first.rank - (int)top.rank;
            if (rule.descending && step != -1)
            {
                return false;
            }
            if (rule.ascending && step != 1)
            {
                return false;
            }
            if (rule.plusMinus && step != 1 && step != -1)
            {
                return false;
            }
            if (rule.alternateColors && first.GetColor() == top.GetColor())
            {
                return false;
            }
            if (rule.sameSuit && first.suit != top.suit)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves the cards from cardIndex up onto stack to (the caller has checked CanBuild), then
        /// turns up uncovered cards, lets the game score it, and checks for the end of the game.
        /// </summary>
        public void MoveAndBuild(SolStack from, int cardIndex, SolStack to)
        {
            Move move = new Move { fromStack = from, cardIndex = cardIndex, toStack = to, moveType = Move.MoveType.Move };
            Record(move);

            from.MoveCards(cardIndex, to);
            Moves++;
            queuedMoves.Enqueue(move);

            AfterMove();
            OpenUncoveredCards();

            if (OnBeforeWinCheck != null)
            {
                OnBeforeWinCheck(move);
            }
            if (OnMoveAndBuild != null)
            {
                OnMoveAndBuild(from, cardIndex, to);
            }
            CheckGameOver();
        }

        /// <summary>
        /// Game rules that follow every move or deal (Spider clears finished runs here).
        /// </summary>
        protected virtual void AfterMove()
        {
        }

        void CheckGameOver()
        {
            if (!IsWon() && OnCheckGameOverCondition != null)
            {
                OnCheckGameOverCondition();
            }
        }

        /// <summary>
        /// A tableau's face-down top card turns up once no attached stack covers it.
        /// </summary>
        void OpenUncoveredCards()
        {
            foreach (SolStack stack in stacks)
            {
                if (!(stack is Tableau) || stack.Count == 0 || stack.TopCard().open)
                {
                    continue;
                }
                bool covered = false;
                foreach (Stack cover in stack.attachments)
                {
                    if (cover.Count > 0)
                    {
                        covered = true;
                    }
                }
                if (!covered)
                {
                    stack.OpenTopCard();
                    queuedMoves.Enqueue(new Move { fromStack = stack, cardIndex = stack.Count - 1, toStack = stack, moveType = Move.MoveType.OpenTop });
                }
            }
        }

        /// <summary>
        /// Whether the talon could deal now, by the rules (the tutorial lock aside): it holds cards,
        /// and a game without a waste deals onto the tableaus only when none is empty.
        /// </summary>
        public bool CanDeal(Talon talon)
        {
            if (talon == null || talon.Count == 0)
            {
                return false;
            }
            if (FindStack<Waste>() != null)
            {
                return true;
            }
            List<Tableau> tableaus = FindStacks<Tableau>();
            foreach (Tableau t in tableaus)
            {
                if (t.Count == 0)
                {
                    return false;
                }
            }
            return tableaus.Count > 0;
        }

        /// <summary>
        /// A talon tap: deals dealCount cards face up onto the waste (one onto each tableau when
        /// there is no waste), or turns the waste back over into an empty talon that allows a redeal.
        /// A deal ends the combo. False when nothing happened.
        /// </summary>
        public bool ReshuffleAndDeal()
        {
            Talon talon = FindStack<Talon>();
            if (talon == null || !talon.talonDealEnabled)
            {
                return false;
            }
            Waste waste = FindStack<Waste>();

            if (talon.Count > 0)
            {
                if (!CanDeal(talon))
                {
                    return false;
                }
                Move deal = new Move { fromStack = talon, cardIndex = talon.Count - 1, toStack = waste, moveType = Move.MoveType.Deal };
                Record(deal);
                if (waste != null)
                {
                    for (int i = 0; i < talon.dealCount && talon.Count > 0; i++)
                    {
                        Card card = talon.PopCard();
                        card.open = true;
                        waste.AddCard(card);
                    }
                }
                else
                {
                    foreach (Tableau tableau in FindStacks<Tableau>())
                    {
                        if (talon.Count == 0)
                        {
                            break;
                        }
                        Card card = talon.PopCard();
                        card.open = true;
                        tableau.AddCard(card);
                    }
                }
                queuedMoves.Enqueue(deal);
            }
            else if (talon.redeal && waste != null && waste.Count > 0)
            {
                Move redeal = new Move { fromStack = waste, cardIndex = 0, toStack = talon, moveType = Move.MoveType.Redeal };
                Record(redeal);
                while (waste.Count > 0)
                {
                    Card card = waste.PopCard();
                    card.open = false;
                    talon.AddCard(card);
                }
                queuedMoves.Enqueue(redeal);
            }
            else
            {
                return false;
            }

            Moves++;
            combo = 0;
            AfterMove();
            OpenUncoveredCards();
            if (OnTalonDeal != null)
            {
                OnTalonDeal();
            }
            CheckGameOver();
            return true;
        }

        void Record(Move move)
        {
            undoStates.Add(TakeSnapshot());
            redoStates.Clear();
            history.Add(move);
        }

        Snapshot TakeSnapshot()
        {
            Snapshot snapshot = new Snapshot { score = score, combo = combo, isLoss = isLoss };
            foreach (SolStack stack in stacks)
            {
                List<KeyValuePair<Card, bool>> pile = new List<KeyValuePair<Card, bool>>();
                foreach (Card card in stack.cards)
                {
                    pile.Add(new KeyValuePair<Card, bool>(card, card.open));
                }
                snapshot.piles.Add(pile);
            }
            return snapshot;
        }

        void Apply(Snapshot snapshot)
        {
            for (int i = 0; i < stacks.Count && i < snapshot.piles.Count; i++)
            {
                stacks[i].Clear();
                foreach (KeyValuePair<Card, bool> entry in snapshot.piles[i])
                {
                    entry.Key.open = entry.Value;
                    stacks[i].AddCard(entry.Key);
                }
            }
            score = snapshot.score;
            combo = snapshot.combo;
            isLoss = snapshot.isLoss;
            queuedMoves.Clear();
        }

        /// <summary>
        /// Takes back the last move or deal, with the cards it turned up. The move counter is left
        /// alone.
        /// </summary>
        public bool Undo()
        {
            if (undoStates.Count == 0)
            {
                return false;
            }
            Snapshot current = TakeSnapshot();
            Snapshot previous = undoStates[undoStates.Count - 1];
            undoStates.RemoveAt(undoStates.Count - 1);
            Move move = history[history.Count - 1];
            history.RemoveAt(history.Count - 1);
            redoStates.Add(new KeyValuePair<Move, Snapshot>(move, current));
            Apply(previous);
            return true;
        }

        /// <summary>
        /// Makes the last undone move again; any new move clears what could be redone.
        /// </summary>
        public bool Redo()
        {
            if (redoStates.Count == 0)
            {
                return false;
            }
            KeyValuePair<Move, Snapshot> next = redoStates[redoStates.Count - 1];
            redoStates.RemoveAt(redoStates.Count - 1);
            undoStates.Add(TakeSnapshot());
            history.Add(next.Key);
            Apply(next.Value);
            return true;
        }

        public bool HasQueuedMoves()
        {
            return queuedMoves.Count > 0;
        }

        /// <summary>
        /// Hands the next queued move to the board: true (once per move) when the layout has changed
        /// and the sprites need new targets.
        /// </summary>
        public bool RequiresGraphicsUpdate()
        {
            if (queuedMoves.Count == 0)
            {
                return false;
            }
            queuedMoves.Dequeue();
            return true;
        }

        /// <summary>
        /// A top card of the waste or a tableau that can go to a foundation without hurting the game:
        /// Aces and Twos, or a card whose two lower neighbours of the other colour are already on
        /// foundations.
        /// </summary>
        Move FindSafeFoundationMove()
        {
            List<Foundation> foundations = FindStacks<Foundation>();
            foreach (SolStack stack in stacks)
            {
                if (!(stack is Waste || stack is Tableau) || !CanMove(stack, stack.Count - 1))
                {
                    continue;
                }
                Card card = stack.TopCard();
                Stack cards = stack.CardsAt(stack.Count - 1);
                foreach (Foundation foundation in foundations)
                {
                    if (CanBuild(foundation, cards, stack) && IsSafeToFoundation(card, foundations))
                    {
                        return new Move { fromStack = stack, cardIndex = stack.Count - 1, toStack = foundation, moveType = Move.MoveType.Move };
                    }
                }
            }
            return null;
        }

        static bool IsSafeToFoundation(Card card, List<Foundation> foundations)
        {
            if (card.rank <= Rank.Two)
            {
                return true;
            }
            int lowerOtherColour = 0;
            foreach (Foundation foundation in foundations)
            {
                Card top = foundation.TopCard();
                if (top.suit != Suit.Unknown && top.GetColor() != card.GetColor() && (int)top.rank >= (int)card.rank - 1)
                {
                    lowerOtherColour++;
                }
            }
            return lowerOtherColour >= 2;
        }

        public bool CanAutoPlay()
        {
            return !IsWon() && FindSafeFoundationMove() != null;
        }

        /// <summary>
        /// Makes one safe move to a foundation.
        /// </summary>
        public bool AutoPlay()
        {
            Move move = FindSafeFoundationMove();
            if (move == null)
            {
                return false;
            }
            MoveAndBuild(move.fromStack, move.cardIndex, move.toStack);
            return true;
        }

        /// <summary>
        /// Once the talon and waste are empty and every tableau card is face up the deal is solved:
        /// each call sends the lowest card that fits to a foundation, so the game plays itself out.
        /// </summary>
        public void KlondikeAutoCompleteMove()
        {
            if (IsWon() || HasQueuedMoves())
            {
                return;
            }
            List<Foundation> foundations = FindStacks<Foundation>();
            Move best = null;
            foreach (SolStack stack in stacks)
            {
                if ((stack is Talon || stack is Waste) && stack.Count > 0)
                {
                    return;
                }
                if (stack is Tableau && stack.CountCloseCards() > 0)
                {
                    return;
                }
            }
            foreach (Tableau tableau in FindStacks<Tableau>())
            {
                if (tableau.Count == 0)
                {
                    continue;
                }
                Stack cards = tableau.CardsAt(tableau.Count - 1);
                foreach (Foundation foundation in foundations)
                {
                    if (CanBuild(foundation, cards, tableau) && (best == null || tableau.TopCard().rank < best.fromStack.TopCard().rank))
                    {
                        best = new Move { fromStack = tableau, cardIndex = tableau.Count - 1, toStack = foundation, moveType = Move.MoveType.Move };
                    }
                }
            }
            if (best != null)
            {
                MoveAndBuild(best.fromStack, best.cardIndex, best.toStack);
            }
        }

        /// <summary>
        /// Undo and redo count as moves in some games.
        /// </summary>
        public void IncrementMoveCount()
        {
            Moves++;
        }

        /// <summary>
        /// Advances the game clock to now (seconds) and returns the seconds played. The clock stands
        /// still while paused and once the game is over.
        /// </summary>
        public float UpdateTime(float now)
        {
            if (lastTimeStamp >= 0 && !timePaused && !isLoss && !IsWon())
            {
                ElapsedTime += now - lastTimeStamp;
            }
            lastTimeStamp = now;
            return ElapsedTime;
        }

        /// <summary>
        /// A second tap on a selected card: the game class plays it (OnAutoPlayToFoundation).
        /// </summary>
        public void OnClickCard(SolStack stack)
        {
            if (OnAutoPlayToFoundation != null)
            {
                OnAutoPlayToFoundation(stack);
            }
        }

        /// <summary>
        /// Hook for a card being selected.
        /// </summary>
        public void OnSelectCard()
        {
        }

        public virtual void setClickVariables(float maxTime, bool canDoubleClick)
        {
        }

        public T FindStack<T>() where T : SolStack
        {
            foreach (SolStack stack in stacks)
            {
                if (stack is T)
                {
                    return (T)stack;
                }
            }
            return null;
        }

        public List<T> FindStacks<T>() where T : SolStack
        {
            List<T> found = new List<T>();
            foreach (SolStack stack in stacks)
            {
                if (stack is T)
                {
                    found.Add((T)stack);
                }
            }
            return found;
        }
    }
}
