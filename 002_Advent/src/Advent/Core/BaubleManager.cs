using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// The baubles of the main scene: zoomed in they show their close-up look, zoomed out the
    /// overview (with its depth-of-field backdrop).
    /// </summary>
    public class BaubleManager : MonoBehaviour
    {
        public bool IsZoomed;

        [SerializeField]
        private List<GameObject> showWhenZoomed = new List<GameObject>();
        [SerializeField]
        private List<GameObject> showWhenNotZoomed = new List<GameObject>();

        /// <summary>
        /// Shows the set that matches IsZoomed and hides the other.
        /// </summary>
        public void ZoomBaubleToggle()
        {
            foreach (GameObject g in showWhenZoomed)
            {
                g.SetActive(IsZoomed);
            }
            foreach (GameObject g in showWhenNotZoomed)
            {
                g.SetActive(!IsZoomed);
            }
        }
    }
}
