using UnityEngine;

namespace Advent.Builder.GingerbreadHouse
{
    public class GingerBreadHouseBuilderTrayHandler : BuilderTrayHandler
    {
        // This doesn't close the tray when the same category is pressed again. It was breaking the border button if they closed accidentally.
        public override void UpdateToggleTrayButton(bool showButtonOn, string category, GameObject tb)
        {
            // Child 0 of a tray button is taken as its "on" indicator.
            HelperChildren.GetChildren(tb)[0].SetActive(showButtonOn);
            if (showButtonOn)
            {
                // Only the previous button for this category is turned off, and only if it is a
                // different button.
                if (categoryToggleButtons.ContainsKey(category) && categoryToggleButtons[category] != null && categoryToggleButtons[category] != tb)
                    HelperChildren.GetChildren(categoryToggleButtons[category])[0].SetActive(false);
                // The last button turned on owns the category.
                categoryToggleButtons[category] = tb;
            }
            else
            {
                categoryToggleButtons[category] = null;
            }
        }
    }
}
