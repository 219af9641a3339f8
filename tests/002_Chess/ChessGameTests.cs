/*
 * Tests for the chess game, driven through its scene as a player would. Build makes the camera,
 * piece theme, stats and save managers, board, GameManager with Easy AI settings from Resources,
 * sounds, end panels, captured-piece panels, promotion panel, hint generator and button, new-game
 * button, test positions and an optional mode menu, then runs one frame. Click turns a square into
 * a screen point through the main camera and holds the left mouse button for a frame; Play clicks
 * each move's from and to squares. Await steps frames for up to ten seconds while the AI or hint
 * search works elsewhere. StandIn.Reset mimics a relaunch, and PlayerPrefs outlive it, as the save
 * test shows.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Advent.Core;
using Chess.Core;
using Chess.Game;
using Chess.Save;
using Chess.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.ChessGame
{
    /// <summary>The chess scene as its objects join it: GameManager, board, panels, buttons, sounds and the save.</summary>
    public class ChessGameTests : EngineTest
    {
        /// <summary>
        /// The PlayerPrefs key the save manager writes; tests read it to see whether a save was
        /// written or deleted.
        /// </summary>
        const string SaveKey = "Chess.Game.Save";

        /// <summary>
        /// Holds the scene's parts for the asserts; victories counts checkmate victory events
        /// raised during the test.
        /// </summary>
        sealed class Scene
        {
            public GameManager gm;
            public BoardUI board;
            public PieceTheme theme;
            public Panel_EndGame pvaiEnd, pvpEnd;
            public Panel_Prompts prompts;
            public Panel_RemovedPieces whiteTaken, blackTaken;
            public PromotionPanel promotion;
            public HintGenerator hint;
            public Button_Hint hintButton;
            public Button_StartNewGame newGame;
            public TestCases testCases;
            public int victories;
            /// <summary>
            /// The live board of the game manager, from which moves and FEN strings are read.
            /// </summary>
            public Board B => gm.board;
        }

        static Sprite Art(string name) => new Sprite { name = name };
        static AudioClip Clip(string name) => AudioClip.Create(name, 4410, 1, 44100, false);
        static TMP_Text Text(Transform parent, string name) => Child(parent, name).AddComponent<TextMeshProUGUI>();
        static Toggle MakeToggle(Transform parent, string name) => Child(parent, name).AddComponent<Toggle>();

        static Scene Build(bool modeMenu = false, bool startAutomatically = false)
        {
            var s = new Scene();
            // Click goes through Camera.main, which needs the MainCamera tag; the camera sits at z
            // -10, looking at the board.
            Make<Camera>("Main Camera", c => { c.tag = "MainCamera"; c.transform.position = new Vector3(0, 0, -10); });
            s.theme = ScriptableObject.CreateInstance<PieceTheme>();
            // Sprites are named by colour letter and piece letter, such as wP or bN, which is what
            // At returns for a square.
            foreach (var (set, c) in new[] { (s.theme.whitePieces, "w"), (s.theme.blackPieces, "b") })
                (set.pawn, set.knight, set.bishop, set.rook, set.queen, set.king) = (Art(c + "P"), Art(c + "N"), Art(c + "B"), Art(c + "R"), Art(c + "Q"), Art(c + "K"));

            Make<ChessStatsManager>();
            Make<ChessGameSaveManager>();
            s.board = Make<BoardUI>(setup: b => Set(b, "pieceTheme", s.theme));
            s.gm = Make<GameManager>(setup: g =>
            {
                (g.boardUI, g.aiSettings, g.startGameAutomatically) = (s.board, Resources.Load<AISettings>("Chess/AISettings"), startAutomatically);
                g.aiSettings.difficulty = AISettings.AIDifficulty.Easy;
            });
            Make<AudioManager>(setup: a =>
            {
                // Each clip is named after its field, so PlayedAudio shows which sound the game
                // chose.
                foreach (var f in new[] { "pieceMovement", "humanCapture", "computerCapture", "pawnPromotion", "checkmateResult", "drawOrLossResult" }) Set(a, f, Clip(f));
            });
            // The prompt text is a child of the panel, which Prompt finds even while it is
            // inactive.
            s.prompts = Make<Panel_Prompts>(setup: p => Text(p.transform, "Prompt"));
            // One end panel per mode; Shown reads whether its content object is active, and Title
            // reads its title text.
            Panel_EndGame End(Panel_EndGame.EndGamePanelMode mode) => Make<Panel_EndGame>(mode.ToString(), e =>
            {
                Set(e, "panelMode", mode);
                var content = Child(e.transform, "Content");
                foreach (var f in new[] { "titleText", "descriptionText", "statsText" }) Set(e, f, Text(content.transform, f));
                Set(e, "content", content);
                Set(e, "closeButton", Child(e.transform, "Close").AddComponent<Button>());
                Set(e, "reopenButton", Child(e.transform, "Reopen").AddComponent<Button>());
            });
            s.pvaiEnd = End(Panel_EndGame.EndGamePanelMode.PlayerVersusAI);
            s.pvpEnd = End(Panel_EndGame.EndGamePanelMode.PlayerVersusPlayer);
            // Two sprite slots per colour; the tests look only at the first slot of each panel.
            Panel_RemovedPieces Taken(PieceColour colour) => Make<Panel_RemovedPieces>(colour + " taken", p =>
            {
                Set(p, "trackedColour", colour);
                Set(p, "pieceTheme", s.theme);
                Get<System.Collections.Generic.List<SpriteRenderer>>(p, "pieceSlots").AddRange(Enumerable.Range(0, 2).Select(i => Child(p.transform, "Slot" + i).AddComponent<SpriteRenderer>()));
            });
            s.whiteTaken = Taken(PieceColour.White);
            s.blackTaken = Taken(PieceColour.Black);
            s.promotion = Make<PromotionPanel>(setup: p =>
            {
                var root = Child(p.transform, "Root");
                Set(p, "panelRoot", root);
                foreach (var f in new[] { "previousButton", "nextButton", "confirmButton" }) Set(p, f, Child(root.transform, f).AddComponent<Button>());
                Set(p, "previewImage", Child(root.transform, "Preview").AddComponent<Image>());
                Set(p, "pieceTheme", s.theme);
            });
            var arrows = Make<ArrowDrawer>();
            // The hint search is given 200 ms.
            s.hint = Make<HintGenerator>(setup: h => { Set(h, "arrowDrawer", arrows); Set(h, "timeLimitMillis", 200); });
            s.hintButton = Make<Button_Hint>(setup: b =>
            {
                Set(b, "hintGenerator", s.hint);
                Set(b, "button", b.gameObject.AddComponent<Button>());
                Set(b, "canvasGroup", b.gameObject.AddComponent<CanvasGroup>());
            });
            s.newGame = Make<Button_StartNewGame>(setup: b =>
            {
                // With the toggles left as the button sets them, a new game is white against Easy,
                // which the first test reads back as PlayWhite 1 and Difficulty 0.
                foreach (var f in new[] { "easyToggle", "mediumToggle", "hardToggle", "expertToggle", "whiteToggle", "blackToggle" }) Set(b, f, MakeToggle(b.transform, f));
            });
            s.testCases = Make<TestCases>();
            // With the mode menu in the scene, the game opens as player against player.
            if (modeMenu) Make<Panel_GameModeSelection>("Mode menu");
            // Only CheckmateVictoryEventContext payloads are counted, so a loss or a draw leaves
            // victories unchanged.
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", e => { if (e is global::Chess.CheckmateVictoryEventContext) s.victories++; });
            StandIn.Step();
            return s;
        }

        static void Await(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            // The short sleep lets the search threads progress between frames; after ten seconds
            // the loop gives up, and the assert then fails the test.
            while (!condition() && clock.ElapsedMilliseconds < 10000) { StandIn.Step(); Thread.Sleep(2); }
            Assert.True(condition());
        }

        /// <summary>Clicks the square with the mouse, through the main camera, as a player does.</summary>
        static void Click(Scene s, string square)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(s.board.GetSquarePosition(BoardHelper.SquareIndexFromName(square)));
            Input.SetKey(KeyCode.Mouse0, true);
            StandIn.Step();
            // The release is seen by whichever frame comes next.
            Input.SetKey(KeyCode.Mouse0, false);
        }

        static void Play(Scene s, params string[] moves)
        {
            // Each move is four characters, the from square then the to square, as in e2e4.
            foreach (var m in moves) { Click(s, m.Substring(0, 2)); Click(s, m.Substring(2, 2)); }
        }

        /// <summary>
        /// The sprite name on the square, or null when the square is empty.
        /// </summary>
        static string At(Scene s, string square) => s.board.GetPieceSprite(BoardHelper.SquareIndexFromName(square))?.name;
        static string Title(Panel_EndGame e) => Get<TMP_Text>(e, "titleText").text;
        static bool Shown(Panel_EndGame e) => Get<GameObject>(e, "content").activeSelf;
        static string Prompt(Scene s) => s.prompts.GetComponentInChildren<TextMeshProUGUI>(true).text;

        [Fact]
        public void AsWhiteAgainstTheAIOnlyLegalMovesArePlayedAndTheAIReplies()
        {
            var s = Build();
            s.newGame.StartNewGame();
            Assert.Equal((1, 0), (PlayerPrefs.GetInt("Chess.StartNewGame.PlayWhite"), PlayerPrefs.GetInt("Chess.StartNewGame.Difficulty")));
            Assert.Equal((GameManager.PlayerType.Human, GameManager.PlayerType.AI, true), (s.gm.whitePlayerType, s.gm.blackPlayerType, s.board.whiteIsBottom));

            // e2e5 is not a legal pawn move and e7e5 moves a black piece on white's turn, so
            // neither is played.
            Play(s, "e2e5", "e7e5");
            Assert.Equal(0, s.B.AllGameMoves.Count);
            Play(s, "e2e4");
            Assert.Equal(("wP", null), (At(s, "e4"), At(s, "e2")));
            Assert.Contains("pieceMovement", StandIn.PlayedAudio);
            Await(() => s.B.AllGameMoves.Count == 2);
            Assert.True(s.B.IsWhiteToMove);
            // The square the AI's reply moved to now holds a black piece.
            Assert.True(At(s, BoardHelper.SquareNameFromIndex(s.B.AllGameMoves[1].TargetSquare))?.StartsWith("b"));
        }

        [Fact]
        public void AsBlackTheAIOpensAndTheBoardIsTurned()
        {
            var s = Build();
            Get<Toggle>(s.newGame, "blackToggle").isOn = true;
            Get<Toggle>(s.newGame, "whiteToggle").isOn = false;
            Get<Toggle>(s.newGame, "hardToggle").isOn = true;
            Get<Toggle>(s.newGame, "easyToggle").isOn = false;
            s.newGame.StartNewGame();
            // The hard toggle maps to Advanced; with white on top, square 0 is drawn at (3.5,
            // 3.5).
            Assert.Equal((AISettings.AIDifficulty.Advanced, false), (s.gm.aiSettings.difficulty, s.board.whiteIsBottom));
            Assert.Equal(new Vector3(3.5f, 3.5f, 0), s.board.GetSquarePosition(0));
            Await(() => s.B.AllGameMoves.Count == 1);
            Play(s, "b8c6");
            Await(() => s.B.AllGameMoves.Count == 3);
            Assert.Equal("bN", At(s, "c6"));
        }

        [Fact]
        public void PlayerVersusPlayerFromTheModeMenuEndsWithThePanelNamingTheWinner()
        {
            var s = Build(modeMenu: true);
            Assert.Equal((GameManager.PlayerType.Human, GameManager.PlayerType.Human), (s.gm.whitePlayerType, s.gm.blackPlayerType));

            // The fool's mate: black mates on the fourth move, so the player-versus-player panel
            // names black, no loss is counted against a human, and the hint button is off once the
            // game is over.
            Play(s, "f2f3", "e7e5", "g2g4", "d8h4");
            Assert.False(s.gm.IsGameRunning);
            Assert.True(Shown(s.pvpEnd));
            Assert.False(Shown(s.pvaiEnd));
            Assert.Equal("Black Wins", Title(s.pvpEnd));
            Assert.Equal(1, s.victories);
            Assert.Equal(0, ChessStatsManager.Instance.CurrentStats.losses);
            Assert.False(s.hintButton.GetComponent<Button>().interactable);
        }

        [Fact]
        public void WinsAndLossesAgainstTheAIAreCountedShownAndSounded()
        {
            var s = Build();
            s.testCases.LoadWinInOneTestPosition();
            Play(s, "a1a8");
            Assert.Equal(("You Win", "Wins: 1  Draws: 0  Losses: 0"), (Title(s.pvaiEnd), Get<TMP_Text>(s.pvaiEnd, "statsText").text));
            Assert.Equal(1, s.victories);
            Assert.Equal("checkmateResult", StandIn.PlayedAudio.Last());

            // Loading the next position hides the old end panel; the AI then finds its mate on its
            // own.
            s.testCases.LoadLoseInOneTestPosition();
            Assert.False(Shown(s.pvaiEnd));
            Await(() => !s.gm.IsGameRunning);
            Assert.Equal(("You Lose", "Wins: 1  Draws: 0  Losses: 1"), (Title(s.pvaiEnd), Get<TMP_Text>(s.pvaiEnd, "statsText").text));
            Assert.Equal("drawOrLossResult", StandIn.PlayedAudio.Last());
            // The AI's mate raises no victory event, so the count stays at the player's one win.
            Assert.Equal(1, s.victories);
        }

        [Fact]
        public void PromotionOffersEachPieceAndPlaysTheConfirmedOne()
        {
            var s = Build();
            s.testCases.LoadPromotionTestPosition();
            Play(s, "b7b8");
            var root = Get<GameObject>(s.promotion, "panelRoot");
            Assert.True(root.activeSelf);
            Assert.Equal("wQ", Get<Image>(s.promotion, "previewImage").sprite.name);
            // While the promotion choice is open, the preview starts on the queen, the target
            // square is marked yellow, and clicking elsewhere plays nothing.
            Assert.Equal(Color.yellow, s.board.GetSquareColour(BoardHelper.SquareIndexFromName("b8")));
            Click(s, "e1");
            Assert.Equal(0, s.B.AllGameMoves.Count);

            // Previous from the queen gives the bishop; two nexts pass the queen again and land on
            // the knight, which is the piece confirmed.
            s.promotion.ShowPreviousPromotion();
            Assert.Equal("wB", Get<Image>(s.promotion, "previewImage").sprite.name);
            s.promotion.ShowNextPromotion();
            s.promotion.ShowNextPromotion();
            s.promotion.ConfirmPromotion();
            Assert.False(root.activeSelf);
            Assert.Equal("wN", At(s, "b8"));
            Assert.Equal("pawnPromotion", StandIn.PlayedAudio.Last());
            Assert.Equal("Nice play!", Prompt(s));
        }

        [Fact]
        public void UndoTakesBackTheAIReplyWithTheMoveAndDropsAReplyStillBeingSought()
        {
            var s = Build();
            s.gm.StartPlayerVsAIAsWhite();
            Play(s, "e2e4");
            Await(() => s.B.AllGameMoves.Count == 2);
            // Undo after the AI's reply takes back both the reply and the player's move, back to
            // the start position.
            s.gm.UndoMove();
            Assert.Equal(FenUtility.StartPositionFEN, FenUtility.CurrentFen(s.B));
            Assert.Equal("wP", At(s, "e2"));

            // At Expert the search is still running when undo comes.
            s.gm.aiSettings.difficulty = AISettings.AIDifficulty.Expert;
            Play(s, "d2d4");
            Assert.True(s.gm.IsAIThinking);
            s.gm.UndoMove();
            // The sleep and the frames give a late reply time to arrive; the board must still be
            // the start position.
            Thread.Sleep(300);
            StandIn.Frames(3);
            Assert.Equal(FenUtility.StartPositionFEN, FenUtility.CurrentFen(s.B));
        }

        [Fact]
        public void HintSearchesOnAWorkerAndDrawsALegalArrowThatTheNextMoveClears()
        {
            var s = Build();
            s.gm.StartPlayerVsAIAsWhite();
            var button = s.hintButton.GetComponent<Button>();
            Assert.True(button.interactable);
            s.hintButton.RequestHint();
            // The button is off while the hint search runs and comes back on when it finishes.
            Assert.False(button.interactable);
            Await(() => button.interactable);
            var drawer = UnityEngine.Object.FindObjectOfType<ArrowDrawer>();
            var arrow = drawer.transform.GetChild(0).gameObject;
            // Arrows are named Arrow followed by the move's name, so stripping the prefix gives a
            // move to check and to play.
            string name = arrow.name.Substring("Arrow ".Length);
            Assert.Contains(name, s.gm.LegalMoves().Select(m => m.Name));

            Play(s, name);
            StandIn.Step();
            // Unity's overloaded == makes a destroyed object equal to null, which Assert.Null
            // would not see.
            Assert.True(arrow == null);
            s.hint.ShowKnightMoveHint();
            // The newest arrow is the last child of the drawer.
            Assert.Equal("Arrow b1c3", drawer.transform.GetChild(drawer.transform.childCount - 1).name);
        }

        [Fact]
        public void CapturedPiecesPromptsAndSoundsFollowTheGame()
        {
            var s = Build(modeMenu: true);
            StandIn.Seconds(5.1f);
            // While the mode menu is showing, no prompt appears even after five seconds.
            Assert.Equal("", Prompt(s));
            // Leaving the mode menu for a game between players unlocks the prompts.
            UnityEngine.Object.FindObjectOfType<Panel_GameModeSelection>().gameObject.SetActive(false);
            s.gm.StartPlayerVsPlayerGame();
            StandIn.Seconds(5.1f);
            Assert.Equal("White, it’s your move.", Prompt(s));
            Play(s, "e2e4", "d7d5", "e4d5");
            Assert.Equal("humanCapture", StandIn.PlayedAudio.Last());
            // e4 takes d5, a human capture, so the black-taken panel shows a black pawn while the
            // white-taken slot stays off.
            Assert.Equal(("bP", false), (s.blackTaken.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite?.name, s.whiteTaken.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled));
            Play(s, "d8d5", "f1b5");
            // Qd5 takes the white pawn and Bb5 gives check, so the prompt warns about the king.
            Assert.Equal("The King is in danger!", Prompt(s));
            Assert.Equal("wP", s.whiteTaken.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);

            // The two undos take back Bb5 and Qd5, so the white pawn leaves the white-taken panel
            // while the black pawn stays in its own.
            s.gm.UndoMove();
            s.gm.UndoMove();
            Assert.False(s.whiteTaken.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled);
            Assert.True(s.blackTaken.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled);
        }

        [Fact]
        public void AGameSavedOnPauseIsResumedOnTheNextLaunchAndAFinishedOneIsNot()
        {
            var s = Build();
            s.gm.StartPlayerVsAIAsBlack();
            Await(() => s.B.AllGameMoves.Count == 1);
            // Any legal reply will do; the first one is played.
            var reply = s.gm.LegalMoves()[0].Name;
            Play(s, reply);
            Await(() => s.B.AllGameMoves.Count == 3);
            string fen = FenUtility.CurrentFen(s.B);
            StandIn.Broadcast("OnApplicationPause", true);
            // Pausing writes the save, whose JSON holds the moveValues of the game.
            Assert.Contains("\"moveValues\"", PlayerPrefs.GetString(SaveKey));

            StandIn.Reset();
            // The saved game is resumed in place of the mode menu, which stays hidden.
            s = Build(modeMenu: true, startAutomatically: true);
            Assert.Equal(fen, FenUtility.CurrentFen(s.B));
            // The resumed game keeps white as the AI and the board turned.
            Assert.Equal((GameManager.PlayerType.AI, false), (s.gm.whitePlayerType, s.board.whiteIsBottom));
            Assert.False(UnityEngine.Object.FindObjectOfType<Panel_GameModeSelection>(true).gameObject.activeSelf);

            s.testCases.LoadWinInOneTestPosition();
            Play(s, "a1a8");
            StandIn.Broadcast("OnApplicationQuit");
            // Quitting after a finished game deletes the save, so the next launch does not resume
            // it.
            Assert.False(PlayerPrefs.HasKey(SaveKey));

            // A save whose moves are not legal is refused and deleted.
            PlayerPrefs.SetString(SaveKey, "{\"startFen\":\"" + FenUtility.StartPositionFEN + "\",\"moveValues\":[" + new Move(12, 36).Value + "]}");
            Assert.False(ChessGameSaveManager.Instance.TryLoadSavedGame());
            Assert.False(PlayerPrefs.HasKey(SaveKey));
        }

        [Fact]
        public void TestPositionsLoadTheirPlayersAndEndInTheirDraws()
        {
            var s = Build();
            s.testCases.LoadPvpStalemateInOneTestPosition();
            Assert.Equal(GameManager.PlayerType.Human, s.gm.blackPlayerType);
            // Player-versus-player position: the move stalemates black, shown on the
            // player-versus-player panel.
            Play(s, "b5b6");
            Assert.Equal("Stalemate", Title(s.pvpEnd));

            s.testCases.LoadInsufficientMaterialInOneTestPosition();
            Assert.Equal(GameManager.PlayerType.AI, s.gm.blackPlayerType);
            Play(s, "e1d2");
            // Against the AI, the drawn game is counted in the stats shown on the panel.
            Assert.Equal(("Draw", "Wins: 0  Draws: 1  Losses: 0"), (Title(s.pvaiEnd), Get<TMP_Text>(s.pvaiEnd, "statsText").text));

            s.testCases.LoadDoubleCheckTestPosition();
            Play(s, "e4f6");
            Assert.True(s.B.IsInCheck());
            // After a double check only king moves are legal, so every legal move starts on
            // KingSquare[1], the square of the checked king.
            Assert.All(s.gm.LegalMoves(), m => Assert.Equal(s.B.KingSquare[1], m.StartSquare));
        }
    }
}
