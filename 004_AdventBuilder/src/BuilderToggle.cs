using Advent.Core;
using UnityEngine;

namespace Advent.Builder
{
    /// <summary>
    /// Saved record of one active toggle.
    /// </summary>
    [System.Serializable]
    public class BuilderToggle
    {
        /// <summary>
        /// The parent/Category name of the toggle tree choice
        /// </summary>
        public string Category;
        /// <summary>
        /// The prefab name/Item of the toggle tree choice
        /// </summary>
        public string PrefabName;
        public string SubCategory;
        public int ItemIndex;
    }

    /// <summary>
    /// Saved record of one placeable; Scale -1 means the prefab's scale was left unchanged, and
    /// SortingNumber excludes sortingNumberOffset.
    /// </summary>
    [System.Serializable]
    public class BuilderPlaceable
    {
        public float XPosition;
        public float YPosition;
        public float Rotation;
        public float Scale;
        public int SortingNumber;
        public bool FlipX;
        public bool FlipY;
        public string PrefabName;
    }

    /// <summary>
    /// Represents the accessible data types for each builder.  Builder specific packages should extend this and be utilized with Builder Storage
    /// </summary>
    [System.Serializable]
    public class BuilderSaveObject
    {
        public BuilderPlaceable[] placeables;
        public BuilderToggle[] toggles;
    }
}
