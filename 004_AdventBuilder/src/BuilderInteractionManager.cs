/*
 * Turns mouse and touch input into edits of a 2D design made of placed sprites, and wires the
 * tray, toolbar and save/load/clear buttons to BuilderManager and BuilderTrayHandler. Each frame
 * Update raycasts at the pointer and chooses one placeable among the hits by sorting order and by
 * an alpha test on its sprite texture. On release it ends a drag, selects the item for editing, or
 * drops the tray item chosen in currentSelectedPlaceable onto an interactable area. The toolbar
 * methods act on EditedObject and set the static isDirty flag, which SaveButton clears.
 */
using Advent.Core;
using SFB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;

namespace Advent.Builder
{
    public class BuilderInteractionManager : MonoBehaviour
    {
        /// <summary>
        /// World-scale step that ScaleModify adds to or subtracts from x and y, kept within
        /// scaleMin and scaleMax.
        /// </summary>
        public float scaleModifier = 0.05f;
        /// <summary>
        /// Degrees about z applied by each RotationModify call.
        /// </summary>
        public float rotationModifier = 20f;
        /// <summary>
        /// Initial scale passed to builderManager by AddPlaceable.
        /// </summary>
        public float scaleDefault = 0.85f;
        public float scaleMax = 1f;
        public float scaleMin = 0.5f;
        /// <summary>
        /// Prefab name of the tray item chosen for placing, or null when none is chosen; Update
        /// uses null to decide between selecting an item and dropping a new one.
        /// </summary>
        protected string currentSelectedPlaceable;
        public string CurrentSelectedPlaceable { get { return currentSelectedPlaceable; } }
        public BuilderManager builderManager;
        public BuilderTrayHandler trayHandler;
        public GameObject EditModePanel;

        /// <summary>
        /// Object in edit mode; while it is edited its first child is switched on as a marker and
        /// EditModePanel is shown.
        /// </summary>
        [HideInInspector]
        public GameObject EditedObject;
        /// <summary>
        /// When true, selecting a placeable also asks builderManager to move it to the top layer.
        /// </summary>
        public bool AutoMovePlaceableToFrontOnClick;
        /// <summary>
        /// Set on a press over a placeable; draggingThresholdReached becomes true only once the
        /// pointer has moved beyond draggingThreshold, so a press and release without movement
        /// still counts as a click.
        /// </summary>
        private bool isMouseDragging = false;
        private bool draggingThresholdReached = false;
        private bool clearingObjects = false; //prevents dropping objects during clearing
        /// <summary>
        /// World-space vector from the pointer to the object's position, captured on press, so the
        /// object keeps the point it was grabbed by instead of snapping its centre to the pointer.
        /// </summary>
        private Vector3 dragOffset;
        /// <summary>
        /// World units of pointer travel before a press on a placeable turns into a drag.
        /// </summary>
        private float draggingThreshold = 0.01f;
        private Vector3 startingDragPos = Vector3.zero;
        private GameObject DraggedObject;
        /// <summary>
        /// Event name that Start subscribes to DeselectPlaceable.
        /// </summary>
        public static string DESELECT_PLACEABLE_EVENT = "DeselectOrnament";
        public ConfirmModal confirmModal;
        /// <summary>
        /// Camera position stored on press; if the camera has moved more than 0.3 units by release,
        /// the release is treated as a pan and only closes edit mode.
        /// </summary>
        public Vector3 BuilderCamPositionOrig;
        public ScrollingSceneCamera BuilderCam;

        /// <summary>
        /// Set while two or more touches are down and kept until every finger is lifted, so lifting
        /// one finger of a pinch is not taken as a tap.
        /// </summary>
        private bool MobileInputZoomLock = false;

        /// <summary>
        /// One placeable hit, with its renderer's sorting order and its index into the raycast
        /// array so the chosen hit can be fetched later.
        /// </summary>
        private struct RaycastHitPlaceableItem
        {
            public RaycastHit2D hit;
            public int placeableSortingNumber;
            public int placeableIndex;
            public SpriteRenderer spriteRenderer;
        }

        /// <summary>
        /// Trays are filled only once builderManager reports its setup complete.
        /// </summary>
        protected virtual void Awake()
        {
            builderManager.OnBuilderSetupComplete.AddListener(() => {
                trayHandler.FillTrays();
            });
        }

