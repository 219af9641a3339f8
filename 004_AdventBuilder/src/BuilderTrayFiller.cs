using Advent.Core;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Builder
{
    /// <summary>
    /// Builds category buttons and their item menus for one side of the screen, optionally sharing
    /// the manager's tray array with a second tray.
    /// </summary>
    public class BuilderTrayFiller : MonoBehaviour
    {
        [Header("Category Menu")]
        [NonReorderable]
        public BuilderTrayHandler.CategoryButtonInfo[] categoryButtonInfos;
        public RectTransform layoutParent;
        public BuilderCategoryButton categoryButtonPrefab;
        public bool leftSide;
        public bool TextBasedButtons;

        public float menuOffsetDesktop = 100;
        public float menuOffsetMobile = 100;

        [Header("Item Menus")]
        public RectTransform itemMenuParent;
        public GameObject itemMenuPrefab;

        [Header("References (Optional)")]
        public BuilderTrayFiller otherTray;

        protected BuilderInteractionManager interactionManager;
        protected int CategoriesCount = 6;
        protected int totalCategories = 11;
        protected bool initiated;

        void Awake()
        {
            SetCategoryCount();
            Initiate();
        }

        public virtual void Initiate()
        {
            // Don't run this function more than once
            if (initiated)
            {
                // Guards against running twice, since each tray may initiate the other.
                return;
            }
            initiated = true;

            // We need a reference to the category manager
            interactionManager = GetComponent<BuilderInteractionManager>();
            SetCategoryCount();
            totalCategories = CategoriesCount;

            // We create tray instances differently if we have an other tray
            if (otherTray != null && otherTray != this)
            {
                otherTray.SetCategoryCount();
                otherTray.Initiate();
                // The shared array covers both trays; for example, 6 categories here and 5 on the
                // other tray give 11 slots.
                totalCategories = otherTray.CategoriesCount + CategoriesCount;
            }

            // Manager must know the sizes of trays it manages; an array the other tray already made
            // at this size holds its menus and is kept.
            if (interactionManager.trayHandler.menuTrays == null || interactionManager.trayHandler.menuTrays.Length != totalCategories)
                interactionManager.trayHandler.menuTrays = new BuilderTrayHandler.BuilderMenuTray[totalCategories];

            // Create the menus
            CreateMenus();
        }

        public virtual void CreateMenus()
        {
            // Make sure init has been called already.
            if (!initiated)
            {
                Initiate();
            }

            // Delete the old menus if any
            HelperChildren.DestroyAllChildren(layoutParent);

            foreach (BuilderTrayHandler.CategoryButtonInfo info in categoryButtonInfos)
            {
                // Create a client-controlled button in the layout.
                BuilderCategoryButton buttonInstance = Instantiate(categoryButtonPrefab, layoutParent);

                // Initialize the client-controlled button
                buttonInstance.icon.sprite = info.iconSprite;
                buttonInstance.gameObject.name = "CAT_" + info.categoryName;

                // Connect the client-controlled button to the manager
                buttonInstance.button.onClick.RemoveAllListeners();
                // Clearing listeners first keeps each button from firing ChangeTray more than
                // once.
                buttonInstance.button.onClick.AddListener(() => { interactionManager.ChangeTray(info.categoryName); });

                // Get the button instance we created.
                info.categoryButtonInstance = buttonInstance;

                // Setting Label Text
                SetLabelText(buttonInstance, info.categoryName);
            }

            for (int i = 0; i < categoryButtonInfos.Length; i++)
            {
                BuilderTrayHandler.CategoryButtonInfo info = categoryButtonInfos[i];

                // Create a menu object, which holds sets of items created by the client
                GameObject itemMenu = Instantiate(itemMenuPrefab, itemMenuParent);

                // Get the offset value via OtherTray
                int offsetValue = 0;
                if (otherTray)
                {
                    // The left tray fills the first slots; the right tray starts after the other
                    // tray's categories, at index 6 when the other tray has 6.
                    offsetValue = leftSide ? 0 : otherTray.CategoriesCount;
                }

                // Associate the menu with the category
                interactionManager.trayHandler.menuTrays[i + offsetValue] = new BuilderTrayHandler.BuilderMenuTray
                {
                    name = info.categoryName,
                    menuObject = itemMenu,
                    categoryInfo = info
                };

                // Offset the menu to the screen side
                RepositionItemMenu(itemMenu);

                // Name the itemMenu based on the category
                itemMenu.name = info.categoryName + "Menu";
                // Menus start hidden until their category is chosen.
                itemMenu.SetActive(false);
            }
        }

        /// <summary>
        /// Anchors a menu to the tray's inner edge and pushes it out by the platform offset,
        /// rightward for the left tray and leftward for the right tray.
        /// </summary>
        public virtual void RepositionItemMenu(GameObject itemMenu)
        {
            RectTransform rect = itemMenu.GetComponent<RectTransform>();
            float offset = DeviceUtils.isMobile() ? menuOffsetMobile : menuOffsetDesktop;
            if (leftSide)
            {
                rect.pivot = new Vector2(0f, 0.5f);
                rect.anchorMin = new Vector2(1f, 0.5f);
                rect.anchorMax = new Vector2(1f, 0.5f);
                rect.anchoredPosition = new Vector2(offset, 0f);
            }
            else
            {
                rect.pivot = new Vector2(1f, 0.5f);
                rect.anchorMin = new Vector2(0f, 0.5f);
                rect.anchorMax = new Vector2(0f, 0.5f);
                rect.anchoredPosition = new Vector2(-offset, 0f);
            }
        }

        // Set the content and visibility of the category label
        public virtual void SetLabelText(BuilderCategoryButton obj, string value)
        {
            TMP_Text legacyText = obj.GetComponentInChildren<TMP_Text>();

            if (TextBasedButtons)
            {
                // Underscores in category names become spaces in the label; for example, Tree_Top
                // is shown as Tree Top.
                legacyText.SetText(Regex.Replace(value, "_", " "));
                legacyText.gameObject.SetActive(true);
            }
            else if (legacyText)
            {
                legacyText.gameObject.SetActive(false);
            }
        }

        public void DisplayOnboardDemo(bool show)
        {
            // Uses whichever menu sits in slot 0 of the shared array.
            interactionManager.trayHandler.menuTrays[0].menuObject.SetActive(show);
        }

        // This function allows this script to work even without builderManager having been initialized.
        // Hard coded builderManager-specific values will have to be set directly in the Inspector.
        public virtual void SetCategoryCount()
        {
            CategoriesCount = categoryButtonInfos.Length;
        }
    }
}
