/*
 * Runs the otter game's level flow as a scene-wide singleton: loading a level prefab, counting its
 * collectibles, scoring pickups, driving the timed Santa hat power-up and recording results when a
 * level is won. LoadLevel destroys any previous level instance, clears the per-level counters,
 * counts the new level's Collectible children, marks the level active, and then starts a coroutine
 * that places the player at the level's start point. Collect is the entry point for pickups: it
 * updates counts and score, and it calls WinGame once every present has been picked up. WinGame
 * saves the best stars, score and time for each level number in PlayerPrefs. It also raises the
 * unlocked-level limit that LevelSelectTile reads. Obstacles follow Santa hat mode through the
 * OnSantaHatUpdated event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace OtterGame
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so other components may only read it once this object has awoken; a second
        /// GameManager would overwrite it.
        /// </summary>
        public static GameManager Instance;

        /// <summary>
        /// Turned on when a level loads and off again by NewGame.
        /// </summary>
        [SerializeField] private List<GameObject> menuObjects = new List<GameObject>();
        public UIManager uiManager;
        public Timer timer;
        public CameraFollowController cameraFollow;
        public OtterCollisionHandler collisionHandler;

        [Header("Player")]
        public Transform otterPlayer;

        [Header("Settings")]
        [SerializeField] private int fishDeductSeconds = 10;
        /// <summary>
        /// Seconds added to the Santa hat countdown for each hat collected; several hats stack.
        /// </summary>
        [SerializeField] private int santaHatDurationSeconds = 10;
        [SerializeField] private int fishScore = 150;
        [SerializeField] private int santaHatScore = 300;
        [SerializeField] private int presentScore = 150;
        [SerializeField] private int snowflakeScore = 30;

        [Header("Levels")]
        public List<Level> levelPrefabs = new List<Level>();

        [Header("VFX")]
        public GameObject coinCollectBloomEffect;

        /// <summary>
        /// Raised with true when Santa hat mode starts and with false when it ends or is reset;
        /// Obstacle instances subscribe while enabled.
        /// </summary>
        public event Action<bool> OnSantaHatUpdated;

        // Dictionaries to track collectible totals and progress
        private Dictionary<CollectibleType, int> totalPerType = new();
        private Dictionary<CollectibleType, int> collectedPerType = new();

        public int CurrentLevelIndex => currentLevelIndex;
        /// <summary>
        /// Equals the number of level prefabs, which is one past the last valid index for
        /// LoadLevel.
        /// </summary>
        public int MaxLevelIndex => levelPrefabs.Count;
        /// <summary>
        /// Reads the loaded instance, so it must only be used while a level is loaded;
        /// ObjectiveModal reads it when shown.
        /// </summary>
        public float CurrentLevelTimeLimit => currentLevelInstance.timeLimit;
        public bool IsSantaHatModeActive => santaHatModeActive;
        public bool IsLevelActive => levelActive;

        private int totalCollectibles;
        private int collectedTotal;

        private bool levelActive;
        private bool santaHatModeActive;

        private Level currentLevelInstance;
        private int currentLevelIndex;

        private int score;
        /// <summary>
        /// Seconds of Santa hat time left; SantaHatMode counts it down once per second.
        /// </summary>
        private int currentSantaHatTimer;
        /// <summary>
        /// Non-null while SantaHatMode runs, which keeps later hat pickups from starting a second
        /// countdown.
        /// </summary>
        private Coroutine santaHatCoroutine;

        /// <summary>
        /// Results of the most recent win, filled in by WinGame.
        /// </summary>
        public GameStats currentStats;
        public struct GameStats
        {
            public float completionTime;
            public int starsEarned;
            public int pointsEarned;
        }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Each session begins at the level select screen rather than inside a level.
            NewGame();
        }

        public void LoadOnboardingLevel()
        {
            // Ignored while a level is running, so this entry cannot replace a level in progress.
            if (levelActive) { return; }
            LoadLevel(0);
        }

        public void LoadLevel(int index)
        {
            // An out-of-range index, including -1 from PreviousLevel on the first level, wraps to
            // level 0 instead of failing; with no levels at all it only logs.
            if (index < 0 || index >= levelPrefabs.Count)
            {
                Debug.Log("No more levels.");
                if (levelPrefabs.Count > 0) LoadLevel(0);
                return;
            }

            // Menu objects come on with the level; NewGame turns them back off.
            foreach (GameObject menuObject in menuObjects)
                menuObject.SetActive(true);
            PlayFlashVFX();

            // The player stays hidden until PositionPlayerAtStartAfterDelay has placed it, so it
            // is never shown at its old spot in the new level.
            otterPlayer.gameObject.SetActive(false);

            if (currentLevelInstance != null)
            {
                // Destroy takes effect later in the frame, but the reference is cleared at once
                // and CountCollectiblesInLevel only searches the new instance, so the old level's
                // collectibles are never counted.
                Destroy(currentLevelInstance.gameObject);
                currentLevelInstance = null;
            }

            currentLevelIndex = index;
            currentLevelInstance = Instantiate(levelPrefabs[index]);
            Debug.Log("Level loaded: " + currentLevelInstance.gameObject.name);

            // The order matters: InitializeLevelState clears the counters before
            // CountCollectiblesInLevel fills them, and StartLevel sets levelActive so Collect
            // accepts pickups.
            InitializeLevelState();
            CountCollectiblesInLevel();
            StartLevel();
            // Placement runs as a coroutine, so LoadLevel returns before the player is moved and
            // shown.
            PositionPlayerAtStart();
        }

        public void NextLevel()
        {
            LoadLevel(currentLevelIndex + 1);
        }

        public void PreviousLevel() {
            LoadLevel(currentLevelIndex - 1);
        }

        public void RestartLevel() {
            LoadLevel(currentLevelIndex);
        }

        /// <summary>
        /// Leaves no level loaded: the instance is destroyed, the player and menu objects are
        /// hidden, the level select is shown, the timer is stopped and any Santa hat mode is
        /// cleared.
        /// </summary>
        public void NewGame()
        {
            if (currentLevelInstance != null)
            {
                Destroy(currentLevelInstance.gameObject);
                currentLevelInstance = null;
            }

            otterPlayer.gameObject.SetActive(false);
            foreach (GameObject menuObject in menuObjects)
                menuObject.SetActive(false);
            uiManager.ShowLevelSelect();

            timer.StopTimer();
            levelActive = false;
            ResetSantaHatState();
        }
        /// <summary>
        /// Disables the otter drag controller for the current level, preventing the player from shooting.
        /// </summary>
        public void DisableOtterDragController()
        {
            DragAndShoot dragAndShoot = otterPlayer.GetComponent<DragAndShoot>();
            dragAndShoot.HideVisual();
            dragAndShoot.ignoreDragInput = true;
        }

        public void ZeroOutOtterRigidbody()
        {
            otterPlayer.GetComponent<DragAndShoot>().ResetForces();
        }

        /// <summary>
        /// Called when the player falls in a hole to reposition the player at the start of the level.
        /// </summary>
        public void ResetPlayerAfterFallingInHole()
        {
            // Reuses the same start-point coroutine as a level load, including the DragAndShoot
            // reset and the camera reset.
            PositionPlayerAtStart();
        }

        /// <summary>
        /// Positions the player at the start position for the current level.
        /// </summary>
        private void PositionPlayerAtStart()
        {
            StartCoroutine(PositionPlayerAtStartAfterDelay());
        }

        /// <summary>
        /// When a Rigidbody is present, the teleport is followed by one physics-step yield, so
        /// cameraFollow.ResetPosition runs only after the body has moved; without one, the
        /// transform is set directly and the camera resets in the same call.
        /// </summary>
        private IEnumerator PositionPlayerAtStartAfterDelay()
        {

            if (currentLevelInstance == null)
            {
                Debug.LogError("PositionPlayerAtStart ran with no currentLevelInstance set!");
                yield break;
            }

            if (currentLevelInstance.startPoint == null)
            {
                Debug.LogError("Level missing startPoint reference: " + currentLevelInstance.gameObject.name);
                yield break;
            }
            
            // Reset movement and controls
            otterPlayer.gameObject.SetActive(true);
            otterPlayer.GetComponent<DragAndShoot>().Reset();

            // Get start position
            Vector3 targetPos = currentLevelInstance.startPoint.position;
            Rigidbody rb = otterPlayer.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // Temporarily turn off interpolation
                RigidbodyInterpolation originalInterpolation = rb.interpolation;
                rb.interpolation = RigidbodyInterpolation.None;

                // Teleport directly
                rb.position = targetPos;

                // Prevent any leftover momentum
                rb.linearVelocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;

                // Wait one physics step for Unity to shift things internally
                yield return new WaitForFixedUpdate();

                // Restore interpolation
                rb.interpolation = originalInterpolation;
            }
            else
            {
                // Fallback just in case
                otterPlayer.position = targetPos;
            }

            cameraFollow.ResetPosition();
        }


        /// <summary>
        /// Only a shot made while the timer is stopped starts it; later shots leave the running
        /// timer untouched.
        /// </summary>
        public void ShootTriggered()
        {
            if (timer.IsTimerStopped) { 
                timer.StartTimer();
            }
        }

        private void InitializeLevelState()
        {
            totalPerType.Clear();
            collectedPerType.Clear();
            totalCollectibles = 0;
            collectedTotal = 0;

            // Score returns to zero and the display is refreshed on every level load, including
            // restarts.
            ResetScore();
        }

        private void ResetScore()
        {
            score = 0;
            uiManager.SetScoreDisplay(score);
        }

        private void StartLevel()
        {
            levelActive = true;

            // Reset modals and display objective
            uiManager.HideAllModals();
            uiManager.ResetAndShowTimer();
            uiManager.ShowObjectiveModal();

            // Santa hat mode never carries over from a previous level or a restart.
            ResetSantaHatState();
        }


        /// <summary>
        /// Counts every Collectible under the level instance by type; GetComponentsInChildren
        /// without arguments skips inactive objects, so disabled collectibles are not in the
        /// totals.
        /// </summary>
        private void CountCollectiblesInLevel()
        {
            Collectible[] collectibles = currentLevelInstance.GetComponentsInChildren<Collectible>();

            foreach (Collectible coll in collectibles)
            {
                if (!totalPerType.ContainsKey(coll.type))
                    totalPerType.Add(coll.type, 0);

                totalPerType[coll.type]++;
                totalCollectibles++;
            }
        }

        public void Collect(Collectible collectible)
        {
            // Pickups before a level starts or after a win are ignored, because levelActive is
            // false then.
            if (!levelActive) { return; }

            if (!collectedPerType.ContainsKey(collectible.type))
                collectedPerType.Add(collectible.type, 0);

            collectedPerType[collectible.type]++;
            collectedTotal++;

            ReactToCollectibleType(collectible.type);

            // Only presents decide the win; fish, hats and snowflakes add score and effects but
            // are not required.
            if (CollectAllPresentsWinCondition())
                WinGame();
        }

        private bool CollectAllPresentsWinCondition()
        {
            // With no present collected yet there is no win, so the lookup below is reached only
            // once a present has been counted.
            if (!collectedPerType.ContainsKey(CollectibleType.Present))
                return false;

            // Example: a level with 4 presents is won on the 4th present collected, whatever else
            // remains.
            return collectedPerType[CollectibleType.Present] >= totalPerType[CollectibleType.Present];
        }

        private void ReactToCollectibleType(CollectibleType type) {
            switch (type)
            {
                case CollectibleType.Fish:
                    FishPowerupCollected();
                    SoundManager.Instance.PlayCollectFish();
                    score += fishScore;
                    PlayFlashVFX();
                    break;

                case CollectibleType.SantaHat:
                    // Adds to a countdown that may already be running; only the first hat starts
                    // the coroutine. Example: with 10 seconds per hat, grabbing a second hat with
                    // 6 seconds left gives 16 seconds.
                    currentSantaHatTimer += santaHatDurationSeconds;
                    if (santaHatCoroutine == null) { 
                        santaHatCoroutine = StartCoroutine(SantaHatMode());
                    }
                    SoundManager.Instance.PlayCollectSantaHat();
                    score += santaHatScore;
                    PlayFlashVFX();
                    break;
                case CollectibleType.Present:
                    SoundManager.Instance.PlayCollectPresent();
                    score += presentScore;
                    break;
                case CollectibleType.Snowflake:
                    SoundManager.Instance.PlayCollectSnowflake();
                    score += snowflakeScore;
                    break;
            }
            // Every type, including any not listed in the switch, refreshes the score display.
            uiManager.SetScoreDisplay(score);
        }

        private void FishPowerupCollected()
        {
            timer.UpdateTimer(-fishDeductSeconds);
        }

        /// <summary>
        /// Keeps hat mode on until the countdown reaches zero and the otter is no longer inside any
        /// obstacle trigger, polled every half second. A hat picked up during that wait refills the
        /// timer, and the outer loop counts it down again. Obstacles are triggers during hat mode,
        /// so ending it while the otter overlaps one would turn that obstacle solid around the
        /// otter.
        /// </summary>
        private IEnumerator SantaHatMode()
        {
            SetSantaHatModeActive(true);
            do
            {
                while(currentSantaHatTimer > 0) { 
                    yield return new WaitForSeconds(1f);
                    currentSantaHatTimer--;
                }

                while (collisionHandler.CurrentTriggeredObstacles > 0) { 
                    yield return new WaitForSeconds(.5f);
                }
            } while (currentSantaHatTimer > 0);

            SetSantaHatModeActive(false);
            // Cleared so the next hat starts a new coroutine.
            santaHatCoroutine = null;
        }

        /// <summary>
        /// Stopping the coroutine skips its own cleanup, so the handle is cleared and the mode is
        /// switched off here. The triggered-obstacle set is emptied too, so a stale count cannot
        /// hold hat mode on later.
        /// </summary>
        private void ResetSantaHatState()
        {
            if (santaHatCoroutine != null) {
                StopCoroutine(santaHatCoroutine);
                santaHatCoroutine = null;
            }

            currentSantaHatTimer = 0;
            collisionHandler.ResetTriggeredObstacles();

            SetSantaHatModeActive(false);
        }

        /// <summary>
        /// DragAndShoot's onSetSantaHat, which OtterAnimationController listens to, is raised
        /// before OnSantaHatUpdated. The flag is updated last, so listeners still see the old
        /// IsSantaHatModeActive.
        /// </summary>
        private void SetSantaHatModeActive(bool active) {
            otterPlayer.GetComponent<DragAndShoot>().onSetSantaHat.Invoke(active);

            OnSantaHatUpdated?.Invoke(active);
            santaHatModeActive = active;
        }

        /// <summary>
        /// Disabling and then enabling the effect object restarts whatever it runs on enable, even
        /// if it was still active.
        /// </summary>
        public void PlayFlashVFX() {
            coinCollectBloomEffect.SetActive(false);
            coinCollectBloomEffect.SetActive(true);
        }
        
        private void WinGame()
        {
            DisableOtterDragController();
            // Clearing levelActive stops Collect from counting further pickups or triggering
            // another win.
            levelActive = false;
            timer.StopTimer();

            // Read after the timer stops, so the saved time and the star count use the same value.
            float completionTime = timer.CurrentTime;
            int starCount = CalculateStarScore(completionTime);
            // The cast truncates the difference before multiplying: a 60-second limit finished in
            // 42.7 seconds gives 17 × 5 = 85 points, while 70.5 seconds gives -10 × 5 = -50.
            int timePointsEarned = (int)(currentLevelInstance.timeLimit - completionTime) * 5;
            // A negative total (a slow finish) is clamped to zero.
            int totalPointsEarned = Mathf.Max(0, score + timePointsEarned);
            
            // Stats are keyed by the 1-based level number, matching LevelSelectTile.levelNumber.
            // "{}" is both the default and what ClearSavedStatsForCurrentLevel writes, and it
            // selects the fresh-record branch.
            string savedStatsString = PlayerPrefs.GetString("Otter_LevelStats_" + (currentLevelIndex + 1), "{}");

            if (savedStatsString == "{}")
            {
                LevelStats newStats = new LevelStats();
                newStats.stars = starCount;
                newStats.highScore = totalPointsEarned;
                newStats.bestTime = completionTime;

                string newStatsString = JsonUtility.ToJson(newStats, true);
                PlayerPrefs.SetString("Otter_LevelStats_" + (currentLevelIndex + 1), newStatsString);
            }
            else
            {
                LevelStats savedStats = JsonUtility.FromJson<LevelStats>(savedStatsString);

                LevelStats newStats = new LevelStats();
                // Each field keeps its own best separately: most stars, highest score and lowest
                // time, which may come from different runs.
                newStats.stars = savedStats.stars > starCount ? savedStats.stars : starCount;
                newStats.highScore = savedStats.highScore > totalPointsEarned ? savedStats.highScore : totalPointsEarned;
                newStats.bestTime = savedStats.bestTime < completionTime ? savedStats.bestTime : completionTime;

                string newStatsString = JsonUtility.ToJson(newStats, true);
                PlayerPrefs.SetString("Otter_LevelStats_" + (currentLevelIndex + 1), newStatsString);
            }

            Debug.Log("stats stored to: Otter_LevelStats_" + (currentLevelIndex + 1));


            GameStats newGameStats = new GameStats();
            newGameStats.completionTime = completionTime;
            newGameStats.pointsEarned = totalPointsEarned;
            newGameStats.starsEarned = starCount;
            currentStats = newGameStats;
            
            UnlockNextLevel();
            uiManager.ShowWinModal();
        }

        private void UnlockNextLevel()
        {
            Debug.Log("Otter_MaxUnlockedLevel: " + PlayerPrefs.GetInt("Otter_MaxUnlockedLevel", 1) + " | current level index: " + currentLevelIndex.ToString());
            // The limit is stored 1-based and defaults to 1. Winning index 0 raises it to 2, while
            // replaying an earlier level never lowers it.
            if (PlayerPrefs.GetInt("Otter_MaxUnlockedLevel", 1) <= currentLevelIndex + 1)
            {
                PlayerPrefs.SetInt("Otter_MaxUnlockedLevel", currentLevelIndex + 2);
            }
        }

        public void ClearSavedStatsForCurrentLevel() {
            PlayerPrefs.SetString("Otter_LevelStats_" + (currentLevelIndex + 1), "{}");
        }

        /// <summary>
        /// Runs the full win path without checking presents or levelActive.
        /// </summary>
        public void ForceWinGame() {
            WinGame();
        }

        /// <summary>
        /// Example with a 60-second limit: up to 60 seconds earns 3 stars, up to 75 seconds earns
        /// 2, and anything slower earns 1.
        /// </summary>
        private int CalculateStarScore(float completionTime)
        {
            if (completionTime <= currentLevelInstance.timeLimit)
                return 3;

            if(completionTime <= currentLevelInstance.timeLimit * 1.25f)
                return 2;
            
            return 1;
        }
    }
}
