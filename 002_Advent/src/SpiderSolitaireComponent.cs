/*
 * Spider front end over SolitaireComponent. Awake maps the saved suit preference to a one-, two-
 * or four-suit game file, and after the base component starts, InitializeComponent hooks the undo,
 * redo, new game, forfeit, win and stats events. Undo, redo and new game refresh the game's
 * tap-to-move list, a forfeit only pauses the timer, and a win stores per-mode best time and move
 * count and logs analytics. The new-game button path offers either a restart or a forfeit prompt,
 * depending on completed foundations.
 */
using Advent.Core;
using Advent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using SolitaireEngine;

public class SpiderSolitaireComponent : SolitaireComponent
{
    public static int SelectedSpiderSuitIndex = 0;
    public const string PREFERRED_SPIDER_SUIT_KEY = "PreferredSpiderSuit";
    public string Spider1SuitGameFile;
    public string Spider2SuitGameFile;
    public string Spider4SuitGameFile;
    public TMP_Text gameWinTimeText, gameWinScoreText;

    void Awake()
    {
        SelectedSpiderSuitIndex = PlayerPrefs.GetInt(PREFERRED_SPIDER_SUIT_KEY, 0);

        // Index 1 is two suits and 2 is four; any other stored value falls back to one suit.
        switch (SelectedSpiderSuitIndex)
        {
            case 1:
                gameFile = Spider2SuitGameFile;
                break;
            case 2:
                gameFile = Spider4SuitGameFile;
                break;
            default:
                gameFile = Spider1SuitGameFile;
                break;
        }

        OnSolitaireComponentStart += InitializeComponent;
    }

    protected override SolitaireEngine.SolGame InstantiateGameClass(string file, GameInfo gameInfo)
    {
        return new SpiderSolGame();
    }

    protected override float cardVerticalSizeMultiplier { get; } = 1.015f;
    protected override float cardHorizontalSizeMultiplier { get; } = 1.015f;
    protected override float cardVerticalOffsetMultiplier { get; } = 0.8f;
    protected override bool fitToSafeArea { get; } = true;

    void InitializeComponent()
    {
        OnUndo += onUndo;
        OnRedo += onRedo;
        OnNewGame += ((SpiderSolGame)game).RefreshSpiderTapToMoveList;
        OnGameForfeit += () =>
        {
            PauseTimer();
        };
        OnNewGame += () =>
        {
            forfeitDetectedThisGame = false;

            UnpauseTimer();
        };

        OnGameWin += HighScoreManagement;

        OnGameWin += LogWinAnalytics;

        OnUpdateGameStats += DisplayMoveCount;

    }

    void LogWinAnalytics()
    {
        Advent.Analytics.Analytics.instance.OnGameComplete("Spider Solitaire", true, new Dictionary<string, object> { { "game_mode", GetCurrentSuitModeString() } });
    }

    string GetCurrentSuitModeString()
    {
        SelectedSpiderSuitIndex = PlayerPrefs.GetInt(PREFERRED_SPIDER_SUIT_KEY, 0);
        switch (SelectedSpiderSuitIndex)
        {
            case 1:
                return "Two Suit";
            case 2:
                return "Four Suit";
            default:
                return "One Suit";
        }
    }

    private void DisplayMoveCount()
    {
        if (scoreText != null)
        {
            scoreText.text = string.Format("{0:00}", game.Moves);
        }
    }
    /// <summary>
    /// An undo adds to the move count rather than reducing it, and the tap-to-move list is rebuilt
    /// for the restored layout.
    /// </summary>
    private void onUndo()
    {
        //Spidey tap-to-move helper code
        ((SpiderSolGame)game).RefreshSpiderTapToMoveList();
        game.IncrementMoveCount();
    }

    private void onRedo()
    {
        //Spidey tap-to-move helper code
        ((SpiderSolGame)game).RefreshSpiderTapToMoveList();
        game.IncrementMoveCount();
    }

    private void HighScoreManagement()
    {
        // The keys include the suit index, so each mode keeps its own bests, e.g. Spider1_BestTime
        // for two suits. The float.MaxValue defaults make the first win the best.
        string time_key = string.Format("Spider{0}_BestTime", SelectedSpiderSuitIndex);
        float prefkeyTime = PlayerPrefs.GetFloat(time_key, float.MaxValue);
        if (game.Time < prefkeyTime)
        {
            PlayerPrefs.SetFloat(time_key, game.Time);
            prefkeyTime = game.Time;
        }

        int gameTimeMinutes = Mathf.FloorToInt(game.Time / 60);
        int gameTimeSeconds = Mathf.FloorToInt(game.Time % 60);

        int highscoreMinutes = Mathf.FloorToInt(prefkeyTime / 60);
        int highscoreSeconds = Mathf.FloorToInt(prefkeyTime % 60);

        gameWinTimeText.text = string.Format("Time: {0:00}:{1:00}\nBest Time: {2:00}:{3:00}", gameTimeMinutes, gameTimeSeconds, highscoreMinutes, highscoreSeconds);

        string move_key = string.Format("Spider{0}_BestMoveCount", SelectedSpiderSuitIndex);
        // The best move count is stored as a float and printed with plain {0}, e.g. 87 moves shows
        // as 87.
        float prefKeyMoves = PlayerPrefs.GetFloat(move_key, float.MaxValue);

        if (game.Moves < prefKeyMoves)
        {
            PlayerPrefs.SetFloat(move_key, game.Moves);
            prefKeyMoves = game.Moves;
        }
        gameWinScoreText.text = string.Format("Score: {0}\nHigh Score: {1}", game.Moves, prefKeyMoves);
    }

    public void SpiderOpenNewGameOrForfeitModal()
    {
        if (loseGamePopup || gameResultPopup)
        {
            gameResultPopup.SetActive(false);
            loseGamePopup.SetActive(false);
        }
        // Both modals are hidden first so only the one chosen below is shown.
        restartModal.hideModal();
        forfeitModal.hideModal();

        // With no finished foundation a plain restart is offered. Once any foundation holds 13
        // open cards, leaving is treated as a forfeit.
        if (FoundationsCompleted() == 0)
        {
            restartModal.SetupModal(() =>
            {
                NewGame();
            }, () =>
            {
                //nothing happens if they dont want to restart (click x)
            });
            restartModal.showModal();
        }
        else
        {
            forfeitModal.SetupModal(() =>
            {
                ForfeitGame();
            }, () =>
            {
                //nothing happens if they dont want to forfeit (click x)
            });
            forfeitModal.showModal();
        }
    }

    public int FoundationsCompleted()
    {
        var foundations = game.FindStacks<Foundation>();

        int foundationsCompleted = 0;

        foreach (Foundation foundation in foundations)
        {
            // A foundation counts only at exactly 13 open cards.
            if (foundation.CountOpenCards == 13)
            {
                foundationsCompleted += 1;
            }
        }

        return foundationsCompleted;
    }

    public int SelectedSuitIndexToSuitCount()
    {
        // Maps 0, 1 and 2 to 1, 2 and 4 suits; other indexes give 1, matching Awake's fallback.
        switch (SelectedSpiderSuitIndex)
        {
            case 1:
                return 2;
            case 2:
                return 4;
            default:
                return 1;
        }
    }
}
