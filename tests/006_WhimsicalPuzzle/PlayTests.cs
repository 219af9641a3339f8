/*
 * Plays whole rounds on the two-piece board of PuzzleTest. The tests cover drops on board slots
 * and onto the other piece, the snap distance, snapping turned off, the best time, and Play Again.
 * Drag's seconds argument is how long a piece is held; the tests use it, together with waits, to
 * set the round time that the end text reports. Best times are stored under the UI's "Whimsy"
 * prefix plus the puzzle name, for example "Whimsy_Forest".
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using WhimsicalPuzzle;
using Xunit;

namespace Advent.Tests.WhimsicalPuzzle
{
    public class PlayTests : PuzzleTest
    {
        [Fact]
        public void PiecesDroppedOnTheirSlotsLockAndTheLastOneWinsWithTheTimeAndBestSaved()
        {
            StartScene("Forest");
            var a = Piece("A");
            var b = Piece("B");
            bool victory = false;
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", e => victory = true);
            // Pieces start scattered around the spread area near x 1000, not on their slots.
            Assert.InRange(a.transform.position.x, 950, 1050);
            StandIn.Seconds(5);
            // After 5 seconds the timer still reads 00:00, before any piece has been picked up.
            Assert.Equal("00:00", Timers.CurrentTime);

            // (110,95) is close to SlotA at (100,100), so A locks exactly onto the slot. A is held
            // for 1.5 seconds.
            Drag(a, new Vector3(110, 95), 1.5f);
            Assert.True(a.IsOnFinalPosition);
            Assert.Equal(new Vector3(100, 100, 0), a.transform.position);
            Assert.Same(a, Slot("SlotA").AssignedPuzzlePiece);
            Assert.False(EndPopup.gameObject.activeSelf);

            StandIn.Seconds(1.5f);
            Drag(b, new Vector3(190, 100));
            Assert.True(b.IsOnFinalPosition);
            Assert.True(EndPopup.gameObject.activeSelf);
            Assert.True(victory);
            // 1.5 seconds of holding plus 1.5 seconds of waiting make 00:03. With no earlier best,
            // that time also becomes the best and is saved as 3.
            Assert.Equal("Time: 00:03 | Best Time: 00:03", EndText);
            Assert.Equal(3, PlayerPrefs.GetInt("Whimsy_Forest"));
            Assert.True(Hint.activeSelf);
        }

        [Fact]
        public void APieceDroppedOnItsNeighbourJoinsItAndTheGroupDragsTogetherUntilAllAreJoined()
        {
            StartScene("Forest");
            Make<WhimsySFX>(setup: s =>
            {
                // The snap and win clips, played through SFXPlayer, are what StandIn.PlayedAudio
                // is checked against.
                s.snap = AudioClip.Create("snap", 1, 1, 44100, false);
                s.win = AudioClip.Create("win", 1, 1, 44100, false);
            });
            Make<SFXPlayer>(setup: p => Set(p, "interruptableSFXPrefab", StandIn.Prefab("Source", g => g.AddComponent<AudioSource>())));
            var a = Piece("A");
            var b = Piece("B");

            // The drop point is 90 left of B and 5 off its line. That is near AOnB, 100 left of B,
            // so A snaps exactly onto it.
            Drag(a, b.transform.position + new Vector3(-90, 5));
            Assert.Equal(b.transform.position + new Vector3(-100, 0), a.transform.position);
            Assert.True(a.ConnectedToAllPieces);
            Assert.Contains(b, a._links);
            Assert.Contains("snap", StandIn.PlayedAudio);
            Assert.False(EndPopup.gameObject.activeSelf);

            // B carries A along; on release B joins A too, so every piece is joined.
            Drag(b, new Vector3(600, 600));
            // A moves with B and stays 100 to its left: B dropped at (600,600) puts A at
            // (500,600).
            Assert.Equal(new Vector3(500, 600, 0), a.transform.position);
            Assert.True(b.ConnectedToAllPieces);
            Assert.True(EndPopup.gameObject.activeSelf);
            Assert.Contains("win", StandIn.PlayedAudio);
        }

        [Fact]
        public void APieceDroppedOnAnotherPiecesSlotOrBeyondTheSnapDistanceStaysLoose()
        {
            StartScene("Forest");
            var a = Piece("A");

            // (200,100) is B's slot, so A stays exactly where it was dropped and SlotB stays
            // empty.
            Drag(a, new Vector3(200, 100));
            Assert.False(a.IsOnFinalPosition);
            Assert.Equal(new Vector3(200, 100, 0), a.transform.position);
            Assert.Null(Slot("SlotB").AssignedPuzzlePiece);

            // 51 units from SlotA is too far to snap, while 11 units snapped in the first test.
            Drag(a, new Vector3(100, 151));
            Assert.False(a.IsOnFinalPosition);
            Assert.Null(Slot("SlotA").AssignedPuzzlePiece);
        }

        [Fact]
        public void WithSnappingOffTheBoardSlotsAreIgnored()
        {
            // Snapping is saved as off before the scene loads.
            PlayerPrefs.SetInt("WHIMSICAL_PUZZLE_SNAPPABLE", 0);
            StartScene("Forest");
            var a = Piece("A");

            Drag(a, new Vector3(100, 100));
            Assert.False(a.IsOnFinalPosition);
        }

        [Fact]
        public void ASlowerWinKeepsTheSavedBestTime()
        {
            // An earlier best of 2 seconds is already saved.
            PlayerPrefs.SetInt("Whimsy_Forest", 2);
            StartScene("Forest");

            Drag(Piece("A"), new Vector3(100, 100), 2.5f);
            Drag(Piece("B"), new Vector3(200, 100), 1f);
            // This round takes longer than 2 seconds, so the shown and saved best stay at 2.
            Assert.Equal("Time: 00:03 | Best Time: 00:02", EndText);
            Assert.Equal(2, PlayerPrefs.GetInt("Whimsy_Forest"));
        }

        [Fact]
        public void PlayAgainBuildsAFreshBoardAndTimesTheNewRound()
        {
            StartScene("Forest");
            Drag(Piece("A"), new Vector3(100, 100), 1.5f);
            Drag(Piece("B"), new Vector3(200, 100), 1.5f);
            var firstBoard = Board;

            EndPopup.OnPlayAgainClicked();
            StandIn.Step();
            // Play Again destroys the old board and builds a new one, with loose pieces and the
            // timer back at 00:00.
            Assert.True(firstBoard == null);
            Assert.False(EndPopup.gameObject.activeSelf);
            Assert.False(Piece("A").IsOnFinalPosition);
            Assert.Equal("00:00", Timers.CurrentTime);

            // The second round counts again and saves its better time.
            Drag(Piece("A"), new Vector3(100, 100), 1f);
            Drag(Piece("B"), new Vector3(200, 100), 1f);
            Assert.True(EndPopup.gameObject.activeSelf);
            // 1 plus 1 seconds held makes 00:02, which beats the first round's 00:03 and is saved
            // as the new best.
            Assert.Equal("Time: 00:02 | Best Time: 00:02", EndText);
            Assert.Equal(2, PlayerPrefs.GetInt("Whimsy_Forest"));
        }

        [Fact]
        public void PlayAgainAfterAWinStartsAnUnzoomedBoard()
        {
            StartScene("Forest");
            Make<EventSystem>();
            // The zoom controller works on the real board container, so the win zoom acts on it.
            var zoom = Make<ZoomController>(setup: z => z._boardContainer = BoardContainer);
            StandIn.Step();
            zoom.ZoomIn();
            Drag(Piece("A"), new Vector3(100, 100));
            Drag(Piece("B"), new Vector3(200, 100));
            StandIn.Seconds(1f);                    // the win zoom is under way

            EndPopup.OnPlayAgainClicked();
            StandIn.Seconds(2f);
            // Play Again during the win zoom leaves both the scale and currentZoom at 1 after 2
            // seconds.
            Assert.Equal((1f, 1f), (BoardContainer.localScale.x, zoom.currentZoom));
        }
    }
}
