/*
 * Holds per-builder configuration as a ScriptableObject asset. It keeps the PlayerPrefs keys and
 * default file names used to choose which JSON design opens, and the toggles applied to a new or
 * cleared design. It also records whether the builder index is read from the file name, plus the
 * image name and texts used when sharing.
 */
using UnityEngine;

namespace Advent.Builder
{
    [CreateAssetMenu(fileName = "BuilderInfo", menuName = "ScriptableObjects/Builders/New Builder Specific Info")]
    [System.Serializable]
    public class BuilderSpecificInfo : ScriptableObject
    {
        /// <summary>
        /// BuilderManager.AddDefaultToggles acts only on Select and Toggle types and uses category
        /// and item as passed to the toggle methods.
        /// </summary>
        [System.Serializable]
        public struct DefaultToggle
        {
            public BuilderTrayHandler.ItemType type;
            public string category;
            public string item;
        }

        #region Builder Specific Information

        [Header("Builder Data")]
        public string builderDisplayKey = "ObjectOnDisplay";
        public string builderEditKey = "ObjectToEdit";
        public string builderFilename = "ObjectBuilderDataX";
        public string builderDefaultOnDisplayValue = "ObjectBuilderData2";
        public string builderSceneName = "ObjectBuilder";
        public string builderGallerySceneName = "ObjectBuilder_Gallery";
        [NonReorderable]
        public DefaultToggle[] defaultToggles = new DefaultToggle[0];


        [Header("Expanded Builder Data")]
        public bool extractBuilderIndexFromFileName = false;

        #endregion

        #region Share Data

        [Header("Share Data")]
        public string saveImageName = "saveimage_objectbuilder";

        #region Native Information
        [Header("Native Share Information")]
        public string nativeShareSubject = "Northwind Greetings Advent Calendar";
        public string nativeShareText = "I decorated this tree in the Northwind Greetings Advent Calendar";
        #endregion

        /// <summary>
        /// Returns the name stored under the edit key only when a gallery scene name is set and
        /// that key holds a non-empty value; otherwise it returns builderFilename. Unlike
        /// BuilderManager.GetJSONFilename, it ignores DisplayMode and the display key.
        /// </summary>
        public string GetJSONFileName()
        {
            if (string.IsNullOrWhiteSpace(builderGallerySceneName) || PlayerPrefs.GetString(builderEditKey,"") == "")
            {
                return builderFilename;
            }
            else
            {
                return PlayerPrefs.GetString(builderEditKey);
            }
        }
        #endregion


    }
}