        /// <summary>
        /// Runs OnInitializationEvent, hides the edit panel, resets the shared isDirty flag and
        /// subscribes to the deselect event.
        /// </summary>
        protected virtual void Start()
        {
            UnityEvent onInition = OnInitializationEvent;
            if (onInition != null)
                onInition.Invoke();


            if (EditModePanel)
                EditModePanel.SetActive(false);

            isDirty = false;
            EventManager.instance.AddEventListener(DESELECT_PLACEABLE_EVENT, DeselectPlaceable);
        }

        /// <summary>
        /// Set by EnableClickSafety; while true Update ignores presses and releases.
        /// </summary>
        private bool clickSafety = false;
        public UnityEvent OnInitializationEvent;

        public virtual void Update()
        {
            //mobile specific guard: with two or more fingers on the screen, the input is disabled
            if (Input.touchCount == 0)
            {
                // All fingers lifted, so the pinch lock ends.
                MobileInputZoomLock = false;
            }

            // Any multi-touch cancels a pending drag without removing the object and unlocks the
            // camera so it can pan or zoom.
            if (Input.touchCount >= 2 || MobileInputZoomLock == true) //doesnt matter if we are panning or zooming
            {
                MobileInputZoomLock = true;
                isMouseDragging = false;
                draggingThresholdReached = false;
                DraggedObject = null;
                BuilderCam.LockCamera = false;

                return;
            }
            // Presses and releases share the raycast and hit selection below; only the branches
            // further down differ.
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonDown(0))
            {
                //disable clearingObjects flag
                if (Input.GetMouseButtonDown(0))
                    clearingObjects = false;

                // This return leaves Update entirely, so the clickSafety reset at the end does not
                // run on this frame either.
                if (IsPointerOverUIObject()) return;

                if (clickSafety) return;

                //get element at mouse position
                Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A raycast with zero direction returns every 2D collider that overlaps the
                // pointer point.
                RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(mousePos.x, mousePos.y), Vector2.zero);

