using UnityEngine;
using UnityEngine.SceneManagement;

namespace Advent.Core
{
    /// <summary>
    /// Persistent loader: runs a LoaderSettings' steps, then loads its scenes. Created on first
    /// use when no scene holds one.
    /// </summary>
    public class LoaderManager : MonoBehaviour
    {
        private static LoaderManager loaderManager;

        public static LoaderManager instance
        {
            get
            {
                if (loaderManager == null)
                {
                    loaderManager = FindFirstObjectByType<LoaderManager>();
                    if (!loaderManager)
                    {
                        loaderManager = new GameObject("LoaderManager").AddComponent<LoaderManager>();
                    }
                }
                return loaderManager;
            }
        }

        void Awake()
        {
            // An extra copy destroys itself so only one survives scene loads.
            if (loaderManager != null && loaderManager != this)
            {
                Destroy(gameObject);
                return;
            }

            loaderManager = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Runs the steps in order, then goes to the first scene through SceneNavigator (so the
        /// navigation bookkeeping applies) and adds any further scenes; the freemium rule is
        /// checked for all of them first.
        /// </summary>
        public void Load(LoaderSettings settings)
        {
            if (settings.loaderFunctionsSync != null)
            {
                foreach (LoaderStep step in settings.loaderFunctionsSync)
                {
                    step.Run();
                }
            }

            if (settings.nextScenes == null || settings.nextScenes.Length == 0)
            {
                Debug.LogWarning("[LoaderManager] No scene to load.");
                return;
            }

            // Nothing loads when any of the scenes is locked for free users.
            foreach (string scene in settings.nextScenes)
            {
                if (!AccessControl.SceneTraversalFreemiumCheck(scene))
                {
                    Debug.Log("[LoaderManager] " + scene + " is locked for free users; not loading.");
                    return;
                }
            }

            SceneNavigator.GoToScene(settings.nextScenes[0], settings.transitionType);

            for (int i = 1; i < settings.nextScenes.Length; i++)
            {
                SceneManager.LoadScene(settings.nextScenes[i], LoadSceneMode.Additive);
            }
        }

        /// <summary>
        /// Loader step run before the main scene. Nothing in the app reads external product data,
        /// so there is nothing to fetch.
        /// </summary>
        public static void getExternalProductData()
        {
            Debug.Log("[LoaderManager] getExternalProductData: no external product data to fetch.");
        }
    }
}
