using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SkiGame.LevelDataManager;

namespace Advent.Tests.Ski
{
    public class LevelFileTests : SkiTest
    {
        /// <summary>
        /// Reloaded from Resources on every access; its three sets and one stage are what the
        /// counts and names asserted below depend on.
        /// </summary>
        static string Slope => Resources.Load<TextAsset>("SkiGameLevels/Slope").text;

        /// <summary>
        /// Returns the encoder after one StandIn.Step so its setup has run; file is the path of the
        /// Slope copy, which later saves overwrite.
        /// </summary>
        LevelEncoder Encoder(out string file)
        {
            var dir = Path.Combine(DataDir, "levels");
            Directory.CreateDirectory(dir);
            // The assignment inside the call fills the out parameter and names the file that gets
            // written.
            File.WriteAllText(file = Path.Combine(dir, "Slope.txt"), Slope);
            // Each palette prefab carries its key on a LevelEncoderObject, which is how the tests
            // later read back the type of each placed child.
            GameObject Palette(string type) => StandIn.Prefab(type, go => go.AddComponent<LevelEncoderObject>().type = type);
            var encoder = Make<LevelEncoder>(setup: e =>
            {
                e.pathToLevels = dir; e.bounds = e.transform;
                e.fileNameText = Child(e.transform, "File").AddComponent<TMP_InputField>();
                e.setNameText = Child(e.transform, "Set").AddComponent<TMP_InputField>();
                e.confirmNewFileScreen = Child(e.transform, "Confirm");
                e.newFileName = Child(e.confirmNewFileScreen.transform, "Name").AddComponent<TextMeshProUGUI>();
                e.easyFrequencySlider = Child(e.transform, "Easy").AddComponent<Slider>();
                e.mediumFrequencySlider = Child(e.transform, "Medium").AddComponent<Slider>();
                e.hardFrequencySlider = Child(e.transform, "Hard").AddComponent<Slider>();
                e.tree = Palette("TREE"); e.rock = Palette("ROCK"); e.snowman = Palette("SNOWMAN"); e.santahat = Palette("SANTAHAT");
                e.present = Palette("PRESENT"); e.snowflake = Palette("SNOWFLAKE"); e.heart = Palette("HEART");
            });
            // One frame lets the encoder's lifecycle methods run before a test drives it.
            StandIn.Step();
            return encoder;
        }

        [Fact]
        public void LevelFilesParseAndSerializeRoundTrip()
        {
            var data = ParseFile(Slope);
            // Sets keep their file order, and the lower-case lookup on the next line still finds
            // "Tree Gate", so name lookup ignores case.
            Assert.Equal(new[] { "Tree Gate", "Heart Run", "Hat Hill" }, data.sets.Select(s => s.name));
            var rock = data.GetSetByName("tree gate").levelObjectNotations[3];
            // Per-object frequencies are stored in the file as percentages, so 0, 50 and 100 parse
            // to 0, 0.5 and 1, matching the text asserted below.
            Assert.Equal(("ROCK", new Vector2(25, 12), 0f, 0.5f, 1f), (rock.objectKey, rock.position, rock.frequencyEasy, rock.frequencyMedium, rock.frequencyHard));
            Assert.Equal(0.5f, data.sets[1].frequencyHard);
            Assert.True(data.sets[2].stageOnly && !data.sets[0].stageOnly);
            Assert.Equal(new Vector2(12.5f, 7.5f), data.sets[2].levelObjectNotations[0].position);
            var stage = Assert.Single(data.stages);
            Assert.Equal("Forest", stage.name);
            Assert.Equal(new[] { "Tree Gate", "Hat Hill", "Heart Run" }, stage.sets);
            Assert.Equal(new[] { 0, 1, 2 }, stage.shuffle);

            string text = CreateLevelDataFile(data);
            // Re-serializing a parse of the serialized text yields the same string, so the format
            // is stable after one pass.
            Assert.Equal(text, ParseFile(text).Serialize());
            Assert.Contains("[ROCK|25, 12|0, 50, 100]", text);
            Assert.DoesNotContain("-Freq", text.Split("Set: Heart Run")[0]);  // default frequencies are left out
        }

