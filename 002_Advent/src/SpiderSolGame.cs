using System.Collections.Generic;
using UnityEngine;
using SolitaireEngine;

/// <summary>
/// Tap-to-move for the many-suit game: repeated taps on the same card move it through each legal
/// tableau in turn, and any move or talon deal forces the target list to be rebuilt.
/// </summary>
public class SpiderSolGame : SolGame_spider
{
    // Keep track of the last card clicked so the player can "repeat tap" it to put it on all possible cards, based on where it would go based on a tap
    private Card spiderLastCardClicked;
    private int spiderTapMoveIndex;
    /// <summary>
    /// Targets for the current card in tap order: non-empty tableaus first, then at most one empty
    /// tableau, then possibly the card's own stack.
    /// </summary>
    private List<SolStack> spiderStacks = new List<SolStack>();
    // Refresh is used to indicate we need to recalculate
    private bool refreshSpiderStacks = true;

    public SpiderSolGame() : base()
    {   
        // Replace auto play functionality with a "repeat tap" that cycles the tapped card through every stack it can be placed on.
        OnAutoPlayToFoundation += AutoPlayCard;
        // A talon deal changes every tableau top, so the cached targets must be rebuilt on the
        // next tap.
        OnTalonDeal += RefreshSpiderTapToMoveList;
    }

    // Used to reset the last card clicked
    public void ResetSpiderLastCardClicked(SolStack from, int cardIndex, SolStack to)
    {
        // The parameters are ignored; any move just marks the target list stale.
        RefreshSpiderTapToMoveList();
    }

    public void RefreshSpiderTapToMoveList()
    {
        refreshSpiderStacks = true;
    }

    // Auto play card implementation that uses a "tap" repeatedly to cycle through potential cards it should be placed on.
    public void AutoPlayCard(SolStack stack)
    {
        // Stays -1 when the selected card is not in this stack, and then the tap does nothing.
        int cardIndex = -1;
        // Cards not on stack are in selected card stack, so we need to parse the card gameobjects to determine which is which
        for (int i = 0; i < stack.Count; i++)
        {
            // Compared as objects because the engine card's gameObject is untyped.
            if (stack[i].gameObject == (object)CardComponent.SelectedInstance)
            {
                cardIndex = i;
                break;
            }
        }

        if (cardIndex >= 0)
        {
            // If we are refreshing or the last card clicked is not the same as the one that is found
            // NOTE: there is an edge case for droping selectedCards onto tableaus that bypasses a MoveCard, but MoveCardDelayed, which leaves some state in an undesirable way. So we check if the card we found is the same to make sure this context is the same
            if (refreshSpiderStacks || spiderLastCardClicked != stack[cardIndex])
            {
                // Find tableaus only, then find all cards we would be able to build using the current card
                List<Tableau> tableaus = FindStacks<Tableau>();

                // Currently this is only looking if the first card has any valid moves to stacks
                List<Move> possibleMoves = new List<Move>();
                // Get the first card from the index
                Stack cardsFromIndex = stack.CardsAt(cardIndex);

                // NOTE: Only do a search for Tableau to Tableau moves
                foreach (Tableau tableau in tableaus)
                {
                    if(CanBuild(tableau, cardsFromIndex, stack))
                    {
                        possibleMoves.Add(new Move()
                        {
                            fromStack = stack,
                            cardIndex = cardIndex,
                            toStack = tableau,
                            moveType = Move.MoveType.Move
                        });

                    }
                }

                // Let's go ahead and draw lines for showing for debugging purposes where our moves our going.
                // NOTE: Black, debugging where it is coming from, Red for destination.
                foreach (Move move in possibleMoves)
                {
                    var from = ((GameObject)move.fromStack[move.cardIndex].gameObject).transform;
                    // An empty tableau has no top card, so the line ends at the stack's own object
                    // instead.
                    var destination = move.toStack.Count > 0 ? ((GameObject)move.toStack.TopCard().gameObject).transform : ((GameObject)move.toStack.gameObject).transform;
                    Debug.DrawLine(from.position, Vector3.Lerp(from.position, destination.position, 0.9f), Color.black, 2);
                    Debug.DrawLine(Vector3.Lerp(from.position, destination.position, 0.9f), destination.position, Color.red, 2);
                }

                // Clear all categories from old scan
                spiderStacks.Clear();
                // Lastly ensure we only add unique categories in priority sorted order by swapping all empty stacks to the end
                foreach (Move move in possibleMoves)
                {
                    spiderStacks.Add(move.toStack);
                }

                // remove empty stacks and keep the first one on the end of the list if we didn't find another one
                List<SolStack> emptyStacks = new List<SolStack>();
                // The index only advances when nothing is removed, because RemoveAt shifts the
                // next item into slot i.
                for (int i = 0; i < spiderStacks.Count;)
                {
                    if (spiderStacks[i].Count == 0)
                    {
                        emptyStacks.Add(spiderStacks[i]);
                        spiderStacks.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }

                // Only one empty tableau is offered, since moving to any empty column gives the
                // same result.
                if (emptyStacks.Count > 0)
                {
                    // Place first empty stack at the end
                    spiderStacks.Add(emptyStacks[0]);
                }

                // If we still have more than one spider stack then we should add the stack that this card came from to the end
                if (spiderStacks.Count > 0 && cardIndex > 0)
                {
                    // The own stack is added only when the card above it is exactly one rank
                    // higher, so tapping round can put the card back where it was; for example a 6
                    // under a 7 gives 7 - 6 = 1.
                    if ((int)stack[cardIndex - 1].rank - (int)stack[cardIndex].rank == 1)
                        spiderStacks.Add(stack);
                }

                // Done with refresh
                refreshSpiderStacks = false;
            }

            // If our lastClicked is the same as our card clicked, we will proceed to repeat next index move
            // Otherwise we reset.
            if (spiderStacks.Count > 0)
            {
                // A different card, or a saved index past the rebuilt list, starts at the first
                // target; the same card continues from the saved index.
                if (spiderLastCardClicked != stack[cardIndex] || spiderTapMoveIndex >= spiderStacks.Count)
                {
                    spiderTapMoveIndex = 0;
                }

                // Creates a new move with current index, then moves the card and builds it, then adjusts to next index when clicking
                // Move it and build it
                Move move = new Move()
                {
                    fromStack = stack,
                    cardIndex = cardIndex,
                    toStack = spiderStacks[spiderTapMoveIndex],
                    moveType = Move.MoveType.Move
                };

                // Set this as the last card clicked
                spiderLastCardClicked = stack[cardIndex];
                // Building here is expected to fire the move handler, which marks the list stale;
                // the same-card check above keeps the cycle running even when the list is rebuilt.
                MoveAndBuild(stack, cardIndex, move.toStack);

                // Increment our tap move index or reset it back to zero
                spiderTapMoveIndex = ++spiderTapMoveIndex % spiderStacks.Count;
            }
        }
    }
}
