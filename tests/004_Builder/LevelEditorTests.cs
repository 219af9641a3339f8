/*
 * Drives the helicopter ski level editor through its own UI, as a user would. Editor builds the
 * scene from the editor's managers, with Wired filling unset UI references with child objects, and
 * copies the bundled Slope level into a new level folder so the file lists have content. Menu,
 * Point, Mouse and Drag pick menu entries, answer modals, move the pointer in world coordinates
 * and hold mouse buttons across frames. The first test takes a file through creating sets,
 * placing, moving, copying and deleting objects, then saving, renaming, loading and deleting; the
 * second checks which names and files the data manager refuses.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Advent.Tests.Ski;
using SkiGame;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static HelicopterEditorUIManager;

namespace Advent.Tests.Builder
{
    /// <summary>The helicopter/ski level editor: level files, their sets, the objects placed in a set and their probabilities.</summary>
    public class LevelEditorTests : SkiTest
    {
        /// <summary>
        /// Set by Editor, like every field below, so each test must call Editor before anything
        /// else.
        /// </summary>
        string dir;
        HelicopterEditorDataManager data;
        HelicopterEditorUIManager ui;
        HelicopterEditorModal modal;
        HelicopterEditorPlaceablesPanelManager panels;
        EventSystem events;
        Camera cam;

        /// <summary>Gives every unset UI field of a component (boxes, buttons, texts, fields, sliders) its own child, as the scene wires them.</summary>
        static T Wired<T>(T c) where T : Component
        {
            // Only public instance fields of the declared type are visited.
            foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // A field typed as a base of TextMeshProUGUI, such as TMP_Text, still gets a
                // concrete component that AddComponent can create.
                var t = f.FieldType.IsAssignableFrom(typeof(TextMeshProUGUI)) ? typeof(TextMeshProUGUI) : f.FieldType;
                // && binds tighter than ||, so a field is skipped when it already holds a live
                // object or when its type is neither GameObject, RectTransform nor a UIBehaviour;
                // a null Button field gets a child, while a float field is left alone.
                if (f.GetValue(c) is Object o && o != null || t != typeof(GameObject) && t != typeof(RectTransform) && !typeof(UIBehaviour).IsAssignableFrom(t)) continue;
                // The child is named after the field and has a RectTransform so UI components can
                // sit on it.
                var go = new GameObject(f.Name, typeof(RectTransform));
                go.transform.SetParent(c.transform, false);
                // GameObject fields take the child itself, RectTransform fields its transform, and
                // all others a new component of the resolved type.
                f.SetValue(c, t == typeof(GameObject) ? go : t == typeof(RectTransform) ? go.transform : go.AddComponent(t));
            }
            return c;
        }

        /// <summary>The editor scene: a level folder holding Slope.txt, the editor's managers and panels, the level's object pools, a camera.</summary>
        void Editor()
        {
            Directory.CreateDirectory(dir = Path.Combine(DataDir, "SkiGameLevels"));
            // The copied Slope level gives the load and list steps a known file; the first test
            // expects three sets, four objects in the first set, and "Heart Run" as the second
            // set.
            File.WriteAllText(Path.Combine(dir, "Slope.txt"), Resources.Load<TextAsset>("SkiGameLevels/Slope").text);
            data = Make<HelicopterEditorDataManager>(setup: d => d.pathToLevels = dir);
            // Wired creates the input field but not its placeholder, so a text child is attached
            // to it.
            modal = Make<HelicopterEditorModal>(setup: m => Wired(m).inputField.placeholder = Child(m.transform, "Placeholder").AddComponent<TextMeshProUGUI>());
            var controls = Make<LevelSetControls>(setup: c => Wired(c));
            ui = Make<HelicopterEditorUIManager>(setup: u =>
            {
                Wired(u);
                u.dataManager = data; u.modal = modal; u.levelSetControls = controls;
                // Both probability windows start hidden, so IsObjectProbabilityWindowActive only
                // turns true when a click opens one.
                u.setProbabilityWindow = Make<ProbabilityWindow>("SetProbability", w => Wired(w).window.gameObject.SetActive(false));
                u.objectProbabilityWindow = Make<ProbabilityWindow>("ObjectProbability", w => Wired(w).window.gameObject.SetActive(false));
            });

            var host = new GameObject("SkiGameController");   // the level's scroller pool hangs under the game, switched off in the editor
            host.SetActive(false);
            // Components added to an inactive object do not get Awake, so the singleton is
            // assigned by hand.
            SkiGameController.instance = host.AddComponent<SkiGameController>();
            var objects = Make<LevelObjectManager>(setup: m =>
            {
                // One pool per template key, each starting with one object; the obstacles list the
                // test searches later includes the ROCK entry.
                m.poolEntries = Templates().Select(kv => new LevelObjectManager.PoolEntry { name = kv.Key, pool = new LevelObjectPool { template = kv.Value, startingAmount = 1 } }).ToArray();
                m.storageTransform = new GameObject("Storage").transform;
            });
            Make<HelicopterEditorInteractionManager>(setup: i =>
            {
                i.dataManager = data; i.uiManager = ui; i.levelObjectManager = objects;
                i.levelPlaneTransform = new GameObject("Plane").transform;
                i.editorBounds = new Vector2(2.5f, 1.5f);                  // x 0..50 spans -2.5..2.5, y 0..15 spans 1.5..-1.5
                // The test's click is a press and release on consecutive frames with no pointer
                // movement, so it stays under both limits, while Drag moves well past the distance
                // limit.
                i.clickDurationThreshold = 0.5f; i.clickDistanceThreshold = 10f;
            });
            panels = Make<HelicopterEditorPlaceablesPanelManager>(setup: p =>
            {
                Wired(p);
                p.levelObjectManager = objects;
                // Each scroll rect's content is its own transform, so tiles are created where the
                // test searches for them.
                p.obstaclesScrollRect.content = (RectTransform)p.obstaclesScrollRect.transform;
                p.collectiblesScrollRect.content = (RectTransform)p.collectiblesScrollRect.transform;
                p.template = StandIn.Prefab("Panel", g => Wired(g.AddComponent<HelicopterEditorObjectPanel>())).GetComponent<HelicopterEditorObjectPanel>();
            });
            events = Make<EventSystem>();
            // The camera sits at z -10 facing the plane at z 0, so Point can project plane
            // coordinates; the tag makes it Camera.main.
            cam = Make<Camera>("Main Camera", c => { c.tag = "MainCamera"; c.transform.position = new Vector3(0, 0, -10); });
            StandIn.Step();
        }

        /// <summary>Picks a menu entry and answers its modals: a file from the list, then a typed name, confirming while a modal is open.</summary>
        void Menu(MenuActions action, string file = null, string name = null)
        {
            // The enum value is used directly as the entry's dropdown index.
            ui.menuDropdown.value = (int)action;
            if (file != null)
            {
                // FindIndex gives -1 when the file name is not listed.
                modal.dropDownField.value = modal.dropDownField.options.FindIndex(o => o.text == file);
                modal.confirmButton.onClick.Invoke();
                StandIn.Step();                                          // a follow-up modal opens at the end of the frame
            }
            if (name != null) modal.inputField.text = name;
            // Confirms only if a modal is still open; a successful save opens none.
            if (modal.modal.activeSelf) modal.confirmButton.onClick.Invoke();
            StandIn.Step();
        }

        void Point(float x, float y) => Input.mousePosition = cam.WorldToScreenPoint(new Vector3(x, y, 0));
        /// <summary>
        /// KeyCode.Mouse0 plus 0 is the left button and plus 1 the right; every change is followed
        /// by one frame.
        /// </summary>
        static void Mouse(int button, bool down) { Input.SetKey(KeyCode.Mouse0 + button, down); StandIn.Step(); }

        /// <summary>Presses on a world point, drags to another over two frames and releases; with <paramref name="spaceThenTo"/> it taps Space there and drags on.</summary>
        void Drag(float x0, float y0, float x1, float y1, Vector2? spaceThenTo = null)
        {
            Point(x0, y0); Mouse(0, true);
            // Cleared after the press, so only the press lands on whatever was put under the
            // pointer beforehand.
            events.underPointer.Clear();
            Point(x1, y1); StandIn.Frames(2);
            if (spaceThenTo is Vector2 to) { Input.SetKey(KeyCode.Space, true); StandIn.Step(); Input.SetKey(KeyCode.Space, false); Point(to.x, to.y); StandIn.Frames(2); }
            Mouse(0, false);
        }

        LevelDataManager.LevelSet Set => data.GetCurrentLevelSet();
        /// <summary>
        /// Positions are rounded to whole level units so small projection errors do not break
        /// comparisons.
        /// </summary>
        static Vector2 Round(Vector2 v) => new Vector2(Mathf.Round(v.x), Mathf.Round(v.y));
        /// <summary>
        /// Counts every LevelObject in the scene, placed copies included.
        /// </summary>
        int Placed => Object.FindObjectsOfType<LevelObject>().Length;

        [Fact]
        public void TheEditorMakesAFileWithAStageOnlySet_PlacesMovesDuplicatesAndDeletesObjects_SavesRenamesLoadsAndDeletesFiles()
        {
            Editor();
            Assert.Equal("Please create or load a file...", ui.levelSetControls.TitleText.text);

            Menu(MenuActions.NewFile, name: "Peaks");
            Assert.True(File.Exists(Path.Combine(dir, "Peaks.txt")));
            Assert.Equal("Level File: Peaks", ui.levelSetControls.TitleText.text);

            var controls = ui.levelSetControls;
            controls.createSetButton.onClick.Invoke();
            controls.LevelSetName.text = "Ridge";                       // renamed as it is typed
            controls.stageOnlyButton.onClick.Invoke();
            controls.probabilityButton.onClick.Invoke();
            ui.setProbabilityWindow.easySlider.value = 0.25f;
            StandIn.Step();
            Assert.Equal(("Ridge", true, "Stages Only\nOn"), (Set.name, Set.stageOnly, controls.stageOnlyButtonText.text));
            // Only the easy slider was moved, so medium and hard stay at 100%.
            Assert.Equal("Probabilities\n25% | 100% | 100%", controls.probabilityButtonText.text);
            Assert.True(controls.dirtyIndicator.enabled);

            // Drag the ROCK tile from the obstacles list into the level, then move the placed rock.
            var tile = panels.obstaclesScrollRect.content.GetComponentsInChildren<HelicopterEditorObjectPanel>().Single(p => p.objectKey == "ROCK");
            Assert.Equal(Color.red, tile.image.color);
            events.underPointer.Add(tile.gameObject);
            // With bounds 2.5 by 1.5, world x 1 maps to (1 + 2.5) / 5 * 50 = 35 and world y -0.5
            // maps to (1.5 + 0.5) / 3 * 15 = 10.
            Drag(-2, -1.2f, 1, -0.5f);
            var rock = Assert.Single(Set.levelObjectNotations);
            Assert.Equal(("ROCK", new Vector2(35, 10)), (rock.objectKey, Round(rock.position)));
            Drag(1, -0.5f, -1, 0.5f);
            // World (-1, 0.5) maps to ((-1 + 2.5) / 5 * 50, (1.5 - 0.5) / 3 * 15) = (15, 5).
            Assert.Equal(new Vector2(15, 5), Round(rock.position));

            // Space while dragging the rock leaves one copy behind and the rock goes on with the pointer (no third object).
            Drag(-1, 0.5f, 0, 0.5f, spaceThenTo: new Vector2(2, 0.5f));
            // The dragged rock comes first, at x 2 → 45; the copy left where Space was pressed, at
            // x 0 → 25, comes second.
            Assert.Equal(new[] { new Vector2(45, 5), new Vector2(25, 5) }, Set.levelObjectNotations.Select(l => Round(l.position)));
            Assert.Equal(2, Placed);

            // A short click opens the object's probability window; a right click deletes the copy.
            Point(2, 0.5f); Mouse(0, true); Mouse(0, false);
            Assert.True(ui.IsObjectProbabilityWindowActive());
            ui.objectProbabilityWindow.medSlider.value = 0.5f;
            Point(0, 0.5f); Mouse(1, true); Mouse(1, false);
            // The right click at x 0 hits the copy, so the original rock is the one left.
            Assert.Same(rock, Assert.Single(Set.levelObjectNotations));
            // Only the medium slider was moved, so the easy frequency keeps its value of 1.
            Assert.Equal((1f, 0.5f), (rock.frequencyEasy, rock.frequencyMedium));

            Menu(MenuActions.SaveFile);
            Assert.False(data.IsDirty);
            Menu(MenuActions.RenameFile, "Peaks", "Summit");
            Assert.False(File.Exists(Path.Combine(dir, "Peaks.txt")));
            Assert.Equal("Summit", data.currentFileName);
            // Reading the renamed file back shows that the saved set and object values survived
            // the rename.
            var saved = LevelDataManager.ParseFile(File.ReadAllText(Path.Combine(dir, "Summit.txt"))).sets.Single();
            Assert.Equal(("Ridge", true, 0.25f), (saved.name, saved.stageOnly, saved.frequencyEasy));
            Assert.Equal(("ROCK", new Vector2(45, 5), 0.5f), (saved.levelObjectNotations[0].objectKey, Round(saved.levelObjectNotations[0].position), saved.levelObjectNotations[0].frequencyMedium));

            Menu(MenuActions.LoadFile, "Slope");
            Assert.Equal(("Tree Gate", "1/3", 4), (controls.LevelSetName.text, controls.SetIndexText.text, Placed));
            // Moves from the first set of Slope to the second.
            controls.nextButton.onClick.Invoke();
            Assert.Equal("Heart Run", controls.LevelSetName.text);

            Menu(MenuActions.DeleteFile, "Summit");
            Assert.False(File.Exists(Path.Combine(dir, "Summit.txt")));
            // After Summit is deleted, only the copied Slope file is left in the list.
            Assert.Equal(new[] { "Slope" }, data.GetLevelFileNames());
            Assert.DoesNotContain(StandIn.Log, l => l.StartsWith("Exception:"));
        }

        [Fact]
        public void FileNamesMustBeNewAndNotBlank_AndAFileThatIsNotOpenCannotBeSaved()
        {
            Editor();
            File.WriteAllText(Path.Combine(dir, "Outside.txt"), "");    // made after the list was read
            // Blank and already listed names are refused, and so is a name whose file exists on
            // disk but was never listed.
            Assert.False(data.CreateNewFile(" ") || data.CreateNewFile("Slope") || data.CreateNewFile("Outside"));
            // Refused cases: renaming to the same name, renaming to an empty name, and renaming a
            // file that does not exist.
            Assert.False(data.RenameFile("Slope", "Slope") || data.RenameFile("Slope", "") || data.RenameFile("Nowhere", "Else"));
            Assert.False(data.DeleteFile("Outside"));                    // only listed files are deleted
            Assert.True(File.Exists(Path.Combine(dir, "Outside.txt")));

            // No file is open, so choosing Save fails and shows an error modal instead.
            ui.menuDropdown.value = (int)MenuActions.SaveFile;
            Assert.Equal("The file failed to save.", modal.titleField.text);
            Assert.True(modal.modal.activeSelf);
        }
    }
}
