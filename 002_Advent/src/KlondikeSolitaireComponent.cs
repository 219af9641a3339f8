/*
 * Klondike front end over the shared SolitaireComponent. Awake picks the one- or three-card game
 * file from a saved preference, and once the base component starts, InitializeComponent hooks
 * events for hint reset, timer control, move counting, auto-complete, undo/redo and winning. A win
 * stores the best move count and best time in PlayerPrefs, shows them in the win texts and logs
 * the deal mode to analytics. The preference index is shared through a static field that the suit
 * select modal also reads and writes.
 */
using Advent.Core;
using System;
using Advent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using SolitaireEngine;


public class KlondikeSolitaireComponent : SolitaireComponent
{
    public static int SelectedKlondikeCardIndex = 0;
    public const string PREFERRED_KLONDIKE_CARD_KEY = "PreferredKlondikeCard";
    public string Klondike1CardGameFile;
    public string Klondike3CardGameFile;
    public TMP_Text gameWinTimeText, gameWinScoreText;

    public void Awake()
    {
        SelectedKlondikeCardIndex = PlayerPrefs.GetInt(PREFERRED_KLONDIKE_CARD_KEY, 0);
        // Only index 1 selects the three-card file; 0 and any other stored value fall back to one
        // card.
        if (SelectedKlondikeCardIndex == 1)
        {
            gameFile = Klondike3CardGameFile;
        }
        else
        {
            gameFile = Klondike1CardGameFile;
        }

        // Wiring is deferred to the start event because InitializeComponent subscribes to events
        // on game.
        OnSolitaireComponentStart += InitializeComponent;
    }

    protected override SolitaireEngine.SolGame InstantiateGameClass(string file, GameInfo gameInfo)
    {
        // Both parameters are ignored; the game class is always KlondikeSolGame.
        return new KlondikeSolGame();
    }

    protected override bool cardRelativeHorizontalSpacing { get; } = true;
    protected override bool cardRelativeVerticalSpacing { get; } = true;

    public void InitializeComponent()
    {
        game.OnMoveAndBuild += ResetHintIndex;
        game.OnTalonDeal += ResetHintIndex;

        OnNewGame += () =>
        {
            forfeitDetectedThisGame = false;

            UnpauseTimer();
        };

        OnGameForfeit += () =>
        {
            PauseTimer();
            NewGame();
        };

        OnUpdateGameStats += DisplayMoveCount;

        OnCardSpriteAnimationCompleted += AutoCompleteMove;

        OnUndo += onUndo;
        OnRedo += onRedo;

        OnGameWin += HighScoreManagement;
        OnGameWin += LogWinAnalytics;
    }

    void LogWinAnalytics()
    {
        Advent.Analytics.Analytics.instance.OnGameComplete("Klondike Solitaire", true, new Dictionary<string, object> { { "game_mode", GetCurrentSuitModeString() } });
    }

    string GetCurrentSuitModeString()
    {
        // Re-reads the preference so the reported mode matches what is saved, refreshing the
        // static field as well.
        SelectedKlondikeCardIndex = PlayerPrefs.GetInt(PREFERRED_KLONDIKE_CARD_KEY, 0);
        if (SelectedKlondikeCardIndex == 1)
        {
            return "Three Deal";
        }
        return "Single Deal";
    }

    private void HighScoreManagement()
    {
        // The int.MaxValue default makes the first win always the best. The move count is shown
        // four digits wide, e.g. 87 gives 0087.
        int prefKeyMoves = PlayerPrefs.GetInt("Klondike_BestMoveCount", int.MaxValue);

        if(game.Moves < prefKeyMoves)
        {
            PlayerPrefs.SetInt("Klondike_BestMoveCount", game.Moves);
            prefKeyMoves = game.Moves;
        }

        gameWinScoreText.text = "Score: " + game.Moves.ToString("0000") + "\nHigh Score: " + (prefKeyMoves).ToString("0000");


        float prefkeyTime = PlayerPrefs.GetFloat("Klondike_BestTime", float.MaxValue);
        if (game.Time < prefkeyTime)
        {
            PlayerPrefs.SetFloat("Klondike_BestTime", game.Time);
            prefkeyTime = game.Time;
        }

        // Splits seconds into minutes and seconds, e.g. 125.7 gives 02:05.
        int gameTimeMinutes = Mathf.FloorToInt(game.Time / 60);
        int gameTimeSeconds = Mathf.FloorToInt(game.Time % 60);

        int highscoreMinutes = Mathf.FloorToInt(prefkeyTime / 60);
        int highscoreSeconds = Mathf.FloorToInt(prefkeyTime % 60);

        gameWinTimeText.text = string.Format("Time: {0:00}:{1:00}\nBest Time: {2:00}:{3:00}", gameTimeMinutes, gameTimeSeconds, highscoreMinutes, highscoreSeconds);
    }

    void ResetHintIndex()
    {
        hintIndex = 0;
        setHintIndexAtZero = true;
    }

    /// <summary>
    /// Adapter with the three-argument signature used for OnMoveAndBuild; the arguments are unused.
    /// </summary>
    void ResetHintIndex(SolStack from, int cardIndex, SolStack to)
    {
        ResetHintIndex();
    }

    void CheckIfNoMovesAvailable()
    {
        //if not won and no moves, open endgame if not open, and show forfeit
        if (!game.IsWon() && !game.IsLoss() && game.solver.FindMoves().Count == 0)
        {
            // The lose popup, loss sound and timer pause happen once per game, because the flag is
            // cleared only by the OnNewGame handler. The forfeit button follows the current state
            // on every call.
            if (!forfeitDetectedThisGame)
            {
                gameResultPopup.SetActive(false);
                
                loseGamePopup.SetActive(true);
                StartCoroutine(showEndGameCanvasGroup(loseGamePopup.GetComponent<CanvasGroup>()));
                
                SoundEffectsComponent.PlayEffect(SoundEffect.Loss);
                forfeitDetectedThisGame = true;
                PauseTimer();
            }

            forfeitButton.SetActive(true);
        }
        else
        {
            forfeitButton.SetActive(false);
        }
    }


    private void DisplayMoveCount()
    {
        if (scoreText != null)
        {
            scoreText.text = string.Format("{0:00}", game.Moves);
        }
    }

    private void AutoCompleteMove()
    {
        game.KlondikeAutoCompleteMove();
    }

    private void onUndo()
    {
        // An undo is tallied and also adds to the move count, the same as a redo.
        undosUsed += 1;
        game.IncrementMoveCount();
    }
    
    private void onRedo()
    {
        game.IncrementMoveCount();
    }
}
