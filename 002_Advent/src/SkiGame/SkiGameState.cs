/*
 * Holds per-run data: score, difficulty band and achievements in SkiGameState, score bands in
 * DifficultyLevel, and the scrolling unit ObjectSetData, whose pooled PoolableEmpty parent carries
 * its level objects along the path.
 */
using UnityEngine;

using System.Collections.Generic;

namespace SkiGame
{
	[System.Serializable]
	public class SkiGameState
	{
		public int score;
		public int difficultyLevel;
		
		public GameAchievementData achievements;
		
		/// <summary>
		/// Needs SkiGameController.instance and its player to be set, since it restores the
		/// player's health too.
		/// </summary>
		public void Reset()
		{
			SkiGameController.instance.player.ResetHealth();
			score = 0;
			difficultyLevel = 0;
			achievements = new GameAchievementData();
		}
	}
	
	[System.Serializable]
	public class DifficultyLevel
	{
		public string name;
		public int startingScore;
		public int maxScore;
		public float scrollSpeed;
		public bool showProgressPercentage = true;
	}
	
	[System.Serializable]
	public class ObjectSetData
	{
		public PoolableEmpty setParent;
		/// <summary>
		/// Progress along the scroll path, 0 at the start position and 1 at the end.
		/// </summary>
		public float t;
		public List<LevelObject> levelObjects;
		/// <summary>
		/// Objects already returned to the pool elsewhere; Cleanup skips them.
		/// </summary>
		HashSet<LevelObject> levelObjectsFlaggedAsRemoved;
		public float slowestSpeedFactor = 1f;
		
		public ObjectSetData(PoolableEmpty parent)
		{
			this.setParent = parent;
			this.t = 0;
			this.levelObjects = new List<LevelObject>();
			this.levelObjectsFlaggedAsRemoved = new HashSet<LevelObject>();
		}
		
		public ObjectSetData(PoolableEmpty parent, params LevelObject[] levelObjects)
		{
			this.setParent = parent;
			this.t = 0;
			this.levelObjects = new List<LevelObject>(levelObjects);
			this.levelObjectsFlaggedAsRemoved = new HashSet<LevelObject>();
		}
		
		public void FlagLevelObjectAsRemoved(LevelObject obj) {
			levelObjectsFlaggedAsRemoved.Add(obj);
		}
		
		/// <summary>
		/// Returns remaining unflagged objects and the parent to their pools, then clears the list,
		/// the parent reference and the progress.
		/// </summary>
		public void Cleanup()
		{
			foreach(LevelObject obj in levelObjects)
			{
				if(!levelObjectsFlaggedAsRemoved.Contains(obj))
				{
					obj.ReturnToPool();
				}
			}
			
			levelObjects.Clear();
			setParent.ReturnToPool();
			setParent = null;
			t = 0;
		}
	}
	
	public class PoolableEmpty : MonoBehaviour, IPoolable
	{
		protected LevelObjectPool pool;
		public bool insidePool = false;
		
		public IPoolable GetInstance()
		{
			gameObject.SetActive(true);
			insidePool = false;
			
			return this;
		}
		
		public void Init(LevelObjectPool pool)
		{
			this.pool = pool;
		}
		
		public void ResetPoolableObject()
		{
		}
		
		public void ReturnToPool()
		{
			// A second call while already pooled does nothing.
			if(insidePool)
			{
				return;
			}
			
			pool.ReturnToPool(this);
			// Reparents under the pool's storage transform and hides it until GetInstance
			// reactivates it.
			transform.parent = pool.storageTransform;
			gameObject.SetActive(false);
			
			insidePool = true;
		}
	}
}
