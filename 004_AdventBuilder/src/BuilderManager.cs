/*
 * Runs a scene editor where prefabs are placed freely and category items are switched on. Both
 * kinds are kept as live GameObjects, and saving and loading is handed to a BuilderStorage
 * component. On Start it picks which JSON file to open and takes an optional builder index from
 * the last digit of the file name, which selects a frame and a background sprite. It then rebuilds
 * the design from that file, or adds the default toggles if the build fails, and raises
 * OnBuilderSetupComplete. A placeable's position in CurrentActivePlaceables sets its sortingOrder,
 * so inserting, swapping and removing all rewrite sorting orders to match list order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Advent.Builder
{
    public class BuilderManager : MonoBehaviour
    {
        #region Sorting & Layering

        /// <summary>
        /// Every placeable gets this sorting layer. Each toggle and its child sprites get it too,
        /// unless ignoreLayeringForToggles is set.
        /// </summary>
        [Header("Sorting & Layering")]
        public string BuilderSortingLayerName = "Background";
        public string TopToggleLayer = "Middleground";
        /// <summary>
        /// This is the sortingOrder slot for list index 0, before the offset. With no offset, the
        /// placeable at index i sorts at i + 5.
        /// </summary>
        protected const int sortingStartNumber = 5;

        #endregion

        #region Builder Data

        [Header("Debug")]
        [SerializeField] private bool debug;
        public bool DebugMode => debug;


        public int SortingStartNumber => sortingStartNumber;

        #endregion

        #region BuilderTrayOptions
        [Header("Object Options")]
        public List<GameObject> PlaceablesOptions;
        public List<GameObject> TogglesOptions;
        public List<Sprite> BackgroundOptions;

        #endregion

        #region Placeable Options

        [Header("Placeable Options")]
        [SerializeField] private float placeableBorderSizeXMultiplier = 1.85f;
        [SerializeField] private float placeableBorderSizeYMultiplier = 1.85f;
        #endregion

        #region Scene Object References
        [Header("Scene References")]
        public GameObject PlaceablesParent;

        public GameObject TogglesParent;

        public SpriteRenderer Background;

        #endregion

        #region Builder References

        [Header("Builder Configuration")]
        public BuilderSpecificInfo builderInfo;
        public BuilderPlaceableHandler PlaceablesHandler;
        public BuilderToggleHandler TogglesHandler;
        /// <summary>
        /// This value is added on top of each placeable's list-derived sortingOrder and each
        /// toggle's own order. SaveToFile subtracts it while saving, so stored sorting numbers
        /// don't include it.
        /// </summary>
        public int sortingNumberOffset;
        /// <summary>
        /// When true, toggles keep their prefab's sorting layer and order, and ToggleOrSelectOn
        /// returns before raising OnToggleChange.
        /// </summary>
        public bool ignoreLayeringForToggles;

        #endregion

        #region Loading & Startup

        [Header("Display & Loading")]
        [SerializeField] protected string ForceOpenThisFile;
        [SerializeField] protected bool DisplayMode;
        [SerializeField] protected BuilderFrameLoader frameLoader;

        #endregion

        #region Events

        [Header("Events")]
        public UnityEvent OnBuilderSetupComplete;
        public UnityEvent<string, string, bool> OnToggleChange; // Category Name, Prefab Name, SelectModeBool
        public UnityEvent<BuilderPlaceable> OnAddPlaceableChange;

        #endregion

        #region Builder Variables

        /// <summary>
        /// The slot for the next placeable added without an explicit number. ClearDesign resets it,
        /// AddPlaceable raises it and RemovePlaceable lowers it.
        /// </summary>
        protected int currentSortingNumber = sortingStartNumber;
        protected BuilderStorage builderStorage;

        /// <summary>
        /// A reused point buffer for copying sprite physics shapes into the background collider.
        /// </summary>
        private readonly List<Vector2> _shape = new();
        /// <summary>
        /// Keyed by the BuilderObjectData component on each toggle object, so an entry is removed
        /// by passing that same component instance.
        /// </summary>
        public Dictionary<BuilderObjectData, GameObject> CurrentActiveToggles = new Dictionary<BuilderObjectData, GameObject>();
        /// <summary>
        /// Order in this list is layer order: index 0 is the bottom placeable and the last index is
        /// the top.
        /// </summary>
        protected List<GameObject> currentActivePlaceables = new List<GameObject>();

        /// <summary>
        /// A value of -1 means no index was derived, and frame loading and background swapping are
        /// then skipped.
        /// </summary>
        [HideInInspector] public int builderIndex = -1;
        protected string jsonFilename;

        #endregion

        #region Public Getters and Setters
        public List<GameObject> CurrentActivePlaceables
        {
            get { return currentActivePlaceables; }
            set { currentActivePlaceables = value; }
        }
        public string JsonFilename => jsonFilename;
        #endregion

        /// <summary>
        /// Takes an index from builderInfo's file name early, before Start runs. It also makes sure
        /// a BuilderStorage component exists, adding one if missing, so BuildFromFile and
        /// SaveToFile have a target.
        /// </summary>
        protected virtual void Awake()
        {
            ExtractBuilderIndexFromFileName(builderInfo.GetJSONFileName());
            builderStorage = GetComponent<BuilderStorage>();
            if (builderStorage == null)
                builderStorage = gameObject.AddComponent<BuilderStorage>();
        }

        public virtual void Start()
        {
            // Order matters here. The file name must be resolved before the index is taken from it
            // again, and the index must be set before the frame and background use it.
            jsonFilename = GetJSONFilename();
            ExtractBuilderIndexFromFileName(jsonFilename);
            LoadSpecificFrameFromFileName(jsonFilename);
            ChangeBuilderBackgroundImage();
            // Default toggles are added only when BuildFromFile reports failure, so a loaded
            // design isn't overlaid with defaults.
            if (!BuildFromFile())
                AddDefaultToggles();
            SetupModals();

            OnBuilderSetupComplete?.Invoke();
        }

        /// <summary>
        /// An empty hook for subclasses. It runs after the design is built and before
        /// OnBuilderSetupComplete fires.
        /// </summary>
        public virtual void SetupModals()
        {

        }

        /// <summary>
        /// The priority is ForceOpenThisFile if non-blank, then the display key or the edit key
        /// from PlayerPrefs depending on DisplayMode. If the chosen key is absent,
        /// builderInfo.builderFilename is used.
        /// </summary>
        protected virtual string GetJSONFilename()
        {
            string jsonName = builderInfo.builderFilename;
            if (!string.IsNullOrWhiteSpace(ForceOpenThisFile))
            {
                jsonName = ForceOpenThisFile;
            }
            else if (DisplayMode)
            {
                if (PlayerPrefs.HasKey(builderInfo.builderDisplayKey))
                {
                    jsonName = PlayerPrefs.GetString(builderInfo.builderDisplayKey);
                }
            }
            else
            {
                if (PlayerPrefs.HasKey(builderInfo.builderEditKey))
                {
                    jsonName = PlayerPrefs.GetString(builderInfo.builderEditKey);
                }
            }

            return jsonName;
        }


        #region BuilderInfo
        /// <summary>
        /// Add the designated default toggles.  If none, nothing happens
        /// </summary>
        public virtual void AddDefaultToggles()
        {
            // Add Default Toggles
            if (builderInfo.defaultToggles == null || builderInfo.defaultToggles.Length == 0)
                return;

            // Select entries replace whatever occupies their category. Toggle entries flip their
            // item, and an already-active item would be switched off. Any other ItemType is
            // skipped.
            foreach (BuilderSpecificInfo.DefaultToggle defaultToggle in builderInfo.defaultToggles)
            {
                if (defaultToggle.type == BuilderTrayHandler.ItemType.Select)
                    SelectOn(defaultToggle.category, defaultToggle.item);
                else if (defaultToggle.type == BuilderTrayHandler.ItemType.Toggle)
                    ToggleOn(defaultToggle.category, defaultToggle.item);
            }
        }
        public virtual void ExtractBuilderIndexFromFileName(string jsonName)
        {
            if (!builderInfo.extractBuilderIndexFromFileName) return;

            // Only the final character is parsed, so a name ending "Data12" gives 2, not 12. A
            // name ending in a non-digit leaves builderIndex as it was.
            if (int.TryParse(jsonName[^1].ToString(), out int result))
            {
                builderIndex = result;
            }
        }

        public virtual void LoadSpecificFrameFromFileName(string jsonName)
        {
            if (frameLoader == null)
                return;
            // The frame comes from builderIndex alone, which must already be set. Nothing happens
            // without a frame loader or a derived index.
            if (builderIndex != -1)
                frameLoader.LoadFrameWithIndex(builderIndex);
        }

        public virtual void ChangeBuilderBackgroundImage()
        {
            if (builderIndex == -1)
                return;
            if (Background == null || BackgroundOptions.Count == 0)
                return;
            // Background options are counted from 1 relative to builderIndex, so index 2 selects
            // BackgroundOptions[1].
            Background.sprite = BackgroundOptions[builderIndex - 1];

            PolygonCollider2D polyCollider = Background.gameObject.GetComponent<PolygonCollider2D>();
            if (polyCollider)
            {
                // With a forced file or in display mode, the collider is disabled rather than
                // reshaped. In edit mode its paths are rebuilt from the new sprite's physics
                // shapes, so the hit area follows the visible outline.
                if (!string.IsNullOrWhiteSpace(ForceOpenThisFile) || DisplayMode)
                {
                    polyCollider.enabled = false;
                }
                else
                {
                    int shapes = Background.sprite.GetPhysicsShapeCount();

                    // Setting pathCount first gives the collider a path for every shape index.
                    // Clearing _shape before each copy keeps points from the previous shape out of
                    // the next path.
                    polyCollider.pathCount = shapes;
                    for (int i = 0; i < shapes; i++)
                    {
                        _shape.Clear();
                        Background.sprite.GetPhysicsShape(i, _shape);
                        polyCollider.SetPath(i, _shape);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds Objects and states from a JSON file.
        /// </summary>
        /// <returns>
        /// False if the file did not exist or the JSON file was unreadable, true if completed successfully
        /// </returns>
        public virtual bool BuildFromFile()
        {
            // Passes this manager and the current jsonFilename to BuilderStorage. Start and
            // ClearDesign callers rely on the returned bool.
            return builderStorage.BuildFromFile(this, jsonFilename);
        }

        #region SavingStateToFile
        /// <summary>
        /// Saves States to JSONFile
        /// </summary>
        public virtual void SaveToFile()
        {
            if (builderStorage == null)
                return;

            // With no offset, the live sorting orders are saved as they are. Otherwise each order
            // is lowered by the offset for the save and raised again in the finally block, even if
            // saving throws. For example, with offset 100 an index-0 placeable at 105 is saved as
            // 5 and then set back to 105.
            if (sortingNumberOffset == 0)
                builderStorage.SaveToFile(this,jsonFilename);
            else
            {
                foreach (GameObject go in CurrentActivePlaceables)
                {
                    SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
                    spriteRenderer.sortingOrder -= sortingNumberOffset;
                }

                try
                {
                    builderStorage.SaveToFile(this, jsonFilename);
                }
                finally
                {
                    foreach (GameObject go in CurrentActivePlaceables)
                    {
                        SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
                        spriteRenderer.sortingOrder += sortingNumberOffset;
                    }
                }

            }
        }
        #endregion

        #region JSONFilename
        /// <summary>
        /// This only retargets later BuildFromFile and SaveToFile calls; nothing is loaded or saved
        /// here.
        /// </summary>
        public void ChangeJSONFilename(string changeToName)
        {
            jsonFilename = changeToName;
        }
        #endregion

        #region UIInformation

        /// <summary>
        /// Collects the prefab name of every active toggle, in dictionary enumeration order.
        /// </summary>
        public List<string> GetToggleNamesForUI()
        {
            List<string> tempToptionNameList = new List<string>();

            foreach (KeyValuePair<BuilderObjectData, GameObject> entry in CurrentActiveToggles)
            {
                tempToptionNameList.Add(entry.Key.PrefabName);
            }
            return tempToptionNameList;
        }
        #endregion

        #region Placeable Management
        /// <summary>
        /// Destroys every placeable and toggle, resets sorting to the start number and re-adds the
        /// default toggles. Passing false clears the design without overwriting the stored file.
        /// </summary>
        public virtual void ClearDesign(bool savefile = true)
        {
            for (int i = 0; i < CurrentActivePlaceables.Count; i++)
            {
                Destroy(CurrentActivePlaceables[i]);
            }

            // Resetting the counter makes the next default-numbered placeable land at list index
            // 0.
            currentSortingNumber = sortingStartNumber;

            foreach (KeyValuePair<BuilderObjectData, GameObject> entry in CurrentActiveToggles)
            {
                Destroy(entry.Value);
            }
            CurrentActiveToggles.Clear();

            CurrentActivePlaceables.Clear();

            AddDefaultToggles();
            if (savefile)
                SaveToFile();
        }

        /// <summary>
        /// Adds the designated placeable at the given position with no rotation and default scale and sorting
        /// </summary>
        /// <param name="prefabName">prefab to instantiate</param>
        /// <param name="xPos">x coord to set at</param>
        /// <param name="yPos">y coord to set at</param>
        public void DropPlaceable(string prefabName, float xPos, float yPos)
        {
            // Uses the defaults for scale and sorting number, so the prefab keeps its scale and
            // the object goes into the next free slot at the top.
            AddPlaceable(prefabName, xPos, yPos, 0.0f);
        }


        /// <summary>
        /// Adds the designated placeable and notifies listeners of the added entry
        /// </summary>
        /// <param name="prefabName">prefab to instantiate</param>
        /// <param name="xPos">x coord to set at</param>
        /// <param name="yPos">y coord to set at</param>
        /// <param name="rotation">z rotation to set at</param>
        /// <param name="scale">scale to set at</param>
        /// <param name="sortingNumber">Sorting number. When set, overrides the default state tracking of sorting layer placement. If used, this function will increment the sorting tracker to this.</param>
        public virtual void AddPlaceable(string prefabName, float xPos, float yPos, float rotation, float scale = -1.0f, int sortingNumber = -1, bool flipX = false, bool flipY = false)
        {
            GameObject go = PlaceablesHandler.CreatePlaceableObject(prefabName, null);
            SpriteRenderer srend = go.GetComponent<SpriteRenderer>();
            go.name = prefabName;

            // The position is local to the parent that the placeable handler instantiates under.
            // The rotation is added to whatever z rotation the prefab already has.
            go.transform.localPosition = new Vector3(xPos, yPos, 0f);
            go.transform.Rotate(0f, 0f, rotation);

            // -1 means the prefab's scale is kept. Any other value is applied uniformly to x and
            // y, with z at 1.
            if (scale != -1.0f)
                go.transform.localScale = new Vector3(scale, scale, 1f);

            srend.flipX = flipX;
            srend.flipY = flipY;

            srend.sortingLayerName = BuilderSortingLayerName;
            var indexInsertAt = 0;
            // Without an explicit number, the object takes the next slot. For example, with
            // currentSortingNumber 7 and offset 0 it goes to index 2 with order 7, and the counter
            // becomes 8.
            if (sortingNumber == -1)
            {
                indexInsertAt = currentSortingNumber - sortingStartNumber;
                srend.sortingOrder = currentSortingNumber + sortingNumberOffset;
                currentSortingNumber++;

            }
            else
            {
                // An explicit number of 9 inserts at index 4 and raises the counter to 10 if it
                // was lower, so later drops stack above it. List.Insert throws when the index
                // exceeds the current count, so explicit numbers must arrive low to high without
                // skipping past the list's end.
                indexInsertAt = sortingNumber - sortingStartNumber;
                srend.sortingOrder = sortingNumber + sortingNumberOffset;
                if (currentSortingNumber <= sortingNumber)
                    currentSortingNumber = sortingNumber + 1;
            }

            // Add Box Collider
            go.AddComponent<BoxCollider2D>();

            // Update Border Size
            HelperChildren.GetChildren(go)[0].GetComponent<SpriteRenderer>().size = new Vector2(srend.bounds.size.x * placeableBorderSizeXMultiplier, srend.bounds.size.y * placeableBorderSizeYMultiplier);

            // The list position, not the requested order alone, now defines this object's layer
            // for later swaps.
            CurrentActivePlaceables.Insert(indexInsertAt, go);
            // The event reports the sorting number implied by the insert index, without the
            // offset. Scale stays -1 when the prefab scale was kept.
            BuilderPlaceable entry = new BuilderPlaceable
            {
                PrefabName = prefabName,
                XPosition = xPos,
                YPosition = yPos,
                Rotation = rotation,
                Scale = scale,
                SortingNumber = indexInsertAt + sortingStartNumber,
                FlipX = flipX,
                FlipY = flipY
            };
            OnAddPlaceableChange?.Invoke(entry);
        }

        /// <summary>
        /// Removes a placeable from the builder and from record
        /// </summary>
        /// <param name="objectToRemove">the gameobject attached to the placeable to remove</param>
        public virtual void RemovePlaceable(GameObject objectToRemove)
        {
            // Find the Object in the list
            int removalIndex = CurrentActivePlaceables.IndexOf(objectToRemove);
            // Objects not in the list are ignored, which leaves the counter and the scene
            // unchanged.
            if (removalIndex < 0)
                return;

            // Based on its Sorting layer, recalculate 
            for (int x = removalIndex; x + 1 < CurrentActivePlaceables.Count; x++)
            {
                // Adjacent swaps carry the removed object to the end. This shifts everything above
                // it down one slot and rewrites each sorting order along the way. For example,
                // removing index 1 of 4 moves the items at 2 and 3 to 1 and 2.
                SwapPlaceables(x, x + 1);
            }

            // After the loop the target is the last element, so removing the last entry removes
            // it.
            CurrentActivePlaceables.RemoveAt(CurrentActivePlaceables.Count - 1);

            Destroy(objectToRemove);
            // The counter drops by one so the next default placeable fills the slot freed at the
            // top.
            currentSortingNumber--;
        }

        /// <summary>
        /// Sends an object up or down a layer and recalculates the sorting orders on the objects around it
        /// </summary>
        /// <param name="increase">true to increase the layer</param>
        /// <param name="editedObject">the gameobject to move up or down</param>
        public virtual void LayerModify(bool increase, GameObject editedObject)
        {
            int index = CurrentActivePlaceables.IndexOf(editedObject);
            int swappingIndex = increase ? index + 1 : index - 1;

            // This is a no-op for an object not in the list, or when the move would pass either
            // end.
            if (index < 0 || swappingIndex < 0 || swappingIndex >= CurrentActivePlaceables.Count)
                return;

            SwapPlaceables(index, swappingIndex);
        }
        
        /// <summary>
        /// Sets the sorting number of an object to the top possible in the builder, but before toggles
        /// </summary>
        /// <param name="editedObject">the build object to increase to the top of the build</param>
        public virtual void BringPlaceableToTopLayer(GameObject editedObject)
        {
            int index = CurrentActivePlaceables.IndexOf(editedObject);
            int topIndex = CurrentActivePlaceables.Count - 1;
            if (index < 0 || index == topIndex)
                return;

            // This is a single swap with the last element. The target goes to the top, but the
            // former top object drops straight into the target's old slot instead of everything
            // shifting down.
            SwapPlaceables(index, topIndex);
        }

        /// <summary>
        /// Swaps the data of two placeables at particular indexes
        /// </summary>
        /// <param name="firstIndex"></param>
        /// <param name="secondIndex"></param>
        private void SwapPlaceables(int firstIndex, int secondIndex)
        {
            // Set the transform positions in the list to counteract the order of layers
            GameObject tempObject = CurrentActivePlaceables[firstIndex];
            // The list entries are exchanged first, so the sorting orders below are computed from
            // the new positions.
            CurrentActivePlaceables[firstIndex] = CurrentActivePlaceables[secondIndex];
            CurrentActivePlaceables[secondIndex] = tempObject;

            // Set the order of the layers based on its spot in the list
            SetSortingOrder(firstIndex);
            SetSortingOrder(secondIndex);
        }

        /// <summary>
        /// Set the sorting order on a particular placeable based on where it sits in its list
        /// </summary>
        /// <param name="index"></param>
        private void SetSortingOrder(int index)
        {
            // For example, with offset 100 the object at index 3 gets order 3 + 5 + 100 = 108.
            CurrentActivePlaceables[index].GetComponent<SpriteRenderer>().sortingOrder = (index + (sortingStartNumber + sortingNumberOffset));
        }
        #endregion

        #region Toggle Management
        /// <summary>
        /// Category names are made plural by adding "s" when missing, so "Hat" and "Hats" look up
        /// the same category. The return value is false only when toggle mode switches off the item
        /// that was already on.
        /// </summary>
        public virtual bool ToggleOrSelectOn(string category, string item, bool selectMode)
        {
            // All Categories should be plural
            if (!category.EndsWith("s"))
                category += "s";
            
            // Check for the existence of this category in current checked list. REMOVE IT
            BuilderObjectData builderData;
            // Only the first toggle whose category or subcategory matches is considered for
            // removal.
            if (CurrentActiveTogglesContainsKey_CaseInsensitive(category, out GameObject toggledObject, out string dictKey))
            {
                builderData = toggledObject.GetComponent<BuilderObjectData>();
                bool isMatch = builderData.PrefabName == item;

                // In toggle mode the existing toggle is always removed. If it was the same item,
                // the method stops there, leaving the category empty.
                if (!selectMode)
                {
                    Destroy(toggledObject);
                    CurrentActiveToggles.Remove(builderData);
                    
                    if (isMatch)
                        return false;
                }
                else
                {
                    // In select mode a different item is replaced. The same item stays as it is,
                    // and the method returns true without raising OnToggleChange.
                    if (!isMatch)
                    {
                        Destroy(toggledObject);
                        CurrentActiveToggles.Remove(builderData);
                    }
                    else if (isMatch)
                        return true;
                }
            }

            GameObject go = TogglesHandler.AddToggle(category, item);
            builderData = go.GetComponent<BuilderObjectData>();
        
            if (go != null)
            {
                // The new toggle is registered before layering, so it counts as active even when
                // layering is skipped.
                CurrentActiveToggles.Add(builderData, go);

                if (ignoreLayeringForToggles)
                    return true;

                // Set the Sorting layer
                if (go.GetComponent<SpriteRenderer>())
                {
                    go.GetComponent<SpriteRenderer>().sortingLayerName = BuilderSortingLayerName;
                    // The offset is added to the prefab's own sortingOrder rather than replacing
                    // it. A toggle authored at order 3 with offset 100 renders at 103.
                    go.GetComponent<SpriteRenderer>().sortingOrder += sortingNumberOffset;
                }

                // Child sprites get the same layer and offset, so multi-part toggles keep their
                // internal order relative to each other.
                foreach (GameObject go2 in HelperChildren.GetChildren(go))
                {
                    if (go2.gameObject.GetComponent<SpriteRenderer>())
                    {
                        go2.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = BuilderSortingLayerName;
                        go2.gameObject.GetComponent<SpriteRenderer>().sortingOrder +=  sortingNumberOffset;
                    }
                }
            }

            // Listeners receive the pluralised category, not the name the caller passed.
            OnToggleChange?.Invoke(category, item, selectMode);

            return true;
        }

        /// <summary>
        /// Flips an item: turns it on, replacing another item in the category, or turns it off if
        /// it is already active.
        /// </summary>
        public bool ToggleOn(string category, string item)
        {
            return ToggleOrSelectOn(category, item, false);
        }
        /// <summary>
        /// Makes sure the item is the active one in its category. Calling it again for the current
        /// item changes nothing.
        /// </summary>
        public bool SelectOn(string category, string item)
        {
            return ToggleOrSelectOn(category, item, true);
        }

        /// <summary>
        /// Compares the category, ignoring case, against each toggle's Category or its non-empty
        /// SubCategory, and the first match wins. dictKey receives the matched toggle's prefab
        /// name, not the dictionary key object.
        /// </summary>
        public bool CurrentActiveTogglesContainsKey_CaseInsensitive(string category, out GameObject activeObject, out string dictKey)
        {
            foreach (BuilderObjectData objectData in CurrentActiveToggles.Keys)
            {
                if (objectData.Category.ToUpper() == category.ToUpper())
                {
                    activeObject = CurrentActiveToggles[objectData];
                    dictKey = objectData.PrefabName;
                    return true;
                }
                else if (!string.IsNullOrEmpty(objectData.SubCategory) && objectData.SubCategory.ToUpper() == category.ToUpper())
                {
                    activeObject = CurrentActiveToggles[objectData];
                    dictKey = objectData.PrefabName;
                    return true;
                }
            }
            activeObject = null;
            dictKey = null;
            return false;
        }

        public System.Action<GameObject> CustomSortingOrderAction;
    }
        
        #endregion
}
