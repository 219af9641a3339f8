/*
 * Builds builder scenes by hand and drives them with clicks, tray presses and toolbar calls
 * stepped through StandIn frames. A builder is a BuilderManager subclass with its placeable and
 * toggle handlers; the tree test adds the interaction manager, a left and a right tray filler, and
 * a confirm modal. Most roots are built inactive and activated only after every reference is set,
 * so their startup code finds them filled. Designs are saved as JSON named after builderFilename
 * in persistentDataPath and read back through Saved. The display, gallery and lantern tests seed
 * PlayerPrefs keys and files before the builder starts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Advent.Builder;
using Advent.Builder.GingerbreadHouse;
using Advent.Builder.Lantern;
using Advent.Builder.Tree;
using Advent.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Builder
{
    /// <summary>The object builder: a tree builder scene with a left and a right tray, its variants, gallery and share.</summary>
    public class BuilderTests : EngineTest
    {
        /// <summary>
        /// The MainCamera tag lets Camera.main find it, which Click relies on to map world points
        /// to the screen. The event system is needed for the UI buttons.
        /// </summary>
        internal static Camera MainCamera()
        {
            var cam = new GameObject("Main Camera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            new GameObject("EventSystem").AddComponent<EventSystem>();
            return cam;
        }

        /// <summary>
        /// A 4x4 fully white sprite with a centred pivot, so a tap anywhere on it lands on drawn
        /// pixels; the flipped-item test uses a half-clear texture instead.
        /// </summary>
        internal static Sprite Opaque(string name)
        {
            var tex = new Texture2D(4, 4);
            tex.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray());
            var s = Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        internal static BuilderSpecificInfo Info(string file)
        {
            var info = ScriptableObject.CreateInstance<BuilderSpecificInfo>();
            info.builderFilename = file;
            return info;
        }

        static GameObject Under(GameObject parent, string name, params System.Type[] types)
        {
            var go = new GameObject(name, types);
            // worldPositionStays is false, so the child keeps its local position relative to the
            // parent.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// Prefab with an inactive Border child as child 0; edit mode shows that child on the
        /// selected item.
        /// </summary>
        static GameObject WithBorder(string name, string tag = "Untagged") => StandIn.Prefab(name, g =>
        {
            g.tag = tag;
            g.AddComponent<SpriteRenderer>();
            Under(g, "Border", typeof(SpriteRenderer)).SetActive(false);
        });

        /// <summary>A builder object (manager with its placeable and toggle handlers) as its scene holds it.</summary>
        internal static M Manager<M, P, T>(BuilderSpecificInfo info, System.Action<M> setup = null)
            where M : BuilderManager where P : BuilderPlaceableHandler where T : BuilderToggleHandler
        {
            var root = new GameObject("Builder");
            // The root stays inactive until the handlers, options, parents and the optional setup
            // are in place.
            root.SetActive(false);
            var bm = root.AddComponent<M>();
            bm.PlaceablesHandler = root.AddComponent<P>();
            bm.TogglesHandler = root.AddComponent<T>();
            // Both handlers load sprites from the "Builder" resource path, where the tests
            // register ornaments such as Builder/Ornaments1.
            Set(bm.PlaceablesHandler, "spritePaths", new[] { "Builder" });
            Set(bm.TogglesHandler, "spritePaths", new[] { "Builder" });
            bm.builderInfo = info;
            // The single placeable option carries the BuilderPlaceable tag.
            bm.PlaceablesOptions = new List<GameObject> { WithBorder("Ornament", "BuilderPlaceable") };
            bm.TogglesOptions = new List<GameObject> { WithBorder("Toggle") };
            bm.PlaceablesParent = Under(root, "Placeables");
            bm.TogglesParent = Under(root, "Toggles");
            setup?.Invoke(bm);
            root.SetActive(true);
            return bm;
        }

        static BuilderTrayHandler.CategoryButtonInfo Category(string name, BuilderTrayHandler.ItemType type, int max)
            => new BuilderTrayHandler.CategoryButtonInfo { categoryName = name, itemType = type, maxSpriteIndex = max, resourcePath = "Icons", spriteNameTemplate = name };

        BuilderManager builder;
        BuilderInteractionManager im;
        ConfirmModal modal;

        void TreeBuilder(params BuilderSpecificInfo.DefaultToggle[] defaults)
        {
            MainCamera();
            // The opaque sprite is registered under the resource path that the Ornaments1 tray
            // item places.
            StandIn.AddResource("Builder/Ornaments1", Opaque("Ornaments1"));
            var area = new GameObject("Area").AddComponent<BoxCollider2D>();
            // A 10 by 10 box at the origin spans -5 to 5 on each axis, so a drop at (8,0) lies
            // outside it.
            area.size = new Vector2(10, 10);
            area.tag = "BuilderInteractableArea";
            var info = Info("TreeDesign1");
            info.defaultToggles = defaults;
            builder = Manager<BuilderManager, TreeBuilderPlaceableHandler, TreeBuilderToggleHandler>(info,
                b => Set(b.TogglesHandler, "lightsAnimationPrefab", StandIn.Prefab("LightsAnimation")));
            modal = Make<ConfirmModal>("ConfirmModal");
            // The modal stays hidden until a clear asks for confirmation.
            modal.gameObject.SetActive(false);

            var ui = new GameObject("BuilderUI");
            // The UI root stays inactive while the tray handler, fillers and prefabs are wired,
            // and is activated at the end.
            ui.SetActive(false);
            im = ui.AddComponent<BuilderInteractionManager>();
            im.trayHandler = ui.AddComponent<BuilderTrayHandler>();
            var fillers = new[] { ui.AddComponent<TreeBuilderTrayFiller>(), ui.AddComponent<TreeBuilderTrayFiller>() };
            im.builderManager = builder;
            im.confirmModal = modal;
            im.EditModePanel = new GameObject("EditPanel");
            var camHolder = new GameObject("BuilderCam");
            camHolder.SetActive(false);
            im.BuilderCam = camHolder.AddComponent<ScrollingSceneCamera>();
            im.trayHandler.TrayButtonPrefab = StandIn.Prefab("TrayButton", g =>
            {
                g.AddComponent<Image>(); g.AddComponent<Button>(); g.AddComponent<TrayButton>();
                Under(g, "Selected");
            });
            var categoryButton = StandIn.Prefab("CategoryButton", g =>
            {
                var b = g.AddComponent<BuilderCategoryButton>();
                b.button = g.AddComponent<Button>();
                b.icon = g.AddComponent<Image>();
                b.selected = Under(g, "Selected", typeof(Image)).GetComponent<Image>();
                Under(g, "Label", typeof(TextMeshProUGUI));
            });
            var menu = StandIn.Prefab("ItemMenu", g =>
            {
                g.AddComponent<RectTransform>();
                Under(g, "CloseButton", typeof(Button));
                var scroll = g.AddComponent<ScrollRect>();
                scroll.content = (RectTransform)Under(g, "Content", typeof(RectTransform)).transform;
                g.AddComponent<ItemScrollMenu>().ScrollingContent = scroll;
            });
            for (int i = 0; i < 2; i++)
            {
                fillers[i].leftSide = i == 0;
                // The two fillers point at each other as the left and the right tray.
                fillers[i].otherTray = fillers[1 - i];
                fillers[i].categoryButtonPrefab = categoryButton.GetComponent<BuilderCategoryButton>();
                fillers[i].itemMenuPrefab = menu;
                fillers[i].layoutParent = (RectTransform)new GameObject("Layout", typeof(RectTransform)).transform;
                fillers[i].itemMenuParent = (RectTransform)new GameObject("Menus", typeof(RectTransform)).transform;
            }
            // The left tray holds Ornaments as placeables and Lights as a toggle; the right tray
            // holds Toppers in select mode.
            fillers[0].categoryButtonInfos = new[] { Category("Ornaments", BuilderTrayHandler.ItemType.Placeable, 2), Category("Lights", BuilderTrayHandler.ItemType.Toggle, 2) };
            fillers[1].categoryButtonInfos = new[] { Category("Toppers", BuilderTrayHandler.ItemType.Select, 1) };
            ui.SetActive(true);
            // One step runs the trays' startup, which builds the category buttons and item menus.
            StandIn.Step();
        }

        /// <summary>Press at a world point, optionally drag to another, and release.</summary>
        internal static void Click(Vector2 world, Vector2 releaseAt = default)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(world);
            Input.SetKey(KeyCode.Mouse0, true);
            StandIn.Step();
            // A default releaseAt of (0,0) means no drag, so a drag can never end exactly at the
            // origin.
            if (releaseAt != default)
            {
                Input.mousePosition = Camera.main.WorldToScreenPoint(releaseAt);
                // The held pointer stays at the drag target for two frames before the release.
                StandIn.Frames(2);
            }
            Input.SetKey(KeyCode.Mouse0, false);
            StandIn.Step();
        }

        /// <summary>
        /// Inactive tray buttons are included, so items in closed menus can still be found.
        /// </summary>
        static GameObject Tray(string item) => Object.FindObjectsOfType<TrayButton>(true).First(t => t.itemStr == item).gameObject;
        /// <summary>
        /// Invokes the button's handlers directly, without any pointer event.
        /// </summary>
        static void Press(string item) => Tray(item).GetComponent<Button>().onClick.Invoke();
        static BuilderSaveObject Saved(string file) => JsonUtility.FromJson<BuilderSaveObject>(File.ReadAllText(Path.Combine(Application.persistentDataPath, file + ".json")));
        internal static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");
        /// <summary>
        /// Fails if any logged line starts with "Exception".
        /// </summary>
        internal static void NoExceptions() => Assert.DoesNotContain(StandIn.Log, l => l.StartsWith("Exception"));

        [Fact]
        public void PlacesSelectsEditsDragsAndDeletesItems()
        {
            TreeBuilder();
            Press("Ornaments1");
            // With an item chosen in the tray, a tap inside the area places it at the tapped
            // point.
            Click(new Vector2(1, 1));
            var first = builder.CurrentActivePlaceables.Single();
            Near(new Vector3(1, 1, 0), first.transform.localPosition);

            Click(new Vector2(1, 1)); // a tap on a placed item selects it for editing
            Assert.Same(first, im.EditedObject);
            Assert.True(im.EditModePanel.activeSelf && first.transform.GetChild(0).gameObject.activeSelf);
            // Scale steps by 0.05: one decrease takes 1 to 0.95, and two increases come back to 1
            // and stay there.
            im.ScaleModify(false);
            Assert.Equal(0.95f, first.transform.localScale.x, 3);
            im.ScaleModify(true); im.ScaleModify(true); // held at scaleMax
            Assert.Equal(1f, first.transform.localScale.x, 3);
            im.RotationModify(true);
            im.FlipModify(true);
            // One clockwise step leaves z at 340, a turn of -20 degrees; the other direction gives
            // 20, as the display check below shows.
            Assert.Equal(340f, first.transform.eulerAngles.z, 2);
            Assert.True(first.GetComponent<SpriteRenderer>().flipX);

            Click(new Vector2(-1, -1)); // the first tap beside only closes the edit panel, the second places
            Assert.Null(im.EditedObject);
            Click(new Vector2(-1, -1));
            var second = builder.CurrentActivePlaceables[1];
            Click(new Vector2(-1, -1));
            // Moving the second item down a layer puts it first in the list, and its sorting order
            // becomes 5, the lowest number seen in the saves.
            im.LayerModify(false);
            Assert.Equal(new[] { second, first }, builder.CurrentActivePlaceables);
            Assert.Equal(5, second.GetComponent<SpriteRenderer>().sortingOrder);

            Click(new Vector2(1, 1), releaseAt: new Vector2(-3, 2)); // dragged inside the area: moved
            Near(new Vector3(-3, 2, 0), first.transform.position);
            // Releasing outside the 10 by 10 area deletes the dragged item.
            Click(new Vector2(-3, 2), releaseAt: new Vector2(8, 0)); // dropped outside: deleted
            Click(new Vector2(-1, -1));
            im.ToolbarDelete();
            StandIn.Step();
            Assert.Empty(builder.CurrentActivePlaceables);
            // The deletion leaves the design marked dirty until it is saved.
            Assert.True(BuilderInteractionManager.isDirty);
            NoExceptions();
        }

        [Fact]
        public void ATapOnTheDrawnHalfOfAFlippedItemSelectsIt()
        {
            TreeBuilder();
            var tex = new Texture2D(4, 4); // left half drawn, right half clear
            // SetPixels fills row by row, so i % 4 is the column; columns 0 and 1 are white and
            // columns 2 and 3 are clear.
            tex.SetPixels(Enumerable.Range(0, 16).Select(i => i % 4 < 2 ? Color.white : Color.clear).ToArray());
            StandIn.AddResource("Builder/Ornaments2", Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)));
            Press("Ornaments2");
            Click(new Vector2(1, 1));
            var item = builder.CurrentActivePlaceables.Single();
            // x 0.7 is left of the item's centre at 1, so the tap lands on the drawn half.
            Click(new Vector2(0.7f, 1)); // its drawn left half
            Assert.Same(item, im.EditedObject);
            im.FlipModify(true); // now drawn on the right
            Click(new Vector2(-3, -3)); // closes the edit panel
            Assert.Null(im.EditedObject);

            // After the flip the drawn half is on the right, so x 1.3 selects the item. Single
            // shows that the tap did not place a second item.
            Click(new Vector2(1.3f, 1));
            Assert.Same(item, im.EditedObject);
            Assert.Single(builder.CurrentActivePlaceables);
            NoExceptions();
        }

        [Fact]
        public void TraysToggleAndSelectItemsTheDesignSavesForDisplayAndClearAsksFirst()
        {
            TreeBuilder();
            // Menu trays list the left tray's categories first and then the right tray's.
            Assert.Equal(new[] { "Ornaments", "Lights", "Toppers" }, im.trayHandler.menuTrays.Select(t => t?.name)); // both trays keep their menus
            Press("Lights1");
            var on = builder.CurrentActiveToggles.Single();
            Assert.Equal("Lights1", on.Key.PrefabName);
            Assert.Equal(2, on.Value.transform.childCount); // the tree adds its lights animation
            // Child 0 of a tray button is its Selected marker.
            Assert.True(Tray("Lights1").transform.GetChild(0).gameObject.activeSelf);
            Press("Lights1"); // the same item again turns the category off
            Assert.Empty(builder.CurrentActiveToggles);
            Assert.False(Tray("Lights1").transform.GetChild(0).gameObject.activeSelf);
            Press("Toppers1");
            // In select mode pressing the active item again keeps it on, and pressing a different
            // item replaces it, so one topper stays active.
            Press("Toppers1"); // select mode keeps it on, marker too, and another item replaces it
            Assert.True(Tray("Toppers1").transform.GetChild(0).gameObject.activeSelf);
            Press("Toppers0");
            Assert.Equal("Toppers0", builder.CurrentActiveToggles.Single().Key.PrefabName);
            im.ChangeTray("Toppers");
            // ChangeTray opens the menu named after the category followed by "Menu".
            Assert.True(GameObject.Find("ToppersMenu").activeSelf);

            Press("Ornaments1");
            Click(new Vector2(1, 1));
            Click(new Vector2(1, 1));
            // The anticlockwise rotation and the vertical flip are stored in the save that the
            // display builder reads below.
            im.RotationModify(false);
            im.FlipModify(false);
            im.SaveButton();
            // Saving clears the dirty flag.
            Assert.False(BuilderInteractionManager.isDirty);
            im.LoadButton(); // shows the saved design, not a second copy on top
            Assert.True(builder.CurrentActivePlaceables.Count == 1 && !im.EditModePanel.activeSelf);
            PlayerPrefs.SetString("ObjectOnDisplay", "TreeDesign1"); // shown elsewhere by a display builder
            // A second builder with a different file name, in display mode, loads the design named
            // in ObjectOnDisplay.
            var display = Manager<BuilderManager, BuilderPlaceableHandler, BuilderToggleHandler>(Info("Other"), b => Set(b, "DisplayMode", true));
            StandIn.Step();
            var shown = display.CurrentActivePlaceables.Single();
            Near(new Vector3(1, 1, 0), shown.transform.localPosition);
            // The display shows the saved pose: position (1,1), 20 degrees and a vertical flip.
            Assert.True(Mathf.Approximately(20f, shown.transform.eulerAngles.z) && shown.GetComponent<SpriteRenderer>().flipY);
            Assert.Equal("Toppers0", display.CurrentActiveToggles.Single().Key.PrefabName);

            im.OnClickConfirmClear();
            Assert.True(modal.gameObject.activeSelf);
            Assert.Single(builder.CurrentActivePlaceables);
            // Only the confirmation empties the placeables and toggles, and the emptied design is
            // written to disk.
            modal.OnConfirmButtonClicked();
            Assert.Empty(builder.CurrentActivePlaceables);
            Assert.Empty(builder.CurrentActiveToggles);
            Assert.Empty(Saved("TreeDesign1").placeables);
            NoExceptions();
        }

        [Fact]
        public void PressingTheActiveDefaultToggleTurnsItOffWhateverTheCaseOfItsCategory()
        {
            // The default's category is "lights" in lower case, while the tray's category is
            // "Lights".
            TreeBuilder(new BuilderSpecificInfo.DefaultToggle { type = BuilderTrayHandler.ItemType.Toggle, category = "lights", item = "Lights1" });
            Assert.Equal("Lights1", builder.CurrentActiveToggles.Single().Key.PrefabName); // the default is on
            Press("Lights1"); // the tray's category reads "Lights"
            Assert.Empty(builder.CurrentActiveToggles);
            NoExceptions();
        }

        [Fact]
        public void GingerbreadHouseSavesItsLayersOnceOffsetAndLoadsThemBack()
        {
            // The offset is applied when loading, not when saving: the file holds 5 and 6, and the
            // reload shows 15 and 16.
            System.Action<GingerBreadHouseBuilderManager> offset = b => b.sortingNumberOffset = 10;
            var house = Manager<GingerBreadHouseBuilderManager, BuilderPlaceableHandler, BuilderToggleHandler>(Info("House1"), offset);
            StandIn.Step();
            house.DropPlaceable("Ornaments1", 0, 0);
            house.DropPlaceable("Ornaments2", 1, 0);
            house.SaveToFile();
            Assert.Equal(new[] { 5, 6 }, Saved("House1").placeables.Select(p => p.SortingNumber));
            var again = Manager<GingerBreadHouseBuilderManager, BuilderPlaceableHandler, BuilderToggleHandler>(Info("House1"), offset);
            StandIn.Step();
            Assert.Equal(new[] { 15, 16 }, again.CurrentActivePlaceables.Select(p => p.GetComponent<SpriteRenderer>().sortingOrder));
            NoExceptions();
        }

        [Fact]
        public void LanternShowsItsFrameColourAndGlowAndTheLightsSwitchRemembersItsState()
        {
            StandIn.AddResource("Lanterns/lantern2-Red", Opaque("lantern2-Red"));
            var info = Info("LanternX");
            // Lantern2 is both the display key's value and the file name; the index 2 taken from
            // it picks bg2, the second glow frame and the lantern2-Red sprite.
            info.extractBuilderIndexFromFileName = true;
            PlayerPrefs.SetString(info.builderDisplayKey, "Lantern2");
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "Lantern2.json"),
                "{\"placeables\":[],\"toggles\":[{\"Category\":\"Colours\",\"PrefabName\":\"colourRed\"}]}");
            var glowFrames = new List<Sprite> { Opaque("glow1"), Opaque("glow2") };
            var glow = new GameObject("Glow").AddComponent<SpriteRenderer>();
            var lantern = Manager<LanternBuilderManager, BuilderPlaceableHandler, LanternBuilderToggleHandler>(info, b =>
            {
                Set(b, "DisplayMode", true);
                b.Background = new GameObject("Background", typeof(PolygonCollider2D)).AddComponent<SpriteRenderer>();
                b.BackgroundOptions = new List<Sprite> { Opaque("bg1"), Opaque("bg2") };
                Set(b, "glowFrames", glowFrames);
                Set(b, "glowRenderer", glow);
                Set(b.TogglesHandler, "spritePaths", new[] { "Lanterns" });
            });
            StandIn.Step();
            Assert.Equal("bg2", lantern.Background.sprite.name);
            // In display mode the background's collider is disabled.
            Assert.False(lantern.Background.GetComponent<PolygonCollider2D>().enabled);
            Assert.Same(glowFrames[1], glow.sprite);
            Assert.Equal("lantern2-Red", lantern.CurrentActiveToggles.Single().Value.GetComponent<SpriteRenderer>().sprite.name);
            lantern.ToggleGlow();
            // After 0.4 simulated seconds the toggled glow has faded to alpha 0.
            StandIn.Seconds(0.4f);
            Assert.Equal(0f, glow.color.a);

            var overlay = new GameObject("LightsOff").AddComponent<SpriteRenderer>();
            var uiToggle = Make<Toggle>("LightsToggle");
            var lights = Make<Toggle_LanternLights>(setup: t => { Set(t, "lightsToggle", uiToggle); Set(t, "lightsOffImage", overlay); });
            // Toggle stores 0 under LanternLightsOn, shows the lights-off overlay and unchecks the
            // UI toggle.
            lights.Toggle();
            Assert.True(PlayerPrefs.GetInt("LanternLightsOn") == 0 && overlay.enabled && !uiToggle.isOn);
            // Checking the UI toggle reverses the stored value and hides the overlay, so the
            // component follows the toggle's own changes too.
            uiToggle.isOn = true;
            Assert.False(PlayerPrefs.GetInt("LanternLightsOn") == 0 || overlay.enabled);
        }

        internal static GameObject Tile(string name, Vector2 at)
        {
            var go = new GameObject(name, typeof(BoxCollider2D));
            // The tile is inactive so components can be added before their startup code runs.
            go.SetActive(false);
            go.transform.position = at;
            return go;
        }

        [Fact]
        public void GalleryChoosesTheDesignOnDisplayAndOpensOneForEditingEvenWithAShakyTap()
        {
            Device("Desktop");
            MainCamera();
            var info = Info("ObjectBuilderDataX");
            var buttons = new List<GameObject>();
            for (int i = 1; i <= 2; i++)
            {
                // i*3-6 places the two display buttons at x -3 and x 0.
                var go = Tile("DisplayButton" + i, new Vector2(i * 3 - 6, 0));
                var d = go.AddComponent<GalleryDisplayButton>();
                Set(d, "OnDisplayButton", Under(go, "On"));
                Set(d, "NotOnDisplayButton", Under(go, "Off"));
                Set(d, "filename", "ObjectBuilderData" + i);
                Set(d, "builderInfo", info);
                go.SetActive(true);
                buttons.Add(go);
            }
            var edit = Tile("ObjectToEdit_3", new Vector2(3, 3));
            edit.AddComponent<GalleryEditValue>().builderEditValue = "ObjectBuilderData3";
            edit.SetActive(true);
            Make<GalleryManager>(setup: g => { Set(g, "DisplayButtons", buttons); Set(g, "builderInfo", info); });
            StandIn.Step();
            // With nothing stored yet, the gallery seeds ObjectOnDisplay with the second design
            // and marks its button On.
            Assert.Equal("ObjectBuilderData2", PlayerPrefs.GetString("ObjectOnDisplay")); // the default, seeded
            Assert.True(buttons[1].transform.Find("On").gameObject.activeSelf);
            // Tapping the first button moves the display to it and swaps the On and Off markers.
            Click(buttons[0].transform.position);
            Assert.Equal("ObjectBuilderData1", PlayerPrefs.GetString("ObjectOnDisplay"));
            Assert.True(buttons[0].transform.Find("On").gameObject.activeSelf && buttons[1].transform.Find("Off").gameObject.activeSelf);

            var at = Camera.main.WorldToScreenPoint(new Vector2(3, 3));
            Input.mousePosition = at;
            Input.SetKey(KeyCode.Mouse0, true);
            StandIn.Step();
            // The release is 8 and 6 pixels (10 pixels) from the press and still counts as a tap:
            // the edit value is stored and the ObjectBuilder scene loads.
            Input.mousePosition = at + new Vector3(8, 6); // a few pixels of jitter is still a tap
            Input.SetKey(KeyCode.Mouse0, false);
            StandIn.Step();
            Assert.Equal("ObjectBuilderData3", PlayerPrefs.GetString("ObjectToEdit"));
            Assert.Equal("ObjectBuilder", SceneManager.GetActiveScene().name);
        }

        [Theory]
        [InlineData("Desktop")]
        [InlineData("Handheld")]
        public void ShareRendersTheSavedDesignAndSavesOrSharesTheImage(string device)
        {
            Device(device);
            var home = System.Environment.GetEnvironmentVariable("HOME");
            // HOME is pointed at the data directory as the save dialog's default folder, and the
            // finally block restores it.
            System.Environment.SetEnvironmentVariable("HOME", DataDir); // the save dialog's default folder
            try
            {
                MainCamera();
                // The design is saved first, so the copy built with the same file name loads it.
                var design = Manager<BuilderManager, BuilderPlaceableHandler, BuilderToggleHandler>(Info("ShareDesign"));
                StandIn.Step();
                design.DropPlaceable("Ornaments1", 0, 0);
                design.SaveToFile();
                var copy = Manager<BuilderManager, BuilderPlaceableHandler, BuilderToggleHandler>(Info("ShareDesign"));
                var share = Make<BuilderShare>(setup: s =>
                {
                    Set(s, "cam", new GameObject("ShareCam").AddComponent<Camera>());
                    s.previewImage = new GameObject("Preview", typeof(RectTransform)).AddComponent<RawImage>();
                    s.ShareCanvas = new GameObject("ShareCanvas");
                    s.ShareBuilder = copy;
                    s.DesktopSaveButton = new GameObject("DesktopSave");
                    s.MobileSaveButton = new GameObject("MobileSave");
                    s.captureMask = new GameObject("Mask").AddComponent<SpriteMask>();
                });
                Make<Analytics.Analytics>();
                StandIn.Step();
                share.OpenShareCanvas();
                // Two frames let the share view render the preview; its texture is 1080 wide.
                StandIn.Frames(2);
                Assert.Equal(1080, share.previewImage.texture.width);
                // Items in the share copy are drawn only inside the capture mask.
                Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, copy.CurrentActivePlaceables.Single().GetComponent<SpriteRenderer>().maskInteraction);
                // The desktop save button shows only on Desktop, and the mobile button only on
                // Handheld.
                Assert.Equal(device == "Desktop", share.DesktopSaveButton.activeSelf && !share.MobileSaveButton.activeSelf);
                string path;
                if (device == "Desktop")
                {
                    share.DesktopSaveImage();
                    // On Desktop the image goes to the path from the save dialog, and nothing is
                    // shared.
                    path = SFB.StandaloneFileBrowser.SavedPaths.Single();
                    Assert.Empty(NativeShare.Shared);
                }
                else
                {
                    share.MobileSaveImage();
                    path = NativeShare.Shared.Single().Files.Single();
                    // On Handheld the image is written to the temporary cache folder and shared
                    // with the builder's share text.
                    Assert.Equal(Application.temporaryCachePath, Path.GetDirectoryName(path));
                    Assert.Equal(copy.builderInfo.nativeShareText, NativeShare.Shared[0].Text);
                }
                Assert.Equal("saveimage_objectbuilder.png", Path.GetFileName(path));
                Assert.True(File.Exists(path));
                // Either way of saving logs exactly one BuilderShared analytics event.
                Assert.Equal(1, DreamTeamMobile.GoogleAnalytics.Instance.Events.Count(e => e.name == "BuilderShared"));
                share.CloseShareCanvas();
                StandIn.Step();
                Assert.False(share.ShareCanvas.activeSelf);
                // Closing the share view hides it and removes the copy's placeables.
                Assert.Empty(copy.CurrentActivePlaceables);
            }
            finally { System.Environment.SetEnvironmentVariable("HOME", home); }
        }
    }
}
