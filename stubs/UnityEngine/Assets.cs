// Stand-in for Unity's art assets (Texture, Texture2D, Sprite, AudioClip, Material): blank placeholders with their sizes;
// nothing is drawn or decoded.
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; }
        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[width * height];
        }
        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here; Unity clamps or repeats
        /// them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    block[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return block;
        }
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        /// <summary>
        /// Empty here; in Unity, Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public bool isReadable => true;
        /// <summary>Bilinear sample at normalized coordinates (clamped), as Unity's GetPixelBilinear.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = Mathf.Clamp(u * width - 0.5f, 0, width - 1), y = Mathf.Clamp(v * height - 0.5f, 0, height - 1);
            int x0 = (int)x, y0 = (int)y, x1 = Mathf.Min(x0 + 1, width - 1), y1 = Mathf.Min(y0 + 1, height - 1);
            float fx = x - x0, fy = y - y0;
            return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x1, y0), fx), Color.Lerp(GetPixel(x0, y1), GetPixel(x1, y1), fx), fy);
        }
        /// <summary>Copies pixels from the active render texture (blank unless something was blitted into it).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, rt != null ? rt.GetPixel((int)source.x + x, (int)source.y + y) : default);
        }
        /// <summary>
        /// Gives an empty array; Unity returns the texture encoded as PNG.
        /// </summary>
        public byte[] EncodeToPNG() => new byte[0];
        /// <summary>
        /// Accepts any non-null array without decoding it or changing the size or pixels; Unity
        /// decodes PNG or JPG data into the texture and resizes it.
        /// </summary>
        public bool LoadImage(byte[] data) => data != null;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; } = new Texture2D();
        public Rect rect { get; private set; } = new Rect(0, 0, 1, 1);
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// Centered on the origin whatever the pivot, unlike Unity, where the pivot shifts the
        /// bounds.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public Rect textureRect => rect;
        /// <summary>The physics outline: one shape, the sprite's rectangle in local units.</summary>
        public int GetPhysicsShapeCount() => 1;
        public int GetPhysicsShape(int shapeIdx, System.Collections.Generic.List<Vector2> physicsShape)
        {
            var e = bounds.extents;
            physicsShape.Clear();
            physicsShape.AddRange(new[] { new Vector2(-e.x, -e.y), new Vector2(-e.x, e.y), new Vector2(e.x, e.y), new Vector2(e.x, -e.y) });
            return 4;
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public float length => frequency == 0 ? 0f : (float)samples / frequency;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class Material : Object
    {
        public Color color = Color.white;
        /// <summary>
        /// Setting this field does not reach GetTexture("_MainTex"), unlike Unity, where both name
        /// the same texture; only SetTexture keeps them together.
        /// </summary>
        public Texture mainTexture;
        /// <summary>Shader properties set from code, kept by name.</summary>
        readonly System.Collections.Generic.Dictionary<string, object> properties = new System.Collections.Generic.Dictionary<string, object>();
        public Vector2 mainTextureOffset;
        public Material() { }
        public Material(Material source) { color = source.color; mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; name = source.name; foreach (var kv in source.properties) properties[kv.Key] = kv.Value; }
        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetTexture(string name, Texture value) { properties[name] = value; if (name == "_MainTex") mainTexture = value; }
        public Texture GetTexture(string name) => properties.TryGetValue(name, out var v) ? v as Texture : null;
        readonly System.Collections.Generic.Dictionary<string, Color> colors = new System.Collections.Generic.Dictionary<string, Color>();
        public Color GetColor(string name) => name == "_Color" ? color : colors.TryGetValue(name, out var c) ? c : Color.clear;
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; else colors[name] = value; }
        public void SetInt(string name, int value) => properties[name] = value;
    }
}
