using Advent.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams
{
    /// <summary>
    /// Controller for workin with a collection of tan pieces.
    /// </summary>
    public class TangramPieceController : MonoBehaviour
    {

        /// <summary>
        /// The tans that are on the group. NOTE: The first element in this list has display priority below the remaining tans. Reorder the tans to prioritize showing the tan over others.
        /// </summary>
        public List<Tan> tans;
        public Tan puzzle;

        public TangramSnapHelper snapHelper;
        public TanPoolManager tanPoolManager;

        // Update is called once per frame
        void Update()
        {
            SortTanSprites();
        }

        /// <summary>
        /// Updates the sprite order of each sprite in the list of tans such that the first one can appear behind the rest(Acts like stacking cards.)
        /// </summary>
        public void SortTanSprites()
        {
            // The last tan gets order 0 and each earlier one two less, so with three tans the
            // orders are -4, -2 and 0.
            for (int i = tans.Count - 1; i >= 0; i--)
            {
                tans[i].SetSpriteOrderInLayer(-(((tans.Count - 1) - i)) * 2);
            }
        }

        /// <summary>
        /// Moves the given tan to the front, at the end of the list.
        /// </summary>
        /// <param name="tan"></param>
        public void MoveTanToTop(Tan tan)
        {
            MoveTansToTop(new Tan[] { tan });
        }

        /// <summary>
        /// Moves the given range of tans to front, if they exist in the list of tans. Preserves the order of the range in the list.
        /// </summary>
        /// <param name="selectedTans"></param>
        public void MoveTansToTop(IList<Tan> selectedTans)
        {
            // If any tan is missing from the list, the whole call does nothing, so the order is
            // never half changed.
            foreach (Tan tan in selectedTans)
            {
                int index = tans.IndexOf(tan);
                if (index == -1) // Not in list
                {
                    return;
                }
            }
            foreach(Tan tan in selectedTans)
            {
                tans.Remove(tan);
            }
            // The selected tans are added back in the order given, so they keep their order among
            // themselves above the rest.
            tans.AddRange(selectedTans);
        }

        /// <summary>
        /// Returns a list containing all the tans, plus the puzzle.
        /// </summary>
        /// <returns></returns>
        public List<Tan> GetAllTansAndPuzzle()
        {
            List<Tan> allTans = new List<Tan>();
            allTans.AddRange(tans);
            if (puzzle)
            {
                allTans.Add(puzzle);
            }
            return allTans;
        }

        /// <summary>
        /// Gets the Tan (if any) at the given point in world space, if that tan is interactable.
        /// </summary>
        /// <param name="point"></param>
        public Tan GetTanAtPoint(Vector3 point)
        {
            // O(n), but I don't know any way to speed this up if the tans cannot be guaranteed to be sorted in any way. Most tangram games I see generally only have a couple pieces, making this a non issue.

            tempTanBuffer.Clear();
            foreach (Tan tan in tans)
            {
                if (tan.interactable)
                {
                    // The inner polygon is only tested when the outer polygon is missing or misses
                    // the point.
                    if (tan.polygon && tan.polygon.OverlapPoint(point))
                    {
                        tempTanBuffer.Add(tan);
                    }
                    else if (tan.innerPolygon && tan.innerPolygon.OverlapPoint(point))
                    {
                        tempTanBuffer.Add(tan);
                    }
                }
            }

            if (tempTanBuffer.Count == 0)
            {
                return null;
            }
            else
            {
                // The list is scanned from the end so the topmost tan under the point wins when
                // several overlap.
                for (int i = tans.Count - 1; i >= 0; i--)
                {
                    if (tempTanBuffer.Contains(tans[i]))
                    {
                        return tans[i];
                    }
                }
                return null;
            }
        }
        public int GetTanIndex(Tan tan)
        {
            return tans.IndexOf(tan);
        }

        /// <summary>
        /// Gets the list of unique interactable Tans overlapped by the box spanning the two given corners.
        /// Tans are un-ordered. 
        /// </summary>
        /// <param name="boxCorner"></param>
        /// <param name="boxOppositeCorner"></param>
        /// <returns></returns>
        public Tan[] GetTansInsideBox(Vector3 boxCorner, Vector3 boxOppositeCorner)
        {
            // Absolute size keeps the box valid whichever corner the drag started from.
            Vector3 boxDims = boxCorner - boxOppositeCorner;
            Collider2D[] overlaps = Physics2D.OverlapBoxAll(Vector2.Lerp(boxCorner, boxOppositeCorner, 0.5f), new Vector2(Mathf.Abs(boxDims.x), Mathf.Abs(boxDims.y)), 0);

            HashSet<Tan> tanHits = new HashSet<Tan>();
            foreach (Collider2D col in overlaps)
            {
                Tan tan = col.gameObject.GetComponent<Tan>();
                // Colliders of non-interactable tans, or of tans not in this group such as the
                // puzzle outline, are skipped.
                if (tan && tan.interactable && tans.Contains(tan))
                {
                    tanHits.Add(tan);
                }
            }
            Tan[] tanArray = new Tan[tanHits.Count];
            int i = 0;
            foreach (Tan tan in tanHits)
            {
                tanArray[i++] = tan;
            }
            return tanArray;
        }

        /// <summary>
        /// Shifts all the tans in the group so that the center of their bounding box is at (0, 0). Returns the offset to the tans via the out parameter.
        /// </summary>
        /// <param name="offset"></param>
        public void RecenterTans(out Vector3 offset)
        {
            BoundingBox bb = TangramUtils.GetBoundingBoxContainingTans(tans);

            // The tans move by the negative of the bounding box center, so a center at (3, -2)
            // gives an offset of (-3, 2).
            offset = -bb.center;

            foreach (var tan in tans)
            {
                tan.transform.position += offset;
            }
        }

        /// <summary>
        /// Flips the given list of tans horizontally.
        /// </summary>
        /// <param name="flipTans"></param>
        public void FlipTans(IList<Tan> flipTans, BoundingBox box = null)
        {
            if (flipTans.Count <= 0)
            {
                return;
            }
            else if (flipTans.Count == 1)
            {
                flipTans[0].Flip();
                return;
            }
            if (box == null)
            {
                box = TangramUtils.GetBoundingBoxContainingTans(flipTans);
            }

            foreach (Tan tan in flipTans)
            {
                tan.Flip();
                // Each tan's offset from the box center is mirrored across the box's local up
                // axis, so the group flips horizontally about the center.
                Vector3 distFromCenter = Vector3.Reflect(box.center - tan.transform.position, box.rotation * Vector3.up);
                tan.transform.position = box.center + distFromCenter;
            }
        }

        /// <summary>
        /// This list is reused by GetTanAtPoint to avoid a new allocation per call, so that method
        /// must not be called again while it runs.
        /// </summary>
        private List<Tan> tempTanBuffer = new List<Tan>();
    }
}
