/*
 * Loads a placeable's sprite by name. When no single sprite exists, it builds a frame animation
 * from numbered sprites instead.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Advent.Builder.Tree
{
    public class TreeBuilderPlaceableHandler : BuilderPlaceableHandler
    {
        [SerializeField]
        private float animatedPlaceablesFrameRate = 12f;

        public override void LoadSprite(string name, SpriteRenderer renderer)
        {
            Sprite sprite = LoadSpriteByName(name);
            if (sprite != null)
            {
                renderer.sprite = sprite;
                return;
            }

            // Frames are numbered from 1 and read until the first gap. With "star-1" and "star-2"
            // present and "star-3" absent, two frames load and any "star-4" is ignored.
            List<Sprite> animationFrames = new List<Sprite>();
            for (int frameIndex = 1; ; frameIndex++)
            {
                Sprite animationFrame = LoadSpriteByName($"{name}-{frameIndex}");
                if (animationFrame == null)
                {
                    break;
                }

                animationFrames.Add(animationFrame);
            }

            // If neither the plain name nor "-1" is found, the renderer keeps its current sprite.
            if (animationFrames.Count == 0)
            {
                return;
            }

            renderer.sprite = animationFrames[0];
            // Each call that finds an animated name adds a new SpriteAnimator, using
            // animatedPlaceablesFrameRate as its frame rate.
            SpriteAnimator spriteAnimator = renderer.gameObject.AddComponent<SpriteAnimator>();
            spriteAnimator.frameRate = animatedPlaceablesFrameRate;
            spriteAnimator.frames = animationFrames.ToArray();
        }

        private Sprite LoadSpriteByName(string name)
        {
            string spritePath = GetSpritePath(name);

            // Sprite sheets load through the shared cache. Otherwise each folder in spritePaths is
            // tried in order and the first match wins.
            if (isSpriteSheet)
            {
                return SpriteUtil.LoadSprite(spritePath, BuilderHandler.spriteCache);
            }

            foreach (var item in spritePaths)
            {
                var file = Resources.Load<Sprite>(item + "/" + spritePath);
                if (file != null)
                {
                    return file;
                }
            }

            return null;
        }
    }
}
