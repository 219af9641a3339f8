/*
 * Keeps one board snapshot per solitaire game type in a static dictionary, so snapshots outlive
 * this component and scene reloads. Saving and loading use the SolitaireStateManager text format,
 * keyed by the static SolitaireComponent.solitaireName. Both do nothing when there is no game or
 * the game is AcesUp.
 */
using System.Collections.Generic;
using UnityEngine;

public class SolitaireStateCache : MonoBehaviour
{
    public static Dictionary<SolitaireGame, string> cache = new Dictionary<SolitaireGame, string>();

    public SolitaireStateManager stateManager;

    public void SaveGameStateToCache()
    {
        if(stateManager.solitairegame == null)
        {
            return;
        }

        if(SolitaireComponent.solitaireName == SolitaireGame.AcesUp)
        {
            return;
        }

        string gameState = stateManager.SaveBoardStateToText();

        cache[SolitaireComponent.solitaireName] = gameState;
    }

    public void LoadGameStateFromCache()
    {
        if (stateManager.solitairegame == null)
        {
            return;
        }

        if (SolitaireComponent.solitaireName == SolitaireGame.AcesUp)
        {
            return;
        }

        // With no entry for this game, the board is left as it is.
        if (cache.ContainsKey(SolitaireComponent.solitaireName))
        {
            stateManager.LoadBoardStateFromText(
                cache[SolitaireComponent.solitaireName]);
        }
    }

    public void ClearGameStateFromCache(SolitaireGame gameType)
    {
        if (cache.ContainsKey(gameType))
        {
            cache.Remove(gameType);
        }
    }
}
