/*
 * Drives one run of the ski game: each frame it recalculates the score band, eases the scroll
 * speed toward the difficulty target, slides each active object set from the start position toward
 * the end position, promotes the next queued set once an active one passes its spawn point, and
 * depth-sorts every object by height. Sets move from queuedObjectSets into objectSets and go back
 * to their pools once finished or on reset. Pickups and hits arrive through the Collect and
 * HitObstacle methods, which update score, health, achievements and the difficulty manager. Pause
 * state is shared with listeners through static events and gated by PausingAllowed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using Advent.Core;

namespace SkiGame
{
	public class SkiGameController : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake; the last controller to wake overwrites it, and other classes here reach
		/// the player and game state through it.
		/// </summary>
		public static SkiGameController instance;
		
		/// <summary>
		/// Raised at the end of ResetGame, after sets, player, state and difficulty have all been
		/// reset.
		/// </summary>
		public static event System.Action OnReset;
		
		/// <summary>
		/// Overwritten in Awake by the first Player found in the scene, so an Inspector assignment
		/// is replaced.
		/// </summary>
		public Player player;
		public ExpandUI expandUI;
		[HideInInspector] public SkiGameSFXManager sfxManager;
		public GameScreenController gameScreenController;
		[HideInInspector] public SkiGameDifficultyManager difficultyManager;
		public GameObject _startGameText;
		
		[Header("Game State")]
		public SkiGameState gameState;
		public DifficultyLevel[] difficultyLevels;
		public SkiGameEndHandler gameEndHandler;
		
		public bool isPaused;
		private bool _pausingAllowed = true;
		/// <summary>
		/// Turning it off also unpauses at once, so the game cannot stay frozen once pausing is
		/// locked by EnterGameOverState; the change event fires on every assignment, even when the
		/// value is unchanged.
		/// </summary>
		public bool PausingAllowed
		{
			get
			{
				return _pausingAllowed;
			}
			
			set
			{
				_pausingAllowed = value;
				if (!_pausingAllowed) UnpauseGame();
				OnPausingAllowedChanged?.Invoke(_pausingAllowed);
			}
		}
		public bool tutorialModeEnabled;
		public static event System.Action OnPaused;
		public static event System.Action OnUnpaused;
		public static event System.Action<bool> OnPausingAllowedChanged;
		
		[Header("Level Scrolling")]
		public Vector3 startingLevelScrollPosition;
		public Vector3 endingLevelScrollPosition;
		/// <summary>
		/// Unit vector from the start to the end scroll position; it depends only on those two
		/// fields.
		/// </summary>
		public Vector3 LevelScrollDirection
		{
			get
			{
				return (endingLevelScrollPosition - startingLevelScrollPosition).normalized;
			}
		}
		/// <summary>
		/// Used instead of the difficulty curve's speed while the player wears the Santa hat.
		/// </summary>
		public float fastScrollSpeed;
		/// <summary>
		/// Largest rise of the working scroll speed per second; drops are applied instantly.
		/// </summary>
		public float scrollSpeedSmoothRate;
		/// <summary>
		/// Progress from 0 to 1 given to the first real set when the player first moves, so it
		/// begins partway down the path.
		/// </summary>
		[Range(0f, 1f)] public float firstSetHeadStart;
		/// <summary>
		/// Smoothed scroll speed actually applied to sets, in fractions of the path per second.
		/// </summary>
		float workingScrollSpeed;
		
		public float maxZDepth;
		
		[Header("Level Generation")]
		public LevelObjectManager levelObjectManager;
		public Vector2 levelSetBoundsX;
		public Vector2 levelSetBoundsY;
		public float setObjectRotation;
		
		/// <summary>
		/// False from reset until the first movement event; while false only empty sets are queued
		/// and difficulty does not grow with time.
		/// </summary>
		private bool playerHasMovedSinceLevelStart = false;
		
		[Header("Object Sets")]
		public List<ObjectSetData> objectSets = new List<ObjectSetData>();
		public List<ObjectSetData> queuedObjectSets = new List<ObjectSetData>();
		/// <summary>
		/// Active sets that have already pulled in a follower, so each set spawns at most one.
		/// </summary>
		HashSet<ObjectSetData> setsHalfwayThrough = new HashSet<ObjectSetData>();
		
		
		[Header("Presents")]
		public PresentTypeData[] presents;
		
		private void Awake()
		{
			instance = this;
			
			player = FindObjectOfType<Player>();
			expandUI = FindObjectOfType<ExpandUI>();
			sfxManager = FindObjectOfType<SkiGameSFXManager>();
			difficultyManager = FindObjectOfType<SkiGameDifficultyManager>();
			
			// These are static events, so OnDestroy removes the handlers; otherwise a destroyed
			// controller would keep receiving calls.
			Player.OnPlayerMovementDetected += PlayerMovementDetected;
			LevelObject.ReturnedToPool += LevelObjectReturnedToPool;
		}
		
		private void Start()
		{
			ResetGame();
		}
		
		public void OnDestroy() {
			Player.OnPlayerMovementDetected -= PlayerMovementDetected;
			LevelObject.ReturnedToPool -= LevelObjectReturnedToPool;
		}
		
		/// <summary>
		/// Order matters: pooled sets are returned before state is cleared, and gameState.Reset
		/// zeroes the score before SetDifficultyLevel recomputes the band from it.
		/// </summary>
		public void ResetGame()
		{
			CleanupAllSets();
			
			player.Reset();
			gameState.Reset();
			
			SetDifficultyLevel();
			workingScrollSpeed = GetCurrentScrollSpeed();
			
			playerHasMovedSinceLevelStart = false;
			
			difficultyManager.ResetDifficulty();
			// Re-enables pausing locked by EnterGameOverState, then clears any pause left over
			// from the previous run.
			PausingAllowed = true;
			UnpauseGame();
			
			OnReset?.Invoke();
			
			if(_startGameText != null) _startGameText.SetActive(true);
		}
		
		public void EnterTutorialMode()
		{
			tutorialModeEnabled = true;
		}
		
		public void ExitTutorialMode()
		{
			tutorialModeEnabled = false;
		}
		
		public void EnterGameOverState()
		{
			PausingAllowed = false;
		}
		
		/// <summary>
		/// Passes ResetGame as the callback handed to the screen change.
		/// </summary>
		public void ResetGameWithFade()
		{
			gameScreenController.GoToScreen("Game", ResetGame);
		}
		
		public void ExitToTitle()
		{
			gameScreenController.GoToScreen("Title", ResetGame);
		}
		
		/// <summary>
		/// Without an end handler, falls back to saving the run's achievements, flagging the win
		/// modal and switching to the Results screen.
		/// </summary>
		public void EndGame()
		{
			if(gameEndHandler != null)
			{
				gameEndHandler.EndGame();
			}
			else
			{
				SkiGameSaveDataController.UpdateSaveData();
				ResultsScreen.ShowWinModalOnEnter();
				gameScreenController.GoToScreen("Results");
			}
		}
		
		/// <summary>
		/// At more than 1 health a hit costs one point and eases difficulty by the table entry for
		/// the health left, e.g. 3 becomes 2 and difficulty drops by table[2]; at 1 or less the
		/// player drops to 0 and enters snowball mode, which also stops time-based difficulty
		/// growth in Update.
		/// </summary>
		public void HitObstacle(Obstacle obstacle)
		{
			if(player.health > 1)
			{
				player.health--;
				player.HitObstacle(obstacle);
				
				difficultyManager.DecreaseCurrentDifficultyByHealth(player.health);
			}
			else
			{
				player.health = 0;
				player.SnowballMode();
			}
		}
		
		public void CollectHeart(ItemPickup item)
		{
			CollectItem(item);
			gameState.achievements.totalHeartsCollected++;
		}
		
		public void CollectSantaHat(ItemPickup item)
		{
			CollectItem(item);
			gameState.achievements.collectedSantaHat = true;
		}
		
		/// <summary>
		/// A type of -1 skips achievement tracking; any other value indexes
		/// uniquePresentsCollected, which has 10 entries in a fresh GameAchievementData.
		/// </summary>
		public void CollectPresent(ItemPickup item, int type = -1)
		{
			CollectItem(item);
			if(type == -1) return;
			gameState.achievements.uniquePresentsCollected[type] = true;
		}
		
		/// <summary>
		/// Shared by every pickup: adds its value to the score, raises difficulty by its current
		/// and minimum increases, and advances the replacement-item counter.
		/// </summary>
		public void CollectItem(ItemPickup item)
		{
			gameState.score += item.value;
			difficultyManager.IncreaseDifficulty(item.currentDifficultyIncrease, item.minimumDifficultyIncrease);
			difficultyManager.CollectItem();
		}
		
		public virtual bool CollisionAllowedWithPlayer(LevelObject obj)
		{
			return true;
		}
		
		/// <summary>
		/// Walks up the bands while the score has reached the current band's maxScore, stopping at
		/// the last band; with maxScore 100 and 300 on the first two bands, a score of 150 ends at
		/// level 1. A score below the current band's startingScore first resets the level to 0.
		/// </summary>
		private void SetDifficultyLevel()
		{
			DifficultyLevel currentLevel = difficultyLevels[gameState.difficultyLevel];
			
			if(gameState.score < currentLevel.startingScore)
			{
				// Shouldn't happen. Maybe ResetGame() is being called when it shouldn't, or Game Designer is adding difficulty levels in the wrong order.
				// Either way, recalculate difficulty level to fix.
				gameState.difficultyLevel = 0;
				Debug.LogError(string.Format("Difficulty discrepency. (Level {0}, but score is {1} < {2}.) Recalculating difficulty level", gameState.difficultyLevel, gameState.score, currentLevel.startingScore));
			}
			
			while(gameState.difficultyLevel < difficultyLevels.Length - 1)
			{
				if(gameState.score < difficultyLevels[gameState.difficultyLevel].maxScore) break;
				
				gameState.difficultyLevel++;
			}
		}
		
		/// <summary>
		/// Splits normalized difficulty into three tiers: 0.2 gives 0, 0.5 gives floor(1.5) = 1,
		/// 0.7 gives 2, and a full 1.0 gives 3, which is clamped to 2.
		/// </summary>
		public int GetDifficultyTier()
		{
			int level = Mathf.Min(
				Mathf.FloorToInt(difficultyManager.GetNormalizedDifficultyLevel() * 3f),
				2
			); // clamp to 2
			
			return level;
		}
		
		/// <summary>
		/// Flashes green only when a point is actually restored; health stays capped at maxHealth.
		/// </summary>
		public void IncreaseHealth()
		{
			if(player.health < player.maxHealth) player.ColorFlashAnimation(0.5f, Color.green);
			player.health = Mathf.Min(player.health + 1, player.maxHealth);
		}
		
		//#############-- MOVEMENT --###########//
		private void Update()
		{
			// Runs even while paused or in tutorial mode, so the band tracks the score at all
			// times.
			SetDifficultyLevel();
			
			if(!isPaused && !tutorialModeEnabled)
			{
				SmoothLevelScrollSpeedTransitions();
				
				ScrollStage();
				DepthSortAllObjects();
				
				// Difficulty grows with time only after the first move and while the player still
				// has health.
				if(playerHasMovedSinceLevelStart && player.health > 0)
				{
					difficultyManager.UpdateDifficultySystem();
				}
			}
		}
		
		private void LateUpdate() {
			// Escape closes the settings menu first, then toggles pause, which TogglePause may
			// refuse.
			if (Input.GetKeyDown(KeyCode.Escape)) {
				SettingsManager.instance.HideSettingsMenu();
				TogglePause();
			}
		}
		
		/// <summary>
		/// Main function for moving the level along.
		/// </summary>
		void ScrollStage()
		{
			// Finished sets are removed before scrolling, so a set reaching t of 1 this frame sits
			// at the end position until the next frame's cleanup.
			CleanupLevelSets();
			
			ScrollLevelSets();
			SpawnNextLevelSet();
		}
		
		/// <summary>
		/// Promotes at most one queued set per call: the first active set past its spawn point that
		/// has not yet spawned pulls the head of the queue, generating more sets if the queue is
		/// empty. When nothing is active, an empty placeholder set is queued if needed and started.
		/// </summary>
		void SpawnNextLevelSet()
		{
			for(int i = 0; i < objectSets.Count; i++)
			{
				ObjectSetData set = objectSets[i];
				
				if(!setsHalfwayThrough.Contains(set) && ShouldSpawnNextSet(set))
				{
					setsHalfwayThrough.Add(set);
					// Returning also ends the loop right after objectSets was appended to.
					if(GetNextSetInQueue()) return;
				
					DecideNextLevelToQueue();
					if(GetNextSetInQueue()) return;
				}
			}
			
			if(objectSets.Count == 0 && queuedObjectSets.Count == 0)
			{
				QueueEmptyLevelSet();
			}
			
			if(objectSets.Count == 0 && queuedObjectSets.Count > 0)
			{
				GetNextSetInQueue();
			}
		}
		
		/// <summary>
		/// Default spawn point is the midpoint of the scroll path.
		/// </summary>
		protected virtual bool ShouldSpawnNextSet(ObjectSetData set)
		{
			return set.t > 0.5f;
		}
		
		/// <summary>
		/// Falls back to an empty placeholder when the level designer returns null or no sets, so
		/// the queue still gets an entry.
		/// </summary>
		void DecideNextLevelToQueue()
		{
			if(!playerHasMovedSinceLevelStart)
			{
				// Don't queue an actual level yet. Wait until the player has started moving.
				// This prevents the player from moving on spawn, before the actual game has started.
				QueueEmptyLevelSet();
				return;
			}
			
			var nextSets = levelObjectManager.levelDesigner.GenerateRandomSetOrStageFromLoadedLevelData();
			if(nextSets == null || nextSets.Length == 0)
			{
				QueueEmptyLevelSet();
			}
			else
			{
				queuedObjectSets.AddRange(nextSets);
			}
			
		}
		
		/// <summary>
		/// Takes the oldest queued set, activates its parent and adds it to objectSets, where it
		/// scrolls from its current t; returns false on an empty queue.
		/// </summary>
		bool GetNextSetInQueue()
		{
			if(queuedObjectSets.Count > 0)
			{
				ObjectSetData queuedSet = queuedObjectSets[0];
				queuedObjectSets.RemoveAt(0);
				
				SetupQueuedLevelSetForScrolling(queuedSet);
				
				return true;
			}
			return false;
		}
		
		void SetupQueuedLevelSetForScrolling(ObjectSetData queuedSet)
		{
			queuedSet.setParent.gameObject.SetActive(true);
			objectSets.Add(queuedSet);
		}
		
		void QueueEmptyLevelSet()
		{
			PoolableEmpty emptySetParent = levelObjectManager.levelScrollerPool.GetInstanceFromPool() as PoolableEmpty;
			queuedObjectSets.Add(new ObjectSetData(emptySetParent));
		}
		
		/// <summary>
		/// Example: working 2, target 5, rate 4, deltaTime 0.25 gives 3 this frame; if the target
		/// instead falls to 1, the working speed becomes 1 at once.
		/// </summary>
		void SmoothLevelScrollSpeedTransitions()
		{
			float targetScrollSpeed = GetCurrentScrollSpeed();
			
			// If the target speed decreased in the last frame, instantly update to that speed.
			// This prevents level sets at the top from rapidly growing out of control due to the higher speed.
			if(workingScrollSpeed > targetScrollSpeed)
			{
				workingScrollSpeed = targetScrollSpeed;
			}
			
			workingScrollSpeed = Mathf.MoveTowards(workingScrollSpeed, targetScrollSpeed, scrollSpeedSmoothRate * Time.deltaTime);
		}
		
		protected virtual void ScrollLevelSets()
		{
			float scrollSpeed = GetCurrentScrollSpeedSmooth();
			
			for(int i = 0; i < objectSets.Count; i++)
			{
				ObjectSetData set = objectSets[i];
				
				// t is progress along the path, so at a speed of 0.25 a set takes 4 seconds from
				// start to end.
				set.t += scrollSpeed * Time.deltaTime;
				ApplySetScroll(set);
			}
		}
		
		protected virtual void ApplySetScroll(ObjectSetData set)
		{
			// Vector3.Lerp clamps t to 0..1, so a set past its end stays at the end position.
			set.setParent.transform.position = Vector3.Lerp(startingLevelScrollPosition, endingLevelScrollPosition, set.t);
		}
		
		void CleanupLevelSets()
		{
			for(int i = 0; i < objectSets.Count; i++)
			{
				ObjectSetData set = objectSets[i];
				
				if(IsSetFinished(set))
				{
					set.Cleanup();
					setsHalfwayThrough.Remove(set);
					
					objectSets.RemoveAt(i);
					// Restarts the scan from index 0 after a removal, so no set is skipped when
					// the list shifts.
					i = -1;
				}
			}
		}
		
		protected virtual bool IsSetFinished(ObjectSetData set)
		{
			return set.t >= 1;
		}
		
		/// <summary>
		/// Queued sets are cleaned too, so their pooled parents return even though they never
		/// scrolled.
		/// </summary>
		void CleanupAllSets()
		{
			foreach(var set in objectSets) set.Cleanup();
			objectSets.Clear();
			
			foreach(var set in queuedObjectSets) set.Cleanup();
			queuedObjectSets.Clear();
			
			setsHalfwayThrough.Clear();
		}
		
		/// <summary>
		/// The Santa hat replaces the difficulty curve's speed entirely with fastScrollSpeed.
		/// </summary>
		public float GetCurrentScrollSpeed()
		{
			float speedSetting = difficultyManager.GetScrollSpeed();
			
			if(player.IsWearingSantaHat)
			{
				return fastScrollSpeed;
			}
			else
			{
				return speedSetting;
			}
		}
		
		public float GetCurrentScrollSpeedSmooth()
		{
			return workingScrollSpeed;
		}
		
		private void PlayerMovementDetected()
		{
			// Only the first movement after a reset starts a real level; later movements just keep
			// the start text hidden.
			bool firstMovement = !playerHasMovedSinceLevelStart;
			playerHasMovedSinceLevelStart = true;
			
			if(_startGameText != null) _startGameText.SetActive(false);
			
			// Run this on first instance of player movement, after level start.
			if(firstMovement) StartFirstRealLevelSet();
		}
		
		/// <summary>
		/// Marks every current set as already spawned so they stop pulling in followers, queues a
		/// real level, and gives the set just moved into objectSets the head start.
		/// playerHasMovedSinceLevelStart is already true here, so DecideNextLevelToQueue asks the
		/// level designer rather than queuing an empty set.
		/// </summary>
		void StartFirstRealLevelSet()
		{
			// The player has started moving for the first time.
			// Cancel all empty sets. Select a random set from level data.
			
			foreach(var set in objectSets) setsHalfwayThrough.Add(set); // Prevent the current sets from triggering generation of the next set
			
			DecideNextLevelToQueue();
			if(!GetNextSetInQueue()) return;
			
			objectSets[objectSets.Count - 1].t = Mathf.Clamp01(firstSetHeadStart);
		}
		
		/// <summary>
		/// Flags the pooled object in every active set so ObjectSetData.Cleanup does not return it
		/// to the pool again.
		/// </summary>
		private void LevelObjectReturnedToPool(LevelObject obj) {
			for(int i = 0; i < objectSets.Count; i++)
			{
				ObjectSetData set = objectSets[i];
				set.FlagLevelObjectAsRemoved(obj);
			}
		}
		
		public List<Transform> sortList = new List<Transform>();
		/// <summary>
		/// Orders all set objects plus the player by y and spreads z evenly from 0 toward
		/// maxZDepth, lowest y first: with 4 transforms, z becomes 0, 0.25, 0.5 and 0.75 of
		/// maxZDepth. The player's resulting z is copied to zRenderDepth.
		/// </summary>
		protected virtual void DepthSortAllObjects()
		{
			sortList.Clear();
			
			foreach(var set in objectSets)
			{
				foreach(var levelObject in set.levelObjects)
				{
					sortList.Add(levelObject.transform);
				}
			}
			
			sortList.Add(player.transform);
			
			if(sortList.Count == 0) return;
			
			sortList.Sort((a, b) => {
				if(a.transform.position.y < b.transform.position.y) return -1;
				else if(a.transform.position.y > b.transform.position.y) return 1;
				else return 0;
			});
			
			for(int i=0; i < sortList.Count; i++)
			{
				SetZ(sortList[i], Mathf.Lerp(0, maxZDepth, (float)i / sortList.Count));
			}
			
			player.zRenderDepth = player.transform.position.z;
		}
		
		void SetZ(Transform t, float z)
		{
			t.position = new Vector3(t.position.x, t.position.y, z);
		}
		
		/// <summary>
		/// Both directions respect PausingAllowed; unpausing also waits while the settings overlay
		/// or the expanded side UI is open.
		/// </summary>
		public virtual void TogglePause() {
			if (!isPaused) {
				// Try to pause.
				if (!PausingAllowed) return;
				
				// Pause.
				PauseGame();
			} else {
				// Try to unpause.
				if (!PausingAllowed) return;
				
				// Check if there's a settings screen up. If so, let the SettingsManager decide when we're ready to count it as a resume.
				if (SettingsManager.instance.overlay.activeSelf) return;
				
				// Check if we're currently expanded. If so, we should just minimize instead.
				if (expandUI && expandUI.IsOpen) return;
				
				// Unpause.
				UnpauseGame();
			}
		}
		
		/// <summary>
		/// Listeners hear OnPaused before isPaused is set.
		/// </summary>
		public virtual void PauseGame() {
			if (!PausingAllowed) return;
			
			if (OnPaused != null) OnPaused();
			
			// Expand the side UI so more options are available.
			if (expandUI && !expandUI.IsOpen) expandUI.forceExpandUI(true);
			
			isPaused = true;
		}
		
		/// <summary>
		/// Does not check PausingAllowed, which lets the PausingAllowed setter and ResetGame force
		/// an unpause.
		/// </summary>
		public virtual void UnpauseGame() {
			if (OnUnpaused != null) OnUnpaused();
			
			// Collapse the side UI to restore player control.
			if (expandUI && expandUI.IsOpen) expandUI.forceExpandUI(false);
			
			isPaused = false;
		}
		
		/// <summary>
		/// Lets subclasses raise the events, since a C# event can only be invoked from its
		/// declaring class; neither method changes isPaused.
		/// </summary>
		protected void RaisePaused() {
			if (OnPaused != null) OnPaused();
		}
		
		protected void RaiseUnpaused() {
			if (OnUnpaused != null) OnUnpaused();
		}
	}
}
