// Stand-in for Unity's SpriteAtlas: no atlas assets are packed here (Resources finds none unless a test registers one);
// its sprites are handed out as "(Clone)" copies, as Unity's GetSprites does.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly List<Sprite> sprites = new List<Sprite>();
        public int spriteCount => sprites.Count;
        public int GetSprites(Sprite[] result)
        {
            int n = Mathf.Min(result.Length, sprites.Count);
            for (int i = 0; i < n; i++) { result[i] = Sprite.Create(sprites[i].texture, sprites[i].rect, sprites[i].pivot, sprites[i].pixelsPerUnit); result[i].name = sprites[i].name + "(Clone)"; }
            return n;
        }
    }
}
