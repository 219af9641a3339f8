/*
 * Lists the legal moves of the current board. FindMoves sorts game.stacks by subclass into an
 * IntermediateSolverStacks, then checks every tableau card that game.CanMove allows against the
 * other stacks with game.CanBuild through CanBuildAt. SolverStepAfter handlers then get the
 * grouped stacks and can add game-specific moves to the protected list. A talon deal allowed by
 * game.CanDeal is appended after them, so deals come last.
 */
using System;
using System.Collections.Generic;

namespace SolitaireEngine
{
    /// <summary>
    /// Lists the legal moves of the current board, for hints and for "no move left" checks.
    /// The base finds tableau moves; game solvers add their own in SolverStepAfter. A deal that the
    /// rules allow is always listed last (even while a tutorial locks the talon).
    /// </summary>
    public class Solver
    {
        protected SolGame game;
        protected List<Move> moves = new List<Move>();

        public event Action<IntermediateSolverStacks> SolverStepAfter;

        public Solver(SolGame g)
        {
            game = g;
        }

        public List<Move> FindMoves()
        {
            // A fresh list on each call, so a list returned earlier is not changed by later
            // searches.
            moves = new List<Move>();

            IntermediateSolverStacks groups = new IntermediateSolverStacks();
            foreach (SolStack stack in game.stacks)
            {
                if (stack is Foundation)
                {
                    groups.foundations.Add((Foundation)stack);
                }
                else if (stack is Tableau)
                {
                    groups.tableaus.Add((Tableau)stack);
                    // tableaus2 is a second list holding the same tableaus in the same order,
                    // passed to SolverStepAfter handlers with the groups.
                    groups.tableaus2.Add((Tableau)stack);
                }
                else if (stack is Waste)
                {
                    groups.wastes.Add((Waste)stack);
                }
                else if (stack is Talon)
                {
                    groups.talons.Add((Talon)stack);
                }
            }

            foreach (Tableau tableau in groups.tableaus)
            {
                for (int i = 0; i < tableau.Count; i++)
                {
                    if (!game.CanMove(tableau, i))
                    {
                        continue;
                    }
                    // Only the first accepting tableau is listed, so a run that fits on two
                    // tableaus gives one move, not two.
                    Tableau toTableau = CanBuildAt<Tableau>(tableau, i, groups.tableaus);
                    if (toTableau != null)
                    {
                        AddMoveToList(tableau, i, toTableau);
                    }
                    // Only a top card is offered to a foundation, so a run is never sent there
                    // even if its base card fits.
                    if (i == tableau.Count - 1)
                    {
                        Foundation toFoundation = CanBuildAt<Foundation>(tableau, i, groups.foundations);
                        if (toFoundation != null)
                        {
                            AddMoveToList(tableau, i, toFoundation);
                        }
                    }
                }
            }

            if (SolverStepAfter != null)
            {
                SolverStepAfter(groups);
            }

            foreach (Talon talon in groups.talons)
            {
                if (game.CanDeal(talon))
                {
                    // With a waste the deal goes there; without one, CanDeal only passes when
                    // tableaus exist, so the first tableau stands for the deal that puts a card on
                    // each.
                    SolStack target = groups.wastes.Count > 0 ? (SolStack)groups.wastes[0] : (groups.tableaus.Count > 0 ? groups.tableaus[0] : null);
                    moves.Add(new Move { fromStack = talon, cardIndex = talon.Count - 1, toStack = target, moveType = Move.MoveType.Deal });
                }
            }
            return moves;
        }

        /// <summary>
        /// The first target other than from that accepts the cards from cardIndex up, or null.
        /// </summary>
        protected T CanBuildAt<T>(SolStack from, int cardIndex, List<T> targets) where T : SolStack
        {
            Stack cards = from.CardsAt(cardIndex);
            foreach (T target in targets)
            {
                if (target != from && game.CanBuild(target, cards, from))
                {
                    return target;
                }
            }
            return null;
        }

        protected void AddMoveToList(SolStack from, int cardIndex, SolStack to)
        {
            moves.Add(new Move { fromStack = from, cardIndex = cardIndex, toStack = to, moveType = Move.MoveType.Move });
        }
    }
}
