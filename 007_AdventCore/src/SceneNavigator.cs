using UnityEngine;
using UnityEngine.SceneManagement;

namespace Advent.Core
{
    /// <summary>
    /// Every scene change between the app's scenes goes through here: it applies the freemium
    /// rule, tells listeners that navigation starts ("onPrenavigation"), records the scene being
    /// left in PlayerPrefs "LAST_SCENE_VISIT" and remembers the last hub for GoToLastHub.
    /// </summary>
    public static class SceneNavigator
    {
        /// <summary>
        /// A named scene the navigator knows.
        /// </summary>
        public class SceneInfo
        {
            public readonly string sceneName;

            public SceneInfo(string sceneName)
            {
                this.sceneName = sceneName;
            }
        }

        public const string LAST_SCENE_VISIT_KEY = "LAST_SCENE_VISIT";

        /// <summary>
        /// The village map reached after login; a hub.
        /// </summary>
        public static readonly SceneInfo mainScene = new SceneInfo("MainScene");

        /// <summary>
        /// The home interior; a hub (Solitaire returns to it by default).
        /// </summary>
        public static readonly SceneInfo homebaseScene = new SceneInfo("HomeInterior_Art");

        /// <summary>
        /// The hub the player was last in during this session; null until one is visited.
        /// </summary>
        private static string lastHub;

        /// <summary>
        /// Loads sceneName unless the freemium rule refuses it, in which case it only logs.
        /// </summary>
        public static void GoToScene(string sceneName, SceneTransitionType transitionType = SceneTransitionType.Fade)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                Debug.LogWarning("[SceneNavigator] No scene to go to.");
                return;
            }

            if (!AccessControl.SceneTraversalFreemiumCheck(sceneName))
            {
                Debug.Log("[SceneNavigator] " + sceneName + " is locked for free users; not loading it.");
                return;
            }

            string sceneBeingLeft = SceneManager.GetActiveScene().name;

            // Dispatched while the old scene is still the active one: listeners such as
            // SceneAnalytics report the scene being left.
            EventManager.instance.DispatchEvent("onPrenavigation");

            PlayerPrefs.SetString(LAST_SCENE_VISIT_KEY, sceneBeingLeft);

            if (IsHub(sceneBeingLeft))
            {
                lastHub = sceneBeingLeft;
            }
            if (IsHub(sceneName))
            {
                lastHub = sceneName;
            }

            Debug.Log("[SceneNavigator] " + sceneBeingLeft + " -> " + sceneName + " (" + transitionType + ")");
            SceneManager.LoadScene(sceneName);
        }

        /// <summary>
        /// Back to the hub the player came from, or the main scene when no hub was visited yet.
        /// </summary>
        public static void GoToLastHub(SceneTransitionType transitionType = SceneTransitionType.Fade)
        {
            GoToScene(string.IsNullOrEmpty(lastHub) ? mainScene.sceneName : lastHub, transitionType);
        }

        public static void GoToHomebase(SceneTransitionType transitionType = SceneTransitionType.Fade)
        {
            GoToScene(homebaseScene.sceneName, transitionType);
        }

        public static void GoToMainScene()
        {
            GoToScene(mainScene.sceneName);
        }

        private static bool IsHub(string sceneName)
        {
            return sceneName == mainScene.sceneName || sceneName == homebaseScene.sceneName;
        }
    }
}
