/*
 * Tests the puzzle scene's menus: the select popup and the end popup's routes, the hint flash, the
 * options toggles and their reload confirmation, the reset and exit modals, and the zoom
 * controller's limits and panning. Each test builds the scene through StartScene, calls buttons
 * and handlers directly, and steps frames with StandIn wherever an effect lands a frame or more
 * later.
 */
using System.Linq;
using Advent.Core;
using Templates.Games.Puzzle;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WhimsicalPuzzle;
using Xunit;

namespace Advent.Tests.WhimsicalPuzzle
{
    public class MenuTests : PuzzleTest
    {
        [Fact]
        public void TheSelectPopupListsThePuzzlesAndTheEndPopupSelectsAnotherOrGoesToTheHub()
        {
            Device("Desktop");
            StartScene("Forest", "Lake");
            // The first puzzle passed to StartScene is the one loaded at start.
            Assert.StartsWith("Forest", Board.name);

            Game.GameSelect();
            StandIn.Step();
            Assert.True(SelectPopup.gameObject.activeSelf);
            var buttons = SelectPopup.GetComponentsInChildren<Button>();
            // The buttons appear in the order the puzzles were given to StartScene.
            Assert.Equal(new[] { "Forest", "Lake" }, buttons.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));

            buttons[1].onClick.Invoke();
            StandIn.Step();
            Assert.StartsWith("Lake", Board.name);
            // Exactly one board is left in the container, so choosing a puzzle replaces the old
            // board instead of adding another.
            Assert.Single(BoardContainer.GetComponentsInChildren<Templates.Games.Puzzle.BoardManager>());
            Assert.False(SelectPopup.gameObject.activeSelf);

            // A is moved away from its slot. DevEndGame then puts A back on SlotA at (100,100) as
            // it ends the game.
            Drag(Piece("A"), new Vector3(500, 500));
            Game.DevEndGame();
            Assert.Equal(new Vector3(100, 100, 0), Piece("A").transform.position);
            Assert.True(EndPopup.gameObject.activeSelf);
            EndPopup.OnSelectPuzzleClicked();
            StandIn.Step();
            Assert.True(SelectPopup.gameObject.activeSelf);
            Assert.Contains("Lake", SelectPopup.GetComponentsInChildren<Button>().Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));

            // Picks a puzzle again, ends it, and leaves through Done Playing, which loads
            // MainScene.
            SelectPopup.SelectFirstGame();
            Game.DevEndGame();
            EndPopup.OnDonePlayingClicked();
            StandIn.Step();
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheSelectPopupReopenedAfterAWinListsEachPuzzleOnce()
        {
            StartScene("Forest", "Lake");
            Game.GameSelect();
            StandIn.Step();
            SelectPopup.GetComponentsInChildren<Button>()[1].onClick.Invoke();
            Drag(Piece("A"), new Vector3(100, 100));
            // A and B on their slots win the Lake puzzle.
            Drag(Piece("B"), new Vector3(200, 100));

            EndPopup.OnSelectPuzzleClicked();
            StandIn.Step();
            // Two puzzles give exactly two buttons, so reopening after a win does not add the list
            // a second time.
            Assert.Equal(2, SelectPopup.GetComponentsInChildren<Button>().Length);
        }

        [Fact]
        public void FlashHintFadesTheGuideImageInAndHidesItAgain()
        {
            StartScene("Forest");
            Assert.False(Hint.activeSelf);

            UI.ShowHint();
            // After 1.2 seconds the hint is fully faded in (alpha above 0.9). After 3 more seconds
            // it is hidden again.
            StandIn.Seconds(1.2f);
            Assert.True(Hint.activeSelf);
            Assert.True(Hint.GetComponent<Image>().color.a > 0.9f);
            StandIn.Seconds(3f);
            Assert.False(Hint.activeSelf);
        }

