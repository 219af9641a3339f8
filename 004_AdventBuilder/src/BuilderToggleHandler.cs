/*
 * Creates toggle objects under builderManager.TogglesParent. InstantiateObject picks a template
 * from TogglesOptions by item name, then by category name, and otherwise uses the first option.
 * AddToggle then loads the item's sprite, falls back to emptySprite when none is set, and attaches
 * BuilderObjectData holding the category, the item and its index.
 */
using UnityEngine;

namespace Advent.Builder
{
    public class BuilderToggleHandler : BuilderHandler
    {
        [SerializeField] protected Sprite emptySprite;

        public virtual GameObject AddToggle(string category, string item)
        {
            bool debug = builderManager.DebugMode;

            GameObject gameObjectInstance = InstantiateObject(category, item);
            // The clone is named after the category, not the item. The item name is kept in
            // BuilderObjectData.PrefabName instead.
            gameObjectInstance.name = category;
            if (gameObjectInstance == null)
            {
                return null;
            }

            SpriteRenderer spriteRenderer = gameObjectInstance.GetComponent<SpriteRenderer>();
            LoadSprite(item, spriteRenderer);

            // The renderer check lets templates without a SpriteRenderer pass without setting any
            // sprite.
            if (spriteRenderer && spriteRenderer.sprite == null)
            {
                LoadEmptySprite(spriteRenderer);
            }

            BuilderObjectData data = gameObjectInstance.AddComponent<BuilderObjectData>();
            data.Category = category;
            data.PrefabName = item;
            data.ItemIndex = GetIndex(item);

            return gameObjectInstance;
        }

        public virtual GameObject InstantiateObject(string category, string prefabName = null)
        {
            bool debug = builderManager.DebugMode;

            // List.Find returns the first option whose name matches, or null.
            GameObject gameObjectClone = builderManager.TogglesOptions.Find(x => x.name == prefabName);
            if (gameObjectClone == null)
            {
                gameObjectClone = builderManager.TogglesOptions.Find(x => x.name == category);
            }

            if (gameObjectClone)
            {
                return Instantiate(gameObjectClone, builderManager.TogglesParent.transform, false);
            }
            else
            {
                // This fallback needs TogglesOptions to hold at least one entry.
                return Instantiate(builderManager.TogglesOptions[0], builderManager.TogglesParent.transform, false);
            }
        }

        public virtual void LoadEmptySprite(SpriteRenderer renderer)
        {
            renderer.sprite = emptySprite;
        }
    }
}
