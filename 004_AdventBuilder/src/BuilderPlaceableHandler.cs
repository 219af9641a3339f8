/*
 * Creates placeable instances for BuilderManager. It clones the prefab whose name matches from the
 * manager's PlaceablesOptions under PlaceablesParent and passes the prefab name to the inherited
 * LoadSprite for the clone's renderer. It then attaches a BuilderObjectData tagged with this
 * handler's Category, the prefab name, the inherited GetIndex result and an optional subcategory.
 */
using UnityEngine;

namespace Advent.Builder
{
    public class BuilderPlaceableHandler : BuilderHandler
    {
        #region Properties
        public string Category;
        #endregion


        public virtual GameObject CreatePlaceableObject(string prefabName, string subCategory = null)
        {
            GameObject resource = InstantiateObject(prefabName);
            SpriteRenderer ssr = resource.GetComponent<SpriteRenderer>();
            LoadSprite(prefabName, ssr);
            resource.name = prefabName;

            BuilderObjectData data = resource.AddComponent<BuilderObjectData>();
            data.Category = Category;
            data.PrefabName = prefabName;
            data.ItemIndex = GetIndex(prefabName);
            data.SubCategory = subCategory;

            return resource;
        }


        public virtual GameObject InstantiateObject(string name = null)
        {
            // An unknown name falls back to the first option, so a mismatched name yields the
            // first prefab instead of null. Passing false places the clone relative to
            // PlaceablesParent.
            GameObject found = builderManager.PlaceablesOptions.Find(x => x.name == name);
            if (found)
                return UnityEngine.Object.Instantiate(found, builderManager.PlaceablesParent.transform, false);
            else
                return UnityEngine.Object.Instantiate(builderManager.PlaceablesOptions[0], builderManager.PlaceablesParent.transform, false);
        }
    }
}
