using System.Collections.Generic;
using System;
using UnityEngine;
using SolitaireEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// Peaks-style screen: a bonus card pulses while it is covered, stays lit once collected, and the
/// best score and time are saved on a win.
/// </summary>
public class TripeaksSolitaireComponent : SolitaireComponent
{

    public TMP_Text[] gameModalTimeTexts;
    public TMP_Text[] gameModalScoreTexts;

    // For tracking the bonus card that highlight which tableau they are in
    private int comboBonusCardIndex = -1;

    private GameObject bonusCardHighlightTarget;

    private SpriteRenderer[] bonusCardHighlightRenderers;
    
    public void Awake()
    {
        OnSolitaireComponentStart += OnStart;
    }

    protected override bool cardRelativeHorizontalSpacing {
        get { return true; }
    }

    protected override bool cardRelativeVerticalSpacing {
        get { return true; }
    }

    protected override SolGame InstantiateGameClass(string file, GameInfo gameInfo)
    {
        return new TripeaksSolGame();
    }

    private void OnStart()
    {
        OnLateUpdate += LateUpdateStep;
        OnUpdateGameStats += DisplayStats;
        OnGameLoss += LostGame;
        OnGameWin += HighScoreManagement;
    }
    
    private void LateUpdateStep()
    {
        // Only play the flash animation when there are bonus stacks available
        if (game.comboBonusCardLocations.Count > 0 && SolitaireComponent.bonusCardsStatus == BonusCards.ON)
        {
            // Either get the stack of next stack that requires the highlight for bonus card
            if (bonusCardColorPulseCompleted)
            {
                foreach (int location in game.comboBonusCardLocations)
                {
                    SolStack stack = game.stacks[location];
                    if(stack.Count > 0)
                        StartCoroutine(pulseColorOfTopCardInStack(stack, pulseTime, pulseColor, pulseColorEnd, 1));
                }
            }

            // Keep target highlighted after the first time still
            KeepCollectedBonusCardHighlighted();
        }
    }

    /// <summary>
    /// Only the first bonus location is followed. While it holds cards the top card index is
    /// remembered; once it is empty, that card is found again wherever it moved and kept at full
    /// pulse colour.
    /// </summary>
    private void KeepCollectedBonusCardHighlighted()
    {
        // Find the current bonus card location so we can figure out which card is in that stack to highlight
        SolStack solStack = game.stacks[game.comboBonusCardLocations[0]];

        // While cards are still on the bonus location, track its top card instead of highlighting
        if (solStack.Count > 0)
        {
            comboBonusCardIndex = solStack[solStack.Count - 1].GetIndex();

            // Reset highlight cache since logic of update is below
            bonusCardHighlightTarget = null;
            bonusCardHighlightRenderers = null;
            return;
        }
        
        if (comboBonusCardIndex < 0) return;

        // Just in case the game is on a new instance of board, we need to keep track
        // of a cached one, but if the target does not exist still look for it
        if (bonusCardHighlightTarget == null)
        {
            // Clear out sprite renderer cache since the gameobject is null
            bonusCardHighlightRenderers = null;

            // Find the card gameobject for the current bonus card index for highlighting 
            // the gameobject that is no longer attached to its original stack
            foreach (SolStack stack in game.stacks)
            {
                for (int i = 0; i < stack.Count; i++)
                {
                    Card card = stack[i];
                    if (card.GetIndex() == comboBonusCardIndex)
                    {
                        GameObject cardGameObject = (GameObject)card.gameObject;

                        // A card without a live object is skipped and the search goes on.
                        if (cardGameObject == null) continue;

                        bonusCardHighlightTarget = cardGameObject;
                        bonusCardHighlightRenderers = cardGameObject.GetComponentsInChildren<SpriteRenderer>();
                        break;
                    }
                }

                if (bonusCardHighlightTarget != null)
                    break;
            }
        }

        // If we still cannot find the card then return
        if (bonusCardHighlightRenderers == null) return;

        foreach (var sprite in bonusCardHighlightRenderers)
        {
            // Set the color to stay on 100% pulse only
            if(sprite != null)
                sprite.color = pulseColor;
        }
    }


    private void DisplayStats()
    {
        if (comboText != null)
        {
            comboText.text = game.combo.ToString("00");
        }

        if (scoreText != null)
        {
            scoreText.text = game.score.ToString("00");
        }
    }

