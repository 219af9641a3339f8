/*
 * Builds the level select list with one Ui_TangramLevel entry per level, in LevelsManager order.
 * Entries are rebuilt in place with the current progress index whenever progress changes or a
 * thumbnail is saved. The panel hides itself when a level loads, and while it is shown it hides
 * the goToDisableWith objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams
{
    public class Panel_LevelLoader : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> goToDisableWith = new List<GameObject>();

		[Header("Properties")]
		[SerializeField]
		private List<Ui_TangramLevel> spawnedLevels = new List<Ui_TangramLevel>();

		[Header("References")]
		[SerializeField]
		private Ui_TangramLevel ui_TangramLevel = null;
		[SerializeField]
		private Transform contentTransform = null;

        private void OnEnable()
        {
            // The listed objects are hidden while this panel is visible and shown again when it is
            // hidden, including when a level load deactivates it.
            goToDisableWith.ForEach(go => go.SetActive(false));
        }

        private void OnDisable()
        {
            goToDisableWith.ForEach(go => go.SetActive(true));
        }

        private void Start()
		{
			// Entries are built before subscribing, so a refresh always has a full list to update.
			BuildLevels();

			LevelsManager.OnProgressChanged += HandleProgressChanged;
			LevelsManager.OnLevelLoaded += LevelsManager_OnLevelLoaded;
			TangramThumbnailCapture.OnThumbnailSaved += TangramThumbnailCapture_OnThumbnailSaved;
		}

		private void OnDestroy()
		{
			LevelsManager.OnProgressChanged -= HandleProgressChanged;
			LevelsManager.OnLevelLoaded -= LevelsManager_OnLevelLoaded;
			TangramThumbnailCapture.OnThumbnailSaved -= TangramThumbnailCapture_OnThumbnailSaved;
		}

		private void HandleProgressChanged(int currentUnlockedIndex, int totalLevels)
		{
			RefreshLevels(currentUnlockedIndex);
		}

		private void LevelsManager_OnLevelLoaded(TangramLevel level, int levelIndex)
		{
			// Deactivating the panel also runs OnDisable, which shows the goToDisableWith objects
			// again.
			gameObject.SetActive(false);
		}

		private void TangramThumbnailCapture_OnThumbnailSaved(int levelIndex)
		{
			// A new thumbnail only changes how completed entries look, so every entry is refreshed
			// with the current progress.
			RefreshLevels(LevelsManager.Instance.ProgressIndex);
		}

		private void BuildLevels()
		{
			IReadOnlyList<TangramLevel> levels = LevelsManager.Instance.Levels;
			int currentUnlockedIndex = LevelsManager.Instance.ProgressIndex;

			for (int i = 0; i < levels.Count; i++)
			{
				Ui_TangramLevel spawnedLevel = Instantiate(ui_TangramLevel, contentTransform);
				// Each entry gets its list position as its level index, which it later passes to
				// LoadLevel.
				spawnedLevel.Initialize(i, currentUnlockedIndex, levels[i]);
				spawnedLevels.Add(spawnedLevel);
			}
		}

		private void RefreshLevels(int currentUnlockedIndex)
		{
			IReadOnlyList<TangramLevel> levels = LevelsManager.Instance.Levels;

			for (int i = 0; i < spawnedLevels.Count; i++)
			{
				// Re-initializing reuses the spawned entries by index rather than creating new
				// ones.
				spawnedLevels[i].Initialize(i, currentUnlockedIndex, levels[i]);
			}
		}
	}
}
