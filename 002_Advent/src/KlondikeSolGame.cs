/*
 * Klondike game that wires in a KlondikeSolver and answers the auto-play-to-foundation event. It
 * moves the selected card along a solver-found move, gated by a double-click time window that
 * setClickVariables can tune or switch off.
 */
using UnityEngine;
using SolitaireEngine;

public class KlondikeSolGame : SolGame
{
    float lastTimeClicked = 0f, maxTimeBetweenClick = 0.5f;
    bool doubleClickOn = true;

    public KlondikeSolGame() : base()
    {
        solver = new KlondikeSolver(this);
        OnAutoPlayToFoundation += AutoPlayCard;
    }

    private void AutoPlayCard(SolStack stack)
    {
        // Acts only when a card is selected and either this click comes within maxTimeBetweenClick
        // seconds of the last one or double-click is off. lastTimeClicked is updated at the end
        // either way.
        if (CardComponent.SelectedInstance != null && (Time.time - lastTimeClicked < maxTimeBetweenClick || !doubleClickOn))
        {
            var moves = solver.FindMoves();

            int cardIndex = -1;

            for (int i = 0; i < stack.Count; i++)
            {
                if (stack[i].gameObject == (object)CardComponent.SelectedInstance)
                {
                    cardIndex = i;
                    break;
                }
            }

            if (cardIndex >= 0)
            {
                var clickedCard = stack[cardIndex];
                Move matchingMove = null;

                // Keeps the last move that starts from the clicked card, but stops at the first
                // one whose target is a Foundation, so a foundation move always wins over the
                // others.
                foreach (Move move in moves)
                {
                    if (clickedCard == move.fromStack[move.cardIndex])
                    {
                        matchingMove = move;
                        if (move.toStack is Foundation)
                        {
                            break;
                        }
                    }
                }

                if (matchingMove != null)
                {
                    MoveAndBuild(stack, cardIndex, matchingMove.toStack);
                }
            }
        }

        lastTimeClicked = Time.time;
    }

    public override void setClickVariables(float maxTime, bool canDoubleClick)
    {
        maxTimeBetweenClick = maxTime;
        doubleClickOn = canDoubleClick;
    }
}
