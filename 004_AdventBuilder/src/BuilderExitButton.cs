/*
 * Leaves the builder when its button is clicked. With no unsaved changes it navigates straight
 * away. Otherwise it deselects the current placeable and, if a confirm modal is assigned, waits
 * for confirmation before clearing the dirty flag and going to the last hub or the configured
 * scene.
 */
using Advent.Core;
using UnityEngine;

namespace Advent.Builder
{
    [RequireComponent(typeof(UnityEngine.UI.Button), typeof(SceneNavigationComponent))]
    public class BuilderExitButton : MonoBehaviour
    {
        [SerializeField] private ConfirmModal confirmModal;

        [SerializeField] private bool goToLastScene = false;

        void Start()
        {
            GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            if (BuilderInteractionManager.isDirty)
            {
                EventManager.instance.DispatchEvent(BuilderInteractionManager.DESELECT_PLACEABLE_EVENT, null);

                if (!confirmModal)
                {
                    GoToScene();
                    return;
                }

                confirmModal.SetupModal(() =>
                {
                    GoToScene();
                },
                () =>
                {
                    //Do nothing, modal already closes.
                });

                confirmModal.showModal();
            }
            else
            {
                // The clean path always uses SceneNavigationComponent and ignores goToLastScene.
                GetComponent<SceneNavigationComponent>().GoToScene();
            }
        }

        private void GoToScene()
        {
            // The flag is static, so it is reset here before navigating away.
            BuilderInteractionManager.isDirty = false;
            if (goToLastScene)
            {
                SceneNavigator.GoToLastHub();
            }
            else
            {
                GetComponent<SceneNavigationComponent>().GoToScene();
            }
        }
    }
}
