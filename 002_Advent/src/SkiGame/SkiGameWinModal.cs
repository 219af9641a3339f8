/*
 * End-of-game modal that writes the high score and current score, then shows itself. showModal
 * also fades its CanvasGroup from transparent to opaque after a delay. showModalImmediate, which
 * the award modal's back button calls, shows it without the fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Advent.Core;

namespace SkiGame
{
    public class SkiGameWinModal : BasicModal
    {
        public float waitTime;

        public TMP_Text highScoreLine;

        public override void showModal()
        {
            showModalImmediate();
            StartCoroutine(showEndGameCanvasGroup(GetComponent<CanvasGroup>()));
        }

        public void showModalImmediate()
        {
            highScoreLine.text = $"High Score: {SkiGameSaveDataController.saveData.highScore}  |  Score: {SkiGameController.instance.gameState.score}";
            base.showModal();
        }

        /// <summary>
        /// The alpha is set to 0 at once, before the wait, so the modal stays invisible during the
        /// delay.
        /// </summary>
        public IEnumerator showEndGameCanvasGroup(CanvasGroup cg, float waitTimeOverride = -1f, float fadeDurationOverride = -1f)
        {
            cg.alpha = 0f;

            if (waitTimeOverride < 0f)
            {
                yield return new WaitForSeconds(waitTime);
            } else
            {   yield return new WaitForSeconds(waitTimeOverride); }

            // Negative overrides fall back to defaults: waitTime for the delay and 1 second for
            // the fade. Overrides of 0.5 and 2 wait half a second, then fade over 2 seconds.
            float dur = fadeDurationOverride < 0 ? 1f : fadeDurationOverride;
            DG.Tweening.DOTweenModuleUI.DOFade(cg, 1f, dur);
        }

    }

}
