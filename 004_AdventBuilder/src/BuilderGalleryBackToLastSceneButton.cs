/*
 * Gives a gallery a back button that returns to the scene visited before it. On start, the last
 * visited scene name from PlayerPrefs is remembered per gallery key in a static dictionary unless
 * it is in the excluded list. A click navigates there, or falls back to the home base.
 */
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

namespace Advent.Builder
{
    public class BuilderGalleryBackToLastSceneButton : MonoBehaviour
    {
        /// <summary>
        /// Static, so entries survive scene loads, and an excluded visit keeps the key's earlier
        /// entry.
        /// </summary>
        public static Dictionary<string, string> lastSceneStorage = new Dictionary<string, string>();
        public string galleryKey;
        public SceneTransitionType sceneTransitionType;
        public string[] excludedScenes;


        void Start()
        {
            if (string.IsNullOrWhiteSpace(galleryKey))
            {
                return;
            }

            if (PlayerPrefs.HasKey("LAST_SCENE_VISIT"))
            {
                var lastSceneVisit = PlayerPrefs.GetString("LAST_SCENE_VISIT");

                for (int i = 0; i < excludedScenes.Length; i++)
                {
                    if (lastSceneVisit == excludedScenes[i])
                    {
                        return;
                    }
                }

                lastSceneStorage[galleryKey] = lastSceneVisit;
            }
        }

        /// <summary>
        /// Navigates to the last visited scene, or a fallback scene.
        /// </summary>
        public void OnClick()
        {
            // A blank key means Start stored nothing, so go home.
            if (string.IsNullOrWhiteSpace(galleryKey))
            {
                SceneNavigator.GoToHomebase(sceneTransitionType);
                return;
            }


            if (lastSceneStorage.TryGetValue(galleryKey, out string value)) {
                SceneNavigator.GoToScene(value, sceneTransitionType);
            }
            else
            {
                SceneNavigator.GoToHomebase(sceneTransitionType);
            }
        }
    }
}
