using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Advent.Core;

/// <summary>
/// Handles gallery taps: choose which snowflake is displayed, or open one in the maker.
/// </summary>
public class GalleryManagerBuilder : MonoBehaviour
{
    public string defaultOnDisplayValue = "SnowflakeMakerData2";
    public string OnDisplayPlayerPrefKey = "SnowflakeOnDisplay";
    [SerializeField] private List<GameObject> DisplayButtons;
    public string EditGameObjectName = "EditSnowflake";
    public string BuilderSceneName = "SnowflakeMaker";
    public string ObjectToEditPlayerPrefKey = "SnowflakeToEdit";
    public string DefaultSnowflake = "Snowflake0";
    public UnityEvent OnSnowflakeClicked;

    //the below is for allowing clicks / tap in the game - but not mouse clicks / taps if the player intends to drag.
    private Vector2 MouseDownPos;
    /// <summary>
    /// Measured in viewport units, so 0.3 is 30% of the screen, not pixels.
    /// </summary>
    private float clickThreshold = 0.3f;

    void Awake()
    {
        // Seeds a default so display buttons have a saved choice on first run.
        if (!PlayerPrefs.HasKey(OnDisplayPlayerPrefKey))
        {
            PlayerPrefs.SetString(OnDisplayPlayerPrefKey, defaultOnDisplayValue);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (IsPointerOverUIObject() == false) //this allows us to press "Display button" but not anything in the scene behind the button
        {
            //extra protection for the clicking
            if (Input.GetMouseButtonDown(0))
            {
                var mousePosOnClick = Input.mousePosition;
                mousePosOnClick = Camera.main.ScreenToViewportPoint(mousePosOnClick);
                MouseDownPos = new Vector2(mousePosOnClick.x, mousePosOnClick.y);
            }

            if (Input.GetMouseButtonUp(0))
            {
                var mousePosOnClick = Input.mousePosition;
                mousePosOnClick = Camera.main.ScreenToViewportPoint(mousePosOnClick);
                Vector2 vec = new Vector2(mousePosOnClick.x, mousePosOnClick.y);
                // A press and release too far apart counts as a drag, not a click.
                if (Vector2.Distance(MouseDownPos, vec) > clickThreshold)
                {
                    return;
                }

                Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A zero-direction ray only hits colliders at the point itself.
                RaycastHit2D hit = Physics2D.Raycast(new Vector2(worldPoint.x, worldPoint.y), Vector2.zero);

                if (hit.collider != null)
                {
                    // Matched by name; an edit object's name must not contain "DisplayButton" or
                    // it goes down this branch.
                    if (hit.collider.gameObject.name.Contains("DisplayButton")) //this is a display button
                    {
                        //we need to first update the playerpref key to know which snowflake was chosen, then emit the appropriate
                        //event for later containers to know which snowflake to display.
                        foreach (var button in DisplayButtons)
                        {
                            // Exactly the clicked button is marked and saved; all others are
                            // reset.
                            if (hit.collider.gameObject.name == button.name)
                            {
                                //then this shows the on display button, and emits that this is the one living in gallery
                                button.GetComponent<GalleryDisplayButtonBuilder>().OnDisplayActive(setValue: true);
                            }
                            else
                            {
                                button.GetComponent<GalleryDisplayButtonBuilder>().OnDisplayInactive();
                            }
                        }
                    }
                    else if (hit.collider.gameObject.name.Contains(EditGameObjectName)) //this is clicked for editing
                    {
                        Debug.Log("Hit snowflake");
                        OnSnowflakeClicked.Invoke();
                        // Throws if the hit object has no GalleryEditObject.
                        PlayerPrefs.SetString(ObjectToEditPlayerPrefKey, hit.collider.gameObject.GetComponent<GalleryEditObject>().objectToEdit);
                        LoaderSettings settings = new LoaderSettings();
                        // The edit key must be saved before the maker scene loads and reads it.
                        settings.nextScenes = new[] { BuilderSceneName };
                        LoaderManager.instance.Load(settings);
                    }
                }
            }
        }
    }

    public void TutorialAdvance()
    {
        PlayerPrefs.SetString(ObjectToEditPlayerPrefKey, DefaultSnowflake);
        SceneNavigator.GoToScene(BuilderSceneName, SceneTransitionType.Fade);
    }

    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
