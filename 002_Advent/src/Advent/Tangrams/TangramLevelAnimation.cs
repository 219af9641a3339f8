/*
 * Holds the sprites shown for one tangram level: backgrounds that appear with the level and
 * fade-in sprites revealed one after another. Lists left empty in the inspector are filled from
 * direct children named exactly Background or FadeIn that carry a SpriteRenderer. Load shows the
 * backgrounds and hides the fade-ins at zero alpha, FadeIn plays them in order, and Hide turns
 * everything off.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Advent.Tangrams
{
    /// <summary>
    /// Awake also runs in edit mode, so the lists can be filled outside play mode.
    /// </summary>
    [ExecuteAlways]
    public class TangramLevelAnimation : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private List<SpriteRenderer> backgrounds = new();
        [SerializeField] private List<SpriteRenderer> fadeIns = new();

        private void Awake()
        {
            // Auto-fill only happens when both lists are empty; filling either one by hand turns
            // it off.
            if (fadeIns.Count != 0 || backgrounds.Count != 0)
            {
                return;
            }

            foreach (Transform child in transform)
            {
                SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();

                if (spriteRenderer == null)
                {
                    continue;
                }

                if (child.gameObject.name == "Background")
                {
                    backgrounds.Add(spriteRenderer);
                }
                else if (child.gameObject.name == "FadeIn")
                {
                    fadeIns.Add(spriteRenderer);
                }
            }
        }

        public void Load()
        {
            backgrounds.ForEach(b => { b.gameObject.SetActive(true); });
            fadeIns.ForEach(fi =>
            {
                fi.gameObject.SetActive(false);
                fi.color = new Color(1, 1, 1, 0);
            });

            gameObject.SetActive(true);
        }

        public void FadeIn(float individualDuration = 0.5f)
        {
            fadeIns.ForEach(fi =>
            {
                fi.color = new Color(1, 1, 1, 0);
                fi.gameObject.SetActive(true);
            });

            Sequence seq = DOTween.Sequence();
            foreach (SpriteRenderer s in fadeIns)
            {
                // Append chains the fades, so with three sprites at 0.5 s each the last one
                // finishes at 1.5 s.
                seq.Append(s.DOColor(Color.white, individualDuration));
            }
        }

        public void Hide()
        {
            backgrounds.ForEach(b =>
            {
                // The Unity null check skips renderers that have been destroyed.
                if (!b)
                {
                    return;
                }

                b.gameObject.SetActive(false);
            });

            fadeIns.ForEach(fi =>
            {
                if (!fi)
                {
                    return;
                }

                // DOKill stops a fade still in progress so it cannot go on changing a sprite after
                // it is hidden.
                fi.DOKill();
                fi.gameObject.SetActive(false);
                fi.color = new Color(1, 1, 1, 0);
            });

            gameObject.SetActive(false);
        }
    }
}
