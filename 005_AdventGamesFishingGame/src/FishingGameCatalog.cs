/*
 * Defines the catchable items as a ScriptableObject asset: fish, treasure and rubbish definitions
 * with odds for each category and each item, plus a size grading for caught fish. Each definition
 * carries its animator override, its catch and release animation types and its super-reel meter
 * settings. It reports its category through ObjectType.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Games.FishingGame
{
    [CreateAssetMenu(fileName = "FishingCatalog", menuName = "ScriptableObjects/FishingGame")]
    public class FishingGameCatalog : ScriptableObject
    {
        [Header("Category Odds")]
        [Min(0)]
        public int fishOdds = 80;

        [Min(0)]
        public int treasureOdds = 5;

        [Min(0)]
        public int rubbishOdds = 15;

        // Possible items that can be caught
        [Header("Items")]
        public List<FishDefinition> fishes;
        public List<TreasureDefinition> treasures;
        public List<RubbishDefinition> rubbish;

        /// <summary>
        /// Grades length and weight separately into thirds of the fish's range and returns the
        /// higher grade. InverseLerp clamps to 0..1, and Min keeps a value at the maximum in the
        /// top third. Example: for a range of 20 to 50 cm, a length of 41 gives 0.7, and floor(2.1)
        /// is 2, so the fish is LARGE. For a range of 1 to 4 kg, a weight of 1.6 gives grade 0, but
        /// the length has already made it LARGE.
        /// </summary>
        public FishSize? GetFishSize(CaughtObject fish)
        {
            // Matched by name. A catch that is not in fishes gives null.
            FishDefinition fishDef = fishes.Find(item => item.name == fish.caughtObject.name);
            if (fishDef == null)
            {
                return null;
            }

            float prop1 = Mathf.InverseLerp(fishDef.minLength, fishDef.maxLength, fish.length);
            int size1 = Mathf.Min(Mathf.FloorToInt(prop1 * 3), 2);

            float prop2 = Mathf.InverseLerp(fishDef.minWeight, fishDef.maxWeight, fish.weight);
            int size2 = Mathf.Min(Mathf.FloorToInt(prop2 * 3), 2);

            if (size1 == 2 || size2 == 2)
            {
                return FishSize.LARGE;
            }

            if (size1 == 1 || size2 == 1)
            {
                return FishSize.MEDIUM;
            }

            return FishSize.SMALL;
        }
    }

    [System.Serializable]
    public abstract class FishableObject
    {
        public string name;

        [Min(0)]
        public int catchOdds;

        [Header("Animator")]
        public AnimatorOverrideController animatorController;

        public FishingAnimationType catchAnimationType;
        public FishingAnimationType releaseAnimationType;

        /// <summary>
        /// Each subclass fixes its category, and CatchNotification picks its message from it.
        /// </summary>
        public abstract FishableObjectType ObjectType { get; }

        [Header("Super Reel Options")]
        [Min(0)]
        public float difficulty = 0.5f;

        [Min(0)]
        public float meterHeight = 64.0f;

        [Min(0)]
        public float meterSpeed = 300.0f;
    }

    [System.Serializable]
    public class FishDefinition : FishableObject
    {
        [Header("Fish Stats")]
        public float minLength;
        public float maxLength;
        public float minWeight;
        public float maxWeight;
        public override FishableObjectType ObjectType => FishableObjectType.FISH;
    }

    [System.Serializable]
    public class TreasureDefinition : FishableObject
    {
        public override FishableObjectType ObjectType => FishableObjectType.TREASURE;
    }

    [System.Serializable]
    public class RubbishDefinition : FishableObject
    {
        public override FishableObjectType ObjectType => FishableObjectType.RUBBISH;
    }
}
