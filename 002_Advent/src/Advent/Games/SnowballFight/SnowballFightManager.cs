/*
 * Central state of the snowball fight: score, hit count, remaining chances, difficulty, pause, the
 * throw freeze and the debug flag. Other components change it through public methods and learn of
 * changes through static events, which is how new games, hits, throws and power-ups reach
 * spawners, snowballs and audio. Start calls NewGame, the first click calls StartGame, and Update
 * raises throwing difficulty while play runs. The hit that takes chances to zero calls EndGame,
 * which saves best score and most hits to PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Main manager of the SnowballFight game. Does not interact with spawners of such directly.
/// </summary>
namespace Advent.Games.SnowballFight
{
    public class SnowballFightManager : SingletonBehaviour<SnowballFightManager>
    {
        public delegate void ChancesDelegate(int chancesLeft);
        /// <summary>
        /// All events are static, so subscribers must unsubscribe when destroyed; invocations use
        /// ?. so having no listener is fine.
        /// </summary>
        public static event ChancesDelegate OnChancesLeftUpdate;

        public delegate void ScoreUpdate(int newScore);
        public static event ScoreUpdate OnScoreUpdate;

        public delegate void EndGameDelegate(int finalScore, int highscore, int hitsCount, int mostHitsCount);
        public static event EndGameDelegate OnEndGame;

        public delegate void PowerUpDelegate(Target_FlyingPowerUp targetPowerUp);
        public static event PowerUpDelegate OnPowerUpGranted;

        public static event ScoreUpdate OnHitsUpdate;

        public delegate void BoolDelegate(bool flag);
        public static event BoolDelegate OnDebugModeToggled;

        public static event System.EventHandler OnPlayerHit;

        public static event System.EventHandler OnGameStarted;

        public static event BoolDelegate OnGamePaused;

        public static event TargetDelegate OnTargetHit;
        public static event SnowballBlockedDelegate OnSnowballBlocked;
        public static event SnowballThrownDelegate OnSnowballThrown;
        public static event NewGameDelegate OnNewGame;


        public delegate void TargetDelegate(Target target);
        public delegate void SnowballBlockedDelegate(SnowballEnemy snowballEnemy);
        public delegate void SnowballThrownDelegate(GameObject snowball);
        public delegate void NewGameDelegate(int startingLives);

        [Header("Tweakables")]
        [SerializeField] private int maxChances = 8;
        /// <summary>
        /// Throw chance at NewGame; every difficultyIncrementInterval seconds difficultyIncrement
        /// is added, capped at 1.
        /// </summary>
        [SerializeField] private float startingDifficulty = 0.15f;
        [SerializeField] private float difficultyIncrement = 0.1f;
        [SerializeField] private float difficultyIncrementInterval = 1f;
        [SerializeField] private int pointsLostOnHit = 20;


        [Header("Properties")]
        [SerializeField] private int playerScore = 0;
        [SerializeField] private int playerHits = 0;
        [SerializeField] private int chancesLeft = 0;
        [SerializeField] private float currentDifficulty = 0.15f;
        [SerializeField] private bool isThrowingFrozen;
        [SerializeField] private bool isPaused = false;
        [SerializeField] private bool gameStarted = false;
        [SerializeField] private bool debugMode = false;

        /// <summary>
        /// Found once in Awake, so throwing targets created later never get difficulty updates.
        /// </summary>
        [SerializeField] private List<Target_ThrowingSnowball> throwingTargets = new List<Target_ThrowingSnowball>();

        #region Properties
        public bool IsThrowingFrozen => isThrowingFrozen;

        public int PlayerScore => playerScore;

        public int ChancesLeft => chancesLeft;

        public int PlayerHits => playerHits;

        public bool IsPaused => isPaused;

        public bool GameStarted => gameStarted;

        public float CurrentDifficulty => currentDifficulty;

        public List<Target_ThrowingSnowball> ThrowingTargets => throwingTargets;

        #endregion

        private float lastDifficultyIncrementTime;

        /// <summary>
        /// PlayerPrefs keys holding the best score and most hits across sessions.
        /// </summary>
        private const string personalHighScorePlayPrefsKey = "SnowballFightHighScore";
        private const string personalMostHitsPlayPrefsKey = "SnowballFightMostHits";

        protected override void Awake()
        {
            base.Awake();
            throwingTargets = FindObjectsByType<Target_ThrowingSnowball>(FindObjectsSortMode.None).ToList();
        }

        private void Start()
        {
            NewGame();
        }

        private void Update()
        {
            IncreaseDifficultyUpdate();
        }

        private void IncreaseDifficultyUpdate()
        {
            // No ramp before the first click, while paused, or in debug mode.
            if (!gameStarted || isPaused || debugMode)
                return;

            if (Time.time - lastDifficultyIncrementTime > difficultyIncrementInterval)
            {
                lastDifficultyIncrementTime = Time.time; // Regardles whether it increments yet

                // With the defaults 0.15 and 0.1, difficulty reads 0.25 after the first step and
                // 0.95 after eight, and clamps to 1 on the ninth.
                currentDifficulty += difficultyIncrement;
                currentDifficulty = Mathf.Clamp01(currentDifficulty);

                throwingTargets.ForEach(t => t.ChanceToThrow = currentDifficulty);
            }
        }

        /// <summary>
        /// Resets to a not-yet-started round and broadcasts the fresh score, hits and chances
        /// before OnNewGame, on which snowballs destroy themselves and spawners stop. It can run
        /// while paused; the final unpause restores timeScale 1.
        /// </summary>
        public void NewGame()
        {
            playerScore = 0;
            playerHits = 0;
            chancesLeft = maxChances;
            gameStarted = false;
            currentDifficulty = startingDifficulty;
            lastDifficultyIncrementTime = Time.time;

            OnScoreUpdate?.Invoke(playerScore);
            OnHitsUpdate?.Invoke(playerHits);
            OnChancesLeftUpdate?.Invoke(chancesLeft);
            OnNewGame?.Invoke(chancesLeft);
            // Always unpause at beginning
            TogglePause(false);
        }

        public void StartGame()
        {
            // Repeated calls do nothing, so OnGameStarted fires once per round.
            if (gameStarted)
                return;
            gameStarted = true;

            OnGameStarted?.Invoke(this, System.EventArgs.Empty);
        }

        public void TogglePause(bool pause)
        {
            // Setting the current state is a no-op and raises no event.
            if (isPaused == pause)
                return;

            isPaused = pause;
            // timeScale 0 stops Time.time, Time.deltaTime, WaitForSeconds and Invoke timers, which
            // halts spawning, the difficulty clock and the player snowball arcs.
            Time.timeScale = isPaused ? 0 : 1;
            OnGamePaused?.Invoke(isPaused);
        }

        /// <summary>
        /// Same state change as TogglePause(bool), with no OnGamePaused raised.
        /// </summary>
        public void TogglePauseWithoutEvent(bool pause)
        {
            if (isPaused == pause)
                return;

            isPaused = pause;
            Time.timeScale = isPaused ? 0 : 1;
        }

        public void TogglePause()
        {
            TogglePause(!isPaused);
        }

        /// <summary>
        /// Keeps the larger of the stored and current values, then reads them back for the event:
        /// stored 120 and score 90 leaves 120 and reports (90, 120, …).
        /// </summary>
        public void EndGame()
        {
            PlayerPrefs.SetInt(personalHighScorePlayPrefsKey, Mathf.Max(PlayerPrefs.GetInt(personalHighScorePlayPrefsKey, 0), playerScore));
            PlayerPrefs.SetInt(personalMostHitsPlayPrefsKey, Mathf.Max(PlayerPrefs.GetInt(personalMostHitsPlayPrefsKey, 0), playerHits));
            PlayerPrefs.Save();

            OnEndGame?.Invoke(playerScore, PlayerPrefs.GetInt(personalHighScorePlayPrefsKey, playerScore), playerHits, PlayerPrefs.GetInt(personalMostHitsPlayPrefsKey, playerHits));
        }

        public void IncrementScore(int increment)
        {
            // A zero change returns before any event.
            if (increment == 0)
                return;
            playerScore += increment;
            // Score never goes below zero: 10 with −20 becomes 0.
            if (playerScore < 0)
                playerScore = 0;

            OnScoreUpdate?.Invoke(playerScore);
        }

        public void IncrementHits(int increment)
        {
            playerHits += increment;
            OnHitsUpdate?.Invoke(playerHits);
        }

        public void IncrementChances(int increment)
        {
            chancesLeft += increment;
            // Clamped to 0..maxChances, so gaining a chance at full count leaves it unchanged but
            // still raises the event.
            chancesLeft = Mathf.Clamp(chancesLeft, 0, maxChances);
            OnChancesLeftUpdate?.Invoke(chancesLeft);
        }

        public void FreezeThrowing(float duration, Target_FlyingPowerUp_SantaHat santaHat)
        {
            // Cancelling first makes a new freeze restart the timer: 5 s at t = 10 then 5 s at t =
            // 12 unfreezes at 17, not 15.
            CancelInvoke(nameof(UnfreezeThrowing));
            isThrowingFrozen = true;
            // A duration of -1 keeps throwing frozen until UnfreezeThrowing is called.
            if (duration != -1f)
                Invoke(nameof(UnfreezeThrowing), duration);

            OnPowerUpGranted?.Invoke(santaHat);
        }

        public void UnfreezeThrowing()
        {
            isThrowingFrozen = false;
        }

        public void HitPlayer()
        {
            if (chancesLeft <= 0)
                return; // Too late to hit - happens when simultaneous snowballs hit!
            chancesLeft--;

            // Visuals on
            OnPlayerHit?.Invoke(this, System.EventArgs.Empty);
            OnChancesLeftUpdate?.Invoke(chancesLeft);

            // The penalty goes through IncrementScore, so it cannot push the score below zero.
            IncrementScore(-pointsLostOnHit);

            // Only the hit that lands exactly on zero ends the game; later hits return at the
            // guard until NewGame refills chances.
            if (chancesLeft == 0)
            {
                EndGame();
                return;
            }
        }

        public void ToggleDebugMode()
        {
            debugMode = !debugMode;
            OnDebugModeToggled?.Invoke(debugMode);

            // int.MaxValue chances make the player practically unkillable; leaving debug mode
            // refills to maxChances rather than restoring the earlier count.
            if (debugMode)
                chancesLeft = int.MaxValue;
            else
                chancesLeft = maxChances;
        }

        /// <summary>
        /// These last three methods only relay to their static events for listeners such as the
        /// audio manager.
        /// </summary>
        public void TargetHit(Target target)
        {
            OnTargetHit?.Invoke(target);
        }

        public void BlockedSnowball(SnowballEnemy snowballEnemy)
        {
            OnSnowballBlocked?.Invoke(snowballEnemy);
        }

        public void SnowballThrown(GameObject snowball)
        {
            OnSnowballThrown?.Invoke(snowball);
        }

    }
}
