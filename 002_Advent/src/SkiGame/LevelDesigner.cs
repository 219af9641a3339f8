/*
 * Turns parsed level text into spawned scenery at run time. On Start, unless debug mode is on,
 * every text asset under the Resources path is parsed with LevelDataManager.ParseFile and kept in
 * loadedLevelDatas. GenerateRandomSetOrStageFromLoadedLevelData rolls each stage and standalone
 * set against its frequency for the current difficulty tier and picks one survivor uniformly. It
 * then builds one ObjectSetData per set: a pooled scroller holding pooled level objects, each
 * placed by mapping its file position through the configured bounds and rotation. Difficulty tier,
 * scroller start position, player state and item replacements all come from
 * SkiGameController.instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

using static SkiGame.LevelDataManager;

namespace SkiGame
{
    public class LevelDesigner : MonoBehaviour
    {
        /// <summary>
        /// Object keys in the upper-case form that ParseFile produces; KEYS_SET holds all twelve.
        /// </summary>
        public const string TREE = "TREE";
        public const string ROCK = "ROCK";
        public const string SNOWMAN = "SNOWMAN";
        public const string SNOWMAN1 = "SNOWMAN1";
        public const string SNOWMAN2 = "SNOWMAN2";
        public const string SNOWMAN3 = "SNOWMAN3";
        public const string SNOWFLAKE = "SNOWFLAKE";
        public const string SANTAHAT = "SANTAHAT";
        public const string PRESENT = "PRESENT";
        public const string HEART = "HEART";
        public const string FG_TREES = "FG_TREES";
        public const string FG_TREES_BIG = "FG_TREES_BIG";
        public static readonly HashSet<string> KEYS_SET = new HashSet<string>()
        {
            TREE,
            ROCK,
            SNOWMAN,
            SNOWMAN1,
            SNOWMAN2,
            SNOWMAN3,
            SNOWFLAKE,
            SANTAHAT,
            PRESENT,
            HEART,
            FG_TREES,
            FG_TREES_BIG
        };
        //instace variables
        public LevelObjectManager levelObjectManager;

        [Header("Level Set Generation Bounds")]
        public Vector2 levelSetBoundsX;
        public Vector2 levelSetBoundsY;
        /// <summary>
        /// Degrees about the z axis applied to every placement offset before it is added to the
        /// scroller position.
        /// </summary>
        public float setObjectRotation;

        [Header("Dynamic Difficulty Mode")]
        public bool dynamicDifficultyMode = false;

        [Header("Debug")]
        public bool enableDebugMode;
        public LevelData testLevelData;

        public string levelSetsResourcesDirectoryPath = "SkiGameLevels";

        public List<LevelData> loadedLevelDatas;

        #region MonoBehaviour functions

        void Awake()
        {
            if (!levelObjectManager)
            {
                // Falls back to a LevelObjectManager on the same GameObject when none is assigned.
                levelObjectManager = GetComponent<LevelObjectManager>();
            }
        }

        protected virtual void Start()
        {
            if (!enableDebugMode)
            {
                LoadAllLevelDatas();
            }
        }

        void Update()
        {
            DebugDrawLevelSetBoundingBox();
        }

        #endregion

        #region Asset Loading + Generation

        private void LoadAllLevelDatas()
        {
            // Loads every TextAsset under the folder and skips any whose parse returns null.
            TextAsset[] asets = Resources.LoadAll<TextAsset>(levelSetsResourcesDirectoryPath);
            
            foreach (TextAsset taset in asets)
            {
                LevelData data = LevelDataManager.ParseFile(taset.text);

                if(data != null)
                {
                    loadedLevelDatas.Add(data);
                }
            }
        }

        public ObjectSetData[] GenerateRandomSetOrStageFromLoadedLevelData()
        {
            if (loadedLevelDatas == null)
            {
                return null;
            }

            if (loadedLevelDatas.Count == 0)
            {
                return null;
            }

            // Each stage and standalone set gets its own roll, so one with frequency 0.5 is a
            // candidate about half the time. Survivors are then chosen with equal weight,
            // whichever file they came from.
            List<object> chooseable = new List<object>();
            // Remembers which LevelData each candidate stage came from, because its set names are
            // resolved only against sets in that same file.
            Dictionary<Stage, LevelData> stageDataMap = new Dictionary<Stage, LevelData>();

            foreach (LevelData data in loadedLevelDatas)
            {
                foreach (Stage stage in data.stages)
                {
                    if(CanSelectStageAtCurrentDifficultyTier(stage))
                    {
                        chooseable.Add(stage);
                        stageDataMap.Add(stage, data);
                    }
                }

                foreach (LevelDataManager.LevelSet set in data.sets)
                {
                    // Stage-only sets are left out here but are still reached through
                    // GenerateStage.
                    if(!set.stageOnly && CanSelectSetAtCurrentDifficultyTier(set))
                    { 
                        chooseable.Add(set);
                    }
                }
            }

            if (chooseable.Count == 0)
            {
                return null;
            }

            //Randomly pick either a set or stage
            object choice = chooseable[Random.Range(0, chooseable.Count)];

            // Exact type comparison decides which generator runs.
            if(choice.GetType() == typeof(Stage))
            {
                return GenerateStage(stageDataMap[(Stage)choice], (Stage)choice);
            }
            else if(choice.GetType() == typeof(LevelDataManager.LevelSet))
            {
                return GenerateSet((LevelDataManager.LevelSet)choice);
            }

            return null;
        }

        public ObjectSetData[] GenerateSet(LevelDataManager.LevelSet levelSet)
        {
            ObjectSetData[] retn = new ObjectSetData[1];

            retn[0] = GenerateSetFromLevelData(levelSet);

            return retn;
        }

        /// <summary>
        /// Returns one ObjectSetData per entry in stageData.sets, in stage order after any shuffle.
        /// </summary>
        public ObjectSetData[] GenerateStage(LevelData levelData, Stage stageData)
        {
            ObjectSetData[] retn = new ObjectSetData[stageData.sets.Count];

            // order[i] is the index into stageData.sets used for output slot i; it starts as the
            // identity.
            int[] order = new int[retn.Length];
            for (int i = 0; i < order.Length; i++)
            {
                order[i] = i;
            }

            //Set ordering to be shuffled
            if(stageData.shuffle.Count >= 2 && ShuffleArrayValid(stageData))
            {
                // Only the positions named in shuffle are permuted among themselves. With four
                // sets and shuffle [1, 3], shuffleOrder ends as [3, 1] or [1, 3], giving order [0,
                // 3, 2, 1] or [0, 1, 2, 3], so sets 0 and 2 keep their places. ShuffleArrayValid
                // keeps every index in range.
                int[] shuffleOrder = new int[stageData.shuffle.Count];

                for (int i = 0; i < shuffleOrder.Length; i++)
                {
                    shuffleOrder[i] = stageData.shuffle[i];
                }

                ShuffleArray(shuffleOrder);

                for (int i = 0; i < shuffleOrder.Length; i++)
                {
                    order[stageData.shuffle[i]] = shuffleOrder[i];
                }
            }

            for (int i = 0; i < order.Length; i++)
            {
                LevelDataManager.LevelSet set = levelData.GetSetByName(stageData.sets[order[i]]);

                // A name with no matching set in the same LevelData produces an empty placeholder,
                // so that slot still yields a scroller, just with no objects.
                if(set == null)
                {
                    set = new LevelDataManager.LevelSet();
                    set.name = "[MISSING SET]";
                }

                retn[i] = GenerateSetFromLevelData(set, stageData.name);
            }

            return retn;
        }

        /// <summary>
        /// True when every shuffle index lies within 0..sets.Count-1 and none repeats; otherwise
        /// GenerateStage keeps the fixed order.
        /// </summary>
        bool ShuffleArrayValid(Stage stageData)
        {
            HashSet<int> data = new HashSet<int>();

            foreach (int i in stageData.shuffle)
            {
                if (i < 0)
                {
                    return false;
                }

                if (i >= stageData.sets.Count)
                {
                    return false;
                }

                if (data.Contains(i))
                {
                    return false;
                }

                data.Add(i);
            }

            return true;
        }

        /// <summary>
        /// In-place Fisher–Yates shuffle. The int Range upper bound is exclusive, so n+1 lets an
        /// element stay where it is.
        /// </summary>
        void ShuffleArray(int[] arr)
        {
            int n = arr.Length;
            while (n > 1)
            {
                n--;
                int k = UnityEngine.Random.Range(0, n+1);
                int value = arr[k];
                arr[k] = arr[n];
                arr[n] = value;
            }
        }

        /// <summary>
        /// Builds one set. It takes a scroller, rolls each object against its frequency for the
        /// tier, optionally rewrites item keys, spawns the survivors under the scroller, and
        /// deactivates the scroller before returning it.
        /// </summary>
        ObjectSetData GenerateSetFromLevelData(LevelDataManager.LevelSet set, string prefixName = "")
        {
            PoolableEmpty scroller = GetLevelScroller();
            scroller.name = set.name;

            // Sets built for a stage are named with the stage first, so stage Hill with set Forest
            // gives "Hill: Forest".
            if(prefixName != "")
            {
                scroller.name = prefixName + ": " + scroller.name;
            }

            // A new list of the same objects, so removing entries does not touch the set's own
            // list.
            List<LevelObjectNotation> chosen = new List<LevelObjectNotation>(set.levelObjectNotations);
            List<LevelObject> generated = new List<LevelObject>();

            //Remove LON items that aren't mean for this difficulty stage.
            for (int i = 0; i < chosen.Count;)
            {
                // The index only advances when nothing was removed, because RemoveAt shifts the
                // next entry into position i.
                if (!CanSpawnLONAtCurrentDifficultyTier(chosen[i]))
                {
                    chosen.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            if (dynamicDifficultyMode)
            {
                // The dynamic pass changes objectKey in place, so it works on clones. Without them
                // the loaded set would keep the altered keys for every later generation.
                chosen = CreateCloneOfLONs(chosen);

                ModifyLONsForDynamicDifficulty(chosen);
            }

            for (int i = 0; i < chosen.Count; i++)
            {
                generated.Add(GetLevelObjectFromLON(scroller, chosen[i]));
            }

            // Generated sets are returned inactive.
            scroller.gameObject.SetActive(false);

            return new ObjectSetData(scroller, generated.ToArray());
        }

        List<LevelObjectNotation> CreateCloneOfLONs(List<LevelObjectNotation> lons)
        {
            List<LevelObjectNotation> cloned = new List<LevelObjectNotation>();

            foreach(LevelObjectNotation lon in lons)
            {
                cloned.Add(lon.Clone());
            }

            return cloned;
        }

        /// <summary>
        /// Indices of item objects found in the current call; the list is cleared at the start of
        /// each call.
        /// </summary>
        private List<int> lonItemIndices = new List<int>();

        /// <summary>
        /// Every SANTAHAT, PRESENT, HEART or SNOWFLAKE key becomes PRESENT if the player
        /// IsWearingSantaHat and SNOWFLAKE otherwise. One of those items, chosen uniformly, then
        /// takes the key returned by the difficulty manager, unless that key is null or blank.
        /// Other objects are left alone.
        /// </summary>
        protected virtual void ModifyLONsForDynamicDifficulty(List<LevelObjectNotation> lons)
        {
            //Find items within LONs
            lonItemIndices.Clear();
            for (int i = 0; i < lons.Count; i++)
            {
                LevelObjectNotation lon = lons[i];

                if (lon.objectKey == SANTAHAT || lon.objectKey == PRESENT || lon.objectKey == HEART || lon.objectKey == SNOWFLAKE)
                {
                    lon.objectKey = SkiGameController.instance.player.IsWearingSantaHat ? PRESENT : SNOWFLAKE;
                    lonItemIndices.Add(i);
                }
            }

            int chosen = -1;

            if (lonItemIndices.Count > 0)
            {
                chosen = lonItemIndices[UnityEngine.Random.Range(0, lonItemIndices.Count)];
            }

            if (chosen != -1)
            { 
                //Get replace item key.
                string replaceKey = SkiGameController.instance.difficultyManager.GetNextItemReplacement();
                if (!string.IsNullOrWhiteSpace(replaceKey))
                {
                    lons[chosen].objectKey = replaceKey;
                }
            }
        }

        private static readonly string[] SNOWMAN_KEYS = new string[]
        {
            SNOWMAN1,
            SNOWMAN2,
            SNOWMAN3
        };

        //old method to generate set
        public ObjectSetData[] GetTreeLevel(int length)
        {
            // Builds length independent tree sets.
            ObjectSetData[] retn = new ObjectSetData[length];

            for (int i = 0; i < length; i++)
            {
                retn[i] = GenerateTreeSet();
            }
            
            return retn;
        }

        private ObjectSetData GenerateTreeSet()
        {
            PoolableEmpty scroller = GetLevelScroller();
            List<LevelObject> generated = new List<LevelObject>();
            int trees = 5;
            for (int i = 0; i < trees; i++)
            {
                //Evenly spaced trees with small random offsets.
                float xPos = ((float)i / (float)trees) + UnityEngine.Random.Range(0f, 0.05f);
                // Random.Range(1, 4) on ints gives 1, 2 or 3, so y is 0.25, 0.5 or 0.75 before a
                // jitter of up to 0.05 either way. x for tree i is i/5 plus up to 0.05, so 0.4 to
                // 0.45 for i = 2.
                float yPos = UnityEngine.Random.Range(1, 4) *
                    0.25f + UnityEngine.Random.Range(-0.05f, 0.05f);
                generated.Add(GetLevelObject(scroller, TREE, xPos, yPos));
            }

            scroller.gameObject.SetActive(false);

            return new ObjectSetData(scroller, generated.ToArray());
        }

        //Specific generation techniques

        /// <summary>
        /// Spawns the level object described by a LON within the given set.
        /// </summary>
        private LevelObject GetLevelObjectFromLON(PoolableEmpty setParent, LevelDataManager.LevelObjectNotation lon)
        {
            string objname = lon.objectKey;

            LevelObject generated = null;
            try
            {
                // Any exception from the pool lookup or the instance fetch is logged with the key
                // and rethrown, so the failing key appears in the Unity console while the error
                // still propagates.
                generated = levelObjectManager.GetPoolEntryByName(objname).pool.GetInstanceFromPool() as LevelObject;
            }
            catch(Exception e)
            {
                Debug.LogError(objname);
                Console.WriteLine(e);
                throw;
            }

            float normalizedY;
            Vector2 pos = TranslateLONPositionToLevelSetPosition(setParent.transform.position, lon, out normalizedY);

            // World position is set before parenting, and assigning transform.parent keeps that
            // world position.
            generated.transform.position = pos;
            generated.transform.parent = setParent.transform;

            OnLevelObjectPlaced(generated, normalizedY);

            return generated;
        }

        Vector2 TranslateLONPositionToLevelSetPosition(Vector3 startPosition, 
            LevelDataManager.LevelObjectNotation lon, out float normalizedY)
        {
            // Maps file coordinates to 0..1 without clamping: x 0..50 goes to 0..1, and y is
            // inverted so 15 maps to 0 and 0 maps to 1. For example, (25, 3) gives nx 0.5 and ny
            // (3 - 15) / (0 - 15) = 0.8.
            float nx = InverseLerpUnclamped(0.0f, LevelDataManager.XBounds, lon.position.x);
            float ny = InverseLerpUnclamped(LevelDataManager.YBounds, 0.0f, lon.position.y);

            normalizedY = ny;

            return TranslateNormalizedPositionToLevelSetPosition(startPosition, nx, ny);
        }

        //Called whenever a level object is spawned within the game's levels.
        protected virtual void OnLevelObjectPlaced(LevelObject obj, float normalizedY)
        {

        }

        /// <summary>
        /// Keeps the object when a roll in 0..1 is at or below its frequency for the current tier,
        /// so 1 always passes and 0.25 passes about a quarter of the time. Tiers other than 0, 1
        /// and 2 drop every object.
        /// </summary>
        private bool CanSpawnLONAtCurrentDifficultyTier(LevelObjectNotation lon)
        {
            switch (SkiGameController.instance.GetDifficultyTier())
            {
                case 0:
                    return UnityEngine.Random.value <= lon.frequencyEasy;
                case 1:
                    return UnityEngine.Random.value <= lon.frequencyMedium;
                case 2:
                    return UnityEngine.Random.value <= lon.frequencyHard;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same roll as for objects, using the stage's frequencies.
        /// </summary>
        private bool CanSelectStageAtCurrentDifficultyTier(Stage stage)
        {
            switch (SkiGameController.instance.GetDifficultyTier())
            {
                case 0:
                    return UnityEngine.Random.value <= stage.frequencyEasy;
                case 1:
                    return UnityEngine.Random.value <= stage.frequencyMedium;
                case 2:
                    return UnityEngine.Random.value <= stage.frequencyHard;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same roll again, using the set's frequencies.
        /// </summary>
        private bool CanSelectSetAtCurrentDifficultyTier(LevelDataManager.LevelSet set)
        {
            switch (SkiGameController.instance.GetDifficultyTier())
            {
                case 0:
                    return UnityEngine.Random.value <= set.frequencyEasy;
                case 1:
                    return UnityEngine.Random.value <= set.frequencyMedium;
                case 2:
                    return UnityEngine.Random.value <= set.frequencyHard;
                default:
                    return false;
            }
        }

        private Vector3 TranslateNormalizedPositionToLevelSetPosition(Vector3 startPosition, float nx, float ny)
        {
            // Lerps nx and ny across the bounds, rotates the offset about z by setObjectRotation
            // degrees, and adds it to the scroller's position. With levelSetBoundsX (0, 10), nx
            // 0.5 and no rotation, the object sits 5 units right of the scroller.
            return startPosition + Quaternion.AngleAxis(setObjectRotation, Vector3.forward) * 
                new Vector3(Mathf.LerpUnclamped(levelSetBoundsX.x, levelSetBoundsX.y, nx),
                    Mathf.LerpUnclamped(levelSetBoundsY.x, levelSetBoundsY.y, ny), 0);
        }

        /// <summary>
        /// Places a pooled object for an explicit key at an already normalized position; the tree
        /// sets use it.
        /// </summary>
        private LevelObject GetLevelObject(PoolableEmpty setParent, string key, float nx, float ny)
        {
            LevelObject generated =
                levelObjectManager.GetPoolEntryByName(key).pool.GetInstanceFromPool() as LevelObject;

            //Lerp from start to end boundaries.
            Vector3 pos = TranslateNormalizedPositionToLevelSetPosition(setParent.transform.position, nx, ny);

            generated.transform.position = pos;
            generated.transform.parent = setParent.transform;

            OnLevelObjectPlaced(generated, ny); 

            return generated; 
        }

        private PoolableEmpty GetLevelScroller()
        {
            PoolableEmpty scroller = levelObjectManager.
                    levelScrollerPool.GetInstanceFromPool() as PoolableEmpty;

            // Each scroller starts at the controller's starting position; for level-data sets,
            // GenerateSetFromLevelData replaces this generic name.
            scroller.transform.position = SkiGameController.instance.startingLevelScrollPosition;
            scroller.name = "Level Scroller";

            return scroller;
        }

        #endregion

        #region Helper
        private void DebugDrawLevelSetBoundingBox()
        {
        }

        private float InverseLerpUnclamped(float a, float b, float value)
        {
            // Equal endpoints would divide by zero, so the value maps to 0 instead.
            if(a == b)
            {
                return 0.0f;
            }

            return (value - a) / (b - a);
        }

        #endregion

        #region testing functions

        /// <summary>
        /// Fetches amount pooled objects picked by weight; they are returned without a position or
        /// parent.
        /// </summary>
        public LevelObject[] GetRandomLevelSet(int amount)
        {
            LevelObject[] set = new LevelObject[amount];

            LevelObjectManager.PoolEntry[] entryKeys = levelObjectManager.poolEntries;

            for (int i = 0; i < amount; i++)
            {
                int weightIndex = WeightedRandomLevelObjectSelection();
                LevelObjectManager.PoolEntry key = entryKeys[weightIndex];
                set[i] = key.pool.GetInstanceFromPool() as LevelObject;
            }
            
            return set;
        }

        /// <summary>
        /// Get random level object index.
        /// </summary>
        private int WeightedRandomLevelObjectSelection()
        {
            // Weighted pick over pool entries. With weights [1, 3] the total is 4: a roll below 1
            // returns 0, otherwise 1 is subtracted and a remainder below 3 returns 1. Index 0 is
            // returned if no entry matches, as when the roll equals the total or all weights are
            // 0.
            float totalWeight = 0f;
            
            LevelObjectManager.PoolEntry[] entries = levelObjectManager.poolEntries;
            foreach (LevelObjectManager.PoolEntry entry in entries)
                totalWeight += entry.weight;

            float rand = Random.value * totalWeight;
            for (int i = 0; i < entries.Length; i++)
            {
                if (rand < entries[i].weight)
                    return i;
                rand -= entries[i].weight;
            }
            return 0;
        }

        #endregion
    }
}
