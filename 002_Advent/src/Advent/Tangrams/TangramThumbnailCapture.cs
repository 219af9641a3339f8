using System.IO;
using UnityEngine;

namespace Advent.Tangrams
{
    /// <summary>
    /// Captures a top-down PNG thumbnail of just the tangram pieces (no background, no UI) when a
    /// level is completed, and exposes helpers for loading the saved PNG via System.Drawing-free
    /// Texture2D decoding.
    /// </summary>
    public class TangramThumbnailCapture : MonoBehaviour
    {
        private const string ThumbnailDirectoryName = "TangramThumbnails";

        [Header("References")]
        [SerializeField] private Camera thumbnailCamera;
        [SerializeField] private Collider2D[] framingColliders;

        [Header("Capture")]
        [SerializeField] private string tangramLayerName = "Level1";
        [SerializeField] private int imageSize = 512;
        [SerializeField] private float framingPadding = 0.25f;

        /// <summary>
        /// Raised only after the PNG has been written, with the level index.
        /// </summary>
        public static event System.Action<int> OnThumbnailSaved;

        private void OnEnable()
        {
            // The camera stays disabled and renders only during Capture, which enables it and
            // disables it again.
            thumbnailCamera.enabled = false;
            // Subscribing here and unsubscribing in OnDisable means a disabled component captures
            // nothing, and handlers do not pile up.
            LevelsManager.OnLevelCompleted += CaptureCompletedLevel;
        }

        private void Start()
        {
            thumbnailCamera.enabled = false;
        }

        private void OnDisable()
        {
            LevelsManager.OnLevelCompleted -= CaptureCompletedLevel;
        }


        public void CaptureCompletedLevel(TangramLevel level, int levelIndex)
        {
            Capture(levelIndex);
        }

        /// <summary>
        /// Renders the thumbnail camera's view of just the tangram layer to a PNG file aligned with
        /// the framing colliders' area (or, if no framing colliders contribute, with the extents of
        /// all active tangram pieces).
        /// </summary>
        /// <param name="levelIndex">Index of the level the thumbnail is saved for.</param>
        /// <returns>The absolute path the PNG was written to.</returns>
        public string Capture(int levelIndex)
        {
            // Failures return an empty string instead of a path.
            if (!thumbnailCamera)
            {
                Debug.LogWarning("TangramThumbnailCapture needs a camera reference before it can capture thumbnails.");
                return string.Empty;
            }

            var layer = LayerMask.NameToLayer(tangramLayerName);
            if (layer < 0)
            {
                Debug.LogWarning($"Layer '{tangramLayerName}' does not exist. Cannot capture tangram thumbnail.");
                return string.Empty;
            }

            // A zero or negative imageSize becomes a 1x1 image.
            var size = Mathf.Max(1, imageSize);
            var renderTexture = new RenderTexture(size, size, 24, RenderTextureFormat.ARGB32);
            
            // Everything changed below is restored in finally, even if rendering or writing
            // throws.
            var prevTargetTexture = thumbnailCamera.targetTexture;
            var prevActiveRenderTexture = RenderTexture.active;
            var prevClearFlags = thumbnailCamera.clearFlags;
            var prevBackgroundColor = thumbnailCamera.backgroundColor;
            var prevCullingMask = thumbnailCamera.cullingMask;

            try
            {
                thumbnailCamera.enabled = true;
                thumbnailCamera.targetTexture = renderTexture;
                thumbnailCamera.clearFlags = CameraClearFlags.SolidColor;
                // A transparent clear keeps alpha only where pieces are drawn.
                thumbnailCamera.backgroundColor = new Color(0f, 0f, 0f, 0f);
                thumbnailCamera.cullingMask = 1 << layer;

                FrameCameraToColliders();

                // ReadPixels reads from RenderTexture.active, so it has to be set before rendering
                // and reading.
                RenderTexture.active = renderTexture;
                thumbnailCamera.Render();

                var texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
                texture.ReadPixels(new Rect(0, 0, size, size), 0, 0);
                texture.Apply();

                var png = texture.EncodeToPNG();
                // The encoded bytes do not depend on the texture, so it can be destroyed before
                // writing.
                Object.Destroy(texture);

                var path = GetThumbnailPath(levelIndex);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, png);
                OnThumbnailSaved?.Invoke(levelIndex);
                return path;
            }
            finally
            {
                thumbnailCamera.targetTexture = prevTargetTexture;
                thumbnailCamera.clearFlags = prevClearFlags;
                thumbnailCamera.backgroundColor = prevBackgroundColor;
                thumbnailCamera.cullingMask = prevCullingMask;
                thumbnailCamera.enabled = false;
                RenderTexture.active = prevActiveRenderTexture;
                renderTexture.Release();
                Object.Destroy(renderTexture);
            }
        }
        
