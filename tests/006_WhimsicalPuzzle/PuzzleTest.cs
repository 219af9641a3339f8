/*
 * Builds the puzzle scene that the WhimsicalPuzzle tests share. StartScene makes an assets object
 * with one board prefab per puzzle name and a select-button prefab, then the UI manager with its
 * child objects, popups and modals, then the state machine, and steps one frame. Board, Piece,
 * Slot and Hint look objects up by path under whatever board the container holds at that moment,
 * so they find the new board after a reload or Play Again. Drag presses a piece, moves the
 * pointer, lets a frame run, and releases.
 */
using System.Collections.Generic;
using Advent.Core;
using Templates.Games.Puzzle;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WhimsicalPuzzle;
using GameStateMachine = WhimsicalPuzzle.GameStateMachine;
using PuzzlePieceController = WhimsicalPuzzle.PuzzlePieceController;

namespace Advent.Tests.WhimsicalPuzzle
{
    /// <summary>
    /// Builds the puzzle scene: the state machine, the UI with its popups, timer and modals, and a
    /// two-piece board prefab per puzzle (piece A belongs left of piece B; each has its board slot
    /// and a slot on the other piece where it can join).
    /// </summary>
    public abstract class PuzzleTest : EngineTest
    {
        protected GameStateMachine Game;
        protected Whimsical_UIManager UI;
        protected Transform BoardContainer;
        protected GameEndPopup EndPopup;
        protected GameTypeSelectPopup SelectPopup;
        protected TimersView Timers;
        protected ConfirmModal ResetModal, ExitModal;

        protected PuzzleTest()
        {
            // xUnit makes a new test class instance for each test, so this static reset runs
            // before every test.
            Templates.Games.Puzzle.GameStateMachine.DiscardSelectedGameType();
        }

        protected void StartScene(params string[] puzzles)
        {
            // One asset entry per puzzle name, in the given order; the select popup lists its
            // buttons in this order.
            var assets = ScriptableObject.CreateInstance<GameTypeAssetsSO>();
            assets.GameTypesAssets = new List<global::WhimsicalPuzzle.GameTypeAssetsDTO>();
            foreach (var name in puzzles)
                assets.GameTypesAssets.Add(new global::WhimsicalPuzzle.GameTypeAssetsDTO { GameName = name, BoardPrefab = BoardPrefab(name) });
            // The select-button prefab has a button, an icon image, and a child Label text, which
            // the menu tests read to find each puzzle's name.
            StandIn.Prefab("SelectBtn", go =>
            {
                var btn = go.AddComponent<global::WhimsicalPuzzle.GameTypeSelectBtn>();
                Set(btn, "_button", go.AddComponent<Button>());
                Set(btn, "IconImg", go.AddComponent<Image>());
                Set(btn, "_text", Child(go.transform, "Label").AddComponent<TextMeshProUGUI>());
                assets.GameTypeSelectBtnPrefab = btn;
            });

            // Boards are instantiated under this container; Board reads the current one from here.
            BoardContainer = new GameObject("BoardContainer").transform;
            var onboarding = Make<OnboardingManager>();
            UI = Make<Whimsical_UIManager>("UI", u =>
            {
                // Each plain UI field gets its own child object, named after the field.
                foreach (var f in new[] { "_resetButton", "_hintButton", "_backButtonMenu", "_backButtonGame", "_gameUI", "_optionsButton" })
                    Set(u, f, Child(u.transform, f));
                Set(u, "_gameOptionsPopup", Child(u.transform, "Options", false));
                Timers = Child(u.transform, "Timers").AddComponent<TimersView>();
                Set(Timers, "_currentTimeTxt", Child(Timers.transform, "Time").AddComponent<TextMeshProUGUI>());
                Set(Timers, "_bestTimeTxt", Child(Timers.transform, "Best").AddComponent<TextMeshProUGUI>());
                Set(u, "_timersView", Timers);
                EndPopup = Child(u.transform, "EndPopup", false).AddComponent<GameEndPopup>();
                // The end text sits on the popup's own object, which is where EndText reads it.
                Set(EndPopup, "_timeTxt", EndPopup.gameObject.AddComponent<TextMeshProUGUI>());
                Set(u, "_gameEndPopup", EndPopup);
                SelectPopup = Child(u.transform, "SelectPopup", false).AddComponent<GameTypeSelectPopup>();
                Set(SelectPopup, "_gameTypesContainer", Child(SelectPopup.transform, "Types").transform);
                Set(u, "_gameSelectPopup", SelectPopup);
                Set(u, "_resetModal", ResetModal = Child(u.transform, "ResetModal", false).AddComponent<ConfirmModal>());
                Set(u, "_exitModal", ExitModal = Child(u.transform, "ExitModal", false).AddComponent<ConfirmModal>());
                Set(u, "_sceneNavigation", u.gameObject.AddComponent<SceneNavigationComponent>());
                // The prefix for saved best times, giving keys such as "Whimsy_Forest".
                Set(u, "_gamePrefKey", "Whimsy");
            });
            Game = Make<GameStateMachine>("Game", g =>
            {
                // The select state gets the puzzle assets. The playable state gets the board
                // container and the onboarding manager.
                Set(g, "_gameSelectStateDTO", new GameSelectStateDTO { GameTypeAssetsSO = assets });
                Set(g, "_gamePlayableStateDTO", new PlayableStateDTO { BoardContainer = BoardContainer, OnboardingManager = onboarding });
            });
            StandIn.Step();
        }