        [Fact]
        public void ParserRules_CaseAndLineEndingsAreFree_BadEntriesAreSkipped()
        {
            // Mixes CRLF and LF endings, lower-case keywords, blank lines and a "Set:" with no
            // name to show which entries the parser keeps.
            var data = ParseFile("# sets\r\nset: a\r\n-lons:\r\n[tree|1,2]\r\n[ROCK|x,2]\r\n[ROCK|1]\r\n[HEART|3,4|150,50,oops]\r\n-freq: 10,20\r\n\r\n"
                + "Set:\n\nStage: S\n-Sets:\nA\nmissing\n-Shuffle: 1,x\n-Freq: 0,0,100\n");
            var set = Assert.Single(data.sets);
            // "tree" is upper-cased, while "[ROCK|x,2]" with an unreadable coordinate and
            // "[ROCK|1]" with only one coordinate are both dropped.
            Assert.Equal(new[] { "TREE", "HEART" }, set.levelObjectNotations.Select(l => l.objectKey));
            var heart = set.levelObjectNotations[1];
            Assert.Equal((0f, 0.5f, 1f), (heart.frequencyEasy, heart.frequencyMedium, heart.frequencyHard)); // out of range is off, unreadable keeps 1
            Assert.Equal(1f, set.frequencyEasy);  // a -Freq line needs three values
            var stage = Assert.Single(data.stages);
            Assert.Empty(stage.shuffle);           // one bad index drops the shuffle
            // The stage's "-Freq: 0,0,100" gives 0 for easy and 1 for hard.
            Assert.Equal((0f, 1f), (stage.frequencyEasy, stage.frequencyHard));
        }

        [Fact]
        public void StagesBuildTheirSetsInOrder_PlacingObjectsInTheSetBoundsAtTheCurrentTier()
        {
            // Builds the controller and player and steps once so Objects.levelDesigner is ready
            // before GenerateStage is called.
            Build<SkiGameController, Player>();
            StandIn.Step();
            var data = ParseFile(Slope);
            // "Nowhere" is not a set in Slope, so the stage holds one real set and one unmatched
            // name.
            var stage = new Stage { name = "Test", sets = { "Tree Gate", "Nowhere" } };
            var sets = Objects.levelDesigner.GenerateStage(data, stage);
            // Each set parent is named "stage: set", and an unmatched name becomes an empty
            // "[MISSING SET]" parent rather than an error.
            Assert.Equal(new[] { "Test: Tree Gate", "Test: [MISSING SET]" }, sets.Select(s => s.setParent.name));
            Assert.Equal(3, sets[0].levelObjects.Count);  // the rock is 0% at the easy tier
            Assert.Empty(sets[1].levelObjects);
            var tree = sets[0].levelObjects[0];
            Assert.IsType<Obstacle>(tree);
            Assert.Equal(new Vector3(-3f, -13.2f), (Vector3)(Vector2)tree.transform.position);  // x 10/50, y 3/15 down from the set's top
            Assert.Same(sets[0].setParent.transform, tree.transform.parent);
        }

