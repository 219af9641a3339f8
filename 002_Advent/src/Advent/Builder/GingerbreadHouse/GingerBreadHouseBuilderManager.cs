/*
 * Keeps the gingerbread-house placeables in a list whose index sets each sprite's draw order, so
 * list position and sortingOrder move together. Reordering, bringing to the top and removal all
 * work by swapping pairs through SwapPlaceables, which rewrites sortingOrder for both touched
 * slots as index + SortingStartNumber + sortingNumberOffset. Saving takes the offset off every
 * sprite and puts it back afterwards.
 */
using UnityEngine;

namespace Advent.Builder.GingerbreadHouse
{
    public class GingerBreadHouseBuilderManager : BuilderManager
    {
        public override void LayerModify(bool increase, GameObject editedObject)
        {
            int indexOfEditedObject = CurrentActivePlaceables.IndexOf(editedObject);
            // IndexOf returns -1 for an unknown object; the bounds check then ignores unknown
            // objects and moves past either end. Example: with 3 placeables, raising index 2 gives
            // 3, which is out of range, so nothing changes.
            int otherObjectIndex = increase ? indexOfEditedObject + 1 : indexOfEditedObject - 1;

            if (indexOfEditedObject < 0 || otherObjectIndex < 0 || otherObjectIndex >= CurrentActivePlaceables.Count)
            {
                return;
            }

            SwapPlaceables(indexOfEditedObject, otherObjectIndex);
        }

        public override void BringPlaceableToTopLayer(GameObject editedObject)
        {
            int indexOfEditedObject = CurrentActivePlaceables.IndexOf(editedObject);
            int topLayerIndex = CurrentActivePlaceables.Count - 1;

            if (indexOfEditedObject < 0 || indexOfEditedObject == topLayerIndex)
            {
                return;
            }

            // The edited object is swapped with the current top one instead of shifting the rest
            // down, so the former top item takes the edited object's old slot. Example: bringing A
            // up in [A,B,C] gives [C,B,A].
            SwapPlaceables(indexOfEditedObject, topLayerIndex);
        }

        public override void RemovePlaceable(GameObject objectToRemove)
        {
            int indexOfObjectToRemove = CurrentActivePlaceables.IndexOf(objectToRemove);

            if (indexOfObjectToRemove < 0)
            {
                return;
            }

            // Bubbling the removed object to the end keeps the order of everything after it,
            // moving each one down a slot and re-sorting it, so RemoveAt only drops the last slot.
            // Example: removing B from [A,B,C] gives [A,C,B], then [A,C].
            for (int i = indexOfObjectToRemove; i + 1 < CurrentActivePlaceables.Count; i++)
            {
                SwapPlaceables(i, i + 1);
            }

            CurrentActivePlaceables.RemoveAt(CurrentActivePlaceables.Count - 1);
            Destroy(objectToRemove);

            // Kept in step with the single entry removed from the list.
            currentSortingNumber--;
        }

        /// <summary>
        /// Some assets don't render correctly when their sorting order is too high, so we subtract a bit from their sorting order before saving to prevent them from rendering incorrectly in the preview.
        /// </summary>
        public override void SaveToFile()
        {
            // With no offset there is nothing to take off, so the base save runs as is.
            if (sortingNumberOffset == 0)
            {
                base.SaveToFile();
                return;
            }

            foreach (GameObject placeable in CurrentActivePlaceables)
            {
                SpriteRenderer renderer = placeable.GetComponent<SpriteRenderer>();
                renderer.sortingOrder -= sortingNumberOffset;
            }

            // The finally block restores the offset even if the save throws, so the live sprites
            // do not stay shifted.
            try
            {
                builderStorage.SaveToFile(this, jsonFilename);
            }
            finally
            {
                foreach (GameObject placeable in CurrentActivePlaceables)
                {
                    SpriteRenderer renderer = placeable.GetComponent<SpriteRenderer>();
                    renderer.sortingOrder += sortingNumberOffset;
                }
            }
        }

        private void SwapPlaceables(int firstIndex, int secondIndex)
        {
            GameObject firstPlaceable = CurrentActivePlaceables[firstIndex];
            CurrentActivePlaceables[firstIndex] = CurrentActivePlaceables[secondIndex];
            CurrentActivePlaceables[secondIndex] = firstPlaceable;

            SetSortingOrder(firstIndex);
            SetSortingOrder(secondIndex);
        }

        private void SetSortingOrder(int index)
        {
            CurrentActivePlaceables[index]
                .GetComponent<SpriteRenderer>()
                .sortingOrder = index + SortingStartNumber + sortingNumberOffset;
        }
    }
}