        /// <summary>Slots at (100,100) and (200,100); pieces authored there, scattered around (1000,1000) on start.</summary>
        static Templates.Games.Puzzle.BoardManager BoardPrefab(string name)
        {
            // Assigned inside the prefab callback and returned once StandIn.Prefab has returned.
            global::WhimsicalPuzzle.BoardManager board = null;
            StandIn.Prefab(name, go =>
            {
                board = go.AddComponent<global::WhimsicalPuzzle.BoardManager>();
                var slots = Child(go.transform, "Slots").transform;
                var pieces = Child(go.transform, "Pieces").transform;
                var hint = Child(go.transform, "Hint");
                hint.AddComponent<Image>();
                var area = Child(pieces, "Spread").AddComponent<RectTransform>();
                // The scatter area is at local (1000,1000), so pieces start far from the slots.
                area.localPosition = new Vector3(1000, 1000);
                var slotA = Child(slots, "SlotA").AddComponent<BoardSlotController>();
                var slotB = Child(slots, "SlotB").AddComponent<BoardSlotController>();
                slotA.transform.localPosition = new Vector3(100, 100);
                slotB.transform.localPosition = new Vector3(200, 100);
                var a = Child(pieces, "A").AddComponent<PuzzlePieceController>();
                var b = Child(pieces, "B").AddComponent<PuzzlePieceController>();
                // Each piece is authored on its own slot.
                a.transform.localPosition = slotA.transform.localPosition;
                b.transform.localPosition = slotB.transform.localPosition;
                // AOnB, 100 left of B, is where A joins B. BOnA, 100 right of A, is where B joins
                // A.
                var aOnB = Child(b.transform, "AOnB").AddComponent<PuzzleSlotController>();
                var bOnA = Child(a.transform, "BOnA").AddComponent<PuzzleSlotController>();
                aOnB.transform.localPosition = new Vector3(-100, 0);
                bOnA.transform.localPosition = new Vector3(100, 0);
                // Each piece's list holds its board slot first, then its joining slot on the other
                // piece.
                a.BoardSlotPairs = new List<BoardSlotController> { slotA, aOnB };
                b.BoardSlotPairs = new List<BoardSlotController> { slotB, bOnA };
                Set(board, "_puzzlePiecesContainer", pieces);
                Set(board, "_boardSlotsContainer", slots);
                Set(board, "_hintImage", hint);
                Set(board, "_randomPiecesSpreadAreas", new List<RectTransform> { area });
            });
            return board;
        }

        protected Templates.Games.Puzzle.BoardManager Board => BoardContainer.GetComponentInChildren<Templates.Games.Puzzle.BoardManager>();
        protected PuzzlePieceController Piece(string name) => Board.transform.Find("Pieces/" + name).GetComponent<PuzzlePieceController>();
        protected BoardSlotController Slot(string name) => Board.transform.Find("Slots/" + name).GetComponent<BoardSlotController>();
        protected GameObject Hint => Board.transform.Find("Hint").gameObject;

        /// <summary>Presses the piece, moves the pointer to a point, lets a frame run and releases.</summary>
        protected static void Drag(PuzzlePieceController piece, Vector3 to, float seconds = 0f)
        {
            // The pointer is put on the piece before the press, so the drag starts from where the
            // piece is.
            Input.mousePosition = piece.transform.position;
            piece.OnPointerDown(new PointerEventData(EventSystem.current));
            // Holds the piece for the given time; the default of 0 holds it for no added time.
            StandIn.Seconds(seconds);
            Input.mousePosition = to;
            // One frame with the pointer at the target lets the piece follow before OnPointerUp
            // drops it there.
            StandIn.Step();
            piece.OnPointerUp(new PointerEventData(EventSystem.current));
        }

        protected string EndText => EndPopup.GetComponent<TextMeshProUGUI>().text;
    }
}