        [Fact]
        public void TheLevelEncoderShowsASetAndSavesItsEdits()
        {
            var encoder = Encoder(out var file);
            // NextFile opens Slope, the only file in the folder, and shows its first set.
            encoder.NextFile();
            StandIn.Step();
            Assert.Equal(("Slope", "Tree Gate"), (encoder.fileNameText.text, encoder.setNameText.text));
            var placed = encoder.GetComponentsInChildren<LevelEncoderObject>();
            Assert.Equal(new[] { "TREE", "TREE", "PRESENT", "ROCK" }, placed.Select(p => p.type));
            // The tree stored at (10, 3) is placed at local (10, -3), so file y is flipped to
            // point down the slope.
            Assert.Equal(new Vector3(10, -3, 0), placed[0].transform.localPosition);

            // Moving it to (20, -6) should save as (20, 6), undoing the flip.
            placed[0].transform.localPosition = new Vector3(20, -6, 0);
            encoder.easyFrequencySlider.value = 0.5f;
            // SetEasyFrequency is called after the slider changes so the new value is in the set
            // before it is saved.
            encoder.SetEasyFrequency();
            encoder.SaveDataToFile();
            var saved = ParseFile(File.ReadAllText(file));
            Assert.Equal(3, saved.sets.Count);
            Assert.Equal(new Vector2(20, 6), saved.sets[0].levelObjectNotations[0].position);
            Assert.Equal(0.5f, saved.sets[0].frequencyEasy);
            // The rock's medium frequency of 0.5 survives the save, so object frequencies the
            // encoder did not touch are written back unchanged.
            Assert.Equal(0.5f, saved.sets[0].levelObjectNotations[3].frequencyMedium);

            // SetFileName stores the name, OpenConfirmFile shows it on the confirm screen, and
            // CreateBlankFile writes Blank.txt into pathToLevels.
            encoder.SetFileName("Blank");
            encoder.OpenConfirmFile();
            Assert.Equal("Blank", encoder.newFileName.text);
            encoder.CreateBlankFile();
            Assert.True(File.Exists(Path.Combine(encoder.pathToLevels, "Blank.txt")));
        }

        [Fact]
        public void TheLevelEncoderKeepsStagesAndStageOnlySets()
        {
            var encoder = Encoder(out var file);
            encoder.NextFile();
            encoder.BackSet();                    // Hat Hill, a stage-only set, is on screen
            StandIn.Step();
            // Saving while a stage-only set is on screen must keep that flag and the stage with
            // its three-entry shuffle.
            encoder.SaveDataToFile();
            var saved = ParseFile(File.ReadAllText(file));
            Assert.True(saved.GetSetByName("Hat Hill").stageOnly);
            var stage = Assert.Single(saved.stages);
            Assert.Equal(new[] { "Tree Gate", "Hat Hill", "Heart Run" }, stage.sets);
            Assert.Equal(3, stage.shuffle.Count);
        }

        [Fact]
        public void LevelFilesWriteDecimalPointsInACommaCulture()
        {
            var encoder = Encoder(out var file);
            var culture = CultureInfo.CurrentCulture;
            // A clone of the invariant culture with a comma separator, so any number formatted
            // through the current culture would come out as "12,5".
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            try
            {
                CultureInfo.CurrentCulture = comma;
                var lon = new LevelObjectNotation { objectKey = "TREE", position = new Vector2(12.5f, 3.25f) };
                // Serialize writes decimal points even while the comma culture is current.
                Assert.Equal("[TREE|12.5, 3.25]", lon.Serialize());
                encoder.NextFile();
                encoder.BackSet();
                StandIn.Step();
                encoder.SaveDataToFile();
            }
            finally { CultureInfo.CurrentCulture = culture; }
            // Parsed after the culture is restored; Hat Hill's (12.5, 7.5) coming back intact
            // shows the file was written with points.
            Assert.Equal(new Vector2(12.5f, 7.5f), ParseFile(File.ReadAllText(file)).GetSetByName("Hat Hill").levelObjectNotations[0].position);
        }

