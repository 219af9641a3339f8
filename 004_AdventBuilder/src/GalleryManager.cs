/*
 * Handles taps in the gallery scene that fall on world colliders rather than UI. The tap position
 * is recorded on mouse down and compared on mouse up, and a 2D raycast at that point decides the
 * action. The hit object can mark one display button active and the rest inactive, open a
 * dropdown, select a dropdown element, or store an edit value and load the builder scene. Awake
 * makes sure the display key has a default.
 */
using Advent.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Advent.Builder
{
    public class GalleryManager : MonoBehaviour
    {
        /// <summary>
        /// Measured in viewport units, where 0 to 1 spans the screen. For example, a release 0.2
        /// from the press counts as a click, and 0.4 counts as a drag.
        /// </summary>
        private float clickThreshold = 0.3f;
        [SerializeField] private List<GameObject> DisplayButtons;
        private Vector2 MouseDownPos;
        [SerializeField] private BuilderSpecificInfo builderInfo;
        public AudioClip OnSelectionSFX;

        private void Awake()
        {
            // Seeding the key here lets GalleryDisplayButton.Start find it.
            if (!PlayerPrefs.HasKey(builderInfo.builderDisplayKey))
            {
                PlayerPrefs.SetString(builderInfo.builderDisplayKey, builderInfo.builderDefaultOnDisplayValue);
            }
        }

        void Update()
        {
            // Presses or releases over UI are ignored entirely, including the recording of the
            // mouse-down position.
            if (IsPointerOverUIObject()) return;

            if (Input.GetMouseButtonDown(0))
            {
                // save the position of mouse down and then wait to perform action
                Vector3 MouseDownViewport = Camera.main.ScreenToViewportPoint(Input.mousePosition);
                MouseDownPos = new Vector2(MouseDownViewport.x, MouseDownViewport.y);
            }

            if (Input.GetMouseButtonUp(0))
            {
                Vector3 MouseUpViewport = Camera.main.ScreenToViewportPoint(Input.mousePosition);
                Vector2 MouseUpPos = new Vector2(MouseUpViewport.x, MouseUpViewport.y);

                // if the mouse down position is too far from the up position, we assume the user is attempting a drag
                if (Vector2.Distance(MouseDownPos, MouseUpPos) > clickThreshold) return;

                Vector3 worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A zero direction makes the ray a point test that hits a collider under the
                // cursor.
                RaycastHit2D hit = Physics2D.Raycast(new Vector2(worldPosition.x, worldPosition.y), Vector2.zero);

                if (hit.collider != null)
                {
                    // The checks run in this order, so a name containing "DisplayButton" wins over
                    // dropdown components and the edit key.
                    if (hit.collider.gameObject.name.Contains("DisplayButton"))
                    {
                        foreach (GameObject g in DisplayButtons)
                        {
                            // Buttons are matched by name. The hit one saves its filename, and
                            // every other button is shown as not on display.
                            if (hit.collider.gameObject.name == g.name)
                            {
                                g.GetComponent<GalleryDisplayButton>().OnDisplayActive(true);
                            }
                            else
                            {
                                g.GetComponent<GalleryDisplayButton>().OnDisplayInactive();
                            }
                        }
                    }
                    else if (hit.collider.gameObject.TryGetComponent(out BuilderDropdown dropdown))
                    {
                        dropdown.OpenDropdown();
                    }
                    else if (hit.collider.gameObject.TryGetComponent(out BuilderDropdownElement dropdownElement))
                    {
                        dropdownElement.Select();
                    }
                    else if (hit.collider.gameObject.name.Contains(builderInfo.builderEditKey))
                    {
                        if(OnSelectionSFX != null)
                        {
                            SFXPlayer.instance.PlayOneShot(OnSelectionSFX);
                        }
                        // The hit object must carry a GalleryEditValue, and its value is stored
                        // before the scene change so the builder scene can read it.
                        PlayerPrefs.SetString(builderInfo.builderEditKey, hit.collider.gameObject.GetComponent<GalleryEditValue>().builderEditValue);
                        SceneNavigator.GoToScene(builderInfo.builderSceneName);
                    }
                }
            }
        }

        // Onboarding tutorial needs to have access to a single builder space even if not classroom view
        public virtual void TutorialAdvance()
        {
            // The default display value is used as the edit value, so the tutorial always opens
            // the same build.
            PlayerPrefs.SetString(builderInfo.builderEditKey, builderInfo.builderDefaultOnDisplayValue);
            SceneNavigator.GoToScene(builderInfo.builderSceneName);
        }

        public virtual bool IsPointerOverUIObject()
        {
            // The raycast appears to require only eventData.position.
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            // Any UI hit at all, on any raycaster, counts as the pointer being over UI.
            return results.Count > 0;
        }
    }
}
