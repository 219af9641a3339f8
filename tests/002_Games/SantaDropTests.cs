/*
 * Runs the Santa Drop merging game with its scene built in code. Build clears the static delegate
 * fields of GameManager and PieceDropper and can put a save string into PlayerPrefs. It then swaps
 * every piece prefab in the Resources GameConfig for a generated one, makes the camera, dropper,
 * lose and warning zones, UI, power-ups and game manager, and runs one frame. Private fields are
 * wired by name through Set and read through Get. Pieces move only when a test places them and
 * calls OnCollisionEnter2D.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Advent.Core;
using Advent.Games.SantaDrop;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Games
{
    /// <summary>The Santa Drop scene: camera, dropper, lose and warning zones, UI with its modals, the two power-ups and the
    /// piece prefabs of the Resources GameConfig. Pieces fall by the test moving them and calling the collision, as physics would.</summary>
    public class SantaDropTests : EngineTest
    {
        GameManager Game;
        UIManager UI;
        PieceDropper Dropper;
        FreePiecePowerup FreePowerup;
        DestroyOnePowerup DestroyPowerup;
        GameObject GameOver;
        ConfirmModal ExitModal, RestartModal;
        TextMeshProUGUI Score, Santas, GameOverScore;
        Camera Cam;

        /// <summary>
        /// Each piece's animator override holds one 0.5-second clip named from type + 1; for
        /// example, type 3 gets "Piece4_Out". The merge tests wait 0.5 s or more before checking
        /// the result.
        /// </summary>
        static GameObject Piece(int type) => StandIn.Prefab("Piece" + type, g =>
        {
            g.AddComponent<SpriteRenderer>();
            g.AddComponent<Rigidbody2D>();
            g.AddComponent<CircleCollider2D>();
            g.AddComponent<Animator>().runtimeAnimatorController = new AnimatorOverrideController
            { animationClips = new[] { new AnimationClip { name = $"Piece{type + 1}_Out", length = 0.5f } } };
            new GameObject("Face").transform.SetParent(g.transform);
            // Type 10 is the Santa, which gets its own component.
            if (type == 10) g.AddComponent<SantaGamePiece>(); else g.AddComponent<GamePiece>();
        });

        /// <summary>A saved game as SaveManager stores it: pieces (type, x, y) lying in the box.</summary>
        static string SaveJson(int held, int score, int progress, params (int type, float x, float y)[] pieces) => FormattableString.Invariant(
            $"{{\"score\":{score},\"santas\":0,\"currentlyHeldPieceType\":{held},\"nextPieceType\":0,\"currentBiggestFruitSpawn\":1,\"freePieceProgress\":{progress},\"destroyOneProgress\":{progress},\"gamePieces\":[")
            + string.Join(",", pieces.Select(p => FormattableString.Invariant($"{{\"type\":{p.type},\"position\":{{\"x\":{p.x},\"y\":{p.y},\"z\":0}},\"rotation\":{{\"x\":0,\"y\":0,\"z\":0,\"w\":1}}}}"))) + "]}";

        void Build(string save = null)
        {
            // The delegate fields are static and outlive a scene, so clearing them stops handlers
            // from an earlier Build being called again.
            foreach (var t in new[] { typeof(GameManager), typeof(PieceDropper) })
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType))) f.SetValue(null, null);
            if (save != null) PlayerPrefs.SetString("SantaDropSave", save);
            var config = Resources.Load<GameConfig>("SantaDrop/GameConfig");
            // The loaded GameConfig asset is changed in place, and every Build sets these values
            // again.
            config.BiggestInitialPieceToSpawn = 1; // every new piece is the smallest
            for (int i = 0; i < config.GamePieceData.Length; i++) config.GamePieceData[i].GamePiecePrefab = Piece(i);
            // The free piece uses type -1, so its clip is named "Piece0_Out".
            config.FreePieceData.GamePiecePrefab = Piece(-1);

            Cam = Make<Camera>("Main Camera", c => { c.tag = "MainCamera"; c.transform.position = new Vector3(0, 0, -10); });
            Make<EventSystem>();
            Dropper = Make<PieceDropper>("Dropper", d =>
            {
                d.transform.position = new Vector3(0, 4);
                // The dropper moves along x from -3 to 3 at a fixed y of 4, at 2 units per second.
                Set(d, "minXPosition", -3f); Set(d, "maxXPosition", 3f); Set(d, "minYPosition", 4f); Set(d, "maxYPosition", 4f); Set(d, "dropperSpeed", 2f);
            });
            // The lose zone is a trigger spanning y from 2.3 to 3.3, so a piece saved at y 2.8
            // sits inside it.
            var lose = Make<BoxCollider2D>("LoseZone", b => { b.transform.position = new Vector3(0, 2.8f); b.size = new Vector2(8, 1); b.isTrigger = true; });
            var warning = Make<BoxCollider2D>("WarningZone", b => { b.transform.position = new Vector3(0, 1.5f); b.size = new Vector2(8, 1); b.gameObject.AddComponent<WarningArea>(); });
            TextMeshProUGUI Text(Transform p) => Child(p, "Text").AddComponent<TextMeshProUGUI>();
            UI = Make<UIManager>("UI", u =>
            {
                Set(u, "NextPieceIcon", Child(u.transform, "Next").AddComponent<SpriteRenderer>());
                Set(u, "scoreText", Score = Text(u.transform)); Set(u, "santaText", Santas = Text(u.transform));
                Set(u, "gameOverContainer", GameOver = Child(u.transform, "GameOver"));
                Set(u, "gameOverScoreText", GameOverScore = Text(GameOver.transform)); Set(u, "gameOverSantasText", Text(GameOver.transform));
                Set(u, "exitConfirmModal", ExitModal = Child(u.transform, "Exit", false).AddComponent<ConfirmModal>());
                Set(u, "restartConfirmModal", RestartModal = Child(u.transform, "Restart", false).AddComponent<ConfirmModal>());
            });
            FreePowerup = Make<FreePiecePowerup>("Free", p => { p.gameObject.AddComponent<Animator>(); Set(p, "myImage", p.gameObject.AddComponent<Image>()); });
            DestroyPowerup = Make<DestroyOnePowerup>("DestroyOne", p => Set(p, "myImage", p.gameObject.AddComponent<Image>()));
            Game = Make<GameManager>("Game", g =>
            {
                Set(g, "Dropper", Dropper); Set(g, "UIManager", UI); Set(g, "loseAreaCollider", lose); Set(g, "warningAreaCollider", warning);
                Set(g, "gameConfig", config); Set(g, "freePiecePowerup", FreePowerup); Set(g, "destroyOnePowerup", DestroyPowerup);
                Set(g, "SparkleFX", StandIn.Prefab("Sparkle"));
            });
            // One frame runs Start, which loads any save and gives the dropper its first piece.
            StandIn.Step();
        }

        /// <summary>
        /// Held is null from a drop until the dropper takes its next piece.
        /// </summary>
        GamePiece Held => Get<GamePiece>(Dropper, "currentlyHeldPiece");
        List<GamePiece> Pieces => Get<List<GamePiece>>(Game, "gamePieces");
        /// <summary>
        /// Space is down for exactly one frame, and the release is set without running another
        /// frame.
        /// </summary>
        void Drop() { Input.SetKey(KeyCode.Space, true); StandIn.Step(); Input.SetKey(KeyCode.Space, false); }
        /// <summary>
        /// The Collision2D carries only the other collider, which is all the test supplies to the
        /// private handler.
        /// </summary>
        static void Hit(GamePiece piece, Component other) => Call(piece, "OnCollisionEnter2D", new Collision2D { collider = other.GetComponent<Collider2D>() });
        /// <summary>
        /// Without a piece to land on, a new BoxCollider2D named "Floor" is the contact.
        /// </summary>
        void Land(GamePiece piece, float x, float y, Component on = null)
        {
            piece.transform.position = new Vector3(x, y);
            Hit(piece, on ?? Make<BoxCollider2D>("Floor"));
        }
        void ClickAt(Vector3 world)
        {
            Input.mousePosition = Cam.WorldToScreenPoint(world);
            // The press and the release each get their own frame.
            Input.SetKey(KeyCode.Mouse0, true); StandIn.Step(); Input.SetKey(KeyCode.Mouse0, false); StandIn.Step();
        }

        [Fact]
        public void DroppedPiecesLandAndTwoEqualOnesMergeIntoTheNextTypeForItsPoints()
        {
            Build();
            var a = Held;
            // A held piece is tagged and not simulated until it is dropped.
            Assert.Equal(("TaggedObject", false), (a.tag, a.MyRigidbody.simulated));
            Input.SetKey(KeyCode.D, true);
            StandIn.Seconds(0.5f);
            Input.SetKey(KeyCode.D, false);
            // 2 units per second for 0.5 seconds moves the piece from x = 0 to x = 1.
            Assert.Equal(1f, a.transform.position.x, 1);
            Drop();
            Assert.True(a.MyRigidbody.simulated);
            Assert.Null(Held);
            Land(a, 0, -3.5f);
            // Landing clears the tag that marked the piece as still falling.
            Assert.Equal("Untagged", a.tag);

            var b = Held; Drop(); Land(b, 0, -2.5f, a);
            // Two type 0 pieces merge for 3 points, and the dropper already holds a new piece.
            Assert.Equal("3", Score.text);
            Assert.NotNull(Held);
            StandIn.Seconds(0.5f);
            // Unity's overloaded == reports a destroyed object as null.
            Assert.True(a == null && b == null);
            var merged = Pieces.Single(p => p.Type == 1);
            // The merged piece appears at the midpoint of (0, -3.5) and (0, -2.5), which is (0,
            // -3).
            Assert.Equal((new Vector3(0, -3, 0), true), (merged.transform.position, merged.MyRigidbody.simulated));
        }

        [Fact]
        public void OnlyEqualTypesMergeAndEachPairOnlyOnce()
        {
            Build(SaveJson(0, 0, 0, (0, -1, -3), (1, 0, -3), (0, 1, -3)));
            // Saved pieces keep their order in gamePieces: type 0, type 1, type 0.
            var (a, b, c) = (Pieces[0], Pieces[1], Pieces[2]);
            // A type 0 touching a type 1 neither merges nor scores.
            Hit(a, b);
            Assert.Equal("0", Score.text);
            Hit(a, c);
            Hit(c, a); // the engine reports the contact to both bodies
            Assert.Equal("3", Score.text);
            StandIn.Seconds(0.5f);
            Assert.Equal(new[] { 1, 0, 1 }, Pieces.Select(p => p.Type)); // b, the held piece, the merged one
        }

        [Fact]
        public void MergingTheSecondBiggestMakesASantaThatIsCountedAndFliesAway()
        {
            // Merging two type 9 pieces scores 66 and counts a Santa.
            Build(SaveJson(0, 0, 0, (9, -1, -3), (9, 0, -3)));
            Hit(Pieces[0], Pieces[1]);
            Assert.Equal(("66", "1"), (Score.text, Santas.text));
            StandIn.Step();
            var santa = UnityEngine.Object.FindObjectsOfType<SantaGamePiece>().Single();
            // The Santa appears at (0, 1, 0) and is not counted among the box's pieces.
            Assert.Equal(new Vector3(0, 1, 0), santa.transform.position);
            Assert.DoesNotContain(santa, Pieces);
            StandIn.Seconds(1.1f);
            Assert.True(santa == null);
        }

        [Fact]
        public void APieceAtRestInTheLoseZoneEndsTheGameAndKeepsTheBestScores()
        {
            PlayerPrefs.SetInt("SantaDrop_HighScore", 5);
            PlayerPrefs.SetInt("SantaDrop_HighScoreSantas", 3);
            // Score 12 beats the stored 5, while the stored Santa record of 3 is kept.
            Build(SaveJson(0, 12, 0, (2, 0, 2.8f)));
            bool victory = false;
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", _ => victory = true);
            // The piece must stay in the zone over several frames: the game is still running after
            // 10 frames and over after 25 more.
            StandIn.Frames(10);
            Assert.False(GameOver.activeSelf);
            StandIn.Frames(15);
            // The game-over modal shows.
            Assert.True(GameOver.activeSelf);
            Assert.Equal("Score: 12\nHigh Score: 12", GameOverScore.text);
            // The game over deletes the save and disables the dropper.
            Assert.Equal((12, 3, false, false), (PlayerPrefs.GetInt("SantaDrop_HighScore"), PlayerPrefs.GetInt("SantaDrop_HighScoreSantas"), PlayerPrefs.HasKey("SantaDropSave"), Dropper.IsEnabled()));
            Assert.True(victory);
        }

        [Fact]
        public void TheFreePiecePowerupGivesAStarThatMergesWithAnyType()
        {
            // A progress of 10 is enough for both power-ups to be clicked.
            Build(SaveJson(0, 0, 10, (3, 0, -3)));
            var piece = Pieces[0];
            FreePowerup.OnClick();
            var star = Held;
            Assert.Equal((-1, "Star Piece"), (star.Type, star.name));
            Drop();
            // Using the power-up resets its merge counter.
            Assert.Equal(0, FreePowerup.MergeCounter);
            Land(star, 0, -2, piece);
            // The star merges with the type 3 piece into a type 4, worth 15 points.
            Assert.Equal("15", Score.text);
            // The star takes on the out clip of the piece it merged with, and "Piece4_Out" belongs
            // to type 3.
            Assert.Equal("Piece4_Out", ((AnimatorOverrideController)star.MyAnimatior.runtimeAnimatorController)["Piece_Out"].name);
            StandIn.Seconds(0.5f);
            Assert.Contains(Pieces, p => p.Type == 4);
        }

        [Fact]
        public void TheDestroyOnePowerupRemovesAClickedSmallPiece()
        {
            // big is disabled while the power-up waits for a click, so clicking it removes
            // nothing.
            Build(SaveJson(0, 0, 10, (1, -2, -3), (7, 2, -3)));
            var (small, big) = (Pieces[0], Pieces[1]);
            DestroyPowerup.OnClick();
            Assert.False(Dropper.IsEnabled());
            Assert.True(big.Disabled);
            ClickAt(big.transform.position);
            ClickAt(small.transform.position);
            StandIn.Seconds(0.6f);
            Assert.True(small == null);
            // Once a piece is removed, the other pieces and the dropper are enabled again.
            Assert.False(big == null || big.Disabled);
            Assert.Equal(0, DestroyPowerup.MergeCounter);
            Assert.True(Dropper.IsEnabled());
        }

        [Fact]
        public void APausedGameIsSavedAndResumed()
        {
            Build();
            var a = Held; Drop(); Land(a, 1, -3.5f);
            int held = Held.Type;
            // Pausing the application writes the save that the next Build reads back.
            StandIn.Broadcast("OnApplicationPause", true);
            string save = PlayerPrefs.GetString("SantaDropSave");

            StandIn.Reset();
            Build(save);
            Assert.Equal(new Vector3(1, -3.5f, 0), Pieces[0].transform.position);
            // The two pieces are the landed one and the held one; the held piece keeps its type
            // and its tag.
            Assert.Equal((2, held, "TaggedObject"), (Pieces.Count, Held.Type, Held.tag));
        }

        [Fact]
        public void NewGameAndExitAskForConfirmation()
        {
            Build(SaveJson(0, 9, 0, (0, 0, -3)));
            UI.ConfirmNewGame();
            Assert.Equal((false, true), (Dropper.IsEnabled(), RestartModal.gameObject.activeSelf));
            RestartModal.OnConfirmButtonClicked();
            StandIn.Step();
            // A confirmed new game clears the score and leaves only the newly held piece.
            Assert.Equal(("0", 1, true), (Score.text, Pieces.Count, Dropper.IsEnabled()));

            UI.ConfirmExit();
            ExitModal.OnCancelButtonClicked();
            StandIn.Step();
            Assert.True(Dropper.IsEnabled());
            UI.ConfirmExit();
            ExitModal.OnConfirmButtonClicked();
            StandIn.Step();
            // Confirming the exit loads MainScene.
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void SlipAStarPieceHeldWhenSavedIsHeldAgainOnResume()
        {
            // A saved held type of -1 brings the star back, with its name.
            Build(SaveJson(-1, 0, 0, (0, 0, -3)));
            Assert.Equal((-1, "Star Piece"), (Held.Type, Held.name));
        }
    }
}
