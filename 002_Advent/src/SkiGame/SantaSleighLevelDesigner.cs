/*
 * Rewrites a set's object keys for sleigh mode. Without the Santa hat, listed items become
 * snowflakes and their slots are recorded; with the hat, other listed items become presents or
 * balloon items. A pending item from the difficulty manager stays in readyItem across calls. It
 * goes back into a snowflake slot whose original key matches it, or into any snowflake once
 * readyItemIterations reaches readyItemIterationsMax.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using static SkiGame.LevelDataManager;

namespace SkiGame
{
    public class SantaSleighLevelDesigner : LevelDesigner
    {
        [Header("Santa Sleigh Special Difficulty Fields")]
        public string[] itemsToReplace;
        [Range(0,1)]
        public float chanceOfPresentAppearing = 0.5f;

        /// <summary>
        /// Index and original key of each item turned into a snowflake during the current call;
        /// cleared at the start of every call.
        /// </summary>
        private List<(int, string)> lonItemIndices = new List<(int, string)>();

        [Header("Santa Hat Mode")]
        public string[] itemsToReplaceWhileWearingSantaHat;

        private string readyItem;
        private int readyItemIterations;
        public int readyItemIterationsMax = 2;

        protected override void ModifyLONsForDynamicDifficulty(List<LevelObjectNotation> lons)
        {
            lonItemIndices.Clear();

            for (int i = 0; i < lons.Count; i++)
            {
                var lon = lons[i];//cache this to avoid a lot of indirection when modifying object keys

                //turn into snowflakes when not wearing santa hat
                if (!SkiGameController.instance.player.IsWearingSantaHat)
                {
                    if (LONObjectKeyMatches(lon, itemsToReplace))
                    {
                        lonItemIndices.Add((i, lon.objectKey));
                        lon.objectKey = SNOWFLAKE;
                    }
                }
                //turn into presents and balloon items while wearing santa hat
                else if (LONObjectKeyMatches(lon, itemsToReplaceWhileWearingSantaHat))
                {
                    // Random.value lies in 0..1, so with chanceOfPresentAppearing at 0.5 about
                    // half the matches become PRESENT.
                    lon.objectKey = UnityEngine.Random.value < chanceOfPresentAppearing ? PRESENT : "BALLOON ITEM";
                }
            }

            if(string.IsNullOrWhiteSpace(readyItem))
            {
                // A new item is requested only after the previous one has been placed, so one
                // pending item carries over between calls.
                readyItem = SkiGameController.instance.difficultyManager.GetNextItemReplacement();
            }
            if(!string.IsNullOrWhiteSpace(readyItem))
            {
                //Swap an item
                foreach((int,string) index in lonItemIndices)
                {
                    // Compares against the recorded original key, as the current key is already
                    // SNOWFLAKE.
                    if(IsKeyMatch(index.Item2, readyItem))
                    {
                        lons[index.Item1].objectKey = readyItem;
                        readyItem = null;
                        readyItemIterations = 0;
                        break;
                    }
                }

                // When no recorded slot matched, the counter keeps growing on later calls. Once it
                // reaches readyItemIterationsMax, readyItem goes into the first SNOWFLAKE in the
                // list, whatever that slot held before. A list without snowflakes leaves the item
                // pending.
                readyItemIterations++;

                if (readyItemIterations >= readyItemIterationsMax)
                {
                    foreach (LevelDataManager.LevelObjectNotation lon in lons)
                    {
                        if (IsKeyMatch(lon.objectKey, SNOWFLAKE))
                        {
                            lon.objectKey = readyItem;
                            readyItem = null;
                            readyItemIterations = 0;
                            return;
                        }
                    }
                }

                //Do nothing a certain amount of times, then match it to an instance of a vanilla object

            }
        }



        /// <summary>
        /// True when the object's key matches any of keys; an empty array never matches.
        /// </summary>
        private bool LONObjectKeyMatches(LevelObjectNotation lon, params string[] keys)
        {
            foreach(string key in keys)
            {
                if(IsKeyMatch(lon.objectKey, key))
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsKeyMatch(string key1, string key2)
        {
            // Case-insensitive comparison that every key check in this class uses.
            return key1.ToUpperInvariant() == key2.ToUpperInvariant();
        }
    }
}
