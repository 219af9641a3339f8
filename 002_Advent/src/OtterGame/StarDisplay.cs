/*
 * Reveals a star rating one star at a time. ShowStars cancels any reveal in progress and starts a
 * coroutine that hides every container, waits initialDelay, then shows the first starCount
 * containers in list order. A pause of starShowDelay follows each star, or one frame when that
 * delay is zero or less. The container list comes from the inspector or, if empty, from every
 * child StarContainer, inactive ones included. It is filled on Awake and checked again before each
 * use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace OtterGame
{
    public class StarDisplay : MonoBehaviour
    {
        public List<StarContainer> starContainers;
        public float initialDelay = 0.5f;
        public float starShowDelay = 0.15f;

        private Coroutine showStarsCoroutine;
        
        private void Awake()
        {
            Setup();
        }

        private void Setup()
        {
            if (starContainers == null || starContainers.Count == 0)
            {
                GetStarContainers();
            }
        }

        public void GetStarContainers()
        {
            starContainers = new List<StarContainer>(GetComponentsInChildren<StarContainer>(true));
        }

        public void ShowStars(int starCount)
        {
            if (starContainers == null || starContainers.Count == 0)
            {
                GetStarContainers();
            }

            // Stopping the earlier reveal keeps two coroutines from interleaving ShowStar on the
            // same containers.
            if (showStarsCoroutine != null)
            {
                StopCoroutine(showStarsCoroutine);
            }

            showStarsCoroutine = StartCoroutine(ShowStarsRoutine(starCount));
        }

        private IEnumerator ShowStarsRoutine(int starCount)
        {
            if (starContainers == null || starContainers.Count == 0)
            {
                GetStarContainers();
                if (starContainers == null || starContainers.Count == 0)
                {
                    yield break;
                }

                // After a late lookup, waits one frame before hiding the stars.
                yield return null;
            }

            HideAllStars();

            yield return new WaitForSeconds(initialDelay);

            // The list is indexed directly, so starCount must not exceed its size. Null entries
            // are skipped but still take a pause, e.g. 3 stars with the defaults appear at 0.5,
            // 0.65 and 0.8 s.
            for (int i = 0; i < starCount; i++)
            {
                StarContainer starContainer = starContainers[i];
                if (starContainer != null)
                {
                    starContainer.ShowStar();
                }

                if (starShowDelay > 0f)
                {
                    yield return new WaitForSeconds(starShowDelay);
                }
                else
                {
                    yield return null;
                }
            }

            // Cleared only when the reveal runs to the end. A stopped run leaves its handle, which
            // the next StopCoroutine call tolerates.
            showStarsCoroutine = null;
        }

        private void HideAllStars()
        {
            if (starContainers == null || starContainers.Count == 0)
            {
                GetStarContainers();
            }

            foreach (StarContainer starContainer in starContainers)
            {
                if (starContainer != null)
                {
                    starContainer.HideStar();
                }
            }
        }
    }

}
