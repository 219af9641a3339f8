/*
 * Shows one level in the select list as completed, current or locked, based on its index compared
 * with the player's progress index. Completed levels show a saved thumbnail when one loads, else
 * the level's icon. This component owns the loaded thumbnail sprite and its texture, and destroys
 * them before reloading and on destroy.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Advent.Tangrams
{
	public class Ui_TangramLevel : MonoBehaviour
	{
		[Header("References")]
		[SerializeField]
		private Button loadLevelButton;
		[SerializeField]
		private TextMeshProUGUI labelTangramName;
		[SerializeField]
		private GameObject lockedState;
		[SerializeField]
		private GameObject completedState;
		[SerializeField]
		private GameObject unlockedState;
        [SerializeField]
        private Image tangramCompleteIcon;

        [Header("Properties")]
		[SerializeField]
		private TangramLevel level;
		[SerializeField]
		private int levelIndex;
		[SerializeField]
		private int progressIndex;
		private Sprite loadedThumbnailSprite;

		public void Initialize(int levelIndex, int progressIndex, TangramLevel level)
		{
			this.levelIndex = levelIndex;
			this.progressIndex = progressIndex;
			this.level = level;
			Refresh();
		}

		public void Refresh()
		{
			// Every state and the button are reset first, so exactly one state shows after each
			// refresh.
			ClearLoadedThumbnailSprite();
			completedState.SetActive(false);
			unlockedState.SetActive(false);
			lockedState.SetActive(false);
			loadLevelButton.enabled = false;

			// With progress index 3, levels 0 to 2 are completed, level 3 is current and 4 onward
			// are locked.
			if (levelIndex < progressIndex)
			{
				completedState.SetActive(true);
				RefreshCompletedIcon();
				labelTangramName.text = level.name;
				loadLevelButton.enabled = true;
			}
			else if (levelIndex > progressIndex)
			{
				// Locked entries keep the button disabled.
				lockedState.SetActive(true);
			}
			else if (levelIndex == progressIndex)
			{
				unlockedState.SetActive(true);
				loadLevelButton.enabled = true;
			}
		}

		public void OnLoadLevelButtonPress()
		{
			LevelsManager.Instance.LoadLevel(levelIndex);
		}

		private void OnDestroy()
		{
			ClearLoadedThumbnailSprite();
		}

		private void RefreshCompletedIcon()
		{
			// On success the loaded sprite is kept in loadedThumbnailSprite so it can be destroyed
			// later.
			if (TangramThumbnailCapture.TryLoadThumbnailSprite(levelIndex, out loadedThumbnailSprite))
			{
				tangramCompleteIcon.sprite = loadedThumbnailSprite;
				return;
			}

			// Without a saved thumbnail the level's own completed icon is shown, and nothing is
			// stored to destroy.
			tangramCompleteIcon.sprite = level.completedTangramIcon;
		}

		private void ClearLoadedThumbnailSprite()
		{
			if (!loadedThumbnailSprite)
			{
				return;
			}

			if (loadedThumbnailSprite.texture)
			{
				// The loaded texture is destroyed along with its sprite, so repeated refreshes do
				// not leave old textures in memory.
				Destroy(loadedThumbnailSprite.texture);
			}

			Destroy(loadedThumbnailSprite);
			loadedThumbnailSprite = null;
		}
	}
}
