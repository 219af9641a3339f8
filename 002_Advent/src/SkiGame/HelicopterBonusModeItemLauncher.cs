/*
 * While enabled, spawns a bonus snowflake from the level object pool every spawnTime seconds at
 * the helicopter cloud's on-screen position. Each snowflake moves along the level scroll direction
 * and is returned to the pool when its lifetime ends. Collected bonus items are counted, and every
 * superBonusItemCollectionThreshold of them stores one super snowflake, which replaces the next
 * normal spawn. TurnOn clears those counters, and objects returned to the pool from elsewhere are
 * dropped from the tracked list through the pool event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SkiGame
{
    public class HelicopterBonusModeItemLauncher : MonoBehaviour
    {
        /// <summary>
        /// Per-launch record: lifetime counts down on each unpaused frame, and speed scales the
        /// movement along the scroll direction.
        /// </summary>
        [System.Serializable]
        public class LaunchedLevelObject
        {
            public LevelObject levelObject;
            public float lifetime = 3f;
            public float speed = 5f;
        }

        public SuperHelicopterBGMove superBGMover;
        public LevelObjectManager levelObjectManager;

        public float spawnTime = 0f;
        private float timer;

        public bool launcherEnabled = false;

        private List<LaunchedLevelObject> spawnedObjects = new List<LaunchedLevelObject>();
        /// <summary>
        /// Expired objects are queued here during the update loop and removed from spawnedObjects
        /// at the start of the next unpaused frame, because removing from a list inside its own
        /// foreach throws.
        /// </summary>
        private List<LaunchedLevelObject> expiredLaunchedObjects = new List<LaunchedLevelObject>();

        public float objLifetime;
        public float objSpeed;

        public Vector2 verticalRange;

        public int itemsCollected;
        public int storedSuperBonusItems;
        public int superBonusItemCounter = 0;
        public int superBonusItemCollectionThreshold = 5;

        // OnEnable is called each time the component becomes enabled
        void OnEnable()
        {
            // Subscribed in OnEnable and removed in OnDisable, so the launcher hears these events
            // whenever it is enabled.
            LevelObject.ReturnedToPool += LevelObjectReturnedToPool;
            BonusItem.OnBonusItemCollectedEvent += OnBonusItemCollected;
        }

        private void OnDisable()
        {
            LevelObject.ReturnedToPool -= LevelObjectReturnedToPool;
            BonusItem.OnBonusItemCollectedEvent -= OnBonusItemCollected;
        }

        // Update is called once per frame
        public void Update()
        {
            // Don't do anything when game is paused
            if (SkiGameController.instance.isPaused)
            {
                return;
            }

            //Return expired level objects to pool
            foreach (LaunchedLevelObject obj in expiredLaunchedObjects)
            {
                obj.levelObject.ReturnToPool();
                spawnedObjects.Remove(obj);
            }

            expiredLaunchedObjects.Clear();

            //Enable launcher function
            if (launcherEnabled)
            {
                //Spawn a level object!
                if (timer <= 0f && spawnTime > 0f)
                {
                    // The timer starts at zero, so the first spawn happens on the first enabled
                    // frame, and a spawnTime of zero or less stops spawning. With spawnTime 0.5,
                    // about two snowflakes come out per second.
                    timer = spawnTime;

                    LevelObjectManager.PoolEntry poolEntry = levelObjectManager.GetPoolEntryByName("BONUS_SNOWFLAKE");

                    //Switch to super bonus snowflakes if available
                    if (storedSuperBonusItems > 0)
                    {
                        // Each spawn uses up at most one stored super item.
                        poolEntry = levelObjectManager.GetPoolEntryByName("SUPER_BONUS_SNOWFLAKE");
                        storedSuperBonusItems--;
                    }
                    
                    if (poolEntry != null)
                    {
                        LevelObject instance = poolEntry.pool.GetInstanceFromPool() as LevelObject;

                        if (instance != null)
                        {
                            // The instance keeps its own z, so only x and y follow the cloud. The
                            // random offset, between verticalRange.x and verticalRange.y, spreads
                            // the spawns vertically.
                            Vector3 pos = new Vector3(superBGMover.CloudOnScreenPosition.x, superBGMover.CloudOnScreenPosition.y, instance.transform.position.z);
                            instance.transform.position = pos + (Vector3.up * Random.Range(verticalRange.x, verticalRange.y));

                            spawnedObjects.Add(new LaunchedLevelObject()
                            {
                                levelObject = instance,
                                lifetime = objLifetime,
                                speed = objSpeed
                            });
                        }
                    }
                }

                timer -= Time.deltaTime;
            }

            //Update spawned level objects
            foreach (LaunchedLevelObject obj in spawnedObjects)
            {
                //Move object
                obj.lifetime -= Time.deltaTime;

                obj.levelObject.transform.Translate(obj.speed * Time.deltaTime * SkiGameController.instance.LevelScrollDirection);

                //Check to see if it needs deletion
                if (obj.lifetime <= 0f)
                {
                    expiredLaunchedObjects.Add(obj);
                }
            }
        }

        private void LevelObjectReturnedToPool(LevelObject obj)
        {
            RemoveLaunchedObject(obj);
        }

        private void RemoveLaunchedObject(LevelObject levelObject)
        {
            LaunchedLevelObject launchedObject = spawnedObjects.Find(x => x.levelObject == levelObject);

            if (launchedObject != null)
            {
                launchedObject.levelObject.ReturnToPool();
                spawnedObjects.Remove(launchedObject);
            }
        }

        private void OnBonusItemCollected()
        {
            itemsCollected++;
            superBonusItemCounter++;

            // With the default threshold of 5, the fifth collection takes the counter from 5 back
            // to 0 and stores one super snowflake. Any remainder carries toward the next one.
            while (superBonusItemCounter >= superBonusItemCollectionThreshold)
            {
                storedSuperBonusItems++;
                superBonusItemCounter -= superBonusItemCollectionThreshold;
            }
        }

        public void TurnOn()
        {
            launcherEnabled = true;

            // The counters start fresh on each TurnOn, so items collected before this bonus mode
            // do not earn super snowflakes in it.
            storedSuperBonusItems = superBonusItemCounter = itemsCollected = 0;
        }

        public void TurnOff()
        {
            launcherEnabled = false;
        }
    }
}
