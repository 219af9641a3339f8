/*
 * Drives a multi-wedge drawing editor. A press on a wedge collider starts one SnowflakeLine under
 * every wedge parent at the same local point. While the button is held, the pointer's displacement
 * since the press is copied to each line's proxy, so every copy grows alike. Freehand mode commits
 * vertices at a width-dependent spacing, and release trims and caps the lines. currentLineIndex
 * counts stroke rounds; Undo snapshots and destroys the newest line in each wedge into undoQueue
 * for Redo to rebuild. Saving writes all lines to JSON plus a PNG capture, and loading rebuilds
 * them.
 */
using UnityEngine;
using Advent.Core;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Vectrosity;
using UnityEngine.UI;
using System.IO;


public class SnowflakeLineDrawer : MonoBehaviour
{
    /// <summary>
    /// Width for the next stroke, copied from one of the presets below by the SetLineWidth methods.
    /// SnowflakeLine.Setup draws at three times this value, and saving records the drawn width, so
    /// reloaded lines keep their look.
    /// </summary>
    public float lineWidth = 4.5f;
    public float lineWidthThinner = 2.5f;
    public float lineWidthThin = 4.5f;
    public float lineWidthMedium = 9f;
    public float lineWidthThick = 14f;
    public float lineWidthThicker = 17f;

    /// <summary>
    /// World-space distance the pointer must travel between committed freehand vertices.
    /// GetMinimumVertexDistance picks one by matching lineWidth to the preset widths, and release
    /// also drops a last vertex closer than this to its neighbour.
    /// </summary>
    public float minimumVertexDistanceThinner = 1f;
    public float minimumVertexDistanceThin = 1f;
    public float minimumVertexDistanceMedium = 1f;
    public float minimumVertexDistanceThick = 1f;
    public float minimumVertexDistanceThicker = 1f;

    public string snowflakeDataFilenameToLoad;

    [SerializeField]
    private string objectToEditPlayerPrefKey = "SnowflakeToEdit";

    public Canvas canvas;
    public Canvas snowflakeCanvas;

    public GameObject snowflakeLinePrefab;

    /// <summary>
    /// These are parallel lists: the stroke for wedgeParents[i] is drawn on canvasWedgeParents[i],
    /// and a saved wedgeId indexes both. They need the same order, and at least as many canvas
    /// entries.
    /// </summary>
    public List<GameObject> wedgeParents;
    public List<GameObject> canvasWedgeParents;

    public List<GameObject> mouseLocationProxies = new List<GameObject>();

    public int maskSortingOffsetIncrement = 1000;

    public bool freehandModeOn;

    private bool isLineStarted;

    /// <summary>
    /// The lines of the stroke being drawn, one per wedge; AddLine replaces them and ClearDesign
    /// empties them.
    /// </summary>
    private List<SnowflakeLine> currentLines = new List<SnowflakeLine>();
    /// <summary>
    /// Stack of undone rounds: Undo pushes a snapshot, Redo pops the newest, and starting a new
    /// stroke clears it.
    /// </summary>
    private List<SnowflakeDataObject> undoQueue = new List<SnowflakeDataObject>();

    /// <summary>
    /// Keeps track of wedge "rounds"
    /// </summary>
    private int currentLineIndex;

    /// <summary>
    /// Keeps track of point within the current drawn line
    /// </summary>
    private int currentPoint;

    public GameObject mainMouseProxy;

    public ConfirmModal confirmModal;

    public AudioClip undoRedoSfx;
    public AudioClip resetSfx;
    public AudioClip transitionSfx;

    public Texture2D LineTexture;
    public Texture2D roundCapSpriteFront;
    public Texture2D roundCapSpriteBack;
    public float LineTextureScale;

