/*
 * Shows a timed on-screen message after each fishing attempt. Start builds one reusable DOTween
 * sequence and subscribes to the catch-notification and super-reel-failure events. OnFishCaught
 * builds the text from the event's caught object and journal record, sends fish, treasure and
 * rubbish to their own builders, and replays the sequence. A received super-reel failure only
 * changes the message for an empty catch. CatchNotificationEvent carries the caught object and its
 * updated journal record to the listener.
 */
using Advent.Core;
using Advent.Core.Books;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Advent.Games.FishingGame
{
    public class CatchNotification : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI notificationText;
        [SerializeField]
        private FishingGameCatalog fishingCatalog;

        [Header("Animation Settings")]
        [SerializeField]
        private float displayTime = 3.5f;

        /// <summary>
        /// GetRandomComment picks from these arrays at random, so each array that can be reached
        /// needs at least one line.
        /// </summary>
        [Header("Comments")]
        [SerializeField]
        private string[] noCatchComments;
        [SerializeField]
        private string[] lostCatchComments;
        [SerializeField]
        private string[] smallCatchComments;
        [SerializeField]
        private string[] mediumCatchComments;
        [SerializeField]
        private string[] largeCatchComments;
        [SerializeField]
        private string[] treasureComments;
        [SerializeField]
        private string[] christmasComments;
        [SerializeField]
        private string[] rubbishComments;

        /// <summary>
        /// Set by the FishingGame_Fail_Super_Reel event and read only when the notification carries
        /// no caught object.
        /// </summary>
        private bool failedSuperReel;
        private Sequence sequence;

        private RectTransform rect;
        private CanvasGroup cg;

        void Start()
        {
            // A CanvasGroup is added if absent so the fade has an alpha to animate.
            cg = gameObject.GetComponent<CanvasGroup>();
            if (cg == null)
            {
                cg = gameObject.AddComponent<CanvasGroup>();
            }

            // Starts hidden so nothing shows before the first Show.
            cg.alpha = 0;

            rect = gameObject.GetRectTransform();

            // The panel fades in over 0.5 s while From() makes it rise from 30 units below its set
            // position, holds for displayTime, then fades out over 0.5 s, 4.5 s in all by default.
            // AutoKill off keeps the sequence alive for reuse, and Pause stops it from playing at
            // Start.
            sequence = DOTween.Sequence()
                            .Append(cg.DOFade(1.0f, 0.5f).SetEase(Ease.OutBack))
                            .Join(rect.DOAnchorPosY(rect.anchoredPosition.y - 30.0f, 0.5f).From().SetEase(Ease.OutBack))
                            .AppendInterval(displayTime)
                            .Append(cg.DOFade(0.0f, 0.5f).SetEase(Ease.OutBack))
                            .SetAutoKill(false)
                            .Pause();

            // Subscribe to events
            EventManager.instance.AddEventListener("FishingGame_Catch_Notification", OnFishCaught);
            EventManager.instance.AddEventListener("FishingGame_Fail_Super_Reel", OnSuperReelFail);
        }

        void OnFishCaught(object e)
        {
            // The cast throws if the event holds any other type. A null event, or one with no
            // caught object, is treated as an attempt that landed nothing.
            CatchNotificationEvent notifEvent = (CatchNotificationEvent)e;

            string comment = "";
            if (notifEvent != null && notifEvent.caughtObject != null)
            {
                CaughtObject caughtObject = notifEvent.caughtObject;
                if (caughtObject.caughtObject.ObjectType == FishableObjectType.FISH)
                {
                    comment = GetFishComment(caughtObject, notifEvent.caughtObjectData);
                }
                else if (caughtObject.caughtObject.ObjectType == FishableObjectType.TREASURE)
                {
                    comment = GetTreasureComment(caughtObject.caughtObject);
                }
                else
                {
                    comment = GetRubbishComment(caughtObject.caughtObject);
                }

                // Each builder ends its text with a newline, so this line follows it. A fish
                // missing from the catalog returns empty text, which leaves only this line.
                comment += "Details in my fishing journal.";
            }
            else
            {
                // After a super-reel failure has been received, an empty catch uses the lost-catch
                // lines instead of the no-catch lines.
                if (failedSuperReel)
                {
                    comment = GetRandomComment(lostCatchComments);
                }
                else
                {
                    comment = GetRandomComment(noCatchComments);
                }
            }

            SetComment(comment);
            Show();
        }

        /// <summary>
        /// Builds the name line, a size remark, an optional record note and the measurements.
        /// caughtObjectData is the journal record already updated with this catch, so equality
        /// means the catch set or tied that record. On a first catch the record is built from this
        /// catch, so the note is "Best length and weight!".
        /// </summary>
        private string GetFishComment(CaughtObject reward, JournalSaveData caughtObjectData)
        {
            string result = "";

            // Null when the name is not in the catalog's fish list, and then the comment is empty.
            FishSize? fishSize = fishingCatalog.GetFishSize(reward);
            if (!fishSize.HasValue)
            {
                return result;
            }

            result = $"You caught a {reward.caughtObject.name}!\n";
            // These two names take "an" instead of "a".
            if (reward.caughtObject.name == "Arctic Char" || reward.caughtObject.name == "European Bullhead")
            {
                result = $"You caught an {reward.caughtObject.name}!\n";
            }

            if (fishSize.HasValue)
            {
                switch (fishSize)
                {
                    case FishSize.LARGE:
                        result += GetRandomComment(largeCatchComments);
                        break;

                    case FishSize.MEDIUM:
                        result += GetRandomComment(mediumCatchComments);
                        break;

                    case FishSize.SMALL:
                        result += GetRandomComment(smallCatchComments);
                        break;
                }
            }

            result += "\n";

            // Example: the record is 42 cm and 3.1 kg and the catch is 42 cm and 2.8 kg, so only
            // "Best length!" is added.
            if (reward.length == caughtObjectData.bestLength && reward.weight == caughtObjectData.bestWeight)
            {
                result += $"Best length and weight! ";
            }
            else if (reward.length == caughtObjectData.bestLength)
            {
                result += $"Best length! ";
            }
            else if (reward.weight == caughtObjectData.bestWeight)
            {
                result += $"Best weight! ";
            }

            // Example line: "42 cm | 2.8 kg".
            result += $"{reward.length} cm | {reward.weight} kg\n";

            return result;
        }

        private string GetTreasureComment(FishableObject reward)
        {
            string result = $"You caught ";
            // The checks use Contains, so any name holding the phrase matches. Gnome and pottery
            // items are reported as a piece rather than by their full name.
            if (reward.name.Contains("Wastwater Gnome"))
            {
                result += $"a piece of a Wastwater Gnome!\n";
            }
            else if (reward.name.Contains("Roman Britain Pottery"))
            {
                result += $"a piece of Roman Britain Pottery!\n";
            }
            else if (reward.name.Contains("Antique") || reward.name.Contains("Ornament"))
            {
                result += $"an {reward.name}!\n";
            }
            else
            {
                result += $"a {reward.name}!\n";
            }

            // Ornaments and tree-toppers get the Christmas lines; every other treasure gets the
            // general treasure lines.
            if (reward.name.Contains("Ornament") || reward.name.Contains("Tree-topper"))
            {
                result += GetRandomComment(christmasComments);
            }
            else
            {
                result += GetRandomComment(treasureComments);
            }

            result += "\n";

            return result;
        }

        private string GetRubbishComment(FishableObject trash)
        {
            return $"You caught a {trash.name}!\n" + GetRandomComment(rubbishComments) + "\n";
        }

        private void Show()
        {
            // Restart rewinds to the start, so a new notification during one still showing cuts it
            // off and begins again.
            sequence.Restart();
            sequence.PlayForward();
        }

        private void OnSuperReelFail(object e)
        {
            failedSuperReel = true;
        }

        private void SetComment(string comment)
        {
            notificationText.text = comment;
        }

        private string GetRandomComment(string[] comments)
        {
            // The integer Random.Range excludes its maximum, so any index from 0 to Length-1 can
            // come up. An empty array gives Range(0, 0), which returns 0, and the index then
            // throws.
            return comments[Random.Range(0, comments.Length)];
        }

        private void OnDestroy()
        {
            // Removes both listeners so the event manager no longer calls into the destroyed
            // component.
            EventManager.instance.RemoveEventListener("FishingGame_Catch_Notification", OnFishCaught);
            EventManager.instance.RemoveEventListener("FishingGame_Fail_Super_Reel", OnSuperReelFail);
        }
    }

    /// <summary>
    /// Notification payload that FishingGameJournalManager.AddJournalEntry builds after updating
    /// the journal record.
    /// </summary>
    public class CatchNotificationEvent
    {
        public CaughtObject caughtObject;
        public JournalSaveData caughtObjectData;

        public CatchNotificationEvent(CaughtObject reward, JournalSaveData entry)
        {
            caughtObject = reward;
            caughtObjectData = entry;
        }
    }
}
