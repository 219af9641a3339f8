/*
 * Each time this panel is enabled it starts a player-versus-player game and locks Panel_Prompts;
 * it hides itself when ChessGameSaveManager reports a loaded saved game, a subscription held from
 * Awake to OnDestroy.
 */
using UnityEngine;
using Chess.Game;
using Chess.Save;

namespace Chess.UI
{
    public class Panel_GameModeSelection : MonoBehaviour
    {
        private void OnEnable()
        {
            GameManager.Instance.StartPlayerVsPlayerGame();
            Panel_Prompts.Instance?.LockPrompts();
        }

        private void Awake()
        {
            ChessGameSaveManager.Instance.onSavedGameLoaded += OnSavedGameLoaded;
        }

        private void OnDestroy()
        {
            ChessGameSaveManager.Instance.onSavedGameLoaded -= OnSavedGameLoaded;
        }

        private void OnSavedGameLoaded()
        {
            gameObject.SetActive(false);
        }
    }
}
