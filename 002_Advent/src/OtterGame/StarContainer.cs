/*
 * Controls one star image in a rating row. Hiding deactivates it. Showing reactivates it from
 * clear, fades it to white and punches its scale over showStarAnimationDuration. The image comes
 * from the inspector or else from the first child Image, inactive ones included, and both calls do
 * nothing when none is found.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace OtterGame
{
    public class StarContainer : MonoBehaviour
    {
        [SerializeField] private Image star;
        public float showStarAnimationDuration = 0.25f;

        private void Awake()
        {
            if (star == null)
            {
                star = GetComponentInChildren<Image>(true);
            }
        }
        
        public void HideStar()
        {
            EnsureStarReference();
            if (star == null)
            {
                return;
            }

            star.gameObject.SetActive(false);
        }

        public void ShowStar()
        {
            EnsureStarReference();
            if (star == null)
            {
                return;
            }

            star.color = Color.clear;
            star.gameObject.SetActive(true);

            star.DOColor(Color.white, showStarAnimationDuration);
            // The punch of 1.02 per axis is added to the current scale and runs slightly longer
            // than the fade, e.g. 0.255 s against 0.25 s.
            star.transform.DOPunchScale(Vector3.one * 1.02f, showStarAnimationDuration * 1.02f, 10, 1f).SetEase(Ease.OutBack);        
        }

        private void EnsureStarReference()
        {
            if (star != null)
            {
                return;
            }

            // Runs when the star is needed before Awake has filled it or after the reference was
            // lost.
            star = GetComponentInChildren<Image>(true);
        }
    }
}
