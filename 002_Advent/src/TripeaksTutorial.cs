/*
 * Runs a scripted TriPeaks tutorial. StartTutorial deals a new game, loads a fixed layout from
 * Resources and shows the tutorial UI. Update then advances curTutorialStep as specific stacks
 * empty and as the rank of the last card in stack 29 changes. Only the text at index
 * curTutorialStep is shown, and the talon deals only while CanDealFromTalon holds. While the game
 * type is TRIPEAKS, a new game calls StopTutorial, which re-enables talon dealing and hides the
 * UI.
 */
using UnityEngine;
using UnityEngine.UI;
using SolitaireEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class TripeaksTutorial : MonoBehaviour
{
    public Canvas canvas;
    public SolitaireComponent solitaire;
    public SolitaireStateManager stateManager;

    RectTransform canvasRectTransform;

    public Text[] tutorialTexts;
    public int curTutorialStep = 0;
    public GameObject tutorialUIParent;

    public bool tutorialActive = false;

    protected void OnEnable()
    {
        if(SolitaireComponent.solitaireName == SolitaireGame.TRIPEAKS)
        {
            solitaire.OnNewGame += StopTutorial;
        }
    }

    protected void OnDisable()
    {
        if(SolitaireComponent.solitaireName == SolitaireGame.TRIPEAKS)
        {
            solitaire.OnNewGame -= StopTutorial;
        }
    }
    void Start()
    {
        canvasRectTransform = canvas.GetComponent<RectTransform>();
    }

    public void StopTutorial()
    {
        curTutorialStep = 0;
        tutorialUIParent.SetActive(false);
        solitaire.game.FindStack<Talon>().talonDealEnabled = true;
        tutorialActive = false;
    }

    public void StartTutorial()
    {
        // StopTutorial is subscribed to OnNewGame, so the step, UI and talon settings below are
        // applied after NewGame rather than before it.
        solitaire.NewGame();
        solitaire.game.comboBonusCardLocations.Clear();

        
        //Temporarily disable dealing from talon
        solitaire.game.FindStack<Talon>().talonDealEnabled = false;

        TextAsset tutorialText = Resources.Load<TextAsset>("Games/TriPeaks/tutorial");
        // Splitting on all three line-ending styles gives the loader one layout line per entry.
        var tutorialLines = Regex.Split(tutorialText.text, "\r\n|\r|\n");

        // Loading goes through SolitaireStateManager, so the tutorial file must list stacks in the
        // same order and with the same types as this game's stacks.
        stateManager.LoadBoardStateFromTextLines(tutorialLines);
        curTutorialStep = 0;
        tutorialUIParent.SetActive(true);
        tutorialActive = true;
    }

    void Update()
    {
        if (!tutorialActive || !tutorialUIParent.activeSelf) return;

        // This is recomputed every frame. Dealing opens only while stack 2 is the sole tracked
        // stack still holding cards and the last card of stack 29 is an Ace, and it closes again
        // otherwise.
        solitaire.game.FindStack<Talon>().talonDealEnabled = CanDealFromTalon();

        //Check if current tutorial requirement has been met
        if (curTutorialStep == 0 && DetectStepTwo())
            curTutorialStep = 1;

        // These checks run in sequence within one frame, so the step can advance more than once in
        // a single Update if later conditions already hold. Each step advances only from the step
        // before it.
        if (curTutorialStep == 1 && DetectStepThree())
            curTutorialStep = 2;

        if (curTutorialStep == 2 && DetectStepFive())
            curTutorialStep = 3;

        if (curTutorialStep == 3 && DetectStepSix())
            curTutorialStep = 4;

        if (curTutorialStep == 4 && DetectStepSeven())
            curTutorialStep = 5;

        if (curTutorialStep == 5 && DetectStepCompleted())
            curTutorialStep = 6;

        //Show only the current tutorial text

        for (int i = 0; i < tutorialTexts.Length; i++)
        {
            // At step 6 with six or fewer texts, every text is hidden.
            tutorialTexts[i].enabled = (i == curTutorialStep);
        }
    }

    /// <summary>
    /// Both helpers return true for an empty index list. An index past the end of the list throws.
    /// </summary>
    bool checkIfStacksOccupied(List<SolStack> stacks, params int[] indices)
    {
        foreach(int index in indices){
            if (stacks[index].Count == 0)
                return false;
        }
        return true;
    }

    bool checkIfStacksEmpty(List<SolStack> stacks, params int[] indices)
    {
        foreach (int index in indices)
        {
            if (stacks[index].Count > 0)
                return false;
        }
        return true;
    }

    bool DetectStepOne()
    {
        return checkIfStacksOccupied(
            solitaire.game.stacks,
            2,6,7,13,14,15,22,23,24,25);
    }

    bool DetectStepTwo()
    {
        return checkIfStacksOccupied(
            solitaire.game.stacks,
            2, 6, 7, 13, 14, 15, 23, 24, 25)

            && checkIfStacksEmpty(
            solitaire.game.stacks,
            22);
    }

    bool DetectStepThree()
    {
        return checkIfStacksOccupied(
            solitaire.game.stacks,
            2, 6, 7, 13, 14, 15, 23)

            && checkIfStacksEmpty(
            solitaire.game.stacks,
            22, 24, 25);
    }

    bool DetectStepFour()
    {
        return checkIfStacksOccupied(
            solitaire.game.stacks,
            2, 6, 7, 13, 14, 23)

            && checkIfStacksEmpty(
            solitaire.game.stacks,
            22, 24, 25, 15);
    }

    bool DetectStepFive()
    {
        return checkIfStacksOccupied(
            solitaire.game.stacks,
            2, 6, 7, 13)

            && checkIfStacksEmpty(
            solitaire.game.stacks,
            22, 24, 25, 15, 14, 23);
    }

    bool DetectStepSix()
    {
        return checkIfStacksOccupied(
            solitaire.game.stacks,
            2)

            && checkIfStacksEmpty(
            solitaire.game.stacks,
            22, 24, 25, 15, 14, 23, 6, 7, 13);
    }

    /// <summary>
    /// This reads the last card of stack 29. The same test with Rank.Two marks the end of step 4 in
    /// DetectStepSeven.
    /// </summary>
    bool CanDealFromTalon()
    {
        return checkIfStacksOccupied(
            solitaire.game.stacks,
            2)

            && checkIfStacksEmpty(
            solitaire.game.stacks,
            22, 24, 25, 15, 14, 23, 6, 7, 13)

            && solitaire.game.stacks[29][solitaire.game.stacks[29].Count-1].rank == Rank.Ace;
    }

    bool DetectStepSeven()
    {
        return checkIfStacksOccupied(
            solitaire.game.stacks,
            2)

            && checkIfStacksEmpty(
            solitaire.game.stacks,
            22, 24, 25, 15, 14, 23, 6, 7, 13)

            && solitaire.game.stacks[29][solitaire.game.stacks[29].Count - 1].rank == Rank.Two;
    }

    /// <summary>
    /// True once all ten tracked stacks are empty.
    /// </summary>
    bool DetectStepCompleted()
    {
        return checkIfStacksEmpty(
            solitaire.game.stacks,
            2, 6, 7, 13, 14, 15, 22, 23, 24, 25);
    }

    /// <summary>
    /// Maps a world point to canvas coordinates centred on the canvas. Viewport fractions from 0 to
    /// 1 are scaled by the canvas size and shifted by half of it. A 1920×1080 canvas and viewport
    /// point (0.75, 0.5) give (480, 0).
    /// </summary>
    public Vector2 TransformWorldPointToCanvasPoint(Vector3 worldPosition)
    {
        Camera cam = canvas.worldCamera;
        Vector2 canvasSize = canvasRectTransform.sizeDelta;
        Vector3 viewportPoint = cam.WorldToViewportPoint(worldPosition);
        return new Vector2(
            viewportPoint.x * canvasSize.x - canvasRectTransform.sizeDelta.x * 0.5f,
            viewportPoint.y * canvasSize.y - canvasRectTransform.sizeDelta.y * 0.5f);
    }
}
