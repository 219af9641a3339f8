/*
 * Boat variant of the level designer. After setup it narrows the vertical placement bounds to the
 * depth profile's range. Before spawning it rewrites level object keys to manage presents and rare
 * items. Each placed object then gets its scale, flip, sorting and parallax speed from its
 * vertical position. Without the Santa hat, items in itemsToReplace become presents and their
 * slots are remembered so a pending rare item can reclaim one; with the hat, listed items become
 * PRESENT_1 or BOUY_1 at random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SkiGame
{
    public class BoatGameLevelDesigner : LevelDesigner
    {
        private const string PRESENT_1 = "PRESENT 1";
        private const string BOUY_1 = "BOUY 1";
        private const string FISHERMAN = "FISHERMAN";
        private const string BOAT_GREEN = "BOAT GREEN";
        private const string BOAT_YELLOW = "BOAT YELLOW";

        [Header("Faster Objects")]
        public string[] fasterObjectKeys = new string[] { FISHERMAN };
        public float fasterObjectSpeedMultiplier = 1.25f;

        [Header("Slower Objects")]
        public string[] slowerObjectKeys = new string[] { BOAT_GREEN, BOAT_YELLOW };
        [Range(0.05f, 1f)]
        public float slowerObjectSpeedMultiplier = 0.8f;

        [Header("Flipped Objects")]
        public string[] flippedObjectKeys = new string[] { FISHERMAN };

        [Header("Play Area")]
        public PlayAreaDepthProfile depthProfile;

        [Header("Boat Game Special Difficulty Fields")]
        [Range(0f, 1f)]
        public float chanceOfPresentAppearing = 0.5f;
        public string[] itemsToReplace;

        [Header("Santa Hat Mode")]
        public string[] itemsToReplaceWhileWearingSantaHat;

        /// <summary>
        /// Index and original key of each entry turned into a present during the current call;
        /// cleared at the start of every call.
        /// </summary>
        private readonly List<(int, string)> lonItemIndices = new List<(int, string)>();
        public int readyItemIterationsMax = 2;
        /// <summary>
        /// Rare item key waiting for a slot, kept between calls; null or whitespace means nothing
        /// is pending. readyItemIterations counts the calls it has waited.
        /// </summary>
        private string readyItem = null;
        private int readyItemIterations = 0;

        protected override void Start()
        {
            base.Start();
            ApplyYRange();
        }

        private void ApplyYRange()
        {
            // Either missing dependency leaves levelSetBoundsY as it was.
            if (depthProfile == null) return;
            var ctrl = SkiGameController.instance;
            if (ctrl == null) return;

            // Bounds are shifted by the starting scroll position; e.g. Min -4 and Max 2 with a
            // starting scroll Y of 1 give bounds (-5, 1).
            var scrollY = ctrl.startingLevelScrollPosition.y;
            levelSetBoundsY = new Vector2(
                depthProfile.Min - scrollY,
                depthProfile.Max - scrollY);
        }

        protected override void ModifyLONsForDynamicDifficulty(List<LevelDataManager.LevelObjectNotation> lons)
        {
            lonItemIndices.Clear();
            for (int i = 0; i < lons.Count; i++)
            {
                var lon = lons[i];
                // The hat is checked per entry against the player's current state.
                if (!SkiGameController.instance.player.IsWearingSantaHat)
                {
                    if (LONObjectKeyMatches(lon, itemsToReplace))
                    {
                        lonItemIndices.Add((i, lon.objectKey));
                        lon.objectKey = PRESENT_1; // Items that need replacements initially become presents
                    }
                }
                else
                {
                    // These entries are not recorded in lonItemIndices, so the first rare-item
                    // pass never picks them, though the fallback loop can still take a resulting
                    // PRESENT_1.
                    if (LONObjectKeyMatches(lon, itemsToReplaceWhileWearingSantaHat))
                        lon.objectKey = (UnityEngine.Random.value < chanceOfPresentAppearing) ? PRESENT_1 : BOUY_1;
                }
            }

            // A new item is requested only when none is pending, so a waiting item is kept until
            // it is placed.
            if (string.IsNullOrWhiteSpace(readyItem))
            {
                readyItem = SkiGameController.instance.difficultyManager.GetNextItemReplacement();
                if (string.IsNullOrWhiteSpace(readyItem)) return; // No replacement needed
            }

            if (!string.IsNullOrWhiteSpace(readyItem))
            {
                // If a rare item is next up for generation, replace a recent present with the rare item
                foreach ((int, string) info in lonItemIndices)
                {
                    // Compares against the original key, so the rare item only reclaims a slot
                    // that held that same key before becoming a present; the first match wins.
                    if (IsKeyMatch(info.Item2, readyItem))
                    {
                        lons[info.Item1].objectKey = readyItem;
                        readyItem = null;
                        readyItemIterations = 0;
                        return;
                    }
                }
                // Reached only when no slot matched in this call. With readyItemIterationsMax 2,
                // the first miss sets the count to 1 and the second sets it to 2, which triggers
                // the fallback.
                readyItemIterations++;

                // If a rare item has been waiting for too long, just replace a present with it
                if (readyItemIterations >= readyItemIterationsMax)
                {
                    for (int i = 0; i < lons.Count; i++)
                    {
                        // Takes the first PRESENT_1 in list order, whatever its origin. If there
                        // is none, the item stays pending and the fallback is tried again on every
                        // later call.
                        if (IsKeyMatch(lons[i].objectKey, PRESENT_1))
                        {
                            lons[i].objectKey = readyItem;
                            readyItem = null;
                            readyItemIterations = 0;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive match of the entry key against any of the keys; an empty set gives
        /// false.
        /// </summary>
        private bool LONObjectKeyMatches(LevelDataManager.LevelObjectNotation lon, params string[] keys)
        {
            foreach (string key in keys)
                if (IsKeyMatch(lon.objectKey, key)) return true;
            return false;
        }

        private bool IsKeyMatch(string key1, string key2)
        {
            return string.Equals(key1, key2, StringComparison.OrdinalIgnoreCase);
        }

        protected override void OnLevelObjectPlaced(LevelObject obj, float normalizedY)
        {
            // Flip and speed rules match pool names, not object keys, so the key arrays must hold
            // names as registered in levelObjectManager.
            var poolName = GetPoolName(obj);

            // Added on the first placement of an instance; later placements of the same pooled
            // object reuse it.
            if (!obj.TryGetComponent<ParallaxLevelObject>(out var parallax))
                parallax = obj.gameObject.AddComponent<ParallaxLevelObject>();

            float scale = depthProfile != null ? depthProfile.ScaleAt(normalizedY) : 1f;

            if (depthProfile != null)
            {
                // A flip is a negative X scale of the same size; e.g. scale 0.8 gives (-0.8, 0.8,
                // 1).
                float sx = MatchesAnyKey(poolName, flippedObjectKeys) ? -scale : scale;
                obj.transform.localScale = new Vector3(sx, scale, 1f);
                depthProfile.ApplySortingOrder(parallax.Renderers, normalizedY);
            }

            float speedFactor = depthProfile != null ? depthProfile.SpeedFactorAt(normalizedY) : 1f;
            // A key in both lists gets only the faster multiplier. E.g. a depth factor of 0.9 for
            // FISHERMAN gives 0.9 × 1.25 = 1.125.
            if (MatchesAnyKey(poolName, fasterObjectKeys))
                speedFactor *= fasterObjectSpeedMultiplier;
            else if (MatchesAnyKey(poolName, slowerObjectKeys))
                speedFactor *= slowerObjectSpeedMultiplier;

            parallax.Configure(speedFactor);
        }

        private string GetPoolName(LevelObject obj)
        {
            // A null name makes MatchesAnyKey return false, so pool-less objects get no flip or
            // speed multiplier.
            if (obj.Pool == null) return null;
            return levelObjectManager.GetNameFromPool(obj.Pool);
        }

        private bool MatchesAnyKey(string poolName, string[] keys)
        {
            if (string.IsNullOrWhiteSpace(poolName)) return false;
            if (keys == null || keys.Length == 0) return false;
            foreach (var key in keys)
                if (IsKeyMatch(poolName, key)) return true;
            return false;
        }
    }
}