        [Fact]
        public void TheEditorSetPanelShowsTheLoadedFileAndItsCurrentSet()
        {
            Encoder(out var file);
            // Points the editor data manager at the same levels folder the Encoder helper filled.
            var data = Make<HelicopterEditorDataManager>(setup: d => d.pathToLevels = Path.GetDirectoryName(file));
            var panel = Make<LevelSetControls>(setup: c =>
            {
                GameObject Box(string n) => Child(c.transform, n);
                TMP_Text Text(string n) => Box(n).AddComponent<TextMeshProUGUI>();
                Button Btn(string n) => Box(n).AddComponent<Button>();
                c.TitleText = Text("Title"); c.SetIndexText = Text("Index"); c.stageOnlyButtonText = Text("StageOnly"); c.levelObjectCountText = Text("Count");
                c.dirtyIndicator = Box("Dirty").AddComponent<Image>(); c.LevelSetName = Box("Name").AddComponent<TMP_InputField>();
                c.LevelSetGroupUpperBox = Box("Upper"); c.LevelSetGroupLowerBox = Box("Lower"); c.SetIndexBox = Box("IndexBox"); c.PlaceableObjectSection = Box("Placeables");
                c.clearSetButton = Btn("Clear"); c.deleteSetButton = Btn("Delete"); c.stageOnlyButton = Btn("StageOnlyButton");
            });
            panel.UpdateLevelSetControls(data);
            // With no file loaded, the panel shows a prompt and hides both the set group and the
            // dirty indicator.
            Assert.Equal("Please create or load a file...", panel.TitleText.text);
            Assert.False(panel.LevelSetGroupUpperBox.activeSelf || panel.dirtyIndicator.gameObject.activeSelf);

            data.LoadFile("Slope");
            // PrevSet from the first set moves to the last, which is why the index reads "3/3" and
            // the name is Hat Hill.
            data.PrevSet();
            panel.UpdateLevelSetControls(data);
            panel.DisplayCurrentLevelSetName(data);
            Assert.Equal(("Level File: Slope", "3/3", "Stages Only\nOn", "Object Count: 3", "Hat Hill"),
                (panel.TitleText.text, panel.SetIndexText.text, panel.stageOnlyButtonText.text, panel.levelObjectCountText.text, panel.LevelSetName.text));
            Assert.True(panel.PlaceableObjectSection.activeSelf && panel.clearSetButton.interactable);
        }

        [Fact]
        public void ARunTimeIntervalOfZeroAddsNoTimedIncreaseAndDoesNotHang()
        {
            var difficulty = Make<SkiGameDifficultyManager>(setup: d => { d.runTimeInterval = 0f; d.timeBasedRateIncreaseAmount = 1f; d.currentDifficultyLevelIncreaseOverTime = 6f; });
            // Runs on a task with a 2-second wait, so a loop that never ends fails the test
            // instead of blocking it.
            Assert.True(Task.Run(difficulty.UpdateDifficultySystem).Wait(2000));
            // After one update with a zero interval, the level is 0.1 to three decimals and the
            // time-based multiplier stays at 1.
            Assert.Equal(0.1f, difficulty.currentDifficultyLevel, 3);
            Assert.Equal(1f, difficulty.GetTimeBasedDifficultyMultiplier());
        }

        [Fact]
        public void TheSleighDesignerPutsAWaitingItemBackInTheSlotItCameFrom()
        {
            Make<Player>();
            // A table holding only HEART and one stored replacement waiting to be used.
            var difficulty = Make<SkiGameDifficultyManager>(setup: d => { d.itemTable = new[] { "HEART" }; d.storedItemReplacements = 1; });
            Make<SkiGameController>();
            var sleigh = Make<SantaSleighLevelDesigner>(setup: s => s.itemsToReplace = new[] { "PRESENT", "HEART" });
            var lons = new List<LevelObjectNotation> { new LevelObjectNotation { objectKey = "PRESENT" }, new LevelObjectNotation { objectKey = "HEART" }, new LevelObjectNotation { objectKey = "TREE" } };
            // Call reaches ModifyLONsForDynamicDifficulty by name and edits the list in place.
            Call(sleigh, "ModifyLONsForDynamicDifficulty", lons);
            // The PRESENT becomes SNOWFLAKE while HEART and TREE stay, and the stored replacement
            // count falls to 0.
            Assert.Equal(new[] { "SNOWFLAKE", "HEART", "TREE" }, lons.Select(l => l.objectKey));
            Assert.Equal(0, difficulty.storedItemReplacements);
        }
    }
}
