/*
 * Runs the timed super reel minigame. A selected reward sets the meters' difficulty, speed and
 * height, then Show resets tries and time, re-places the meters and plays the intro tween, whose
 * completion turns the meters on. A hit hides the panel and reels in the reward, while misses use
 * up tries; running out of tries or time hides the panel and reports a failure. Both endings
 * dispatch the end event.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Advent.Core;

namespace Advent.Games.FishingGame
{
    public class SuperReel : MonoBehaviour
    {
        [Header("Super Reel")]
        [SerializeField] private RectTransform superReel;
        [SerializeField] private CanvasGroup superReelCG;
        [SerializeField] private HitArea hitArea;
        [SerializeField] private FishingMeter hitAreaMeter;
        [SerializeField] private FishingMeter fishMeter;

        [Header("Info Panel")]
        [SerializeField] private RectTransform superReelInfo;
        [SerializeField] private CanvasGroup superReelInfoCG;
        [SerializeField] private TextMeshProUGUI timeText;
        [SerializeField] private TextMeshProUGUI triesText;

        [Header("Super Reel Settings")]
        [SerializeField] private int maxAttempts = 3;
        [SerializeField] private int maxTime = 45;
        private int currentAttempts = 0;
        private float currentTime;
        /// <summary>
        /// Built once in Awake, kept alive and paused, so Show plays it forward and Hide rewinds
        /// the same tween.
        /// </summary>
        private Sequence sequence;

        /// <summary>
        /// Gates the timer, attempts and failure; Hide clears it, so a session's ending events go
        /// out once.
        /// </summary>
        private bool isTimerRunning;

        void Awake()
        {
            sequence = DOTween.Sequence();
            // From() slides each panel in from 50 units right of its current position; the info
            // panel starts 0.125 s later and finishes at about 0.71 s.
            sequence.Append(superReelCG.DOFade(1.0f, 0.625f).SetEase(Ease.OutCubic))
                .Join(superReel.DOAnchorPosX(superReel.anchoredPosition.x + 50, 0.625f, false).From().SetEase(Ease.OutCubic))
                .Insert(0.125f, superReelInfoCG.DOFade(1.0f, 0.5833f).SetEase(Ease.OutCubic))
                .Insert(0.125f, superReelInfo.DOAnchorPosX(superReelInfo.anchoredPosition.x + 50, 0.5833f, false).From().SetEase(Ease.OutCubic))
                .SetAutoKill(false)
                .Pause()
                .OnComplete(() =>
                {
                    ToggleFishingMeters(true);
                });
        }

        void Start()
        {
            superReelCG.alpha = 0.0f;
            superReelInfoCG.alpha = 0.0f;

            EventManager.instance.AddEventListener("FishingGame_Super_Reel_Reward_Selected", OnRewardSelected);
            EventManager.instance.AddEventListener("FishingGame_Super_Reel_Attempt", OnReelAttempt);
        }

        // Update is called once per frame
        void Update()
        {
            if (!isTimerRunning)
            {
                return;
            }

            currentTime = Mathf.Max(0.0f, currentTime - Time.deltaTime);
            UpdateTimeText();

            if (currentTime <= 0.0f)
            {
                FailSuperReel();
            }
        }

        void Show()
        {
            currentAttempts = maxAttempts;
            triesText.text = maxAttempts.ToString();
            // A negative maxTime becomes 0, which fails the session on the next frame.
            currentTime = Mathf.Max(0.0f, maxTime);
            isTimerRunning = true;
            UpdateTimeText();

            // The meters are re-rolled until they do not overlap, so an attempt cannot succeed
            // without moving. The tries are capped, since every placement may overlap.
            for (int tries = 0; tries < 100 && hitArea.checkHit(); tries++)
            {
                hitAreaMeter.RandomizeLocation();
                fishMeter.RandomizeLocation();
            }

            // The meters stay off during the intro tween and are switched on by its completion
            // callback.
            ToggleFishingMeters(false);
            sequence.PlayForward();
        }

        void Hide()
        {
            isTimerRunning = false;
            ToggleFishingMeters(false);
            sequence.PlayBackwards();
        }

        private void OnReelAttempt(object e)
        {
            if (!isTimerRunning)
            {
                return;
            }

            if (hitArea.checkHit())
            {
                Hide();
                // The reel goes first so the game manager lands the reward while its bite is still
                // set; the end event then returns the reel button to normal mode.
                EventManager.instance.DispatchEvent("FishingGame_Reel", true);
                EventManager.instance.DispatchEvent("FishingGame_Super_Reel_Hit", null);
                EventManager.instance.DispatchEvent("FishingGame_End_Super_Reel", null);
            }
            else
            {
                // Example with 3 tries: misses leave 2 and then 1, and the third miss reaches 0
                // and fails without playing the miss sound.
                currentAttempts--;

                if (currentAttempts <= 0)
                {
                    FailSuperReel();
                    return;
                }

                triesText.text = currentAttempts.ToString();

                EventManager.instance.DispatchEvent("FishingGame_Super_Reel_Miss", null);
            }
        }


        /// <summary>
        /// The payload is cast directly, so it must be a FishableObject; the meters take its
        /// settings before Show starts the session.
        /// </summary>
        private void OnRewardSelected(object e)
        {
            var fishableObject = (FishableObject)e;

            fishMeter.difficulty = fishableObject.difficulty;
            fishMeter.maxSpeed = fishableObject.meterSpeed;
            hitAreaMeter.SetHeight(fishableObject.meterHeight);

            Show();
        }

        private void ToggleFishingMeters(bool active)
        {
            hitAreaMeter.isActive = active;
            fishMeter.isActive = active;
        }

        private void UpdateTimeText()
        {
            // Rounds up, so 0.2 s left still reads ":1" and ":0" appears only at exactly zero.
            timeText.text = ":" + Mathf.CeilToInt(currentTime).ToString();
        }

        private void FailSuperReel()
        {
            // Returns at once if a hit or earlier failure already ended the session, so its events
            // are not sent twice.
            if (!isTimerRunning)
            {
                return;
            }

            Hide();
            // The game manager answers the failure by clearing the bite and dispatching an empty
            // reel.
            EventManager.instance.DispatchEvent("FishingGame_Fail_Super_Reel", null);
            EventManager.instance.DispatchEvent("FishingGame_End_Super_Reel", null);
        }

        private void OnDestroy()
        {
            EventManager.instance.RemoveEventListener("FishingGame_Super_Reel_Reward_Selected", OnRewardSelected);
            EventManager.instance.RemoveEventListener("FishingGame_Super_Reel_Attempt", OnReelAttempt);
        }
    }
}
