/*
 * Links one card sprite to the solitaire engine and turns pointer and drag events into selections
 * and moves. The static SelectedInstance holds the card picked by a first tap. A later tap on
 * another card moves the picked card's run to that card's stack. Tapping the picked card again
 * soon after passes it to the engine's click handler. After a drag, the run moves to the nearest
 * card of another stack under the same parent. Every entry point does nothing while the game is
 * won or moves are queued.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardComponent : MonoBehaviour
{
    /// <summary>
    /// Length of the position history, so PreviousPosition lags two AddPosition calls behind.
    /// </summary>
    private static int delayFollow = 2;

    public SolitaireEngine.SolGame game;
    public SolitaireEngine.SolStack stack;
    public SolitaireEngine.Card card;
    float lastTapTime;
    public int cardIndex;
    List<Vector3> previousPositions;
    /// <summary>
    /// Shared by all cards, so at most one card is selected at a time.
    /// </summary>
    public static GameObject SelectedInstance;

    SolitaireComponent sol;
    public void Init(SolitaireEngine.SolGame g, SolitaireEngine.SolStack s, SolitaireEngine.Card c, int index)
    {
        name = c.GetNotation();
        game = g;
        stack = s;
        card = c;
        cardIndex = index;
        previousPositions = new List<Vector3>();
    }
    public void AddPosition(Vector3 pos)
    {
        // Only the newest delayFollow entries are kept: after adding A, B and C the list is [B,
        // C].
        previousPositions.Add(pos);
        while (previousPositions.Count > delayFollow)
        {
            previousPositions.RemoveAt(0);
        }
    }
    public Vector3 PreviousPosition()
    {
        // Once the history is full, returns the oldest kept position; until then, returns the
        // card's current position.
        if (previousPositions.Count >= delayFollow)
        {
            return previousPositions[0];
        }
        return GetComponent<SpriteRenderer>().transform.position;
    }

    void Start()
    {
        // The collider is added at runtime so the card can receive pointer hits; sol is looked up
        // here, so moves and deals need Start to have run.
        gameObject.AddComponent<BoxCollider2D>();
        gameObject.layer = 1;
        sol = GetComponentInParent<SolitaireComponent>();
    }
    // Update is called once per frame
    void Update()
    {

    }


    public void OnPointerDown()
    {
        if (game.IsWon() || game.HasQueuedMoves())
            return;
        // With a card already selected, any tap takes the selection path so it can finish or
        // cancel the move; otherwise only a movable card is selected and any other card counts as
        // a plain tap.
        if (SelectedInstance != null || game.CanMove(stack, cardIndex))
        {
            OnSelectCard();
        }
        else
        {
            OnTapCard();
        }
    }
    public void OnPointerUp()
    {
        if (!game.enablePointerUpCardSelection)
            return;
        if (game.IsWon() || game.HasQueuedMoves())
            return;
        // Only the card that is already selected reacts, which sends it into the same-card branch
        // of OnSelectCard.
        if (gameObject.Equals(SelectedInstance))
        {
            OnSelectCard();
        }
    }
    public bool OnBeginDrag()
    {
        // Starting a drag clears any tap selection; the return value says whether this card may be
        // dragged.
        SelectedInstance = null;
        if (game.IsWon() || game.HasQueuedMoves())
            return false;
        return game.CanMove(stack, cardIndex);
    }
    public void OnEndDrag()
    {
        SelectedInstance = null;
        SolitaireEngine.SolStack dstStack = null;
        if (game.HasQueuedMoves())
            return;
        float minDist = 0;
        Vector3 pos = gameObject.transform.position;

        // Scans sibling cards for the nearest one in a different stack, skipping entries with
        // cardIndex -1 and this card itself.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            GameObject card = transform.parent.GetChild(i).gameObject;
            CardComponent cardcomponent = card.GetComponent<CardComponent>();

            if (cardcomponent == null)
                continue;
            if (cardcomponent.cardIndex == -1)
                continue;
            if (stack.Equals(cardcomponent.stack))
                continue;
            if (cardcomponent.card.Equals(this.card))
                continue;


            Vector3 pos2 = card.transform.position;
            float dist = Vector3.Distance(pos, pos2);
            // Only cards closer than one orthoScale count: with orthoScale 1, siblings at 0.8 and
            // 0.5 both qualify and the one at 0.5 wins.
            if (dist >= 1 * SolitaireComponent.orthoScale)
                continue;
            // The dstStack null test lets the first candidate in even though minDist starts at 0.
            if (!(dist < minDist || dstStack == null))
                continue;
            minDist = dist;
            dstStack = cardcomponent.stack;
        }
        // With no candidate in range, no move is requested.
        if (dstStack == null)
            return;
        sol.MoveAndBuild(stack, cardIndex, dstStack);
    }
    void OnTapCard()
    {
        if (game.IsWon() || game.HasQueuedMoves())
            return;
        // Only taps on the talon stack do anything here, and they trigger a reshuffle and deal.
        if (stack.GetType() == typeof(SolitaireEngine.Talon))
        {
            sol.ReshuffleAndDeal();
        }
    }
    void OnSelectCard()
    {
        float elapseTime = Time.time;
        float lateTime = lastTapTime;
        // lastTapTime is updated before the early return, so a blocked tap still counts as the
        // previous tap.
        lastTapTime = elapseTime;
        if (game.IsWon() || game.HasQueuedMoves())
            return;

        if (gameObject.Equals(SelectedInstance))
        {
            // Tapping the selected card again after more than 4 seconds only drops the selection;
            // within 4 seconds the engine treats it as a click on its stack, sprites refresh and
            // auto-play runs.
            if (elapseTime - lateTime > 4)
            {
                SelectedInstance = null;
                return;
            }
            SolitaireEngine.SolStack srcStack = SelectedInstance.GetComponent<CardComponent>().stack;
            game.OnClickCard(srcStack);
            sol.UpdateSprites(false);
            sol.TriggerAutoPlay();
            SelectedInstance = null;
            return;
        }

        if (SelectedInstance != null && gameObject != null)
        {
            CardComponent c1 = SelectedInstance.GetComponent<CardComponent>();
            // The selected card's move is checked again at this point, and the selection is
            // cleared whether or not the move happens.
            if (game.CanMove(c1.stack, c1.cardIndex))
            {
                CardComponent c2 = gameObject.GetComponent<CardComponent>();
                sol.MoveAndBuild(c1.stack, c1.cardIndex, c2.stack);
            }
            SelectedInstance = null;
            return;
        }

        if (game.CanMove(stack, cardIndex))
        {
            // With nothing selected yet, a movable card becomes the selection and the engine is
            // told that a card was selected.
            SelectedInstance = gameObject;
            game.OnSelectCard();
            return;
        }
        SelectedInstance = null;

    }
}
