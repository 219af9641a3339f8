/*
 * Shows the animation object matching the loaded tangram level, using the level index from
 * LevelsManager's static events as an index into the animations list. Every animation is hidden
 * first on start-up, on load and on unload, so the loaded level's animation is the only one shown;
 * completing a level starts that level's fade-in.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams
{
    public class TangramLevelAnimator : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private List<TangramLevelAnimation> animations = new();

        [Header("Tweakables")]
        [SerializeField] private float individualFadeInDuration = 0.5f;

        private void Awake()
        {
            HideAllAnimations();

            // The events are static, so the handlers are removed in OnDestroy to stop calls into a
            // destroyed component.
            LevelsManager.OnLevelLoaded += LevelsManager_OnLevelLoaded;
            LevelsManager.OnLevelUnloaded += LevelsManager_OnLevelUnloaded;
            LevelsManager.OnLevelCompleted += LevelsManager_OnLevelCompleted;
        }

        private void OnDestroy()
        {
            LevelsManager.OnLevelLoaded -= LevelsManager_OnLevelLoaded;
            LevelsManager.OnLevelUnloaded -= LevelsManager_OnLevelUnloaded;
            LevelsManager.OnLevelCompleted -= LevelsManager_OnLevelCompleted;
        }

        private void LevelsManager_OnLevelLoaded(TangramLevel level, int index)
        {
            HideAllAnimations();
            // The list must hold an entry for every level index; a shorter list throws here.
            animations[index].Load();
        }

        private void LevelsManager_OnLevelUnloaded(TangramLevel level, int index)
        {
            HideAllAnimations();
        }

        private void LevelsManager_OnLevelCompleted(TangramLevel level, int index)
        {
            animations[index].FadeIn(individualFadeInDuration);
        }

        private void HideAllAnimations()
        {
            animations.ForEach(a =>
            {
                if (!a)
                {
                    return;
                }

                a.Hide();
            });
        }
    }
}
