/*
 * Tests the scrolling map camera, the page-turning book and the two scale adjusters through the
 * EngineTest harness. MapCamera builds one shared camera setup with a saved last-visited scene, so
 * the camera should take that scene's return position on its first frame. Each camera test then
 * drives it with StandIn steps and timed waits and checks its position or zoom. The book test
 * wires every UI reference by hand while the book's root is inactive, then walks from cover to
 * back cover. The layout test builds its adjusters once per platform, switching with Device in
 * between.
 */
using System.Collections.Generic;
using Advent.Core;
using Advent.Core.Books;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Advent.Tests.Core
{
    public class ViewTests : EngineTest
    {
        /// <summary>
        /// Builds the camera for every map test: a default start of (0,0,-10), a return position of
        /// (4,1,-10) for the scene name stored as the last visit, an orthographic size of 5, inner
        /// bounds of -20..20 in x and 10..-10 in y, maximum bounds of -22..22 and 12..-12, and both
        /// reset buttons hidden.
        /// </summary>
        ScrollingSceneCamera MapCamera()
        {
            var config = ScriptableObject.CreateInstance<CameraPositionsConfig>();
            config.DefaultStartingPosition = new Vector3(0, 0, -10);
            config.ReturnCameraPositions.Add(new ReturnCameraPositionData { SceneName = "Day3Game", CameraPosition = new Vector3(4, 1, -10) });
            PlayerPrefs.SetString("LAST_SCENE_VISIT", "Day3Game");
            Make<UnityEngine.EventSystems.EventSystem>();
            return Make<ScrollingSceneCamera>("Main Camera", c =>
            {
                c.tag = "MainCamera";
                c.gameObject.AddComponent<Camera>().orthographicSize = 5f;
                c.transform.position = new Vector3(0, 0, -10);
                c.worldBoundsX = new Vector2(-20, 20); c.worldBoundsY = new Vector2(10, -10);
                c.worldMaximumBoundsX = new Vector2(-22, 22); c.worldMaximumBoundsY = new Vector2(12, -12);
                c.ReturnCameraPositionConfig = config;
                c.MovePosImmediately = true;
                c.DesktopResetCameraButton = Child(c.transform, "reset1", false);
                c.MobileResetCameraButton = Child(c.transform, "reset2", false);
            });
        }

        [Fact]
        public void MapCameraStartsAtTheReturnPositionAndScrollsDragsAndZoomsWithinBounds()
        {
            var cam = MapCamera();
            StandIn.Step();
            Assert.Equal(new Vector3(4, 1, -10), cam.transform.position);

            cam.ScrollTo(new Vector3(-3, 2, -10), 0.5f);
            StandIn.Seconds(0.6f);
            Assert.Equal(new Vector3(-3, 2, -10), cam.transform.position);

            cam.MoveCameraBy(new Vector3(100, 0, 0)); // far past the edge: held inside the maximum bounds
            StandIn.Step();
            // Half the visible width is orthographic size times aspect. On a 1920x1080 screen that
            // is 5 * 1920 / 1080 ≈ 8.89, so the centre may reach x ≈ 13.11 before the right edge
            // passes the maximum bound of 22. The 0.001 absorbs float rounding.
            float halfWidth = 5f * Screen.width / Screen.height;
            Assert.True(cam.transform.position.x + halfWidth <= 22.001f);

            // One positive wheel step for a single frame zooms in from size 5 to 4 and brings up
            // the desktop reset button. The axis is cleared straight after so later frames add no
            // more zoom.
            Input.SetAxis("Mouse ScrollWheel", 1f);
            StandIn.Step();
            Input.SetAxis("Mouse ScrollWheel", 0f);
            Assert.Equal(4f, cam.GetComponent<Camera>().orthographicSize);
            Assert.True(cam.DesktopResetCameraButton.activeSelf);
            cam.animateReturnCamera();
            StandIn.Seconds(0.6f);
            Assert.Equal(5f, cam.GetComponent<Camera>().orthographicSize);
        }

        [Fact]
        public void ASecondScrollDuringAScrollEndsAtTheSecondTarget()
        {
            var cam = MapCamera();
            StandIn.Step();
            // The one-second scroll is still running when a 0.2 second scroll starts. Waiting 1.2
            // seconds outlasts both, so the final position shows that the later target wins and
            // the first scroll does not resume.
            cam.ScrollTo(new Vector3(9, 5, -10), 1f);
            StandIn.Step();
            cam.ScrollTo(new Vector3(-3, 2, -10), 0.2f);
            StandIn.Seconds(1.2f);
            Assert.Equal(new Vector3(-3, 2, -10), cam.transform.position);
        }

        [Fact]
        public void AReturnPositionOutsideTheMapIsHeldInsideIt()
        {
            var cam = MapCamera();
            // Puts the saved return position at x = 40, beyond the maximum bound of 22. Start is
            // then called by reflection so only the initial placement runs, with no starting
            // positions to choose from.
            cam.ReturnCameraPositionConfig.ReturnCameraPositions[0].CameraPosition = new Vector3(40, 1, -10);
            cam.LockCamera = true;
            cam.StartingPositions = null;
            Call(cam, "Start");
            // The expected centre is the maximum bound less half the view width, e.g. 22 - 8.89 =
            // 13.11 at 1920x1080, compared to three decimals.
            Assert.Equal(22f - 5f * Screen.width / Screen.height, cam.transform.position.x, 3);
        }

        [Fact]
        public void MouseDragPansTheMap()
        {
            var cam = MapCamera();
            PlayerPrefs.DeleteKey("LAST_SCENE_VISIT");
            StandIn.Step();
            var start = cam.transform.position;
            // Press at x = 500, move to x = 300 on the next frame, then release. This spreads a
            // 200 pixel leftward drag over separate frames for press, motion and release.
            Input.mousePosition = new Vector3(500, 1000);
            Input.SetKey(KeyCode.Mouse0, true);
            StandIn.Step();
            Input.mousePosition = new Vector3(300, 1000);
            StandIn.Step();
            Input.SetKey(KeyCode.Mouse0, false);
            StandIn.Step();
            Assert.True(cam.transform.position.x > start.x); // dragging left moves the view right
        }

        [Fact]
        public void BookOpensTurnsPagesJumpsToIdsAndShowsCovers()
        {
            // The root stays inactive while the UI references are wired, so the Book sees them on
            // activation, the same order Make uses.
            var root = new GameObject("Book", typeof(RectTransform));
            root.SetActive(false);
            var ui = new BookUIElements
            {
                coverPage = Child(root.transform, "cover").AddComponent<RectTransform>(),
                backCoverPage = Child(root.transform, "back").AddComponent<RectTransform>(),
                bookGameObject = Child(root.transform, "pages"),
                nextButton = Child(root.transform, "next").AddComponent<Button>(),
                prevButton = Child(root.transform, "prev").AddComponent<Button>(),
            };
            ui.leftPagePosition = Child(ui.bookGameObject.transform, "left").AddComponent<RectTransform>();
            ui.rightPagePosition = Child(ui.bookGameObject.transform, "right").AddComponent<RectTransform>();
            var pages = new List<BookPage>();
            for (int i = 0; i < 5; i++)
            {
                // Even-indexed pages go under the left position and odd ones under the right, so
                // pages 2n and 2n+1 share a spread.
                var p = Child(i % 2 == 0 ? ui.leftPagePosition : ui.rightPagePosition, "page" + i).AddComponent<BookPage>();
                p.gameObject.AddComponent<RectTransform>();
                p.pageID = "p" + i;
                pages.Add(p);
            }
            var book = root.AddComponent<Book>();
            book.bookUI = ui;
            book.enableBackCover = true;
            var sfx = root.AddComponent<BookSFXList>();
            sfx.pageTurn = AudioClip.Create("turn", 100, 1, 1000, false);
            Make<SFXPlayer>(setup: s => Set(s, "interruptableSFXPrefab", StandIn.Prefab("src", g => g.AddComponent<AudioSource>())));
            root.SetActive(true);
            StandIn.Step();
            Assert.True(ui.coverPage.gameObject.activeSelf);

            book.Open();
            Assert.True(ui.bookGameObject.activeSelf && !ui.coverPage.gameObject.activeSelf);
            Assert.Equal(ui.leftPagePosition, pages[0].transform.parent);
            // Pages advance a spread at a time, so one turn from the opening spread gives current
            // page 2.
            book.NextPage();
            Assert.Equal(2, book.currentPage);
            Assert.Contains("turn", StandIn.PlayedAudio);
            // The lookup ignores case: P3 finds p3. That page belongs to the spread starting at 2,
            // so it shows and page 1 of the first spread is hidden.
            book.GoToPageID("P3");
            Assert.Equal(2, book.currentPage);
            Assert.True(pages[3].gameObject.activeSelf && !pages[1].gameObject.activeSelf);
            book.NextPage();
            book.NextPage();
            Assert.True(ui.backCoverPage.gameObject.activeSelf);
            // An odd page lands on the spread that holds it, so 1 gives 0. Going back from the
            // first spread closes the book onto its cover.
            book.GoToPage(1);
            Assert.Equal(0, book.currentPage);
            book.PrevPage();
            Assert.True(ui.coverPage.gameObject.activeSelf);
        }

        [Fact]
        public void LayoutFollowsAspectRatioAndPlatform()
        {
            var wide = new Vector3(1, 1, 1);
            var tall = new Vector3(0.5f, 0.5f, 1);
            var byRatio = Make<AdjustScaleByAspectRatio>(setup: a => { Set(a, "defaultScale", wide); Set(a, "adjustedScale", tall); });
            var target = new GameObject("target");
            var byPlatform = Make<AdjustScalePerPlatform>(setup: a => Set(a, "goToAdjust", new List<GameObject> { target }));
            Assert.Equal(tall, byRatio.transform.localScale); // phone: portrait
            Assert.Equal(new Vector3(0.9f, 0.9f, 1), target.transform.localScale);

            // Device resets StandIn, so both adjusters and the target are built again. On desktop
            // the ratio adjuster keeps the default scale and the platform scale is 0.6 instead of
            // 0.9.
            Device("Desktop");
            byRatio = Make<AdjustScaleByAspectRatio>(setup: a => { Set(a, "defaultScale", wide); Set(a, "adjustedScale", tall); });
            target = new GameObject("target");
            Make<AdjustScalePerPlatform>(setup: a => Set(a, "goToAdjust", new List<GameObject> { target }));
            Assert.Equal(wide, byRatio.transform.localScale);
            Assert.Equal(new Vector3(0.6f, 0.6f, 1), target.transform.localScale);
        }
    }
}
