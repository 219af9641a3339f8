using UnityEngine;

namespace Advent.Builder
{

    /// <summary>
    /// Identifies a spawned builder object by category, prefab and subcategory; ItemIndex -1 means
    /// no index has been assigned.
    /// </summary>
    public class BuilderObjectData : MonoBehaviour
    {
        /// <summary>
        /// The category name of the choice on the toggle tree
        /// </summary>
        public string Category;
        /// <summary>
        /// the prefab name of the toggle tree choice
        /// </summary>
        public string PrefabName;

        public string SubCategory;

        public int ItemIndex = -1;
    }
}
