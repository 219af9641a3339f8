/*
 * Slides a saved-level message into view when the data manager reports a successful save and
 * slides it back out once displayTime has run down. The message starts from y equal to its own
 * height, eases toward y 0 while the timer is positive, then eases back to its height.
 */
using UnityEngine;

namespace Advent.Tangrams {
    public class LevelSavedMessage : MonoBehaviour {
        private RectTransform rectTransform;
        public float speed = 0.5f;
        public float displayTime = 2f;

        private float displayTimer;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            TangramEditorDataManager.OnSuccessfullySavedLevel += DisplayMessage;
        }

        private void OnDestroy()
        {
            TangramEditorDataManager.OnSuccessfullySavedLevel -= DisplayMessage;
        }

        private void Update()
        {
            if (displayTimer > 0)
            {
                displayTimer -= Time.deltaTime;
            }

            // While the timer runs the target is 0, the shown position; afterwards it is the
            // rect's height, the hidden position.
            float goalY = displayTimer > 0 ? 0 : rectTransform.sizeDelta.y;
            // Each frame moves a fraction speed times deltaTime of the remaining distance, so with
            // speed 0.5 at 60 fps about 0.8% of the gap closes per frame, an easing that slows
            // near the goal.
            float lerpY = Mathf.Lerp(rectTransform.anchoredPosition.y, goalY, speed * Time.deltaTime);
            rectTransform.anchoredPosition = new Vector2(0, lerpY);
        }

        private void DisplayMessage()
        {
            rectTransform.anchoredPosition = new Vector2(0, rectTransform.sizeDelta.y);
            displayTimer = displayTime;
        }
    }
}
