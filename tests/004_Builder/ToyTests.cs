/*
 * Exercises four builder toys through their public entry points. The tapestry has clickable shapes
 * that cycle sprites, save, reload and reset behind a confirm modal. The kaleidoscope has material
 * values that follow lens count, twist and autoplay time. The book page is shared as a PNG on
 * mobile or saved through a file browser on desktop. The polygon mesh generator is checked by
 * triangle count, winding, placement and area. Tapestry and Book are factories that a test calls
 * again after StandIn.Reset to see what persisted.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Advent.Builder;
using Advent.Core;
using Dalravik.Vis.Internal.MeshGeneration;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Advent.Tests.Builder.BuilderTests;

namespace Advent.Tests.Builder
{
    /// <summary>The tapestry builder, the kaleidoscope, the book image share and the polygon mesh.</summary>
    public class ToyTests : EngineTest
    {
        /// <summary>
        /// Three distinct sprites; both tapestry sprite lists point at this one list, so each shape
        /// cycles through a, b and c, and identity checks compare against its entries.
        /// </summary>
        List<Sprite> shapeSprites = new List<Sprite> { Opaque("a"), Opaque("b"), Opaque("c") };

        /// <summary>
        /// Creates the builder object inactive, wires the two shapes and the modal into private
        /// fields, then activates it, so its start-up runs only once every field is set.
        /// </summary>
        SimpleBuilder Tapestry(out List<SimpleBuilderShape> shapes, out ConfirmModal modal)
        {
            var confirm = modal = Make<ConfirmModal>("ConfirmModal");
            var builderObject = new GameObject("Tapestry");
            builderObject.SetActive(false);
            var builder = builderObject.AddComponent<SimpleBuilder>();
            var list = shapes = new List<SimpleBuilderShape>();
            for (int i = 0; i < 2; i++)
            {
                // number copies i so each setup lambda reads its own shape number even if it runs
                // after the loop has moved on.
                int number = i;
                list.Add(Make<SimpleBuilderShape>("Shape" + i, s =>
                {
                    s.gameObject.AddComponent<SpriteRenderer>();
                    s.gameObject.AddComponent<BoxCollider2D>();
                    Set(s, "selector", Child(s.transform, "Selector", false));
                    Set(s, "shapeNumber", number);
                    Set(s, "simpleBuilder", builder);
                }));
            }
            builder.shapeSprites = new List<SimpleBuilderSpriteList> { new SimpleBuilderSpriteList { Shapes = shapeSprites }, new SimpleBuilderSpriteList { Shapes = shapeSprites } };
            Set(builder, "shapes", list);
            Set(builder, "confirmModal", confirm);
            builderObject.SetActive(true);
            StandIn.Step();
            return builder;
        }

        [Fact]
        public void TapestryCyclesShapesSavesLoadsAndResetsAfterConfirming()
        {
            var tapestry = Tapestry(out var shapes, out var modal);
            Assert.True(tapestry.isTapestryEmpty());
            var tap = new PointerEventData(EventSystem.current);
            // Two clicks take shape 1 from sprite 0 to sprite 2, and two more wrap through 0 to
            // sprite 1, so each click advances the index by one modulo three.
            shapes[1].OnPointerClick(tap);
            shapes[1].OnPointerClick(tap);
            Assert.Same(shapeSprites[2], shapes[1].SpriteRenderer.sprite);
            shapes[1].OnPointerClick(tap); // wraps back to the first sprite
            shapes[1].OnPointerClick(tap);
            Assert.Same(shapeSprites[1], shapes[1].SpriteRenderer.sprite);
            tapestry.SaveTapestry();

            // The rebuilt tapestry must load the save, so shape 1 again shows sprite 1 and the
            // tapestry is not empty.
            StandIn.Reset();
            tapestry = Tapestry(out shapes, out modal);
            Assert.Same(shapeSprites[1], shapes[1].SpriteRenderer.sprite);
            Assert.False(tapestry.isTapestryEmpty());
            // While the reset modal is open the shape colliders are off; confirming empties the
            // tapestry, returns shape 1 to sprite 0 and turns the colliders back on.
            tapestry.OnResetBuilderButtonClicked();
            Assert.True(modal.gameObject.activeSelf);
            Assert.False(shapes[0].Collider.enabled);
            modal.OnConfirmButtonClicked();
            Assert.True(tapestry.isTapestryEmpty());
            Assert.Same(shapeSprites[0], shapes[1].SpriteRenderer.sprite);
            Assert.True(shapes[0].Collider.enabled);
        }

        [Fact]
        public void KaleidoscopeAddsAndRemovesLensesTwistsAutoplaysAndSwapsItsPicture()
        {
            // The view's click sound is played through the SFXPlayer that Sfx builds.
            SnowflakeTests.Sfx();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var mat = new Material();
            var play = Opaque("play");
            var controller = Make<KaleidoscopeController>(setup: k =>
            {
                k.KaleidoscopeMat = mat;
                k.AddButton = Make<Image>("Add");
                k.RemoveButton = Make<Image>("Remove");
                k.AutoPlayButton = Make<Image>("AutoPlay");
                k.PlayButton = play;
                k.InstructionsPop = Make<CanvasGroup>("Instructions");
            });
            var view = Make<KaleidoscopeView>(setup: v => { v.KaleidoscopeController = controller; v.ClickSound = AudioClip.Create("click", 441, 1, 44100, false); });
            StandIn.Step();
            // After the first step the material starts at 5 segments.
            Assert.Equal(5f, mat.GetFloat("_Segments"));

            controller.AddLens();
            controller.AddLens(); // refused while the lens animates
            // 0.4 s lets the single accepted add finish, leaving 6 segments.
            StandIn.Seconds(0.4f);
            Assert.Equal(6f, mat.GetFloat("_Segments"));
            controller.RemoveLens();
            StandIn.Seconds(1f); // long enough since the last click sound
            Assert.True(mat.GetFloat("_Segments") == 5f && mat.GetFloat("_FakeTime") > 0f);
            // Toggling autoplay swaps the button to the play sprite, and the frozen check below
            // shows _FakeTime no longer advances.
            controller.ToggleAutoPlay();
            Assert.Same(play, controller.AutoPlayButton.sprite);
            float frozen = mat.GetFloat("_FakeTime");
            Input.mousePosition = new Vector3(500, 500);
            view.OnMouseDown();
            Input.mousePosition = new Vector3(400, 500); // 100 px to the left: one full twist
            view.OnMouseDrag();
            StandIn.Step();
            view.OnMouseUp();
            Assert.Equal(1f, mat.GetFloat("_Twist"), 3);
            Assert.Equal(frozen, mat.GetFloat("_FakeTime"));
            Assert.Contains("click", StandIn.PlayedAudio);

            var picture = new GameObject("Picture").AddComponent<SpriteRenderer>();
            var galleryModal = new GameObject("Gallery");
            var pick = Make<KaleidoscopeGalleryPick>(setup: p => { p.myImage = play; p.KaleidoscopeImage = picture; p.GalleryModal = galleryModal; p.KaleidoscopeView = view; });
            // Picking a gallery image sets it on the kaleidoscope picture and hides the gallery
            // modal.
            pick.SetKaleidoscopeImage();
            Assert.True(picture.sprite == play && !galleryModal.activeSelf);
        }

        BookShareManager Book() => Make<BookShareManager>(setup: b =>
        {
            b.desktopUI = new GameObject("Desktop");
            b.mobileUI = new GameObject("Mobile");
            b.overlay = new GameObject("Overlay");
            b.desktopImagePreview = Make<RawImage>("DesktopPreview");
            b.mobileImagePreview = Make<RawImage>("MobilePreview");
        });

        [Fact]
        public void BookImageIsSavedOnDesktopAndSharedOnMobile()
        {
            var book = Book();
            // Before Device("Desktop") the book opens in its mobile layout, with the overlay on,
            // after two frames.
            book.OpenAddressable("Recipes/Gingerbread");
            StandIn.Frames(2);
            Assert.True(book.mobileUI.activeSelf && book.overlay.activeSelf && !book.desktopUI.activeSelf);
            book.ShareImage();
            // Sharing writes the image to the temporary cache under the last path segment,
            // Gingerbread.png, and shares that single file with text that mentions a recipe.
            Assert.Equal(Path.Combine(Application.temporaryCachePath, "Gingerbread.png"), NativeShare.Shared.Single().Files.Single());
            Assert.Contains("recipe", NativeShare.Shared[0].Text);
            book.Close();
            Assert.False(book.overlay.activeSelf);

            Device("Desktop");
            // HOME points at DataDir while the desktop save runs, and the finally block restores
            // it even if an assertion fails.
            var home = System.Environment.GetEnvironmentVariable("HOME");
            System.Environment.SetEnvironmentVariable("HOME", DataDir);
            try
            {
                book = Book();
                var page = new Texture2D(8, 8) { name = "Pancakes" };
                book.Open(page);
                Assert.True(book.desktopUI.activeSelf);
                // Downloading saves a file named after the texture, Pancakes.png, which must
                // exist, and then hides the desktop UI.
                book.DownloadImage();
                Assert.EndsWith("Pancakes.png", SFB.StandaloneFileBrowser.SavedPaths.Single());
                Assert.True(File.Exists(SFB.StandaloneFileBrowser.SavedPaths[0]));
                Assert.False(book.desktopUI.activeSelf);
            }
            finally { System.Environment.SetEnvironmentVariable("HOME", home); }
        }

        /// <summary>
        /// Signed area of triangle abc from the cross product halved: positive when
        /// counter-clockwise and negative when clockwise. For example (0,0),(1,0),(0,1) gives +0.5
        /// and (0,0),(0,1),(1,0) gives -0.5.
        /// </summary>
        static float Area(Vector2 a, Vector2 b, Vector2 c) => ((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2f;

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AConcavePolygonFillsWithNMinusTwoClockwiseTrianglesCoveringItsArea(bool clockwiseInput)
        {
            // An arrow: 7 corners, two of them reflex; area 6 (shaft) + 4 (head) = 10.
            var outline = new[] { new Vector2(0, 1), new Vector2(3, 1), new Vector2(3, 0), new Vector2(5, 2), new Vector2(3, 4), new Vector2(3, 3), new Vector2(0, 3) };
            // Both windings of the same outline must give the same clockwise result.
            if (clockwiseInput) outline = outline.Reverse().ToArray();
            var mesh = new Mesh();
            PolygonMeshGenerator.GeneratePolygonMesh(mesh, outline);
            var v = mesh.vertices.Select(p => (Vector2)p).ToArray();
            var t = mesh.triangles;
            // n corners split into n − 2 triangles, here 5 triangles and 15 indices.
            Assert.Equal(3 * (outline.Length - 2), t.Length);
            float total = 0f;
            for (int i = 0; i < t.Length; i += 3)
            {
                float area = Area(v[t[i]], v[t[i + 1]], v[t[i + 2]]);
                // A clockwise triangle has a negative signed area, so subtracting it adds the
                // triangle's size to total.
                Assert.True(area < 0f, "triangle " + i / 3 + " is not clockwise");
                total -= area;
                var centre = (v[t[i]] + v[t[i + 1]] + v[t[i + 2]]) / 3f;
                // Checks that the centroid lies within the arrow's height at that x: y from 0 to 4
                // right of x 3 for the head, and y from 1 to 3 left of it for the shaft.
                Assert.False(centre.x > 3 && (centre.y < 0 || centre.y > 4) || centre.x < 3 && (centre.y < 1 || centre.y > 3), "triangle outside the arrow");
            }
            // The triangle sizes must sum to the arrow's area of 10, to four decimal places.
            Assert.Equal(10f, total, 4);
        }
    }
}