                if (hits.Length > 0) // if hits are not emtpy
                {
                    bool hitContainsPlaceable = false;
                    int raycastIndexToUse = -1;
                    // Starts at the lowest sorting order found, and is raised only by a hit that
                    // passes the alpha test.
                    int placeableSortOrderOfCurrentElement = 0; //looking for a higher sortNumber

                    List<RaycastHitPlaceableItem> raycastHitsThatContainPlaceables = new List<RaycastHitPlaceableItem> ();

                    bool HitInteractableArea = false;
                    // Stays true when the pointer is only inside placeables' boxes over
                    // transparent pixels.
                    bool placeableHitBoundsOnlyNoAlphaSuccess = true; //if this is true, nothing that we hit fits true for having graphic bounds that we hit
                    for (int i = 0; i < hits.Length; i++)
                    {
                        //check if hit is placeable
                        if (hits[i].collider.CompareTag("BuilderPlaceable"))
                        {
                            hitContainsPlaceable = true;
                            var selectedRenderer = hits[i].transform.gameObject.GetComponent<SpriteRenderer>();
                            int placeableSortOrder = selectedRenderer.sortingOrder;

                            raycastHitsThatContainPlaceables.Add( new RaycastHitPlaceableItem () { hit = hits[i], placeableSortingNumber = placeableSortOrder, placeableIndex = i, spriteRenderer = selectedRenderer });
                        }

                        // Only hits on this tag allow a drop or keep a dragged object after
                        // release.
                        if (hits[i].collider.CompareTag("BuilderInteractableArea"))
                            HitInteractableArea = true;
                    }

                    //Handle ordering of hits
                    if(hitContainsPlaceable)
                    {
                        //sort list based on sorting number
                        raycastHitsThatContainPlaceables.Sort((x, y) => { return x.placeableSortingNumber - y.placeableSortingNumber; });

                        //reset to the first index -> lower sorting numbers show up first.
                        raycastIndexToUse = raycastHitsThatContainPlaceables[0].placeableIndex;
                        // The lowest sorting order is the default choice; the loop below then
                        // takes the highest-order placeable whose pixel is visible. Example:
                        // orders 2, 5 and 9 are hit, 9 is transparent there and 5 is opaque; i=2
                        // fails, i=1 passes with 5 > 2, so 5 is chosen. If none pass, 2 stays
                        // chosen.
                        placeableSortOrderOfCurrentElement = raycastHitsThatContainPlaceables[0].placeableSortingNumber;

                        //loop over raycastHitsThatContainPlaceables again to check the alpha values
                        for (int i = raycastHitsThatContainPlaceables.Count-1; i >= 0;i--)
                        {
                            var item = raycastHitsThatContainPlaceables[i];
                            if (PlaceableSpriteAlphaTestSuccessful(item.hit, item.spriteRenderer))
                            {
                                // Any visible pixel clears this flag, even when its order is not
                                // above the default and no switch happens.
                                placeableHitBoundsOnlyNoAlphaSuccess = false;
                                if (item.placeableSortingNumber > placeableSortOrderOfCurrentElement)
                                {
                                    raycastIndexToUse = item.placeableIndex;
                                    placeableSortOrderOfCurrentElement = item.placeableSortingNumber;
                                    // Scanning from the highest order down, the first visible hit
                                    // wins.
                                    break;
                                }
                                
                            }
                            
                        }
                    }

                    //MOUSE UP ------------------------- move object position or click item
                    if (Input.GetMouseButtonUp(0))
                    {
                        //if we were dragging, do not do anything other than stop dragging
                        if (isMouseDragging && draggingThresholdReached)
                        {
                            //disable dragging flag
                            isMouseDragging = false;
                            // A finished drag does nothing else: released outside an interactable
                            // area the object is removed from the design, otherwise it stays where
                            // it was dragged.
                            draggingThresholdReached = false;

                            //if we DID NOT hit a target with an "InteractableArea" tag, delete from managers list
                            if (!HitInteractableArea)
                                builderManager.RemovePlaceable(DraggedObject);
                        }
                        //if the camera was moved since mouse down, only disable edit mode
                        else if (Vector3.Distance(BuilderCamPositionOrig, BuilderCam.transform.position) > 0.3f)
                        {
                            // The release ended a camera pan, so it neither selects nor drops.
                            DisableEditModeIfActive();
                        }

                        //NORMAL CLICK
                        //if we clicked on a placeable, select it and show the edit menu
                        else if (hitContainsPlaceable && (!placeableHitBoundsOnlyNoAlphaSuccess || currentSelectedPlaceable == null))
                        {
                            // Selection needs a visible pixel, or no tray item chosen; with a tray
                            // item chosen and only transparent pixels hit, control falls through
                            // to the drop branch below. The previous edited object's marker is
                            // switched off first.
                            if (EditedObject != null)
                                HelperChildren.GetChildren(EditedObject)[0].SetActive(false);
                            if (EditModePanel)
                                EditModePanel.SetActive(true);

                            //show panel
                            EditedObject = hits[raycastIndexToUse].collider.gameObject;
                            // raycastIndexToUse is valid here because hitContainsPlaceable is
                            // true.
                            HelperChildren.GetChildren(EditedObject)[0].SetActive(true);

                            EventManager.instance.DispatchEvent(BuilderSFX.SELECT_PLACED_OBJECT, null);

                            //move placeable to top layer, if theyre using that mode
                            if (AutoMovePlaceableToFrontOnClick == true)
                                builderManager.BringPlaceableToTopLayer(EditedObject);
                        }
                        //if we had an edit menu showing, disable the menu. else, we will place a placeable
                        else if (HitInteractableArea && currentSelectedPlaceable != null)
                        {
                            // If an item was being edited, this click only closes edit mode;
                            // otherwise the chosen item is dropped at the pointer in
                            // builderManager's local space, unless a clear happened since the last
                            // press.
                            if (!DisableEditModeIfActive())
                            {
                                if (!clearingObjects)
                                {
                                    var placeableLocation = builderManager.transform.InverseTransformPoint(mousePos);
                                    DropPlaceable(placeableLocation.x, placeableLocation.y);
                                }
                            }
                        }
                        else
                        {
                            // Other releases, such as an interactable area with no tray item
                            // chosen, just close edit mode.
                            Debug.Log("Disable edit 2");
                            DisableEditModeIfActive();
                        }
                        // Drag state and the camera lock are reset after every release that
                        // reaches here.
                        isMouseDragging = false;
                        draggingThresholdReached = false;
                        DraggedObject = null;

                        HitInteractableArea = false;
                        BuilderCam.LockCamera = false;
                    }
                    //MouseDown is only 1 frame long
                    else if (Input.GetMouseButtonDown(0) && isMouseDragging == false)
                    {
                        // Stored for the pan test on release.
                        BuilderCamPositionOrig = BuilderCam.transform.position;

                        //begin dragging object if object hit on down
                        if (hitContainsPlaceable)
                        {   
                            // Dragging is only armed here; the object does not move until the
                            // threshold in the drag branch is passed.
                            isMouseDragging = true;

                            DraggedObject = hits[raycastIndexToUse].collider.gameObject;
                            startingDragPos = DraggedObject.transform.position;

                            //calc draggin offset from object center to mouse point
                            dragOffset = DraggedObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));                     
                        }
                    }
                }
                else
                {
                    // No collider under the pointer: a press or release only closes edit mode.
                    DisableEditModeIfActive();
                }
            }
            //dragging stuff
            else if (isMouseDragging)
            {
                //just in case the mouse up didnt register
                if (!Input.GetMouseButton(0))
                {
                    // Reached when the button is up without a handled release, for example a
                    // release skipped above because the pointer was over UI; the dragged object is
                    // then removed.
                    isMouseDragging = false;
                    draggingThresholdReached = false;

                    if(DraggedObject != null)
                        builderManager.RemovePlaceable(DraggedObject); //remove placeable since we didnt catch it!
                }

                Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
                // Adding dragOffset makes curPosition equal the object's position at press time,
                // so the distance below measures pointer travel.
                Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + dragOffset;

                if (Vector3.Distance(curPosition, startingDragPos) > draggingThreshold)
                {
                    // On crossing the threshold edit mode is closed and the camera locked so the
                    // drag does not also pan.
                    DisableEditModeIfActive();
                    BuilderCam.LockCamera = true;

                    draggingThresholdReached = true;
                    DraggedObject.transform.position = curPosition;

                    //update alpha color
                    Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    // This raycast only decides the preview tint of the dragged object.
                    RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(mousePos.x, mousePos.y), Vector2.zero);

                    if (hits.Length > 0) // if hits are not emtpy
                    {
                        bool HitInteractableArea = false;
                        for (int i = 0; i < hits.Length; i++)
                        {

                            // Full alpha over an interactable area and half alpha elsewhere shows
                            // whether releasing here keeps or removes the object.
                            if (hits[i].collider.tag == "BuilderInteractableArea")
                                HitInteractableArea = true;

                        }

                        //update dem colors
                        if (HitInteractableArea)
                            DraggedObject.GetComponent<SpriteRenderer>().color = HelperAlpha.SetAlphaValue(DraggedObject.GetComponent<SpriteRenderer>().color, 1);
                        else
                            DraggedObject.GetComponent<SpriteRenderer>().color = HelperAlpha.SetAlphaValue(DraggedObject.GetComponent<SpriteRenderer>().color, 0.5f);

                    }
                }

            }
            else
            {
                // With no press, release or drag in progress the camera is free.
                BuilderCam.LockCamera = false;
            }

            // Cleared on a later frame with the button up, because the frame of the ignored
            // release returns early.
            if (clickSafety && !Input.GetMouseButton(0))
            {
                clickSafety = false;
            }

        }


        //checks if the current raycast alpha threshold is met
        private Dictionary<Texture2D, Texture2D> readableTextureCache = new Dictionary<Texture2D, Texture2D>();
        /// <summary>
        /// Maps the hit point into the BoxCollider2D box, treated as centred on the transform's
        /// local origin, then into the sprite's rectangle on its texture, and samples alpha there.
        /// The collider must be a BoxCollider2D or the cast throws.
        /// </summary>
        private bool PlaceableSpriteAlphaTestSuccessful(RaycastHit2D hit, SpriteRenderer spriteRenderer, float threshold = 0.01f)
        {
            // Convert hit point to local coordinates
            Vector2 localHitPoint = hit.transform.InverseTransformPoint(hit.point);

            // Calculate UV coordinates
            Vector2 spriteSize = ((BoxCollider2D)hit.collider).size;
            // InverseLerp clamps to 0..1. Example: box 2 by 2 and local hit (0.5, -0.5) give uv
            // (0.75, 0.25); a textureRect at x 64, width 128 on a 256-wide texture then gives u =
            // (64 + 96) / 256 = 0.625.
            Vector2 uv = new Vector2(Mathf.InverseLerp(-spriteSize.x / 2, spriteSize.x / 2, localHitPoint.x),
                                     Mathf.InverseLerp(-spriteSize.y / 2, spriteSize.y / 2, localHitPoint.y));
            // Mirroring uv keeps the sampled pixel under the pointer when FlipModify has flipped
            // the sprite.
            if (spriteRenderer.flipX) uv.x = 1f - uv.x;
            if (spriteRenderer.flipY) uv.y = 1f - uv.y;

            // Map UV to texture coordinates
            Sprite sprite = spriteRenderer.sprite;
            // GetPixelBilinear needs a readable texture, so a CPU copy may be used instead of the
            // sprite's own texture.
            Texture2D spriteTex = GetReadableTexture2D(sprite.texture);
            Rect spriteRect = sprite.textureRect;
            Vector2 texCoord = new Vector2((spriteRect.x + (spriteRect.width * uv.x)) / spriteTex.width,
                                           (spriteRect.y + (spriteRect.height * uv.y)) / spriteTex.height);

            // Sample the alpha with bilinear filtering
            Color pixel = spriteTex.GetPixelBilinear(texCoord.x, texCoord.y);


            // With the default threshold 0.01 almost any non-transparent pixel passes.
            return pixel.a >= threshold;
        }


        /// <summary>
        /// Returns the texture itself when readable, otherwise a copy made once per source texture
        /// and reused; this class never removes cache entries.
        /// </summary>
        private Texture2D GetReadableTexture2D(Texture2D spriteTex)
        {
            if (spriteTex.isReadable)
            {
                return spriteTex; // Already readable, no need to duplicate
            }

            // Check if we already have a cached readable copy
            if (readableTextureCache.TryGetValue(spriteTex, out Texture2D cachedCopy))
            {
                return cachedCopy;
            }

            // If not cached, create a readable copy
            Texture2D readableTex = DuplicateTexture(spriteTex);

            // Cache the readable texture copy to avoid re-duplicating (fast lookups for performance)
            readableTextureCache[spriteTex] = readableTex;

            return readableTex;
        }

        /// <summary>
        /// Copies a texture through a temporary render texture so its pixels can be read on the
        /// CPU.
        /// </summary>
        private Texture2D DuplicateTexture(Texture2D source)
        {
            RenderTexture renderTex = RenderTexture.GetTemporary(
                        source.width,
                        source.height,
                        0,
                        RenderTextureFormat.Default,
                        RenderTextureReadWrite.Linear
                        );

            Graphics.Blit(source, renderTex);
            RenderTexture previous = RenderTexture.active;
            // ReadPixels reads from the active render texture, so the copy is made active first
            // and the previous one restored afterwards.
            RenderTexture.active = renderTex;

            Texture2D readableTexture = new Texture2D(source.width, source.height);
            readableTexture.ReadPixels(new UnityEngine.Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
            // Apply uploads the read pixels; the copy's size matches the source, so texCoord
            // normalisation stays correct.
            readableTexture.Apply();

            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(renderTex);
            return readableTexture;
        }



        //adds a placeable
        public virtual void AddPlaceable(float x, float y)
        {
            // Places the chosen item with rotation 0 and scaleDefault, then marks the design
            // changed.
            builderManager.AddPlaceable(currentSelectedPlaceable, x, y, 0, scaleDefault);
            EventManager.instance.DispatchEvent(BuilderSFX.PLACEOBJECT, currentSelectedPlaceable);

            ChangeMade();
        }

        public virtual void DropPlaceable(float x, float y)
        {
            // The path Update uses for a click that drops the chosen tray item.
            builderManager.DropPlaceable(currentSelectedPlaceable, x, y);
            EventManager.instance.DispatchEvent(BuilderSFX.PLACEOBJECT, currentSelectedPlaceable);

            ChangeMade();
        }

        //returns true of mouse is over UI
        private bool IsPointerOverUIObject()
        {
            // Any result from any UI raycaster counts as over UI.
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            //Create a list of Raycast Results
            List<RaycastResult> results = new List<RaycastResult>();

            //Raycast using the mouse position
            EventSystem.current.RaycastAll(pointerEventData, results);

            return results.Count > 0;
        }

        //disables edit mode
        private bool DisableEditModeIfActive()
        {
            // Returns true only when something was being edited; Update relies on this so a click
            // first closes edit mode instead of dropping an item.
            if (EditedObject != null)
            {
                HelperChildren.GetChildren(EditedObject)[0].SetActive(false);
                EditedObject = null;
                if (EditModePanel)
                    EditModePanel.SetActive(false);


                return true;
            }
            return false;
        }

        //prevents clicking directly after something else was hit
        public virtual void EnableClickSafety()
        {
            clickSafety = true;
        }

        //toggle touch in tray
        public virtual void ToggleTouched(string category, string item, GameObject tb)
        {
            // ToggleOn returns the new state, which drives the tray button's visuals.
            bool isOn = builderManager.ToggleOn(category, item);

            trayHandler.UpdateToggleTrayButton(isOn, category, tb);
            EventManager.instance.DispatchEvent(BuilderSFX.SECOND_COLUMN_SELECT, category);
        }

        public virtual void SelectTouched(string category, string item, GameObject tb)
        {
            // Same as ToggleTouched but without the sound event.
            bool isOn = builderManager.SelectOn(category, item);

            trayHandler.UpdateToggleTrayButton(isOn, category, tb);
        }

        /// <summary>
        /// Static, so shared by every instance; Start resets it, ChangeMade sets it.
        /// </summary>
        public static bool isDirty; //flag for all builders will be off at the start so we dont want false positives to emerge

        public virtual void SaveButton()
        {
            isDirty = false; //we are not in a dirty state any more
            builderManager.SaveToFile();
        }
        public virtual void LoadButton()
        {
            DisableEditModeIfActive(); // the edited item is replaced by the loaded one
            // Unlike ClearButton this clears with savefile false before BuildFromFile rebuilds the
            // design.
            builderManager.ClearDesign(savefile: false);
            builderManager.BuildFromFile();
        }
        public virtual void ClearButton()
        {
            // Stays true until the next mouse press, blocking drops on releases before then.
            clearingObjects = true;
            DisableEditModeIfActive();
            trayHandler.UnselectAllToggleButtons();
            builderManager.ClearDesign(savefile: true);
        }

        //modal setups
        public virtual void OnClickConfirmClear()
        {
            // Both confirm and cancel enable click safety so the click that closes the modal is
            // not taken as a scene click.
            confirmModal.SetupModal(() => {
                ClearButton();
                EnableClickSafety();
            }, () => {
                EnableClickSafety();
            });
            confirmModal.showModal();
        }

        public virtual void OnClickConfirmExit()
        {
            // Leaves without saving or checking isDirty.
            SceneNavigator.GoToHomebase(SceneTransitionType.None);
        }
        public virtual void PlaceableIconClicked(string prefabName, GameObject tb)
        {
            EventManager.instance.DispatchEvent(BuilderSFX.SECOND_COLUMN_SELECT, prefabName);

            // From now on a click on an interactable area with nothing being edited drops this
            // prefab.
            currentSelectedPlaceable = prefabName;
            trayHandler.SelectPlaceableTrayButton(tb);
        }
        public virtual void OrnamentIconsOff()
        {
            // With no item chosen, clicks over placeables select them instead of dropping.
            currentSelectedPlaceable = null;
            trayHandler.UnselectPlaceableTrayButton();
        }
        public virtual void ChangeTray(string tray)
        {
            // Switching trays always clears the chosen item.
            OrnamentIconsOff();
            trayHandler.ChangeTrays(tray);
        }

        public virtual void SelectTrayButton_VisualOnly(string trayName)
        {
            // Highlights the category button of the first tray with this name that has one;
            // selection state is not changed.
            for (int i = 0; i < trayHandler.menuTrays.Length; i++)
            {
                if (trayHandler.menuTrays[i].name == trayName && trayHandler.menuTrays[i].categoryInfo.categoryButtonInstance)
                {
                    trayHandler.menuTrays[i].categoryInfo.categoryButtonInstance.Select();
                    return;

                }
            }
        }

        /// <summary>
        /// Highlights the first item of each tray with this name, without setting
        /// currentSelectedPlaceable.
        /// </summary>
        public virtual void SelectFirstItemInTray_VisualOnly(string trayName)
        {
            for (int i = 0; i < trayHandler.menuTrays.Length; i++)
            {
                if (trayHandler.menuTrays[i].name == trayName)
                {
                    ItemScrollMenu menu = trayHandler.menuTrays[i].menuObject.GetComponent<ItemScrollMenu>();
                    if (menu != null)
                    {
                        Transform firstChild = menu.ScrollingContent.content.GetChild(0);
                        trayHandler.SelectPlaceableTrayButton(firstChild.gameObject);
                    }
                }
            }
        }

        public virtual void CloseAllItemScrollMenus()
        {
            // Closes every tray's scroll menu that has an ItemScrollMenu, then clears the chosen
            // item.
            for (int i = 0; i < trayHandler.menuTrays.Length; i++)
            {
                ItemScrollMenu scrollmenu = trayHandler.menuTrays[i].menuObject.GetComponent<ItemScrollMenu>();
                if (scrollmenu != null)
                    scrollmenu.OnCloseButton();
            }
            OrnamentIconsOff();
        }

        public virtual void ScaleModify(bool IncreaseScale)
        {
            var offset = new Vector3(scaleModifier, scaleModifier, 1);
            // Only x is checked against the limits. Example: from 0.85 with step 0.05, increases
            // reach 0.90, 0.95 and about 1.00, after which the next step is skipped; the design is
            // marked changed even when nothing moved. Expects an object to be in edit mode.
            var checkVar = EditedObject.transform.localScale.x + (IncreaseScale ? scaleModifier : -scaleModifier);
            if (IncreaseScale)
            {
                if (checkVar <= scaleMax) EditedObject.transform.localScale += offset;
            }
            else
            {
                if (checkVar >= scaleMin) EditedObject.transform.localScale -= offset;
            }

            ChangeMade();
        }
        public virtual void RotationModify(bool IncreaseAngle)
        {
            // IncreaseAngle rotates by negative rotationModifier about z, clockwise for a camera
            // looking along +z.
            if (IncreaseAngle)
                EditedObject.transform.Rotate(0f, 0f, -rotationModifier);
            else
                EditedObject.transform.Rotate(0f, 0f, rotationModifier);

            ChangeMade();
        }
        public virtual void LayerModify(bool IncreaseLayer)
        {
            // Layer order is handled by builderManager for the edited object.
            builderManager.LayerModify(IncreaseLayer, EditedObject);

            ChangeMade();
        }

        //flip placeable (false is vertical, true is horizontal)
        public virtual void FlipModify(bool HorizontalFlip)
        {
            // Flipping also mirrors the alpha test's uv mapping, so hit detection follows the
            // visible image.
            if (HorizontalFlip)
                EditedObject.GetComponent<SpriteRenderer>().flipX = !EditedObject.GetComponent<SpriteRenderer>().flipX;
            else
                EditedObject.GetComponent<SpriteRenderer>().flipY = !EditedObject.GetComponent<SpriteRenderer>().flipY;

            ChangeMade();
        }

        public virtual void ToolbarDelete()
        {
            // Removal comes before closing edit mode; click safety then stops the toolbar click's
            // release from acting on the scene.
            builderManager.RemovePlaceable(EditedObject);
            DisableEditModeIfActive();
            EnableClickSafety();

            ChangeMade();
        }

        private void ChangeMade()
        {
            // Any edit marks the design unsaved until SaveButton runs.
            isDirty = true;
        }

        private void DeselectPlaceable(object e)
        {
            // The event argument is ignored; any deselect event clears the chosen tray item.
            OrnamentIconsOff();
        }

    }
}
