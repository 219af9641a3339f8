/*
 * Loads sprites by name onto renderers for builder objects. In sprite-sheet mode, Awake loads
 * every configured sheet into static caches shared by all handlers, and lookups read from that
 * cache. Otherwise each path under Resources is tried in order until one yields the sprite.
 * Subclasses can change the name-to-path mapping and the index parsing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;


namespace Advent.Builder
{
    public class BuilderHandler : MonoBehaviour
    {
        [HideInInspector]
        public static Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();
        [HideInInspector]
        public static HashSet<string> loadedSheets = new HashSet<string>();
        [SerializeField]
        protected string[] spritePaths;

        [SerializeField]
        protected bool isSpriteSheet;


        protected bool SpriteLoadMethod = true;
        protected string prefixToSwap = "(Clone)";
        protected BuilderManager builderManager;

        public virtual void Awake()
        {
            builderManager = GetComponent<BuilderManager>();

            if (isSpriteSheet)
            {
                LoadSpriteSheet();
            }
        }

        public virtual void LoadSpriteSheet()
        {
            foreach (string spritePath in spritePaths)
            {
                SpriteUtil.LoadSpritesFromSheetToCache(loadedSheets, spriteCache, SpriteLoadMethod, prefixToSwap, spritePath);
            }
        }

        public virtual void LoadSprite(string name, SpriteRenderer renderer)
        {
            Sprite sprite = null;

            if (isSpriteSheet)
            {
                sprite = SpriteUtil.LoadSprite(GetSpritePath(name), spriteCache);
            }
            else
            {

                foreach (string spritePath in spritePaths)
                {
                    // The first path that resolves wins, so spritePaths order sets priority.
                    sprite = Resources.Load<Sprite>(spritePath + "/" + GetSpritePath(name));
                    if (sprite != null)
                    {
                        break;
                    }
                }

            }

            // A missing sprite leaves the renderer's current sprite untouched.
            if (sprite != null)
            {
                renderer.sprite = sprite;
            }
        }

        public virtual string GetSpritePath(string name)
        {
            return name;
        }

        public virtual int GetIndex(string name)
        {
            // Keeps only the digits, e.g. "Tile_12b3" gives 123; a name with no digits, or with
            // too many for an int, returns -1.
            if (!int.TryParse(Regex.Replace(name, "[^0-9]", ""), out var key))
            {
                return -1;
            }

            return key;
        }
    }
}
