/*
 * Loads Unity sprites from Resources into caller-owned dictionaries keyed by name. Icons come
 * either from a single sprite asset or from a SpriteAtlas whose sprites are all cached under
 * "path/name" on first use. Bulk loading fills a cache from several sheets and records each
 * finished sheet path in a caller-owned set, so a sheet is read only once. Lookups go through
 * LoadSprite with keys built by GetSpriteKey, so bulk loading must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

public static class SpriteUtil
{
    public static Sprite LoadIconSprite(
        Dictionary<string, Sprite> spriteCache,
        string path,
        string spriteName,
        bool resourcePathIsSpriteSheet)
    {
        // For example, path "Icons" and spriteName "Sword" give "Icons/Sword", which is the cache
        // key in atlas mode and the Resources path otherwise.
        string key = path + "/" + spriteName;
        if (resourcePathIsSpriteSheet)
        {
            // On a miss the whole atlas is read, so later icons from the same atlas are found in
            // the cache.
            if (!spriteCache.ContainsKey(key))
            {
                SpriteAtlas spriteSheet = Resources.Load<SpriteAtlas>(path);

                Sprite[] sprites = new Sprite[spriteSheet.spriteCount];
                spriteSheet.GetSprites(sprites);

                foreach (Sprite s in sprites)
                {
                    // "(Clone)" is stripped so that keys match the requested sprite name; an
                    // existing key keeps its first sprite.
                    string spriteKey = path + "/" + s.name.Replace("(Clone)", "");
                    if (!spriteCache.ContainsKey(spriteKey))
                    {
                        spriteCache.Add(spriteKey, s);
                    }
                }
            }
            return spriteCache.ContainsKey(key) ? spriteCache[key] : null;
        }
        else
        {
            // This path loads directly on each call and never touches the cache.
            return Resources.Load<Sprite>(key);
        }
    }

    public static void LoadSpritesFromSheetToCache(
        HashSet<string> loadedSheets,
        Dictionary<string, Sprite> spriteCache,
        bool SpriteAtlasLoad,
        string prefixToSwap = "",
        params string[] spriteSheetPaths)
    {
        foreach (string sheetPath in spriteSheetPaths)
        {
            if (!loadedSheets.Contains(sheetPath))
            {
                if (SpriteAtlasLoad)
                {
                    SpriteAtlas spriteSheet = Resources.Load<SpriteAtlas>(sheetPath);

                    Sprite[] sprites = new Sprite[spriteSheet.spriteCount];
                    spriteSheet.GetSprites(sprites);

                    foreach (Sprite s in sprites)
                    {
                        string spriteKey = s.name;
                        // Every occurrence of the substring is removed, so the prefix "ui_" turns
                        // "ui_hat3" into "hat3". This applies in atlas mode only.
                        if (prefixToSwap != "")
                        {
                            spriteKey = spriteKey.Replace(prefixToSwap, "");
                        }
                        if (!spriteCache.ContainsKey(spriteKey))
                        {
                            spriteCache.Add(spriteKey, s);
                        }
                    }
                }
                else
                {
                    Sprite[] sprites = Resources.LoadAll<Sprite>(sheetPath);
                    foreach (Sprite s in sprites)
                    {
                        if (!spriteCache.ContainsKey(s.name))
                        {
                            spriteCache.Add(s.name, s);
                        }
                    }
                }
                // The sheet is marked only after its sprites are cached, so a repeated path is
                // skipped.
                loadedSheets.Add(sheetPath);
            }
        }
    }

    public static Sprite LoadSprite(string name, Dictionary<string, Sprite> spriteCache)
    {
        return spriteCache.TryGetValue(name, out Sprite sprite) ? sprite : null;
    }

    public static string GetSpriteKey(string prefix, string category, string itemIndex)
    {
        // For example, ("p","hat","3") gives "p_hat3", and a null or empty prefix gives "hat3".
        return string.IsNullOrEmpty(prefix) ? category + itemIndex : prefix + "_" + category + itemIndex;
    }
}
