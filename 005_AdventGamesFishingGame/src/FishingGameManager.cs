/*
 * Runs the fishing loop from cast to catch. A cast starts a coroutine that waits a random time,
 * rolls for a bite and re-rolls after each miss; the bite event that follows then hooks the line.
 * A reel either comes up empty and stops the wait, or picks a catch by weighted odds (or takes the
 * reward chosen when a super reel started) and gives a fish a random length and weight. When the
 * catch animation completes, the catch goes into the journal, or a catch notification is sent if
 * nothing was caught.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Advent.Core;

namespace Advent.Games.FishingGame
{
    public class FishingGameManager : MonoBehaviour
    {
        [SerializeField] private FishingGameAnimationManager animationManager;
        [SerializeField] private FishingGameJournalManager journalManager;
        [SerializeField] private FishingGameCatalog fishingCatalog;

        /// <summary>
        /// Set by PrepareCatch and cleared by Cast; if it is still null when the catch completes, a
        /// notification is sent instead of a journal entry.
        /// </summary>
        private CaughtObject caughtObject;

        [Header("Fish Settings")]
        [SerializeField] private float minWaitForFishBite = 5f;
        [SerializeField] private float maxWaitForFishBite = 15f;
        /// <summary>
        /// Percent chance, 0 to 100, that a finished wait ends in a bite; the roll is compared with
        /// &lt;=, so 80 bites on any roll from 0 to 80.
        /// </summary>
        [SerializeField] private float fishBiteOdds = 80f;
        /// <summary>
        /// Added only to the first wait after a cast, so with the defaults the first bite roll
        /// comes 11.25 to 21.25 seconds after casting.
        /// </summary>
        private float castAnimationTime = 6.25f; // Animation always takes 6.25s

        private bool hasFishBite;
        private bool waitingForFishBite = false;
        private IEnumerator waitForBiteHandler = null;
        private FishableObject pendingSuperReelReward;

        void Awake()
        {
            EventManager.instance.AddEventListener("FishingGame_Cast", Cast);
            EventManager.instance.AddEventListener("FishingGame_Reel", Reel);
            EventManager.instance.AddEventListener("FishingGame_Start_Super_Reel", this.OnSuperReelStart);
            EventManager.instance.AddEventListener("FishingGame_Fail_Super_Reel", OnSuperReelFail);
            EventManager.instance.AddEventListener("FishingGame_Fish_Bite", OnBite);
            EventManager.instance.AddEventListener("FishingGame_Catch_Complete", OnFishCaught);
        }

        void OnDestroy()
        {
            EventManager.instance.RemoveEventListener("FishingGame_Cast", Cast);
            EventManager.instance.RemoveEventListener("FishingGame_Reel", Reel);
            EventManager.instance.RemoveEventListener("FishingGame_Start_Super_Reel", this.OnSuperReelStart);
            EventManager.instance.RemoveEventListener("FishingGame_Fail_Super_Reel", OnSuperReelFail);
            EventManager.instance.RemoveEventListener("FishingGame_Fish_Bite", OnBite);
            EventManager.instance.RemoveEventListener("FishingGame_Catch_Complete", OnFishCaught);
        }

        /// <summary>
        /// A null object leaves caughtObject as Cast left it, null, so the completed catch only
        /// raises a notification.
        /// </summary>
        public void PrepareCatch(FishableObject fishableObject)
        {
            if (fishableObject == null)
            {
                return;
            }

            if (fishableObject.ObjectType == FishableObjectType.FISH)
            {
                caughtObject = GetUniqueFish((FishDefinition)fishableObject);
            }
            else
            {
                caughtObject = new CaughtObject(fishableObject, 0f, 0f);
            }

            animationManager.SetCatch(fishableObject);
        }

        /// <summary>
        /// With isNew set, keeps only fish and treasure whose name the journal has not recorded;
        /// otherwise keeps them all. Rubbish is never eligible, each eligible object is equally
        /// likely, and null is returned when none qualifies.
        /// </summary>
        private FishableObject GetNewFishableObjectUnweighted(bool isNew)
        {
            List<FishableObject> eligibleObjects = new List<FishableObject>();

            foreach (FishDefinition fish in fishingCatalog.fishes)
            {
                if (!journalManager.HasObtained(fish.name) || !isNew)
                {
                    eligibleObjects.Add(fish);
                }
            }

            foreach (TreasureDefinition treasure in fishingCatalog.treasures)
            {
                if (!journalManager.HasObtained(treasure.name) || !isNew)
                {
                    eligibleObjects.Add(treasure);
                }
            }

            if (eligibleObjects.Count == 0)
            {
                return null;
            }

            return eligibleObjects[UnityEngine.Random.Range(0, eligibleObjects.Count)];
        }

        /// <summary>
        /// Picks a category first, then an object within it. Example: fish 70, treasure 10, rubbish
        /// 20 give a roll of 0 to 99; 0 to 69 is fish, 70 to 79 leaves 0 to 9 after subtracting and
        /// is treasure, 80 to 99 is rubbish.
        /// </summary>
        private FishableObject GetNewFishableObject()
        {
            int totalWeight = fishingCatalog.fishOdds + fishingCatalog.treasureOdds + fishingCatalog.rubbishOdds;

            if (totalWeight <= 0)
            {
                return null;
            }

            int roll = UnityEngine.Random.Range(0, totalWeight);

            if (roll < fishingCatalog.fishOdds)
            {
                return PickWeighted(fishingCatalog.fishes);
            }

            roll -= fishingCatalog.fishOdds;

            if (roll < fishingCatalog.treasureOdds)
            {
                return PickWeighted(fishingCatalog.treasures);
            }

            return PickWeighted(fishingCatalog.rubbish);
        }

        /// <summary>
        /// Negative odds count as zero, and null comes back for a null or empty list or no positive
        /// odds. Example: odds 3, 1, 6 give a roll of 0 to 9; a roll of 4 steps to 1, 0, then -6,
        /// so the third object wins.
        /// </summary>
        private T PickWeighted<T>(List<T> objects) where T : FishableObject
        {
            if (objects == null || objects.Count == 0)
            {
                return default;
            }

            int totalWeight = 0;

            foreach (T fishableObject in objects)
            {
                totalWeight += Mathf.Max(0, fishableObject.catchOdds);
            }

            if (totalWeight <= 0)
            {
                return default;
            }

            int roll = UnityEngine.Random.Range(0, totalWeight);

            foreach (T fishableObject in objects)
            {
                roll -= Mathf.Max(0, fishableObject.catchOdds);
                if (roll < 0)
                {
                    return fishableObject;
                }
            }

            // Final fallback.
            return default;
        }

        /// <summary>
        /// Throws on a null fish or on a range that is not positive and strictly increasing; the
        /// exception passes out through PrepareCatch and Reel. The positive minimums keep the
        /// logarithms and the division by minLength defined.
        /// </summary>
        private CaughtObject GetUniqueFish(FishDefinition fish)
        {
            if (fish == null)
            {
                throw new ArgumentNullException(nameof(fish));
            }

            if (fish.minLength <= 0f ||
                fish.maxLength <= fish.minLength ||
                fish.minWeight <= 0f ||
                fish.maxWeight <= fish.minWeight)
            {
                throw new ArgumentException(
                    "Invalid length or weight range configured for " + fish.name + ".",
                    nameof(fish)
                );
            }

            // Length: center-biased random draw between minLength and maxLength.
            float lengthNormal = RandomTruncatedNormal(
                mean: 0.5f,
                standardDeviation: 0.18f,
                minimum: 0f,
                maximum: 1f
            );

            float length = Mathf.Lerp(fish.minLength, fish.maxLength, lengthNormal);

            // Round length to 0.1.
            length = Mathf.Round(length * 10f) / 10f;
            // Clamping again after rounding respects limits that are not multiples of 0.1: with
            // minLength 10.04, a length of 10.04 rounds to 10.0 and is raised back to 10.04.
            length = Mathf.Clamp(length, fish.minLength, fish.maxLength);

            // Weight: calibrate a power curve using the configured min/max values.
            float weightExponent =
                Mathf.Log(fish.maxWeight / fish.minWeight) /
                Mathf.Log(fish.maxLength / fish.minLength);

            // The exponent makes the curve pass through both configured corners. Example: lengths
            // 10 to 40 and weights 0.5 to 8 give ln 16 / ln 4 = 2, so a fish of length 20 expects
            // 0.5 × 2² = 2.0.
            float expectedWeight =
                fish.minWeight * Mathf.Pow(length / fish.minLength, weightExponent);

            // A log-normal spread of about 10 percent; the offset is half of 0.10 squared, which
            // makes the factor average 1 so weights still centre on the curve.
            float randomFactor =
                Mathf.Exp(0.10f * RandomStandardNormal() - 0.0050000004f);

            float weight = expectedWeight * randomFactor;
            weight = Mathf.Clamp(weight, fish.minWeight, fish.maxWeight);

            // Round weight to 0.001.
            weight = Mathf.Round(weight * 1000f) / 1000f;
            weight = Mathf.Clamp(weight, fish.minWeight, fish.maxWeight);

            return new CaughtObject(fish, length, weight);
        }

        /// <summary>
        /// Redraws up to 16 times until a value lands in range, then clamps the last draw. With
        /// mean 0.5 and deviation 0.18 the bounds lie about 2.8 deviations out, so redraws are
        /// rare.
        /// </summary>
        private static float RandomTruncatedNormal(
            float mean,
            float standardDeviation,
            float minimum,
            float maximum)
        {
            float value = mean;

            for (int attempt = 0; attempt < 16; attempt++)
            {
                value = mean + RandomStandardNormal() * standardDeviation;

                if (value >= minimum && value <= maximum)
                {
                    return value;
                }
            }

            return Mathf.Clamp(value, minimum, maximum);
        }

        /// <summary>
        /// Box-Muller transform. Random.value can return 1, making 1 minus it 0; the floor of 1e-7
        /// keeps the logarithm finite and caps a result's size at about 5.7.
        /// </summary>
        private static float RandomStandardNormal()
        {
            float u1 = Mathf.Max(1f - UnityEngine.Random.value, 0.0000001f);
            float u2 = UnityEngine.Random.value;

            return Mathf.Sqrt(-2f * Mathf.Log(u1)) * Mathf.Cos(2f * Mathf.PI * u2);
        }

        private void Cast(object e)
        {
            hasFishBite = false;
            caughtObject = null;

            animationManager.Cast();
            waitForBiteHandler = WaitForBite(true);
            StartCoroutine(waitForBiteHandler);
        }

        /// <summary>
        /// A true payload, sent after a super reel hit, selects the pending reward; any other
        /// payload, including null, is a normal reel.
        /// </summary>
        private void Reel(object e)
        {
            var isSuper = false;

            if(e is bool)
            {
                isSuper = (bool)e;
            }

            if (!hasFishBite)
            {
                animationManager.ReelNothing();

                pendingSuperReelReward = null;

                if (waitForBiteHandler != null)
                {
                    StopCoroutine(waitForBiteHandler);
                }
                return;
            }

            FishableObject newFishableObject = isSuper ? pendingSuperReelReward : GetNewFishableObject();
            PrepareCatch(newFishableObject);

            animationManager.Reel();

            pendingSuperReelReward = null;
        }

        private void OnFishCaught(object e)
        {
            if(caughtObject != null)
            {
                journalManager.AddJournalEntry(caughtObject);
            }
            else
            {
                EventManager.instance.DispatchEvent("FishingGame_Catch_Notification", null);
            }
        }

        private void OnBite(object e)
        {
            // A surfacing fish after a no-bite roll sends this event too; only a rolled bite counts.
            hasFishBite = hasFishBite || waitingForFishBite;
        }

        /// <summary>
        /// Example: a drawn wait of 8 s becomes 14.25 s after a cast; on a miss a new wait is
        /// scheduled without the cast time, and a bite ends the chain.
        /// </summary>
        private IEnumerator WaitForBite(bool isCasting)
        {
            waitingForFishBite = false;
            float waitTime = UnityEngine.Random.Range(minWaitForFishBite, maxWaitForFishBite);
            if (isCasting)
            {
                waitTime += castAnimationTime;
            }

            yield return new WaitForSeconds(waitTime);

            waitingForFishBite = UnityEngine.Random.Range(0.0f, 100.0f) <= fishBiteOdds;

            animationManager.SendFishBite(waitingForFishBite);

            if (!waitingForFishBite)
            {
                waitForBiteHandler = WaitForBite(false);
                StartCoroutine(waitForBiteHandler);
            }
        }

        /// <summary>
        /// Prefers a fish or treasure not yet in the journal and falls back to any of them once all
        /// are obtained; the result is still null if both lists are empty.
        /// </summary>
        private void OnSuperReelStart(object e)
        {
            pendingSuperReelReward = GetNewFishableObjectUnweighted(true);

            if (pendingSuperReelReward == null)
            {
                pendingSuperReelReward = GetNewFishableObjectUnweighted(false);
            }

            // With no bite rolled yet, the wait is stopped and a bite is shown at once; if one was
            // already rolled, the animation manager has already been told.
            if (!hasFishBite && !waitingForFishBite)
            {
                if (waitForBiteHandler != null)
                {
                    StopCoroutine(waitForBiteHandler);
                }

                animationManager.SendFishBite(true);
            }

            hasFishBite = true;

            EventManager.instance.DispatchEvent(
                "FishingGame_Super_Reel_Reward_Selected",
                pendingSuperReelReward
            );
        }

        private void OnSuperReelFail(object e)
        {
            // Clearing the bite first makes the dispatched reel take the empty branch, which stops
            // the wait and drops the pending reward.
            hasFishBite = false;
            // Dispatched, not called, so the UI manager also disables the reel buttons.
            EventManager.instance.DispatchEvent("FishingGame_Reel", false);
        }
    }
}
