/*
 * Runs a pool of child targets. While spawning is on, it starts the logic loop of a randomly
 * chosen available target after a random gap. It keeps at most maxSimultaneousTargets in
 * spawnedTargets until each reports its loop finished. Game start turns spawning on, a new game
 * interrupts every target, and game end stops and clears. Subclasses can veto or prepare a spawn
 * and react to finished loops and clears.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Advent.Games.SnowballFight
{
    /// <summary>
    /// Handles spawn timings - uses target children
    /// </summary>
    public class TargetSpawner : MonoBehaviour
    {
        [Header("References & Tweaks")]
        [SerializeField] private Vector2 spawnDelay = Vector2.one; // wait between animation ends and enter animation start
        [SerializeField] private Vector2 delayBetweenSpawns = Vector2.one;// wait between animation end and spawn
        /// <summary>
        /// No spawn happens while this many targets are active.
        /// </summary>
        [SerializeField] private int maxSimultaneousTargets = 1;

        /// <summary>
        /// Replaced in Awake by the Target components on this object and its children.
        /// </summary>
        [SerializeField] private List<Target> targets;

        [Header("Properties")]
        [SerializeField] protected List<Target> spawnedTargets;

        [SerializeField] private bool isSpawning;
        [SerializeField] private float lastSpawnTime;
        [SerializeField] private float randomedDelayBetweenSpawns;

        private System.Action debugAllLogicLoopsFinishedCallback;
        private int debugLogicLoopsFinishedCount;

        protected virtual void Awake()
        {
            targets = gameObject.GetComponentsInChildren<Target>().ToList();
        }

        private void OnEnable()
        {
            // Subscribed only while enabled, so a disabled spawner ignores game start, new game
            // and game end.
            SnowballFightManager.OnGameStarted += SnowballFightManager_OnGameStarted;
            SnowballFightManager.OnNewGame += SnowballFightManager_OnNewGame;
            SnowballFightManager.OnEndGame += SnowballFightManager_OnEndGame;
        }
        private void OnDisable()
        {

            SnowballFightManager.OnGameStarted -= SnowballFightManager_OnGameStarted;
            SnowballFightManager.OnNewGame -= SnowballFightManager_OnNewGame;
            SnowballFightManager.OnEndGame -= SnowballFightManager_OnEndGame;
        }

        void Update()
        {
            UpdateSpawning();
        }

        private void UpdateSpawning()
        {
            if (!isSpawning)
                return;

            if (spawnedTargets.Count >= maxSimultaneousTargets)
                return;

            if (Time.time - lastSpawnTime < randomedDelayBetweenSpawns)
                return;

            // Ordering by fresh GUIDs shuffles the candidates, so each target whose CanSpawn is
            // true is equally likely.
            Target spawnableTarget = targets.Where(t => t.CanSpawn()).OrderBy(t => System.Guid.NewGuid()).FirstOrDefault();
            if (!spawnableTarget)
                return; // No target available to spawn

            // On a veto lastSpawnTime stays unchanged, so the attempt repeats next frame.
            if (!TryPrepareTargetForSpawn(spawnableTarget))
                return;

            // The show delay is drawn from spawnDelay, and the closure hands this target back when
            // its loop ends.
            spawnableTarget.DoLogicLoop(() => OnSpawnedTargetLogicLoopFinished(spawnableTarget), Random.Range(spawnDelay.x, spawnDelay.y));
            spawnedTargets.Add(spawnableTarget);
            lastSpawnTime = Time.time;
            // With delayBetweenSpawns (1, 3), the next spawn comes 1 to 3 s after this one, and
            // only once a slot is free.
            randomedDelayBetweenSpawns = Random.Range(delayBetweenSpawns.x, delayBetweenSpawns.y);
        }


        private void SnowballFightManager_OnEndGame(int finalScore, int highscore, int hitsCount, int mostHitsCount)
        {
            StopAndClear();
        }

        private void SnowballFightManager_OnGameStarted(object sender, System.EventArgs e)
        {
            isSpawning = true;
            // Resetting the clock makes the first spawn wait a full random gap after the start
            // click.
            lastSpawnTime = Time.time;
            randomedDelayBetweenSpawns = Random.Range(delayBetweenSpawns.x, delayBetweenSpawns.y);
        }

        private void SnowballFightManager_OnNewGame(int startingLives)
        {
            isSpawning = false;
            // Every target is interrupted, not only the spawned ones, so nothing from the last
            // round keeps running.
            targets.ForEach(t => t.InterruptLogicLoop());
            spawnedTargets.Clear();
        }

        protected virtual void OnSpawnedTargetLogicLoopFinished(Target target)
        {
            OnTargetLogicLoopFinished(target);
            if (spawnedTargets.Count > 0)
                spawnedTargets.RemoveAt(0); // Assumes order of spawning!
        }

        protected virtual void OnTargetLogicLoopFinished(Target target) { }
        protected virtual bool TryPrepareTargetForSpawn(Target target) { return true; }
        protected virtual void OnTargetsCleared() { }

        public virtual void StopAndClear()
        {
            isSpawning = false;
            spawnedTargets.ForEach(t => t.InterruptLogicLoop());
            spawnedTargets.Clear();
            OnTargetsCleared();
        }


        public void DebugSpawn(System.Action finishedAllLogicLoopsCallback = null)
        {
            debugAllLogicLoopsFinishedCallback = finishedAllLogicLoopsCallback;
            // The counter starts at the target count; each target, vetoed or finished, lowers it
            // once, and the callback runs when it reaches zero.
            debugLogicLoopsFinishedCount = targets.Count;
            foreach (Target target in targets)
            {
                if (!TryPrepareTargetForSpawn(target))
                    Debug_OnSingleLogicLoopFinished();
                else
                    target.DoLogicLoop(() => Debug_OnSingleLogicLoopFinished(target), 0);
            }
        }

        private void Debug_OnSingleLogicLoopFinished(Target target = null)
        {
            // Vetoed targets pass no target, so the finished hook is skipped for them.
            if (target)
                OnTargetLogicLoopFinished(target);
            debugLogicLoopsFinishedCount--;
            if (debugLogicLoopsFinishedCount <= 0)
                debugAllLogicLoopsFinishedCallback?.Invoke();
        }

    }

}
