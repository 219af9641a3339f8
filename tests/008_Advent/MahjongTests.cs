/*
 * Plays Mahjong through its real input path and its public moves, and checks the board, HUD, end
 * panels, saved best times and layout choice. Scene builds the whole scene with a seeded deal and
 * an optional saved layout. It stores the manager, HUD, panels and selection panel in fields that
 * every test reads afterwards, so it must run first. Click and Press feed one frame of input,
 * Leave strips a dealt board down to chosen cells, and Elapsed moves the manager's start time back
 * so timer values are exact. Saved boards 0, 1 and 2 deal 144, 140 and 168 tiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using Advent.Games.Mahjong;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Mahjong
{
    public class MahjongTests : EngineTest
    {
        /// <summary>
        /// Null until Scene runs; each test reads them only after calling it.
        /// </summary>
        GameManager gm;
        Mahjong_GamePanel hud;
        Mahjong_EndPanel win, lose;
        GameboardSelectionPanel selection;

        /// <summary>The Mahjong scene: a camera looking down on the board, the sound players, the HUD, both end panels,
        /// the layout panel and the game manager with its tile prefab (3-D collider, model, sprites, tint).</summary>
        void Scene(int? savedBoard = 0, int seed = 1)
        {
            // Seeding Unity's random generator fixes the deal, so cells and pairs found by index
            // repeat from run to run. Tests passing another seed depend on that seed's particular
            // deal.
            UnityEngine.Random.InitState(seed);
            // A null board leaves the saved layout unset, the first-visit case in which the
            // selection panel opens.
            if (savedBoard.HasValue) PlayerPrefs.SetInt("MAHJONG_BOARD", savedBoard.Value);
            // Placed at height 10 and turned 90 degrees about x so it looks straight down on the
            // board; Click projects tile positions through this camera.
            Make<Camera>("Main Camera", c => { c.tag = "MainCamera"; c.orthographicSize = 12f; c.transform.position = new Vector3(8, 10, 6); c.transform.rotation = Quaternion.Euler(90, 0, 0); });
            Make<SFXPlayer>("SFX Player", s => { Set(s, "sfxSource", s.gameObject.AddComponent<AudioSource>()); Set(s, "interruptableSFXPrefab", StandIn.Prefab("Source", g => g.AddComponent<AudioSource>())); });
            Make<MusicPlayer>("Music Player", m => m.musicSource = m.gameObject.AddComponent<AudioSource>());
            // Each clip is named after its sound, so tests can find it in StandIn.PlayedAudio by
            // that name.
            Make<MahjongAudioManager>("Audio", a => { Set(a, "clipSelect", Clip("select")); Set(a, "clipMatch", Clip("match")); Set(a, "clipIncorrect", Clip("mismatch")); Set(a, "win", Clip("win")); });
            win = EndPanel("Win");
            lose = EndPanel("Lose");
            selection = Make<GameboardSelectionPanel>("Boards", p =>
            {
                p.selectionPanel = Child(p.transform, "Panel", false);
                p.ConfirmationPanel = Child(p.transform, "Confirm", false);
                p.FirstToggle = Make<Toggle>(); p.SecondToggle = Make<Toggle>(); p.ThirdToggle = Make<Toggle>();
                p.toggleSFX = Clip("toggle");
            });
            var tile = StandIn.Prefab("Tile", go =>
            {
                var t = go.AddComponent<MahjongTile>();
                // The thin box collider is what the click ray can hit; a matched tile has it
                // switched off.
                go.AddComponent<BoxCollider>().size = new Vector3(1.14f, 0.01f, 1.52f);
                t.Model = Child(go.transform, "Model");
                t.Model.AddComponent<Renderer>();
                foreach (var part in new[] { "picture", "shadow", "border" }) Set(t, part, Child(go.transform, part).AddComponent<SpriteRenderer>());
                var tint = Child(go.transform, "Tint");
                tint.AddComponent<SpriteRenderer>();
                tint.AddComponent<ApplyColorTint>().myMaterial = new Material();
            });
            // Forty-two sprites named tile1_0 to tile42_0. A tile shows the sprite named after its
            // type, e.g. type tile3 shows tile3_0.
            var sprites = Enumerable.Range(1, 42).Select(i => new Sprite { name = $"tile{i}_0" }).ToList();
            gm = Make<GameManager>("GameManager", g =>
            {
                g.tilePrefab = tile;
                g.tileParent = Child(g.transform, "Tiles").transform;
                Set(g, "panelWin", win);
                Set(g, "panelLose", lose);
                Set(g, "mahjongSprites", sprites);
                g.GameboardSelectionPanel = selection;
                // The panel and the manager refer to each other, so both links are set before
                // activation.
                selection.gameManager = g;
            });
            hud = Make<Mahjong_GamePanel>("HUD", h => { h.Timer = Make<TextMeshProUGUI>(); h.Matches = Make<TextMeshProUGUI>(); });
            // One step lets everything built above start, so tests can read the dealt board
            // straight after Scene.
            StandIn.Step();
        }

        /// <summary>
        /// 4410 samples at 44100 Hz make a 0.1 second mono clip.
        /// </summary>
        static AudioClip Clip(string name) => AudioClip.Create(name, 4410, 1, 44100, false);

        static Mahjong_EndPanel EndPanel(string name) => Make<Mahjong_EndPanel>(name, p =>
        {
            p.DoneButton = Make<Button>(); p.PlayAgainButton = Make<Button>(); p.BoardSelectionButton = Make<Button>();
            p.FinalTimeText = Make<TextMeshProUGUI>(); p.BestTimeText = Make<TextMeshProUGUI>();
            p.sceneNav = p.gameObject.AddComponent<SceneNavigationComponent>();
            p.canvasGroup = p.gameObject.AddComponent<CanvasGroup>();
        });

        /// <summary>
        /// Flattens the three-dimensional cell array and drops empty cells, giving the tiles still
        /// on the board.
        /// </summary>
        List<MahjongTile> Tiles => gm.tiles.Cast<MahjongTile>().Where(t => t != null).ToList();
        MahjongTile At(int x, int y, int z) => gm.tiles[x, y, z];

        List<(MahjongTile a, MahjongTile b)> FreePairs()
        {
            var free = Tiles.Where(gm.CanRemove).ToList();
            // Pairs each free tile only with later free tiles of the same type, so no tile pairs
            // with itself and each pair appears once. Free tiles A1, B, A2 give only (A1, A2).
            return free.SelectMany((a, i) => free.Skip(i + 1).Where(b => b.id == a.id).Select(b => (a, b))).ToList();
        }

        /// <summary>A left click where the tile shows on screen: the game's Update casts the camera ray.</summary>
        static void Click(MahjongTile tile)
        {
            // The button is held for exactly one step and then released, so each call is a single
            // press seen by one frame.
            Input.mousePosition = Camera.main.WorldToScreenPoint(tile.transform.position);
            Input.SetKey(KeyCode.Mouse0, true);
            StandIn.Step();
            Input.SetKey(KeyCode.Mouse0, false);
        }

        static void Press(KeyCode key) { Input.SetKey(key, true); StandIn.Step(); Input.SetKey(key, false); }

        /// <summary>Leaves only the given cells on the board, each with the given type (a board near its end).</summary>
        void Leave(params (int x, int y, int z, MahjongTileType id)[] keep)
        {
            foreach (var t in Tiles)
            {
                // An unmatched cell yields the default tuple, whose id is 0. A kept entry must
                // therefore use a nonzero tile type to be told apart from no match.
                var k = keep.FirstOrDefault(c => new Vector3Int(c.x, c.y, c.z) == t.position);
                if (k.id != 0) { t.id = k.id; continue; }
                // The cell is cleared at once because Destroy only takes effect at the end of the
                // frame; the Step below lets the destruction happen.
                gm.tiles[t.position.x, t.position.y, t.position.z] = null;
                UnityEngine.Object.Destroy(t.gameObject);
            }
            // These removals go around the game's matching, so TilesToGo is set to the number of
            // kept cells by hand.
            gm.TilesToGo = keep.Length;
            StandIn.Step();
        }

        /// <summary>Pretends the first click was the given number of seconds ago (the timer reads the wall clock).</summary>
        void Elapsed(double seconds) => Set(gm, "startTime", DateTime.Now.AddSeconds(-seconds));

        // ---------------------------------------------------------------- play

        [Fact]
        public void ALayoutIsDealtInPairsAndCanBeClearedByMatchesAlone()
        {
            // Board 1 dealt with seed 6 holds 140 tiles. Every type appears an even number of
            // times and at most four times, so the tiles can pair off.
            Scene(1, seed: 6);

            Assert.Equal(140, Tiles.Count);
            Assert.Equal(140, gm.TilesToGo);
            Assert.All(Tiles.GroupBy(t => t.id), g => Assert.True(g.Count() % 2 == 0 && g.Count() <= 4));
            Assert.All(Tiles, t => Assert.Equal($"{t.id}_0", Get<SpriteRenderer>(t, "picture").sprite.name));
            // Depth-first through the game's own match and undo, skipping boards already found stuck. A type whose
            // remaining tiles are all free is matched without trying the others: removing tiles never blocks any.
            var stuck = new HashSet<string>();
            bool Solve()
            {
                if (gm.TilesToGo == 0) return true;
                // The key is the names of the remaining tiles in array order; a board already
                // found stuck is not searched again.
                string key = string.Join(",", Tiles.Select(t => t.name));
                if (stuck.Contains(key)) return false;
                var pairs = FreePairs();
                // At most one safe pair is taken. Without one, the search branches on every free
                // pair.
                var safe = pairs.Where(p => Tiles.All(t => t.id != p.a.id || gm.CanRemove(t))).Take(1).ToList();
                foreach (var (a, b) in safe.Count > 0 ? safe : pairs)
                {
                    gm.TryMatch(a, b);
                    if (Solve()) return true;
                    // Undo puts the pair back before the next candidate, so every branch starts
                    // from the same board.
                    gm.UndoMove();
                }
                stuck.Add(key);
                return false;
            }
            Assert.True(Solve());
        }

        [Fact]
        public void ClickingTwoFreeMatchingTilesRemovesThem()
        {
            Scene();
            var (a, b) = FreePairs()[0];

            Click(a);
            Assert.Equal(TileHighlightState.Selected, a.GetCurrentState);
            Assert.Contains("select", StandIn.PlayedAudio);
            Click(b);

            Assert.Null(At(a.position.x, a.position.y, a.position.z));
            Assert.Null(At(b.position.x, b.position.y, b.position.z));
            // Board 0 starts at 144 tiles, so one match leaves 142.
            Assert.Equal(142, gm.TilesToGo);
            Assert.Contains("match", StandIn.PlayedAudio);
            // The collider is switched off as soon as the match happens, while the objects are
            // destroyed within 0.6 seconds. A destroyed Unity object compares equal to null.
            Assert.False(a.GetComponent<BoxCollider>().enabled);
            StandIn.Seconds(0.6f);
            Assert.True(a == null && b == null);
        }

        [Fact]
        public void ClearingTheBoardSavesTheBestTimeAndShowsTheWinPanel()
        {
            // Going to the main scene and then loading Mahjong gives the Done button a scene to
            // return to, so the last assert can see MainScene active.
            SceneNavigator.GoToScene(SceneNavigator.mainScene.sceneName);
            StandIn.Step();
            SceneManager.LoadScene("Mahjong");
            StandIn.Step();
            int victories = 0;
            // Counts victory events; the listener is removed right after the winning click.
            Action<object> onVictory = _ => victories++;
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", onVictory);
            Scene(1);
            Leave((0, 0, 0, MahjongTileType.tile3), (13, 0, 0, MahjongTileType.tile3));

            Click(At(0, 0, 0));
            // The timer starts on the first click, so 65.4 seconds are set between the clicks. The
            // best for board 1 compares as 65 at zero decimals and shows as 01:05 in minutes and
            // seconds.
            Elapsed(65.4);
            Click(At(13, 0, 0));
            EventManager.instance.RemoveEventListener("VictoryAnimationTriggered", onVictory);

            Assert.Equal(65f, PlayerPrefs.GetFloat("MAHJONGBEST_1"), 0);
            Assert.Equal(("01:05", "01:05"), (win.FinalTimeText.text, win.BestTimeText.text));
            Assert.Equal(1, victories);
            // After the win, input is blocked. Within 0.5 seconds the win panel is fully faded in
            // and interactable, while the lose panel stays transparent.
            Assert.True(gm.BlockInput);
            StandIn.Seconds(0.5f);
            Assert.True(win.canvasGroup.alpha >= 1f && win.canvasGroup.interactable);
            Assert.Equal(0f, lose.canvasGroup.alpha);

            win.DoneButton.onClick.Invoke();
            StandIn.Step();
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TwoTilesLeftThatBlockEachOtherLoseTheGame()
        {
            Scene();
            // The tile1 tiles at both row ends are free and match. The two tile2 tiles left share
            // x = 5 and z = 1 with y of 0 and 1, and neither can be taken, so the game is lost
            // with 2 tiles to go.
            Leave((1, 0, 0, MahjongTileType.tile1), (12, 0, 0, MahjongTileType.tile1),
                  (5, 0, 1, MahjongTileType.tile2), (5, 1, 1, MahjongTileType.tile2));

            Click(At(1, 0, 0));
            Click(At(12, 0, 0));

            Assert.Equal(2, gm.TilesToGo);
            Assert.True(gm.BlockInput);
            Assert.True(lose.canvasGroup.interactable);
            Assert.False(win.canvasGroup.interactable);
            // Input is blocked after the loss, so the click leaves the tile unselected.
            Click(At(5, 1, 1));
            Assert.Equal(TileHighlightState.Normal, At(5, 1, 1).GetCurrentState);
        }

        [Fact]
        public void HudShowsTheRunningTimeAndTheMatchCount()
        {
            Scene();
            StandIn.Step();
            // The timer shows 00:00 until the first click.
            Assert.Equal("00:00", hud.Timer.text);

            var (a, b) = FreePairs()[0];
            Click(a);
            // 125.2 seconds show as 02:05: two minutes and five seconds, with the fraction not
            // shown.
            Elapsed(125.2);
            StandIn.Step();
            Assert.Equal("02:05", hud.Timer.text);
            Click(b);
            Assert.Equal("1", hud.Matches.text);
            // Undoing the match takes it off the HUD count too.
            gm.UndoMove();
            Assert.Equal("0", hud.Matches.text);
        }

        // ---------------------------------------------------------------- helpers

        [Fact]
        public void HintAndGuideMarkFreeTiles()
        {
            Scene();
            // H shows one hint: exactly two free tiles of one type.
            Press(KeyCode.H);
            var hinted = Tiles.Where(t => t.GetCurrentState == TileHighlightState.Hint).ToList();
            Assert.Equal(2, hinted.Count);
            Assert.Equal(hinted[0].id, hinted[1].id);
            Assert.All(hinted, t => Assert.True(gm.CanRemove(t)));

            // The guide flags exactly the free tiles and hides the rest. Toggling again clears
            // every flag and returns all tiles to Normal.
            gm.ToggleGuide();
            Assert.All(Tiles, t => Assert.Equal(gm.CanRemove(t), t.GuideOn));
            Assert.All(Tiles.Where(t => !gm.CanRemove(t)), t => Assert.Equal(TileHighlightState.Hidden, t.GetCurrentState));
            gm.ToggleGuide();
            Assert.All(Tiles, t => Assert.True(!t.GuideOn && t.GetCurrentState == TileHighlightState.Normal));
        }

        [Fact]
        public void ShuffleRedealsTheSameTilesOverTheSameCells()
        {
            Scene();
            // Records each tile's cell, keyed by the tile object itself.
            var before = Tiles.ToDictionary(t => t, t => t.position);

            Press(KeyCode.S);

            // The shuffle keeps the same tile objects and the same set of occupied cells, both
            // compared in sorted order. At least one tile moves, the cell array agrees with each
            // tile's own position, and a free pair still exists.
            Assert.Equal(before.Keys.OrderBy(t => t.GetInstanceID()), Tiles.OrderBy(t => t.GetInstanceID()));
            Assert.Equal(before.Values.OrderBy(p => p.ToString()), Tiles.Select(t => t.position).OrderBy(p => p.ToString()));
            Assert.Contains(Tiles, t => t.position != before[t]);
            Assert.All(Tiles, t => Assert.Same(t, At(t.position.x, t.position.y, t.position.z)));
            Assert.NotEmpty(FreePairs());
        }

        [Fact]
        public void UndoPutsTheLastPairBackAndRedoRemovesItAgain()
        {
            Scene();
            var (a, b) = FreePairs()[0];
            Vector3Int pa = a.position, pb = b.position;
            Click(a);
            Click(b);

            gm.UndoMove();
            Assert.Equal(144, gm.TilesToGo);
            Assert.Equal(a.id, At(pa.x, pa.y, pa.z).id);
            Assert.Equal(a.id, At(pb.x, pb.y, pb.z).id);
            gm.RedoMove();
            Assert.Null(At(pa.x, pa.y, pa.z));
            // Redo replays the match, leaving 142 tiles and one match.
            Assert.Equal((142, 1), (gm.TilesToGo, gm.CurrentMatches));
        }

        [Fact]
        public void AutoPlayMakesTheNextMatchOrAllMatchesInTurn()
        {
            Scene();
            // A single next-match call acts at once.
            gm.PlayNextAvailableMatch();
            Assert.Equal(1, gm.CurrentMatches);

            // The second call, made while the first run is in progress, adds no immediate match:
            // both calls leave two matches. A third match follows within 0.12 seconds as the run
            // goes on.
            gm.PlayAllAvailableMatches();
            gm.PlayAllAvailableMatches();
            Assert.Equal(2, gm.CurrentMatches);
            StandIn.Seconds(0.12f);
            Assert.Equal(3, gm.CurrentMatches);
            // Waits for the run to finish. Each match removed two tiles, e.g. 20 matches leave
            // 104, and the run stops only on a clear board or with no free pair left.
            Assert.True(StandIn.Until(() => !Get<bool>(gm, "autoPlayInProgress")));
            Assert.Equal(144 - 2 * gm.CurrentMatches, gm.TilesToGo);
            Assert.True(gm.TilesToGo == 0 || FreePairs().Count == 0);
        }

        // ---------------------------------------------------------------- layouts

        [Fact]
        public void FirstVisitAsksForALayoutAndALaterChangeNeedsConfirming()
        {
            Scene(savedBoard: null);
            // Before a layout is chosen, the panel is open, input is blocked and the default
            // 144-tile layout is on the board.
            Assert.True(selection.selectionPanel.activeSelf && gm.BlockInput);
            Assert.Equal(144, Tiles.Count);

            // On a first visit, picking a layout applies it at once without confirmation, saves it
            // and closes the panel.
            selection.SecondToggle.isOn = true;
            StandIn.Step();
            Assert.Equal((140, 1), (Tiles.Count, PlayerPrefs.GetInt("MAHJONG_BOARD")));
            Assert.False(selection.selectionPanel.activeSelf || gm.BlockInput);
            Assert.Contains("toggle", StandIn.PlayedAudio);

            // Once a layout is set, a new choice only opens the confirmation panel. The 140-tile
            // board stays until ConfirmBoardChange swaps in layout 2 with 168 tiles.
            selection.OpenPanel(true);
            selection.ThirdToggle.isOn = true;
            Assert.True(selection.ConfirmationPanel.activeSelf);
            Assert.Equal(140, Tiles.Count);
            selection.ConfirmBoardChange();
            Assert.Equal((168, 2), (Tiles.Count, PlayerPrefs.GetInt("MAHJONG_BOARD")));
        }

        [Fact]
        public void PickingAnotherLayoutInTheToggleGroupOnAFirstVisitAppliesIt()
        {
            MahjongBoard.Selection = 0;   // the app-wide choice of a fresh run
            Scene(savedBoard: null);
            // The group is attached after Scene, so the first toggle is on when the second is
            // picked; the group then turns the first off.
            selection.tGroup = Make<ToggleGroup>("Toggles");
            foreach (var t in new[] { selection.FirstToggle, selection.SecondToggle, selection.ThirdToggle }) t.group = selection.tGroup;
            Assert.True(selection.FirstToggle.isOn);

            selection.SecondToggle.isOn = true;
            StandIn.Step();

            Assert.Equal((140, 1), (Tiles.Count, PlayerPrefs.GetInt("MAHJONG_BOARD")));
            Assert.False(selection.FirstToggle.isOn);
            Assert.False(selection.selectionPanel.activeSelf || gm.BlockInput);
        }

        // ---------------------------------------------------------------- rules

        [Fact]
        public void ATileIsFreeWithNothingOnTopAndOneSideOpen()
        {
            Scene();
            Assert.True(gm.CanRemove(At(1, 0, 0)));    // left end of a row
            Assert.False(gm.CanRemove(At(2, 0, 0)));   // neighbours on both sides
            Assert.True(gm.CanRemove(At(12, 0, 0)));   // right end
            Assert.False(gm.CanRemove(At(7, 3, 4)));   // right side open, but covered
            Assert.False(gm.CanRemove(At(6, 3, 3)));   // held by the single top tile
            Assert.True(gm.CanRemove(At(7, 4, 4)));

            // A blocked tile flashes Incorrect with the mismatch sound and is back to Normal after
            // 0.3 seconds. It does not stop a free tile from being selected next.
            Click(At(2, 0, 0));
            Assert.Equal(TileHighlightState.Incorrect, At(2, 0, 0).GetCurrentState);
            Assert.Contains("mismatch", StandIn.PlayedAudio);
            StandIn.Seconds(0.3f);
            Assert.Equal(TileHighlightState.Normal, At(2, 0, 0).GetCurrentState);
            Click(At(1, 0, 0));
            Assert.Equal(TileHighlightState.Selected, At(1, 0, 0).GetCurrentState);
        }

        [Fact]
        public void TwoFreeTilesOfDifferentTypesStay()
        {
            Scene();
            var free = Tiles.Where(gm.CanRemove).ToList();
            var a = free[0];
            // A free tile of another type; clicking it after a is a mismatch, so it is marked
            // Incorrect and nothing is removed.
            var c = free.First(t => t.id != a.id);

            Click(a);
            Click(c);

            Assert.Equal(144, gm.TilesToGo);
            Assert.Equal(TileHighlightState.Incorrect, c.GetCurrentState);
            Assert.Equal(0, gm.CurrentMatches);
        }

        // ---------------------------------------------------------------- win sound, best time, redo

        [Fact]
        public void WinningABoardPlaysTheWinSound()
        {
            Scene(1);
            Leave((0, 0, 0, MahjongTileType.tile3), (13, 0, 0, MahjongTileType.tile3));

            Click(At(0, 0, 0));
            Click(At(13, 0, 0));
            Assert.Contains("win", StandIn.PlayedAudio);
        }

        [Fact]
        public void ASlowerWinKeepsTheSavedBestTime()
        {
            // A stored best of 30 seconds beats this win's 65 seconds, so it stays saved and is
            // the best time shown.
            PlayerPrefs.SetFloat("MAHJONGBEST_1", 30f);
            Scene(1);
            Leave((0, 0, 0, MahjongTileType.tile3), (13, 0, 0, MahjongTileType.tile3));

            Click(At(0, 0, 0));
            Elapsed(65.4);
            Click(At(13, 0, 0));

            Assert.Equal(30f, PlayerPrefs.GetFloat("MAHJONGBEST_1"));
            Assert.Equal(("01:05", "00:30"), (win.FinalTimeText.text, win.BestTimeText.text));
        }

        [Fact]
        public void RedoAfterAShuffleLeavesTheRedealtTilesAlone()
        {
            // Seed 13 with these four cells gives a shuffle that puts the tile2 pair on the undone
            // tile1 match's cells, which the asserts below pin down.
            Scene(0, seed: 13);
            Leave((1, 0, 0, MahjongTileType.tile1), (3, 0, 0, MahjongTileType.tile1),
                  (5, 0, 0, MahjongTileType.tile2), (7, 0, 0, MahjongTileType.tile2));
            Click(At(1, 0, 0));
            Click(At(3, 0, 0));
            gm.UndoMove();
            gm.Shuffle();
            var dealt = Tiles;
            // With this seed the shuffle puts the other type's pair on the undone move's cells.
            Assert.Equal(MahjongTileType.tile2, At(1, 0, 0).id);
            Assert.Equal(MahjongTileType.tile2, At(3, 0, 0).id);

            // After a shuffle, redo leaves the board as it is: the same tiles stay, four remain to
            // go, and a following undo changes nothing either.
            gm.RedoMove();

            Assert.Equal(dealt, Tiles);
            Assert.Equal(4, gm.TilesToGo);
            gm.UndoMove();
            Assert.Equal(dealt, Tiles);
        }
    }
}
