/*
 * Saves the builder's current placeables and toggles to a JSON file and rebuilds a builder from
 * that file. SaveToFile copies each placeable's transform, sprite-renderer settings and prefab
 * name, plus each toggle's category data, into a BuilderSaveObject, serializes it with JsonUtility
 * and writes it to persistentDataPath/<name>.json. BuildFromFile reads the same path, deserializes
 * it and replays placeables through AddPlaceable, then toggles through SelectOn. Both methods
 * build the path the same way, so a change to one must be matched in the other.
 */
using UnityEngine;

namespace Advent.Builder
{
    public class BuilderStorage : MonoBehaviour
    {
        // Used to save builder json
        public virtual void SaveToFile(BuilderManager builder, string jsonFilename)
        {
            BuilderSaveObject builderSaveObject = new BuilderSaveObject
            {
                placeables = new BuilderPlaceable[builder.CurrentActivePlaceables.Count],
                toggles = new BuilderToggle[builder.CurrentActiveToggles.Count]
            };

            // Slot i of the array matches entry i of the list, so placeables are saved, and later
            // re-added, in list order.
            for (int i = 0; i < builder.CurrentActivePlaceables.Count; i++)
            {
                BuilderPlaceable placeable = new BuilderPlaceable
                {
                    PrefabName = builder.CurrentActivePlaceables[i].name,
                    XPosition = builder.CurrentActivePlaceables[i].transform.localPosition.x,
                    YPosition = builder.CurrentActivePlaceables[i].transform.localPosition.y,
                    Rotation = builder.CurrentActivePlaceables[i].transform.eulerAngles.z,
                    Scale = builder.CurrentActivePlaceables[i].transform.localScale.x,
                };

                // Every placeable needs a SpriteRenderer, because the next lines read it without a
                // null check.
                SpriteRenderer spriteRenderer = builder.CurrentActivePlaceables[i].GetComponent<SpriteRenderer>();
                placeable.SortingNumber = spriteRenderer.sortingOrder;

                placeable.FlipX = spriteRenderer.flipX;
                placeable.FlipY = spriteRenderer.flipY;

                BuilderObjectData builderData = builder.CurrentActivePlaceables[i].GetComponent<BuilderObjectData>();
                // When the data component is present, its PrefabName replaces the GameObject name
                // set above.
                if (builderData != null)
                {
                    placeable.PrefabName = builderData.PrefabName;
                }

                builderSaveObject.placeables[i] = placeable;
            }

            // Toggles
            int toggleSaveIndex = 0;
            // Each entry is a pair, and only its first item, the object data, is used. The array
            // was sized from the same Count, so the index stays in range.
            foreach (var (objectData, _) in builder.CurrentActiveToggles)
            {
                BuilderToggle toggle = new BuilderToggle();

                // A null data entry still takes a slot and is saved with default field values.
                if (objectData != null)
                {
                    toggle.PrefabName = objectData.PrefabName;
                    toggle.Category = objectData.Category;
                    toggle.SubCategory = objectData.SubCategory;
                    toggle.ItemIndex = objectData.ItemIndex;
                }

                // Adding the toggle we just created to toggle save data inside builderSaveObject
                builderSaveObject.toggles[toggleSaveIndex] = toggle;

                toggleSaveIndex++;
            }

            // Serialize the data for storage
            string json = JsonUtility.ToJson(builderSaveObject);

            // Write we write our save to file at persistent storage, which is the only place we are able to read and write from in android
            System.IO.File.WriteAllText(Application.persistentDataPath + "/" + jsonFilename + ".json", json);
        }

        // Used to build the saved builder json
        public virtual bool BuildFromFile(BuilderManager builder, string jsonFilename)
        {
            // Make sure we have data to load
            if (!System.IO.File.Exists(Application.persistentDataPath + "/" + jsonFilename + ".json"))
            {
                // A missing file returns false and leaves the builder unchanged.
                return false;
            }

            string jsonFromFile = System.IO.File.ReadAllText(Application.persistentDataPath + "/" + jsonFilename + ".json");

            if (jsonFromFile == null)
            {
                return false;
            }

            BuilderSaveObject builderSaveObject = JsonUtility.FromJson<BuilderSaveObject>(jsonFromFile);

            // Load in builder placeables
            for (int i = 0; i < builderSaveObject.placeables.Length; i++)
            {
                builder.AddPlaceable(builderSaveObject.placeables[i].PrefabName, builderSaveObject.placeables[i].XPosition,
                                    builderSaveObject.placeables[i].YPosition, builderSaveObject.placeables[i].Rotation, builderSaveObject.placeables[i].Scale,
                                    builderSaveObject.placeables[i].SortingNumber, builderSaveObject.placeables[i].FlipX, builderSaveObject.placeables[i].FlipY);
            }

            // Load in builder toggles
            for (int i = 0; i < builderSaveObject.toggles.Length; i++)
            {
                // Only Category and PrefabName are read back. SubCategory and ItemIndex are saved
                // but not used here.
                builder.SelectOn(builderSaveObject.toggles[i].Category, builderSaveObject.toggles[i].PrefabName);
            }

            return true;
        }
    }
}