        /// <summary>
        /// This is the same path that TryLoadThumbnailSprite reads from.
        /// </summary>
        public static string GetThumbnailPath(int levelIndex)
        {
            return Path.Combine(GetThumbnailDirectory(), $"level_{levelIndex}.png");
        }
        
        public static bool TryLoadThumbnailSprite(int levelIndex, out Sprite sprite)
        {
            sprite = null;

            var path = GetThumbnailPath(levelIndex);
            if (!File.Exists(path))
            {
                return false;
            }

            var pngBytes = File.ReadAllBytes(path);
            // The 2x2 size is replaced by LoadImage. On success the texture and sprite belong to
            // the caller and are not destroyed here.
            var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            if (!texture.LoadImage(pngBytes))
            {
                Object.Destroy(texture);
                return false;
            }

            sprite = Sprite.Create(
                texture,
                new Rect(0f, 0f, texture.width, texture.height),
                new Vector2(0.5f, 0.5f),
                100f);
            return true;
        }

        private static string GetThumbnailDirectory()
        {
            return Path.Combine(Application.persistentDataPath, ThumbnailDirectoryName);
        }

        /// <summary>
        /// Aligns and sizes the camera orthographically so it snugly fits either the explicitly
        /// assigned framing colliders, or every active tangram piece when none are assigned, then
        /// adds <see cref="framingPadding"/> of margin around that area.
        /// </summary>
        private void FrameCameraToColliders()
        {
            // Perspective cameras are left unframed.
            if (!thumbnailCamera.orthographic)
            {
                return;
            }

            var hasBounds = false;
            var combinedBounds = new Bounds();

            if (framingColliders != null)
            {
                foreach (var col in framingColliders)
                {
                    EncapsulateCollider(col, ref combinedBounds, ref hasBounds);
                }
            }

            // Fall back to the active tangram pieces if none of the
            // assigned colliders contributed - e.g. nothing assigned, or assigned but hidden.
            if (!hasBounds && LevelsManager.Instance && LevelsManager.Instance.PieceController)
            {
                foreach (var tan in LevelsManager.Instance.PieceController.tans)
                {
                    if (tan && tan.interactable && tan.gameObject.activeInHierarchy)
                    {
                        EncapsulateCollider(tan.polygon, ref combinedBounds, ref hasBounds);
                    }
                }
            }

            if (!hasBounds)
            {
                return;
            }

            var t = thumbnailCamera.transform;
            t.position = new Vector3(combinedBounds.center.x, combinedBounds.center.y, t.position.z);

            // orthographicSize is half the view height, so half the width is converted by dividing
            // by aspect. For example, extents (4, 1) at aspect 2 give max(1, 2) + 0.25 = 2.25.
            var aspect = thumbnailCamera.aspect;
            var halfHeight = combinedBounds.extents.y;
            var halfWidth = combinedBounds.extents.x / aspect;
            thumbnailCamera.orthographicSize = Mathf.Max(halfHeight, halfWidth) + framingPadding;
        }

        /// <summary>
        /// Skips null, disabled or inactive colliders. The first valid one replaces the default
        /// bounds, so the origin is never included in the result.
        /// </summary>
        private static void EncapsulateCollider(Collider2D col, ref Bounds bounds, ref bool hasBounds)
        {
            if (!col || !col.enabled || !col.gameObject.activeInHierarchy)
            {
                return;
            }

            if (!hasBounds)
            {
                bounds = col.bounds;
                hasBounds = true;
            }
            else
            {
                bounds.Encapsulate(col.bounds);
            }
        }
    }
}
