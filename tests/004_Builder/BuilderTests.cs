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
    /// <summary>The object builder scene: a tree builder with a left and a right tray, a play area and a confirm modal.</summary>
    public class BuilderTests : EngineTest
    {
        internal static Camera MainCamera()
        {
            var cam = new GameObject("Main Camera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            new GameObject("EventSystem").AddComponent<EventSystem>();
            return cam;
        }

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

        static GameObject WithChild(string name, string tag = "Untagged") => StandIn.Prefab(name, g =>
        {
            g.tag = tag;
            g.AddComponent<SpriteRenderer>();
            var c = new GameObject("Border");
            c.AddComponent<SpriteRenderer>();
            c.transform.SetParent(g.transform, false);
            c.SetActive(false);
        });

        /// <summary>A builder object (manager, placeable and toggle handlers) as its scene holds it, inactive until the caller activates it.</summary>
        internal static M Manager<M, P, T>(BuilderSpecificInfo info, System.Action<M> setup = null)
            where M : BuilderManager where P : BuilderPlaceableHandler where T : BuilderToggleHandler
        {
            var root = new GameObject("Builder");
            root.SetActive(false);
            var bm = root.AddComponent<M>();
            bm.PlaceablesHandler = root.AddComponent<P>();
            bm.TogglesHandler = root.AddComponent<T>();
            Set(bm.PlaceablesHandler, "spritePaths", new[] { "Builder" });
            Set(bm.TogglesHandler, "spritePaths", new[] { "Builder" });
            bm.builderInfo = info;
            bm.PlaceablesOptions = new List<GameObject> { WithChild("Ornament", "BuilderPlaceable") };
            bm.TogglesOptions = new List<GameObject> { WithChild("Toggle") };
            bm.PlaceablesParent = Child(root.transform, "Placeables");
            bm.TogglesParent = Child(root.transform, "Toggles");
            setup?.Invoke(bm);
            root.SetActive(true);
            return bm;
        }

        static BuilderTrayHandler.CategoryButtonInfo Category(string name, BuilderTrayHandler.ItemType type, int max)
            => new BuilderTrayHandler.CategoryButtonInfo { categoryName = name, itemType = type, maxSpriteIndex = max, resourcePath = "Icons", spriteNameTemplate = name };

        BuilderManager builder;
        BuilderInteractionManager im;
        BuilderTrayHandler trays;
        ConfirmModal modal;
        GameObject lights;

        void TreeBuilder()
        {
            MainCamera();
            StandIn.AddResource("Builder/Ornaments1", Opaque("Ornaments1"));
            var area = new GameObject("Area").AddComponent<BoxCollider2D>();
            area.size = new Vector2(10, 10);
            area.tag = "BuilderInteractableArea";
            lights = StandIn.Prefab("LightsAnimation");
            builder = Manager<BuilderManager, TreeBuilderPlaceableHandler, TreeBuilderToggleHandler>(Info("TreeDesign1"),
                b => Set(b.TogglesHandler, "lightsAnimationPrefab", lights));
            modal = Make<ConfirmModal>("ConfirmModal");
            modal.gameObject.SetActive(false);

            var ui = new GameObject("BuilderUI");
            ui.SetActive(false);
            im = ui.AddComponent<BuilderInteractionManager>();
            trays = ui.AddComponent<BuilderTrayHandler>();
            var left = ui.AddComponent<TreeBuilderTrayFiller>();
            var right = ui.AddComponent<TreeBuilderTrayFiller>();
            im.builderManager = builder;
            im.trayHandler = trays;
            im.confirmModal = modal;
            im.EditModePanel = new GameObject("EditPanel");
            var camHolder = new GameObject("BuilderCam");
            camHolder.SetActive(false);
            im.BuilderCam = camHolder.AddComponent<ScrollingSceneCamera>();
            trays.TrayButtonPrefab = StandIn.Prefab("TrayButton", g =>
            {
                g.AddComponent<Image>(); g.AddComponent<Button>(); g.AddComponent<TrayButton>();
                new GameObject("Selected").transform.SetParent(g.transform, false);
            });
            var categoryButton = StandIn.Prefab("CategoryButton", g =>
            {
                var b = g.AddComponent<BuilderCategoryButton>();
                b.button = g.AddComponent<Button>();
                b.icon = g.AddComponent<Image>();
                var sel = new GameObject("Selected");
                sel.transform.SetParent(g.transform, false);
                b.selected = sel.AddComponent<Image>();
                var label = new GameObject("Label");
                label.transform.SetParent(g.transform, false);
                label.AddComponent<TextMeshProUGUI>();
            });
            var menu = StandIn.Prefab("ItemMenu", g =>
            {
                g.AddComponent<RectTransform>();
                var content = new GameObject("Content", typeof(RectTransform));
                content.transform.SetParent(g.transform, false);
                var close = new GameObject("CloseButton");
                close.transform.SetParent(g.transform, false);
                close.AddComponent<Button>();
                var scroll = g.AddComponent<ScrollRect>();
                scroll.content = (RectTransform)content.transform;
                g.AddComponent<ItemScrollMenu>().ScrollingContent = scroll;
            });
            foreach (var (filler, isLeft) in new[] { (left, true), (right, false) })
            {
                filler.leftSide = isLeft;
                filler.otherTray = isLeft ? right : left;
                filler.categoryButtonPrefab = categoryButton.GetComponent<BuilderCategoryButton>();
                filler.itemMenuPrefab = menu;
                filler.layoutParent = (RectTransform)new GameObject("Layout", typeof(RectTransform)).transform;
                filler.itemMenuParent = (RectTransform)new GameObject("Menus", typeof(RectTransform)).transform;
            }
            left.categoryButtonInfos = new[] { Category("Ornaments", BuilderTrayHandler.ItemType.Placeable, 2), Category("Lights", BuilderTrayHandler.ItemType.Toggle, 2) };
            right.categoryButtonInfos = new[] { Category("Toppers", BuilderTrayHandler.ItemType.Select, 1) };
            ui.SetActive(true);
            StandIn.Step();
        }

        static void Click(Vector2 world, Vector2 releaseAt = default)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(world);
            Input.SetKey(KeyCode.Mouse0, true);
            StandIn.Step();
            if (releaseAt != default)
            {
                Input.mousePosition = Camera.main.WorldToScreenPoint(releaseAt);
                StandIn.Frames(2);
            }
            Input.SetKey(KeyCode.Mouse0, false);
            StandIn.Step();
        }

        GameObject TrayButton(string item) => Object.FindObjectsOfType<TrayButton>(true).First(t => t.itemStr == item).gameObject;

        static void Press(GameObject trayButton) => trayButton.GetComponent<Button>().onClick.Invoke();
        static BuilderSaveObject Saved(string file) => JsonUtility.FromJson<BuilderSaveObject>(File.ReadAllText(Path.Combine(Application.persistentDataPath, file + ".json")));

        [Fact]
        public void PlacesSelectsEditsDragsAndDeletesItems()
        {
            TreeBuilder();
            Press(TrayButton("Ornaments1"));
            Assert.Equal("Ornaments1", im.CurrentSelectedPlaceable);
            Click(new Vector2(1, 1));
            var first = builder.CurrentActivePlaceables.Single();
            Near(new Vector3(1, 1, 0), first.transform.localPosition);

            Click(new Vector2(1, 1)); // a tap on a placed item selects it for editing
            Assert.Same(first, im.EditedObject);
            Assert.True(im.EditModePanel.activeSelf && first.transform.GetChild(0).gameObject.activeSelf);
            im.ScaleModify(false);
            Assert.Equal(0.95f, first.transform.localScale.x, 3);
            im.ScaleModify(true); im.ScaleModify(true); // held at scaleMax
            Assert.Equal(1f, first.transform.localScale.x, 3);
            im.RotationModify(true);
            Assert.Equal(340f, first.transform.eulerAngles.z, 2);
            im.FlipModify(true);
            Assert.True(first.GetComponent<SpriteRenderer>().flipX);

            Click(new Vector2(-1, -1)); // the first tap beside only closes the edit panel, the second places
            Assert.Null(im.EditedObject);
            Click(new Vector2(-1, -1));
            var second = builder.CurrentActivePlaceables[1];
            Assert.Equal(6, second.GetComponent<SpriteRenderer>().sortingOrder);
            Click(new Vector2(-1, -1));
            im.LayerModify(false);
            Assert.Equal(new[] { second, first }, builder.CurrentActivePlaceables);
            Assert.Equal(5, second.GetComponent<SpriteRenderer>().sortingOrder);

            Click(new Vector2(1, 1), releaseAt: new Vector2(-3, 2)); // drag inside the area moves
            Near(new Vector3(-3, 2, 0), first.transform.position);
            Click(new Vector2(-3, 2), releaseAt: new Vector2(8, 0)); // dropped outside the area: deleted
            StandIn.Step();
            Assert.Equal(new[] { second }, builder.CurrentActivePlaceables);

            Click(new Vector2(-1, -1));
            im.ToolbarDelete();
            StandIn.Step();
            Assert.Empty(builder.CurrentActivePlaceables);
            Assert.True(BuilderInteractionManager.isDirty);
            NoExceptions();
        }

        [Fact]
        public void TraysToggleAndSelectItemsAndClearAsksFirst()
        {
            TreeBuilder();
            var lightsOne = TrayButton("Lights1");
            Press(lightsOne);
            var on = builder.CurrentActiveToggles.Single();
            Assert.Equal("Lights1", on.Key.PrefabName);
            Assert.Equal(2, on.Value.transform.childCount); // the tree adds its lights animation
            Assert.True(lightsOne.transform.GetChild(0).gameObject.activeSelf);
            Press(lightsOne); // the same item again turns the category off
            Assert.Empty(builder.CurrentActiveToggles);
            Assert.False(lightsOne.transform.GetChild(0).gameObject.activeSelf);

            Press(TrayButton("Toppers1"));
            Press(TrayButton("Toppers1")); // select mode keeps it on
            Press(TrayButton("Toppers0")); // and swaps to another item of the category
            Assert.Equal("Toppers0", builder.CurrentActiveToggles.Single().Key.PrefabName);

            im.ChangeTray("Ornaments");
            Press(TrayButton("Ornaments2"));
            Click(Vector2.zero);
            Assert.Single(builder.CurrentActivePlaceables);
            im.OnClickConfirmClear();
            Assert.True(modal.gameObject.activeSelf);
            Assert.Single(builder.CurrentActivePlaceables);
            modal.OnConfirmButtonClicked();
            StandIn.Step();
            Assert.Empty(builder.CurrentActivePlaceables);
            Assert.Empty(builder.CurrentActiveToggles);
            Assert.Empty(Saved("TreeDesign1").placeables);
            NoExceptions();
        }

        [Fact]
        public void BothTraysKeepTheirMenus()
        {
            TreeBuilder();
            Assert.Equal(new[] { "Ornaments", "Lights", "Toppers" }, trays.menuTrays.Select(t => t?.name));
            im.ChangeTray("Toppers");
            Assert.True(GameObject.Find("ToppersMenu").activeSelf);
            Assert.Null(GameObject.Find("LightsMenu"));
            NoExceptions();
        }

        [Fact]
        public void ASavedDesignIsShownByADisplayBuilder()
        {
            TreeBuilder();
            Press(TrayButton("Ornaments1"));
            Click(new Vector2(1, 1));
            Click(new Vector2(1, 1));
            im.RotationModify(false);
            im.FlipModify(false);
            Press(TrayButton("Lights2"));
            im.SaveButton();
            Assert.False(BuilderInteractionManager.isDirty);

            PlayerPrefs.SetString("ObjectOnDisplay", "TreeDesign1");
            var display = Manager<BuilderManager, BuilderPlaceableHandler, BuilderToggleHandler>(Info("Other"), b => Set(b, "DisplayMode", true));
            StandIn.Step();
            var shown = display.CurrentActivePlaceables.Single();
            Near(new Vector3(1, 1, 0), shown.transform.localPosition);
            Assert.Equal(20f, shown.transform.eulerAngles.z, 2);
            Assert.True(shown.GetComponent<SpriteRenderer>().flipY);
            Assert.Equal("Lights2", display.CurrentActiveToggles.Single().Key.PrefabName);
            NoExceptions();
        }

        [Fact]
        public void GingerbreadHouseSavesItsLayersOnceOffsetAndLoadsThemBack()
        {
            MainCamera();
            var house = Manager<GingerBreadHouseBuilderManager, BuilderPlaceableHandler, BuilderToggleHandler>(Info("House1"), b => b.sortingNumberOffset = 10);
            StandIn.Step();
            house.DropPlaceable("Ornaments1", 0, 0);
            house.DropPlaceable("Ornaments2", 1, 0);
            house.SaveToFile();
            Assert.Equal(new[] { 5, 6 }, Saved("House1").placeables.Select(p => p.SortingNumber));
            Assert.Equal(16, house.CurrentActivePlaceables[1].GetComponent<SpriteRenderer>().sortingOrder);

            var again = Manager<GingerBreadHouseBuilderManager, BuilderPlaceableHandler, BuilderToggleHandler>(Info("House1"), b => b.sortingNumberOffset = 10);
            StandIn.Step();
            Assert.Equal(new[] { 15, 16 }, again.CurrentActivePlaceables.Select(p => p.GetComponent<SpriteRenderer>().sortingOrder));
            NoExceptions();
        }

        [Fact]
        public void LanternShowsItsFrameColourAndGlowAndTheLightsSwitchRemembersItsState()
        {
            MainCamera();
            StandIn.AddResource("Lanterns/lantern2-Red", Opaque("lantern2-Red"));
            var info = Info("LanternX");
            info.extractBuilderIndexFromFileName = true;
            PlayerPrefs.SetString(info.builderDisplayKey, "Lantern2");
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "Lantern2.json"), JsonUtility.ToJson(new BuilderSaveObject
            {
                placeables = new BuilderPlaceable[0],
                toggles = new[] { new BuilderToggle { Category = "Colours", PrefabName = "colourRed" } }
            }));
            var backgrounds = new List<Sprite> { Opaque("bg1"), Opaque("bg2") };
            var glowFrames = new List<Sprite> { Opaque("glow1"), Opaque("glow2") };
            var glow = new GameObject("Glow").AddComponent<SpriteRenderer>();
            var mask = new GameObject("Mask").AddComponent<SpriteMask>();
            var lantern = Manager<LanternBuilderManager, BuilderPlaceableHandler, LanternBuilderToggleHandler>(info, b =>
            {
                Set(b, "DisplayMode", true);
                b.Background = new GameObject("Background").AddComponent<SpriteRenderer>();
                b.Background.gameObject.AddComponent<PolygonCollider2D>();
                b.BackgroundOptions = backgrounds;
                Set(b, "glowFrames", glowFrames);
                Set(b, "glowRenderer", glow);
                Set(b, "backgroundMask", mask);
                Set(b.TogglesHandler, "spritePaths", new[] { "Lanterns" });
            });
            StandIn.Step();
            Assert.Equal(2, lantern.builderIndex);
            Assert.Same(backgrounds[1], mask.sprite);
            Assert.False(lantern.Background.GetComponent<PolygonCollider2D>().enabled);
            Assert.Same(glowFrames[1], glow.sprite);
            Assert.Equal("lantern2-Red", lantern.CurrentActiveToggles.Single().Value.GetComponent<SpriteRenderer>().sprite.name);
            lantern.TurnOff();
            StandIn.Seconds(0.4f);
            Assert.Equal(0f, glow.color.a);
            lantern.ToggleGlow();
            StandIn.Seconds(0.4f);
            Assert.Equal(1f, glow.color.a);

            var overlay = new GameObject("LightsOff").AddComponent<SpriteRenderer>();
            var uiToggle = Make<Toggle>("LightsToggle");
            var lights = Make<Toggle_LanternLights>(setup: t => { Set(t, "lightsToggle", uiToggle); Set(t, "lightsOffImage", overlay); });
            lights.Toggle();
            Assert.Equal(0, PlayerPrefs.GetInt("LanternLightsOn"));
            Assert.True(overlay.enabled);
            Assert.False(uiToggle.isOn);
            uiToggle.isOn = true;
            Assert.Equal(1, PlayerPrefs.GetInt("LanternLightsOn"));
            Assert.False(overlay.enabled);
            NoExceptions();
        }

        static GameObject Tile(string name, Vector2 at)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = at;
            go.AddComponent<BoxCollider2D>();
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
                var go = Tile("DisplayButton" + i, new Vector2(i * 3 - 6, 0));
                var d = go.AddComponent<GalleryDisplayButton>();
                Set(d, "OnDisplayButton", Child(go.transform, "On"));
                Set(d, "NotOnDisplayButton", Child(go.transform, "Off"));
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
            Assert.Equal("ObjectBuilderData2", PlayerPrefs.GetString("ObjectOnDisplay"));
            Assert.True(buttons[1].transform.Find("On").gameObject.activeSelf);

            Click(buttons[0].transform.position);
            Assert.Equal("ObjectBuilderData1", PlayerPrefs.GetString("ObjectOnDisplay"));
            Assert.True(buttons[0].transform.Find("On").gameObject.activeSelf && buttons[1].transform.Find("Off").gameObject.activeSelf);

            var at = Camera.main.WorldToScreenPoint(new Vector2(3, 3));
            Input.mousePosition = at;
            Input.SetKey(KeyCode.Mouse0, true);
            StandIn.Step();
            Input.mousePosition = at + new Vector3(8, 6); // a few pixels of jitter is still a tap
            Input.SetKey(KeyCode.Mouse0, false);
            StandIn.Step();
            Assert.Equal("ObjectBuilderData3", PlayerPrefs.GetString("ObjectToEdit"));
            Assert.Equal("ObjectBuilder", SceneManager.GetActiveScene().name);
        }

        BuilderShare ShareScene(out BuilderManager shareBuilder)
        {
            MainCamera();
            var design = Manager<BuilderManager, BuilderPlaceableHandler, BuilderToggleHandler>(Info("ShareDesign"));
            StandIn.Step();
            design.DropPlaceable("Ornaments1", 0, 0);
            design.SaveToFile();
            var copy = shareBuilder = Manager<BuilderManager, BuilderPlaceableHandler, BuilderToggleHandler>(Info("ShareDesign"));
            var share = Make<BuilderShare>(setup: s =>
            {
                Set(s, "cam", new GameObject("ShareCam").AddComponent<Camera>());
                s.previewImage = new GameObject("Preview", typeof(RectTransform)).AddComponent<RawImage>();
                s.ShareCanvas = new GameObject("ShareCanvas");
                s.ShareCanvas.SetActive(false);
                s.ShareBuilder = copy;
                s.DesktopSaveButton = new GameObject("DesktopSave");
                s.MobileSaveButton = new GameObject("MobileSave");
                s.captureMask = new GameObject("Mask").AddComponent<SpriteMask>();
            });
            StandIn.Step();
            Assert.Empty(copy.CurrentActivePlaceables);
            share.OpenShareCanvas();
            StandIn.Frames(2);
            Assert.True(share.ShareCanvas.activeSelf);
            Assert.Equal(1080, share.previewImage.texture.width);
            Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, copy.CurrentActivePlaceables.Single().GetComponent<SpriteRenderer>().maskInteraction);
            return share;
        }

        [Fact]
        public void DesktopShareSavesTheImageWhereTheDialogSays()
        {
            Device("Desktop");
            var home = System.Environment.GetEnvironmentVariable("HOME");
            System.Environment.SetEnvironmentVariable("HOME", DataDir);
            try
            {
                var share = ShareScene(out var copy);
                int shared = 0;
                EventManager.instance.AddEventListener(BuilderShare.BUILDER_SHARED_EVENT, _ => shared++);
                Assert.True(share.DesktopSaveButton.activeSelf && !share.MobileSaveButton.activeSelf);
                share.DesktopSaveImage();
                var path = SFB.StandaloneFileBrowser.SavedPaths.Single();
                Assert.True(File.Exists(path));
                Assert.Equal("saveimage_objectbuilder.png", Path.GetFileName(path));
                Assert.Equal(1, shared);
                share.CloseShareCanvas();
                StandIn.Step();
                Assert.False(share.ShareCanvas.activeSelf);
                Assert.Empty(copy.CurrentActivePlaceables);
            }
            finally { System.Environment.SetEnvironmentVariable("HOME", home); }
        }

        [Fact]
        public void MobileShareHandsTheImageToTheShareSheet()
        {
            var share = ShareScene(out _);
            share.MobileSaveImage();
            var sheet = NativeShare.Shared.Single();
            Assert.Equal(Path.Combine(Application.temporaryCachePath, "saveimage_objectbuilder.png"), sheet.Files.Single());
            Assert.True(File.Exists(sheet.Files[0]));
            Assert.Equal(share.ShareBuilder.builderInfo.nativeShareSubject, sheet.Subject);
            Assert.Equal(share.ShareBuilder.builderInfo.nativeShareText, sheet.Text);
        }

        internal static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");
        static void NoExceptions() => Assert.DoesNotContain(StandIn.Log, l => l.StartsWith("Exception"));
    }
}