    private void HighScoreManagement()
    {
        // A best score of 0 is read as none and shown as "----".
        var previousBestScore = PlayerPrefs.GetInt("Tripeaks_BestScore", 0);
        if (game.IsWon() && game.score > previousBestScore)
        {
            PlayerPrefs.SetInt("Tripeaks_BestScore", game.score);
            previousBestScore = game.score;
        }

        // Get the new high score and display it
        string bestScoreString = previousBestScore == 0 ? "----" : $"{previousBestScore}";

        foreach (TMP_Text text in gameModalScoreTexts)
        {
            text.text = $"Score: {game.score}\nHigh Score: {bestScoreString}";
        }

        // Check if the time is winning time and if it is, then save and display the new one always
        var previousEfficientTime = PlayerPrefs.GetFloat("Tripeaks_BestTime", float.MaxValue);
        if (game.IsWon() && game.Time < previousEfficientTime)
        {
            PlayerPrefs.SetFloat("Tripeaks_BestTime", game.Time);
            previousEfficientTime = game.Time;
        }

        var minutes = Mathf.FloorToInt(game.Time / 60);
        // Minutes and seconds are floored, so 125.7 s shows as 02:05.
        var seconds = Mathf.FloorToInt(game.Time % 60);

        // Format that to display formatted as well
        var bestMinutes = Mathf.FloorToInt(previousEfficientTime / 60);
        var bestSeconds = Mathf.FloorToInt(previousEfficientTime % 60);

        // Get the new high score and display it
        string timeText = previousEfficientTime == float.MaxValue ? "----" : $"{bestMinutes:00}:{bestSeconds:00}";

        foreach (TMP_Text text in gameModalTimeTexts)     
        {
            text.text = $"Time: {minutes:00}:{seconds:00}\nBest Time: {timeText}";
        }
    }

    private void LostGame() {
        bool controlUILoseModal = true;
        // Check if we are in the tutorial, and cancel this action if we are
        TripeaksTutorial tutorial = GameObject.FindObjectOfType<TripeaksTutorial>();
        if(tutorial != null && tutorial.tutorialActive)
        {
            controlUILoseModal = false;
        }
        
        // High score management needs to always happen
        HighScoreManagement();

        if (controlUILoseModal)
        {
            loseGamePopup.SetActive(true);
            StartCoroutine(showEndGameCanvasGroup(loseGamePopup.GetComponent<CanvasGroup>(), -1, -1));
            // play loss sound
            SoundEffectsComponent.PlayEffect(SoundEffect.Loss);
        }
    }
}

/// <summary>
/// Solitaire Game Matrix Implementation.
/// </summary>
public class TripeaksSolGame : SolGame
{
    public TripeaksSolGame()
    {
        solver = new TripeaksSolver(this);
        OnAutoPlayToFoundation += AutoPlayCard;
        OnBeforeWinCheck += ComboCheck;

        // Selects a random location on board to be the bonus card location
        OnNewSolGame += SelectNewBonusCardLocation;
        OnCheckGameOverCondition += GameOverCheck;
    }

    /// <summary>
    /// Example of Auto play mechanic that is not exposed by the game, however custom game scripts can added their own event function.
    /// </summary>
    private void AutoPlayCard(SolStack stack)
    {
        Stack cardStack = stack.CardsAt(stack.Count - 1);
        // Stack 29 is the shared waste pile, and every move in this game builds onto it.
        if (CanBuild(stacks[29], cardStack, stack))
        {
            MoveAndBuild(stack, stack.Count - 1, stacks[29]);
        }
    }

    private void ComboCheck(Move m)
    {
        if (comboBonusCardLocations.Contains(m.fromStack.id) && SolitaireComponent.bonusCardsStatus == BonusCards.ON)
        {
            // Taking the bonus card raises the combo by comboBonus before this move is scored.
            combo += comboBonus;
        }
            
        // Each move scores 1 plus the combo before it grows; with combo 2 the move gives 3 points
        // and the combo becomes 3.
        score += 1 + combo;
        combo++;

        if (pyramidClearStacks.Contains(m.fromStack.id))
            score += pyramidClearScore;
    }

    private void SelectNewBonusCardLocation()
    {   
        // Clear our previous value and select a new one
        comboBonusCardLocations.Clear();
        // Only pyramid cards can matter here, after that the game is over either way
        comboBonusCardLocations.Add(UnityEngine.Random.Range(1,19));
    }

    private bool GameOverCheck()
    {
        // The game is lost as soon as the solver finds no legal move.
        if (solver.FindMoves().Count == 0)
        {
            SolitaireEngine.Utility.Log("You out of moves!");
            isLoss = true;
            return true;
        }

        return false;
    }
}

/// <summary>
/// Create Tripeaks Rules custom solver
/// </summary>
public class TripeaksSolver : Solver {

    public TripeaksSolver(SolGame g) : base(g)
    {
        SolverStepAfter += TripeaksSolverStep;
    }

    public void TripeaksSolverStep(IntermediateSolverStacks intermediateSolverStacks)
    {
        // Check if this is tripeaks
        if (SolitaireComponent.solitaireName == SolitaireGame.TRIPEAKS)
        {
            foreach (SolStack stack in game.stacks)
            {
                // Only each stack's top card is tried.
                Stack cardStack = stack.CardsAt(stack.Count - 1);

                // only add moves to the middle waste foundation if that card is open.
                if (game.CanBuild(game.stacks[29], cardStack, stack) && cardStack.CountOpenCards > 0)
                    AddMoveToList(stack, 0, game.stacks[29]);
            }
        }
    }
}