        [Fact]
        public void OptionsSaveTheHintAtOnceAndTheSnappingOnlyAfterConfirmingAReload()
        {
            StartScene("Forest");
            var window = new GameObject("Window");
            // The options popup is built by hand with separate On and Off toggles for the hint and
            // for snapping. ModalWindow is the window that is hidden while the reset modal is
            // shown.
            var options = Make<OptionsPopup>(setup: o =>
            {
                o.ShowHintOn = Child(o.transform, "HintOn").AddComponent<Toggle>();
                o.ShowHintOff = Child(o.transform, "HintOff").AddComponent<Toggle>();
                o.SnappableOn = Child(o.transform, "SnapOn").AddComponent<Toggle>();
                o.SnappableOff = Child(o.transform, "SnapOff").AddComponent<Toggle>();
                o.game = Game;
                Set(o, "ModalWindow", window);
                Set(o, "overlay", new GameObject("Overlay"));
                Set(o, "_resetModal", ResetModal);
            });
            StandIn.Step();
            // The snapping On toggle starts checked.
            Assert.True(options.SnappableOn.isOn);
            UI.ShowOptions();
            Assert.True(Get<GameObject>(UI, "_gameOptionsPopup").activeSelf);

            options.ShowHintOn.isOn = true;
            StandIn.Seconds(1.2f);
            // The hint choice is written to PlayerPrefs as soon as the toggle changes, and the
            // hint shows at once.
            Assert.Equal(1, PlayerPrefs.GetInt("WHIMSICAL_PUZZLE_HINT"));
            Assert.True(Hint.activeSelf);

            // Turning snapping off first opens the reset modal and hides the window. Cancelling
            // brings the window back, re-checks On, and leaves the snapping key unwritten.
            options.SnappableOff.isOn = true;
            Assert.True(ResetModal.gameObject.activeSelf);
            Assert.False(window.activeSelf);
            ResetModal.OnCancelButtonClicked();
            Assert.True(window.activeSelf);
            Assert.True(options.SnappableOn.isOn);
            Assert.False(PlayerPrefs.HasKey("WHIMSICAL_PUZZLE_SNAPPABLE"));

            options.SnappableOff.isOn = true;
            // Confirming writes 0 and reloads the scene, which destroys the UI manager; Unity's ==
            // null reports true for the destroyed object.
            ResetModal.OnConfirmButtonClicked();
            StandIn.Step();
            Assert.Equal(0, PlayerPrefs.GetInt("WHIMSICAL_PUZZLE_SNAPPABLE"));
            Assert.True(UI == null);

            // The reloaded board reads both saved options.
            StartScene("Forest");
            Assert.True(Hint.activeSelf);
            // With snapping saved as off, a drop exactly on SlotA does not lock the piece.
            Drag(Piece("A"), new Vector3(100, 100));
            Assert.False(Piece("A").IsOnFinalPosition);
        }

        [Fact]
        public void ResetAndExitAskFirstThenReloadTheSceneOrGoToTheLastHub()
        {
            Device("Desktop");
            StartScene("Forest");
            // Cancel keeps the scene; the UI manager is still there a frame later.
            UI.ShowResetConfirmModal();
            Assert.True(ResetModal.gameObject.activeSelf);
            ResetModal.OnCancelButtonClicked();
            StandIn.Step();
            Assert.False(UI == null);

            UI.ShowResetConfirmModal();
            // Confirm reloads, and the active scene becomes "Boot".
            ResetModal.OnConfirmButtonClicked();
            StandIn.Step();
            Assert.True(UI == null);
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);

            StartScene("Forest");
            UI.ShowExitModal();
            Assert.True(ExitModal.gameObject.activeSelf);
            // Exit's confirm goes to MainScene.
            ExitModal.OnConfirmButtonClicked();
            StandIn.Step();
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ZoomStaysWithinItsLimitsAndPanningIsClampedAndPausedWhileAPieceIsDragged()
        {
            // The zoom test makes its own event system, a camera tagged MainCamera, and a bare
            // board transform.
            Make<EventSystem>();
            Make<Camera>(setup: c => c.gameObject.tag = "MainCamera");
            var board = new GameObject("Board").transform;
            var zoom = Make<ZoomController>(setup: z => z._boardContainer = board);
            StandIn.Step();

            // Fifteen zoom-ins stop at about 2, and the board's scale follows currentZoom to three
            // decimals.
            for (int i = 0; i < 15; i++) zoom.ZoomIn();
            StandIn.Seconds(0.2f);
            Assert.InRange(zoom.currentZoom, 1.89f, 2.0001f);
            Assert.Equal(zoom.currentZoom, board.localScale.x, 3);
            // Fifteen zoom-outs stop at about 1.
            for (int i = 0; i < 15; i++) zoom.ZoomOut();
            StandIn.Seconds(0.2f);
            Assert.InRange(zoom.currentZoom, 0.9999f, 1.1f);

            // Holding the mouse and moving it from x 500 to x -5000 pans the board left, but the
            // pan stops at x -100.
            Input.mousePosition = new Vector3(500, 500);
            Input.SetKey(KeyCode.Mouse0, true);
            StandIn.Step();
            Input.mousePosition = new Vector3(-5000, 500);
            StandIn.Step();
            Assert.InRange(board.position.x, -100.01f, -99.99f);

            // Once a piece drag has started, moving the mouse the other way no longer pans the
            // board.
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.PuzzlePieceDragStarted, null);
            Input.mousePosition = new Vector3(5000, 500);
            StandIn.Step();
            Assert.InRange(board.position.x, -100.01f, -99.99f);

            // When play ends, the board animates back to the origin at scale 2 within 2.1 seconds.
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.PlayStateEnded, null);
            StandIn.Seconds(2.1f);
            Assert.Equal(Vector3.zero, board.position);
            Assert.Equal(2f, board.localScale.x, 3);
        }
    }
}
