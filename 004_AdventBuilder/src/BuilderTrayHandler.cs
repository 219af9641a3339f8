using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Builder
{
    /// <summary>
    /// Holds the tray array and fills each tray with item buttons; it also tracks the selected
    /// toggle button per category and the selected placeable button.
    /// </summary>
    public class BuilderTrayHandler : MonoBehaviour
    {
        public Dictionary<string, Sprite> builderIconSprites = new Dictionary<string, Sprite>();
        [HideInInspector] public BuilderMenuTray[] menuTrays;

        private BuilderInteractionManager builderInteractionManager;
        private GameObject currentPlaceableButton;
        protected Dictionary<string, GameObject> categoryToggleButtons = new Dictionary<string, GameObject>();

        public GameObject TrayButtonPrefab;

        [System.Serializable]
        public class BuilderMenuTray
        {
            public string name;
            public GameObject menuObject;
            public CategoryButtonInfo categoryInfo;

            /// <summary>
            /// Hides the menu and unselects its category button; either may be absent.
            /// </summary>
            public void DisableTray()
            {
                if (menuObject)
                {
                    menuObject.SetActive(false);
                }

                if (categoryInfo.categoryButtonInstance)
                {
                    categoryInfo.categoryButtonInstance.Unselect();
                }
            }

            public void EnableTray()
            {
                if (menuObject)
                {
                    menuObject.SetActive(true);
                }

                if (categoryInfo.categoryButtonInstance)
                {
                    categoryInfo.categoryButtonInstance.Select();
                }
            }
        }

        [System.Serializable]
        public enum ItemType
        {
            Uninitialized,
            Toggle,
            Placeable,
            Select
        }

        [System.Serializable]
        public class CategoryButtonInfo
        {
            public string categoryName;
            public Sprite iconSprite;
            public ItemType itemType;

            [Header("Asset Metadata")]
            public string resourcePath = "Images/Builders/XXXX/Icons/XXXX_tray";
            public string spriteNameTemplate;
            public bool resourcePathIsSpriteSheet;
            public int maxSpriteIndex;
            public AssetInfo[] assetInfos;

            [HideInInspector] public BuilderCategoryButton categoryButtonInstance;
        }

        [System.Serializable]
        public class AssetInfo
        {
            /// <summary>
            /// Holds one flag per asset.
            /// </summary>
            public bool booleanData;
        }

        void Awake()
        {
            builderInteractionManager = GetComponent<BuilderInteractionManager>();
        }

        // Fill all trays with their item buttons
        public virtual void FillTrays()
        {
            // Get the names of the toggles that should show as turned on in the trays
            List<string> togglesToTurnOn = builderInteractionManager.builderManager.GetToggleNamesForUI();

            // Names in this list decide which toggle buttons start shown as on.
            FillAllMenus(togglesToTurnOn);
        }

        // Fill all menus (based on categories and their asset count). This is where our heavy lifting beings
        public virtual void FillAllMenus(List<string> togglesToTurnOn)
        {
            // This fills the sets of scroll menus and prepares the category button and the menu itself.
            foreach (BuilderMenuTray tray in menuTrays)
            {
                var category = tray.categoryInfo;

                // Fill tray with placeables
                if (tray.categoryInfo.itemType == ItemType.Placeable)
                {
                    FillPlaceableMenu(tray, category.maxSpriteIndex, category.resourcePath, category.spriteNameTemplate, category.resourcePathIsSpriteSheet);
                }
                else if (tray.categoryInfo.itemType == ItemType.Toggle || tray.categoryInfo.itemType == ItemType.Select)
                {
                    FillToggleMenus(tray, category.maxSpriteIndex, category.resourcePath, category.spriteNameTemplate, category.categoryName, togglesToTurnOn, category.resourcePathIsSpriteSheet);
                }
            }
        }

        // This function turns on the right category menu
        public void ChangeTrays(string menuName)
        {
            // Turn off all menus
            foreach (var itm in menuTrays)
            {
                // All trays are closed before one is opened, so at most one is active.
                itm.DisableTray();
            }

            // Turn on the menu of appropriate name
            foreach (var itm in menuTrays)
            {
                if (itm.name != menuName)
                {
                    continue;
                }

                itm.EnableTray();
                // Only the first tray with a matching name opens; an unknown name leaves all of
                // them closed.
                return;
            }
        }

        #region Fill Trays by Category

        public virtual void FillPlaceableMenu(BuilderMenuTray tray, int lastSpriteIndex, string resourcePath, string spriteNameTemplate, bool resourcePathIsSpriteSheet = false)
        {
            var scrollingMenu = tray.menuObject.GetComponent<ItemScrollMenu>();
            // Each call adds another close handler, so filling the same tray twice makes close run
            // DisableTray twice.
            scrollingMenu.onCloseActions += () => tray.DisableTray();
            RectTransform menuContent = scrollingMenu.ScrollingContent.content;


            // Add all (placeable) tray buttons for their respective categories
            for (int i = 1; i <= lastSpriteIndex; i++)
            {
                // An index with no sprite is skipped, so gaps in the numbering produce no button.
                AddPlaceableTrayButton(i, resourcePath, spriteNameTemplate, menuContent.gameObject, resourcePathIsSpriteSheet);
            }

            // Hook 'OrnamentIconsOff()' to the onClick method of a CloseButton object; the menu is
            // still hidden here, so the search must include inactive objects
            tray.menuObject.transform.Find("CloseButton").GetComponentInChildren<Button>(true).onClick.AddListener(() => builderInteractionManager.OrnamentIconsOff());
        }

        // Used to set sprites on placeable tray buttons
        public virtual GameObject AddPlaceableTrayButton(int i, string path, string spriteNameTemplate, GameObject menuContentGameObject, bool resourcePathIsSpriteSheet = false)
        {
            GameObject placeableButtonToAdd;
            string spriteName = spriteNameTemplate + i;  // Construct the sprite name
            Sprite sprite = SpriteUtil.LoadIconSprite(builderIconSprites, path, spriteName, resourcePathIsSpriteSheet);

            if (sprite != null)
            {
                placeableButtonToAdd = Instantiate(TrayButtonPrefab, menuContentGameObject.transform, false);
                placeableButtonToAdd.GetComponent<Image>().sprite = sprite;  // Set tray button sprite
                placeableButtonToAdd.GetComponent<TrayButton>().itemStr = spriteName;  // Associate the tray button with the string of the name of the built item

                // itemStr is read when the button is clicked, so the value set above is the one
                // used.
                placeableButtonToAdd.GetComponent<Button>().onClick.AddListener(() => builderInteractionManager.PlaceableIconClicked(placeableButtonToAdd.GetComponent<TrayButton>().itemStr, placeableButtonToAdd));
                return placeableButtonToAdd;
            }

            return null;
        }

        public virtual void FillToggleMenus(BuilderMenuTray tray, int lastSpriteIndex, string resourcePath, string spriteNameTemplate, string category, List<string> togglesToTurnOn, bool resourcePathIsSpriteSheet = false)
        {
            ItemScrollMenu scrollingMenu = tray.menuObject.GetComponent<ItemScrollMenu>();
            scrollingMenu.onCloseActions += () => tray.DisableTray();
            RectTransform menuContent = scrollingMenu.ScrollingContent.content;


            // Add all tray buttons for their respective categories
            for (int i = 0; i <= lastSpriteIndex; i++)
            {
                if (tray.categoryInfo.itemType == ItemType.Toggle)
                {
                    AddToggleTrayButton(i, resourcePath, spriteNameTemplate, category, togglesToTurnOn, menuContent.gameObject, resourcePathIsSpriteSheet);
                }
                else if (tray.categoryInfo.itemType == ItemType.Select)
                {
                    AddSelectTrayButton(i, resourcePath, spriteNameTemplate, category, togglesToTurnOn, menuContent.gameObject, resourcePathIsSpriteSheet);
                }
            }
        }

        // Used to set sprites on toggle tray buttons
        public virtual GameObject AddToggleTrayButton(int i, string path, string spriteNameTemplate, string category, List<string> togglesToTurnOn, GameObject menuContentGameObject, bool resourcePathIsSpriteSheet = false)
        {
            GameObject toggleButtonToAdd;
            string spriteName = spriteNameTemplate + i;  // Construct the sprite name
            Sprite sprite = SpriteUtil.LoadIconSprite(builderIconSprites, path, spriteName, resourcePathIsSpriteSheet);

            if (sprite != null)
            {
                toggleButtonToAdd = Instantiate(TrayButtonPrefab);
                toggleButtonToAdd.GetComponent<Image>().sprite = sprite;  // Set tray button sprite
                // The listener is attached before itemStr is set, but reads itemStr only on click,
                // when it is already set.
                toggleButtonToAdd.GetComponent<Button>().onClick.AddListener(() => builderInteractionManager.ToggleTouched(category, toggleButtonToAdd.GetComponent<TrayButton>().itemStr, toggleButtonToAdd));
                toggleButtonToAdd.GetComponent<TrayButton>().itemStr = spriteName;  // Associate the tray button with the string of the name of the built item

                toggleButtonToAdd.transform.SetParent(menuContentGameObject.transform, false);
                // Names are compared against the full sprite name, template plus index; for
                // example, template star and index 3 give star3.
                if (togglesToTurnOn.Contains(spriteName))
                {
                    UpdateToggleTrayButton(true, category, toggleButtonToAdd);
                }

                return toggleButtonToAdd;
            }

            return null;
        }

        // Used to set sprites on select tray buttons
        public virtual GameObject AddSelectTrayButton(int i, string path, string spriteNameTemplate, string category, List<string> togglesToTurnOn, GameObject menuContentGameObject, bool resourcePathIsSpriteSheet = false)
        {
            GameObject selectButtonToAdd;
            string spriteName = spriteNameTemplate + i;  // Construct the sprite name
            Sprite sprite = SpriteUtil.LoadIconSprite(builderIconSprites, path, spriteName, resourcePathIsSpriteSheet);

            if (sprite != null)
            {
                selectButtonToAdd = Instantiate(TrayButtonPrefab);
                selectButtonToAdd.GetComponent<Image>().sprite = sprite; // Set tray button sprite
                selectButtonToAdd.GetComponent<Button>().onClick.AddListener(() => builderInteractionManager.SelectTouched(category, selectButtonToAdd.GetComponent<TrayButton>().itemStr, selectButtonToAdd));
                selectButtonToAdd.GetComponent<TrayButton>().itemStr = spriteName; // Associate the tray button with the string of the name of the built item

                selectButtonToAdd.transform.SetParent(menuContentGameObject.transform, false);
                if (togglesToTurnOn.Contains(spriteName))
                {
                    UpdateToggleTrayButton(true, category, selectButtonToAdd);
                }

                return selectButtonToAdd;
            }

            return null;
        }

        /// <summary>
        /// The first child of a tray button is its selected marker; only one button per category is
        /// shown as on.
        /// </summary>
        public virtual void UpdateToggleTrayButton(bool showButtonOn, string category, GameObject tb)
        {
            HelperChildren.GetChildren(tb)[0].SetActive(showButtonOn);

            if (showButtonOn)
            {
                if (categoryToggleButtons.ContainsKey(category) && categoryToggleButtons[category] != null && categoryToggleButtons[category] != tb)
                {
                    // Turns off the category's previous button, if another, before recording the new one.
                    HelperChildren.GetChildren(categoryToggleButtons[category])[0].SetActive(false);
                }

                categoryToggleButtons[category] = tb;
            }
            else
            {
                // The key is kept with a null value, so ContainsKey stays true after turning off.
                categoryToggleButtons[category] = null;
            }
        }

        public virtual void SelectPlaceableTrayButton(GameObject tb)
        {
            if (currentPlaceableButton != null)
            {
                // Only one placeable button is shown as selected at a time.
                HelperChildren.GetChildren(currentPlaceableButton)[0].SetActive(false);
            }

            currentPlaceableButton = tb;
            HelperChildren.GetChildren(tb)[0].SetActive(true);
        }

        public virtual void UnselectPlaceableTrayButton()
        {
            if (currentPlaceableButton != null)
            {
                // The reference is kept after hiding, so a later select hides this button again.
                HelperChildren.GetChildren(currentPlaceableButton)[0].SetActive(false);
            }
        }

        public virtual void UnselectAllToggleButtons()
        {
            // Need to do ToArray to create a mutable copy of all keys
            foreach (string key in categoryToggleButtons.Keys.ToArray())
            {
                // Disable button Selected objects and remove reference
                if (categoryToggleButtons[key] != null)
                {
                    HelperChildren.GetChildren(categoryToggleButtons[key])[0].SetActive(false);
                    categoryToggleButtons[key] = null;
                }
            }
        }

        public virtual int ScavengerHuntOrnamentsFound()
        {
            return 0;
        }

        #endregion
    }
}
