/*
 * Turns mouse and keyboard input over the level plane into edits of the current level set. Each
 * placed LevelObject comes from a pool and is paired in levelObjectMap with the
 * LevelObjectNotation stored in the set. Two conversions map positions between the plane's world
 * rectangle and the notation's 0..XBounds, 0..YBounds range. Update takes a left press to pick a
 * panel key or a scene object, a held button to spawn, drag and duplicate, and a release to open
 * the probability window on a short, still click. A right press deletes. On the data manager's
 * selection event, LoadLevelObjects discards the scene objects and respawns them from the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class HelicopterEditorInteractionManager : MonoBehaviour
{
    public HelicopterEditorDataManager dataManager;
    public HelicopterEditorUIManager uiManager;

    /// <summary>
    /// Entries are added only by LinkLevelObjectToLON and removed only by UnlinkLevelObjectToLON.
    /// </summary>
    Dictionary<SkiGame.LevelObject, SkiGame.LevelDataManager.LevelObjectNotation> levelObjectMap = new Dictionary<SkiGame.LevelObject, SkiGame.LevelDataManager.LevelObjectNotation>();
    /// <summary>
    /// Pool entry name chosen from a panel on this press, or taken from the dragged object's pool
    /// when duplicating; cleared on release.
    /// </summary>
    string storedObjectKey;
    /// <summary>
    /// Set once the object for storedObjectKey has been spawned during this press, so holding the
    /// button spawns just one.
    /// </summary>
    bool overScene;

    public SkiGame.LevelObjectManager levelObjectManager;

    SkiGame.LevelObject draggedLevelObject;
    /// <summary>
    /// World offset from the cursor to the object at grab time, so a grabbed object keeps its place
    /// relative to the cursor instead of jumping onto it.
    /// </summary>
    Vector3 draggedLevelObject_MouseOffset;
    public Transform levelPlaneTransform;
    /// <summary>
    /// Half width and half height of the editable rectangle around levelPlaneTransform, along its
    /// right and up axes.
    /// </summary>
    public Vector2 editorBounds;

    public bool drawBoundsWithDebugLines = false;
    public bool drawObjectBoundsWithDebugLines = false;

    [Header("Click Detection")]
    public float clickDurationThreshold;
    public float clickDistanceThreshold;
    float startClickMouseTime;
    /// <summary>
    /// Screen-space travel summed frame by frame rather than measured from the start point, so
    /// moving away and back still counts toward a drag.
    /// </summary>
    float clickDragDistance;
    Vector2 lastDragPosition;

    /// <summary>
    /// Combined renderer bounds of the dragged object when measured; null until measured on the
    /// current press.
    /// </summary>
    Bounds? rendererBounds;
    Vector3 rendererBoundsStartPosition;

    void Start()
    {
        //Register events
        dataManager.OnSelectedLevelSetChanged += LoadLevelObjects;
    }

    // Update is called once per frame
    public void Update()
    {
        if (drawBoundsWithDebugLines)
        {
            DrawDebugBounds();
        }

        //If we are clicking, do something
        if (Input.GetMouseButtonDown(0))
        {
            // Each new press restarts click timing and travel.
            lastDragPosition = Input.mousePosition;
            startClickMouseTime = Time.time;
            clickDragDistance = 0;

            //If we have clicked a panel, store the key
            if (IsPointerOverUIObject(out var results))
            {
                // The first raycast hit is checked for a panel; it supplies the key only if the
                // object manager has a pool entry with that name.
                HelicopterEditorObjectPanel objectPanel = results[0].gameObject.GetComponent<HelicopterEditorObjectPanel>();
                if (objectPanel != null)
                {
                    if (levelObjectManager.GetPoolEntryByName(objectPanel.objectKey) != null)
                    {
                        storedObjectKey = objectPanel.objectKey;
                    }
                }
                else
                {
                    // A press on UI that is not a panel clears the key, while a panel whose name
                    // has no pool entry leaves the previous key in place.
                    storedObjectKey = null;
                }

            }
            //Otherwise, if we have clicked on an object, grab a reference to it
            else
            {
                //Find and close the probability window
                uiManager.HideObjectProbabilityWindow();

                // Only objects with a 2D collider under the cursor can be grabbed.
                Collider2D other = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                if (other != null)
                {
                    //If we have clicked on an object, store it and a mouse offset for a smoother drag
                    SkiGame.LevelObject levelObject = other.gameObject.GetComponent<SkiGame.LevelObject>();
                    if (levelObject != null)
                    {
                        draggedLevelObject = levelObject;
                        // Depth 5 is also used while dragging, so the offset and later positions
                        // are computed from the same screen-to-world conversion.
                        Vector3 dragMousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 5);
                        dragMousePos = Camera.main.ScreenToWorldPoint(dragMousePos);
                        draggedLevelObject_MouseOffset = draggedLevelObject.transform.position - dragMousePos;
                    }
                }
            }
        }
        if (Input.GetMouseButton(0))
        {
            //If we arent over the scene yet, we have selected a key, and we arent over UI, then create a new object picked from the panel on the UI
            if (!overScene && !string.IsNullOrWhiteSpace(storedObjectKey) && !IsPointerOverUIObject())
            {
                overScene = true;
                var poolEntry = levelObjectManager.GetPoolEntryByName(storedObjectKey);
                draggedLevelObject = poolEntry.pool.GetInstanceFromPool() as SkiGame.LevelObject;
                // A zero offset puts the new object directly on the cursor once it starts
                // following.
                draggedLevelObject_MouseOffset = Vector3.zero;

                // The notation takes the instance's position as the pool left it; the position is
                // rewritten once the drag passes the distance threshold.
                SkiGame.LevelDataManager.LevelObjectNotation newLevelObjectNotation = CreateLON(storedObjectKey, draggedLevelObject);
                LinkLevelObjectToLON(draggedLevelObject, newLevelObjectNotation);

                dataManager.LevelSetModified();
            }

            //If we are currently dragging a level object
            if (draggedLevelObject != null)
            {
                Vector3 mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 5);
                //If we are dragging far enough, set position and update LON
                if (clickDragDistance > clickDistanceThreshold)
                {
                    draggedLevelObject.transform.position = Camera.main.ScreenToWorldPoint(mousePos) + draggedLevelObject_MouseOffset;

                    SkiGame.LevelDataManager.LevelObjectNotation currentLON;
                    bool foundLON = levelObjectMap.TryGetValue(draggedLevelObject, out currentLON);
                    if (foundLON)
                    {
                        currentLON.position = ConvertLevelObjectPositionToLONPosition(draggedLevelObject);
                        dataManager.LevelSetModified();
                    }
                }

                //If we are drawing bounds, then do it
                if (drawObjectBoundsWithDebugLines)
                {
                    //If we don't have bounds, find out what they are
                    if (!rendererBounds.HasValue)
                    {
                        // Measured once per press. Each renderer replaces the box while it still
                        // has zero extents, and the rest are merged into it.
                        var renderers = draggedLevelObject.gameObject.GetComponentsInChildren<Renderer>();

                        Bounds bounds = default;
                        foreach (var renderer in renderers)
                        {
                            if (bounds.extents == Vector3.zero)
                            {
                                bounds = renderer.bounds;
                            }
                            else
                            {
                                bounds.Encapsulate(renderer.bounds);
                            }
                        }

                        rendererBounds = bounds;
                        rendererBoundsStartPosition = draggedLevelObject.transform.position;
                    }
                    //If we already have bounds, then move them and draw them
                    else
                    {
                        Bounds bounds = rendererBounds.Value;
                        // The stored box is shifted by how far the object has moved since
                        // measurement, not re-measured, and drawn as a rectangle in world X and Y.
                        Vector3 boundsCenter = bounds.center + (draggedLevelObject.transform.position - rendererBoundsStartPosition);
                        Vector3 up = Vector3.up * bounds.extents.y;
                        Vector3 right = Vector3.right * bounds.extents.x;
                        Vector3 corner0 = boundsCenter + up - right;
                        Vector3 corner1 = boundsCenter + up + right;
                        Vector3 corner2 = boundsCenter - up - right;
                        Vector3 corner3 = boundsCenter - up + right;

                        Debug.DrawLine(corner0, corner1, Color.white);
                        Debug.DrawLine(corner2, corner3, Color.white);
                        Debug.DrawLine(corner0, corner2, Color.white);
                        Debug.DrawLine(corner1, corner3, Color.white);
                    }
                }

                //If we press down space, we duplicate the currently selected object
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    //Get the pool from the lvl object, and get the pool key from the manager using that pool - this is how we find the correct key
                    var pool = draggedLevelObject.Pool;
                    if (string.IsNullOrWhiteSpace(storedObjectKey))
                    {
                        // When dragging an existing object no key is stored, so it is looked up
                        // from the object's pool; the drag counts as over the scene, so the key
                        // does not spawn another object on the next frame.
                        storedObjectKey = levelObjectManager.GetNameFromPool(pool);
                        overScene = true;
                    }
                    if (!string.IsNullOrWhiteSpace(storedObjectKey))
                    {
                        // The copy comes from the dragged object's own pool and is placed where
                        // the dragged object follows the cursor, so it stays behind as the drag
                        // goes on. It is stored under the same key.
                        SkiGame.LevelObject newLevelObject = pool.GetInstanceFromPool() as SkiGame.LevelObject;
                        newLevelObject.transform.position = Camera.main.ScreenToWorldPoint(mousePos) + draggedLevelObject_MouseOffset;

                        SkiGame.LevelDataManager.LevelObjectNotation newLevelObjectNotation = CreateLON(storedObjectKey, newLevelObject);
                        LinkLevelObjectToLON(newLevelObject, newLevelObjectNotation);

                        dataManager.LevelSetModified();
                    }
                }
            }

            Vector2 currentMousePos = Input.mousePosition;
            // Travel is added after the checks above, so each frame's threshold test uses travel
            // up to the previous frame.
            clickDragDistance += (lastDragPosition - currentMousePos).magnitude;
            lastDragPosition = currentMousePos;
        }
        if (Input.GetMouseButtonUp(0))
        {
            // Forget the measured bounds so the next drag measures its own object.
            rendererBounds = null;

            var overUI = IsPointerOverUIObject();
            bool durationUnderThreshold = Time.time - startClickMouseTime < clickDurationThreshold;
            bool distanceUnderThreshold = clickDragDistance < clickDistanceThreshold;
            //If click, then popup WEIGHT window
            if (!overUI && distanceUnderThreshold && durationUnderThreshold && draggedLevelObject != null)
            {
                // Only an object still paired in the map opens the window for its notation.
                bool stillExistInMap = levelObjectMap.TryGetValue(draggedLevelObject, out var lon);
                if(stillExistInMap)
                {
                    uiManager.ShowObjectProbabilityWindow(lon);
                }
            }

            //Clear object-related variables
            storedObjectKey = null;
            overScene = false;
            draggedLevelObject = null;
            draggedLevelObject_MouseOffset = Vector3.zero;
        }

        // A right press on a scene object, when not over UI, removes its notation from the set and
        // returns it to its pool.
        if(Input.GetMouseButtonDown(1) && !IsPointerOverUIObject())
        {
            Collider2D other = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));

            if (other != null)
            {
                SkiGame.LevelObject levelObject = other.gameObject.GetComponent<SkiGame.LevelObject>();
                if (levelObject != null)
                {
                    UnlinkLevelObjectToLON(levelObject);
                    dataManager.LevelSetModified();
                }
            }
        }
    }

    /// <summary>
    /// The notation's position is derived from the object's current world position.
    /// </summary>
    SkiGame.LevelDataManager.LevelObjectNotation CreateLON(string objectKey, SkiGame.LevelObject levelObject)
    {
        return new SkiGame.LevelDataManager.LevelObjectNotation
        {
            objectKey = objectKey,
            position = ConvertLevelObjectPositionToLONPosition(levelObject)
        };
    }

    Vector3 ConvertLONPositionToLevelObjectPosition(SkiGame.LevelDataManager.LevelObjectNotation lon)
    {
        var lonX = lon.position.x;
        var lonY = lon.position.y;

        // Xt and Yt are unclamped fractions of the notation range, e.g. x = XBounds / 2 gives Xt =
        // 0.5.
        float Xt = InverseLerpUnclamped(0f, SkiGame.LevelDataManager.XBounds, lonX);
        float Yt = InverseLerpUnclamped(0f, SkiGame.LevelDataManager.YBounds, lonY);

        // The point at minus editorBounds.x along right and plus editorBounds.y along up, the
        // left-top corner of the rectangle, is the notation origin.
        Vector3 cornerBL = levelPlaneTransform.position - editorBounds.x * levelPlaneTransform.right + editorBounds.y * levelPlaneTransform.up;

        // From that corner X spans the full width 2 * editorBounds.x, and Y spans the full height
        // downward; Xt = Yt = 0.5 lands on the plane position.
        Vector3 posX = editorBounds.x * 2 * Xt * levelPlaneTransform.right;
        Vector3 posY = -editorBounds.y * 2 * Yt * levelPlaneTransform.up; //Must be opposite because UI is Y-flipped

        return cornerBL + posX + posY;
    }

    Vector2 ConvertLevelObjectPositionToLONPosition(SkiGame.LevelObject levelObject)
    {
        // Reads world X and Y offsets from the plane centre directly rather than along its right
        // and up axes, so it undoes the conversion above when those axes match world X and Y.
        Vector3 worldDiff = levelObject.transform.position - levelPlaneTransform.position;

        // An object at the plane centre maps to (XBounds / 2, YBounds / 2); one on the top edge,
        // worldDiff.y = editorBounds.y, maps to YT = 0.
        float XT = InverseLerpUnclamped(-editorBounds.x, editorBounds.x, worldDiff.x) * SkiGame.LevelDataManager.XBounds;
        //Flipped Y axis
        float YT = InverseLerpUnclamped(editorBounds.y, -editorBounds.y, worldDiff.y) * SkiGame.LevelDataManager.YBounds;

        return new Vector2(XT, YT);
    }

    /// <summary>
    /// Like Mathf.InverseLerp without clamping, so points outside the range give values below 0 or
    /// above 1; equal ends return 0 instead of dividing by zero.
    /// </summary>
    float InverseLerpUnclamped(float a, float b, float value)
    {
        if (a != b)
            return (value - a) / (b - a);
        else
            return 0f;
    }

    /// <summary>
    /// Does nothing without a current set. The notation is added to the set only when absent, which
    /// lets LoadLevelObjects link notations already stored there. Dictionary.Add throws if the
    /// object is already mapped.
    /// </summary>
    public void LinkLevelObjectToLON(SkiGame.LevelObject levelObject, SkiGame.LevelDataManager.LevelObjectNotation lon)
    {
        SkiGame.LevelDataManager.LevelSet currentLevelSet = dataManager.GetCurrentLevelSet();

        if (currentLevelSet == null)
        {
            return;
        }

        if (!currentLevelSet.levelObjectNotations.Contains(lon))
        {
            currentLevelSet.levelObjectNotations.Add(lon);
        }

        levelObjectMap.Add(levelObject, lon);
    }

    /// <summary>
    /// Returns the object to its pool on every path. The notation leaves the set only when
    /// removeLONFromSet is true; ClearLevelObjects passes false, so clearing the scene keeps the
    /// data. An unmapped object or a missing set skips straight to the return to pool.
    /// </summary>
    public void UnlinkLevelObjectToLON(SkiGame.LevelObject levelObject, bool removeLONFromSet = true)
    {
        SkiGame.LevelDataManager.LevelSet currentLevelSet = dataManager.GetCurrentLevelSet();

        if (currentLevelSet == null || !levelObjectMap.ContainsKey(levelObject) || levelObjectMap[levelObject] == null)
        {
            levelObjectMap.Remove(levelObject);
            levelObject.ReturnToPool();
            return;
        }

        SkiGame.LevelDataManager.LevelObjectNotation tempLON = levelObjectMap[levelObject];
        if (currentLevelSet.levelObjectNotations.Contains(tempLON) & removeLONFromSet)
        {
            currentLevelSet.levelObjectNotations.Remove(tempLON);
        }
        levelObjectMap.Remove(levelObject);
        levelObject.ReturnToPool();
    }

    /// <summary>
    /// Every mapped object is returned first. Then each notation gets an instance from the pool
    /// named by its objectKey, is placed from its stored position and is linked back without being
    /// added twice.
    /// </summary>
    public void LoadLevelObjects()
    {
        ClearLevelObjects();
        SkiGame.LevelDataManager.LevelSet currentLevelSet = dataManager.GetCurrentLevelSet();

        if(currentLevelSet == null)
        {
            return;
        }

        foreach(var lon in currentLevelSet.levelObjectNotations)
        {
            SkiGame.LevelObject levelObject = levelObjectManager.GetPoolEntryByName(lon.objectKey).pool.GetInstanceFromPool() as SkiGame.LevelObject;
            levelObject.transform.position = ConvertLONPositionToLevelObjectPosition(lon);
            LinkLevelObjectToLON(levelObject, lon);
        }

        uiManager.HideObjectProbabilityWindow();
    }

    public void ClearLevelObjects()
    {
        // ToArray copies the keys, because each unlink removes its entry from the map being
        // enumerated.
        foreach(var levelObject in levelObjectMap.Keys.ToArray())
        {
            UnlinkLevelObjectToLON(levelObject, false);
        }
    }

    bool IsPointerOverUIObject()
    {
        return IsPointerOverUIObject(out var _);
    }

    /// <summary>
    /// Casts from the current mouse position against the UI raycasters of the current EventSystem;
    /// any hit counts as over UI, and results holds the hits for the caller.
    /// </summary>
    bool IsPointerOverUIObject(out List<RaycastResult> results)
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    /// <summary>
    /// Draws the editable rectangle in red, extending editorBounds on each side of the plane centre
    /// along its right and up axes.
    /// </summary>
    void DrawDebugBounds()
    {
        Vector3 up = levelPlaneTransform.up * editorBounds.y;
        Vector3 right = levelPlaneTransform.right * editorBounds.x;
        Vector3 center = levelPlaneTransform.position;

        Vector3 corner0 = center + up - right;
        Vector3 corner1 = center + up + right;
        Vector3 corner2 = center - up - right;
        Vector3 corner3 = center - up + right;

        Debug.DrawLine(corner0, corner1, Color.red);
        Debug.DrawLine(corner2, corner3, Color.red);
        Debug.DrawLine(corner0, corner2, Color.red);
        Debug.DrawLine(corner1, corner3, Color.red);
    }
}
