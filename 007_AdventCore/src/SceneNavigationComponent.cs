using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// Lets a button or another component navigate through SceneNavigator to the scene set in
    /// the inspector, or back to the last hub.
    /// </summary>
    public class SceneNavigationComponent : MonoBehaviour
    {
        public string sceneToNavigateTo;

        public void GoToScene()
        {
            SceneNavigator.GoToScene(sceneToNavigateTo);
        }

        public void GoToLastHub()
        {
            SceneNavigator.GoToLastHub();
        }
    }
}
