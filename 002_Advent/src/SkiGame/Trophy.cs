/*
 * Variant of the present indicator that turns opaque once the number of earned achievements
 * reaches achievementCountThreshold, and shows its sparkle particles only in that state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SkiGame
{
    public class Trophy : PresentCollectedIndicator
    {
        public int achievementCountThreshold;
        public ParticleSystem sparkles;

        public override void UpdateState()
        {
            if (sprite == null)
            {

                sprite = GetComponent<Image>();
            }

            // At or above the threshold counts, so threshold 3 with 3 achievements is already
            // opaque.
            bool opaque = SkiGameAchievementAnalyzer.GetNumberOfAchievements() >= achievementCountThreshold;
            sprite.color = opaque ? opaqueColor : hiddenColor;

            if (sparkles)
            {
                sparkles.gameObject.SetActive(opaque);
            }
        }
    }
}
