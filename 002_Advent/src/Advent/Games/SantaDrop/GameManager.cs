/*
 * Runs one drop-and-merge round: the dropper holds a freshly spawned piece, Update releases it on
 * Space, a desktop click or the end of a touch, and the next piece is spawned only after the
 * dropped one reports its first hit and the lose zone is empty. Pieces report merges back through
 * the combineFruit delegate, and CombinePieces spawns the next type, animates the two originals
 * away in coroutines and adds score. FixedUpdate ends the game once resting pieces stay in the
 * lose zone long enough, but it pauses that check while merge animations run. Start restores a
 * SaveManager save or begins a new game, and state is saved on pause or quit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Advent.Core;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Advent.Games.SantaDrop
{
    public class GameManager : MonoBehaviour
    {
        [SerializeField] PieceDropper Dropper;
        [SerializeField] UIManager UIManager;
        /// <summary>
        /// Polled every physics step by FixedUpdate and on each first hit to find pieces sitting
        /// above the line.
        /// </summary>
        [SerializeField] Collider2D loseAreaCollider;
        /// <summary>
        /// Its WarningArea component, if present, drives the tint and animation handlers below.
        /// </summary>
        [SerializeField] Collider2D warningAreaCollider;


        [Header("Game Settings")]
        [SerializeField] private GameConfig gameConfig;
        /// <summary>
        /// Seconds that pieces must rest in the lose zone without a break before GameOver, summed
        /// from fixedDeltaTime.
        /// </summary>
        [SerializeField] private float GameOverColliderCheckDelay = 0.4f;
        [SerializeField] private float MergeImpulseForce = 10f;
        /// <summary>
        /// Multiplies the merged piece's CircleCollider2D radius to get the circle searched for
        /// neighbours to push away.
        /// </summary>
        [SerializeField] private float MergeImpulseForceRadiusFactor = 1f;
        [Header("Powerups")]
        [SerializeField] private Powerup freePiecePowerup;
        [SerializeField] private Powerup destroyOnePowerup;
        /// <summary>
        /// In destroy-one mode, pieces whose Type is above this value are tinted as not selectable.
        /// </summary>
        [SerializeField] private int maxSelectablePiece = 5;

        [Header("Effects")]
        [SerializeField] private GameObject SparkleFX;
        [SerializeField] private float SparkFXYOffset = -0.63f;

        [Header("Debug")]
        [SerializeField] private bool debug = false;
        [SerializeField] private Vector3 debugScale = new Vector3(1.25f, 1.25f, 1f);
        [SerializeField] TextMeshProUGUI debugText;

        private List<GamePiece> gamePieces;
        private bool canDrop = false;
        private bool isGameOver = false;
        /// <summary>
        /// Exclusive upper bound for random piece types; it grows during play as larger pieces are
        /// merged.
        /// </summary>
        private int currentBiggestFruitSpawn;
        /// <summary>
        /// Type shown in the next-piece icon and spawned by the next argument-free
        /// SetupNextGamePiece call.
        /// </summary>
        private int nextGamePieceType;

        /// <summary>
        /// Reused buffers, so the zone query in each physics step allocates no new lists; NoFilter
        /// reports every overlapping collider whatever its layer.
        /// </summary>
        private List<Collider2D> loseZoneOverlaps = new List<Collider2D>();
        private List<GamePiece> loseZonePieces = new List<GamePiece>();
        private ContactFilter2D loseZoneFilter = new ContactFilter2D().NoFilter();
        /// <summary>
        /// Continuous rest time in the lose zone; reset to zero whenever the zone is empty or any
        /// piece in it is awake.
        /// </summary>
        private float loseZoneOccupiedTime = 0f;
        /// <summary>
        /// Raised by two per merge and lowered by each finished MergePiece coroutine; while it is
        /// above zero the lose check is skipped, so shrinking pieces cannot end the game.
        /// </summary>
        private int mergesInProgress = 0;
        /// <summary>
        /// Set when a dropped piece lands while the lose zone is occupied; FixedUpdate then spawns
        /// the next piece once the zone empties.
        /// </summary>
        private bool waitingForLoseZoneToClear = false;

        private int score = 0;
        private int santas = 0;

        /// <summary>
        /// PlayerPrefs keys; the best score and the best santa count are each kept as separate
        /// maxima, so they may come from different games.
        /// </summary>
        private string HighScoreKey = "SantaDrop_HighScore";
        private string HighScoreSantasKey = "SantaDrop_HighScoreSantas";

        private SaveManager saveManager;

        /// <summary>
        /// Arguments are the type of the first merged piece and the resulting type.
        /// </summary>
        public static event Action<int, int> OnPieceCombination;
        public static event Action<int, int> OnScoreUpdated;
        public static event Action OnNewGame;
        public static event Action OnGameOver;
        public static event Action OnGameWarning;

        /// <summary>
        /// Touch position at the last Began or Moved phase, so each Moved event passes only the
        /// movement since the previous one.
        /// </summary>
        private Vector2 touchPositionStart = new Vector2();

        private void Start()
        {
            // Without a config nothing is set up, gamePieces stays null and FixedUpdate returns
            // early.
            if (gameConfig == null)
            {
                return;
            }

            gamePieces = new List<GamePiece>();
            saveManager = new SaveManager();

            UIManager.Init(this);

            if (freePiecePowerup != null)
            {
                freePiecePowerup.Init(this);
                // The powerups invoke these delegates when their icons are clicked.
                freePiecePowerup.ActivatePowerup += SetupFreePiece;
            }

            if (destroyOnePowerup != null)
            {
                destroyOnePowerup.Init(this);
                destroyOnePowerup.ActivatePowerup += EnableDestroyOneMode;
                destroyOnePowerup.DeactivatePowerup += DisableDestroyOneMode;
            }

            if (warningAreaCollider != null)
            {
                WarningArea warningArea = warningAreaCollider.GetComponent<WarningArea>();

                if (warningArea != null)
                {
                    warningArea.OnWarningStart += OnWarningStart;
                    warningArea.OnWarningContinued += OnWarningContinued;
                    warningArea.OnWarningEnd += OnWarningEnd;
                }

            }

            if (debugText)
            {
                debugText.text = "Debug mode: " + (debug ? "ON" : "OFF");
            }

            // A higher sleep threshold lets settled pieces fall asleep sooner, and ArePiecesAtRest
            // needs sleeping bodies; OnDestroy sets this global to 0.01 when the manager goes
            // away.
            Physics2D.linearSleepTolerance = 0.5f;

            // A saved game, when present, is resumed instead of a fresh one.
            if (!LoadGame())
            {
                NewGame();
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space) && canDrop)
            {
                DropPiece();
            }

            // On desktop a left click drops unless it lands on UI, and the touch handling below is
            // skipped.
            if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Desktop)
            {

                if (Input.GetMouseButtonDown(0) && !IsPointerOverUIObject() && canDrop)
                {
                    DropPiece();
                }
                return;
            }

            if (Input.touchCount > 0)
            {
                // Touches over UI, or while the dropper is disabled (paused or in destroy-one
                // mode), are ignored, including position tracking.
                if (IsPointerOverUIObject() || !Dropper.IsEnabled())
                {
                    return;
                }

                Touch touch = Input.GetTouch(0);

                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        {
                            touchPositionStart = touch.position;
                            break;
                        }

                    case TouchPhase.Moved:
                        {
                            // Relative drag: a 50 pixel move with the dropper's default 0.01
                            // factor shifts it 0.5 world units.
                            Dropper.UpdateDropperLocationMobile(touch.position.x - touchPositionStart.x);
                            touchPositionStart = touch.position;
                            break;
                        }

                    case TouchPhase.Ended:
                        {
                            // Lifting the finger drops, so a drag to aim ends in a release.
                            if (canDrop)
                            {
                                DropPiece();
                            }
                            break;
                        }
                }
            }
        }

        private void FixedUpdate()
        {
            if (isGameOver || gamePieces == null || loseAreaCollider == null)
            {
                return;
            }

            // While merges animate, the timer neither grows nor resets.
            if (mergesInProgress > 0)
            {
                return;
            }

            int piecesInLoseZone = GetGamePiecesInZone(loseAreaCollider, loseZonePieces);
            if (piecesInLoseZone == 0)
            {
                // An empty zone clears the timer and releases any next piece that was held back.
                loseZoneOccupiedTime = 0;

                if (waitingForLoseZoneToClear)
                {
                    waitingForLoseZoneToClear = false;
                    SetupNextGamePiece();
                    canDrop = true;
                }

                return;
            }

            // Any awake piece resets the timer, so the delay must pass in one unbroken stretch of
            // rest.
            if (!ArePiecesAtRest(loseZonePieces))
            {
                loseZoneOccupiedTime = 0;
                return;
            }

            // With a 0.4 second delay and a 0.02 second step, GameOver fires on the 20th straight
            // resting step.
            loseZoneOccupiedTime += Time.fixedDeltaTime;

            if (loseZoneOccupiedTime >= GameOverColliderCheckDelay)
            {
                GameOver();
            }
        }

        public void NewGame()
        {
            // The held piece is in gamePieces too, so it is destroyed here with the board.
            ClearAllGamePieces();

            // The old save is cleared so a restart cannot resume it.
            saveManager.ClearSave();

            score = 0;
            santas = 0;
            canDrop = true;
            isGameOver = false;
            loseZoneOccupiedTime = 0;
            mergesInProgress = 0;
            waitingForLoseZoneToClear = false;

            currentBiggestFruitSpawn = gameConfig.BiggestInitialPieceToSpawn;
            // Rolled before SetupNextGamePiece, which spawns this type and then rolls a new one
            // for the preview.
            nextGamePieceType = GetNewPieceType();

            SetupNextGamePiece();

            // The dropper becomes enabled after a zero-second wait, on a later frame, not during
            // this call.
            Dropper.EnableDropperWithDelay();

            OnNewGame?.Invoke();
        }

        private void DropPiece()
        {
            if (!Dropper.IsEnabled())
            {
                return;
            }

            // canDrop stays false until OnGamePieceCollision or FixedUpdate spawns the next piece.
            canDrop = false;
            Dropper.Drop();
        }

        private void SetupNextGamePiece(int? type = null)
        {
            // A given type (used when loading) replaces the queued one, yet nextGamePieceType is
            // still rerolled below.
            int pieceType = type ?? nextGamePieceType;
            GamePiece newGamePiece = SpawnNewGamePiece(pieceType, Dropper.transform.position, Quaternion.identity);
            newGamePiece.onGamePieceFirstHit = OnGamePieceCollision;
            // The held piece has physics off until Dropper.Drop turns it on; its tag makes
            // GetGamePiecesInZone ignore it at the top of the board.
            newGamePiece.DisablePhysics();

            newGamePiece.tag = "TaggedObject";

            Dropper.SetCurrentlyHeldPiece(newGamePiece);

            nextGamePieceType = GetNewPieceType();
            UIManager.SetNextPieceIcon(gameConfig.GamePieceData[nextGamePieceType].GamePieceNextIcon);
        }

        private GamePiece SpawnNewGamePiece(int newFruitType, Vector3 location, Quaternion rotation, bool wasCombined = false)
        {
            // Index -1 selects the free piece; indices past the table return null.
            if (newFruitType >= gameConfig.GamePieceData.Length)
            {
                return null;
            }

            GameObject gameObject;

            if (newFruitType == -1)
            {
                gameObject = Instantiate(gameConfig.FreePieceData.GamePiecePrefab, location, Quaternion.identity);
                gameObject.name = "Star Piece";
            }
            else
            {
                // Loaded pieces keep their saved rotation, while merged and held pieces pass
                // identity; the free piece always uses identity.
                gameObject = Instantiate(gameConfig.GamePieceData[newFruitType].GamePiecePrefab, location, rotation);
                gameObject.name = "Piece " + newFruitType.ToString();
                gameObject.transform.position = location;
            }

            if (debug)
            {
                gameObject.transform.localScale = debugScale;
            }

            GamePiece gamePiece = gameObject.GetComponent<GamePiece>();
            if (gamePiece == null)
            {
                gamePiece = gameObject.AddComponent<GamePiece>();
            }
            gamePiece.SetupGamePiece(newFruitType, wasCombined);
            // Every spawned piece reports merges through this delegate and is tracked in
            // gamePieces, held pieces included.
            gamePiece.combineFruit = CombinePieces;

            gamePieces.Add(gamePiece);

            return gamePiece;
        }

        void OnGamePieceCollision()
        {
            // canDrop is true when a next piece is already held, so a late hit must not spawn a
            // second one.
            if (canDrop)
            {
                return;
            }

            int piecesInLoseZone = GetGamePiecesInZone(loseAreaCollider, loseZonePieces);
            // With pieces still in the lose zone, the next piece waits until FixedUpdate sees the
            // zone empty.
            if (piecesInLoseZone > 0)
            {
                waitingForLoseZoneToClear = true;
                return;
            }

            SetupNextGamePiece();
            canDrop = true;
        }

        private void CombinePieces(GamePiece one, GamePiece two)
        {
            // The new piece appears halfway between the two merged pieces.
            Vector3 spawnPosition = Vector3.Lerp(one.transform.position, two.transform.position, 0.5f);

            // One type up, clamped to the last index: merging two type 3 pieces gives type 4, and
            // merging two of the last type gives the last type again.
            int nextPieceIndex = Mathf.Min(two.Type + 1, gameConfig.GamePieceData.Length - 1);

            // The random pool widens by one when a merge passes the current bound, up to
            // BiggestPieceToSpawn; from 3 to 4 means random types 0 to 3 can now drop.
            if (nextPieceIndex > currentBiggestFruitSpawn && currentBiggestFruitSpawn < gameConfig.BiggestPieceToSpawn)
            {
                currentBiggestFruitSpawn++;
            }

            GamePiece gamePiece = SpawnNewGamePiece(nextPieceIndex, spawnPosition, Quaternion.identity, true);
            gamePiece.name = "Combined Piece " + nextPieceIndex.ToString();

            if (debug)
            {
                gamePiece.transform.localScale = debugScale;
            }

            GameObject fx = Instantiate(SparkleFX, spawnPosition, Quaternion.identity);
            fx.transform.Translate(0, SparkFXYOffset, 0);

            // Counts only the two originals; the new piece's coroutine does not decrement.
            mergesInProgress += 2;

            StartCoroutine(CreateMergedPiece(gamePiece));

            StartCoroutine(MergePiece(one));
            StartCoroutine(MergePiece(two));

            // Points come from the resulting type, so a type 4 result scores type 4's MergePoints.
            int mergePoints = gameConfig.GamePieceData[nextPieceIndex].MergePoints;
            UpdateScore(mergePoints);

            OnPieceCombination?.Invoke(one.Type, nextPieceIndex);
        }

        IEnumerator MergePiece(GamePiece piece)
        {
            // Physics is off and the piece is drawn one layer back so the merged piece covers it
            // during the 0.375 second animation.
            piece.DisablePhysics();

            var spriteRenderer = piece.GetComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder -= 1;
            piece.StartCombineAnimation();

            yield return new WaitForSeconds(0.375f);

            gamePieces.Remove(piece);
            Destroy(piece.gameObject);

            // Clamped at zero, since NewGame may reset the counter while this coroutine is still
            // waiting.
            mergesInProgress = Mathf.Max(0, mergesInProgress - 1);
        }

        IEnumerator CreateMergedPiece(GamePiece piece)
        {
            // Drawn one layer in front of the vanishing originals, with physics off for one frame
            // before it rejoins the simulation.
            piece.DisablePhysics();

            var spriteRenderer = piece.GetComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder += 1;
            piece.StartCreatedAnimation();

            yield return new WaitForSeconds(0);

            // A piece of the last type leaves gamePieces, so it is not saved, tinted or cleared,
            // and it keeps physics disabled; this coroutine does not destroy it.
            if (piece.Type == gameConfig.GamePieceData.Length - 1)
            {
                gamePieces.Remove(piece);
                yield break;
            }
            else
            {
                piece.EnablePhysics();

                float mergeRadius = piece.GetComponent<CircleCollider2D>().radius * MergeImpulseForceRadiusFactor;

                Collider2D[] colliders = Physics2D.OverlapCircleAll(piece.transform.position, mergeRadius);

                foreach (var collider in colliders)
                {
                    GamePiece nearbyPiece = collider.gameObject.GetComponent<GamePiece>();

                    // Skips the merged piece itself, non-pieces and pieces flagged toDestroy.
                    if (collider == piece.GetComponent<Collider2D>() || nearbyPiece == null || nearbyPiece.toDestroy)
                        continue;

                    if (collider is CircleCollider2D)
                    {
                        Vector3 directionFromMyPiece = (collider.transform.position - piece.transform.position).normalized;
                        // Impulse is applied at the neighbour's near edge, pointing away: a
                        // neighbour at (1,0) with radius 0.5 is pushed along (1,0) from the point
                        // (0.5,0).
                        Vector3 pointOfforce = collider.transform.position - directionFromMyPiece * ((CircleCollider2D)collider).radius;

                        Vector3 forceVector = directionFromMyPiece * MergeImpulseForce;
                        collider.attachedRigidbody.AddForceAtPosition(forceVector, pointOfforce, ForceMode2D.Impulse);
                    }
                }
            }
        }

        private void GameOver()
        {
            // Input stops and every body is frozen so the final board stays in place.
            canDrop = false;
            isGameOver = true;
            Dropper.SetEnabled(false);

            foreach (GamePiece gp in gamePieces)
            {
                if (gp.MyRigidbody != null)
                {
                    gp.MyRigidbody.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePosition;
                }
            }

            // Each best value is raised only if this game beat it.
            PlayerPrefs.SetInt(HighScoreKey, Mathf.Max(PlayerPrefs.GetInt(HighScoreKey, 0), score));
            PlayerPrefs.SetInt(HighScoreSantasKey, Mathf.Max(PlayerPrefs.GetInt(HighScoreSantasKey, 0), santas));

            // A finished game must not be resumed on the next start.
            saveManager.ClearSave();

            OnGameOver?.Invoke();
            UIManager.ShowGameOverModal(score, santas);
        }

        void OnWarningStart()
        {

            // Every tracked piece gets the tint and animation, not only those near the line.
            foreach (GamePiece gp in gamePieces)
            {
                gp.ApplyWarningTint();
                gp.StartWarningAnimation();
            }

            OnGameWarning?.Invoke();
        }

        void OnWarningContinued()
        {
            foreach (GamePiece gp in gamePieces)
            {
                gp.StartWarningAnimation();
            }
        }

        void OnWarningEnd()
        {
            Debug.Log("Warning Ended");
            foreach (GamePiece gp in gamePieces)
            {
                gp.EndWarningAnimation();
            }
        }

        /// <summary>
        /// Fills results with pieces overlapping the zone, except the tagged held piece, and
        /// returns how many there are; it clears results first so entries from an earlier step
        /// never survive, even for a null zone.
        /// </summary>
        private int GetGamePiecesInZone(Collider2D zone, List<GamePiece> results)
        {
            results.Clear();

            if (zone == null)
            {
                return 0;
            }

            zone.Overlap(loseZoneFilter, loseZoneOverlaps);

            foreach (Collider2D other in loseZoneOverlaps)
            {
                GamePiece gp = other.gameObject.GetComponent<GamePiece>();

                if (gp != null && !other.CompareTag("TaggedObject"))
                {
                    results.Add(gp);
                }
            }

            return results.Count;
        }

        /// <summary>
        /// True for an empty list; pieces without a body or whose body is not simulated are
        /// skipped, so only awake simulated bodies count as motion.
        /// </summary>
        private bool ArePiecesAtRest(List<GamePiece> pieces)
        {
            foreach (GamePiece gp in pieces)
            {
                Rigidbody2D rb = gp.MyRigidbody;
                if (rb == null)
                {
                    continue;
                }

                if (!rb.simulated)
                {
                    continue;
                }

                if (!rb.IsSleeping())
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Null is ignored; otherwise the piece is untracked and destroyed.
        /// </summary>
        public void RemoveGamePiece(GamePiece piece)
        {
            if (piece == null)
            {
                return;
            }

            gamePieces.Remove(piece);
            Destroy(piece.gameObject);
        }

        private void ClearAllGamePieces()
        {
            // Only pieces still in gamePieces are destroyed.
            foreach (GamePiece gp in gamePieces)
            {
                Destroy(gp.gameObject);
            }

            gamePieces.Clear();
        }

        private void UpdateScore(int Delta)
        {
            score += Delta;

            // A delta equal to the last type's MergePoints counts as a santa, whichever merge
            // produced it.
            if (Delta == gameConfig.GamePieceData[gameConfig.GamePieceData.Length - 1].MergePoints)
            {
                santas++;
            }

            OnScoreUpdated.Invoke(score, santas);
        }

        // POWERUPS
        public void SetupFreePiece()
        {
            // Works only while a droppable piece is held; the held piece is swapped for the free
            // piece (type -1) with the same tag and first-hit callback, so the drop flow is
            // unchanged and the queued next type stays as it was.
            if (!canDrop)
            {
                return;
            }

            GamePiece heldPiece = Dropper.ClearCurrentlyHeldPiece();
            gamePieces.Remove(heldPiece);
            Destroy(heldPiece.gameObject);

            GamePiece newGamePiece = SpawnNewGamePiece(-1, Dropper.transform.position, Quaternion.identity);
            newGamePiece.DisablePhysics();
            newGamePiece.tag = "TaggedObject";
            newGamePiece.onGamePieceFirstHit = OnGamePieceCollision;

            Dropper.SetCurrentlyHeldPiece(newGamePiece);
        }

        public void EnableDestroyOneMode()
        {
            // Dropping stops while a piece is picked; larger pieces, except the held one, are
            // greyed out.
            canDrop = false;
            Dropper.SetEnabled(false);

            foreach (GamePiece gp in gamePieces)
            {
                if (gp.Type > maxSelectablePiece && !Dropper.isHoldingGamePiece(gp))
                {
                    gp.ApplyDisabledTint();
                }
            }
        }

        public void DisableDestroyOneMode()
        {
            // Untints the same selection that EnableDestroyOneMode tinted, then lets dropping
            // resume.
            foreach (GamePiece gp in gamePieces)
            {
                if (gp.Type > maxSelectablePiece && !Dropper.isHoldingGamePiece(gp))
                {
                    gp.AnimateRemoveTint();
                }
            }

            canDrop = true;
            Dropper.SetEnabled(true);
        }

        // SAVE GAME AND LOAD GAME
        public void SaveGame()
        {
            // A finished game is never saved.
            if (isGameOver)
            {
                return;
            }

            // The held piece alone in the list with no score means nothing worth resuming.
            if (gamePieces.Count <= 1 && score == 0 && santas == 0)
            {
                return;
            }

            GameSaveData saveData = new GameSaveData(gamePieces);

            saveData.score = score;
            saveData.santas = santas;

            saveData.nextPieceType = nextGamePieceType;
            saveData.currentBiggestFruitSpawn = currentBiggestFruitSpawn;

            // Powerup charge is saved so LoadGame can restore it after the reset that OnNewGame
            // triggers.
            saveData.freePieceProgress = freePiecePowerup.MergeCounter;
            saveData.destroyOneProgress = destroyOnePowerup.MergeCounter;
            saveManager.SaveGame(saveData);
        }

        private bool LoadGame()
        {
            GameSaveData saveData = saveManager.LoadGame();

            if (saveData == null)
            {
                return false;
            }

            // OnNewGame must fire first: it resets powerup counters, and the saved progress is
            // applied to them below.
            OnNewGame?.Invoke();

            score = saveData.score;
            santas = saveData.santas;
            // Pushes the restored score to listeners such as the UI.
            OnScoreUpdated.Invoke(score, santas);
            currentBiggestFruitSpawn = saveData.currentBiggestFruitSpawn;
            nextGamePieceType = saveData.nextPieceType;

            freePiecePowerup.SetCurrentMergeCount(saveData.freePieceProgress);
            destroyOnePowerup.SetCurrentMergeCount(saveData.destroyOneProgress);

            foreach (GamePieceSaveData gamePieceData in saveData.gamePieces)
            {
                SpawnNewGamePiece(gamePieceData.type, gamePieceData.position, gamePieceData.rotation);
            }

            // Restores the held piece by type; the saved next type is then rerolled inside
            // SetupNextGamePiece.
            SetupNextGamePiece(saveData.currentlyHeldPieceType);

            Dropper.EnableDropperWithDelay();
            canDrop = true;

            return true;
        }

        void OnApplicationQuit()
        {
            SaveGame();
        }

        /// <summary>
        /// Pausing is when the app goes to the background, so the board is saved then as well as on
        /// quit.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                SaveGame();
            }
        }

        private int GetNewPieceType()
        {
            // Integer Random.Range excludes the maximum, so a bound of 4 yields types 0 to 3.
            return UnityEngine.Random.Range(0, currentBiggestFruitSpawn);
        }

        private bool IsPointerOverUIObject()
        {
            // Any UI raycast hit at the pointer position counts as over UI.
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            return results.Count > 0;
        }

        void OnDestroy()
        {
            // Sets the global sleep threshold that Start raised.
            Physics2D.linearSleepTolerance = 0.01f;
        }

        public void ToggleDebugMode()
        {
        }
    }
}
