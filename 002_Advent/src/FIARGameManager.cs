/*
 * Runs a Four in a Row match in Unity. It turns clicks on column colliders into moves, animates
 * each checker's drop with DOTween, and detects wins and draws. It can also play a Monte Carlo
 * tree search opponent. Every move goes through PlacePiece, which keeps two models in step:
 * FIARBoard supplies the landing cell, the win test and the winning pieces, while FourInARow.Field
 * holds the search state, tracks the turn and detects a full board. The flags isAnimating,
 * isAIThinking, hasGameFinished and gamePaused gate Update, so no new move starts until the
 * previous drop's OnComplete clears isAnimating. Menu buttons start play either through InitGame
 * directly or through ResetGame, whose falling animation ends in ResetAnimDone, which calls
 * InitGame unless the game was paused meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using Advent.Core;
using System.Threading;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.EventSystems;

public class FIARGameManager : MonoBehaviour {

    /// <summary>
    /// The first player's colour as chosen in the UI; SetP1ColorRed mirrors it into Player1Color,
    /// while move logic reads IsRed.
    /// </summary>
    public enum CheckerColor
    {
        Red,
        Green
    }

    /// <summary>
    /// InitGame maps each level to MCTS_Iterations per search tree, overwriting whatever the
    /// inspector held.
    /// </summary>
    public enum Difficulty
    {
        Hard, // Iterations = 1000
        Medium,	// Iterations = 100
        Easy // Iterations = 25
    }

    #region Variables

    #region Inspector
    // Checker Properties
    public Vector2 Padding;
    /// <summary>
    /// CheckerSize plus Padding.y is how far a column's landing spot rises after each drop.
    /// </summary>
    public float CheckerSize;
    public GameObject CheckerStorage;
    public Material WinMaterial;
    [SerializeField] GameObject RedChecker, GreenChecker;
    /// <summary>
    /// Half-transparent preview placed by HintPiece; it is destroyed by the next hint, by a click
    /// that hits a collider, and by ResetGame.
    /// </summary>
    GameObject HintChecker;
    // Checker properties

    [HideInInspector] public enum GameStatus
    {
        Win, // Player won
        Lose, // Player loses (AI wins)
        Draw // Players tied (Neither won.)
    }

    /// <summary>
    /// True when the first (human) player is red; it decides which prefab each side instantiates
    /// and which turn text is shown.
    /// </summary>
    bool IsRed = true;
    // Column Properties
    [SerializeField] public List<FIARColumn> ColumnColliders;
    // Column Properties

    // Game configuration
    public CheckerColor Player1Color;
    public Difficulty GameDifficulty;
    [Tooltip("Seconds between when player moves and the AI moves.")]
    public bool logMCTS;

    // AI Settings
    [Header("AI Settings")]
    public bool CPUOpponent = true;
    /// <summary>
    /// Number of independent search trees run on the thread pool, each with the full iteration
    /// count, so total AI work scales with it.
    /// </summary>
    [Range(1, 8)]
    public int parallelProcesses = 2;
    /// <summary>
    /// Only lasts until InitGame, which replaces it from GameDifficulty.
    /// </summary>
    [Range(7, 10000)]
    public int MCTS_Iterations = 1000;
    public bool AIPlaysItself = false;
    [Range(0f, 2.5f)]
    [Tooltip("Log MCTS column probabilities to the console.")]
    public float AIDelayBeforeMove = 1.0f;
    // Game configuration

    // Turn/Game Prperties
    bool isPlayer; // bool to check player's or AI's turn
    /// <summary>
    /// Also set true by UIStartNewGame while menus are shown, so Update ignores input there.
    /// </summary>
    public bool hasGameFinished; // declared as public to allow debugging
    // Turn/Game Properties

    // UI Properties
    [Header("UI Properties")]
    [SerializeField] TMP_Text turnMessage;
    [SerializeField] TMP_Text VictoryText1p, VictoryText2p;
    [SerializeField] TMP_Text VictoryHeadline1p, VictoryHeadline2p;
    [SerializeField] TMP_Text Stats;
    [SerializeField] GameObject GameStartFlow;
    [SerializeField] GameObject[] HideDuringGameStartFlow;
    [SerializeField] GameObject MainMenu;
    [SerializeField] GameObject PlayerVSCPUMenu;
    [SerializeField] GameObject VictoryUICPU;
    [SerializeField] GameObject VictoryUIHuman;
    [SerializeField] GameObject BackIngame;
    [SerializeField] GameObject BackMainMenu;
    private const string RED_MESSAGE = "Red’s Turn";
    private const string GREEN_MESSAGE = "Green’s Turn";
    // UI Properties

    // Onboarding Properties
    [SerializeField] ContextualOnboardingButtonRule ContextualOnboardingButtonRule;
    [Header("Onboarding Helper")]
    public string PlayerPrefsFirstRunFlag;
    #endregion

    #region Private
    FIARBoard myBoard;
    FourInARow.Field aiField;
    /// <summary>
    /// Indexed [row, col], 6 by 7; it stays null until the first InitGame, and UIStartNewGame and
    /// StartVS* use that null to tell whether a board exists yet.
    /// </summary>
    GameObject[,] CheckerObjects;
    GridPos PieceLocation;
    // Animation Properties
    bool isAnimating = false;
    bool isAIThinking = false;
    bool gamePaused = false;
    // Animation Properties
    bool isFirstRun = false;
    Sequence ResetSequence;
    Sequence VictorySFX;
    Sequence VictorySequence;
    #endregion

    [Header("Sounds")]
    public AudioClip clickSFX;
    public AudioClip dropSFX;
    public AudioClip winSFX;

    #endregion

    #region Unity Functions

    /// <summary>
    /// Starts paused on Easy with the start menu up; isFirstRun is true while the first-run pref is
    /// not 1.
    /// </summary>
    void Awake() {
        isFirstRun = !IsFirstRunPlayerPrefSet();
        gamePaused = true;
        SetDifficultyEasy ();
        UIStartNewGame();
        EventManager.instance.AddEventListener("Onboarding_Close", CloseOnboardingEvent);
    }
    void OnDestroy() {
        EventManager.instance.RemoveEventListener("Onboarding_Close", CloseOnboardingEvent);
    }

    /// <summary>
    /// Acts only once, on first run: closing onboarding reopens the start menu, which shows
    /// MainMenu only if the first-run flag has been set by then.
    /// </summary>
    void CloseOnboardingEvent(object e) {
        if (isFirstRun) {
            UIStartNewGame();
            isFirstRun = false;
        }
    }


    // Update is called once per frame
    void Update () {

        // Each of these flags is cleared only by a callback (drop animation end, AI coroutine, new
        // game), so Update stays idle until then.
        if (isAnimating || isAIThinking || hasGameFinished) { // Stop everything from updating while animation is ongoing
            return;
        }

        if (gamePaused) {
            return;
        }

        // StartCoroutine runs RunAITurn synchronously up to its first yield, so isAIThinking is
        // already true when the next frame's Update checks it, preventing a second search.
        if (CPUOpponent) {
            if (isPlayer == false) {
                StartCoroutine(RunAITurn(false));
                return;
            }
            else if (AIPlaysItself) {
                StartCoroutine(RunAITurn(true));
            }
        }

        if (Input.GetMouseButtonDown(0)) {

            // Check if mouse input is for objects within our canvas UI
            if (IsPointerOverUIObject()) {
                return;
            }

            // A zero-length 2D raycast at the pointer's world position returns the collider under
            // it, if any.
            Vector3 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast (new Vector2 (mousePos.x, mousePos.y), Vector2.zero);
            if (!hit) {
                return;
            }

            // Column colliders carry the "Player" tag; other hits are ignored.
            if (hit.collider.CompareTag ("Player")) {
                var col = hit.collider.gameObject.GetComponent<FIARColumn> ();

                // Two full-column guards: a next landing height above 1.5 world units, or six
                // checkers already stacked, the board's row count.
                if (col.targetlocation.y > 1.5f) {
                    return;
                }

                if (col.CheckerCount >= 6)  {
                    return;
                }

                // FIARColumn.col is 1-based while the board and AI field use 0-based indexes;
                // column 1 becomes index 0.
                int v = col.col - 1;
                
                // isPlayer is passed as the side, so in human-versus-human play it alternates
                // between the two colours.
                PlacePiece (col, v, isPlayer);

                if (clickSFX != null)
                {
                    SFXPlayer.instance.PlayOneShot(clickSFX);
                }
            }

            // Reached for any collider hit except a full column, so placing a piece or clicking
            // elsewhere on the board removes the hint.
            Destroy (HintChecker);
        }

    }

    #endregion

    #region FIAR specific functions
    /// <summary>
    /// Plays one move for either side: spawns and animates the checker, advances the column's
    /// landing spot, records the move in both models, then ends the game on a win or draw or passes
    /// the turn. The turn switches before the animation ends, but isAnimating keeps Update idle
    /// until ResetAnimating runs.
    /// </summary>
    void PlacePiece (FIARColumn col, int colIndex, bool humanTurn) {
        Vector3 originLocation = col.spawnLocation;
        Vector3 targetLocation = col.targetlocation;

        col.CheckerCount += 1;
        GameObject checkerCreated;

        // humanTurn picks the first player's colour: red when IsRed, green otherwise; the other
        // side gets the opposite prefab.
        if (IsRed) {
            checkerCreated = Instantiate(humanTurn ? RedChecker : GreenChecker) as GameObject;            
        } else {
            checkerCreated = Instantiate(humanTurn ? GreenChecker : RedChecker) as GameObject;
        }

        checkerCreated.transform.SetParent (CheckerStorage.transform);

        checkerCreated.transform.position = originLocation;

        float delay = 0f;

        // Only AI moves against a human wait AIDelayBeforeMove; SetDelay on the sequence postpones
        // the whole drop.
        if(humanTurn == false && CPUOpponent)
        {
            delay = AIDelayBeforeMove;
        }

        isAnimating = true;

        // Drop the piece with a short bounce
        Sequence cac = DOTween.Sequence().Append(checkerCreated.transform.DOMove(targetLocation, 0.4f).SetEase(Ease.Linear))
                                        .AppendCallback(DropSound)
                                        .Append(checkerCreated.transform.DOMove(new Vector3(targetLocation.x, targetLocation.y+0.15f, targetLocation.z), 0.08f).SetEase(Ease.OutCirc))
                                        .Append(checkerCreated.transform.DOMove(targetLocation, 0.08f).SetEase(Ease.InCirc)).SetDelay(delay).OnComplete(ResetAnimating);
        // Built from the local copy, so the tween above still targets the old spot; with
        // CheckerSize 1 and Padding.y 0.1 the next checker lands 1.1 units higher.
        col.targetlocation = new Vector3 (targetLocation.x, targetLocation.y + (CheckerSize + Padding.y), targetLocation.z);

        // RetrieveLastGridpos then yields the cell this move filled, so the GameObject can be
        // stored for win highlighting and the reset fall.
        myBoard.UpdateBoard(colIndex, humanTurn);

        PieceLocation = myBoard.RetrieveLastGridpos();

        CheckerObjects [PieceLocation.row, PieceLocation.col] = checkerCreated;
        // Appends "row col" to the instance name, for example "5 3".
        checkerCreated.name += PieceLocation.row.ToString () + " " + PieceLocation.col.ToString ();

        // The search field receives the same column so its state matches the board; this must come
        // before SwitchPlayer.
        aiField.DropInColumn(colIndex);

        // Result(humanTurn) true means the side that just moved has four in a row.
        if(myBoard.Result(humanTurn))
        {
            // The label follows the colours: with IsRed false and humanTurn true, green is the
            // first player, so "Green Wins!".
            if (IsRed) 
            {
                turnMessage.text = (humanTurn ? "Red" : "Green") + " Wins!";
            }
            else
            {
                turnMessage.text = (humanTurn ? "Green" : "Red") + " Wins!";
            }

            hasGameFinished = true;

            // The 0.4 s wait matches the fall duration before the win sound plays.
            VictorySFX = DOTween.Sequence().AppendInterval(0.4f).OnComplete(() => {
                if (winSFX != null)
                {
                    SFXPlayer.instance.PlayOneShot(winSFX);
                }
            });
            VictorySFX.Play();

            // Against the CPU, stats are saved and the victory panel fades in after 3 s; the
            // victory event fires only when the human won.
            if (CPUOpponent)
            {
                if (humanTurn)
                {
                    VictoryHeadline1p.text = VictoryHeadline2p.text = "Four in a Row";
                    VictoryText1p.text = VictoryText2p.text = "Congratulations, you won! - Play again?";
                    SaveStats(GameStatus.Win);
                }
                else
                {
                    VictoryHeadline1p.text = VictoryHeadline2p.text = "You lost";
                    VictoryText1p.text = VictoryText2p.text = "Nice try! - Play again?";
                    SaveStats(GameStatus.Lose);
                }
                VictorySequence = DOTween.Sequence().AppendInterval(3.0f).OnComplete(
                    () =>
                    {
                        ShowVictoryUICPU();
                        if (humanTurn)
                        {
                            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new VictoryAnimationEventData());
                        }
                    }); //3 seconds 
                VictorySequence.Play();
            }
            else //Human vs Human
            {
                // Human versus human reuses the win text, giving for example "Red Wins! - Play
                // again?", and always fires the victory event after 2 s.
                VictoryHeadline1p.text = VictoryHeadline2p.text = "Four in a Row";
                VictoryText1p.text = VictoryText2p.text = turnMessage.text + " - Play again?";

                VictorySequence = DOTween.Sequence().AppendInterval(2.0f).OnComplete(
                    () => {
                        ShowVictoryUIHuman();
                        EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new VictoryAnimationEventData());
                    });
                VictorySequence.Play();
                
            }
            
        } else if (!aiField.ContainsEmptyCell()) {
            turnMessage.text = "Draw";
            VictoryHeadline1p.text = VictoryHeadline2p.text = "Draw";
            VictoryText1p.text = VictoryText2p.text = "It's a draw, there are no moves left - Play again?";
            myBoard.WinningPieces.Clear();
            if (!CPUOpponent) 
            {
                ShowVictoryUIHuman();
            }
            else // vs CPU
            {
                ShowVictoryUICPU();
                SaveStats(GameStatus.Draw);
            }
            
            hasGameFinished = true;
            
        } else {
            // Both models switch turns together; isPlayer then decides in Update who moves next
            // and in ResetAnimating which turn text shows.
            aiField.SwitchPlayer();
            isPlayer = !isPlayer;
        }
    }

    /// <summary>
    /// Chooses a column by search and either plays it for the side given by isHuman or, with
    /// isHint, only shows a preview. An empty board gets a random opening; otherwise parallel
    /// search trees run on the thread pool while the coroutine yields each frame.
    /// </summary>
    IEnumerator RunAITurn(bool isHuman, bool isHint = false)
    {
        isAIThinking = true;

        int pickedColumn = -1;

        if (aiField.PiecesNumber == 0)
        {
            pickedColumn = aiField.GetRandomMove();
        }
        else
        {
            // One completion event and one tree per worker; ExpandTree works on clones of each
            // tree's currentStateField.
            var doneEvents = new ManualResetEvent[parallelProcesses];
            var trees = new FourInARow.MonteCarloSearchTree[parallelProcesses];

            int iterations = MCTS_Iterations;

            if (isHint) // Hints will take longer than regular AI
            {
                // Hints use 2000 iterations per tree whatever the difficulty.
                iterations = 2000;
            }

            //start the parallel tree expansion.
            for (int d = 0; d < parallelProcesses; d++) 
            {
                doneEvents[d] = new ManualResetEvent(false);
                trees[d] = new FourInARow.MonteCarloSearchTree(aiField, doneEvents[d], iterations);
                ThreadPool.QueueUserWorkItem(new WaitCallback(ExpandTree), trees[d]);
            }

            // Wait without blocking the frame until every tree has been expanded.
            bool allDone = false;
            while (allDone == false)
            {
                WaitHandle[] waitHandles = doneEvents; // sim done events
                // A zero timeout makes WaitAll a non-blocking poll that is true only once every
                // event is set; yielding null retries next frame so rendering continues.
                allDone = WaitHandle.WaitAll(waitHandles, 0);
                yield return null; // Check again next frame
            }

            // Merges the trees: children map a node to its column, and equal columns from
            // different trees have wins and plays summed, e.g. 40 of 60 plus 20 of 30 gives 60 of
            // 90.
            FourInARow.Node rootNode = new FourInARow.Node(false, null);
            string multiThreadedOutput = "";

            //combine all the results into one node on the same depth as our AI's root node.
            for (int i = 0; i < parallelProcesses; i++)
            {
                multiThreadedOutput += "( ";

                List<KeyValuePair<FourInARow.Node, int>> subTree = trees[i].rootNode.children.ToList();
                // Sorting by column makes each logged group read from left to right.
                subTree.Sort((a, b) => a.Value.CompareTo(b.Value));

                foreach (var child in subTree)
                {
                    if (logMCTS) {
                        multiThreadedOutput += child.Value.ToString() + ": ";
                    }

                    // Truncated win rate percentage, so 40 wins of 60 plays logs as 66%.
                    multiThreadedOutput += ((int)((((double)child.Key.wins) / (double)child.Key.plays) * 100)).ToString() + "% | ";

                    if (!rootNode.children.ContainsValue(child.Value))
                    {
                        FourInARow.Node newNode = new FourInARow.Node(false, null);
                        newNode.wins = child.Key.wins;
                        newNode.plays = child.Key.plays;
                        rootNode.children.Add(newNode, child.Value);
                    }
                    else
                    {
                        FourInARow.Node oldNode = rootNode.children.First(p => p.Value == child.Value).Key;
                        oldNode.wins = oldNode.wins + child.Key.wins;
                        oldNode.plays = oldNode.plays + child.Key.plays;
                    }
                }

                // Strips the trailing " | " separator before closing the group.
                multiThreadedOutput = multiThreadedOutput.Remove(multiThreadedOutput.Length - 3, 3);
                multiThreadedOutput += " )\n";
            }

            // Log AI result - so we could know what it's "thinking"
            if (logMCTS) 
            {
                string result = "( ";

                foreach (var child in rootNode.children)
                {
                    
                    if (logMCTS) {
                        result += child.Value.ToString() + ": ";
                    }

                    result += ((int)(((double)child.Key.wins / (double)child.Key.plays) * 100)).ToString() + "% | ";
                }

                result = result.Remove(result.Length - 3, 3);
                result += " )\n";
                result += "*********************************************\n";

                Debug.Log(multiThreadedOutput);
                Debug.Log(result);
            }

            // The move is picked from the merged statistics, not from any single tree.
            pickedColumn = rootNode.MostSelectedMove();
        }


        // Cleared before the move is placed; PlacePiece sets isAnimating, which keeps Update
        // gated.
        isAIThinking = false;

        // With no usable column, the coroutine ends without a move and, as isAIThinking is already
        // false, Update may start another search next frame.
        if (pickedColumn < 0 || pickedColumn >= ColumnColliders.Count)
        {
            yield break; // Nothing to do here
        }

        FIARColumn col = ColumnColliders[pickedColumn];
        if(col.CheckerCount < 6) {
            if (isHint == false)
            {
                PlacePiece(col, pickedColumn, isHuman);
            }
            else
            {
                // The preview colour comes from the isPlayer field, not from the isHuman
                // parameter.
                HintPiece(pickedColumn, col, isPlayer);
            }
        }
    }

    /// <summary>
    /// Reads all three counters, increments and stores only the one for this result, then shows all
    /// three; missing keys count from 0.
    /// </summary>
    public void SaveStats(GameStatus gameState)
    {
        int wins = PlayerPrefs.GetInt("FIAR_WINS", 0);
        int losses = PlayerPrefs.GetInt("FIAR_LOSSES", 0);
        int draws = PlayerPrefs.GetInt("FIAR_DRAWS", 0);

        switch (gameState)
        {
            case GameStatus.Win:
                wins++;
                PlayerPrefs.SetInt("FIAR_WINS", wins);
                break;
            case GameStatus.Lose:
                losses++;
                PlayerPrefs.SetInt("FIAR_LOSSES", losses);
                break;
            case GameStatus.Draw:
                draws++;
                PlayerPrefs.SetInt("FIAR_DRAWS", draws);
                break;
        }

        Stats.text = "Wins: " + wins.ToString() + " | Draws: " + draws.ToString () + " | Loss: " + losses.ToString();
    }
    #endregion

    #region FIAR Helper functions
    /// <summary>
    /// Ignored while the game is over, a search or animation is running, or play is paused.
    /// </summary>
    public void GetHint () {

        if (hasGameFinished || isAIThinking || isAnimating || gamePaused) {
            return;
        }

        StartCoroutine(RunAITurn(true, true));
    }

    /// <summary>
    /// Replaces any earlier preview with a half-transparent checker of the mover's colour at the
    /// column's next landing spot, with no animation and no change to the board or AI field.
    /// </summary>
    public void HintPiece (int chosenColumn, FIARColumn myColumn, bool isPlayer) {
        Debug.Log ("You shoud place the next piece in colunn " + chosenColumn.ToString ());
        Destroy(HintChecker);
        if (IsRed) {
            HintChecker = Instantiate(isPlayer ? RedChecker : GreenChecker) as GameObject;
        } else {
            HintChecker = Instantiate(isPlayer ? GreenChecker : RedChecker) as GameObject;
        }

        HintChecker.transform.SetParent (CheckerStorage.transform);

        SpriteRenderer sprite = HintChecker.GetComponent<SpriteRenderer>();
        sprite.color = new Color(1, 1, 1, 0.5f);

        Vector3 targetLocation = myColumn.targetlocation;
        Vector3 spawnLocation = new Vector3(targetLocation.x, targetLocation.y, targetLocation.z);
        HintChecker.transform.position = spawnLocation;
    }

    /// <summary>
    /// Thread-pool worker, touching only the tree passed in. Each iteration restarts from a fresh
    /// clone of the current field, selects a node, expands it, simulates a playout and
    /// back-propagates the result; setting doneEvent at the end releases the poll in RunAITurn.
    /// </summary>
    public static void ExpandTree(System.Object t)
    {
        var tree = (FourInARow.MonteCarloSearchTree)t;

        tree.simulatedStateField = tree.currentStateField.Clone();
        tree.rootNode = new FourInARow.Node(tree.simulatedStateField.IsPlayersTurn, null);
        // Seeding from a new Guid keeps trees created at the same moment from drawing identical
        // random sequences.
        System.Random r = new System.Random(System.Guid.NewGuid().GetHashCode());

        // Run iterations
        for (int i = 0; i < tree.nbIteration; ++i)
        {
            tree.simulatedStateField = tree.currentStateField.Clone();

            FourInARow.Node node = tree.rootNode.SelectNodeToExpand(tree.rootNode.plays, tree.simulatedStateField);
            FourInARow.Node expandedNode = node.Expand(tree.simulatedStateField, r);
            expandedNode.BackPropagate(expandedNode.Simulate(tree.simulatedStateField, r));
        }

        tree.doneEvent.Set();
    }
    #endregion

    #region Animation & Game related functions
    /// <summary>
    /// OnComplete of every drop: after a win it fires the Transition trigger on each winning
    /// checker, otherwise it shows the turn text for the side isPlayer now names.
    /// </summary>
    void ResetAnimating() {
        isAnimating = false;

        if(hasGameFinished)
        {
            foreach (GridPos set in myBoard.WinningPieces)
            {
                CheckerObjects[set.row, set.col].GetComponent<FIARChecker>().VictoryAnimator.SetTrigger("Transition");
            }
        }
        else
        {
            if (IsRed) {
                turnMessage.text = (isPlayer ? RED_MESSAGE : GREEN_MESSAGE);
            } else {
                turnMessage.text = (isPlayer ? GREEN_MESSAGE : RED_MESSAGE);
            }
        }
    }

    /// <summary>
    /// Runs when the reset fall finishes and destroys every checker; a paused game, such as one
    /// left for the menu, stays empty until a start button calls in.
    /// </summary>
    public void ResetAnimDone() {
        foreach (GameObject co in CheckerObjects) {
            Destroy (co);
        }
        isAnimating = false;

        if(!gamePaused)
        {
            InitGame();
        }
    }

    /// <summary>
    /// Starts a fresh match with the human (isPlayer true) moving first. New board, field and
    /// checker array replace the old ones, column counts are zeroed, and isAnimating stays true for
    /// 0.4 s until DelayedStart, so early clicks are ignored.
    /// </summary>
    public void InitGame() {

        foreach (FIARColumn col in ColumnColliders) {
            col.CheckerCount = 0;
        }

        isPlayer = true;
        hasGameFinished = false;
        isAIThinking = false;
        isAnimating = true;
        gamePaused = false;

        if (IsRed) {
            turnMessage.text = RED_MESSAGE;
        } else {
            turnMessage.text = GREEN_MESSAGE;
        }
        

        myBoard = new FIARBoard ();
        aiField = new FourInARow.Field (6, 7, 4, true, true, 0, new int[7, 6]);
        CheckerObjects = new GameObject[6, 7];

        // For example Medium gives each search tree 100 iterations.
        switch (GameDifficulty) {
            case (Difficulty.Hard):
                MCTS_Iterations = 1000;
                break;
            case (Difficulty.Medium):
                MCTS_Iterations = 100;
                break;
            case (Difficulty.Easy):
                MCTS_Iterations = 25;
                break;
            
        }

        Sequence sq = DOTween.Sequence ().AppendInterval (0.4f).OnComplete (DelayedStart); // Initial delayed start for animations
        sq.Play ();

    }

    /// <summary>
    /// Does nothing beyond unpausing and removing the hint while a drop or reset is animating.
    /// Otherwise every checker falls to y = -15, winning checkers get their Transition trigger,
    /// column landing spots return to StartY, and the sequence's completion calls ResetAnimDone.
    /// </summary>
    public void ResetGame() {

        gamePaused = false;
        Destroy (HintChecker);

        // Reset everything so that another game can start.
        if (!isAnimating) {
            ResetSequence = DOTween.Sequence ();
            float delay = 0f;
            isAnimating = true;
            // Row y starts at 0.08 * y s, so row 0 moves at once and row 5 at 0.4 s, ending by 1.0
            // s.
            for (int y = 0; y < 6; y += 1) {
                for (int x = 0; x < 7; x += 1) {
                    if (CheckerObjects [y, x] != null) {
                        ResetSequence.Insert (
                            delay,
                            CheckerObjects [y, x].transform.DOMoveY (-15.0f, 0.6f).SetEase (Ease.InQuad)
                        );
                    }
                }
                delay += 0.08f; // Each row is delayed a bit longer, so it "falls" down.
            }

            foreach (GridPos set in myBoard.WinningPieces)
            {
                CheckerObjects[set.row, set.col].GetComponent<FIARChecker>().VictoryAnimator.SetTrigger("Transition");
            }
            
            ResetSequence.OnComplete(ResetAnimDone);

            foreach (FIARColumn col in ColumnColliders) {
                // Landing spots reset immediately, while CheckerCount is only zeroed later in
                // InitGame.
                col.targetlocation.y = col.StartY;
            }
        }
    }

    /// <summary>
    /// Tween callback ending the start-up block set by InitGame.
    /// </summary>
    public void DelayedStart() {
        isAnimating = false;
    }
    #endregion

    #region UI functions
    public void SetDifficultyEasy () {
        GameDifficulty = Difficulty.Easy;
    }

    public void SetDifficultyMedium () {
        GameDifficulty = Difficulty.Medium;
    }

    public void SetDifficultyHard () {
        GameDifficulty = Difficulty.Hard;
    }

    /// <summary>
    /// Affects prefabs and turn text from the next move or message onward.
    /// </summary>
    public void SetP1ColorRed(bool isRed) {
        IsRed = isRed;
        Player1Color = IsRed ? CheckerColor.Red : CheckerColor.Green;
    }

    /// <summary>
    /// Any existing board starts its reset fall, but pausing afterwards stops ResetAnimDone from
    /// starting a match. Setting hasGameFinished keeps Update idle behind the menus, and MainMenu
    /// only appears once the first-run flag is 1.
    /// </summary>
    public void UIStartNewGame() {
        if (CheckerObjects != null) {
            ResetGame ();
        }
        gamePaused = true;
        hasGameFinished = true;
        ShowGameStartFlow(true);
        UIFlowHideAll();
        ContextualOnboardingButtonRule.SetMainMenuText();
        if (IsFirstRunPlayerPrefSet()) 
        {
            MainMenu.SetActive(true);
            BackIngame.SetActive(false);
            BackMainMenu.SetActive(true);
        }
        
        
    }

    public void UISetupP1Game() {
        gamePaused = true;
        ShowGameStartFlow(true);
        UIFlowHideAll();
        PlayerVSCPUMenu.SetActive(true);
    }

    void UIFlowHideAll() {
        MainMenu.SetActive(false);
        PlayerVSCPUMenu.SetActive(false);
    }

    /// <summary>
    /// Shows or hides the start flow and gives every listed object the opposite state; null entries
    /// are skipped.
    /// </summary>
    void ShowGameStartFlow(bool show) {
        GameStartFlow.SetActive(show);

        if (HideDuringGameStartFlow == null) {
            return;
        }

        foreach (GameObject go in HideDuringGameStartFlow) {
            if (go != null) {
                go.SetActive(!show);
            }
        }
    }

    /// <summary>
    /// The first game starts straight away; later ones go through ResetGame, which unpauses so its
    /// completion calls InitGame.
    /// </summary>
    public void StartVSCPU () {
        CPUOpponent = true;
        ShowGameStartFlow(false);
        if (CheckerObjects != null) {
            ResetGame ();
        } else {
            InitGame ();
        }

        BackIngame.SetActive(true);
        BackMainMenu.SetActive(false);

        ContextualOnboardingButtonRule.SetIngameText();
    }

    public void StartVSHuman () {
        CPUOpponent = false;
        ShowGameStartFlow(false);
        if (CheckerObjects != null) {
            ResetGame ();
        } else {
            InitGame ();
        }

        BackIngame.SetActive(true);
        BackMainMenu.SetActive(false);

        ContextualOnboardingButtonRule.SetIngameText();
    }

    /// <summary>
    /// Needs a CanvasGroup on the panel; it fades in from alpha 0 over one second.
    /// </summary>
    public void ShowVictoryUICPU()
    {
        CanvasGroup cg = VictoryUICPU.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        VictoryUICPU.SetActive(true);
        cg.DOFade(1, 1);
    }

    public void ShowVictoryUIHuman()
    {
        CanvasGroup cg = VictoryUIHuman.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        VictoryUIHuman.SetActive(true);
        cg.DOFade(1, 1);
    }

    public void HideVictoryUI()
    {
        VictoryUIHuman.SetActive(false);
        VictoryUICPU.SetActive(false);
    }

    /// <summary>
    /// During play this toggles the pause; once the game has finished and play is paused, any call
    /// returns to the start menu.
    /// </summary>
    public void UIPauseGame(bool Status) {
        if (!hasGameFinished) {
            gamePaused = Status;
        } else if (gamePaused) {
            UIStartNewGame ();
        }

    }

    // Google UI Guidelines say not to block multiple touches, but for this project we do.
    bool IsPointerOverUIObject()
    {
        // Without an EventSystem no pointer counts as being over UI.
        if (EventSystem.current == null)
        {
            return false;
        }

        // Based on: https://answers.unity.com/questions/1424373/ispointerovergameobject-not-working-with-touch.html
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        // Any hit from any UI raycaster counts, so a click on overlapping UI never reaches the
        // board.
        return results.Count > 0;
    }

    #endregion

    /// <summary>
    /// The key comes from the inspector, and only a stored 1 counts as set.
    /// </summary>
    bool IsFirstRunPlayerPrefSet()
    {
        return PlayerPrefs.GetInt(PlayerPrefsFirstRunFlag, 0) == 1 ? true : false;
    }

    /// <summary>
    /// Called from the drop sequence at the moment the checker lands.
    /// </summary>
    public void DropSound()
    {
        if (dropSFX != null)
        {
            SFXPlayer.instance.PlayOneShot(dropSFX);
        }
    }
}
