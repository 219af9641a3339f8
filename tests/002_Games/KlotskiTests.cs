/*
 * Drives the Klotski puzzle scene from code: Build assembles the board, stats, game manager and
 * level-select UI from generated prefabs and runs one frame, and each test then picks a level and
 * slides blocks by calling their pointer handlers around a moved mouse position. After each drag
 * the tests check block cells, the move counter, the panels and the files. Progress and the
 * unfinished-level save are files in SaveDir, so the constructor points the progress store's
 * private static paths there before any test runs. The resume tests call StandIn.Reset and Build
 * again, so the second scene can only know what the first one wrote to disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Advent.Core;
using Advent.Games.Klotski;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Games
{
    using BoardManager = Advent.Games.Klotski.BoardManager;

    /// <summary>The Klotski scene (board, game manager, stats, level list) on the bundled 10x6 levels; blocks dragged through their pointer handlers.</summary>
    public class KlotskiTests : GamesTest
    {
        GameManager Game;
        BoardManager Board;
        UIManager UI;
        Stats Stats;
        Animator Sparkles;
        /// <summary>
        /// Each VictoryAnimationTriggered event adds one entry, so a test can assert that a win
        /// fired exactly once.
        /// </summary>
        readonly List<string> victories = new List<string>();

        /// <summary>
        /// Both ProgressSave.fun and TempSave.fun are read from this folder, so it has to match the
        /// two paths set in the constructor.
        /// </summary>
        string SaveDir => Path.Combine(Application.persistentDataPath, "Unblockme");

        public KlotskiTests()
        {
            // The progress store fixes its paths on first use; point them at this test's data folder.
            var t = typeof(ProgressManager);
            // The fields are non-public statics, so reflection with a null target is the only way
            // to set them; Progress() and the TempSave checks read from the same SaveDir.
            t.GetField("persistantPath", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, SaveDir);
            t.GetField("progressPath", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Path.Combine(SaveDir, "ProgressSave.fun"));
        }

        /// <summary>
        /// Block prefab with four Image children; the block's MainSprite is the last of them, child
        /// index 3.
        /// </summary>
        static GameObject BlockPrefab() => StandIn.Prefab("Block", g =>
        {
            g.AddComponent<RectTransform>();
            for (int i = 0; i < 4; i++) UIObject("Part" + i, g.transform, typeof(Image));
            var block = g.AddComponent<BlockController>();
            block.MainSprite = g.transform.GetChild(3).GetComponent<Image>();
        });

        /// <summary>
        /// The board gets its own tile and block prefabs and separate parents for tiles and blocks.
        /// </summary>
        BoardManager MakeBoard() => Make<BoardManager>("Board", b =>
        {
            b.TilePrefab = StandIn.Prefab("Tile", g => { g.AddComponent<RectTransform>(); g.AddComponent<Image>(); g.AddComponent<TileController>(); });
            b.BlockPrefab = BlockPrefab();
            b.GridParent = UIObject("Grid").transform;
            b.BlockParent = UIObject("Blocks").transform;
            var s = b.sprites = b.gameObject.AddComponent<SpriteManager>();
            // The chained assignment gives all four block shapes the same one-sprite list, so
            // every orientation and length finds a sprite.
            s.ShortHorizontalBlockSprites = s.ShortVerticalBlockSprites = s.LongHorizontalBlockSprites = s.LongVerticalBlockSprites = new List<Sprite> { new Sprite() };
        });

        /// <summary>The play scene as loaded; Start runs on the first frame and shows the level list.</summary>
        void Build()
        {
            // The listener is added to the shared EventManager before the scene exists, so it is
            // in place for any win.
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", e => victories.Add("won"));
            Sfx();
            Stats = Make<Stats>(setup: s => { s.MoveCounter = Text("Moves"); s.TimeCounter = Text("Time"); });
            Board = MakeBoard();
            Sparkles = new GameObject("Sparkles").AddComponent<Animator>();
            // The game manager is wired to the stats, an animator for the sparkles and two named
            // clips; tests look for "win" among the played clips.
            Game = Make<GameManager>(setup: g => { g.GameStats = Stats; g.animator = Sparkles; g.WinSfx = Clip("win"); g.SlideSfx = Clip("slide"); });
            // Level button prefab with separate texts and overlays for locked, completed and
            // starred states; tests read LockedOverlay and CompletedStart to see a level's state.
            var levelButton = StandIn.Prefab("LevelButton", g =>
            {
                g.AddComponent<RectTransform>();
                g.AddComponent<Button>();
                var b = g.AddComponent<KlotskiLevelButton>();
                b.LevelNumber = Text("Number", g.transform);
                b.LevelNumber_Locked = Text("Locked Number", g.transform);
                b.LockedOverlay = UIObject("Locked", g.transform);
                b.CompletedOverlay = UIObject("Completed", g.transform);
                b.CompletedStart = UIObject("Star", g.transform);
                b.UncompletedStart = UIObject("No star", g.transform);
            });
            UI = Make<UIManager>(setup: u =>
            {
                u.LevelButtonPrefab = levelButton.GetComponent<KlotskiLevelButton>();
                u.LevelButtonParent = UIObject("Levels").transform;
                u.LevelSelectPanel = UIObject("LevelSelect");
                u.GamePanel = UIObject("Game");
                u.WinPanel = UIObject("Win");
                u.NextLevelButton = UIObject("Next");
                u.ResumeButton = UIObject("Resume", null, typeof(Button)).GetComponent<Button>();
                u.Title = Text("Title");
            });
            // UI is only made after the game manager, so the link is set here and not inside the
            // game's setup lambda.
            Game.UI = UI;
            // One frame runs Start on every component, which fills LevelButtonParent with level
            // buttons before any test looks for them.
            StandIn.Step();
        }

        /// <summary>
        /// Matches buttons by their displayed number; for example, LevelButton(2) is the button
        /// whose text is "2". Single throws if no button or more than one button shows n.
        /// </summary>
        KlotskiLevelButton LevelButton(int n) => UI.LevelButtonParent.GetComponentsInChildren<KlotskiLevelButton>().Single(b => b.LevelNumber.text == n.ToString());

        /// <summary>
        /// Blocks holds a block at every cell it covers, so BlockAt(4, 5) can return a block whose
        /// own cell is (4, 4).
        /// </summary>
        BlockController BlockAt(int x, int y) => Board.Blocks[x, y];

        /// <summary>
        /// GetGridLocation reports the block's origin cell, which can differ from the cell it was
        /// looked up by.
        /// </summary>
        static Vector2Int Cell(BlockController b) { b.GetGridLocation(out int x, out int y); return new Vector2Int(x, y); }

        /// <summary>Presses on the block, moves the pointer by whole cells for a frame, releases.</summary>
        static void Drag(BlockController block, int dx, int dy)
        {
            // The pointer moves 30 pixels per cell away from (400, 300); for example, dx = 10 puts
            // it at x = 700.
            var start = new Vector2(400, 300);
            var ped = new PointerEventData(null) { position = start };
            block.OnPointerDown(ped);
            Input.mousePosition = new Vector3(start.x + dx * 30, start.y + dy * 30);
            // The frame between press and release lets the block react to the new pointer position
            // before the release ends the drag.
            StandIn.Step();
            block.OnPointerUp(ped);
        }

        /// <summary>
        /// Reads the progress file as JSON with Newtonsoft; ProgressData keys its fewest-move
        /// records by level name.
        /// </summary>
        ProgressData Progress() => JsonConvert.DeserializeObject<ProgressData>(File.ReadAllText(Path.Combine(SaveDir, "ProgressSave.fun")));

        [Fact]
        public void ChooseALevelSlideBlocksFreeTheGoldBlockAndTheFewestMovesAreSaved()
        {
            Build();
            // filesNames lists the levels in order, and the first three are Level01 to Level03.
            Assert.Equal(new[] { "Level01", "Level02", "Level03" }, Game.filesNames.Take(3));
            Assert.True(UI.LevelSelectPanel.activeSelf);
            // On a fresh save only the first level is unlocked.
            Assert.False(LevelButton(1).LockedOverlay.activeSelf);
            Assert.True(LevelButton(2).LockedOverlay.activeSelf);

            LevelButton(1).GetComponent<Button>().onClick.Invoke();
            Assert.True(UI.GamePanel.activeSelf);
            Assert.Equal("Level Level01", UI.Title.text);
            // On Level01 the gold block starts at (0, 3).
            var gold = BlockAt(0, 3);
            Assert.True(gold.isWinningBlock);

            // Asking for ten cells still stops where the path is blocked, so the gold block ends
            // at (2, 3).
            Drag(gold, 10, 0);                      // stops against the vertical block in column 4
            Assert.Equal(new Vector2Int(2, 3), Cell(gold));
            Drag(BlockAt(4, 2), 0, -3);             // the vertical block slides down to the bottom
            Assert.Equal(new Vector2Int(4, 0), Cell(BlockAt(4, 0)));
            // A move on an unfinished level writes TempSave.fun, which the resume flow reads
            // later.
            Assert.True(File.Exists(Path.Combine(SaveDir, "TempSave.fun")));
            Drag(gold, 10, 0);                      // out through the exit

            Assert.Equal(new Vector2Int(10, 3), Cell(gold));
            // Three drags count three moves, even though the first one stopped short.
            Assert.Equal("3", Stats.MoveCounter.text);
            Assert.True(UI.WinPanel.activeSelf);
            Assert.Equal(new[] { "won" }, victories);
            Assert.Contains("win", StandIn.PlayedAudio);
            // Winning removes the temp save, so there is nothing to resume afterwards.
            Assert.False(File.Exists(Path.Combine(SaveDir, "TempSave.fun")));
            Assert.Equal(3, Progress().levelTotalMoves["Level01"]);

            // NextLevel loads Level02 directly; showing the level select and running a frame
            // rebuilds the buttons with the new progress.
            Game.NextLevel();
            Assert.Equal("Level Level02", UI.Title.text);
            UI.ShowLevelSelect();
            StandIn.Step();
            Assert.False(LevelButton(2).LockedOverlay.activeSelf);
            Assert.True(LevelButton(1).CompletedStart.activeSelf);
        }

        [Fact]
        public void AnUnfinishedLevelResumesWithItsBlocksAndMoves()
        {
            Build();
            // With no temp save on disk, the resume button stays hidden.
            Assert.False(UI.ResumeButton.gameObject.activeSelf);
            UI.SelectLevel("Level01");
            Drag(BlockAt(4, 2), 0, 2);              // up to the top: still in the way

            StandIn.Reset();                        // the scene is left and opened again
            Build();
            // The TempSave written by the first scene is what makes the resume button appear in
            // the rebuilt one.
            Assert.True(UI.ResumeButton.gameObject.activeSelf);
            UI.ResumeLevel();

            Assert.Equal("Level Level01", UI.Title.text);
            Assert.Equal(1, Stats.GetMoveCount());
            // The block dragged up two cells from (4, 2) now has its origin at (4, 4) and also
            // covers (4, 5).
            Assert.Equal(new Vector2Int(4, 4), Cell(BlockAt(4, 5)));
            // Moving four cells down brings it from row 4 to row 0 and clears row 3; with the
            // earlier move this win takes 3 moves, the record checked below.
            Drag(BlockAt(4, 4), 0, -4);
            Drag(BlockAt(0, 3), 10, 0);
            Assert.True(UI.WinPanel.activeSelf);
            Assert.Equal(3, Progress().levelTotalMoves["Level01"]);

            UI.SelectLevel("Level01");              // a faster win replaces the record
            // GetBestScore reads the stored record of 3 before the replay.
            Assert.Equal(3, Stats.GetBestScore());
            Drag(BlockAt(4, 2), 0, -2);
            Drag(BlockAt(0, 3), 10, 0);
            // Two moves, (4, 2) down two and the gold block out, beat 3, so the record drops to 2.
            Assert.Equal(2, Progress().levelTotalMoves["Level01"]);
        }

        [Fact]
        public void TheClockRunsDuringPlayAndAResumedLevelGoesOnFromItsSavedTime()
        {
            Build();
            UI.SelectLevel("Level01");
            // 65 seconds shows as minutes and seconds, 1 minute 5 seconds, which is "01:05".
            StandIn.Seconds(65f);
            Assert.Equal("01:05", Stats.TimeCounter.text);
            Drag(BlockAt(4, 2), 0, 2);              // the move saves the unfinished level

            StandIn.Reset();                        // the scene is left and opened again
            Build();
            // The temp save carries the elapsed time; the upper bound leaves 0.1 s for the frames
            // run during the drag.
            Assert.InRange(JsonUtility.FromJson<BlockDataWrapper>(File.ReadAllText(Path.Combine(SaveDir, "TempSave.fun"))).elapsedTime, 65f, 65.1f);
            UI.ResumeLevel();
            StandIn.Seconds(10f);
            // The resumed clock counts on from the saved time: 65 + 10 = 75 seconds, shown as
            // "01:15".
            Assert.Equal("01:15", Stats.TimeCounter.text);
        }

        [Fact]
        public void BlocksStopAtOtherBlocksOnlyTheGoldBlockLeavesAndADropInPlaceIsNoMove()
        {
            Build();
            UI.SelectLevel("Level03");

            Drag(BlockAt(3, 3), 0, -3);             // vertical block lands on the one below it
            Assert.Equal(new Vector2Int(3, 2), Cell(BlockAt(3, 2)));
            Drag(BlockAt(6, 0), 5, 0);              // a plain block stops at the board edge (only the gold block enters the exit columns)
            Assert.Equal(new Vector2Int(7, 0), Cell(BlockAt(7, 0)));
            Drag(BlockAt(7, 0), -5, 0);             // and on its way back against the vertical block in column 3
            Assert.Equal(new Vector2Int(4, 0), Cell(BlockAt(4, 0)));
            // Each of the three drags changed a block's position, so each counted as a move.
            Assert.Equal(3, Stats.GetMoveCount());
            Drag(BlockAt(4, 0), 0, 3);              // a horizontal block ignores the vertical pointer motion: no move
            Assert.Equal(3, Stats.GetMoveCount());
            Drag(BlockAt(0, 3), 10, 0);             // the gold block is held by the vertical block in column 3
            Assert.Equal(new Vector2Int(1, 3), Cell(BlockAt(1, 3)));
            Assert.False(UI.WinPanel.activeSelf);
        }

        [Fact]
        public void TheLevelEditorSavesThePlacedBlocksAsALevel()
        {
            // Only the board and the editor are built, with no game manager or UI.
            Board = MakeBoard();
            var editor = Make<LevelCreationManager>();
            StandIn.Step();
            Assert.NotNull(BlockAt(0, 3));          // the editor starts with the gold block

            editor.SpawnVerticalBlock(2);
            // The pointer is placed relative to the screen centre, so the target cell does not
            // depend on the screen size.
            Input.mousePosition = new Vector3(30 + Screen.width / 2f + 15, -60 + Screen.height / 2f + 15);
            StandIn.Step();                         // the held block follows the pointer to cell (6, 1)
            // Clicking a tile places the held block where it follows the pointer; as a vertical
            // block at (6, 1) it also covers (6, 2).
            Board.GridParent.GetChild(0).GetComponent<TileController>().OnPointerClick(null);
            Assert.NotNull(BlockAt(6, 2));
            // The right button is pressed on one frame and released on the next, so both its down
            // and up states are seen.
            Input.SetKey(KeyCode.Mouse1, true);
            StandIn.Step();
            Input.SetKey(KeyCode.Mouse1, false);
            StandIn.Step();                         // a right click drops the held block
            Assert.Null(editor.DroppingBlock);

            // Listing the folder before and after saving finds the new file by set difference;
            // Single fails if SaveLevel wrote no file or more than one.
            var before = Directory.GetFiles(Path.Combine(Application.dataPath, "Resources/UnblockmeLevels"));
            editor.SaveLevel();
            var saved = Directory.GetFiles(Path.Combine(Application.dataPath, "Resources/UnblockmeLevels")).Except(before).Single();
            // The finally block deletes the new level even when an assertion fails, so it does not
            // stay among the bundled levels.
            try
            {
                // The file name is "Level" followed by five two-digit groups and ".json".
                Assert.Matches(@"Level\d\d-\d\d_\d\d-\d\d-\d\d\.json$", saved);
                var level = JsonUtility.FromJson<BlockDataWrapper>(File.ReadAllText(saved));
                Assert.Equal(2, level.currentBlocks.Count);
                Assert.Contains(level.currentBlocks, b => b.isWinningBlock && b.position == new Vector2(0, 3) && b.length == 2);
                Assert.Contains(level.currentBlocks, b => !b.isWinningBlock && b.orientation == Orientation.vertical && b.position == new Vector2(6, 1) && b.length == 2);
            }
            finally { File.Delete(saved); }
        }
    }
}