    public Camera snowflakeRenderTextureCamera;
    /// <summary>
    /// Loaded lazily from the on-display snowflake's PNG in persistent data; any read failure leaves
    /// it null and the read is tried again on the next access.
    /// </summary>
    public static Texture2D grabTexture
    {
        get
        {
            if (_grabTexture == null)
            {
                try
                {
                    byte[] fileData = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, PlayerPrefs.GetString("SnowflakeOnDisplay", "SnowflakeMakerData2") + ".png"));
                    _grabTexture = new Texture2D(2, 2);
                    _grabTexture.LoadImage(fileData);
                }
                catch
                {
                    _grabTexture = null;
                }
            }
            return _grabTexture;
        }
        set
        {
            _grabTexture = value;
        }
        
    }

    /// <summary>
    /// Backing cache for grabTexture. grabTextureCR replaces it after each save, so the getter then
    /// returns the fresh capture without rereading the file.
    /// </summary>
    public static Texture2D _grabTexture;

    private void Start()
    {
        // Registers both end-cap styles by name before any line refers to them. RoundCap caps both
        // ends and is used for finished and loaded lines; RoundCapOneEnd caps only the front and
        // is used while a stroke is being drawn.
        VectorLine.SetEndCap("RoundCap", EndCap.Both, -.1f, LineTexture, roundCapSpriteFront, roundCapSpriteBack);
        VectorLine.SetEndCap("RoundCapOneEnd", EndCap.Front, -.1f, LineTexture, roundCapSpriteFront);
        isLineStarted = false;
        confirmModal.SetupModal(ClearDesign, DeclineConfirmModal);
        LoadSnowflakeFromGallery();
    }

    void LoadSnowflakeFromGallery()
    {
        if (PlayerPrefs.HasKey(objectToEditPlayerPrefKey))
        {
            snowflakeDataFilenameToLoad = PlayerPrefs.GetString(objectToEditPlayerPrefKey, "SnowflakeEmpty");
            LoadSnowflake();
        }
    }

    private Vector3 dragOffset;
    private Vector3 startingDragPos;
    private Vector3 freehandStartPos;
    private GameObject initialWedge;

    void Update()
    {
        Vector3 cameraPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        
        // raycast to all wedges to see if any of them are being moused over
        RaycastHit2D[] checkForRaycastHit = Physics2D.RaycastAll(new Vector2(cameraPosition.x, cameraPosition.y), Vector2.zero);
        // All input handling except release sits inside this block, so drag updates happen only on
        // frames where the pointer is over at least one 2D collider. Release is checked below the
        // block and always ends the stroke.
        if(checkForRaycastHit.Length > 0)
        {
            GameObject foundHit = null;
            for (int i = 0; i < checkForRaycastHit.Length; i++)
            {
                if (checkForRaycastHit[i].collider.tag == "SnowflakeWedge")
                {
                    foundHit = checkForRaycastHit[i].collider.gameObject;
                }
            }
            Vector3 localPosition = Vector3.zero;
            // A press starts a stroke only when it is not over UI and lands on a wedge. The press
            // point, in that wedge's local space, becomes the origin of every wedge's line.
            if (Input.GetMouseButtonDown(0) && !isLineStarted)
            {
                if (IsPointerOverUIObject()) /* ignore clicks happening on the UI stuff */
                {
                    return;
                }
                if(foundHit == null) /* ignore clicks happening outside of the wedge area */
                {
                    return; 
                }
                if (foundHit != null) /* normal start of drawing a line */
                {
                    localPosition = foundHit.transform.InverseTransformPoint(cameraPosition);
                    AddLine(localPosition.x, localPosition.y, 0, 1, -1);
                    initialWedge = foundHit;
                }
                mainMouseProxy.transform.localPosition = localPosition;
                startingDragPos = GetWorldCoordinate(Input.mousePosition);
                freehandStartPos = startingDragPos;
                isLineStarted = true;
            }

            if (Input.GetMouseButton(0) && isLineStarted)
            {
                Vector3 currentDragPosition = GetWorldCoordinate(Input.mousePosition);

                // Offset from the current pointer back to the press point, turned into the first
                // wedge's local axes so the same local displacement can be applied in every wedge.
                dragOffset = startingDragPos - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f));
                dragOffset = initialWedge.transform.InverseTransformVector(dragOffset);

                // localPosition is zero on every frame after the press, so newPos is the pointer's
                // displacement since the press. Example with an orthographic camera and an
                // unrotated, unit-scale wedge: press at world (2, 3), now at (2.5, 3), so
                // dragOffset's x and y are (-0.5, 0) and newPos is (0.5, 0, 0).
                Vector3 newPos = localPosition - dragOffset;
                newPos.z = 0;

                mainMouseProxy.transform.localPosition = newPos;

                // Copies that displacement to each line's proxy; each SnowflakeLine's own Update
                // then moves its last point to its proxy's world position.
                UpdateAllRelatedLines(currentLineIndex);

                // Spacing is measured in world units from where the last vertex was committed, and
                // a vertex is added to every line at once. Example: with a distance of 1, moving
                // 1.2 units commits a vertex and resets the reference, while moving 0.8 does not.
                if (freehandModeOn && Vector3.Distance(currentDragPosition, freehandStartPos) > GetMinimumVertexDistance())
                {
                    foreach (SnowflakeLine line in currentLines)
                    {
                        line.IncrementCurrentPoint();
                    }
                    freehandStartPos = currentDragPosition;
                }
            }
        }

        if (isLineStarted && Input.GetMouseButtonUp(0))
        {
            ForceEndLineDrawing();
        }
    }

    /// <summary>
    /// Straight mode passes 0, which makes EndLine skip trimming; freehand passes the current
    /// spacing, so a stub end point closer than that is removed. Clearing the lineStarted flags
    /// afterward stops each line's Update from following its proxy.
    /// </summary>
    private void ForceEndLineDrawing()
    {
        isLineStarted = false;
        foreach (SnowflakeLine line in currentLines)
        {
            line.EndLine(freehandModeOn ? GetMinimumVertexDistance() : 0);
        }
        ClearIsLineStartedFlagsOnCurrentLines();
    }

    private float GetMinimumVertexDistance()
    {
        // The widths are checked in this order, so if two presets share a value the earlier match
        // wins; with the defaults, Thin and the starting lineWidth are both 4.5. A width matching
        // none of these, including the Thinner preset, falls back to the Thinner distance.
        if (Mathf.Approximately(lineWidth, lineWidthThin))
        {
            return minimumVertexDistanceThin;
        }
        else if (Mathf.Approximately(lineWidth, lineWidthMedium))
        {
            return minimumVertexDistanceMedium;
        }
        else if (Mathf.Approximately(lineWidth, lineWidthThick))
        {
            return minimumVertexDistanceThick;
        }
        else if (Mathf.Approximately(lineWidth, lineWidthThicker))
        {
            return minimumVertexDistanceThicker;
        }

        return minimumVertexDistanceThinner;
    }

    private void ClearIsLineStartedFlagsOnCurrentLines()
    {
        foreach (SnowflakeLine line in currentLines)
        {
            line.lineStarted = false;
        }
    }

    [ContextMenu("Save Snowflake")]
    public void SaveSnowflake()
    {
        // Every child of every wedge is saved, except children without a SnowflakeLine, without a
        // VectorLine, or with no segments. wedgeId is the wedge's position in wedgeParents and
        // advances even for empty wedges, matching how LoadSnowflake indexes.
        SnowflakeDataObject data = new SnowflakeDataObject();
        int wedgeId = 0;
        List<SnowflakeLineObject> lineData = new List<SnowflakeLineObject>();
        foreach (GameObject wedge in wedgeParents)
        {
            int childCount = 0;
            foreach (Transform child in wedge.transform)
            {
                SnowflakeLine line = child.GetComponent<SnowflakeLine>();
                if (line == null)
                {
                    continue;
                }
                if (line.line == null)
                {
                    continue;
                }
                if (line.line.GetSegmentNumber() <= 0)
                {
                    continue;
                }
                SnowflakeLineObject newLine = new SnowflakeLineObject();
                newLine.wedgeId = wedgeId;
                newLine.lineWidth = line.line.GetWidth(0);
                List<SnowflakePoint> points = new List<SnowflakePoint>();
                foreach (Vector3 vec in line.line.points3)
                {
                    SnowflakePoint newPoint = new SnowflakePoint();
                    newPoint.x = vec.x;
                    newPoint.y = vec.y;
                    newPoint.z = vec.z;
                    points.Add(newPoint);
                }
                newLine.points = points.ToArray();
                lineData.Add(newLine);
                childCount++;
            }
            wedgeId++;
        }
        data.lines = lineData.ToArray();

        // save out to the json file
        string jsonDataRepresentationOfSnowflake = JsonUtility.ToJson(data);
        File.WriteAllText(Application.persistentDataPath + "/" + snowflakeDataFilenameToLoad + ".json", jsonDataRepresentationOfSnowflake);

        // save out the png preview
        grabTextureCR();
    }


    /// <summary>
    /// Captures the snowflake canvas into a 512 by 512 texture through the dedicated camera, stores
    /// it as grabTexture, and writes it as a PNG with the same base name as the JSON.
    /// </summary>
    void grabTextureCR()
    {
        // gen new camera tex
        int easel_width = Mathf.Max(512, 1);
        int easel_height = Mathf.Max(512, 1);
        RenderTexture rt = new RenderTexture(easel_width, easel_height, 24);

        // temporarily set up the canvas to work with a camera
        snowflakeRenderTextureCamera.clearFlags = CameraClearFlags.SolidColor;

        // ReadPixels reads from the active render texture, so rt is made active before rendering
        // and reading.
        RenderTexture.active = rt;
        snowflakeRenderTextureCamera.gameObject.SetActive(true);
        // The canvas must be in ScreenSpaceCamera mode with this camera as its world camera; an
        // overlay canvas would not appear in the camera's render.
        PrepSnowflakeCanvasForCapture();
        snowflakeRenderTextureCamera.targetTexture = rt;
        snowflakeRenderTextureCamera.Render();
        // copu intermediate camera tex to new output texture
        grabTexture = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        grabTexture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        grabTexture.Apply();
        snowflakeRenderTextureCamera.gameObject.SetActive(false);

        // reset things back
        ResetSnowflakeCanvasAfterCapture();

        File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, snowflakeDataFilenameToLoad + ".png"), grabTexture.EncodeToPNG());
    }

    public void PrepSnowflakeCanvasForCapture()
    {
        snowflakeCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        snowflakeCanvas.worldCamera = snowflakeRenderTextureCamera;
    }

    public void ResetSnowflakeCanvasAfterCapture()
    {
        snowflakeCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        snowflakeCanvas.gameObject.SetActive(false);
        snowflakeCanvas.gameObject.SetActive(true);
    }


    [ContextMenu("Load Snowflake")]
    void LoadSnowflake()
    {
        // Clearing first means a missing file leaves an empty design, and it also plays the reset
        // sound. Destroy is deferred to the end of the frame, so old and new line objects briefly
        // coexist.
        ClearDesign();

        Debug.Log("Loading " + snowflakeDataFilenameToLoad);

        string path = Application.persistentDataPath + "/" + snowflakeDataFilenameToLoad + ".json";

        if (!File.Exists(path))
        {
            return;
        }

        // load from the json file
        string jsonBytes = File.ReadAllText(path);

        if (jsonBytes == null)
        {
            return;
        }

        SnowflakeDataObject loadedData = JsonUtility.FromJson<SnowflakeDataObject>(jsonBytes);

        int counter = 1;
        // Each stored line is rebuilt complete, under the wedge its wedgeId names, and drawn on
        // the matching canvas wedge parent.
        for (var i = 0; i < loadedData.lines.Length; i++)
        {
            int wedgeId = loadedData.lines[i].wedgeId;
            GameObject wedgeParent = wedgeParents[wedgeId];
            GameObject newLine = Instantiate(snowflakeLinePrefab, wedgeParent.transform, false);
            newLine.name = "SnowflakeLine";
            SnowflakeLine line = newLine.GetComponent<SnowflakeLine>();
            line.CreateLineFromData(loadedData.lines[i], canvasWedgeParents[wedgeId].transform, LineTexture, LineTextureScale);

            counter++;
        }
        // Treats every twelve stored lines as one stroke round, using integer division on a
        // counter that ends at the line count plus one. Example: 24 lines give 25 / 12 = 2 rounds,
        // 11 lines give 1, and no lines give 0.
        currentLineIndex = counter / 12;
    }

    [ContextMenu("Clear Design")]
    public void ClearDesign()
    {
        // Destroys every object HelperChildren.GetChildren returns for each wedge parent, then
        // resets the stroke list, the redo stack, the drawing flag and the round counter.
        for (int i = 0; i < wedgeParents.Count; i++)
        {
            List<GameObject> linesToDelete = HelperChildren.GetChildren(wedgeParents[i]);
            foreach (GameObject line in linesToDelete)
            {
                Destroy(line);
            }
        }

        currentLines.Clear();
        undoQueue.Clear();

        isLineStarted = false;
        currentLineIndex = 0;
        PlayClearSfx();
    }

    public void DeclineConfirmModal()
    {
    }

    public void Undo()
    {
        // A zero round count means there are no strokes to remove, which also keeps GetChild from
        // being asked for a child of an empty wedge.
        if (currentLineIndex == 0)
        {
            return;
        }

        SnowflakeDataObject data = new SnowflakeDataObject();
        int wedgeId = 0;
        List<SnowflakeLineObject> lineData = new List<SnowflakeLineObject>();
        // Snapshots the last child of each wedge, which is the newest round's line there, before
        // DestroyLastCreatedLine removes those same children, so Redo can rebuild them.
        foreach (GameObject wedge in wedgeParents)
        {
            GameObject lastObjInWedge = wedge.transform.GetChild(wedge.transform.childCount - 1).gameObject;
            SnowflakeLine line = lastObjInWedge.GetComponent<SnowflakeLine>();
            if (line == null)
            {
                continue;
            }
            if (line.line == null)
            {
                continue;
            }
            if (line.line.GetSegmentNumber() <= 0)
            {
                continue;
            }
            SnowflakeLineObject newLine = new SnowflakeLineObject();
            newLine.wedgeId = wedgeId;
            newLine.lineWidth = line.line.GetWidth(0);
            List<SnowflakePoint> points = new List<SnowflakePoint>();
            foreach (Vector3 vec in line.line.points3)
            {
                SnowflakePoint newPoint = new SnowflakePoint();
                newPoint.x = vec.x;
                newPoint.y = vec.y;
                newPoint.z = vec.z;
                points.Add(newPoint);
            }
            newLine.points = points.ToArray();
            lineData.Add(newLine);
            wedgeId++;
        }
        data.lines = lineData.ToArray();

        undoQueue.Add(data);

        DestroyLastCreatedLine();
        PlayUndoSfx();
    }

    private void DestroyLastCreatedLine()
    {
        if (currentLineIndex == 0)
        {
            return;
        }

        foreach (GameObject wedge in wedgeParents)
        {
            Destroy(wedge.transform.GetChild(wedge.transform.childCount - 1).gameObject);
        }

        currentLineIndex--;
    }

    public void Redo()
    {
        if (undoQueue.Count == 0)
        {
            return;
        }
        SnowflakeDataObject data = undoQueue[undoQueue.Count - 1];
        for (var i = 0; i < data.lines.Length; i++)
        {
            int wedgeId = data.lines[i].wedgeId;
            GameObject wedgeParent = wedgeParents[wedgeId];
            GameObject newLine = Instantiate(snowflakeLinePrefab, wedgeParent.transform, false);
            newLine.name = "SnowflakeLine_" + currentLineIndex;
            SnowflakeLine cLine = newLine.GetComponent<SnowflakeLine>();
            cLine.CreateLineFromData(data.lines[i], canvasWedgeParents[wedgeId].transform, LineTexture, LineTextureScale);
        }
        currentLineIndex++;
        undoQueue.RemoveAt(undoQueue.Count - 1);

        PlayRedoSfx();
    }

    /// <summary>
    /// Starts a stroke: clears the redo stack, then places a new line root at the same local point
    /// in each wedge parent. Each root's line is set up from the root's world position and drawn on
    /// the matching canvas wedge parent.
    /// </summary>
    public void AddLine(float xPos, float yPos, float rotation, float scale = 1, int sortingNumber = -1, bool flipX = false, bool flipY = false)
    {
        undoQueue.Clear();
        currentLines.Clear();
        PlayDrawLineSfx();
        int tSortLayer = 0;
        int countingIndex = 0;
        foreach (GameObject wedge in wedgeParents)
        {
            GameObject lineRoot = Instantiate(snowflakeLinePrefab, wedge.transform, false);
            lineRoot.name = "SnowflakeLine_" + currentLineIndex;
            lineRoot.transform.localPosition = new Vector3(xPos, yPos, 0);
            lineRoot.transform.Rotate(0, 0, rotation);
            lineRoot.transform.localScale = new Vector3(scale, scale, 1);

            tSortLayer = tSortLayer + maskSortingOffsetIncrement;
            SnowflakeLine lineDrawer = lineRoot.GetComponent<SnowflakeLine>();
            currentLines.Add(lineDrawer);
            lineDrawer.Setup(canvas.gameObject, lineRoot.transform.position, lineWidth, canvasWedgeParents[countingIndex].transform, LineTexture, LineTextureScale);
            countingIndex++;
        }
        currentLineIndex++;
    }

    public void UpdateAllRelatedLines(int lineIndex)
    {
        // Rebuilds the proxy list from the current stroke's lines, then copies mainMouseProxy's
        // local position, rotation and scale onto each line's proxy.
        mouseLocationProxies.Clear();
        foreach (SnowflakeLine line in currentLines)
        {
            mouseLocationProxies.Add(line.gameObject);
        }

        moveAllShapes(mainMouseProxy);
    }

    private void moveAllShapes(GameObject selectedObject)
    {
        foreach (GameObject lineRoot in mouseLocationProxies)
        {
            SnowflakeLine lineDrawer = lineRoot.GetComponent<SnowflakeLine>();
            GameObject proxyObject = lineDrawer.mouseLocationProxy;
            //positions
            proxyObject.transform.localPosition = new Vector3(selectedObject.transform.localPosition.x, selectedObject.transform.localPosition.y, selectedObject.transform.localPosition.z);
            proxyObject.transform.localRotation = new Quaternion(selectedObject.transform.localRotation.x, selectedObject.transform.localRotation.y, selectedObject.transform.localRotation.z, selectedObject.transform.localRotation.w);
            proxyObject.transform.localScale = new Vector3(selectedObject.transform.localScale.x, selectedObject.transform.localScale.y, selectedObject.transform.localScale.z);
        }
    }

    private Vector3 GetWorldCoordinate(Vector3 mousePosition)
    {
        var vec = new Vector3(mousePosition.x, mousePosition.y, 1);
        return Camera.main.ScreenToWorldPoint(vec);
    }

    /// <summary>
    /// Straight-line presets switch freehand off; the SetLineFreehand variants below pick the same
    /// widths with freehand on. The width also selects the freehand vertex spacing.
    /// </summary>
    public void SetLineWidthThinner()
    {
        freehandModeOn = false;
        lineWidth = lineWidthThinner;
    }

    public void SetLineWidthThin()
    {
        freehandModeOn = false;
        lineWidth = lineWidthThin;
    }

    public void SetLineWidthMedium()
    {
        freehandModeOn = false;
        lineWidth = lineWidthMedium;
    }

    public void SetLineWidthThick()
    {
        freehandModeOn = false;
        lineWidth = lineWidthThick;
    }

    public void SetLineWidthThicker()
    {
        freehandModeOn = false;
        lineWidth = lineWidthThicker;
    }

    public void SetLineFreehandWidthThinner()
    {
        freehandModeOn = true;
        lineWidth = lineWidthThinner;
    }

    public void SetLineFreehandWidthThin()
    {
        freehandModeOn = true;
        lineWidth = lineWidthThin;
    }

    public void SetLineFreehandWidthMedium()
    {
        freehandModeOn = true;
        lineWidth = lineWidthMedium;
    }

    public void SetLineFreehandWidthThick()
    {
        freehandModeOn = true;
        lineWidth = lineWidthThick;
    }

    public void SetLineFreehandWidthThicker()
    {
        freehandModeOn = true;
        lineWidth = lineWidthThicker;
    }

    public void PlayRedoSfx()
    {
        var newSfxPlayer = SFXPlayer.instance;
        newSfxPlayer.PlayOneShot(undoRedoSfx);
    }

    public void PlayUndoSfx()
    {
        var newSfxPlayer = SFXPlayer.instance;
        newSfxPlayer.PlayOneShot(undoRedoSfx);
    }

    public void PlayClearSfx()
    {
        var newSfxPlayer = SFXPlayer.instance;
        newSfxPlayer.PlayOneShot(resetSfx);
    }

    public void PlayDrawLineSfx()
    {
        var newSfxPlayer = SFXPlayer.instance;
        newSfxPlayer.PlayOneShot(undoRedoSfx);
    }

    /// <summary>
    /// Any hit from any EventSystem raycaster at the pointer counts as UI, so a press over any
    /// raycast-target graphic never starts a stroke.
    /// </summary>
    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
