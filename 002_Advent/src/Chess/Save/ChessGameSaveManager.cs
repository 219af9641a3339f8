/*
 * Stores an in-progress game as JSON under one PlayerPrefs key and restores it on startup. Saving
 * happens on pause, quit and destroy, but only while a board is set up and the game is still being
 * played. Loading parses the JSON, rebuilds moves from their packed values and passes everything
 * to GameManager.LoadSavedGame. Any failure deletes the save so a bad entry is not tried again. A
 * successful load raises onSavedGameLoaded and stops the game manager from starting a fresh game
 * automatically.
 */
using UnityEngine;
using System.Linq;
using Chess.Core;
using Chess.Game;

namespace Chess.Save {
    /// <summary>
    /// Execution order -101 runs this component's Awake and Start ahead of scripts with a later
    /// order, so the auto-start flag is cleared before their Start methods run.
    /// </summary>
    [DefaultExecutionOrder (-101)]
    public class ChessGameSaveManager : MonoBehaviour
    {
        public delegate void SavedGameLoadedHandler ();

        public event SavedGameLoadedHandler onSavedGameLoaded;

        public static ChessGameSaveManager Instance { get; private set; }

        [Header ("Settings")]
        [SerializeField] bool loadOnStart = true;

        const string SaveKey = "Chess.Game.Save";

        void Awake () {
            Instance = this;
        }

        void Start () {
            if (loadOnStart && TryLoadSavedGame()) {
                // The flag is cleared only when a game was actually restored; otherwise the normal
                // start goes ahead.
                GameManager.Instance.startGameAutomatically = false;
            }
        }

        void OnApplicationPause (bool pauseStatus) {
            if (pauseStatus) {
                // Saving on pause covers the app going to the background, where a quit callback
                // may not follow.
                SaveCurrentGame ();
            }
        }

        void OnApplicationQuit () {
            SaveCurrentGame();
        }

        void OnDestroy () {
            // OnDestroy also saves, so unloading the scene keeps the game. Quitting can save
            // twice, which just rewrites the same key.
            SaveCurrentGame();
        }

        public void SaveCurrentGame () {
            GameManager gameManager = GameManager.Instance;
            // A null Square array means no board is set up yet. Finished games are never written,
            // so a stored entry always comes from a game in progress.
            if (gameManager.board.Square == null || GameResult.GetGameState (gameManager.board) != GameResult.Result.Playing) {
                return;
            }
            // Moves are stored as their packed Value and rebuilt by ConvertMoves. The full list
            // from the start FEN lets the position be replayed.
            ChessGameSaveData save = new ChessGameSaveData {
                startFen = gameManager.GameStartFen,
                moveValues = gameManager.board.AllGameMoves.Select (move => move.Value).ToArray (),
                whitePlayerType = gameManager.whitePlayerType,
                blackPlayerType = gameManager.blackPlayerType,
                aiDifficulty = gameManager.aiSettings.difficulty,
                whiteIsBottom = gameManager.boardUI.whiteIsBottom
            };
            PlayerPrefs.SetString (SaveKey, JsonUtility.ToJson (save));
            PlayerPrefs.Save ();
        }

        public void ClearSavedGame () {
            PlayerPrefs.DeleteKey (SaveKey);
            PlayerPrefs.Save ();
        }

        public bool TryLoadSavedGame () {
            if (!PlayerPrefs.HasKey (SaveKey)) {
                return false;
            }
            try
            {
                ChessGameSaveData save = JsonUtility.FromJson<ChessGameSaveData>(PlayerPrefs.GetString (SaveKey));
                // JsonUtility data that gives null or a blank startFen can't be used, so the entry
                // is deleted.
                if (save == null || string.IsNullOrWhiteSpace (save.startFen)) {
                    ClearSavedGame ();
                    return false;
                }
                Move[] moves = ConvertMoves (save.moveValues);
                bool loadedGame = GameManager.Instance.LoadSavedGame (
                    save.startFen,
                    moves,
                    save.whitePlayerType,
                    save.blackPlayerType,
                    save.aiDifficulty,
                    save.whiteIsBottom
                );
                if (!loadedGame) {
                    ClearSavedGame ();
                } else {
                    onSavedGameLoaded?.Invoke ();
                }
                return loadedGame;
            }
            catch
            {
                // Any exception while parsing or loading is swallowed and the save is deleted, so
                // a corrupt entry fails once instead of on every launch.
                ClearSavedGame ();
                return false;
            }
        }

        Move[] ConvertMoves (int[] moveValues) {
            if (moveValues == null) {
                // A missing array is treated as a game with no moves yet.
                return new Move[0];
            }
            Move[] moves = new Move[moveValues.Length];
            for (int i = 0; i < moveValues.Length; i++) {
                // The values were written from ushort move values, so the cast back keeps them
                // intact for data this class saved.
                moves[i] = new Move ((ushort)moveValues[i]);
            }
            return moves;
        }

    }
}
